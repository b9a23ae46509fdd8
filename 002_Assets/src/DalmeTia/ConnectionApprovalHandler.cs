using BraleDor;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using Netcode.Extensions;
#endif
using System;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using XtraOps;

namespace DalmeTia
{
    public class ConnectionApprovalHandler : MonoBehaviour
    {
        public static ConnectionApprovalHandler Instance { get; private set; }
        private NetworkManager m_NetworkManager;

        [SerializeField]
        private byte playerLimit = 4;

        [Tooltip(
            "Stores the RequestPayloads of each connected client. Used to link ClientIds and SteamIds because connecting clients send their SteamId via the payload. (SteamIds are checked against Steam's backend.)"
        )]
        [SerializeField]
        private UDictionary<ulong, RequestPayloadInfo> clientIdRequestPayloads = new UDictionary<ulong, RequestPayloadInfo>();

        [MyBox.ReadOnly]
        [Tooltip(
            "Stores unique tickets for clients that have already been approved and are due to reconnect."
        )]
        [SerializeField]
        private List<int> approvalTickets = new List<int>();

        [Tooltip("This is set to \"False\" on the title screen for some reason and I forget why.")]
        [SerializeField]
        private bool allowSelfDestruct;

        [SerializeField]
        private bool _isUnlocked;

        [Tooltip(
            "Used to disconnect client without triggering ErrorScreen. (Used when quitting or denying a client request.)"
        )]
        [SerializeField]
        private bool catchError = false;

        [Tooltip("Scene that's loaded as a failsafe against dropped connections.")]
        [SerializeField]
        private string errorScenePath = "";

        #region Init
        private void TrySetSingleton()
        {
            if (Instance == this)
            {
                return;
            }

            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                try
                {
                    enabled = false;
                    if (allowSelfDestruct)
                        Destroy(gameObject.transform.root.gameObject);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public void SetSingleton()
        {
            if (Instance == this)
                return;

            Instance.enabled = false;
            enabled = true;
            Instance = this;
        }
        #endregion

        #region Properties
        public bool IsUnlocked
        {
            get { return _isUnlocked; }
            set { _isUnlocked = value; }
        }

        public bool IsLocked
        {
            get { return !_isUnlocked; }
            set { _isUnlocked = !value; }
        }

        public byte PlayerLimit
        {
            get { return playerLimit; }
        }

        public void SetPlayerLimit(byte _playerLimit, bool _kickSurplusPlayers = false)
        {
            playerLimit = _playerLimit;

            if (!_kickSurplusPlayers)
                return;

            if (NetworkCustomUtilities.Instance == null)
                throw new NullReferenceException("NetworkCustomUtilities.Instance is null!");

            if (!NetworkCustomUtilities.Instance.PlayerNumbersInitialized)
                return;

            for (int i = 0; i < NetworkCustomUtilities.Instance.ConnectedClientIds.Count; i++)
            {
                ulong id = NetworkCustomUtilities.Instance.ConnectedClientIds[i];
                if (NetworkCustomUtilities.Instance.GetClientIdPlayerNumber(id) > playerLimit)
                {
                    KickClientId(id);
                }
            }
        }
        #endregion

        #region Client Management

        [ServerOnly]
        private void KickClientId(ulong _clientId)
        {
            NetworkOps.ThrowIfNotServer(nameof(KickClientId));

            if (NetworkManager.Singleton == null)
                throw new NullReferenceException("NetworkManager.Singleton is null!");

            string name = NetworkCustomUtilities.Instance.GetClientIdPlayerName(_clientId);
            NetworkManager.Singleton.DisconnectClient(_clientId, UIMenuError.DCReasons.Kicked.ToString());

            if (!NetworkCustomUtilities.Instance.IsUsingSteamTransport)
                return;

            if (!SteamLobby.Instance.TryGetClientIdSteamId(_clientId, out ulong steamId))
                return;
            
            SteamLobby.Instance.currentLobby?.SendChatString($"kick {steamId}");
        }

        [ServerOnly]
        public void KickClientIds(params ulong[] _clientIds)
        {
            for (int i = 0; i < _clientIds.Length; i++)
            {
                KickClientId(_clientIds[i]);
            }
        }

        [ServerOnly]
        private bool IsSessionVacant()
        {
            NetworkOps.ThrowIfNotServer(nameof(IsSessionVacant));
            return NetworkManager.Singleton.ConnectedClients.Count < PlayerLimit;
        }

        private bool WasErrorCaught()
        {
            bool wasCaught = catchError;
            catchError = false;
            return wasCaught;
        }

        /// <summary>
        /// Tickets are used for maintaining connection between disconnected and reconnecting or
        /// switching-transport clients. (Client ID can change.)
        /// </summary>
        /// <param name="_ticket"></param>
        public void PreApproveTicket(int _ticket)
        {
            approvalTickets.Add(_ticket);
        }

        /// <summary>
        /// Stores the RequestPayloads of each connected client. Used to link ClientIds and SteamIds
        /// because connecting clients send their SteamId via the payload. (SteamIds are checked 
        /// against Steam's backend.)
        /// </summary>
        [ServerOnly]
        public UDictionary<ulong, RequestPayloadInfo> ClientIdRequestPayloads
        {
            get
            {
                return clientIdRequestPayloads;
            }
        }
        #endregion

        /// <summary>
        /// This is the logic for the approval check, much like you'd expect from the name.
        /// (This can be customized. I just moved this here for neatness.)
        /// </summary>
        private void ApprovalCheck(NetworkManager.ConnectionApprovalRequest request, NetworkManager.ConnectionApprovalResponse response)
        {
            Log($"Incoming client connection! (ID:{request.ClientNetworkId.Colored()}) Running approval check...");

            CheckApprovalConditions(ref response, request.Payload);

            response.Pending = false; // Nullifies the manual pending check carried out in the function above.

            if (response.Approved)
            {
                DebugConsole.Yippee(this, $"Connection APPROVED! request.ClientNetworkId:{request.ClientNetworkId.Colored()}");
            }
            else
            {
                DebugConsole.LogWarning(this, $"Connection DENIED: {response.Reason.QtClrd("#FF5A5A")}");
            }

            if (!response.Approved)
                return;

            // Map clientId to RequestPayloadInfo.
            RequestPayloadInfo.TryParsePayloadBytes(request.Payload, out RequestPayloadInfo requestPayloadInfo);
            clientIdRequestPayloads[request.ClientNetworkId] = requestPayloadInfo;
            clientIdRequestPayloads.RebuildCache_EDITOR();

            response.CreatePlayerObject = true;
            response.Position = GetPlayerSpawnPosition();
        }

        private void CheckApprovalConditions(ref NetworkManager.ConnectionApprovalResponse _response, byte[] _payload)
        {
            string payloadStr = RequestPayloadInfo.StringFromBytes(_payload);
            Log($"Connection Approval Payload: {payloadStr.Clrd("#FF5A5A").Qt()}");
            RequestPayloadInfo.TryParsePayloadBytes(_payload, out RequestPayloadInfo payloadObj);
            
            if (!approvalTickets.Contains(payloadObj.Ticket) && !IsUnlocked)
            {
                // Prepare to catch error as this means the connection has failed.
                catchError = true;
            }

            if (!IsUnlocked)
            {
                _response.Approved = false;
                _response.Reason = $"{ConnectionResponseReason.CRR_RoomLocked}";
                return;
            }

            if (!IsSessionVacant())
            {
                _response.Approved = false;
                _response.Reason = $"{ConnectionResponseReason.CRR_RoomFull}";
                return;
            }

            if (payloadObj.GameVersion != GameConfig.BuildVersion)
            {
                _response.Approved = false;
                _response.Reason = $"{ConnectionResponseReason.CRR_IncorrectGameVersion};{GameConfig.BuildVersion};{payloadObj.GameVersion}";
                return;
            }

            if (NetworkCustomUtilities.Instance.IsUsingSteamTransport)
            {
                if (!SteamLobby.IsUserInCurrentLobby(payloadObj.ULongTicket))
                {
                    _response.Approved = false;
                    _response.Reason = $"{ConnectionResponseReason.CRR_Steam_NotInLobby}";

                    DebugConsole.LogWarning<ConnectionApprovalHandler>($"CheckApprovalConditions(): Client-provided SteamId doesn't belong to any members of the current lobby. Alleged Name: {LorvotiaSteamUtils.GetSteamUserIdName(payloadObj.ULongTicket).Clrd("#FF5A5A")}");
                    return;
                }

                // Check if SteamId is already connected to something.
                if (SteamLobby.Instance.TryGetSteamIdClientId(payloadObj.ULongTicket, out ulong clientId))
                {
                    _response.Approved = false;
                    _response.Reason = $"{ConnectionResponseReason.CRR_Steam_AlreadyPresent}";

                    DebugConsole.LogWarning<ConnectionApprovalHandler>($"CheckApprovalConditions(): Client-provided SteamId is already connected to a ClientId. SteamId({LorvotiaSteamUtils.GetSteamUserIdName(payloadObj.ULongTicket).Clrd("#FF5A5A")}), ClientId({clientId.Colored()})");
                    return;
                }

                DebugConsole.LogWarning<ConnectionApprovalHandler>("CheckApprovalConditions(): Room is using Steam network transport. Client is already validated on Steam's back-end. Ticket approval system skipped.");
                // NOTE: Path continues when using SteamP2PTransport.
            }
            else if (!approvalTickets.Contains(payloadObj.Ticket)) // UNET Approval System / Friend's Clients To Connect Candidates
            {
                _response.Approved = false;
                int ticket = MathOps.RandomInt(int.MinValue, int.MaxValue);
                approvalTickets.Add(ticket);
                _response.Reason = $"{ConnectionResponseReason.CRR_Success};{"TICKET_"}{ticket:X8}";
                Log($"Client PSEUDO-APPROVAL: {_response.Reason.QtClrd("#FF5A5A")}");
                return;
            }

            _response.Approved = true;
            _response.Reason = $"{ConnectionResponseReason.CRR_Success}";
            approvalTickets.Remove(payloadObj.Ticket);
        }

        [Serializable]
        public enum ConnectionResponseReason : byte
        {
            CRR_Success,
            CRR_RoomLocked,
            CRR_RoomFull,
            CRR_IncorrectGameVersion,
            CRR_Steam_NotInLobby,
            CRR_Steam_AlreadyPresent,
            CRR_ConnectionTimedOut,
            CRR_GeneralError
        }

        public static ConnectionResponseReason ParseCRR(string _crr, out string _additionalInfo)
        {
            ConnectionResponseReason result = ConnectionResponseReason.CRR_GeneralError;
            _additionalInfo = string.Empty;

            string[] split = _crr.Split(';');
            if (string.IsNullOrEmpty(split[0]))
            {
                return ConnectionResponseReason.CRR_GeneralError;
            }

            // Parse reason codes.
            if (!Enum.TryParse(split[0], true, out result))
            {
                return ConnectionResponseReason.CRR_GeneralError;
            }

            // Collect additional info.
            if (split.Length > 1)
            {
                _additionalInfo = split[1];
            }

            return result;
        }

        public Vector3 GetPlayerSpawnPosition()
        {
            return Vector3.zero;
        }

        #region Connection and Transitions   
        [Callback]
        private void OnClientDisconnectCallback(ulong _clientId)
        {
            PrintFactors(_clientId);
            DebugConsole.Log(this, $"OnClientDisconnectCallback(ClientId({_clientId.Colored()})) REASON: {m_NetworkManager.DisconnectReason.QtClrd("#FF5A5A")}");

            if (!IsUnlocked && WasErrorCaught())
            {
                // Not a problem.
                return;
            }

            if (m_NetworkManager.IsServer && !IsUnlocked)
            {
                // Client disconnected before acceptance. Probably lost connection.
                DebugOps.Warning("Client disconnected! Attempting to load error scene.");
            }
        }

        [Callback]
        private void OnClientStopped(bool _wasHost)
        {
            Debug.Log($"{nameof(OnClientStopped)}()");
            PrintFactors(9999);
            Debug.Log($"UIMenuError.{nameof(UIMenuError.DisconnectReason)}: \"{UIMenuError.DisconnectReason}\"");

            if (m_NetworkManager.IsServer && UIMenuError.DisconnectReason != UIMenuError.DCReasons.None)
            {
                // Server already knows, so just exit.
                return;
            }

            if (m_NetworkManager.IsClient && !m_NetworkManager.IsServer && UIMenuError.DisconnectReason == UIMenuError.DCReasons.ClientLeftRoom)
            {
                UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ErrorGeneral);
                return;
            }

            if (WasErrorCaught())
            {
                // Not a problem.
                return;
            }

            if (m_NetworkManager.DisconnectReason.Contains("TICKET_"))
            {
                // Expected input during approval-required connections.
                return;
            }

            if (m_NetworkManager.DisconnectReason.Contains($"{ConnectionResponseReason.CRR_Success}"))
            {
                // Stupid backend approval system.
                return;
            }

            // Client probably lost connection.
            if (!m_NetworkManager.IsServer)
                UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ErrorGeneral);

            if (m_NetworkManager.DisconnectReason.Length > 0
                && Enum.TryParse(m_NetworkManager.DisconnectReason, true, out UIMenuError.DCReasons dcReasons))
                UIMenuError.SetDisconnectReason(dcReasons);

            if (SceneManager.GetActiveScene().buildIndex == 0)
                return;

            LoadErrorScene();
        }

        private void PrintFactors(ulong _obj)
        {
            Debug.Log("FACTORS:\n"
                + $"_obj:         {_obj}\n"
                + $"IsServer:     {m_NetworkManager.IsServer}\n"
                + $"IsClient:     {m_NetworkManager.IsClient}\n"
                + $"IsUnlocked:   {IsUnlocked}\n"
                + $"CatchError:   {catchError}\n"
                + "Reason:       " + m_NetworkManager.DisconnectReason + "\n"
                + $"IsConnectedClient: {m_NetworkManager.IsConnectedClient}\n");
        }

        private void SceneLoadClean(string _path)
        {
            if (gameObject == null)
            {
                return;
            }
            Scene scene = gameObject.scene;
            foreach (GameObject rootGameObject in scene.GetRootGameObjects())
            {
                if (rootGameObject != gameObject)
                {
                    SceneManager.MoveGameObjectToScene(rootGameObject, SceneManager.GetActiveScene());
                }
            }

            SceneManager.LoadScene(_path);
            Time.timeScale = 1;
        }
        #endregion

        #region Networking Boilerplate
        void Awake()
        {
            TrySetSingleton();
        }

        void Start()
        {
            m_NetworkManager = GetComponent<NetworkManager>();

            if (m_NetworkManager == null)
            {
                // This script is too important for the container that houses it to be null.
                enabled = false;
                return;
            }

            m_NetworkManager.OnClientDisconnectCallback += OnClientDisconnectCallback;
            m_NetworkManager.OnClientStopped += OnClientStopped;

            // Custom callback that denies/approves client attempts to connect.
            m_NetworkManager.NetworkConfig.ConnectionApproval = true;
            m_NetworkManager.ConnectionApprovalCallback = ApprovalCheck;
        }

        void Cleanup()
        {
            if (m_NetworkManager == null)
                return;

            m_NetworkManager.OnClientDisconnectCallback -= OnClientDisconnectCallback;
        }

        void OnDestroy()
        {
            Cleanup();
        }

        void OnApplicationQuit()
        {
            Cleanup();
        }
        #endregion

        public string ErrorScenePath
        {
            get { return errorScenePath; }
        }

        public static void LoadErrorScene()
        {
            try
            {
                Ops.SceneLoadClean(Instance.ErrorScenePath);
            }
            catch (Exception)
            {
                Ops.SceneLoadClean_ByName("error");
            }
        }


        private void Log(string _message)
        {
            DebugConsole.Log(this, _message);
        }

        #region Console Commands

        [Command(nameof(ConnectionApprovalHandler), "CMD_HEADER")]
        private static void CmdHeader() { }

        [Command("mp_maxplayers", "Set player limit (ConnectionApprovalHandler).")]
        public static void ProcCmd_MpMaxPlayers()
        {
            static string CommandInfo()
            {
                string arg0 = $"mp_maxplayers";
                string arg1 = $"<color=#b8d7a2>{Instance.playerLimit}</color>";
                string arg2 = $"<color=#b8d7a2>{4}</color>";
                CommandManager.TryGetCommandDesc(arg0, out string arg3);
                return ($"{arg0.Qt().Clrd("#FF5A5A")} = " +
                    $"{arg1.Qt().Clrd("#FF5A5A")} ( def. {arg2.Qt().Clrd("#FF5A5A")} )\n" +
                    $" - {arg3}\n" +
                    $" - Usage: <color=#FFFFFF>{arg0} <byte:limit></color>\n");
            }

            if (!CommandManager.AnyArgumentProvided())
            {
                DebugConsole.Log(CommandInfo());
                return;
            }

            if (!CommandManager.TryParseNextArg_Int(out int limit))
            {
                DebugConsole.LogError(typeof(LorvotiaSteamUtils), "ERROR: Invalid limit!");
                DebugConsole.Log(CommandInfo());
                return;
            }    

            Instance.SetPlayerLimit((byte)limit, true);
            DebugConsole.Log<ConnectionApprovalHandler>($"mp_maxplayers set to {limit.Colored()}");
        }
        #endregion
    }
}
