using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MyBox;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using Unity.Collections;
#endif
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using XtraOps;
using BraleDor;
using DalmeTia;
using TMPro;
using Random = UnityEngine.Random;

public partial class UIMenuRoomSetup : NetworkBehaviour
{
    void UIUpdate_RoomName(bool _isActive)
    {
        uiCountdown.gameObject.SetActive(_isActive);

        var _name = RSM_LKs.LK_Header_RoomName.GetLocalizedString("ROOM:");

        var _serverName = NetworkCustomUtilities.Instance.ServerName;
        uiCountdown.text = $"{_name}: {_serverName.Clrd(Color.white)}";

        uiCountdown.text = uiCountdown.text.Replace("::", ":");
    }

    void KickPlayer_Modal(int _playerIndex)
    {
        selectionForcer_LobbyMenu.SetActive(false);
        kickPlayerModal.gameObject.SetActive(true);

        var _clientId = IsTeamBattle ? NetworkCustomUtilities.Instance.GetPlayerNumberClientId(_playerIndex + 1) : NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray().ElementAt_Catch(_playerIndex);
        var _playerName = NetworkCustomUtilities.Instance.GetClientIdPlayerName(_clientId);

        var _body = RSM_LKs.LK_OnlineVs_RoomMenuKickConfirmBody.GetLocalizedString();
        _body = _body.Replace("<PlayerName>", _playerName);

        kickPlayerText.text = _body;

        kickClientId = _clientId;
        kickPlayerName = _playerName;

        kickPlayer_Cancel.Select();
    }

    [UnityEventCallback]
    [ServerOnly]
    public void KickFocusedPlayer()
    {
        NetworkOps.ThrowIfNotServer(nameof(KickFocusedPlayer));

        NetworkManager.Singleton.DisconnectClient(kickClientId, UIMenuError.DCReasons.Kicked.ToString());

        if (NetworkCustomUtilities.Instance.IsUsingSteamTransport && SteamLobby.Instance.TryGetClientIdSteamId(kickClientId, out var _steamId))
        {
            var _lobby = SteamLobby.Instance.currentLobby;
            if (_lobby != null)
            {
                _ = _lobby.Value.SendChatString($"kick {_steamId}");
            }
        }

        var _playerName = NetworkCustomUtilities.Instance.GetClientIdPlayerName(kickClientId);
    }

    [UnityEventCallback]
    public void LeaveRoom()
    {
        if (IsHost)
        {
            foreach (var _clientID in NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray())
            {
                if (_clientID == NetworkManager.ServerClientId) { continue; }

                NetworkManager.Singleton.DisconnectClient(_clientID, UIMenuError.DCReasons.Disbanded.ToString());
            }

            UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.Disbanded);
            NetworkManager.Singleton.Shutdown();
        }
        else
        {
            UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ClientLeftRoom);
            NetworkManager.Singleton.Shutdown();
            Ops.SceneLoadClean(0);
        }
    }

    [ServerOnly]
    void SetRoomLockState(bool _locked)
    {
        NetworkOps.ThrowIfNotConnectedClient(nameof(SetRoomLockState));

#region Code:Lock Room

        ConnectionApprovalHandler.Instance.IsLocked = _locked;

        if (NetworkCustomUtilities.Instance.IsUsingSteamTransport)
        {
            if (_locked)
            {
                SteamLobby.Instance.TryLockLobby();
            }
            else
            {
                SteamLobby.Instance.TryUnlockLobby();
            }
        }

#endregion Code:Lock Room
    }

    IEnumerator RoomSetupTimeout_RT()
    {
        float _loops = 50f * roomSetupTimeoutSec;
        for (int i = 0; i < _loops; i++)
        {
            if (IsInSteamLobby() || (NetworkCustomUtilities.Instance.IsUsingUnityTransport && NetworkManager.Singleton.IsListening)) { yield break; }

            yield return new WaitForFixedUpdate();
        }

        UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ErrorFatal);
        ConnectionApprovalHandler.LoadErrorScene();
    }

    void ConfirmAction_SpawnModal(string _title, string _context, string _yesTxt, string _noTxt)
    {
        if (cfgCAM.modal.activeInHierarchy)
        {
            DebugOps.LogError($"Confirm Action Modal is already open!", cfgCAM.modal);
            return;
        }

        cfgCAM.tmpTitle.text = _title;
        cfgCAM.tmpContext.text = _context;
        cfgCAM.tmpYes.text = _yesTxt;
        cfgCAM.tmpNo.text = _noTxt;

        cfgCAM.modal.SetActive(true);
        cfgCAM.reponse = "PENDING";

        cfgCAM.btnYes.onClick.RemoveAllListeners();
        cfgCAM.btnNo.onClick.RemoveAllListeners();

        void actOnClick(string x) => ConfirmAction_Repond(x);
        cfgCAM.btnYes.onClick.AddListener(() => { actOnClick("YES"); });
        cfgCAM.btnNo.onClick.AddListener(() => { actOnClick("NO"); });
    }

    void ConfirmAction_Repond(string _response)
    {
        cfgCAM.reponse = _response;
        cfgCAM.modal.SetActive(false);
    }

    void UIUpdateRoster()
    {
        if (NetworkCustomUtilities.Instance == null)
        {
            DebugOps.Warning($"Failed to update ui player list: NetworkCustomUtilities.Instance was null!");
            return;
        }

        List<string> _roster = new();

        // strings
        if (!IsTeamBattle) // connected clients
        {
            _roster = NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray().Select(x => NetworkCustomUtilities.Instance.GetClientIdPlayerName(x)).ToList();
        }
        else
        {
            for (int i = 1; i <= matchSettings.Players; i++)
            {
                _roster.Add(NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(i));
            }
        }

        // Action<int>
        void _onItemSelected(int x) => SetFocusedPlayer(x);

        // pass all
        uiClientList.PopulateScrollViewList(_roster.ToArray(), _onItemSelected);

        // special ui buttons
        UIUpdate_MatchSettingsButton();

        // info
        UIUpdate_PlayerCount();

        // kick player buttons
        InitializeKickButtons();

        // [client] team buttons
        ProgramTeamButtons();

        // [client] teams displayed on ui roster buttons
        byte[] _teams = new byte[] { 255 };
        TryUpdateUIRoster_TeamButtons(ref _teams);

        // [client] player profile image
        InitializePlayerPortraits();

        // [client] checks displayed on ui roster buttons
        ulong[] _readyClients = new ulong[] { };
        TryUpdateUIClientList_ClientsReady(NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray(), ref _readyClients);
    }

    void UIUpdate_PlayerCount()
    {
        UIUpdate_SetupInfo(matchSettings);
    }

    void InitializeKickButtons()
    {
        Button _buttonPrime;
        GameObject _buttonSec_go = null;

        for (int i = 0; i < uiClientList.ListButtons.Count; i++)
        {
            _buttonPrime = uiClientList.ListButtons[i];

            if (!Ops.TryFindObjectByNameRecursive(_buttonPrime.gameObject, uiClientListKickButtonRef.gameObject.name, ref _buttonSec_go))
            {
                DebugOps.Warning($"Couldn't find GameObject by the name of \"{uiClientListKickButtonRef.gameObject.name}\" within {_buttonPrime.gameObject.name}! Skipping.");
                continue;
            }

            if (!_buttonSec_go.TryGetComponentInChildren(out Button _buttonSec))
            {
                DebugOps.Warning($"Couldn't find Button Component in \"{_buttonSec_go.name}\"! Skipping.");
                continue;
            }

            if (i == 0)
            {
                // host

                _buttonSec.gameObject.SetActive(true);
                _buttonSec.interactable = false;

                _buttonPrime.SetNavigation(OpsVector2.Direction8.Left, null);

                if (_buttonSec.gameObject.TryGetComponentInChildren(out TextMeshProUGUI _tmpBtnSec))
                {
                    _tmpBtnSec.color = _buttonSec.colors.disabledColor;

                    var _roster_Host = RSM_LKs.LK_Roster_Host.GetLocalizedString("HOST");
                    _tmpBtnSec.text = _roster_Host;
                }

                continue;
            }

            if (!NetworkCustomUtilities.Instance.IsPlayerConnected(i + 1))
            {
                _buttonSec.gameObject.SetActive(false);
                continue;
            }

            if (IsHost)
            {
                _buttonSec.gameObject.SetActive(true);

                int playerButtonIndex = uiClientList.ListButtons.IndexOf(_buttonPrime);
                void _kickLambda() => KickPlayer_Modal(playerButtonIndex);

                _buttonSec.onClick.AddListener(_kickLambda);
            }
            else
            {
                // client

                _buttonSec.gameObject.SetActive(true);
                _buttonSec.interactable = false;

                if (_buttonSec.gameObject.TryGetComponentInChildren(out TextMeshProUGUI _tmpBtnSec))
                {
                    _tmpBtnSec.color = _buttonSec.colors.disabledColor;
                }

                _buttonPrime.SetNavigation(OpsVector2.Direction8.Left, null);
            }
        }
    }

    void ProgramTeamButtons()
    {
        // controls the behavior of the Team Button that actually appears on the client's UI Roster

        Button _buttonPrime;
        GameObject _buttonSec_go = null;

        for (int i = 0; i < uiClientList.ListButtons.Count; i++)
        {
            Button teamButton;
            _buttonPrime = uiClientList.ListButtons[i];

            // 1. find and clean

            if (!Ops.TryFindObjectByNameRecursive(_buttonPrime.gameObject, "(Button) Team", ref _buttonSec_go))
            {
                DebugOps.Warning($"Couldn't find GameObject by the name of \"(Button) Team\" within {_buttonPrime.gameObject.name}! Skipping.");
                continue;
            }

            if (!_buttonSec_go.TryGetComponentInChildren(out teamButton))
            {
                DebugOps.Warning($"Couldn't find Button Component in \"{_buttonSec_go.name}\"! Skipping.");
                continue;
            }

            teamButton.interactable = true;
            teamButton.enabled = true;
            teamButton.onClick.RemoveAllListeners(); // duplicate listeners, icky!!!
            teamButton.onClick = new();

            // 2. determine purpose

            int i_local = uiClientList.ListButtons.IndexOf(_buttonPrime);
            int playerNumber = i_local + 1;

            if (playerNumber == NetworkCustomUtilities.Instance.LocalClientPlayerNumber)
            {
                // play as "Button (Player 1)"
                void _localLambda()
                {
                    teamButton.Select();
                };
                _buttonPrime.onClick.AddListener(_localLambda);

                // change "Value (Player 1)"
                void _teamLambda() => ClientWantsToChangeTeam();
                teamButton.onClick.AddListener(_teamLambda);

                continue;
            }
            if (!NetworkCustomUtilities.Instance.IsPlayerConnected(playerNumber) && NetworkCustomUtilities.Instance.IsSeniorClient)
            {
                // play as "Button (Player X)"
                void _localLambda()
                {
                    teamButton.Select();
                };
                _buttonPrime.onClick.AddListener(_localLambda);

                // change "Value (Player X)"
                void _teamLambda() => PlayerChangeTeam_Server(NetworkCustomUtilities.Instance.GetPlayerNumberClientId(playerNumber));
                teamButton.onClick.AddListener(_teamLambda);

                continue;
            }
            else // playerNumber != LocalClientPlayerNumber && IsOccupiedSlot(PN)
            {
                // change "Value (Player X)" must be disabled
                teamButton.interactable = false;
                teamButton.enabled = false;
                if (teamButton.gameObject.TryGetComponent(out UISelectableAutoNav _autoNav))
                {
                    _autoNav.enabled = true;
                }
            }


        }
    }

    void InitializePlayerPortraits()
    {
        void SetAsync(ulong _cid, Image _imgRef, Texture2D _default)
        {
            _imgRef.sprite = _default.AsSprite();

            _ = UniTask.Create(async () =>
            {
                try
                {
                    var _steamTexture = await NetworkCustomUtilities.Instance.GetClientIdPlayerPortraitOrDefault(_cid, LorvotiaSteamUtils.AvatarSize.Large, _default);
                    if (_steamTexture == _default) { return; }

                    if (XtraOps.Ops.TryFindObjectByNameRecursive(_imgRef.gameObject, "Alt", out GameObject _goAlt, true, -1))
                    {
                        _goAlt.SetActive(true);
                        _goAlt.GetComponent<Image>().sprite = _steamTexture.AsSprite();
                    }
                }
                catch (Exception ex)
                {
                    DebugConsole.LogError($"{ex}", null, true);
                }
            });
        }

        Button _buttonPrime;
        GameObject _buttonSec_go;
        Image _buttonSec;

        string _searchTerm = "(Image) Portrait";
        for (int i = 0; i < uiClientList.ListButtons.Count; i++)
        {
            _buttonPrime = uiClientList.ListButtons[i];

            if (!Ops.TryFindObjectByNameRecursive(_buttonPrime.gameObject, _searchTerm, out _buttonSec_go, true, -1))
            {
                DebugOps.Warning($"Couldn't find GameObject by the name of \"{_searchTerm}\" within {_buttonPrime.gameObject.name}! Skipping.");
                continue;
            }

            if (!_buttonSec_go.TryGetComponentInChildren(out _buttonSec))
            {
                DebugOps.Warning($"Couldn't find Button Component in \"{_buttonSec_go.name}\"! Skipping.");
                continue;
            }

            var _playerNumber = uiClientList.ListButtons.IndexOf(_buttonPrime) + 1;
            var _cid = NetworkCustomUtilities.Instance.GetPlayerNumberClientId(_playerNumber);

            // set
            if (_cid == NetworkCustomUtilities.Instance.SeniorClientId)
            {
                SetAsync(_cid, _buttonSec, portraitHost);
            }
            else if (!NetworkCustomUtilities.Instance.IsPlayerConnected(_playerNumber))
            {
                _buttonSec.sprite = portraitCPU.AsSprite();
            }
            else // not self, Player2/3/4 + is connected
            {
                SetAsync(_cid, _buttonSec, portraitGuest);
            }
        }
    }

    [UnityEventCallback]
    void SetFocusedPlayer(int _playerIndex)
    {
        focusedPlayerIndex = _playerIndex;
    }

    #region Code:Lobby Management

    #region LobbyQuery

    [UnityEventCallback]
    [ServerOnly]
    [Unused]
    public void EditLobby_Visibility(int _uiLobbyVisibility)
    {
        NetworkOps.ThrowIfNotServer(nameof(EditLobby_Visibility));

        SteamLobby.Instance.Visibility = (SteamLobby.LobbyVisibility)_uiLobbyVisibility;
        UIUpdate_Visibility();
    }

    [UnityEventCallback]
    [ServerOnly]
    public void EditLobby_Visibility()
    {
        NetworkOps.ThrowIfNotServer(nameof(EditLobby_Visibility));

        SteamLobbyNullCheck("[EditLobby_Visibility] ", true);

        SteamLobby.Instance.Visibility = SteamLobby.Instance.Visibility.GetNextValue();
        UIUpdate_Visibility();
    }

    void UIUpdate_Visibility()
    {
        if (tmpBtnVisibility == null && !Ops.TryFindObjectComponentByNameRecursive(uicfgRSM.btnVisibility.gameObject, "Value", ref tmpBtnVisibility, true, -1)) { throw new NullReferenceException("Failed to find \"Value\" TMP witin Visibility Button!"); }

        var _enumName = GetLocalizedVisibilityText(SteamLobby.Instance.Visibility).ToUpper();
        tmpBtnVisibility.text = _enumName;
    }

    string GetLocalizedVisibilityText(SteamLobby.LobbyVisibility _lobbyVisibility)
    {
        var _enumName = $"{_lobbyVisibility}".SplitCamelCase();

        switch (_lobbyVisibility)
        {
            case SteamLobby.LobbyVisibility.Public:
                _enumName = RSM_LKs.LK_LobbyVisibility_Public.GetLocalizedString("PUBLIC");
                break;
            case SteamLobby.LobbyVisibility.Unlisted:
                _enumName = RSM_LKs.LK_LobbyVisibility_Unlisted.GetLocalizedString("UNLISTED");
                break;
            case SteamLobby.LobbyVisibility.InviteOnly:
                _enumName = RSM_LKs.LK_LobbyVisibility_InviteOnly.GetLocalizedString("INVITE ONLY");
                break;
        }

        return _enumName;
    }

    #endregion LobbyQuery

    #region LobbyMetaData

    [ServerOnly]
    void SetLobbyMetaData(SteamLobby.LobbyMetaDataKeys _lobbyMetaDataKey, string _value)
    {
        NetworkOps.ThrowIfNotServer(nameof(SetLobbyMetaData));

        SteamLobbyNullCheck("[SetLobbyMetaData] ", true);

        var _lobby = SteamLobby.Instance.currentLobby;
        if (_lobby == null) { return; }

        _ = _lobby.Value.SetData($"{_lobbyMetaDataKey}", _value);
    }

    void SetupInfo_UpdateSteamMetaData(SetupInfo setupInfo_c, SetupInfo _setupInfo, bool _forceUpdate = false)
    {
        if (!NetworkCustomUtilities.Instance.IsServer) { return; }
        if (!NetworkCustomUtilities.Instance.IsUsingSteamTransport) { return; }

        if (!SteamLobbyNullCheck("[SetupInfo_UpdateSteamMetaData] ", false)) { return; }

        if (!matchSettings.Init)
        {
            DebugOps.Warning($"[SetupInfo_UpdateSteamMetaData] SetupInfo is uninitialized!");
            return;
        }

        var _lobby = SteamLobby.Instance.currentLobby;
        if (_lobby != null)
        {
            _lobby.Value.SetMaxMembers(matchSettings.Players);
        }

        // CPU Lv
        if (_forceUpdate || setupInfo_c.CPULevel != _setupInfo.CPULevel)
        {
            SetLobbyMetaData(SteamLobby.LobbyMetaDataKeys.SI_CPULv, $"{(byte)_setupInfo.CPULevel}");
        }

        // TeamMode, Player Count (implicit formatting)
        if (_forceUpdate || setupInfo_c.GetTeamMode(false) != _setupInfo.GetTeamMode(false))
        {
            SetLobbyMetaData(SteamLobby.LobbyMetaDataKeys.SI_TeamCount, $"{_setupInfo.TeamCount}");
        }

        // TableSize
        if (_forceUpdate || setupInfo_c.TableSize != _setupInfo.TableSize)
        {
            SetLobbyMetaData(SteamLobby.LobbyMetaDataKeys.SI_TableSize, $"{_setupInfo.TableSize:XY}");
        }

        // Suit Count
        if (_forceUpdate || setupInfo_c.cardSuitCount != _setupInfo.cardSuitCount)
        {
            SetLobbyMetaData(SteamLobby.LobbyMetaDataKeys.SI_CardSuitCounts, $"{_setupInfo.cardSuitCount.AsString()}");
        }

        // utility
        if (_forceUpdate || setupInfo_c.UtilityPoolConfig != _setupInfo.UtilityPoolConfig)
        {
            SetLobbyMetaData(SteamLobby.LobbyMetaDataKeys.SI_UtilityPoolConfig, $"{_setupInfo.UtilityPoolConfig.AsString()}");
        }

        // turn timer
        if (_forceUpdate || setupInfo_c.TurnTimeLimit != _setupInfo.TurnTimeLimit)
        {
            SetLobbyMetaData(SteamLobby.LobbyMetaDataKeys.SI_TurnTimer, $"{_setupInfo.TurnTimeLimit}");
        }
    }

    #endregion LobbyMetaData

    #region Code:Invite Friends

    [UnityEventCallback]
    public void InviteFriend()
    {
        SteamLobbyNullCheck("[InviteFriend]", true);

        Steamworks.SteamFriends.OpenGameInviteOverlay(SteamLobby.Instance.currentLobby.Value.Id);
    }

    [UnityEventCallback]
    public void CopyLobbyCodeToClipboard()
    {
        SteamLobbyNullCheck("[CopyLobbyCodeToClipboard]", true);

        Ops.SetClipboardText(SteamLobby.Instance.DodoCode);

    }

    #endregion Code:Invite Friends

    bool IsInSteamLobby()
    {
        if (!NetworkCustomUtilities.Instance.IsUsingSteamTransport) { return false; }

        if (SteamLobby.Instance == null) { return false; }

        if (SteamLobby.Instance.currentLobby == null) { return false; }

        return true;
    }
    bool SteamLobbyNullCheck(string _context, bool _throwUponFail = false)
    {
        if (SteamLobby.Instance == null)
        {
            if (_throwUponFail)
            {
                throw new NullReferenceException($"{_context} SteamLobby.Instance is null!");
            }
            else
            {
                DebugOps.Warning($"{_context} SteamLobby.Instance is null!");
                return false;
            }
        }

        if (SteamLobby.Instance.currentLobby == null)
        {
            if (_throwUponFail)
            {
                throw new NullReferenceException($"{_context} SteamLobby.Instance.currentLobby is null!");
            }
            else
            {
                DebugOps.Warning($"{_context} SteamLobby.Instance.currentLobby is null!");
                return false;
            }
        }

        return true;
    }

    #endregion Code:Lobby Management

#region Code:Sync

    #region Code:SetupInfo
    [ServerOnly]
    void SyncSetupInfo(int _frequency = 1)
    {
        NetworkOps.ThrowIfNotServer(nameof(SyncSetupInfo));

        if (Time.realtimeSinceStartup < setupInfo_c.Item2 + 1f / _frequency) { return; }

        if (IsInSteamLobby())
        {
            UIUpdate_SetupInfo_DodoCode();
        }

        // A) clean

        if (setupInfo_c.Item1 == matchSettings) { return; } // no edit
        setupInfo_c.Item2 = Time.realtimeSinceStartup;
        SetupInfo_UpdateSteamMetaData(setupInfo_c.Item1, matchSettings);

        // B) dirty

        // server cleans it up
        setupInfo_c.Item1 = matchSettings;
        setupInfo_c.Item1.UtilityPoolConfig.UtilityPool = matchSettings.UtilityPoolConfig.UtilityPool.CreateCopy();
        setupInfo_c.Item1.UtilityPoolConfig.PerPlayerLimits = matchSettings.UtilityPoolConfig.PerPlayerLimits.CreateCopy();

        // shovel to it

        SyncSetupInfo_ClientRpc(matchSettings, new());
    }

    [ServerOnly]
    void OnClientConnected_Sync_SetupInfo(ulong _clientId)
    {
        // [PURPOSE]: as a client connects, we'll pass on match info to keep them updated.

        NetworkOps.ThrowIfNotServer(nameof(OnClientConnected_Sync_SetupInfo));

        SyncSetupInfo_ClientRpc(matchSettings, NetworkOps.ClientRpcParamsTarget(_clientId));
    }

    void UIUpdate_SetupInfo(SetupInfo _setupInfo)
    {
        string _outKey = string.Empty;
        string _val;

        string _outVal = string.Empty;

        _val = RSM_LKs.LK_SetupInfo_Seats.GetLocalizedString("SEATS");
        _outVal = $"{NetworkCustomUtilities.Instance.ConnectedClientIds.Count}/{matchSettings.Players}";

        _outKey = _outKey + _val + ": " + _outVal.Clrd(Color.white);

        _val = RSM_LKs.LK_SetupInfo_CPU.GetLocalizedString("CPU");
        _outVal = $"{GetLocalizedCPULevelName(_setupInfo.CPULevel)}";

        _outKey = _outKey + "\n" + _val + ": " + _outVal.Clrd(Color.white);

        _outVal = $"{_setupInfo.GetTeamMode(true)}";

        _outKey = _outKey + "\n" + $"{_outVal}".Clrd(Color.white);
        _val = RSM_LKs.LK_SetupInfo_Table.GetLocalizedString("TABLE");
        _outVal = _setupInfo.TableSize.ToString("XY");
        _outKey = _outKey + "\n" + _val + ": " + _outVal.Clrd(Color.white);

        _val = RSM_LKs.LK_SetupInfo_Cards.GetLocalizedString("CARDS");
        _outVal = _setupInfo.cardSuitCount.AsDecorativeString(Color.red, Color.white);
        _outKey = _outKey + "\n" + $"{_val}: " + _outVal;

        _val = RSM_LKs.LK_SetupInfo_Timer.GetLocalizedString("TIMER");
        _outVal = $"{_setupInfo.TurnTimeLimit}";
        if (_outVal == "0")
        {
            _outVal = $"{RSM_LKs.LK_SetupInfo_Timer_None.GetLocalizedString("NONE")}";
        }
        else
        {
            _outVal = StrOps.RttSprite_("alpha_watch", "#FF0000") + _outVal;
        }

        _outKey = _outKey + "\n" + $"{_val}: " + _outVal.Clrd(Color.white);


        uicfgRSM.tmpSetupInfo.text = _outKey;
    }

    void UIUpdate_SetupInfo_UtilityPoolConfig(SetupInfo _setupInfo)
    {
        string _outKey = string.Empty;
        _ = string.Empty;

        _ = string.Empty;

        var _utilityPoolConfig = _setupInfo.UtilityPoolConfig;
        var _piles = _utilityPoolConfig.AsDecorativeString(Color.red, Color.white, 100);

        _outKey = _outKey + _piles;
        uicfgRSM.tmpSetupInfoB.text = _outKey;
    }

    #endregion Code:SetupInfo
#endregion Code:Sync
}
