// Stand-in for a Netcode client running in another process, as the server in this process sees it (the
// package is not served here and no transport reaches another machine). What that client's game sends the
// server through the transport is handed over here: its connection request with its payload, its leaving and its
// ServerRpcs (run on the server with its client id as the sender, as Netcode delivers them). Its own scenes
// and ClientRpcs are not run: that process is not this one.
using System;
using System.Linq;
using System.Reflection;

namespace Unity.Netcode
{
    public class RemoteClient
    {
        /// <summary>The id the server gave the connection.</summary>
        public ulong ClientId { get; internal set; }
        public bool IsConnectedClient { get; private set; }
        /// <summary>The reason the server gave when it declined or disconnected this client (empty when none).</summary>
        public string DisconnectReason { get; private set; } = string.Empty;

        /// <summary>The client starts and asks the server to connect, sending <paramref name="_payload"/> as its connection data.</summary>
        public static RemoteClient Connect(NetworkManager _server, byte[] _payload)
        {
            var client = new RemoteClient { server = _server };
            _server.ApproveRemoteConnection(client, _payload);
            return client;
        }

        NetworkManager server;

        /// <summary>The client's game shuts its NetworkManager down (the player leaves): the server loses the connection and
        /// is told as of any client that goes (OnClientDisconnectCallback).</summary>
        public void Shutdown()
        {
            if (IsConnectedClient) server.DisconnectClient(ClientId);
        }

        internal void Connected() => IsConnectedClient = true;
        internal void Disconnected(string _reason)
        {
            IsConnectedClient = false;
            DisconnectReason = _reason;
        }

        /// <summary>The client calls the ServerRpc <paramref name="_method"/> of <paramref name="_target"/>; the server runs it
        /// with this client as the sender. An RPC that requires ownership is dropped unless this client owns the object.</summary>
        public void SendServerRpc(NetworkBehaviour _target, string _method, params object[] _args)
        {
            if (!IsConnectedClient) throw new InvalidOperationException($"Client {ClientId} is not connected.");
            MethodInfo method = null;
            for (Type t = _target.GetType(); method == null && t != null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == _method && m.GetCustomAttribute<ServerRpcAttribute>() != null);
            if (method == null) throw new MissingMethodException(_target.GetType().Name, _method);
            if (method.GetCustomAttribute<ServerRpcAttribute>().RequireOwnership && _target.OwnerClientId != ClientId)
            {
                UnityEngine.Debug.LogError($"Only the owner can invoke a ServerRpc that requires ownership! ({_method})");
                return;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType == typeof(ServerRpcParams))
                    args[i] = new ServerRpcParams { Receive = new ServerRpcReceiveParams { SenderClientId = ClientId } };
                else args[i] = i < _args.Length ? _args[i] : parameters[i].DefaultValue;
            }
            method.Invoke(_target, args);
        }
    }
}
