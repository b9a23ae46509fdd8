/*
 * Keeps the team count and each player's team number in step between server and clients, and runs
 * this menu's Unity and network lifecycle. The server compares the live match settings with a
 * cached copy of what it last sent, and sends a ClientRpc only when they differ. When a client
 * connects, the server's connect callback sends that one client the current values directly,
 * without checking the cache. A team change request cycles that player's team number on the server
 * and then re-syncs the team numbers. The roster's team buttons are recolored from the synced
 * numbers, and while connected the server pushes setup info on every FixedUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using DalmeTia;
using Cysharp.Threading.Tasks;
using MyBox;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using XtraOps;

public partial class UIMenuRoomSetup : NetworkBehaviour
{
    [Serializable]
    private class UIConfig_RoomSetupMenu
    {
        [MustBeAssigned] public GameObject Menu;

        [MustBeAssigned] public TextMeshProUGUI tmpSetupInfo;
        [MustBeAssigned] public TextMeshProUGUI tmpSetupInfoB;

        [MustBeAssigned] public Button btnStart;
        [MustBeAssigned] public Button btnLeave;
        [MustBeAssigned] public Button btnMatchSettings;

        [MustBeAssigned] public Button btnVisibility;
        [MustBeAssigned] public Button btnLobbyCode;

        [MustBeAssigned] public TextMeshProUGUI tmp_payoutWarning;
        [MustBeAssigned] public Button btnDiscord;
    }

    [NetworkSynced][SerializeField][ReadOnly] List<ulong> clientsReady = new();
    [SerializeField][ReadOnly] int focusedPlayerIndex = -1;
    /// <summary>
    /// Starts at UInt16.MaxValue, and OnEnable resets it to the same value each time the menu is
    /// shown.
    /// </summary>
    [SerializeField][ReadOnly] ushort countdownTimeRemaining = UInt16.MaxValue;
    [SerializeField][ReadOnly] string kickPlayerName = string.Empty;

    [SerializeField] float roomSetupTimeoutSec = 4;


    [SeparatorAttribute("Match Settings UI Refs", false)]
    [SerializeField][OverrideLabel(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>")]
    bool sp_msuir = true;


    [ServerOnly]
    public void TeamCount_Sync()
    {
        NetworkOps.ThrowIfNotServer(nameof(TeamCount_Sync));
         
        // teamCount_i holds the last value sent, so calling this repeatedly sends nothing until
        // TeamCount changes.
        if (teamCount_i != matchSettings.TeamCount) {
            TeamCount_Sync_ClientRpc(matchSettings.TeamCount);
            teamCount_i = matchSettings.TeamCount;
        } // if()
    }
    [ClientRpc] void TeamCount_Sync_ClientRpc(byte _teamCount, ClientRpcParams _clientRpcParams = default)
    {
        // The host is the server, and its matchSettings is already the source of this value, so
        // only remote clients overwrite theirs.
        if (!NetworkManager.Singleton.IsHost)
            matchSettings.TeamCount = _teamCount;
    }
    [ServerOnly]
    void OnClientConnected_Sync_TeamCount(ulong _clientId)
    {
        NetworkOps.ThrowIfNotServer(nameof(OnClientConnected_Sync_TeamCount));
        // Targets only the new client and leaves teamCount_i alone, since the other clients
        // already hold this value.
        TeamCount_Sync_ClientRpc(matchSettings.TeamCount, NetworkOps.ClientRpcParamsTarget(_clientId));
    }
     
    [ServerOnly]
    void PlayerChangeTeam_Server(ulong _authorId)
    {
        NetworkOps.ThrowIfNotServer(nameof(PlayerChangeTeam_Server));
         
        // This only logs a warning and does not return, so the team still cycles when team battles
        // are off.
        if (!IsTeamBattle) {
            DebugOps.Warning(nameof(PlayerChangeTeam_Server) + "(): CL_" + _authorId + " requested to change teams, but TeamBattles are currently disabled!", null);
        } // if()

        // Player numbers are 1-based, which is why the TeamNumbers index is player - 1.
        int player = GameLogic.Instance.GetClientPlayerNumber(_authorId);

        byte playerTeamNumber = matchSettings.TeamNumbers.ElementAt_Catch(player - 1);

        // Team numbers run from 0 to TeamCount, and team 0 shows the random flag, so the wrap's
        // upper bound is count + 1.
        byte playerTeamCount = matchSettings.TeamCount;

        //? set this->value to +1. wraps around if (value) is greater than (count)
        playerTeamNumber = (byte)MathOps.WrapFloatValue(playerTeamNumber + 1, 0, playerTeamCount + 1);
         
        // The array is edited in place, and TeamNumbers_Sync spots the change by comparing it
        // against teamNumbers_i.
        matchSettings.TeamNumbers[player - 1] = playerTeamNumber;
        TeamNumbers_Sync();
    }

    /// <summary>
    /// Starts empty, so the first sync sends unless TeamNumbers is also empty.
    /// </summary>
    byte[] teamNumbers_i = new byte[] { };
    [ServerOnly]
    public void TeamNumbers_Sync()
    {
        NetworkOps.ThrowIfNotServer(nameof(TeamNumbers_Sync));

        if (!teamNumbers_i.SequenceEqual(matchSettings.TeamNumbers)) {
            TeamNumbers_Sync_ClientRpc(matchSettings.TeamNumbers);
            // The cache must not share its array with matchSettings: PlayerChangeTeam_Server edits
            // that array in place, and a shared reference would always compare equal and never
            // send.
            teamNumbers_i = matchSettings.TeamNumbers.CreateCopy();
        }
    }
    [ClientRpc] void TeamNumbers_Sync_ClientRpc(byte[] _teamNumbers, ClientRpcParams _clientRpcParams = default)
    {
        if (!NetworkManager.Singleton.IsHost) {
            // Skipped on the host for the same reason as the team count.
            matchSettings.TeamNumbers = _teamNumbers;
        } // if()
    }
    [ServerOnly]
    void OnClientConnected_Sync_TeamNumbers(ulong _clientId)
    {
        NetworkOps.ThrowIfNotServer(nameof(OnClientConnected_Sync_TeamNumbers));
        TeamNumbers_Sync_ClientRpc(matchSettings.TeamNumbers, NetworkOps.ClientRpcParamsTarget(_clientId));
    }

    [UnityEventCallback]
    public void ClientWantsToChangeTeam()
    {
        PlayerChangeTeam_NetworkToServerRpg();
    }

    /// <summary>
    /// The ref array is the caller's cache, and the buttons are recolored only when the team
    /// numbers differ from it. The cache is updated only once the roster has buttons, so an empty
    /// roster leaves the update pending. Any exception is caught and logged as a warning.
    /// </summary>
    void TryUpdateUIRoster_TeamButtons(ref byte[] _initialTeamNumbers)
    {
        try {
            if (uiClientList.ListButtons.Count < 1) {
                return;
            }

            if (_initialTeamNumbers.SequenceEqual(matchSettings.TeamNumbers)) {
                return;
            }
            _initialTeamNumbers = matchSettings.TeamNumbers.CreateCopy();

            GameObject tb = null;
            byte tbtn;
            string lctt = "(Button) Team";

            // Button i pairs with TeamNumbers[i], that is, player i + 1, and is found through a
            // descendant object named "(Button) Team".
            for (int i = 0; i < uiClientList.ListButtons.Count; i++) {
                tbtn = matchSettings.TeamNumbers.ElementAt_Catch(i);
                if (uiClientList.ListButtons.ElementAt_Catch(i).gameObject.TryFindObjectByNameRecursive(lctt, ref tb)) {
                    UITeamButton_MatchTeamColor(tb, tbtn);
                }
            }
        }
        catch (Exception e) {
            DebugOps.Warning("Something went wrong with " + nameof(TryUpdateUIRoster_TeamButtons) + ", but i don't care lol.\n" + e, null);
        } 
    }
    /// <summary>
    /// Hides the button outside team battles. Otherwise the team number indexes TurnIndicator's
    /// TeamColors, which sets the button's color states and the tint and sprite of its first child.
    /// </summary>
    void UITeamButton_MatchTeamColor(GameObject _teamButtonObj, byte _teamNumber)
    {
        if (!IsTeamBattle) {
            _teamButtonObj.SetActive(false);
            return;
        }
        if (!_teamButtonObj.activeInHierarchy) {
            _teamButtonObj.SetActive(true);
        }
         
        var teamColor = TurnIndicator.Instance.TeamColors[_teamNumber];
        // Pure cyan is swapped for a lighter blue (0, about 0.76, 1) before use.
        if (teamColor == Color.cyan) {
            teamColor = new Color(0f, 0.7607843f, 1f);
        }
        if (!_teamButtonObj.TryGetComponentInChildren(out Button btn)) {
            return;
        }

        // Non-interactable buttons get the first Image found in children set to black, which may
        // be the button's own image.
        if (!btn.interactable) {
            if (_teamButtonObj.TryGetComponentInChildren(out Image btnParentImage)) {
                btnParentImage.color = Color.black;
            }
        }
        var renderBlock = btn.colors;
        renderBlock.normalColor = teamColor;
        renderBlock.highlightedColor = Color.white;
        renderBlock.pressedColor = Color.grey;
        renderBlock.selectedColor = Color.white;
        btn.colors = renderBlock;

        if (_teamButtonObj.transform.childCount < 1) {
            return;
        }
        Image img = _teamButtonObj.transform.GetChild(0).gameObject.GetComponent<Image>();
        img.color = teamColor;
        // Team 0 uses the random flag sprite, and every other team uses the normal flag.
        if (_teamNumber == 0) {
            img.sprite = spriteFlagRandom.AsSprite();
            return;
        }
        img.sprite = spriteFlag.AsSprite();
    }


    [UnusedAttribute]
    void Awake()
    {
        
    }
    void Start()
    {
        Await_LoadMatchSettings();
    }
    [UnusedAttribute]
    void Update()
    {
        
    }
    void FixedUpdate()
    {
        if (!NetworkOps.IsConnected()) {
            return;
        }

        if (IsServer) {
            SyncSetupInfo(1);
        }
    }
    /// <summary>
    /// Each enable clears the ready list and countdown. The camera wait polls for up to 5 seconds
    /// and is not awaited.
    /// </summary>
    void OnEnable()
    {
        clientsReady.Clear();
        countdownTimeRemaining = UInt16.MaxValue;

        UniTaskOps.WaitUntilThenDo(
            () => { return (CameraController.Instance != null); },
            () => { CameraController.Instance.AllowPauseMenu = false; },
            (float)5f).Forget();

        // Both coroutines start on every enable, so each showing of the menu runs its own button
        // setup and timeout.
        StartCoroutine(Initialize_RoomSetupButtons());
        StartCoroutine(RoomSetupTimeout_RT());
    }
    void OnDisable() => Cleanup();
    void OnDestroy() => Cleanup();
    void OnApplicationQuit() => Cleanup();
    /// <summary>
    /// Shared by disable, destroy, quit and despawn, so it can run several times. Removing a
    /// handler that isn't attached does nothing.
    /// </summary>
    void Cleanup()
    {
        // During shutdown the singleton may already be gone, and then there is nothing to
        // unsubscribe.
        if (NetworkManager.Singleton == null) {
            return;
        }
        NetworkManager.OnClientConnectedCallback -= OnClientConnected_Server;
    }

    public override void OnNetworkSpawn()
    {
        // Only the server subscribes, because every connect sync below is server-only.
        if (IsServer) {
            NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected_Server;
        }
    }
    public override void OnNetworkDespawn() => Cleanup();

    [ServerOnly] [Callback]
    void OnClientConnected_Server(ulong _clientId)  
    {
        NetworkOps.ThrowIfNotServer(nameof(OnClientConnected_Server));
         
        // Sends this client the ready list, team count, team numbers and setup info, in that
        // order.
        OnClientConnected_Sync_ClientsReady(_clientId);
        OnClientConnected_Sync_TeamCount(_clientId);
        OnClientConnected_Sync_TeamNumbers(_clientId);
        OnClientConnected_Sync_SetupInfo(_clientId);
    } // OnClientConnected_Server()

    internal static bool IsNetworkSessionReady()
    {
        if (NetworkManager.Singleton == null) {
            return false;
        }
        if (ConnectionApprovalHandler.Instance == null) {
            return false;
        }
        if (NetworkCustomUtilities.Instance == null) {
            return false;
        }
        // With the Steam transport, the session counts as ready only if the client is connected
        // and a Steam lobby is also set.
        if (NetworkCustomUtilities.Instance.IsUsingSteamTransport) {
            if (NetworkManager.Singleton.IsConnectedClient) {
                return SteamLobby.Instance.currentLobby.HasValue;
            }
            return false;
        }
        return NetworkManager.Singleton.IsConnectedClient;
    }
    internal static bool IsAudioPlaying(AudioSource _as)
    {
        // Returns false for a missing source instead of reading isPlaying on it.
        if (_as == null) {
            return false;
        }
        return _as.isPlaying;
    }
    void ChangeTeamButton_OnClick()
    {
        ClientWantsToChangeTeam();
    }

    /// <summary>
    /// Starts the card-suit flicker twice, waiting flickerTime2 + 1 FixedUpdate-timed yields after
    /// each start. For example, flickerTime2 = 3 gives 4 yields per wait, 8 in all.
    /// </summary>
    private async UniTask EditCardSuitUI_FlickerCount_2()
    {
        EditCardSuitUI_FlickerCount_Start();
        for (var i = 0; i < uicfg_ecs.flickerTime2 + 1; i++)
            await UniTaskOps.Yield_WhileAlive(UniTaskOps.GodToken, this, PlayerLoopTiming.FixedUpdate, false);
        EditCardSuitUI_FlickerCount_Start();
        for (var i = 0; i < uicfg_ecs.flickerTime2 + 1; i++)
            await UniTaskOps.Yield_WhileAlive(UniTaskOps.GodToken, this, PlayerLoopTiming.FixedUpdate, false);
    }
    /// <summary>
    /// Follows the same two-pass pattern for the utility pool panel, reusing the card-suit config's
    /// flickerTime2 both as the flicker length and as the wait count.
    /// </summary>
    private async UniTask EditUtilityPoolUI_FlickerCount_2()
    {
        FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
        for (var i = 0; i < uicfg_ecs.flickerTime2 + 1; i++)
            await UniTaskOps.Yield_WhileAlive(UniTaskOps.GodToken, this, PlayerLoopTiming.FixedUpdate, false);
        FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
        for (var i = 0; i < uicfg_ecs.flickerTime2 + 1; i++)
            await UniTaskOps.Yield_WhileAlive(UniTaskOps.GodToken, this, PlayerLoopTiming.FixedUpdate, false);
    }
}
