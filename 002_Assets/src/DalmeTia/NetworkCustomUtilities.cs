/*
 * Keeps the online session's shared bookkeeping on top of Netcode's NetworkManager. Configuration
 * picks a NetworkManager (Unity Transport or Steam) and makes it the singleton that every session
 * property here reads; a Steam invite joins the lobby, loads the lobby scene and starts the
 * client. Once spawned, the server seats clients from the connect callback and mirrors the seat
 * list to clients by ClientRpc, and that list drives every player-number and name lookup. Ready-up
 * and pending-request sets are filled by RPCs and emptied on disconnect, after a barrier wait, or
 * on despawn. Spawn helpers instantiate prefabs on the server and announce their ids through a
 * static event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using XtraOps;

namespace DalmeTia
{
    /// <summary>
    /// The online session over the NetworkManager: which transport is used, which client sits in which
    /// seat (player number) and under which name, the ready-up barrier of the clients, their pending
    /// action requests, and the spawning of network objects.
    /// <para>Seats are handed out as clients connect (the host is player 1). A seat keeps its client id
    /// when that client leaves, so the CPU plays it; a seat nobody took belongs to a CPU id.</para>
    /// </summary>
    public class NetworkCustomUtilities : NetworkBehaviour
    {
        #region Singleton
        public static NetworkCustomUtilities Instance { get; private set; }
        public static NetworkManager NetworkManagerSingleton => NetworkManager.Singleton;

        void Awake()
        {
            // A second copy destroys its own GameObject, so the first stays the one that static
            // callers such as AwaitClientsReady_Async reach through Instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }
        #endregion

        #region Config
        [SerializeField, Tooltip("The NetworkManager using Unity Transport (LAN/WAN rooms).")] NetworkManager networkManager_Unity;
        [SerializeField, Tooltip("The NetworkManager using the Facepunch Steam transport (Steam lobbies).")] NetworkManager networkManager_Steam;
        [SerializeField] int lobbySceneBuildIndex = 1;
        [SerializeField] string serverName = string.Empty;
        /// <summary>The seats' client ids start here for seats no client has taken (CPU seats).</summary>
        public const ulong CPUClientIdBase = 100;
        /// <summary>
        /// Together with CPUClientIdBase this bounds the CPU ids: 101 to 108 map back to seats 1 to
        /// 8 in GetClientIdPlayerNumber.
        /// </summary>
        public const int MaxSeats = 8;

        public int LobbySceneBuildIndex => lobbySceneBuildIndex;
        public string ServerName => serverName;

        /// <summary>Selects the Unity Transport NetworkManager and points it at "address:port".</summary>
        public void ConfigureUnityTransport(string _fullAddress, string _listenAddress = "0.0.0.0")
        {
            // For "host:7777", ipPort is ["host", "7777"], so Address becomes "host" and Port
            // 7777. A string without a colon makes ipPort[1] throw after the manager was already
            // selected and Address set.
            string[] ipPort = _fullAddress.Split(':');
            NetworkManager manager = UseNetworkManager(networkManager_Unity);
            UnityTransport transport = manager.GetComponent<UnityTransport>();
            transport.ConnectionData.Address = ipPort[0];
            transport.ConnectionData.Port = ushort.Parse(ipPort[1]);
            transport.ConnectionData.ServerListenAddress = _listenAddress;
            // The room name keeps the whole string, port included.
            serverName = _fullAddress;
        }

        /// <summary>Selects the Steam NetworkManager; its lobby takes the room name and visibility.</summary>
        public void ConfigureSteamTransport(string _serverName, SteamLobby.LobbyVisibility _visibility)
        {
            UseNetworkManager(networkManager_Steam);
            serverName = _serverName;
            SteamLobby.Instance.RoomName = _serverName;
            SteamLobby.Instance.Visibility = _visibility;
        }

        NetworkManager UseNetworkManager(NetworkManager _manager)
        {
            // An empty serialized field falls back to the current singleton. SetSingleton makes
            // the chosen manager NetworkManager.Singleton, which every session property of this
            // class reads.
            if (_manager == null) _manager = NetworkManager.Singleton;
            _manager.gameObject.SetActive(true);
            _manager.SetSingleton();
            ConnectionApprovalHandler approvalHandler = _manager.GetComponent<ConnectionApprovalHandler>();
            // The approval handler on the same object gets its SetSingleton call too, when there
            // is one.
            if (approvalHandler != null) approvalHandler.SetSingleton();
            return _manager;
        }

        /// <summary>Accepting a Steam invite: join the lobby, load the room and connect to its owner.</summary>
        public async UniTask AcceptInviteStuff(Lobby _lobby)
        {
            // Selects the Steam manager before joining and names the room after the local Steam
            // user, keeping the lobby's current visibility.
            ConfigureSteamTransport(SteamClient.Name, SteamLobby.Instance.Visibility);
            RoomEnter joined = await SteamLobby.Instance.JoinLobby(_lobby);
            // Any result other than Success sets the general error reason, loads the error scene
            // and stops before any scene load or connection.
            if (joined != RoomEnter.Success)
            {
                UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ErrorGeneral);
                ConnectionApprovalHandler.LoadErrorScene();
                return;
            }
            // Keeps this object's root alive across the scene load below; without it the object
            // would be destroyed with the old scene.
            DontDestroyOnLoad(gameObject.transform.root);
            await SceneManager.LoadSceneAsync(lobbySceneBuildIndex);
            // The payload is set before StartClient, so it travels with the connection request for
            // the approval step; it carries the local Steam id and the build version.
            NetworkManager.Singleton.NetworkConfig.ConnectionData = new RequestPayloadInfo(0, SteamClient.SteamId, GameConfig.BuildVersion).ToBytes();
            SteamLobby.Instance.StartClient(_lobby.Owner.Id);
        }
        #endregion

        #region Session
        /// <summary>
        /// These hide the NetworkBehaviour members and read the singleton instead; each returns
        /// false or 0 when there is no manager, so they work before this object spawns.
        /// </summary>
        public new NetworkManager NetworkManager => NetworkManager.Singleton;
        public new bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public new bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        /// <summary>Host or (lone) server: this process decides.</summary>
        public bool IsHoes => IsServer;
        public ulong LocalClientId => NetworkManager != null ? NetworkManager.LocalClientId : 0;
        /// <summary>
        /// Builds a new list on each call, so callers may change it freely.
        /// </summary>
        public List<ulong> ConnectedClientIds => NetworkManager != null ? NetworkManager.ConnectedClientsIds.ToList() : new List<ulong>();
        /// <summary>The client connected the longest: the one who may edit the room.</summary>
        public ulong SeniorClientId => ConnectedClientIds.Count > 0 ? ConnectedClientIds.Min() : NetworkManager.ServerClientId;
        public bool IsSeniorClient => LocalClientId == SeniorClientId;
        public bool IsUsingSteamTransport => NetworkManager != null && NetworkManager.NetworkConfig.NetworkTransport is FacepunchTransport;
        public bool IsUsingUnityTransport => NetworkManager != null && NetworkManager.NetworkConfig.NetworkTransport is UnityTransport;
        public bool IsClientConnected(ulong _clientId) => NetworkManager != null && NetworkManager.ConnectedClientsIds.Contains(_clientId);

        public override void OnNetworkSpawn()
        {
            NetworkManager.OnClientConnectedCallback += OnClientConnected;
            NetworkManager.OnClientDisconnectCallback += OnClientDisconnected;
            // Clients that connected before this object spawned will not raise the connect
            // callback again, so the server seats them here.
            if (IsServer)
                foreach (ulong clientId in NetworkManager.ConnectedClientsIds)
                    AssignSeat(clientId);
        }

        public override void OnNetworkDespawn()
        {
            // The manager may already be gone at shutdown; then nothing is unsubscribed or
            // cleared.
            if (NetworkManager == null) return;
            NetworkManager.OnClientConnectedCallback -= OnClientConnected;
            NetworkManager.OnClientDisconnectCallback -= OnClientDisconnected;
            // Resets every set and the seat list, so the next session hands out seats from an
            // empty list.
            seatClientIds.Clear();
            readyClients.Clear();
            pendingRequests.Clear();
            playerNumbersInitialized = false;
        }

        [Callback] void OnClientConnected(ulong _clientId)
        {
            // Clients do not seat anyone; they get the list through SeatClientIds_Sync_ClientRpc.
            if (!IsServer) return;
            AssignSeat(_clientId);
            // A new connection also refreshes the Steam lobby's client list.
            if (IsUsingSteamTransport && SteamLobby.Instance != null) SteamLobby.Instance.UpdateLobbyClients_Start();
        }

        [Callback] void OnClientDisconnected(ulong _clientId)
        {
            // Runs on clients as well as the server. The seat is left as it is, so it keeps the
            // gone client's id and reads as not connected (a CPU seat).
            readyClients.Remove(_clientId);
            pendingRequests.Remove(_clientId);
        }
        #endregion

        #region Seats (player numbers)
        readonly List<ulong> seatClientIds = new List<ulong>();
        /// <summary>
        /// Becomes true on the first seat list the server builds or a client receives; only despawn
        /// sets it back to false.
        /// </summary>
        bool playerNumbersInitialized;
        public bool PlayerNumbersInitialized => playerNumbersInitialized;

        /// <summary>Server: a connecting client takes the first seat nobody connected holds.</summary>
        [ServerOnly]
        void AssignSeat(ulong _clientId)
        {
            NetworkOps.ThrowIfNotServer(nameof(AssignSeat));
            // A client id already in the list keeps its seat and nothing is resent.
            if (seatClientIds.Contains(_clientId)) return;
            // Reuses the first seat whose holder is gone: with seats [0, 1, 2] and client 1 gone,
            // client 3 takes index 1 and becomes player 2; with no free seat it is appended.
            int seat = seatClientIds.FindIndex(id => !IsClientConnected(id));
            if (seat < 0) seatClientIds.Add(_clientId);
            else seatClientIds[seat] = _clientId;
            playerNumbersInitialized = true;
            // The whole list goes to every client after each change, so clients never merge
            // partial updates.
            SeatClientIds_Sync_ClientRpc(seatClientIds.ToArray());
        }

        [ClientRpc]
        void SeatClientIds_Sync_ClientRpc(ulong[] _seatClientIds)
        {
            // The host shares the server's list, so it skips overwriting it.
            if (IsHost) return;
            seatClientIds.Clear();
            seatClientIds.AddRange(_seatClientIds);
            playerNumbersInitialized = true;
        }

        /// <summary>1-based seat of the client, the CPU seat its id stands for, or -1.</summary>
        public int GetClientIdPlayerNumber(ulong _clientId)
        {
            // The seat lookup comes before the CPU range, so a seated client whose id falls in
            // 101..108 still gets its real seat.
            int seat = seatClientIds.IndexOf(_clientId);
            if (seat > -1) return seat + 1;
            // Id 103 gives player 3. Ids 100 and 109 fall outside the range and give -1.
            if (_clientId > CPUClientIdBase && _clientId <= CPUClientIdBase + MaxSeats) return (int)(_clientId - CPUClientIdBase);
            return -1;
        }

        /// <summary>
        /// With 3 seats, player 2 gives the seat's client id, while player 5 gives 105, which
        /// GetClientIdPlayerNumber maps back to 5. Player 0 gives 100, which maps to -1.
        /// </summary>
        public ulong GetPlayerNumberClientId(int _playerNumber) =>
            _playerNumber >= 1 && _playerNumber <= seatClientIds.Count ? seatClientIds[_playerNumber - 1] : CPUClientIdBase + (ulong)_playerNumber;

        public int LocalClientPlayerNumber => GetClientIdPlayerNumber(LocalClientId);
        public bool IsPlayerConnected(int _playerNumber) => IsClientConnected(GetPlayerNumberClientId(_playerNumber));

        public string GetClientIdPlayerName(ulong _clientId)
        {
            // A Steam name wins when one is known; otherwise the label uses the seat number, or
            // the raw client id for unseated clients.
            if (IsUsingSteamTransport && SteamLobby.Instance != null && SteamLobby.Instance.TryGetClientIdSteamName(_clientId, out string steamName))
                return steamName;
            int playerNumber = GetClientIdPlayerNumber(_clientId);
            return playerNumber > 0 ? $"Player {playerNumber}" : $"Client {_clientId}";
        }

        /// <summary>The seat's player name (CPU when no client plays it), cut to <paramref name="printIfNull"/> characters when above 0.</summary>
        public string GetPlayerNumberPlayerName(int _playerNumber, int printIfNull = -1)
        {
            // A seat whose client left is named "CPU" plus its number. With printIfNull 3, "Player
            // 2" becomes "Pla"; 0 or below leaves the name whole.
            string name = IsPlayerConnected(_playerNumber) ? GetClientIdPlayerName(GetPlayerNumberClientId(_playerNumber)) : $"CPU{_playerNumber}";
            return printIfNull > 0 && name.Length > printIfNull ? name.Substring(0, printIfNull) : name;
        }

        public string GetLocalClientPlayerName() => GetClientIdPlayerName(LocalClientId);

        /// <summary>Steam only: is Steam running for this session? Logs why not.</summary>
        public bool SteamCheck()
        {
            if (!IsUsingSteamTransport) { DebugConsole.LogWarning<NetworkCustomUtilities>("SteamCheck(): The room is not using the Steam transport!"); return false; }
            if (!SteamClient.IsValid) { DebugConsole.LogWarning<NetworkCustomUtilities>("SteamCheck(): Steam is offline!"); return false; }
            return true;
        }

        public async UniTask<Texture2D> GetPlayerNumberPlayerPortrait(int _playerNumber, LorvotiaSteamUtils.AvatarSize _avatarSize)
        {
            // Returns null without Steam, so callers must handle a missing texture.
            if (!IsUsingSteamTransport || SteamLobby.Instance == null) return null;
            return await SteamLobby.Instance.TryGetClientIdSteamAvatar_Tex2D(GetPlayerNumberClientId(_playerNumber), _avatarSize);
        }

        public UniTask<Texture2D> GetSteamIdPlayerPortrait(ulong _steamId, LorvotiaSteamUtils.AvatarSize _avatarSize) => LorvotiaSteamUtils.GetAvatar_Async(_steamId, _avatarSize);

        public async UniTask<Texture2D> GetClientIdPlayerPortraitOrDefault(ulong _clientId, LorvotiaSteamUtils.AvatarSize _avatarSize, Texture2D _default)
        {
            Texture2D portrait = null;
            if (IsUsingSteamTransport && SteamLobby.Instance != null)
                portrait = await SteamLobby.Instance.TryGetClientIdSteamAvatar_Tex2D(_clientId, _avatarSize);
            // The default is used when Steam is off or no avatar came back.
            return portrait != null ? portrait : _default;
        }

        /// <summary>Server: tells every client which Steam user each client id is.</summary>
        [ServerOnly]
        public void ClientIdSteamIds_Sync()
        {
            NetworkOps.ThrowIfNotServer(nameof(ClientIdSteamIds_Sync));
            List<SteamLobbyClient> clients = SteamLobby.Instance.LobbyClients;
            // Sends two parallel arrays in the same order, so index i of each describes one lobby
            // client.
            ClientIdSteamIds_Sync_ClientRpc(clients.Select(c => c.ClientId).ToArray(), clients.Select(c => c.SteamId).ToArray());
        }

        [ClientRpc]
        void ClientIdSteamIds_Sync_ClientRpc(ulong[] _clientIds, ulong[] _steamIds)
        {
            // The host keeps the server's own list. Clients rebuild theirs by pairing the arrays
            // by index and look each Steam name up locally.
            if (IsHost) return;
            SteamLobby.Instance.LobbyClients = _clientIds.Select((clientId, i) => new SteamLobbyClient
            {
                ClientId = clientId,
                SteamId = _steamIds[i],
                SteamName = LorvotiaSteamUtils.GetSteamUserIdName(_steamIds[i]),
            }).ToList();
        }
        #endregion

        #region Pending requests
        readonly HashSet<ulong> pendingRequests = new HashSet<ulong>();

        public bool IsClientRequestPending(ulong _clientId) => pendingRequests.Contains(_clientId);
        /// <summary>
        /// Has no server check; duplicate adds do nothing because the set is keyed by client id.
        /// </summary>
        public void SetClientPendingRequest(ulong _clientId) => pendingRequests.Add(_clientId);

        /// <summary>Server: the request was answered; the client may send the next one.</summary>
        [ServerOnly]
        public void ClearClientPendingRequest_ServerToClientRpg(ulong _clientId)
        {
            NetworkOps.ThrowIfNotServer(nameof(ClearClientPendingRequest_ServerToClientRpg));
            pendingRequests.Remove(_clientId);
            // The host's own id shares the server's set, and a client that left has nothing to
            // clear, so neither gets the RPC.
            if (IsClientConnected(_clientId) && _clientId != LocalClientId)
                ClearClientPendingRequest_ClientRpc(_clientId, NetworkOps.ClientRpcParamsTarget(_clientId));
        }

        [ClientRpc]
        void ClearClientPendingRequest_ClientRpc(ulong _clientId, ClientRpcParams _clientRpcParams = default)
        {
            // The host already removed the id on the server side.
            if (IsHost) return;
            pendingRequests.Remove(_clientId);
        }
        #endregion

        #region Ready-up barrier
        readonly HashSet<ulong> readyClients = new HashSet<ulong>();

        /// <summary>The clients (seated players, or all connected clients) the server still waits for.</summary>
        ulong[] GetUnreadyClients(bool _nonPlayersAwait) =>
            ConnectedClientIds.Where(id => (_nonPlayersAwait || GetClientIdPlayerNumber(id) > 0) && !readyClients.Contains(id)).ToArray();

        public ulong[] UnreadyClients => GetUnreadyClients(false);

        /// <summary>Tells the server this client is ready.</summary>
        [ReadyUp]
        public void ClientIsReady_NTSRpg()
        {
            // The server marks itself directly, since a ServerRpc from the server to itself is not
            // needed.
            if (IsServer) readyClients.Add(LocalClientId);
            else ClientIsReady_ServerRpc();
        }

        /// <summary>
        /// RequireOwnership = false lets any client call this on the server-owned object. The
        /// sender id comes from the RPC params, not from an argument.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void ClientIsReady_ServerRpc(ServerRpcParams _rpcParams = default) => readyClients.Add(_rpcParams.Receive.SenderClientId);

        /// <summary>
        /// Server: waits until every client is ready, warns after <paramref name="timeoutDelay"/> seconds and
        /// gives up after <paramref name="timeout"/> seconds (of game time); then the barrier opens for the next wait.
        /// </summary>
        [AwaitReadyUp]
        public static async UniTask AwaitClientsReady_Async(float timeoutDelay = 5f, float timeout = 15f, bool _nonPlayersAwait = false, string _context = "")
        {
            // Instance is read once. When it is null the loop never runs and the wait returns at
            // once.
            NetworkCustomUtilities self = Instance;
            float start = Time.time;
            bool warned = false;
            // The condition is re-checked after every FixedUpdate yield, so a client that becomes
            // ready is seen within one physics tick.
            while (self != null && self.GetUnreadyClients(_nonPlayersAwait).Length > 0)
            {
                float waited = Time.time - start;
                // With the defaults, the warning logs once after 5 s and the loop gives up after
                // 15 s, still listing who was unready.
                if (waited >= timeout)
                {
                    DebugConsole.LogWarning<NetworkCustomUtilities>($"AwaitClientsReady_Async({_context}): Timed out! Unready: {string.Join(", ", self.GetUnreadyClients(_nonPlayersAwait))}");
                    break;
                }
                if (!warned && waited >= timeoutDelay)
                {
                    warned = true;
                    DebugConsole.LogWarning<NetworkCustomUtilities>($"AwaitClientsReady_Async({_context}): Still waiting for clients {string.Join(", ", self.GetUnreadyClients(_nonPlayersAwait))}...");
                }
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            }
            // The set is cleared whether everyone was ready or the wait timed out. A client that
            // reports ready after this point counts toward the next wait only.
            if (self != null) self.readyClients.Clear();
        }

        /// <summary>
        /// Set by the ClientRpc and consumed by AwaitServerGoAhead_Async. If the RPC arrives before
        /// the wait starts, the flag stays set and the wait returns at once.
        /// </summary>
        bool goAhead;

        /// <summary>Server to clients: everyone is ready, go on.</summary>
        [ClientRpc]
        public void GoAhead_ClientRpc() => goAhead = true;

        public async UniTask AwaitServerGoAhead_Async()
        {
            while (!goAhead) await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            // Reset, so the next wait needs a new GoAhead_ClientRpc.
            goAhead = false;
        }
        #endregion

        #region Spawning
        public static IDictionary<ulong, NetworkObject> SpawnedObjects => NetworkManager.Singleton.SpawnManager.SpawnedObjects;
        /// <summary>Raised on each client with the id of a network object the server spawned.</summary>
        public static event Action<ulong> OnNetworkObjectSpawned_Id;

        public static T GetSpawnedNetObj<T>(ulong _networkObjectId) where T : Component =>
            SpawnedObjects.TryGetValue(_networkObjectId, out NetworkObject networkObject) ? networkObject.GetComponent<T>() : null;

        /// <summary>Server: spawns a copy of the prefab and announces it on the server.</summary>
        [ServerOnly]
        public NetworkObject SpawnNetworkObject(NetworkObject _prefab)
        {
            NetworkOps.ThrowIfNotServer(nameof(SpawnNetworkObject));
            NetworkObject networkObject = Instantiate(_prefab);
            // Spawn(true) ties the object's lifetime to the scene it is in.
            networkObject.Spawn(true);
            // The event fires only in the server's process; clients are not told.
            OnNetworkObjectSpawned_Id?.Invoke(networkObject.NetworkObjectId);
            return networkObject;
        }

        /// <summary>Server: spawns a copy of the prefab and announces it on every client.</summary>
        [ServerOnly]
        public NetworkObject SpawnNetworkObject_V2(NetworkObject _prefab)
        {
            NetworkOps.ThrowIfNotServer(nameof(SpawnNetworkObject_V2));
            NetworkObject networkObject = Instantiate(_prefab);
            networkObject.Spawn(true);
            // The ClientRpc reaches every client, the host included, so each process raises
            // OnNetworkObjectSpawned_Id itself.
            NetworkObjectSpawned_ClientRpc(networkObject.NetworkObjectId);
            return networkObject;
        }

        [ClientRpc]
        void NetworkObjectSpawned_ClientRpc(ulong _networkObjectId) => OnNetworkObjectSpawned_Id?.Invoke(_networkObjectId);
        #endregion
    }
}
