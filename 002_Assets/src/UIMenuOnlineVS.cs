using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

using Cysharp.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;

using Steamworks;
using Steamworks.Data;

using MyBox;
using VInspector;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;

using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using DalmeTia;
using BraleDor;
using LocalizationManagerRuntime;
using XtraOps;
using XtraOps.Types;

using static XtraOps.Ops;
using static XtraOps.DebugOps;
using static XtraOps.ColorOps;
using static SteamLobby;

using Color = UnityEngine.Color;

// ===========================================================
public class UIMenuOnlineVS : MonoBehaviour {
    //
    #region inspector

    [Header("NetworkManager Refs")]
    [MustBeAssigned]
    [SerializeField] private NetworkManager networkManager_Unity;

    /// <summary>
    /// Both transport setups used by the host and join routes go through this reference
    /// (ConfigureUnityTransport and ConfigureSteamTransport). StartServer_RT also reads the lobby
    /// scene build index from NetworkCustomUtilities.Instance.
    /// </summary>
    [Tooltip("Doesn't need to be assigned, but needs to be present in scene.")]
    [MustBeAssigned]
    [SerializeField] private NetworkCustomUtilities networkCustomUtilities;

    [SerializeField] int maxPlayers;

    /// <summary>
    /// Receives the red Steam-offline message when StartLobby_RT stops because the Steam client is
    /// not online.
    /// </summary>
    [MustBeAssigned]
    [SerializeField] TextMeshProUGUI tmp_hostInfoDesc;

    // ------------------------------------

    [SerializeField] string m_LobbyScene = "";

    // ------------------------------------
    // Localization util
    
    [SerializeField] Lowk LK_SetupInfo_None = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.SetupInfo.None"
    };

    /// <summary>
    /// Each Lowk pairs a string table with an entry key, and call sites fetch the text with
    /// GetLocalizedString. Most call sites pass an English literal such as "ROOM" alongside the
    /// key.
    /// </summary>
    [SerializeField] Lowk LK_Header_RoomName = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "OnlineVS.UI.RoomName"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_SteamOffline = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.SteamOffline"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_SteamClientOffline = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.SteamClientOffline"
    };

    [SerializeField] Lowk LK_SetupInfo_Seats = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.Seats"
    };

    [SerializeField] Lowk LK_SetupInfo_CPU = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.CPU"
    };

    [SerializeField] Lowk LK_RoomMenu_Setupinfo_FFA = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.FFA"
    };

    [SerializeField] Lowk LK_SetupInfo_Table = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.Table"
    };

    [SerializeField] Lowk LK_SetupInfo_Cards = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.Cards"
    };

    [SerializeField] Lowk LK_SetupInfo_Timer = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.Timer"
    };

    [SerializeField] Lowk LK_SetupInfo_Timer_None = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.Timer.None"
    };

    [SerializeField] Lowk LK_SetupInfo_Utilities = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "RoomMenu.Setupinfo.Utilities"
    };

    [SerializeField] Lowk LK_SetupInfo_MaxOdds = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "Room.Setupinfo.Utilities.MaxOdds"
    };

    //

    [SerializeField] Lowk LK_UIText_Fair = new Lowk
    {
        TableName = "UI Text",
        EntryKeyName = "FAIR"
    };

    [SerializeField] Lowk LK_UIText_Normal = new Lowk
    {
        TableName = "UI Text",
        EntryKeyName = "NORMAL"
    };

    [SerializeField] Lowk LK_UIText_Pity = new Lowk
    {
        TableName = "UI Text",
        EntryKeyName = "PITY"
    };

    // ------------------------------------

    [Tooltip("Nothing here...")]
    [SerializeField] Lowk LK_SetupInfo_NothingHere = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.Browser.NothingHere"
    };

    [Tooltip("No one is\naround to help.")]
    [SerializeField] Lowk LK_SetupInfo_NoResults = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.SetupInfo.NoResults"
    };
    
    /// <summary>
    /// GetFocusedLobbySetupInfo shows this in place of the setup text when any step of reading a
    /// lobby's metadata throws, including the deliberate rethrow after a bad utility pool string.
    /// </summary>
    [Tooltip("\"Room contains\ncorrupted data.\"")]
    [SerializeField] Lowk LK_SetupInfo_CorruptedRoom = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.SetupInfo.CorruptedRoom"
    };

    // ------------------------------------
    // Server / LAN
    
    [SerializeField] Lowk LK_UIMenuOnlineVS_Tab_Direct_Connecting = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.Tab.Direct.Connecting"
    };
    
    [SerializeField] Lowk LK_UIMenuOnlineVS_Tab_Direct_IP_InvalidInput = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.Tab.Direct.IP.InvalidInput"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_Tab_Direct_InvalidIP = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.Tab.Direct.InvalidIP"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_Tab_Direct_InvalidPort = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.Tab.Direct.InvalidPort"
    };
    
    /// <summary>
    /// Written to lobbyInfoOut at the start of a Steam join. ConnectionFail_TEST compares the field
    /// against this text to detect that something else has overwritten it in the meantime.
    /// </summary>
    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Validating = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomCheck.Validating"
    };

    /// <summary>
    /// Used for three cases: a Steam lobby refresh that exceeds its 5-second limit, a disconnect
    /// reason parsed as a time-out, and any empty reason passed to ServerJoinDenied.
    /// </summary>
    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomCheck_TimedOut = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomCheck.TimedOut"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Locked = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomCheck.Locked"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Full = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomCheck.Full"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomCheck_WrongGameVersion = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomCheck.WrongGameVersion"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomCheck_AlreadyPresent = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomCheck.AlreadyPresent"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_DoesntExist = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.DoesntExist"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_NotAllowed = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.NotAllowed"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Full = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.Full"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Error = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.Error"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Banned = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.Banned"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Limited = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.Limited"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_ClanDisabled = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.ClanDisabled"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_CommunityBan = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.CommunityBan"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_MemberBlockedYou = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.MemberBlockedYou"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_YouBlockedMember = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.YouBlockedMember"
    };

    [SerializeField] Lowk LK_UIMenuOnlineVS_LobbyTab_RoomEnter_RatelimitExceeded = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomEnter.RatelimitExceeded"
    };

    /// <summary>
    /// This success text is shown after both a direct-server approval and a Steam lobby join, and
    /// the callers always tint it red.
    /// </summary>
    [SerializeField] Lowk LK_UIMenuOnlineVS_ConnectionResponse_Success = new Lowk
    {
        TableName = "OnlineVs",
        EntryKeyName = "UIMenuOnlineVS.LobbyTab.RoomCheck.Joined"
    };

    // ------------------------------------
    // OnlineMenu (Steam)
    
    [MustBeAssigned]
    [Header("Steam Lobby")]
    [SerializeField] Button lobbyStart;
    /// <summary>
    /// RenderHostLobbyUI shows this object instead of lobbyStart while the Steam client is offline,
    /// so only one of the two is active at a time.
    /// </summary>
    [SerializeField] GameObject lobbyError;
    /// <summary>
    /// Set from an int by Set_UiLobbyVisibility. It is handed to ConfigureSteamTransport both when
    /// hosting and when joining a lobby.
    /// </summary>
    [SerializeField] LobbyVisibility uiLobbyVisibility;
    
    // -
    
    [VInspector.Foldout("Direct Join Menu")]
    byte fo_sjm;

    /// <summary>
    /// Only the exact string "WAN" makes StartServer_RT look up the public IP; any other value,
    /// including the default "LAN", uses the local address.
    /// </summary>
    [Header("Server")]
    [SerializeField] string serverNetworkMode = "LAN";
    /// <summary>
    /// StartServer_RT parses this as a ushort. A non-numeric value or one outside 0–65535 stops
    /// hosting with a logged error before the cinematic starts.
    /// </summary>
    [SerializeField] string serverPort = "27015";

    /// <summary>
    /// Index into discoveredServerInfos; -1 means nothing is focused. The focus and inspect
    /// callbacks from the LAN list overwrite it.
    /// </summary>
    [ReadOnly]
    [SerializeField] int focusedLanServerIndex = -1;

    /// <summary>
    /// Its ListButtons are indexed by Set_UIJoinServerButtonNavs_ToLastSelectedServer, so button i
    /// has to correspond to discoveredServerInfos[i].
    /// </summary>
    [SerializeField]
    [MustBeAssigned]
    BraleDor.UIScrollViewList _UIScrollViewList_LAN;

    [MustBeAssigned]
    [SerializeField] TextMeshProUGUI tmpServerRoomName;

    [SerializeField]
    [MustBeAssigned]
    TextMeshProUGUI tmpServerRoomSetupInfo;

    [SerializeField]
    [MustBeAssigned]
    Button uiJoin_Server_Start;

    /// <summary>
    /// EventSystemSetFocus_Backup selects this after a refresh, but only when nothing is selected
    /// or the current selection carries a UISelectionForcer.
    /// </summary>
    [Tooltip("Used in case the last selected object was destroyed.")]
    [SerializeField]
    [MustBeAssigned]
    Selectable serverBrowserFallbackSelection;

    [SerializeField]
    [MustBeAssigned]
    GameObject serverBrowserLoadingIcon;

    // ------------------------------------

    [Header("Server Address Input")]

    [ReadOnly]
    [SerializeField] string joinServerIP = string.Empty;

    /// <summary>
    /// Holds a port string that has already been normalised by ServerPort_ValidateInputFieldValue.
    /// JoinServer parses it again before connecting.
    /// </summary>
    [SerializeField] string joinServerPort = "27015";

    //

    LanServerDiscoveryAsync lanDiscovery;
    /// <summary>
    /// Filled after each discovery pass, in the same order as the names handed to the LAN list, so
    /// a list index maps straight onto this array.
    /// </summary>
    ServerInfo[] discoveredServerInfos;

    /// <summary>
    /// Raised only from the disconnect handler when the server refuses the connection. Input errors
    /// caught inside JoinServer do not raise it.
    /// </summary>
    public UnityEvent OnServerJoinDenied;

    [VInspector.EndFoldout]
    byte efo_sjm;

    //

    [VInspector.Foldout("Steam Lobby Browser")]
    byte fo_slm;

    /// <summary>
    /// Starts as an empty array, so index checks work before the first query. GetLobbies replaces
    /// it, and list entry i corresponds to lobbies[i].
    /// </summary>
    Lobby[] lobbies = new Lobby[0];

    /// <summary>
    /// When true, the "already present" message is still written, but the join continues to
    /// SteamLobby.JoinLobby instead of stopping.
    /// </summary>
    [Tooltip("Enable this to allow attempts to join a lobby you're already in.")]
    [SerializeField] bool bypassImposterCheck = false;

    /// <summary>
    /// -1 means no lobby is focused. Join_FocusedLobbyWithoutTicket_V2 treats -451 specially, and
    /// SetFocusedLobby skips the detail and navigation refresh for values below -1.
    /// </summary>
    [ReadOnly]
    [SerializeField] int focusedLobbyIndex = -1;

    /// <summary>
    /// Limits the list labels built in GetLobbies and GetLobbies_TEST. With 32, a 40-character
    /// label keeps its first 29 characters plus "...", giving exactly 32.
    /// </summary>
    [Tooltip("Lobbies with names longer than this will be truncated.")]
    [SerializeField] int lobbyNameMaxLength = 32;

    //

    [SerializeField]
    [MustBeAssigned]
    BraleDor.UIScrollViewList lobbyBrowser;

    [SerializeField]
    [MustBeAssigned]
    GameObject lobbyBrowserLoadingIcon;
    
    [MustBeAssigned]
    [SerializeField] Button joinLobby_Start;

    [Tooltip("Used in case the last selected object was destroyed.")]
    [SerializeField]
    [MustBeAssigned]
    Selectable lobbyBrowserFallbackSelection;

    /// <summary>
    /// Stored in upper case by SetBrowserLobbyCode. UpdateLobbyBrowser passes it to GetLobbies,
    /// where an empty value means "list every public lobby".
    /// </summary>
    [SerializeField]
    [ReadOnly]
    string roomCode = "";

    /// <summary>
    /// CheckClipboardDodoCodeAutoFill writes clipboard codes into this field.
    /// Yield_AndInvokeEndEdit fires its onEndEdit event to run the field's listeners.
    /// </summary>
    [MustBeAssigned]
    [SerializeField] TMP_InputField tmpDodoCode;

    /// <summary>
    /// Status line for Steam join attempts. Before it is written, LobbyInfoOut_Shrink toggles
    /// whether it auto-sizes or word-wraps.
    /// </summary>
    [SerializeField]
    TextMeshProUGUI lobbyInfoOut;

    [SerializeField]
    [MustBeAssigned]
    TextMeshProUGUI tmpRoomName;

    [MustBeAssigned]
    [SerializeField]
    TextMeshProUGUI tmpSetupInfoA;

    [MustBeAssigned]
    [SerializeField]
    TextMeshProUGUI tmpSetupInfoBHeader;

    [SerializeField]
    [MustBeAssigned]
    TextMeshProUGUI tmpSetupInfoBSubheader;

    [SerializeField]
    [MustBeAssigned]
    TextMeshProUGUI tmpSetupInfoBMaxOdds;

    [VInspector.EndFoldout]
    byte efo_slm;
    
    //

    [Tooltip("Used to tell TutorialSequence.cs to play a cinematic upon joining a multiplayer game. This is needed because TutorialSequence.cs exists in a different assembly and cannot be referenced directly.")]
    public UnityEvent OnStartMultiplayer;

    /// <summary>
    /// True from StartMultiplayerCinematic until StartMultiplayerCinematicComplete. Every
    /// connection coroutine polls it each FixedUpdate, so a listener must eventually call the
    /// completion method or those coroutines never continue.
    /// </summary>
    [Tooltip("Set by TutorialSequence to tell this script to proceed with the multiplayer connection process.")]
    [ReadOnly][SerializeField] bool awaitingSequenceEnd = false;
    
    //
    #endregion
    //
    
    // ============================================================
    // ============================================================

    #region connection

    private void ConfigureUnityTransport(string _fullAddress, string _listenAddress = "0.0.0.0") {
        // Expects "host:port". Split puts the host at index 0 and the port at index 1, so a string
        // with no colon throws on index 1, and ushort.Parse throws on a non-numeric or
        // out-of-range port.
        string[] ip_port = _fullAddress.Split(':', StringSplitOptions.None);
        string ip = ip_port[0];
        string port = ip_port[1];
        
        // The object is activated and made the singleton before the next lines, because they reach
        // the transport through NetworkManager.Singleton.
        networkManager_Unity.gameObject.SetActive(true);
        networkManager_Unity.SetSingleton();
        NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = ip;
        NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port = ushort.Parse(port);
        NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.ServerListenAddress = _listenAddress;
        networkManager_Unity.GetComponent<ConnectionApprovalHandler>().SetSingleton();
    }

    #endregion
    #region base misc

    CancellationToken ctod;
    /// <summary>
    /// Passed to UniTaskOps.Yield_WhileAlive by Yield_AndInvokeEndEdit as its cancellation token.
    /// </summary>
    public CancellationToken CTOD => ctod;
    
    //
    #endregion
    #region util
    #region localization

    string GetLocalizedTimerValue(string _value) {
        // Examples: "0" becomes the localized "NONE"; "15" becomes the watch sprite tag followed
        // by "15"; "abc", null or "40000" (above short.MaxValue) return "???". "00" parses but is
        // not equal to "0", so it gets the sprite prefix.
        string returnVal = _value;
        
        // INVALID VALUE!
        if (!short.TryParse(_value, out short result)) {
            return "???";
        }
        
        // "0" = NONE!
        if (returnVal == "0") {
            returnVal = LK_SetupInfo_Timer_None.GetLocalizedString("NONE");
        }
        // Colored number
        else {
            returnVal = "<sprite name=\"alpha_watch\" color=#FF0000>" + returnVal;
        }
        
        return returnVal;
    }

    string GetLocalizedCPULevelName(AIPlayer.AIDifficultyPreset _cpuLevel) {
        // Presets not listed in the switch keep their enum name as the displayed text.
        string returnVal = _cpuLevel.ToString();
        
        switch(_cpuLevel) {
            case AIPlayer.AIDifficultyPreset.FAIR:
                returnVal = LK_UIText_Fair.GetLocalizedString();
                break;
            case AIPlayer.AIDifficultyPreset.NORMAL:
                returnVal = LK_UIText_Normal.GetLocalizedString();
                break;
            case AIPlayer.AIDifficultyPreset.PITY:
                returnVal = LK_UIText_Pity.GetLocalizedString();
                break;
        }
        
        return returnVal;
    }

    string GetLocalizedCPULevelName(string _cpuLevel) {
        // "NULL" is returned both for metadata that is not an integer and for a value
        // EnumOps.TryParse does not accept.
        string returnVal = "NULL";
        
        // INVALID STRING!
        if (!StrOps.TryParseInt(_cpuLevel, out int result)) {
            return returnVal;
        }

        // INVALID ENUM VALUE!
        if (!EnumOps.TryParse((byte)result, out AIPlayer.AIDifficultyPreset cpuLevel)) {
            return returnVal;
        }

        // OK!
        returnVal = GetLocalizedCPULevelName(_cpuLevel: cpuLevel);      
        return returnVal;
    }
    
    //
    #endregion
        
    //
    #endregion
    #region network logic / host

    public string ServerNetworkMode {
        get => serverNetworkMode;
        set => serverNetworkMode = value;
    }

    public string ServerPort {
        get => serverPort;
        set => serverPort = value;
    }

    public void Start_Server() {
        // Uses the current serverNetworkMode and serverPort values, so setters called from UI must
        // run before this.
        StartCoroutine(StartServer_RT(serverNetworkMode, serverPort));
    }

    IEnumerator StartServer_RT(string _networkMode, string _port) {
        // no port
        if (!ushort.TryParse(_port ?? "", out ushort port)) {
            Debug.LogError($"\nERROR: Invalid port!\n");
            yield break;
        }

        // Blocks here until the sequence listener calls StartMultiplayerCinematicComplete.
        StartMultiplayerCinematic();
        while (awaitingSequenceEnd) { yield return YieldOps.FixedUpdate; }

        // Start server.
        string address = "127.0.0.1";

        // The public-IP request is polled once per frame until it completes. GetResult then
        // returns its value, or rethrows its exception, which would end the coroutine.
        if (_networkMode == "WAN") {
            var ipRequest = NetworkOps.GetPublicIPAddress_Async();
            while (!ipRequest.Status.IsCompleted()) { yield return null; }
            address = ipRequest.GetAwaiter().GetResult();
        }
        else {
            address = NetworkOps.GetLocalIPAddress();
        }

        // The host is configured with its own advertised address and the chosen port, combined
        // into the "host:port" form that the transport setup splits.
        networkCustomUtilities.ConfigureUnityTransport(address + ":" + _port);

        // Detaching first makes this object its own root, so DontDestroyOnLoad keeps exactly this
        // menu object alive through the scene load that follows.
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject.transform.root);

        // Load the lobby scene, wait until it has finished loading to start the host.
        AsyncOperation operation = SceneManager.LoadSceneAsync(NetworkCustomUtilities.Instance.LobbySceneBuildIndex);
        // The host is started only after the lobby scene has fully loaded, so network objects
        // spawn into that scene rather than the menu.
        while (!operation.isDone) { yield return YieldOps.FixedUpdate; }

        // Four cryptographically random bytes are turned into an int ticket, so any value,
        // including negatives, is possible.
        byte[] ticketBytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
            rng.GetBytes(ticketBytes);
        }
        int ticketNumber = BitConverter.ToInt32(ticketBytes, 0);
        // The host pre-approves its own ticket and then sends the same ticket in its payload,
        // which lets the approval handler accept the host's own connection.
        ConnectionApprovalHandler.Instance.PreApproveTicket(ticketNumber);

        // Payload for a direct host: the ticket, a zero where the Steam routes put a SteamId, and
        // the build version.
        NetworkManager.Singleton.NetworkConfig.ConnectionData = new RequestPayloadInfo(ticketNumber, 0, GameConfig.BuildVersion).ToBytes();
        NetworkManager.Singleton.StartHost();

        // Runs after StartHost, once this menu object has outlived the scene change it was carried
        // through.
        Destroy(gameObject.transform.root.gameObject);
    }

    //

    public void Set_UiLobbyVisibility(int _uiLobbyVisibility) {
        // The int from the UI is cast straight to LobbyVisibility without a range check, so UI
        // values must match the enum's underlying numbers.
        uiLobbyVisibility = (LobbyVisibility)_uiLobbyVisibility;
    }

    public void RenderHostLobbyUI() {
        // Only toggles visibility of the start button and error object; StartLobby_RT repeats the
        // online check at start time.
        if (!LorvotiaSteamUtils.IsSteamClientOnline()) {
            lobbyStart.gameObject.SetActive(false);
            lobbyError.gameObject.SetActive(true);
            return;
        }

        lobbyStart.gameObject.SetActive(true);
        lobbyError.gameObject.SetActive(false);
    }
    
    [UnityEventCallback]
    public void Start_Lobby() {
        StartCoroutine(StartLobby_RT());
    }

    IEnumerator StartLobby_RT() {
        // Checked again here because Steam may have gone offline since RenderHostLobbyUI ran.
        if (!LorvotiaSteamUtils.IsSteamClientOnline()) {
            DebugConsole.LogError<UIMenuOnlineVS>("[ERROR] StartLobby_RT(): Steam Client is offline!");
            tmp_hostInfoDesc.text = LK_UIMenuOnlineVS_SteamOffline.GetLocalizedString("Steam is offline!").Clrd(Color.red);
            yield break;
        }
        
        // Disabled before the cinematic wait, so repeated presses cannot queue a second hosting
        // coroutine.
        lobbyStart.interactable = false;

        StartMultiplayerCinematic();
        while (awaitingSequenceEnd) { yield return YieldOps.FixedUpdate; }

        // The player's Steam name, or an empty string when it is null, is passed along with the
        // chosen visibility.
        networkCustomUtilities.ConfigureSteamTransport(SteamClient.Name ?? "", uiLobbyVisibility);

        transform.SetParent(null);
        DontDestroyOnLoad(gameObject.transform.root);

        // Load the lobby scene, wait until it has finished loading to start the host.
        AsyncOperation operation = SceneManager.LoadSceneAsync(m_LobbyScene);
        // This route loads the lobby scene by name, unlike StartServer_RT, which uses a build
        // index.
        while (!operation.isDone) { yield return YieldOps.FixedUpdate; }

        // Steam hosts send ticket 0 and their own SteamId; direct hosts send a random ticket and 0
        // instead.
        RequestPayloadInfo clientPayloadInfo = new RequestPayloadInfo(0, SteamClient.SteamId, GameConfig.BuildVersion);
        NetworkManager.Singleton.NetworkConfig.ConnectionData = clientPayloadInfo.ToBytes();

        // The Steam host task is polled once per frame until it completes, and its Result is read
        // afterwards.
        var startHost_Async = SteamLobby.Instance.StartHost(128);
        while (!startHost_Async.Status.IsCompleted()) { yield return null; }
        var steamResult = startHost_Async.GetAwaiter().GetResult();
        
        // Any result other than OK records a general error as the disconnect reason and loads the
        // error scene.
        if (steamResult != Result.OK) {
            UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ErrorGeneral);
            ConnectionApprovalHandler.LoadErrorScene();
        }

        // Reached on both success and failure, so the menu object is destroyed either way.
        Destroy(gameObject.transform.root.gameObject);

        yield break;
    }

    //
    #endregion
    #region network logic / Steam Lobby

    public void ValidateLobbyName(TMP_InputField inputField) {
        // Ignores whatever was typed and always resets the field to the player's name followed by
        // "'s Lobby".
        inputField.text = $"{SteamClient.Name}'s Lobby";
    }
    
    //
    #endregion
    #region network logic / Server/LAN
    
    public void DiscoverLanServers() {
        // The loading icon stays visible until DiscoverServers finishes populating the list.
        serverBrowserLoadingIcon?.SetActive(true);

        tmpServerRoomName.text = LK_SetupInfo_None.GetLocalizedString("SELECT A ROOM.");
        tmpServerRoomSetupInfo.text = string.Empty;

        // Create search thing for LAN.
        lanDiscovery = networkManager_Unity.GetComponent<LanServerDiscoveryAsync>();

        // lanDiscovery has to be assigned before this coroutine runs, because the coroutine uses
        // it on its first line.
        StartCoroutine(DiscoverServers());
    }

    IEnumerator DiscoverServers() {
        // Waits for the whole discovery coroutine, so the results read on the next line are
        // complete.
        yield return StartCoroutine(lanDiscovery.DiscoverLanServersAsync(useBroadcast: true));

        discoveredServerInfos = lanDiscovery.GetDiscoveredServerInfos_DA();
        // Labels keep discovery order, which keeps list index i equal to discoveredServerInfos
        // index i.
        string[] options = discoveredServerInfos.Select(x => x.Name).ToArray();

        //

        void SetFocus(int x) {
            SetFocusedLanServer(x);
            return;
        }

        void Inspect(int x) {
            InspectServerSetupInfo(x);
            return;
        }

        // Focusing an entry selects the Join button, while inspecting an entry only refreshes the
        // detail panel.
        _UIScrollViewList_LAN.PopulateScrollViewList(
            strings: options,
            setFocus: SetFocus,
            inspect: Inspect
        );
        // Points the Join button's left navigation back at the last focused entry, or at entry 0
        // when nothing is focused.
        Set_UIJoinServerButtonNavs_ToLastSelectedServer();

        // Selection is only moved when nothing is selected or the selection is a UISelectionForcer
        // placeholder, so an existing selection survives a refresh.
        EventSystemSetFocus_Backup(serverBrowserFallbackSelection.gameObject);
        serverBrowserLoadingIcon?.SetActive(false);
    }
    
    //

    [Callback]
    void SetFocusedLanServer(int _index) {
		// Unlike InspectServerSetupInfo, this also moves selection to the Join button and re-links
		// its navigation.
		focusedLanServerIndex = _index;
		GetFocusedServerSetupInfo();
        EventSystemSetFocus(uiJoin_Server_Start.gameObject);
        Set_UIJoinServerButtonNavs_ToLastSelectedServer();
		return;
	}

    [UnityEventCallback]
    void InspectServerSetupInfo(int _serverIndex) {
        // Updates the focused index and the detail panel without moving selection, so browsing
        // entries does not jump to the Join button.
        focusedLanServerIndex = _serverIndex;
        GetFocusedServerSetupInfo();
    }

    void GetFocusedServerSetupInfo() {
		// These defaults remain when the focused index is out of range, for example -1 before
		// anything is chosen.
		string roomNameOut = LK_SetupInfo_NothingHere.GetLocalizedString();
        string setupInfoOut = LK_SetupInfo_NoResults.GetLocalizedString();

        // inspect focused lobby
        if (discoveredServerInfos.IsIndexValid(focusedLanServerIndex)) {
            ServerInfo chosenLobby = discoveredServerInfos[focusedLanServerIndex];

            string infoBody = string.Empty;
            
            // Room Name
            string infoHeader_roomName = LK_Header_RoomName.GetLocalizedString("ROOM");

            infoBody = $"\"{chosenLobby.Name}\"";
            // The name is quoted first, so the limit counts the quotes. A 30-character name
            // becomes 32 characters quoted and is cut to its first 23 characters plus "...",
            // dropping the closing quote.
            if (infoBody.Length > 26) {
                infoBody = infoBody.SafeSubstring(0, 23) + "...";
            }
            roomNameOut = infoHeader_roomName + ": " + infoBody.Clrd(Color.white);

            // Collapses a doubled colon when the localized header already ends in one; "ROOM:"
            // plus ": " becomes "ROOM: ".
            roomNameOut = roomNameOut.Replace("::", ":");

            // Room Setup Info - Detailed
            // A. Host's IP & joinable port
            setupInfoOut = chosenLobby.IPAddress ?? "";
            // The setup panel shows the host address on one line and its traffic port on the next.
            setupInfoOut = setupInfoOut + "\n" + chosenLobby.TrafficPort;
        }

        //
        // APPLY CHANGES
        //

        tmpServerRoomName.text = roomNameOut;
        tmpServerRoomSetupInfo.text = setupInfoOut;
    }

    void Set_UIJoinServerButtonNavs_ToLastSelectedServer() {
        // -1 (no focus) falls back to button 0, so ListButtons must contain the chosen index.
        int lastSelectedServerIndex = focusedLanServerIndex > -1 ? focusedLanServerIndex : 0;

        Button selectedButton = _UIScrollViewList_LAN.ListButtons[lastSelectedServerIndex];

        // Only the left link is set here. The other directions are passed as null to
        // NewModifiedNavigation.
        uiJoin_Server_Start.navigation = XtraOps.UIOps.NewModifiedNavigation(
            uiJoin_Server_Start.navigation,
            selectOnUp: null,
            selectOnDown: null,
            selectOnLeft: selectedButton,
            selectOnRight: null
        );
    }
    
    //

    [UnityEventCallback]
    public void Join_FocusedLANServer() {
        // Passes "..." rather than an empty string, so ServerJoinDenied shows the dots and not the
        // time-out text.
        if (!discoveredServerInfos.IsIndexValid(focusedLanServerIndex)) {
            ServerJoinDenied("...");
            return;
        }

        ServerInfo chosenServer = discoveredServerInfos[focusedLanServerIndex];

        // Goes through the same validation as a typed address, so a discovered server with a bad
        // IP or port is refused by JoinServer.
        JoinServer(chosenServer.IPAddress, chosenServer.TrafficPort);
    }

    /// <summary>
    /// Only writes the reason into the server setup panel. Callers that also need
    /// OnServerJoinDenied raise it themselves.
    /// </summary>
    void ServerJoinDenied(string _reason) {
        // Populate the blank reason slot with something more appropriate for the case anyway.
        if (_reason.Length < 1) {
            // An empty reason is replaced with the time-out text, so the panel never ends up blank
            // after a failure.
            _reason = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_TimedOut.GetLocalizedString("FAILED TO JOIN ROOM!\n(Connection timed out.)");
        }

        tmpServerRoomSetupInfo.text = _reason;
    }

    public void SetJoinServerIP(string _ip) {
        joinServerIP = _ip;
    }

    [UnityEventCallback]
    public void ServerIP_ValidateInputFieldValue(TMP_InputField _ipInputField) {
        // The typed text is replaced in the field with the localized "INVALID!" text, and the
        // stored IP is cleared. A later join therefore fails IP parsing in JoinServer.
        if (!IPAddress.TryParse(_ipInputField.text, out IPAddress validIP)) {
            // invalid ip address
            _ipInputField.text = LK_UIMenuOnlineVS_Tab_Direct_IP_InvalidInput.GetLocalizedString("INVALID!");
            // An empty IP makes Join_ProvidedServerAddress fail at the IP check in JoinServer.
            SetJoinServerIP(string.Empty);
            return;
        }

        // On success, set this value.
        SetJoinServerIP(validIP.ToString());
    }

    [Unused]
    public void ServerIP_SelectOnValidationSuccess(Selectable _selectable) {
        if (joinServerIP != string.Empty) {
            _selectable.Select();
        }
    }

    public void SetJoinServerPort(string _port) {
        joinServerPort = _port;
    }

    [UnityEventCallback]
    public void ServerPort_ValidateInputFieldValue(TMP_InputField _portInputField) {
        // Anything that is not 0–65535 resets both the field and the stored port to "27015"; for
        // example "70000" becomes "27015", and "00080" is stored as "80".
        if (!ushort.TryParse(_portInputField.text ?? "", out ushort port)) {
            // invalid port
            _portInputField.text = "27015";
            SetJoinServerPort("27015");
            return;
        }

        // On success, set this value.
        SetJoinServerPort(port.ToString());
    }

    [Unused]
    public void ServerPort_SelectOnValidationSuccess(Selectable _selectable) {
        if (joinServerPort != string.Empty) {
            _selectable.Select();
        }
    }

    [UnityEventCallback]
    public void Join_ProvidedServerAddress() {
        // Uses the values stored by the two validators, not the input fields' current text.
        JoinServer(joinServerIP, joinServerPort);
    }

    /// <summary>
    /// Joins a LAN server while BYPASSING Steam!
    /// </summary>
    void JoinServer(string _ipAddress, string _port) {
        DebugConsole.Log<UIMenuOnlineVS>("JoinServer(" +
                                                $"_ipAddress:{_ipAddress.Clrd(Numeric)}, " +
                                                $"_port:{_port.Clrd(Numeric)}" +
                                                ");"
        );

        // Written before validation so the panel reacts immediately. A validation failure
        // overwrites it right away through ServerJoinDenied.
        tmpServerRoomSetupInfo.text = LK_UIMenuOnlineVS_Tab_Direct_Connecting.GetLocalizedString("Connecting...");

        // bad IP
        if (!IPAddress.TryParse(_ipAddress, out IPAddress ipAddress)) {
            // IP and port are checked before any transport change, so bad input leaves
            // NetworkManager untouched.
            string newError = LK_UIMenuOnlineVS_Tab_Direct_InvalidIP.GetLocalizedString("Invalid IP address!");
            ServerJoinDenied(newError);
            return;
        }

        // no port
        if (!ushort.TryParse(_port ?? "", out ushort port)) {
            string newError = LK_UIMenuOnlineVS_Tab_Direct_InvalidPort.GetLocalizedString("Invalid port!");
            ServerJoinDenied(newError);
            return;
        }

        // basic setup
        string resolvedIP = _ipAddress + ":" + _port;

        // The IP and port are re-joined into "host:port", the form the transport setup splits
        // again.
        networkCustomUtilities.ConfigureUnityTransport(resolvedIP);

        // The handler removes itself on the first disconnect, so each join attempt holds one
        // subscription until the server answers.
        NetworkManager.Singleton.OnClientDisconnectCallback += JoinServer_OnClientDisconnect;

        // The first connection carries ticket 0 and no SteamId. The server's reply arrives as a
        // disconnect reason that the handler parses.
        RequestPayloadInfo clientPayloadInfo = new RequestPayloadInfo(0, 0, GameConfig.BuildVersion);
        NetworkManager.Singleton.NetworkConfig.ConnectionData = clientPayloadInfo.ToBytes();
        // No scene change happens yet; the lobby scene is loaded only after the server approves
        // and returns a ticket.
        NetworkManager.Singleton.StartClient();
    }

    [Callback]
    void JoinServer_OnClientDisconnect(ulong _clientId) {
        // cleanup
        NetworkManager.Singleton.OnClientDisconnectCallback -= JoinServer_OnClientDisconnect;

        DebugConsole.Log<NetworkCustomUtilities>("Disconnected: " + NetworkManager.Singleton.DisconnectReason, gameObject);

        // parse dc reason
        ConnectionApprovalHandler.ConnectionResponseReason crr = ConnectionApprovalHandler.ParseCRR(NetworkManager.Singleton.DisconnectReason, out string additionalInfo);

        // Connection SUCCEEDED! :)
        if (crr == ConnectionApprovalHandler.ConnectionResponseReason.CRR_Success) {
            // On success the additional info is the ticket string that ServerJoinedApproved_RT
            // reuses for the real connection.
            StartCoroutine(ServerJoinedApproved_RT(additionalInfo));
            return;
        }

        // Connection FAILED! :(   |  PROCESS REASON!
        string reason_cnFail = GetLocalizedConnectionResponseReason(crr, additionalInfo);

        // The localized reason goes into the server panel, and listeners of OnServerJoinDenied are
        // notified afterwards.
        ServerJoinDenied(reason_cnFail);
        OnServerJoinDenied?.Invoke();
    }

    IEnumerator ServerJoinedApproved_RT(string _ticket) {
        // Confirms the approval before the cinematic and the scene load begin.
        tmpServerRoomSetupInfo.text = LK_UIMenuOnlineVS_ConnectionResponse_Success.GetLocalizedString("JOINED.").Clrd(Color.red);

        StartMultiplayerCinematic();
        while (awaitingSequenceEnd) { yield return YieldOps.FixedUpdate; }

        transform.SetParent(null);
        DontDestroyOnLoad(gameObject.transform.root);

        // Load the lobby scene, wait until it has finished loading to start the client.
        AsyncOperation operation = SceneManager.LoadSceneAsync(m_LobbyScene);
        while (!operation.isDone) { yield return YieldOps.FixedUpdate; }

        // The second connection sends the ticket parsed from the server's first reply, so the
        // approval handler can match it against the ticket it issued.
        RequestPayloadInfo clientPayloadInfo = new RequestPayloadInfo(RequestPayloadInfo.ParseTicketString(_ticket), 0, GameConfig.BuildVersion);
        NetworkManager.Singleton.NetworkConfig.ConnectionData = clientPayloadInfo.ToBytes();
        NetworkManager.Singleton.StartClient();

        // Destroyed after StartClient, once the lobby scene is loaded and the menu is no longer
        // needed.
        Destroy(gameObject.transform.root.gameObject);
        yield break;
    }

    /// <summary>
    /// Maps each parsed response reason to localized text. Any reason not listed falls back to the
    /// generic error message.
    /// </summary>
    string GetLocalizedConnectionResponseReason(ConnectionApprovalHandler.ConnectionResponseReason _crr, string _additionalInfo) {
        string reason = string.Empty;

        switch(_crr) {
			case ConnectionApprovalHandler.ConnectionResponseReason.CRR_Success:
                reason = LK_UIMenuOnlineVS_ConnectionResponse_Success.GetLocalizedString("JOINED.").Clrd(Color.red);
				break;

			case ConnectionApprovalHandler.ConnectionResponseReason.CRR_RoomLocked:
                reason = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Locked.GetLocalizedString("ROOM IS LOCKED!");
				break;

			case ConnectionApprovalHandler.ConnectionResponseReason.CRR_RoomFull:
                reason = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Full.GetLocalizedString("ROOM IS FULL!");
				break;

			case ConnectionApprovalHandler.ConnectionResponseReason.CRR_IncorrectGameVersion:
                reason = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_WrongGameVersion.GetLocalizedString("INVALID GAME VERSION!\nRoom: <RoomVersion>\nYou: <ClientVersion>");

                // The room version comes from the additional info only when it is longer than one
                // character; otherwise "..." is shown, so a one-character version also reads
                // "...".
                string roomVersion = _additionalInfo.Length > 1 ? _additionalInfo : "...";
                reason = reason.Replace("<RoomVersion>", roomVersion);
                reason = reason.Replace("<ClientVersion>", GameConfig.BuildVersion);
				break;

			case ConnectionApprovalHandler.ConnectionResponseReason.CRR_Steam_NotInLobby:
                reason = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Error.GetLocalizedString("FAILED TO JOIN ROOM!\n(Error.)");
				break;

			case ConnectionApprovalHandler.ConnectionResponseReason.CRR_Steam_AlreadyPresent:
                reason = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_AlreadyPresent.GetLocalizedString("FAILED TO JOIN ROOM!\n(You're already in here?)");
				break;

			case ConnectionApprovalHandler.ConnectionResponseReason.CRR_ConnectionTimedOut:
                reason = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_TimedOut.GetLocalizedString("FAILED TO JOIN ROOM!\n(Connection timed out.)");
				break;

			default:
                reason = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Error.GetLocalizedString("FAILED TO JOIN ROOM!\n(Error.)");
				break;
		}

        return reason;
    }
    
    //
    #endregion
    //
    [UnityEventCallback]
    public void SetBrowserLobbyCode(string _lobbyCode) {
        // Upper-casing makes codes match regardless of case, so "ab3c" is stored and searched as
        // "AB3C".
        roomCode = _lobbyCode.ToUpperInvariant();
    }

    [UnityEventCallback]
    public void ClearBrowserLobbyCode() {
        roomCode = "";
    }

    /// <summary>
    /// Checks clipboard for a dodo code, fills it into the global dodoCode input field if found.
    /// </summary>
    [UnityEventCallback]
    public void CheckClipboardDodoCodeAutoFill() {
        // Clipboard auto-fill for the room code field. Line breaks, tabs and spaces are removed as
        // well as outer whitespace, so a code copied across lines or with spacing still parses.
        string clipboard = Ops.GetClipboardText().Trim();

        clipboard = clipboard.Replace("\r", string.Empty);
        clipboard = clipboard.Replace("\t", string.Empty);
        clipboard = clipboard.Replace("\n", string.Empty);
        clipboard = clipboard.Replace(" ", string.Empty);

        // BAD POTENTIAL CODE!
        if (!StrOps.TryParseBase33(clipboard, out ulong codeAsUlong, logSuffixes: false)) {
            // Clipboard text that TryParseBase33 rejects leaves the input field unchanged.
            return;
        }

        // CLIPBOARD CONTAINS USABLE CODE!
        tmpDodoCode.text = clipboard;

        // AUTOMATIC REFRESH IF THIS WAS FROM GAMEPAD
        if (InputOps.IsCurrentInputDeviceGamepad()) {
            // Only gamepad users get the automatic search, because they cannot easily confirm the
            // field by typing.
            Yield_AndInvokeEndEdit().Forget();
        }
    }

    async UniTaskVoid Yield_AndInvokeEndEdit() {
        try {
            // Waits one FixedUpdate before the first invoke. The code treats a true result from
            // the helper as a signal to stop early.
            if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)) {
                return;
            }

            // Fires onEndEdit up to 10 times, one FixedUpdate apart, each time with the field's
            // current text.
            for (int i = 0; i < 10; i++) {
                tmpDodoCode.onEndEdit.Invoke(tmpDodoCode.text);

                if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)) {
                    return;
                }
            }
        }
        catch (Exception e) {
            Debug.LogError($"{e}");
        }
    }
    
    [Unused]
    public void OpenOnScreenKeyboard() {
        if (!TouchScreenKeyboard.isSupported) {
            DebugOps.Warning("TouchScreenKeyboard is NOT supported!");
            return;
        }

        TouchScreenKeyboard.Open(string.Empty);
    }

    //
    // LOBBY BROWSER
    //
    [UnityEventCallback]
    public void UpdateLobbyBrowser() {
        // Searches with the stored upper-case code; an empty code lists every public lobby of the
        // same build version.
        GetLobbies(roomCode);
    }
    
    /// <summary>
    /// Retreives valid lobbies from Steam service and populates the server browser.
    /// </summary>
    async void GetLobbies(string _dodoCode) {
        // The detail panels and the status line are cleared before any lookup, so stale data from
        // a previous lobby is not left showing.
        lobbyBrowserLoadingIcon?.SetActive(true);

        tmpRoomName.text = LK_SetupInfo_None.GetLocalizedString();
        tmpSetupInfoA.text = string.Empty;
        tmpSetupInfoBHeader.text = string.Empty;
        tmpSetupInfoBSubheader.text = string.Empty;
        tmpSetupInfoBMaxOdds.text = string.Empty;
        lobbyInfoOut.text = string.Empty;

        // Codes containing either substring bypass Steam and fill the list from GetLobbies_TEST
        // instead.
        if (_dodoCode.Contains("451F") || _dodoCode.Contains("233C")) {
            GetLobbies_TEST().Forget();
            return;
        }

        // When offline, the list holds a single entry showing the offline text, and the lobbies
        // array is not replaced.
        if (!LorvotiaSteamUtils.IsSteamClientOnline()) {
            string steamIsOffline = LK_UIMenuOnlineVS_SteamOffline.GetLocalizedString("Steam is offline!");

            var steamIsOfflineList = new List<string>() {
                steamIsOffline
            };

            // Also writes the offline message to the status line, in addition to the single list
            // entry.
            lobbyInfoOut.text = LK_UIMenuOnlineVS_SteamClientOffline.GetLocalizedString("STEAM CLIENT IS OFFLINE!");

            void SetFocus_Offline(int x) {
                SetFocusedLobby(x);
                return;
            }

            lobbyBrowser.PopulateScrollViewList(
                strings: steamIsOfflineList.ToArray(),
                setFocus: SetFocus_Offline
            );

            return;
        }

        // NO CODE
        if (_dodoCode.Length < 1) {
            // Without a code, only lobbies whose Hidden value equals bool.ToString's "False" and
            // whose version equals this build are requested.
            lobbies = await SteamMatchmaking.LobbyList
                    .WithKeyValue(LobbyMetaDataKeys.Hidden.ToString(), false.ToString())

                    .WithKeyValue(LobbyMetaDataKeys.GameVersion.ToString(), GameConfig.BuildVersion ?? "")
                
                   .RequestAsync();
        }
        // WITH CODE
        else {
            // With a code, hidden lobbies can be found too, because the Hidden filter is replaced
            // by a match on the room code. The build version must still match.
            lobbies = await SteamMatchmaking.LobbyList
                    .WithKeyValue(LobbyMetaDataKeys.DodoCode.ToString(), _dodoCode)

                    .WithKeyValue(LobbyMetaDataKeys.GameVersion.ToString(), GameConfig.BuildVersion ?? "")
                
                   .RequestAsync();
        }

        //
        List<string> options = new List<string>();
    
        // A null result is replaced with an empty array, so later index checks and the list
        // population both see zero lobbies.
        if (lobbies == null) {
            lobbies = new Lobby[0];
        }
        else {
            foreach (Lobby lobby in lobbies) {
                // Each lobby is refreshed one after another, so member counts and names in the
                // labels are current. The total wait grows with the number of lobbies.
                await lobby.RefreshAsync();

                // Label format is "(members/max) name", for example "(2/4) My Room".
                string lobbyName = $"({lobby.MemberCount}/{lobby.GetMaxMembers()}) {lobby.GetData(LobbyMetaDataKeys.RoomName.ToString())}";       
                if (lobbyName.Length > lobbyNameMaxLength) {
                    lobbyName = lobbyName.SafeSubstring(0, lobbyNameMaxLength - 3) + "...";
                }
                options.Add(lobbyName);
                Debug.Log(lobbyName);
            }
        }

        void SetFocus(int x) { SetFocusedLobby(x); return; }
        void Inspect(int x) { InspectLobby(x); return; }

        // Options are built in lobby order, keeping list index i equal to lobbies[i] for the
        // callbacks.
        lobbyBrowser.PopulateScrollViewList(
            strings: options.ToArray(),
            setFocus: SetFocus,
            inspect: Inspect
        );
        // Re-links the Join button's left navigation to the focused entry, or to entry 0 when
        // nothing is focused.
        Set_UIJoinLobbyButtonNavs_ToLastSelectedLobby();

        // Selection is only moved when nothing is selected or the selection is a UISelectionForcer
        // placeholder.
        EventSystemSetFocus_Backup(lobbyBrowserFallbackSelection.gameObject);
        lobbyBrowserLoadingIcon?.SetActive(false);
    }

    //

    async UniTaskVoid GetLobbies_TEST() {
        // Waits one second, then fills the list with generated labels and no Steam query.
        await UniTask.WaitForSeconds(1);

        List<string> options = new List<string>();
        int[] seatCounts = new int[] { 2, 4, 6 };
        int maxSeats;

        // Produces 48 labels, three per pass, each with a seat count drawn from 2, 4 or 6.
        for (int i = 0; i < 16; i++) {
            maxSeats = seatCounts.X_GetRandom();
            // The member count comes from MathOps.RandomInt with bounds 1 and maxSeats - 1, so for
            // 2 seats both bounds are 1.
            options.Add($"({MathOps.RandomInt(1, maxSeats - 1)}/{maxSeats}) IT WAS A PLEASURE TO BURN.");

            maxSeats = seatCounts.X_GetRandom();
            options.Add($"({MathOps.RandomInt(1, maxSeats - 1)}/{maxSeats}) TO SEE THINGS EATEN.");

            maxSeats = seatCounts.X_GetRandom();
            options.Add($"({MathOps.RandomInt(1, maxSeats - 1)}/{maxSeats}) TO SEE THINGS BLACKEN AND CHANGE.");
        }

        for (int i = 0; i < options.Count; i++) {
            if (options[i].Length > lobbyNameMaxLength) {
                options[i] = options[i].SafeSubstring(0, lobbyNameMaxLength - 3) + "...";
            }
        }

        // Stores the index and selects the Join button without rendering details; details come
        // only from Inspect here.
        void SetFocus(int x) {
            focusedLobbyIndex = x;
            EventSystemSetFocus(joinLobby_Start.gameObject);
            // Indices of -2 or lower skip the navigation update, matching SetFocusedLobby.
            if (x > -2) {
                Set_UIJoinLobbyButtonNavs_ToLastSelectedLobby();
            }
            return;
        }

        void Inspect(int x) {
            InspectLobby_TEST(x);
            return;
        }

        lobbyBrowser.PopulateScrollViewList(
            strings: options.ToArray(),
            setFocus: SetFocus,
            inspect: Inspect
        );
        Set_UIJoinLobbyButtonNavs_ToLastSelectedLobby();

        EventSystemSetFocus_Backup(lobbyBrowserFallbackSelection.gameObject);
        lobbyBrowserLoadingIcon?.SetActive(false);
    }

    /// <summary>
    /// Renders a fixed sample into the same panels GetFocusedLobbySetupInfo uses. Only the room
    /// name changes with the index, for example "???_3".
    /// </summary>
    void InspectLobby_TEST(int _index) {
        string roomNameOut = LK_SetupInfo_NothingHere.GetLocalizedString();
        string setupInfoOut = LK_SetupInfo_NoResults.GetLocalizedString();
        
        string setupInfoHeaderBOut = "";
        string setupInfoSubheaderBOut = "";
        string setupInfoBoddsBOut = "";

        string infoHeader = string.Empty;
        string infoBody = string.Empty;
        
        // Room Name
        infoHeader = LK_Header_RoomName.GetLocalizedString("ROOM");

        infoBody = $"\"???_{_index}\"";
        if (infoBody.Length > 26) {
            infoBody = infoBody.SafeSubstring(0, 23) + "...";
        }
        roomNameOut = infoHeader + ": " + infoBody.Clrd(Color.white);

        // Room Setup Info - Detailed
        // SEAT COUNT 
        infoHeader = LK_SetupInfo_Seats.GetLocalizedString("SEATS");
        infoBody = $"1/2";
        setupInfoOut = infoHeader + ": " + infoBody.Clrd(Color.white);

        // CPU LEVEL 
        infoHeader = LK_SetupInfo_CPU.GetLocalizedString("CPU");
        infoBody = GetLocalizedCPULevelName(AIPlayer.AIDifficultyPreset.PITY) + "?";
        setupInfoOut = $"{setupInfoOut}\n{infoHeader}: {infoBody.Clrd(Color.white)}";

        // FFA
        infoBody = LK_SetupInfo_NoResults.GetLocalizedString("NO ONE IS\nAROUND TO HELP.").ToUpper();
        setupInfoOut = $"{setupInfoOut}\n{infoBody.Clrd(Color.white)}";

        // TABLE SIZE 
        infoHeader = LK_SetupInfo_Table.GetLocalizedString("TABLE");
        infoBody = $"7x7";
        setupInfoOut = $"{setupInfoOut}\n{infoHeader}: {infoBody.Clrd(Color.white)}";

        // CARD COUNT 
        infoBody = CardSuitCount.FromString("26,13,13,5").AsDecorativeString(Color.red, Color.white);
        setupInfoOut = $"{setupInfoOut}\n{infoBody}";

        // TIMER VALUE
        infoHeader = LK_SetupInfo_Timer.GetLocalizedString("TIMER");
        infoBody = GetLocalizedTimerValue("15");
        setupInfoOut = $"{setupInfoOut}\n{infoHeader}: {infoBody.Clrd(Color.white)}";

        // UTILITY POOL CONFIG A 
        infoHeader = LK_SetupInfo_Utilities.GetLocalizedString("UTILITIES");
        setupInfoHeaderBOut = infoHeader;

        // UTILITY POOL CONFIG B
        infoHeader = LK_SetupInfo_MaxOdds.GetLocalizedString("MAX,ODDS");
        setupInfoSubheaderBOut = infoHeader;

        // Shows the default utility pool configuration for 8 as the sample odds.
        setupInfoBoddsBOut = UtilityPoolConfig.GetDefaults(8).AsDecorativeString(Color.red, Color.white, spriteSize: 125);

        //
        // APPLY CHANGES
        //
        
        roomNameOut = roomNameOut.Replace("::", ":");
        setupInfoOut = setupInfoOut.Replace("::", ":");

        tmpRoomName.text = roomNameOut;
        
        LobbyInfoOut_Shrink(true);
        
        tmpSetupInfoA.text = setupInfoOut;

        tmpSetupInfoBHeader.text = setupInfoHeaderBOut;
        tmpSetupInfoBSubheader.text = setupInfoSubheaderBOut;
        tmpSetupInfoBMaxOdds.text = setupInfoBoddsBOut;
    }

    /// <summary>
    /// Shows the validating text, waits three seconds, then shows the locked message, but only if
    /// the status line still holds the validating text.
    /// </summary>
    public async UniTaskVoid ConnectionFail_TEST() {
        LobbyInfoOut_Shrink(false);
        tmpSetupInfoBHeader.text = "";
        tmpSetupInfoBSubheader.text = "";
        tmpSetupInfoBMaxOdds.text = "";
        
        string uhhh = lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Validating.GetLocalizedString("VALIDATING...");
        lobbyInfoOut.text = uhhh;

        // Three-second pause before the locked message replaces the validating text.
        await UniTask.WaitForSeconds(3);

        // stop if something changed the string
        if (lobbyInfoOut.text != uhhh) {
            // If anything has written the status line during the wait, the stale locked message is
            // not shown.
            return;
        }

        lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Locked.GetLocalizedString("ROOM IS LOCKED!");
        LobbyJoinDenied();
    }

    [UnityEventCallback]
    void SetFocusedLobby(int _lobbyIndex) {
        // Stored even for values below -1, which Join_FocusedLobbyWithoutTicket_V2 can treat as
        // special.
        focusedLobbyIndex = _lobbyIndex;

        // -1 and valid indices refresh the details; -1 renders the "nothing here" defaults because
        // it fails the index check.
        if (_lobbyIndex > -2) {
            GetFocusedLobbySetupInfo();
        }

        // Selection moves to the Join button for every index, including the special ones.
        EventSystemSetFocus(joinLobby_Start.gameObject);

        if (_lobbyIndex > -2) {
            Set_UIJoinLobbyButtonNavs_ToLastSelectedLobby();
        }
    }

    [UnityEventCallback]
    void InspectLobby(int _lobbyIndex) {
        // Refreshes details only; selection stays on the inspected entry.
        focusedLobbyIndex = _lobbyIndex;
        GetFocusedLobbySetupInfo();
    }

    void LobbyInfoOut_Shrink(bool _shrink) {
        // Auto-sizing and word-wrapping are always set opposite to each other: true auto-sizes
        // without wrapping, and false wraps at fixed size for longer status messages.
        lobbyInfoOut.enableAutoSizing = _shrink;
        lobbyInfoOut.enableWordWrapping = _shrink == false;
    }

    void Set_UIJoinLobbyButtonNavs_ToLastSelectedLobby() {
        // -1 falls back to entry 0, so ListButtons must contain the chosen index.
        int lastSelectedLobbyIndex = focusedLobbyIndex > -1 ? focusedLobbyIndex : 0;

        Button selectedButton = lobbyBrowser.ListButtons[lastSelectedLobbyIndex];

        joinLobby_Start.navigation = XtraOps.UIOps.NewModifiedNavigation(
            joinLobby_Start.navigation,
            selectOnUp: null,
            selectOnDown: null,
            selectOnLeft: selectedButton,
            selectOnRight: null
        );
    }

    /// <summary>
    /// Renders a lobby's metadata into the room name, setup, and utility panels. Each value is
    /// parsed from a string, with "???" or "?x?" as placeholders when parsing fails.
    /// </summary>
    void GetFocusedLobbySetupInfo() {
        string roomNameOut = LK_SetupInfo_NothingHere.GetLocalizedString();
        string setupInfoOut = LK_SetupInfo_NoResults.GetLocalizedString();
        
        string setupInfoHeaderBOut = "";
        string setupInfoSubheaderBOut = "";
        string setupInfoBoddsBOut = "";

        // Out-of-range indices, -1 included, keep the defaults and empty utility texts.
        if (lobbies.IsIndexValid(focusedLobbyIndex)) {
            // inspect focused lobby
            Lobby chosenLobby = lobbies[focusedLobbyIndex];
            
            // Any exception inside this block replaces only the setup text. Parts already built,
            // such as the room name or the utility headers, are still applied below.
            try {
                string infoHeader = string.Empty;
                string infoBody = string.Empty;
                
                // Room Name
                infoHeader = LK_Header_RoomName.GetLocalizedString("ROOM");

                chosenLobby.TryGetData(LobbyMetaDataKeys.RoomName.ToString(), out infoBody);
                // Same rule as the LAN panel but without quotes: a 30-character name becomes its
                // first 23 characters plus "...".
                if (infoBody.Length > 26) {
                    infoBody = infoBody.SafeSubstring(0, 23) + "...";
                }
                roomNameOut = infoHeader + ": " + infoBody.Clrd(Color.white);

                // Room Setup Info - Detailed
                // SEAT COUNT 
                infoHeader = LK_SetupInfo_Seats.GetLocalizedString("SEATS");
                // Uses the refreshed member count against the lobby's member limit, for example
                // "3/4".
                infoBody = $"{chosenLobby.MemberCount}/{chosenLobby.GetMaxMembers()}";
                setupInfoOut = infoHeader + ": " + infoBody.Clrd(Color.white);

                // CPU LEVEL 
                infoHeader = LK_SetupInfo_CPU.GetLocalizedString("CPU");
                chosenLobby.TryGetData(LobbyMetaDataKeys.SI_CPULv.ToString(), out infoBody);
                // The raw metadata is parsed and localized; unparseable values display as "NULL".
                infoBody = GetLocalizedCPULevelName(infoBody);
                setupInfoOut = $"{setupInfoOut}\n{infoHeader}: {infoBody.Clrd(Color.white)}";

                // TEAM COUNT
                infoBody = LK_RoomMenu_Setupinfo_FFA.GetLocalizedString("FREE FOR ALL");
                // A parseable team count is turned into a mode label by
                // UIMenuRoomSetup.SetupInfo.GetTeamMode; anything else shows "???", overwriting
                // the FFA text fetched just above.
                if (int.TryParse(chosenLobby.GetData(LobbyMetaDataKeys.SI_TeamCount.ToString()), out int maxTeams)) {
                    infoBody = UIMenuRoomSetup.SetupInfo.GetTeamMode(
                        isLocal: true,
                        maxPlayers: chosenLobby.GetMaxMembers(),
                        maxTeams: maxTeams
                    );
                }
                else {
                    infoBody = "???";
                }
                setupInfoOut = $"{setupInfoOut}\n{infoBody.Clrd(Color.white)}";
                
                // TABLE SIZE 
                infoHeader = LK_SetupInfo_Table.GetLocalizedString("TABLE");
                chosenLobby.TryGetData(LobbyMetaDataKeys.SI_TableSize.ToString(), out infoBody);
                MatrixSize tableSize = default;
                // On success the raw metadata string is displayed unchanged; only a parse failure
                // replaces it with "?x?".
                if (!MatrixSize.TryParse(infoBody, ref tableSize)) {
                    infoBody = "?x?";
                }
                setupInfoOut = $"{setupInfoOut}\n{infoHeader}: {infoBody.Clrd(Color.white)}";

                // CARD COUNT 
                chosenLobby.TryGetData(LobbyMetaDataKeys.SI_CardSuitCounts.ToString(), out string cardSuitCountAsString);
                // The suit counts come from a comma-separated string, in the same form as
                // "26,13,13,5" in the test sample.
                var cardSuitCount = CardSuitCount.FromString(cardSuitCountAsString);  
                infoBody = cardSuitCount.AsDecorativeString(Color.red, Color.white);

                setupInfoOut = $"{setupInfoOut}\n{infoBody}";

                // TIMER VALUE
                infoHeader = LK_SetupInfo_Timer.GetLocalizedString("TIMER");
                // Timer metadata goes through GetLocalizedTimerValue, so "0" shows NONE and
                // invalid values show "???".
                infoBody = GetLocalizedTimerValue(chosenLobby.GetData(LobbyMetaDataKeys.SI_TurnTimer.ToString()));
                setupInfoOut = $"{setupInfoOut}\n{infoHeader}: {infoBody.Clrd(Color.white)}";

                // UTILITY POOL CONFIG A 
                infoHeader = LK_SetupInfo_Utilities.GetLocalizedString("UTILITIES");
                // The utility headers are set before the pool is parsed, so they still appear if
                // parsing throws.
                setupInfoHeaderBOut = infoHeader;

                // UTILITY POOL CONFIG B
                infoHeader = LK_SetupInfo_MaxOdds.GetLocalizedString("MAX,ODDS");
                setupInfoSubheaderBOut = infoHeader;
                
                chosenLobby.TryGetData(LobbyMetaDataKeys.SI_UtilityPoolConfig.ToString(), out string utilityPoolConfig_str);
                // The defaults are replaced only by a successful parse, because any parse failure
                // leaves through the rethrow below.
                UtilityPoolConfig utilityPoolConfig = UtilityPoolConfig.GetDefaults(8);
                try {
                    utilityPoolConfig = UtilityPoolConfig.FromString(utilityPoolConfig_str);
                }
                catch(Exception e) {
                    DebugOps.Warning($"[EXCEPTION] utilityPoolConfig_str: {utilityPoolConfig_str.Clrd("#FF5A5A")}\nDETAILS: {e}");
                    // The rethrow routes a bad pool string into the outer catch so the panel shows
                    // the corrupted-room message; the odds text stays empty.
                    throw new Exception("Throwing in order to trigger \"Room contains corrupted data\" response.");
                }
                    
                setupInfoBoddsBOut = utilityPoolConfig.AsDecorativeString(Color.red, Color.white, spriteSize: 125);
            }
            catch (Exception e) {
                // The failure is logged with the lobby id, owner, and a dump of the metadata to
                // help trace the bad value.
                setupInfoOut = LK_SetupInfo_CorruptedRoom.GetLocalizedString("Room contains\ncorrupted data.");

                DebugConsole.LogError<SteamLobby>(DebugOps.FormattedError(
                    "ERROR",
                        $"Failed to parse metadata for SteamLobby({chosenLobby.Id.Value.Colored()})",
                        new string[] {
                            $"Lobby.Owner.Name: {chosenLobby.Owner.Name}",
                            $"Lobby.Owner.Id: {chosenLobby.Owner.Id}",
                            $"MetaData: {chosenLobby.MetaDataDebugString()}"
                        },
                    e.StackTrace.ColoredNumbers()
                ));
            }
        }
        
        // Doubled colons are collapsed after assembly, for the same localized-header reason as in
        // the LAN panel.
        roomNameOut = roomNameOut.Replace("::", ":");
        setupInfoOut = setupInfoOut.Replace("::", ":");

        tmpRoomName.text = roomNameOut;
        
        LobbyInfoOut_Shrink(true);
        
        tmpSetupInfoA.text = setupInfoOut;

        tmpSetupInfoBHeader.text = setupInfoHeaderBOut;
        tmpSetupInfoBSubheader.text = setupInfoSubheaderBOut;
        tmpSetupInfoBMaxOdds.text = setupInfoBoddsBOut;
    }

    [UnityEventCallback]
    public async void Join_FocusedLobbyWithoutTicket_V2() {
        // -451 routes to ConnectionFail_TEST instead of a Steam join.
        if (focusedLobbyIndex == -451) {
            ConnectionFail_TEST().Forget();
            return;
        }

        // Out-of-range indices, including -1, stop here with no status text written.
        if (!lobbies.IsIndexValid(focusedLobbyIndex)) {
            LobbyJoinDenied();
            return;
        }

        Lobby chosenLobby = lobbies[focusedLobbyIndex];
        
        // The utility panels are cleared and the status line switched to wrapping before messages
        // of several lines are written.
        tmpSetupInfoBHeader.text = string.Empty;
        tmpSetupInfoBSubheader.text = string.Empty;
        tmpSetupInfoBMaxOdds.text = string.Empty;
        LobbyInfoOut_Shrink(false);
        lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Validating.GetLocalizedString("VALIDATING...");

        // Lobby data is refreshed again right before joining, so the checks below use values no
        // more than about 5 seconds old.
        if (!await chosenLobby.RefreshAsyncTimeout(TimeSpan.FromSeconds(5))) {
            lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_TimedOut.GetLocalizedString("FAILED TO JOIN ROOM!\n(Connection timed out.)");
            LobbyJoinDenied();

            // A pause of about two seconds keeps the time-out message visible before GetLobbies
            // clears the status line. The reload uses an empty code, so any room-code filter is
            // dropped.
            await Task.Run(async () => { await Task.Delay(2000); });
            GetLobbies(String.Empty);
            return;
        }
        
        // Lobby is not joinable.
        if (chosenLobby.GetJoinable() != "1") {
            // A lobby counts as open only when GetJoinable returns exactly "1"; any other value,
            // empty included, reads as locked.
            lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Locked.GetLocalizedString("ROOM IS LOCKED!");
            LobbyJoinDenied();
            return;
        }
        
        // Lobby is full.
        if (chosenLobby.MemberCount >= chosenLobby.GetMaxMembers()) {
            // Full means members at or above the limit, so 4 members in a 4-seat lobby are refused
            // here before Steam is asked.
            lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_Full.GetLocalizedString("ROOM IS FULL!");
            LobbyJoinDenied();
            return;
        }

        // Are we trying to join a lobby that is using a different version of the game?
        chosenLobby.TryGetData(LobbyMetaDataKeys.GameVersion.ToString(), out string roomGameVersion);
        // Exact string comparison; a missing version value also differs from the build version and
        // is refused.
        if (GameConfig.BuildVersion != roomGameVersion) {
            lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_WrongGameVersion.GetLocalizedString("INVALID GAME VERSION!\nRoom: <RoomVersion>\nYou: <ClientVersion>");
            lobbyInfoOut.text = lobbyInfoOut.text.Replace("<RoomVersion>", roomGameVersion);
            lobbyInfoOut.text = lobbyInfoOut.text.Replace("<ClientVersion>", GameConfig.BuildVersion);
            LobbyJoinDenied();
            return;
        }

        // if WE'RE CERTAIN IM IN ALREADY
        if (chosenLobby.Members.Where(fren => fren.IsMe).Any()) {
            // The message is written even when bypassImposterCheck lets the join continue, and it
            // is later overwritten by the join result.
            lobbyInfoOut.text = LK_UIMenuOnlineVS_LobbyTab_RoomCheck_AlreadyPresent.GetLocalizedString("FAILED TO JOIN ROOM!\n(You're already in here?)");
            if (!bypassImposterCheck) {
                LobbyJoinDenied();
                return;
            }
        }

        // Each failure result below writes its own localized message to the status line and ends
        // the attempt.
        RoomEnter steamResult = await SteamLobby.Instance.JoinLobby(chosenLobby);
        string bUugH = string.Empty;

        switch (steamResult) {
            case RoomEnter.DoesntExist:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_DoesntExist.GetLocalizedString("FAILED TO JOIN ROOM!\n(Room no longer exists.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.NotAllowed:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_NotAllowed.GetLocalizedString("FAILED TO JOIN ROOM!\n(Not allowed.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.Full:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Full.GetLocalizedString("FAILED TO JOIN ROOM!\n(Room is full.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.Error:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Error.GetLocalizedString("FAILED TO JOIN ROOM!\n(Error.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.Banned:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Banned.GetLocalizedString("FAILED TO JOIN ROOM!\n(Banned.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.Limited:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_Limited.GetLocalizedString("FAILED TO JOIN ROOM!\n(Account limited.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.ClanDisabled:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_ClanDisabled.GetLocalizedString("FAILED TO JOIN ROOM!\n(Clan disabled.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.CommunityBan:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_CommunityBan.GetLocalizedString("FAILED TO JOIN ROOM!\n(Community ban.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.MemberBlockedYou:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_MemberBlockedYou.GetLocalizedString("FAILED TO JOIN ROOM!\n(Member blocked you.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.YouBlockedMember:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_YouBlockedMember.GetLocalizedString("FAILED TO JOIN ROOM!\n(You blocked member.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            case RoomEnter.RatelimitExceeded:
                bUugH = LK_UIMenuOnlineVS_LobbyTab_RoomEnter_RatelimitExceeded.GetLocalizedString("FAILED TO JOIN ROOM!\n(Rate limit exceeded.)");

                lobbyInfoOut.text = bUugH;
                LobbyJoinDenied();
                return;

            // Success and any result not listed above both continue into the join.
            case RoomEnter.Success:
            default:
                chosenLobby.TryGetData(LobbyMetaDataKeys.RoomName.ToString(), out string lobbyName);
                // The lobby's room name, read from metadata, is passed with the current visibility
                // value to set up the Steam transport.
                networkCustomUtilities.ConfigureSteamTransport(lobbyName, uiLobbyVisibility);

                lobbyInfoOut.text = LK_UIMenuOnlineVS_ConnectionResponse_Success.GetLocalizedString("JOINED.").Clrd(Color.red);

                // The cinematic, scene load and client start happen in the coroutine, after the
                // joined message is shown.
                StartCoroutine(Join_FocusedLobbyWithoutTicketV2_RT());
                return;
        }
    }

    /// <summary>
    /// Runs after a successful JoinLobby, so SteamLobby.Instance.currentLobby is expected to hold
    /// the joined lobby.
    /// </summary>
    IEnumerator Join_FocusedLobbyWithoutTicketV2_RT() {
        StartMultiplayerCinematic();
        while (awaitingSequenceEnd) { yield return YieldOps.FixedUpdate; }

        transform.SetParent(null);
        DontDestroyOnLoad(gameObject.transform.root);

        // Load the lobby scene, wait until it has finished loading to start the client.
        AsyncOperation operation = SceneManager.LoadSceneAsync(m_LobbyScene);
        while (!operation.isDone) { yield return YieldOps.FixedUpdate; }

        // Steam clients send ticket 0 and their SteamId, matching the payload the Steam host
        // sends.
        RequestPayloadInfo clientPayloadInfo = new RequestPayloadInfo(0, SteamClient.SteamId, GameConfig.BuildVersion);
        NetworkManager.Singleton.NetworkConfig.ConnectionData = clientPayloadInfo.ToBytes();

        // Connects to the lobby owner's id. Reading .Value throws if currentLobby has no value at
        // this point.
        SteamLobby.Instance.StartClient(SteamLobby.Instance.currentLobby.Value.Owner.Id);

        while (!SteamLobby.Instance.currentLobby.HasValue) { yield return YieldOps.FixedUpdate; }

        // Destroyed once the client is started and the lobby scene is loaded.
        Destroy(gameObject.transform.root.gameObject);
    }

    void LobbyJoinDenied(string _uhhhh = "") {
    }

    //
    // Multiplayer Cinematic Sequence Trigger
    //

    /// <summary>
    /// Invoked by TutorialSequence if it just finished playing.
    /// </summary>
    public void StartMultiplayerCinematicComplete() {
        // Clearing the flag releases whichever connection coroutine is polling it on the next
        // FixedUpdate.
        awaitingSequenceEnd = false;
    }

    /// <summary>
    /// Detaches, moves to the origin, scales to zero so the menu no longer shows, and keeps the
    /// object across scene loads before notifying listeners.
    /// </summary>
    void StartMultiplayerCinematic() {
        transform.SetParent(null);
        transform.position = Vector3.zero;
        transform.localScale = Vector3.zero;
        DontDestroyOnLoad(gameObject.transform.root);

        // The flag is set before the event is raised, so a listener that completes at once still
        // leaves it cleared.
        awaitingSequenceEnd = true;
        OnStartMultiplayer?.Invoke();
    }

    public void EventSystemSetFocus(GameObject gameObject) {
        // Inactive objects are skipped, because selecting them would leave the EventSystem
        // pointing at something the user cannot see.
        if (!gameObject.activeInHierarchy) {
            return;
        }
        
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void EventSystemSetFocus_Backup(GameObject gameObject) {
        if (!gameObject.activeInHierarchy) {
            return;
        }

		// A selection carrying UISelectionForcer counts as a placeholder that may be replaced.
		bool currentSelectionIsFallback = EventSystem.current.currentSelectedGameObject != null
		    && EventSystem.current.currentSelectedGameObject.TryGetComponent(out UISelectionForcer _);

        // A real user selection is kept; only an empty or placeholder selection is replaced with
        // the fallback.
        if (EventSystem.current.currentSelectedGameObject == null || currentSelectionIsFallback) {
		    EventSystem.current.SetSelectedGameObject(gameObject);
		}
    }
    
    //
}
