// Stand-in for Unity Netcode for GameObjects' NetworkManager (the package is not served here): this
// process is the host (server and local client 0); no transport reaches another
// machine, so a client started here finds no server and stops. Connection approval runs the project's
// callback for the host's own connection, as Netcode does (the host cannot be declined). A client of another
// process reaches this server as a RemoteClient (RemoteClient.cs): its connection request goes through the same
// approval callback and gets the next client id.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }
        public void SetSingleton() => Singleton = this;

        public NetworkConfig NetworkConfig = new NetworkConfig();
        public NetworkSpawnManager SpawnManager { get; } = new NetworkSpawnManager();

        readonly List<ulong> connectedClientsIds = new List<ulong>();
        readonly Dictionary<ulong, NetworkClient> connectedClients = new Dictionary<ulong, NetworkClient>();

        public bool IsServer { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsConnectedClient { get; private set; }
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }
        /// <summary>The reason the server gave when it disconnected this client (empty when none).</summary>
        public string DisconnectReason { get; private set; } = string.Empty;
        public IReadOnlyList<ulong> ConnectedClientsIds => connectedClientsIds;
        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => connectedClients;

        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnServerStarted;
        /// <summary>Raised when the server stops; the argument tells whether it was also the host.</summary>
        public event Action<bool> OnServerStopped;
        /// <summary>Raised when the local client stops; the argument tells whether it was the host.</summary>
        public event Action<bool> OnClientStopped;

        /// <summary>Keeps the manager (a root object) alive through scene loads, as Netcode does by default.</summary>
        public bool DontDestroy = true;

        void Awake()
        {
            if (DontDestroy && transform.parent == null) DontDestroyOnLoad(gameObject);
            if (Singleton == null) Singleton = this;
            if (NetworkConfig.NetworkTransport == null) NetworkConfig.NetworkTransport = GetComponent<NetworkTransport>();
        }
        void OnDestroy()
        {
            if (IsListening) Shutdown();
            if (Singleton == this) Singleton = null;
        }

        public bool StartHost()
        {
            if (IsListening) { Debug.LogWarning("Cannot start Host while an instance is already running"); return false; }
            IsServer = IsHost = IsClient = IsListening = true;
            LocalClientId = ServerClientId;
            DisconnectReason = string.Empty;
            OnServerStarted?.Invoke();
            if (NetworkConfig.ConnectionApproval && ConnectionApprovalCallback != null)
            {
                var response = new ConnectionApprovalResponse();
                ConnectionApprovalCallback(new ConnectionApprovalRequest { ClientNetworkId = ServerClientId, Payload = NetworkConfig.ConnectionData }, response);
                if (!response.Approved)
                    Debug.LogWarning("You cannot decline the host connection. The connection was automatically approved.");
            }
            IsConnectedClient = true;
            AddClient(ServerClientId);
            SpawnSceneObjects();
            OnClientConnectedCallback?.Invoke(ServerClientId);
            return true;
        }

        /// <summary>Starts a client. No server is reachable from this process, so the connection fails
        /// on the next frame: the client is disconnected and stops.</summary>
        public bool StartClient()
        {
            if (IsListening) { Debug.LogWarning("Cannot start Client while an instance is already running"); return false; }
            IsClient = IsListening = true;
            DisconnectReason = string.Empty;
            StartCoroutine(FailConnection());
            return true;
        }
        System.Collections.IEnumerator FailConnection()
        {
            yield return null;
            if (!IsListening || IsServer) yield break;
            OnClientDisconnectCallback?.Invoke(LocalClientId);
            Shutdown();
        }

        public void DisconnectClient(ulong clientId) => DisconnectClient(clientId, null);
        public void DisconnectClient(ulong clientId, string reason)
        {
            if (!IsServer) throw new NotServerException("Only server can disconnect remote clients. Please use `Shutdown()` instead.");
            if (clientId == ServerClientId) { Debug.LogWarning("Disconnecting the local server-host client is not allowed. Use NetworkManager.Shutdown instead."); return; }
            if (!connectedClients.Remove(clientId)) return;
            connectedClientsIds.Remove(clientId);
            if (remoteClients.Remove(clientId, out var remote)) remote.Disconnected(reason ?? string.Empty);
            foreach (var obj in SpawnManager.SpawnedObjects.Values.Where(o => o.OwnerClientId == clientId).ToList())
                obj.OwnerClientId = ServerClientId;
            OnClientDisconnectCallback?.Invoke(clientId);
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            if (!IsListening) return;
            bool wasServer = IsServer, wasClient = IsClient, wasHost = IsHost;
            foreach (var obj in SpawnManager.SpawnedObjects.Values.ToList())
                if (obj != null) obj.Despawn(!obj.IsSceneObject);
            SpawnManager.SpawnedObjects.Clear();
            IsServer = IsHost = IsClient = IsConnectedClient = IsListening = false;
            foreach (var remote in remoteClients.Values) remote.Disconnected(string.Empty);
            remoteClients.Clear();
            connectedClientsIds.Clear();
            connectedClients.Clear();
            if (wasClient) OnClientStopped?.Invoke(wasHost);
            if (wasServer) OnServerStopped?.Invoke(wasHost);
        }

        void AddClient(ulong clientId)
        {
            connectedClientsIds.Add(clientId);
            connectedClients[clientId] = new NetworkClient();
        }

        #region Clients of other processes
        ulong nextClientId = ServerClientId + 1;
        readonly Dictionary<ulong, RemoteClient> remoteClients = new Dictionary<ulong, RemoteClient>();

        /// <summary>The server takes a connection request from a client of another process (its payload is that
        /// client's NetworkConfig.ConnectionData). The request gets the next client id; the approval callback decides.
        /// Approved, the client is connected and OnClientConnectedCallback is raised; declined, the client is told the
        /// reason and stays out.</summary>
        internal void ApproveRemoteConnection(RemoteClient _client, byte[] _payload)
        {
            if (!IsServer) throw new NotServerException("Only a server takes client connections.");
            _client.ClientId = nextClientId++;
            var response = new ConnectionApprovalResponse { Approved = !NetworkConfig.ConnectionApproval };
            if (NetworkConfig.ConnectionApproval && ConnectionApprovalCallback != null)
                ConnectionApprovalCallback(new ConnectionApprovalRequest { ClientNetworkId = _client.ClientId, Payload = _payload }, response);
            if (!response.Approved) { _client.Disconnected(response.Reason ?? string.Empty); return; }
            remoteClients[_client.ClientId] = _client;
            AddClient(_client.ClientId);
            _client.Connected();
            OnClientConnectedCallback?.Invoke(_client.ClientId);
        }
        #endregion

        /// <summary>The NetworkObjects already placed in the loaded scenes are spawned when the server starts.</summary>
        void SpawnSceneObjects()
        {
            foreach (var obj in FindObjectsOfType<NetworkObject>(true))
                if (!obj.IsSpawned) obj.SpawnAsSceneObject(this);
        }

        public struct ConnectionApprovalRequest
        {
            public byte[] Payload;
            public ulong ClientNetworkId;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;
            public bool CreatePlayerObject;
            public Vector3? Position;
            public bool Pending;
            public string Reason;
        }
    }

    public class NetworkConfig
    {
        public bool ConnectionApproval;
        /// <summary>The payload a client sends with its connection request.</summary>
        public byte[] ConnectionData = Array.Empty<byte>();
        public NetworkTransport NetworkTransport;
    }

    public class NetworkClient { }

    public class NotServerException : Exception
    {
        public NotServerException(string message) : base(message) { }
    }
}
