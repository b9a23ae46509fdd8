using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;

using MyBox;

using Unity.Netcode;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using UnityEngine.U2D;
#endif

using BraleDor;
using DalmeTia;

using TMPro;
using XtraOps;

#if UNRESOLVED_USINGS
using AssFist.Steamworks;
#endif


public partial class UIMenuRoomSetup : NetworkBehaviour
{
    #region CTOD
    CancellationToken ctod;
    public CancellationToken CTOD
    {
        get
        {
            return ctod;
        }
    }
    #endregion

    #region ClientIsReady

    [XtraOps.UnityEventCallback]
    public void ClientIsReadyToStart()
    {
        DisableRoomSetupButtons();

        uiCountdown.gameObject.SetActive(true);
        uiCountdown.text =
            $"{RSM_LKs.LK_Roster_Ready.GetLocalizedString("READY!", true, true)}" +
            $"\n{RSM_LKs.LK_Header_AwaitingHost.GetLocalizedString("AWAITING HOST...", true, true)}"
            ;

        if (!IsHost)
            asfxsRSM.sfxGuestReady.Playback();

        if (clientsReady.Contains(DalmeTia.NetworkCustomUtilities.Instance.LocalClientId)) return;
        ClientIsReady_NetworkToServerRpg();
        if (IsHost) SetRoomLockState(true);
    }

    #endregion

    #region StartGame

    [XtraOps.ServerOnly]
    public void StartGame()
    {
        NetworkOps.ThrowIfNotServer();

        SetRoomLockState(true);
        ApplyMatchSettings();
        DalmeTia.GameLogic.Instance.Setup_ServerToClientsRpc();
    }

    #endregion

    #region ClientsReady

    public ulong[] ConnectedClientsReady
    {
        get
        {
            clientsReady = clientsReady.Where(
                clientId => DalmeTia.NetworkCustomUtilities.Instance.ConnectedClientIds.Contains(clientId)
            ).ToList();

            return clientsReady.ToArray();
        }
    }

    #region Get/Set Methods

    [XtraOps.Unused, XtraOps.ServerOnly]
    public void ClientsReady_Add(ulong _item)
    {
        NetworkOps.ThrowIfNotServer();
        clientsReady.Add(_item);
        ClientsReady_Add_ClientRpc(_item);
    }

    [XtraOps.Unused]
    [ClientRpc]
    private void ClientsReady_Add_ClientRpc(ulong _item)
    {
        if (!NetworkManager.Singleton.IsHost)
            clientsReady.Add(_item);
    }

    [XtraOps.ServerOnly, XtraOps.Unused]
    public void ClientsReady_Remove(ulong _item)
    {
        NetworkOps.ThrowIfNotServer();
        clientsReady.Remove(_item);
        ClientsReady_Remove_ClientRpc(_item);
    }

    [ClientRpc, XtraOps.Unused]
    private void ClientsReady_Remove_ClientRpc(ulong _item)
    {
        if (!NetworkManager.Singleton.IsHost)
            clientsReady.Remove(_item);
    }

    [XtraOps.ServerOnly]
    public void ClientsReady_Clear()
    {
        NetworkOps.ThrowIfNotServer();
        clientsReady.Clear();
        ClientsReady_Sync();
    }

    #endregion

    #region Sync ClientsReady

    [XtraOps.ServerOnly]
    public void ClientsReady_Sync()
    {
        NetworkOps.ThrowIfNotServer();
        ClientsReady_Sync_ClientRpc(ConnectedClientsReady);
    }

    //sends the server's ClientsReady list to everyone
    [ClientRpc]
    private void ClientsReady_Sync_ClientRpc(ulong[] _clientsReady, ClientRpcParams _clientRpcParams = default)
    {
        if (!NetworkManager.Singleton.IsHost)
            clientsReady = _clientsReady.ToList(); //delayed updates don't cause host to mess up its own collection. this will cause clients to fall out of sync during heavy latency, which is generally desirable.
    }

    [XtraOps.ServerOnly]
    private void OnClientConnected_Sync_ClientsReady(ulong _clientId)
    {
        NetworkOps.ThrowIfNotServer();
        ClientsReady_Sync_ClientRpc(ConnectedClientsReady,
            NetworkOps.ClientRpcParamsTarget(_clientId));
    }

    #endregion

    #endregion

    #region ClientReady Transmitters

    private void ClientIsReady_NetworkToServerRpg()
    {
        if (IsHost)
        {
            ClientIsReady_Server(0);
        }
        else //we're a client
        {
            ClientIsReady_ServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void ClientIsReady_ServerRpc(ServerRpcParams _serverRpcParams = default)
    {
        ClientIsReady_Server(_serverRpcParams.Receive.SenderClientId);
    }

    [XtraOps.ServerOnly]
    private void ClientIsReady_Server(ulong _authorId)
    {
        NetworkOps.ThrowIfNotServer();

        if (clientsReady.Contains(_authorId))
            return;

        clientsReady.Add(_authorId);
        ClientsReady_Sync();
    }

    #endregion



    #region UpdateUIClientList _


       
    private void TryUpdateUIClientList()
    {
        if (DalmeTia.NetworkCustomUtilities.Instance.IsUsingUnityTransport)
        {
            UIUpdateRoster();
        }
        else if (DalmeTia.NetworkCustomUtilities.Instance.IsUsingSteamTransport)
        {
            if (!SteamLobbyNullCheck("Failed to update ui player list: "))
                return;

            UIUpdateRoster();
        }
    }

    static CancellationTokenSource updateUIClientList_cts;
    void UpdateUIClientList_Start()
    {
        UniTaskOps.ReplaceCTS(ref updateUIClientList_cts, this);
        UpdateUIClientList_Loop(updateUIClientList_cts.Token).Forget();
    }

    void TryUpdateUIClientList_ClientsReady(ulong[] _connectedClientIds, ref ulong[] _initialClientsReady)
    {
        GameObject go;
        int playerNumber;
        ulong clientId;

        try
        {
            if (_initialClientsReady.ContainSameElements(ConnectedClientsReady))
                return;

            ulong[] initialClientsReady = _initialClientsReady;
            ulong[] newClientsReady = ConnectedClientsReady
                .Where(clid => !initialClientsReady.Contains(clid)).ToArray();

            if (newClientsReady.Length > 0)
                asfxsRSM.sfxPlayerReady.Playback();




            _initialClientsReady = ConnectedClientsReady; //must happen after comparison above, otherwise no work

            for (int i = 0; i < uiClientList.ListButtons.Count; i++)
            {
                playerNumber = i + 1;

                clientId = DalmeTia.NetworkCustomUtilities.Instance.GetPlayerNumberClientId(playerNumber);

                Button uiListButton = uiClientList.ListButtons[i];

                if (uiListButton.gameObject.TryFindObjectByNameRecursive(clientListCheckmarkBoxRef.gameObject.name, out go))
                {
                    if (_connectedClientIds.Contains(clientId))
                    {
                        go.SetActive(ConnectedClientsReady.Contains(clientId));
                        if (newClientsReady.Contains(clientId))
                        {
                            if (go.TryFindObjectComponentByNameRecursive<UIShake>("(TMP) READY", out UIShake uiShake))
                            {
                                uiShake.Tremor(uiShake.TremorAmplitude, uiShake.TremorTicks);
                            }
                        }
                    }
                    else
                    {
                        go.SetActive(ConnectedClientsReady.Contains(DalmeTia.NetworkCustomUtilities.Instance.SeniorClientId));
                        
                        if (go.TryFindObjectComponentByNameRecursive<UIShake>("(TMP) READY", out UIShake uiShake))
                        {
                            uiShake.Tremor(uiShake.TremorAmplitude, uiShake.TremorTicks);
                        }
                    }
                }
            }

            if (IsHost && ConnectedClientsReady.Contains(0UL))//host id = 0
                Countdown_TryStart();
        }
        catch(Exception ex)
        {
            DebugOps.Warning($"Something went wrong with {nameof(TryUpdateUIClientList_ClientsReady)}, but i don't care lol.\n{ex}");
        }
    }
    #endregion

    #region Initialize_RoomSetupButtons

    private IEnumerator Initialize_RoomSetupButtons()
    {
        EnableRoomSetupButtons();

        var discordButtonState = uicfgRSM.btnDiscord.gameObject.activeInHierarchy;
        RoomSetupButtonsState(false);
        uiCountdownBlockout.gameObject.SetActive(false);
        uiCountdown.gameObject.SetActive(false);


        while (!NetworkOps.IsConnected())
            yield return null;

        while (!IsSpawned)
            yield return null;

        UIUpdate_RoomName(false);
        var roomEntrySequence = RoomEntrySequence_Async();

        while (!roomEntrySequence.Status.IsCompleted())
            yield return null;


        UIUpdate_RoomName(true);
        uicfgRSM.tmpSetupInfo.gameObject.SetActive(true);
        uicfgRSM.tmpSetupInfoB.transform.parent.gameObject.SetActive(true);
        uicfgRSM.btnStart.gameObject.SetActive(true);
        uicfgRSM.btnLeave.gameObject.SetActive(true);
        uicfgRSM.btnMatchSettings.gameObject.SetActive(true);
        uicfgRSM.btnDiscord.gameObject.SetActive(discordButtonState);
        uicfgRSM.tmp_payoutWarning.gameObject.SetActive(false);

        uiClientList.gameObject.SetActive(true);
        UpdateUIClientList_Start();


        UIUpdate_MatchSettingsButton();

        if (IsServer)
            DalmeTia.ConnectionApprovalHandler.Instance.SetPlayerLimit((byte)DalmeTia.GameLogic.Instance.PlayerCount);

        if (IsServer)
            SetRoomLockState(false);



        MusicManager.Instance.EnqueueTrack("lobby", 0, false, 0, MusicManager.Instance.GetTrackLength("lobby"), loop: true);


        if (DalmeTia.NetworkCustomUtilities.Instance.IsUsingSteamTransport)
        {
            //wait for lobby for data components
            while (SteamLobby.Instance.currentLobby == null)
                yield return null;

            uicfgRSM.btnLobbyCode.gameObject.SetActive(true);
            var roomCode = RSM_LKs.LK_SetupInfo_RoomCode.GetLocalizedString("ROOM CODE", true, true);
            roomCode += ": " + SteamLobby.Instance.DodoCode.Clrd(Color.white);
            roomCode = roomCode.Replace("::", ":");
            if (uicfgRSM.btnLobbyCode.gameObject.TryGetComponentInChildren(out TextMeshProUGUI tmpBtnRoomCode))
            {
                tmpBtnRoomCode.text = roomCode.ToUpper();
            }


            if (!DalmeTia.NetworkCustomUtilities.Instance.IsSeniorClient)
            {
                uiButton_InviteFriends.gameObject.SetActive(true);

                yield break;
            }

            uiButton_InviteFriends.gameObject.SetActive(true);
            uicfgRSM.btnVisibility.gameObject.SetActive(true);
            UIUpdate_Visibility();

            if (DalmeTia.NetworkCustomUtilities.Instance.IsHoes && DalmeTia.NetworkCustomUtilities.Instance.IsUsingSteamTransport)
            {
                Await_LoadMatchSettings();
                SetupInfo_UpdateSteamMetaData(default, matchSettings, true);
            }

        }

    }

    #endregion

    #region RoomSetupButtonsState _

    private void RoomSetupButtonsState(bool _active)
    {
        uicfgRSM.tmpSetupInfo.gameObject.SetActive(_active);
        uicfgRSM.tmpSetupInfoB.transform.parent.gameObject.SetActive(_active);
        uicfgRSM.btnStart.gameObject.SetActive(_active);
        uicfgRSM.btnLeave.gameObject.SetActive(_active);
        uicfgRSM.btnMatchSettings.gameObject.SetActive(_active);
        uiButton_InviteFriends.gameObject.SetActive(_active);
        uicfgRSM.btnVisibility.gameObject.SetActive(_active);
        uicfgRSM.btnLobbyCode.gameObject.SetActive(_active);
        uicfgRSM.tmp_payoutWarning.gameObject.SetActive(_active);
        uicfgRSM.btnDiscord.gameObject.SetActive(_active);

        uiClientList.gameObject.SetActive(_active);
    }

    private void EnableRoomSetupButtons()
    {
        selectionForcer_LobbyMenu.SetActive(true);

        uicfgRSM.btnStart.enabled = true;
        uicfgRSM.btnLeave.enabled = true;
        uicfgRSM.btnMatchSettings.enabled = true;
        uiButton_InviteFriends.enabled = true;
        uicfgRSM.btnVisibility.enabled = true;
        uicfgRSM.btnLobbyCode.enabled = true;
        uicfgRSM.btnDiscord.enabled = true;
    }

    private void DisableRoomSetupButtons()
    {
        selectionForcer_LobbyMenu.SetActive(false);

        uicfgRSM.btnStart.enabled = false;
        uicfgRSM.btnLeave.enabled = false;
        uicfgRSM.btnMatchSettings.enabled = false;
        uiButton_InviteFriends.enabled = false;
        uicfgRSM.btnVisibility.enabled = false;
        uicfgRSM.btnLobbyCode.enabled = false;
        uicfgRSM.btnDiscord.enabled = false;

        uiCountdownBlockout.gameObject.SetActive(true);
        if (uiCountdownBlockout.TryGetComponentInChildren(out Button button))
            button.Select();

        UIUpdate_WarningText(matchSettings);
    }
    #endregion

    #region Countdown
    #region Countdown_TryStart

    [XtraOps.ServerOnly]
    private void Countdown_TryStart()
    {
        NetworkOps.ThrowIfNotServer();

        ushort newTime = (ushort)(5 + 5 * DalmeTia.NetworkCustomUtilities.Instance.ConnectedClientIds.Count - 5 * ConnectedClientsReady.Length);

        //only continue if this shortens the remaining time, otherwise we'd set it back
        if (newTime >= countdownTimeRemaining)
            return;

        if (countdownRoutine != null)
            StopCoroutine(countdownRoutine);

        countdownRoutine = StartCoroutine(Countdown_RT(newTime));
     
        CountdownStart_ClientRpc(newTime);
    }

    //client triggers countdown after hearing from host
    [ClientRpc]
    private void CountdownStart_ClientRpc(ushort _startTime)
    {
        if (NetworkManager.Singleton.IsHost)
            return;

        if (countdownRoutine != null)
            StopCoroutine(countdownRoutine);

        countdownRoutine = StartCoroutine(Countdown_RT(_startTime));
    }

    #endregion

    /// <summary>
    /// manages the timer that uiCountdown reads from;
    /// runs on host AND clients!
    /// </summary>
    private IEnumerator Countdown_RT(ushort _startSeconds)
    {
        if (ConnectedClientsReady.Contains(DalmeTia.NetworkCustomUtilities.Instance.LocalClientId))
            DisableRoomSetupButtons();

        if (DalmeTia.NetworkCustomUtilities.Instance.IsHost)
        {
            SetRoomLockState(true);
        }


        uiCountdown.gameObject.SetActive(true);
        countdownTimeRemaining = _startSeconds;

        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, asfxsRSM.sfxCountdownStart, priority: 128);

        var LK_RookRomLocked = RSM_LKs.LK_Header_RoomLocked.GetLocalizedString("ROOM: LOCKED", true, true);

        uiCountdown.text = $"{LK_RookRomLocked}";



        yield return new WaitForSecondsRealtime(1);

        var LoadAudios = asfxsRSM.sfxCountdownTick.LoadAudioClip_Async();
        while (!LoadAudios.Status.IsCompleted())
            yield return null;



        var LK_CountDown = RSM_LKs.LK_Header_CountDown.GetLocalizedString("STARTING IN <Time>...", true, true);

        while (countdownTimeRemaining > 0)
        {
            uiCountdown.text =
                $"{LK_RookRomLocked}" +
                $"\n{LK_CountDown}"
                .Replace("<Time>", $"{countdownTimeRemaining}")
                ;

            SFXSourcePool.Instance.SpawnSFX(Vector3.zero, asfxsRSM.sfxCountdownTick, priority: 128);

            yield return new WaitForSecondsRealtime(1);
            countdownTimeRemaining--;
        }

        DisableRoomSetupButtons();

        uiCountdown.text =
            $"{LK_RookRomLocked}" +
            $"\n{LK_CountDown}"
            .Replace("<Time>", $"{countdownTimeRemaining}")
            ;




        //fade
        yield return new WaitForSecondsRealtime(1);
        CameraController.Instance.UIBlackout.transform.parent.gameObject.SetActive(true);
        CameraController.Instance.UIBlackout.color = Color.black;
        CameraController.Instance.FadeAvatarsByProx = false;

        asfxsRSM.sfxCountdownTick.UnloadAudioData();
        MusicManager.Instance.ActuallyStopHolyShit();
        MusicManager.Instance.MusicAudioSource.clip.UnloadAudioData();

        if (IsHost)
        {
            yield return new WaitForSecondsRealtime(1);
        }

        if (IsServer)
            StartGame();



        gameObject.SetActive(false);		// Set Invisible

    }
    #endregion


    [OverrideLabel("Room Setup Menu UIConfig")]
    [SerializeField] UIConfig_RoomSetupMenu uicfgRSM;


    #region RSM Setup Button Lowkeys
    [OverrideLabel("Lowks")]
    [SerializeField] RoomSetupMenu_Lowks RSM_LKs;
    #endregion



    [OverrideLabel("Room Setup Menu AudioSFXs")]
    [SerializeField] AudioSFXs_RoomSetupMenu asfxsRSM;

    [MustBeAssigned, SerializeField] UIScrollViewList uiClientList;
    [Tooltip("This object's name is referenced in order to find each checkmark object in the UI Client List.")]
    [MustBeAssigned, SerializeField] Image clientListCheckmarkBoxRef;
    [Tooltip("This object's name is referenced in order to find each Kick Button in the UI Client List.")]
    [MustBeAssigned, SerializeField] Button uiClientListKickButtonRef;

    [Tooltip("This object's name is referenced in order to find each Kick Button in the UI Client List.")]
    [MustBeAssigned, SerializeField]
    Texture2D portraitHost;
    [MustBeAssigned, SerializeField] Texture2D portraitGuest;
    [MustBeAssigned, SerializeField] Texture2D portraitCPU;
    [MustBeAssigned, SerializeField] Button uiButton_InviteFriends;
    [MustBeAssigned, SerializeField] GameObject selectionForcer_LobbyMenu;


    [MustBeAssigned, SerializeField] GameObject uiCountdownBlockout;
    [MustBeAssigned, SerializeField] TextMeshProUGUI uiCountdown;
    Coroutine countdownRoutine;

    #region KickPlayerModal

    [MustBeAssigned, SerializeField] GameObject kickPlayerModal;
    [MustBeAssigned, SerializeField] TextMeshProUGUI kickPlayerText;
    [ReadOnly, SerializeField] private ulong kickClientId;
    [MustBeAssigned, SerializeField] Button kickPlayer_Cancel;
    #endregion

    [OverrideLabel("Confirm Action Modal CFG"), SerializeField, SeparatorAttribute] Config_ConfirmActionModal cfgCAM;

    TextMeshProUGUI tmpBtnVisibility;

    #region Match Settings

    (SetupInfo setupInfo, float validTime) setupInfo_c;

    [Tooltip("(a.k.a SetupInfo)\n")]
    [SerializeField, Separator] SetupInfo matchSettings;

    [OverrideLabel("Match Settings UI CFG"), SerializeField] Config_MatchSettingsUI cfgMSUI;

    [MustBeAssigned, ConditionalField(nameof(sp_msuir)), SerializeField] TextMeshProUGUI uiTableSizeHeaderText;
    [MustBeAssigned, ConditionalField(nameof(sp_msuir)), SerializeField] TextMeshProUGUI uiTablePreview;
    #endregion






    #region Edit Card Suit UI
    [OverrideLabel("Edit Card Suits UIConfig"), SerializeField] UIConfig_EditCardSuits uicfg_ecs;
    private const byte graveyardSize = 5;
    static CancellationTokenSource editCardSuitUI_FlickerCount_cts;
    CancellationTokenSource autoRepeatButton_cts;
    [SerializeField, ReadOnly] Button autoRepeatingBtn;
    [SerializeField, ReadOnly] bool isWinding;
    #endregion


    #region Edit Utility Pool UI
    [OverrideLabel("Edit Utility Pool UIConfig"), SerializeField] UIConfig_EditUtilityPool uicfg_eup;

    static CancellationTokenSource flickerUI_cts;

    #endregion

    byte teamCount_i;
    [MustBeAssigned, SerializeField] Texture2D spriteFlag;
    [MustBeAssigned, SerializeField] Texture2D spriteFlagRandom;

#if DUPLICATE_MEMBER // Left out: UIMenuRoomSetup declares clientsReady and countdownTimeRemaining in another part (UIMenuRoomSetup.TeamsAndLifecycle.cs).
    [ReadOnly, SerializeField]
    [NetworkSynced]
    private List<ulong> clientsReady;




    [ReadOnly, SerializeField] ushort countdownTimeRemaining;
#endif
}
