using System;
using Unity.Netcode;
using XtraOps;

namespace DalmeTia
{
    /// <summary>
    /// A value the server owns and pushes to its clients through a ClientRpc it is given
    /// (<see cref="Set"/>); clients take the pushed value with <see cref="ClientSet"/>.
    /// Without a sync RPC it is a plain local value.
    /// </summary>
    [Serializable]
    public class NetVar<T>
    {
        T value;
        readonly Action<T, ClientRpcParams> syncRpc;

        public NetVar(T _value) => value = _value;

        public NetVar(Action<T, ClientRpcParams> _syncRpc, T _value)
        {
            syncRpc = _syncRpc;
            value = _value;
        }

        public T Value => value;
        public bool IsSyncRpcInitialized => syncRpc != null;

        /// <summary>Server: sets the value and sends it to every connected client.</summary>
        public void Set(T _value)
        {
            // The local copy changes first, so the server reads the new value even when no sync
            // RPC was given and nothing is sent.
            value = _value;
            // Every call resends the value, even an unchanged one; clients apply it through
            // ClientSet.
            syncRpc?.Invoke(_value, NetworkOps.ClientRpcParamsTargetEVERYONE);
        }

        /// <summary>Client: takes the value the server sent.</summary>
        public void ClientSet(T _value) => value = _value;

        public override string ToString() => $"{value}";
    }
}
