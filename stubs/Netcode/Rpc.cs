// Stand-in for Unity Netcode's RPC attributes and parameters (the package is not served here). The
// attributes are markers: no code is woven, so an RPC call runs its body at once in this process. The
// sender of a ServerRpc called here is therefore this process's own client (the host, client 0); a client of
// another process sends its ServerRpcs through RemoteClient.SendServerRpc.
using System;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcReceiveParams
    {
        public ulong SenderClientId;
    }

    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }
}
