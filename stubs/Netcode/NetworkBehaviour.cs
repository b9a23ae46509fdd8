// Stand-in for Unity Netcode's NetworkBehaviour (the package is not served here): the network state of
// the component is read from its NetworkObject and the running NetworkManager. An RPC method is an
// ordinary method here: calling it runs its body in this process (a ServerRpc on the server, a
// ClientRpc on this process's only client).
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        NetworkObject networkObject;
        public NetworkObject NetworkObject => networkObject != null ? networkObject : (networkObject = GetComponentInParent<NetworkObject>());
        public NetworkManager NetworkManager => NetworkObject != null && NetworkObject.NetworkManager != null ? NetworkObject.NetworkManager : NetworkManager.Singleton;
        public ulong NetworkObjectId => NetworkObject != null ? NetworkObject.NetworkObjectId : 0;
        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : NetworkManager.ServerClientId;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsServer => NetworkManager != null && NetworkManager.IsListening && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsListening && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsListening && NetworkManager.IsHost;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;
        public bool IsOwnedByServer => NetworkObject != null && NetworkObject.IsOwnedByServer;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }
}
