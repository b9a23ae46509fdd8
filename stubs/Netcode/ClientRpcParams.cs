// Stand-in for Unity Netcode's RPC parameters (the package is not served here): which clients a
// ClientRpc is sent to.
using System.Collections.Generic;

namespace Unity.Netcode
{
    public struct ClientRpcSendParams
    {
        public IReadOnlyList<ulong> TargetClientIds;
    }
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
    }
}
