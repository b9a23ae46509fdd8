/*
 * Manages the Steam lobby side of a Netcode session that runs over FacepunchTransport: it creates
 * a lobby and starts the host, or joins a lobby and starts a client aimed at the lobby owner, and
 * on stop it hides and leaves the lobby. Awake claims a static singleton, Start subscribes the
 * Steam callbacks that Cleanup removes again, and Start also checks the launch arguments for a
 * lobby to join. StartHost depends on the class's own OnLobbyCreated handler, which stores
 * currentLobby and writes the room name, code, version and visibility metadata. A polling
 * coroutine then pushes later Visibility changes to Steam, and lobbyClients maps Netcode client
 * ids to Steam users for the lookup methods.
 */
using BraleDor;
using System;
using System.Collections;
using System.Collections.Generic;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine;
using XtraOps;
using DalmeTia;
using VInspector;
using StrOps = XtraOps.StrOps;
using Cysharp.Threading.Tasks;
using System.Threading;
using System.Linq;
using MyBox;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;

/// <summary>
/// Start fetches this component with GetComponent, and StartClient writes the lobby owner's SteamId
/// into its targetSteamId.
/// </summary>
[RequireComponent(typeof(FacepunchTransport))]
public class SteamLobby : MonoBehaviour
{
    //////////////////////
    // [// FIELDS \\]

    #region FIELDS ▼▼▼

    /////////////////////////////////////////////////
    [SerializeField, ReadOnly]
    uint steamAppId = 0;
    /// <summary>
    /// Written into the lobby's RoomName metadata when a lobby is created. StartClient replaces it
    /// with the joined lobby's RoomName entry.
    /// </summary>
    [SerializeField] string _roomName = "UNKNOWN";
    /// <summary>
    /// Destruction invokes OnDestroy() which triggers the event unsubs.
    /// This helps prevent singleton destruction.
    /// </summary>
    [SerializeField, Tooltip("Destruction invokes OnDestroy() which triggers the event unsubs. This helps prevent singleton destruction.")]
    bool allowDestroy = true;
    /// <summary>
    /// Exposed through CTOD and handed to UniTaskOps.Yield_WhileAlive while StartHost waits for the
    /// lobby-created result.
    /// </summary>
    CancellationToken ctod;
    FacepunchTransport transport;

    /////////////////////////////////////////////////
    Coroutine UpdateMetaDataOnBackendRoutine;

    /////////////////////////////////////////////////
    [SerializeField, ReadOnly]
    string dodoCode;

    /// <summary>
    /// Each member name is turned into a metadata key by string interpolation (for example
    /// "DodoCode"). Renaming a member changes the key string that other clients read.
    /// </summary>
    public enum LobbyMetaDataKeys
    {
        RoomName,
        Hidden,
        Joinable,
        DodoCode,
        MaxMembers,
        GameMode,
        GameVersion,
        SI_CPULv,
        SI_TeamCount,
        SI_CardSuitCounts,
        SI_UtilityPoolConfig,
        SI_TableSize,
        SI_TurnTimer,
    }

    //////////////
    [Serializable]
    public enum LobbyVisibility
    {
        Public,
        Unlisted,
        InviteOnly,
    }

    [SerializeField, Tooltip("Public: Appears in browser, anyone can join. \n\nUnlisted: Hidden from browser (unless a code is used), anyone can join. \n\nFriends Only: Hidden from browser (unless a code is used), only friends can join. \n\nInvite Only: Hidden from browser. Only accessible via invite.")]
    LobbyVisibility visibility;

    //////////////
    [SerializeField, Tooltip("Associates ClientIds with Steam users.")]
    List<SteamLobbyClient> lobbyClients;

    //////////////
    [Foldout("DEBUG OPTIONS")]
    byte f_do;

    #endregion ■■■


    //////////////////////
    // [// PROPERTIES \\]

    #region PROPERTIES ▼▼▼

    /////////////////////////////////////////////////
    public static SteamLobby Instance { get; private set; }
    /// <summary>
    /// Called from Awake. The first instance becomes Instance, and later duplicates are destroyed
    /// or deactivated depending on allowDestroy. A deactivated duplicate never reaches Start, so it
    /// never subscribes to Steam callbacks.
    /// </summary>
    public void TrySetSingleton()
    {
        // Returning here keeps a repeated call from the current instance from being treated as a
        // duplicate.
        if (Instance == this)
        {
            return;
        }
        if (Instance == null) {
            Instance = this;
        }
        else {
            if (allowDestroy) {
                Destroy(gameObject);
                Debug.Log("WARNING: SteamLobby.Destroy() invoked.");
            } else {
                gameObject.SetActive(false);
            }
        }
    }

    /////////////////////////////////////////////////
    public CancellationToken CTOD { get => ctod; }
    public FacepunchTransport Transport { get => transport; }
    /// <summary>
    /// The "invite already checked" state lives as a bit in GameConfig.Flags rather than on this
    /// component, so StartupCheckSteamInvite_Async reads the same state from any SteamLobby
    /// instance.
    /// </summary>
    private static bool s_OnBootInviteChecked
    {
        get => EnumOps.IsFlagSet(GameConfig.Flags, GameConfigFlags.Startup_SteamInviteChecked);
        set => EnumOps.SetFlagState(ref GameConfig.Flags, GameConfigFlags.Startup_SteamInviteChecked, value);
    }

    /////////////////////////////////////////////////
    public Lobby? currentLobby { get; private set; } = null;

    /// <summary>
    /// Stops any earlier polling routine before starting a new one, so each lobby creation leaves
    /// exactly one visibility watcher running on this component.
    /// </summary>
    private void UpdateMetaDataOnBackend_Start()
    {
        if (UpdateMetaDataOnBackendRoutine != null) { StopCoroutine(UpdateMetaDataOnBackendRoutine); }
        UpdateMetaDataOnBackendRoutine = StartCoroutine(UpdateMetaDataOnBackend_RT());
    }

    /// <summary>
    /// First waits in 2-second real-time steps until a lobby exists, so Time.timeScale does not
    /// affect the wait. The loop never ends on its own and stops only through StopCoroutine or when
    /// the object is disabled or destroyed.
    /// </summary>
    private IEnumerator UpdateMetaDataOnBackend_RT()
    {
        do
        {
            yield return new WaitForSecondsRealtime(2f);
        }
        while (currentLobby.HasValue is false);

        // The baseline is taken after the lobby exists, and OnLobbyCreated has already pushed the
        // visibility then, so only later Visibility changes are sent.
        LobbyVisibility _visibility_i = visibility;
        while (true)
        {
            yield return new WaitForSecondsRealtime(2f);

            // While no lobby is held, the baseline is not updated. A change made then is therefore
            // sent on the first poll after a lobby is present again.
            if (currentLobby.HasValue)
            {
                if (_visibility_i != visibility)
                {
                    _visibility_i = visibility;
                    SetVisibilityOnBackend(_visibility_i);
                }
            }
        }
    }

    /////////////////////////////////////////////////
    public string RoomName
    {
        get => _roomName;
        set => _roomName = value;
    }
    /// <summary>
    /// When in a lobby, each read refreshes the cached code from the lobby's DodoCode metadata;
    /// otherwise it returns the last cached value. The setter only changes the local cache and
    /// writes nothing to the lobby.
    /// </summary>
    public string DodoCode { get {
            if (currentLobby.HasValue)
            {
                LorvotiaSteamUtils.TryGetData(currentLobby.GetValueOrDefault(), $"{LobbyMetaDataKeys.DodoCode}", out dodoCode);
            }
            return dodoCode;
        } set => dodoCode = value;
    }

    public LobbyVisibility Visibility { get => visibility; set => visibility = value; }
    /// <summary>
    /// Maps each visibility to a Steam lobby type plus a Hidden metadata flag. Public becomes
    /// public with Hidden "False", Unlisted becomes public with Hidden "True", and InviteOnly
    /// becomes private with Hidden "True". The values are bool.ToString() output.
    /// </summary>
    private void SetVisibilityOnBackend(LobbyVisibility _lobbyVisibility)
    {
        if (currentLobby.HasValue is false)
        {
            DebugOps.Warning(typeof(SteamLobby), $"SetVisibilityOnBackend({_lobbyVisibility.Colored()}): Lobby is null!", gameObject);
            return;
        }
        switch (_lobbyVisibility)
        {
            case LobbyVisibility.Public:
                currentLobby?.SetPublic();
                currentLobby?.SetData($"{LobbyMetaDataKeys.Hidden}", $"{false}");
                break;
            case LobbyVisibility.Unlisted:
                currentLobby?.SetPublic();
                currentLobby?.SetData($"{LobbyMetaDataKeys.Hidden}", $"{true}");
                break;
            case LobbyVisibility.InviteOnly:
                currentLobby?.SetPrivate();
                currentLobby?.SetData($"{LobbyMetaDataKeys.Hidden}", $"{true}");
                break;
        }
    }

    /////////////////////////////////////////////////
    public List<SteamLobbyClient> LobbyClients { get => lobbyClients; set => lobbyClients = value; }

    /// <summary>
    /// Rebuilds the mapping from scratch for every currently connected client id. The SteamId comes
    /// from the ULongTicket of that client's stored approval payload, and the name is looked up
    /// from that id. Throws when not running as server.
    /// </summary>
    [ServerOnly]
    private void UpdateLobbyClients()
    {
        NetworkOps.ThrowIfNotServer(nameof(UpdateLobbyClients));

        // Clearing first drops entries for clients that are no longer connected.
        lobbyClients.Clear();
        UDictionary<ulong, RequestPayloadInfo> _requests = ConnectionApprovalHandler.Instance.ClientIdRequestPayloads;
        foreach (var _clientId in NetworkCustomUtilities.Instance.ConnectedClientIds)
        {
            SteamLobbyClient _c = default;
            _c.ClientId = _clientId;
            _c.SteamId = _requests[_clientId].ULongTicket;
            _c.SteamName = LorvotiaSteamUtils.GetSteamUserIdName(_c.SteamId);
            lobbyClients.Add(_c);
        }
    }

    /// <summary>
    /// Only starts the coroutine. The server check happens inside it, so callers must be the
    /// server.
    /// </summary>
    [ServerOnly]
    public void UpdateLobbyClients_Start()
    {
        StartCoroutine(UpdateLobbyClients_RT());
    }

    [ServerOnly]
    IEnumerator UpdateLobbyClients_RT()
    {
        NetworkOps.ThrowIfNotServer(nameof(UpdateLobbyClients));

        // Exits when there is no singleton. Otherwise it waits one frame at a time until a lobby
        // exists, then rebuilds the list and asks NetworkCustomUtilities to sync the
        // client-to-SteamId pairs.
        if (Instance == null) yield break;
        while (Instance.currentLobby.HasValue is false) yield return null;

        UpdateLobbyClients();
        NetworkCustomUtilities.Instance.ClientIdSteamIds_Sync();
    }

    /// <summary>
    /// Linear scan where the first match wins. On a miss it still fills a display fallback (client
    /// 7 gives "Client 7") and returns false, so callers can show _clientName either way.
    /// </summary>
    public bool TryGetClientIdSteamName(ulong _clientId, out string _clientName)
    {
        foreach (var _lc in lobbyClients)
        {
            if (_lc.ClientId == _clientId) {
                _clientName = _lc.SteamName;
                return true;
            }
        }
        {
            _clientName = $"Client {_clientId}";
            return false;
        }
    }

    /// <summary>
    /// Linear scan that returns the first match. On a miss _steamId stays 0 and the result is
    /// false.
    /// </summary>
    public bool TryGetClientIdSteamId(ulong _clientId, out ulong _steamId)
    {
        _steamId = 0;
        foreach (var _lc in lobbyClients)
        {
            if (_lc.ClientId == _clientId) {
                _steamId = _lc.SteamId;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reverse lookup that succeeds only if the Steam user is a member of the current lobby and a
    /// matching entry's client is still connected. IsUserInCurrentLobby logs an error when there is
    /// no lobby.
    /// </summary>
    public bool TryGetSteamIdClientId(ulong _steamId, out ulong _clientId)
    {
        _clientId = 0;
        if (IsUserInCurrentLobby(_steamId) is false)
        {
            return false;
        }
        // Scanning continues past matching entries whose client has disconnected. With entries (3,
        // S) disconnected and (5, S) connected, it returns 5. If none is connected, it returns
        // false but _clientId keeps the last matched id.
        foreach (var _lc in lobbyClients)
        {
            if (_lc.SteamId == _steamId) {
                _clientId = _lc.ClientId;
                if (NetworkCustomUtilities.Instance.IsClientConnected(_clientId)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Awaits the avatar for every entry with this client id, so the last match wins. Returns null
    /// when no entry matches.
    /// </summary>
    public async UniTask<Texture2D> TryGetClientIdSteamAvatar_Tex2D(ulong _clientId, LorvotiaSteamUtils.AvatarSize _avatarSize)
    {
        Texture2D _result = null;
        foreach (var _lc in lobbyClients)
        {
            if (_lc.ClientId == _clientId) {
                _result = await _lc.GetAvatarTex2D(_avatarSize);
            }
        }
        return _result;
    }

    /////////////////////////////////////////////////
    public async UniTask<Result> StartHost(int _maxMembers)
    {
        try
        {
            // The local handler records the creation result. The class's own
            // SteamMatchmaking_OnLobbyCreated handler, subscribed in Start, also runs for the same
            // event and sets currentLobby and the metadata.
            Result _startHostResult = Result.None;
            Lobby onLobbyCreated_lobby = default;
            void _(Result _result, Lobby _lobby)
            {
                _startHostResult = _result;
                onLobbyCreated_lobby = _lobby;
            }

            try
            {
                DebugConsole.Log<SteamLobby>("StartHost(): Attempting to create Steam lobby...", logInBuild: true);
                SteamMatchmaking.OnLobbyCreated += _;
                // CreateLobbyAsync returns a nullable Lobby, so a failed creation can leave
                // currentLobby null.
                currentLobby = await SteamMatchmaking.CreateLobbyAsync(_maxMembers);
            }
            catch (Exception e)
            {
                DebugConsole.LogError<SteamLobby>($"{e}", logInBuild: true);
            }

            // Yields until the local handler reports a result. If Yield_WhileAlive returns true
            // first, the method returns Result.None.
            for (; _startHostResult == Result.None; )
            {
                if (await UniTaskOps.Yield_WhileAlive(CTOD, this))
                {
                    return _startHostResult;
                }
            }
            // Unsubscribes only after a result arrives, so the local handler catches just this one
            // creation.
            SteamMatchmaking.OnLobbyCreated -= _;

            if (_startHostResult != Result.OK)
            {
                DebugConsole.LogError<SteamLobby>($"[ERROR] Failed to create lobby! (Result: {_startHostResult.Colored()})", gameObject, logInBuild: true);
                // Calls the stop handler directly to mark any held lobby unjoinable, hidden and
                // private and then leave it.
                NMS_OnServerStopped(true);
                return _startHostResult;
            }
            DebugConsole.Yippee<SteamLobby>($"StartHost(): Steam lobby created! _lobby.Id({onLobbyCreated_lobby.Id.Value.Colored()})", logInBuild: true);

            // The Netcode host starts only after the lobby exists and its metadata is written.
            if (NetworkManager.Singleton.StartHost() is false)
            {
                DebugConsole.LogError<SteamLobby>($"[ERROR] Failed to start host!", gameObject, logInBuild: true);
                NMS_OnServerStopped(true);
                return Result.Fail;
            }
            DebugConsole.Yippee<SteamLobby>($"StartHost(): Host started!", logInBuild: true);

            // Subscribed only after a successful host start, so a later server stop closes down
            // the lobby.
            NetworkManager.Singleton.OnServerStopped += NMS_OnServerStopped;

            return _startHostResult;
        }
        catch (Exception e)
        {
            DebugConsole.LogError($"{e}", logInBuild: true);
            return Result.Fail;
        }
    }

    /// <summary>
    /// Expects currentLobby to be set already (see JoinLobby). Without a lobby, RoomName becomes
    /// null. The transport target must be set before StartClient so the connection goes to the
    /// lobby owner.
    /// </summary>
    public bool StartClient(SteamId _lobbyOwnerId)
    {
        NetworkManager.Singleton.OnClientStopped += NMS_OnClientStopped;
        transport.targetSteamId = _lobbyOwnerId;
        RoomName = currentLobby?.GetData($"{SteamLobby.LobbyMetaDataKeys.RoomName}");
        if (NetworkManager.Singleton.StartClient())
        {
            DebugConsole.Yippee("Client has started.", logInBuild: true);
            return true;
        } else {
            DebugConsole.LogError(GetType(), "[ERROR] StartHost(): COULDN'T START CLIENT???!", logInBuild: true);
            return false;
        }
    }

    /// <summary>
    /// Runs on server stop and on StartHost failure. The lobby is made unjoinable, invisible and
    /// private before Leave, so it stops being advertised first. The parameter is ignored.
    /// </summary>
    [Callback]
    void NMS_OnServerStopped(bool _wasUnexpected)
    {
        NetworkManager.Singleton.OnServerStopped -= NMS_OnServerStopped;
        currentLobby?.SetJoinable_meta(false);
        currentLobby?.SetInvisible();
        currentLobby?.SetPrivate();
        currentLobby?.Leave();
    }

    [Callback]
    void NMS_OnClientStopped(bool _wasUnexpected)
    {
        NetworkManager.Singleton.OnClientStopped -= NMS_OnClientStopped;
        currentLobby?.Leave();
    }

    /// <summary>
    /// On success, stores the lobby as currentLobby and caches its DodoCode metadata. On failure,
    /// it only logs and leaves currentLobby unchanged.
    /// </summary>
    public async UniTask<RoomEnter> JoinLobby(Lobby _lobby)
    {
        var _joinResult = await _lobby.Join();
        if (_joinResult != RoomEnter.Success)
        {
            DebugConsole.LogError<SteamLobby>($"Failed to join Lobby({_lobby.Id.Value.Colored()}): {_joinResult.ToString()}", logInBuild: true);
        }
        else
        {
            currentLobby = _lobby;
            DebugConsole.Yippee<SteamLobby>($"Joined Lobby({_lobby.Id.Value.Colored()}): {_joinResult.ToString()}", logInBuild: true);
            LorvotiaSteamUtils.TryGetData(_lobby, $"{LobbyMetaDataKeys.DodoCode}", out dodoCode);
        }
        return _joinResult;
    }

    [Unused]
    public async UniTask<RoomEnter> JoinLobby(ulong _lobbyId)
    {
        return await JoinLobby(new Lobby(_lobbyId));
    }

    ///////////////////////////
    public bool TryLockLobby()
    {
        // Returns false when no lobby is held. Otherwise it marks the lobby as not joinable
        // through SetJoinable_meta and returns true.
        if (currentLobby.HasValue is false) return false;
        currentLobby?.SetJoinable_meta(false);
        return true;
    }

    public bool TryUnlockLobby()
    {
        // Mirror of TryLockLobby, marking the lobby joinable again.
        if (currentLobby.HasValue is false) return false;
        currentLobby?.SetJoinable_meta(true);
        return true;
    }

    /////////////////////////////////////////////////
    public async UniTask StartupCheckSteamInvite_Async()
    {
        // Runs the lookup at most once per GameConfig flag state. "+connect_lobby 12345" is tried
        // first, and "-mp_joinSteamLobby" only when that argument is absent. A value that does not
        // parse as ulong is ignored.
        if (s_OnBootInviteChecked is false)
        {
            if (Ops.TryGetLaunchArg("+connect_lobby", out string _arg_lobbyId))
            {
                if (ulong.TryParse(_arg_lobbyId, out ulong _value))
                {
                    await SteamFriends_OnGameLobbyJoinRequested_Task(new Lobby(_value));
                }
            }
            else if (Ops.TryGetLaunchArg("-mp_joinSteamLobby", out _arg_lobbyId))
            {
                if (ulong.TryParse(_arg_lobbyId, out ulong _value))
                {
                    await SteamFriends_OnGameLobbyJoinRequested_Task(new Lobby(_value));
                }
            }
        }
        // The flag is set even when no argument was found or parsing failed, so later calls skip
        // the check.
        s_OnBootInviteChecked = true;
    }
    /// <summary>
    /// Checks in order: utilities instance, network connection, Steam transport, singleton, lobby.
    /// The first failed check returns false and logs its reason when _silentFail is false.
    /// </summary>
    public static bool IsInLobby(bool _silentFail = true)
    {
        if (NetworkCustomUtilities.Instance == null)
        {
            if (!_silentFail)
                DebugConsole.LogError($"[{StrOps.Colored(typeof(SteamLobby))}] ERROR: NetworkCustomUtilities.Instance == null!", logInBuild: true);
            return false;
        }
        if (NetworkOps.IsConnected() is false)
        {
            if (!_silentFail)
                DebugConsole.LogError($"[{StrOps.Colored(typeof(SteamLobby))}] ERROR: NetworkManager is not connected!", logInBuild: true);
            return false;
        }
        if (NetworkCustomUtilities.Instance.IsUsingSteamTransport is false)
        {
            if (!_silentFail)
                DebugConsole.LogError($"[{StrOps.Colored(typeof(SteamLobby))}] ERROR: Not using Steam transport!", logInBuild: true);
            return false;
        }
        if (Instance == null)
        {
            if (!_silentFail)
                DebugConsole.LogError($"[{StrOps.Colored(typeof(SteamLobby))}] ERROR: SteamLobby.Instance is null!", logInBuild: true);
            return false;
        }
        if (Instance.currentLobby.HasValue is false)
        {
            if (!_silentFail)
                DebugConsole.LogError($"[{StrOps.Colored(typeof(SteamLobby))}] ERROR: Not currently in a Steam lobby!", logInBuild: true);
            return false;
        }
        return true;
    }
    public static bool IsUserInCurrentLobby(SteamId _steamId)
    {
        if (IsInLobby(false) is false)
        {
            return false;
        }
        // Membership is tested by comparing the lobby's Members against the user object that
        // GetSteamUser returns for this id.
        return Instance.currentLobby.Value.Members.Contains(LorvotiaSteamUtils.GetSteamUser(_steamId));
    }

    /// <summary>
    /// Server-only. Records the old lobby id (0 if none), creates a new lobby, copies DodoCode and
    /// GameVersion from the old lobby, closes the old one, then joins the new one. The class's
    /// OnLobbyCreated handler also fires for the new lobby.
    /// </summary>
    [ServerOnly]
    public static async UniTaskVoid MigrateToNewLobby()
    {
        NetworkOps.ThrowIfNotServer(nameof(MigrateToNewLobby));

        ulong _lobbyId_old = 0;
        if (SteamLobby.Instance.currentLobby is Lobby _lobby) _lobbyId_old = _lobby.Id;

        var _lobby_n = await SteamMatchmaking.CreateLobbyAsync();
        if (_lobby_n is not Lobby _lobby_new)
        {
            DebugOps.LogError<SteamLobby>($"{nameof(MigrateToNewLobby)}(): Failed to create new lobby!");
            return;
        }
        DateTime _migrateTimer_end = DateTime.Now.AddSeconds(5);
        // Waits up to 5 wall-clock seconds in 250 ms steps for GetMaxMembers to report above 0
        // before copying metadata. After the timeout it continues anyway.
        while (DateTime.Now < _migrateTimer_end && _lobby_new.GetMaxMembers() <= 0)
        {
            await UniTask.Delay(250);
        }
        // The copy and close are skipped when the ids are equal.
        if (_lobbyId_old != _lobby_new.Id)
        {
            var _lobby_old = new Steamworks.Data.Lobby(_lobbyId_old);
            HashSet<string> _oldMetaKeys = new()
            {
                $"{SteamLobby.LobbyMetaDataKeys.DodoCode}",
                $"{SteamLobby.LobbyMetaDataKeys.GameVersion}",
            };
            LorvotiaSteamUtils.MetaDataCopyTo(_lobby_old, _lobby_new, _oldMetaKeys);
            LorvotiaSteamUtils.Close(_lobby_old);
        }
        await SteamLobby.Instance.JoinLobby(_lobby_new);
    }

    #endregion ■■■


    //////////////////////
    // [// CALLBACKS \\]

    #region CALLBACKS ▼▼▼

    [Callback]
    void SteamMatchmaking_OnLobbyCreated(Result _result, Lobby _lobby)
    {
        // Runs for every lobby this client creates, from StartHost and MigrateToNewLobby alike. On
        // failure it logs and leaves currentLobby as it was.
        if (_result != Result.OK)
        {
            DebugConsole.LogError<SteamLobby>($"[ERROR] Failed to create lobby! (Result: {_result.Colored()})", gameObject, logInBuild: true);
            return;
        }
        _lobby.SetGameServer(_lobby.Owner.Id);

        // currentLobby must be set before SetVisibilityOnBackend, which refuses to act without a
        // lobby.
        currentLobby = _lobby;
        SetVisibilityOnBackend(visibility);
        UpdateMetaDataOnBackend_Start();

        _lobby.SetJoinable_meta(true);
        _lobby.SetData($"{LobbyMetaDataKeys.RoomName}", RoomName);
        // The cast keeps only the low 32 bits of the 64-bit id before conversion. An id of
        // 0x0000000100000002 gives 2.
        string _dodoCode = StrOps.ToBase33((uint)_lobby.Id.Value);
        dodoCode = _dodoCode;
        _lobby.SetData($"{LobbyMetaDataKeys.DodoCode}", _dodoCode);
        // Caps the lobby at 4 members whatever count was passed to CreateLobbyAsync.
        _lobby.SetMaxMembers(4);
        _lobby.SetData($"{LobbyMetaDataKeys.GameVersion}", GameConfig.BuildVersion);
        // Avatars cached for a previous lobby are dropped when a new one is created.
        LorvotiaSteamUtils.AvatarCache_Clear();

        DebugConsole.Yippee<SteamLobby>($"SteamMatchmaking_OnLobbyCreated():  _lobby.Id({_lobby.Id.Value.Colored()})", logInBuild: true);
    }

    [Callback]
    async void SteamFriends_OnGameLobbyJoinRequested(Lobby _lobby, SteamId _steamId)
    {
        // An async void handler that only logs and hands off to the UniTask path with Forget, so
        // exceptions from the join are not observed here.
        DebugConsole.Log($"{nameof(SteamFriends_OnGameLobbyJoinRequested)}({_lobby}, {_steamId})");
        SteamFriends_OnGameLobbyJoinRequested_Task(_lobby).Forget();
    }
    async UniTask SteamFriends_OnGameLobbyJoinRequested_Task(Lobby _lobby)
    {
        // The warning is logged once. The loop then yields one frame at a time until
        // NetworkCustomUtilities exists, and only then passes the lobby to AcceptInviteStuff.
        if (NetworkCustomUtilities.Instance == null)
        {
            DebugConsole.LogWarning<SteamLobby>($"NetworkCustomUtilities.Instance = null! Awaiting instance...", logInBuild: true);
        }
        for (; NetworkCustomUtilities.Instance == null;)
        {
            await UniTask.Yield();
        }
        await NetworkCustomUtilities.Instance.AcceptInviteStuff(_lobby);
    }

    public void JoinRoom(ulong _lobbyId)
    {
        // Uses the same fire-and-forget path as a Steam invite, starting from a raw lobby id.
        SteamFriends_OnGameLobbyJoinRequested_Task(new Lobby(_lobbyId)).Forget();
    }

    [Callback]
    void SteamMatchmaking_OnLobbyEntered(Lobby _lobby)
    {
        DebugConsole.Yippee<SteamLobby>($"SteamMatchmaking_OnLobbyEntered():  _lobby.Id({_lobby.Id.Value.Colored()})", logInBuild: true);
    }

    [Callback]
    void SteamMatchmaking_OnLobbyMemberJoined(Lobby _lobby, Friend _friend)
    {
        DebugConsole.Yippee<SteamLobby>($"SteamMatchmaking_OnLobbyMemberJoined(): _lobby.Id({_lobby.Id.Value.Colored()}), _friend.Name({StrOps.Clrd(_friend.Name, "#FF5A5A")})", logInBuild: true);
    }

    [Callback]
    void SteamMatchmaking_OnLobbyMemberLeave(Lobby _lobby, Friend _friend)
    {
    }

    [Callback]
    void SteamMatchmaking_OnLobbyGameCreated(Lobby _lobby, uint _ip, ushort _port, SteamId _steamId)
    {
        // Log only. This fires when a game server is attached to the lobby, which SetGameServer
        // does on creation.
        DebugConsole.Yippee<SteamLobby>($"SteamMatchmaking_OnLobbyGameCreated(): A game server has" +
            $" been associated with the Lobby({_lobby.Id.Value.Colored()}).\n" +
            $"  *_ip: {_ip.Colored()}\n  *_port: {_port}", logInBuild: true);
    }

    [Callback, Unused]
    void SteamMatchmaking_OnLobbyMemberKicked(Lobby _lobby, Friend _kicked, Friend _author)
    {
    }

    [Callback]
    void SteamMatchmaking_OnLobbyDataChanged(Lobby _lobby)
    {
    }

    /// <summary>
    /// Must stay paired with CleanupCallbacks_Steam, one removal for each subscription.
    /// </summary>
    void SetCallbacks_Steam()
    {
        SteamMatchmaking.OnLobbyCreated += SteamMatchmaking_OnLobbyCreated;
        SteamFriends.OnGameLobbyJoinRequested += SteamFriends_OnGameLobbyJoinRequested;
        SteamMatchmaking.OnLobbyEntered += SteamMatchmaking_OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberJoined += SteamMatchmaking_OnLobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberLeave += SteamMatchmaking_OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyMemberKicked += SteamMatchmaking_OnLobbyMemberKicked;
        SteamMatchmaking.OnLobbyGameCreated += SteamMatchmaking_OnLobbyGameCreated;
        SteamMatchmaking.OnLobbyDataChanged += SteamMatchmaking_OnLobbyDataChanged;
    }
    void CleanupCallbacks_Steam()
    {
        SteamMatchmaking.OnLobbyCreated -= SteamMatchmaking_OnLobbyCreated;
        SteamFriends.OnGameLobbyJoinRequested -= SteamFriends_OnGameLobbyJoinRequested;
        SteamMatchmaking.OnLobbyEntered -= SteamMatchmaking_OnLobbyEntered;
        SteamMatchmaking.OnLobbyMemberJoined -= SteamMatchmaking_OnLobbyMemberJoined;
        SteamMatchmaking.OnLobbyMemberLeave -= SteamMatchmaking_OnLobbyMemberLeave;
        SteamMatchmaking.OnLobbyMemberKicked -= SteamMatchmaking_OnLobbyMemberKicked;
        SteamMatchmaking.OnLobbyGameCreated -= SteamMatchmaking_OnLobbyGameCreated;
        SteamMatchmaking.OnLobbyDataChanged -= SteamMatchmaking_OnLobbyDataChanged;
    }

    #endregion ■■■


    //////////////////////
    // [// STANDARD MESSAGES \\]

    #region STANDARD MESSAGES ▼▼▼

    private void Awake()
    {
        // Runs before Start, so a duplicate is destroyed or deactivated before it can subscribe.
        TrySetSingleton();
    }

    private void Start()
    {
        transport = GetComponent<FacepunchTransport>();
        // Removing before adding keeps a repeated Start from double-subscribing. Removing a
        // delegate that is not subscribed does nothing.
        CleanupCallbacks_Steam();
        SetCallbacks_Steam();
        // Fire-and-forget, so Start does not wait for an invite join to finish.
        StartupCheckSteamInvite_Async().Forget();
    }

    /// <summary>
    /// Called from both OnDestroy and OnApplicationQuit, and repeated removals are harmless.
    /// NetworkManager.Singleton may already be gone at shutdown, hence the null check.
    /// </summary>
    void Cleanup()
    {
        CleanupCallbacks_Steam();
        LorvotiaSteamUtils.AvatarCache_Clear();
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientStopped -= NMS_OnClientStopped;
            NetworkManager.Singleton.OnServerStopped -= NMS_OnServerStopped;
        }
    }

    private void OnDestroy()
    {
        Cleanup();
    }

    private void OnApplicationQuit()
    {
        Cleanup();
    }

    #endregion ■■■
}
