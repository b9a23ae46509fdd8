using BraleDor;
using DalmeTia;
using static DalmeTia.AcreCard;
using static DalmeTia.AIPlayer;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using DalmeTia.Cards;
#endif
using Cysharp.Threading.Tasks;
using MyBox;
#if UNRESOLVED_USINGS
using MyBox.EditorTools;
#endif
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using XtraOps;
using XtraOps.Types;
using Steamworks;
#if UNRESOLVED_USINGS
using Debug = XtraOps.Debug;
using Input = UnityEngine.Input;
#endif
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;
#if UNRESOLVED_USINGS
using Player = DalmeTia.Player;
using LorvotiaSteamUtils = SteamConnectionDemo.Scripts.NetcodeTransport_Steam.LorvotiaSteamUtils;
using SteamLobby = DalmeTia.SteamConnectionLobby;
#endif
using DebugConsole = BraleDor.DebugConsole;

/// <summary>
/// Script used for handling client-side UI, client-to-server UI requests, and server-to-all-clients UI updates relating ONLY to the Room Setup Menu.
/// </summary>
public partial class UIMenuRoomSetup : NetworkBehaviour
{
    #region Server <-? ServerClient - Updatables
    void UIUpdate_WarningText(SetupInfo _setupInfo)
    {
        if (NetworkCustomUtilities.Instance.ConnectedClientIds.Count < 2
            && uiCountdownBlockout.gameObject.activeInHierarchy)
        {
            uicfgRSM.tmp_payoutWarning.gameObject.SetActive(true);
            var sprite = StrOps.RttSprite("CardUtility2", 175, "LiberationSans SDF") + "\r"
                + StrOps.RttSprite("alpha_x", Color.red, 175, "LiberationSans SDF") + " ";
            uicfgRSM.tmp_payoutWarning.text = sprite + RSM_LKs.LK_RoomMenu_PayoutVoided_PlayerCount
                .GetLocalizedString(fallback: "Less than 2 players are connected to this room! Utility Credit payout will be withheld.");
            return;
        }

        CardSuitCount defaultCardSuitCount = CardSuitCount.GetDefaults(
            _setupInfo.TableSize.Length,
            _setupInfo.Players,
            5);
        bool[] validation = CinematicManager.CheckUCS_MatchSettings(_setupInfo.cardSuitCount, defaultCardSuitCount, _setupInfo.UtilityPoolConfig);
        if (validation.Contains(true))
        {
            uicfgRSM.tmp_payoutWarning.gameObject.SetActive(true);
            var sprite = StrOps.RttSprite("CardUtility2", 175, "LiberationSans SDF") + "\r"
                + StrOps.RttSprite("alpha_x", Color.red, 175, "LiberationSans SDF") + " ";
            uicfgRSM.tmp_payoutWarning.text = sprite + RSM_LKs.LK_RoomMenu_MatchSettings_PayoutVoided
                .GetLocalizedString(fallback: "The current match settings will void utility credit payout.");
            return;
        }
        else
        {
            uicfgRSM.tmp_payoutWarning.gameObject.SetActive(false);
        }
    }


    void UIUpdate_SetupInfo_DodoCode()
    {
        if (!NetworkCustomUtilities.Instance.IsUsingSteamTransport)
        {
            return;
        }

        if (!SteamLobbyNullCheck("[UIUpdate_SetupInfo_DodoCode] ", false))
        {
            return;
        }

        if (!LorvotiaSteamUtils.TryGetData(SteamLobby.Instance.currentLobby.Value, $"{SteamLobby.LobbyMetaDataKeys.DodoCode}", out string out_dodoCode))
        {
            return;
        }

        string output = RSM_LKs.LK_SetupInfo_RoomCode.GetLocalizedString(fallback: "ROOM CODE");
        output += ": " + StrOps.Clrd(out_dodoCode, Color.white);

        // TextMeshPro helpfully makin' our lives harder
        output = output.Replace("::", ":");

        if (uicfgRSM.btnLobbyCode.gameObject.TryGetComponentInChildren(out TextMeshProUGUI out_tmp))
        {
            out_tmp.text = output.ToUpper();
        }
    }
    #endregion


    #region Room Setup Menu
    void Await_LoadMatchSettings()
    {
        UniTask.Create(
            async () =>
            {
                try
                {
                    while (GameLogic.Instance == null)
                    {
                        if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate, false)) return;
                    }
                    LoadMatchSettings();
                }
                catch (Exception ex)
                {
                    DebugConsole.LogError(
                        GetType(),
                        $"{ex}",
                        gameObject,
                        true);
                }
            });
    }


    /// <summary>
    /// Sets the host's Match Settings UI values from their UIMenu_RoomSetup values.
    /// </summary>
    [UnityEventCallback]
    public void LoadMatchSettings()
    {
        if (GameLogic.Instance == null)
        {
            throw new NullReferenceException("GameLogic.Instance is null!");
        }

        GameLogic.MatchSettings gameLogicMatchSettings = GameLogic.Instance.GetSetupValues;

        matchSettings.Players = gameLogicMatchSettings.PlayerCount;
        cfgMSUI.uiPlayersButtonText.text = $"{matchSettings.Players}";

        matchSettings.CPULevel = gameLogicMatchSettings.CPULevel;
        cfgMSUI.uiCpuLevelButtonText.text = GetLocalizedCPULevelName(gameLogicMatchSettings.CPULevel);

        cfgMSUI.uiTeamModeButtonText.text = matchSettings.GetTeamMode(true);

        // SPECIAL CASE : Duct tape that reverts the default "1,1... 1" team setting to the 1v1v1v1... mode lol
        if (matchSettings.TeamNumbers.Length != matchSettings.Players)
        {
            matchSettings.TeamNumbers = gameLogicMatchSettings.TeamNumbers;
        }

        matchSettings.TableSize = gameLogicMatchSettings.fieldSize;
        cfgMSUI.uiTableSizeText.text = gameLogicMatchSettings.fieldSize.ToString("XY");
        uiTableSizeHeaderText.text = $"{gameLogicMatchSettings.fieldSize.Columns} x {gameLogicMatchSettings.fieldSize.Rows}";
        RenderTablePreview(gameLogicMatchSettings.fieldSize, gameLogicMatchSettings.towerCardPositions);

        matchSettings.cardSuitCount = gameLogicMatchSettings.cardSuitCount;
        matchSettings.UtilityPoolConfig = gameLogicMatchSettings.utilityPoolConfig;
        matchSettings.UtilityPoolConfig.EnforceSize();

        matchSettings.TurnTimeLimit = gameLogicMatchSettings.TurnTimeLimit;
        Edit_TurnTimer_UI();

        matchSettings.Init = true;
    }

    /// <summary>
    /// Applies the host's Match Settings UI values into GameLogic.
    /// </summary>
    void ApplyMatchSettings()
    {
        if (GameLogic.Instance == null)
        {
            throw new NullReferenceException("GameLogic.Instance is null!");
        }

        GameLogic.Instance.SetPlayerCount(matchSettings.Players);
        GameLogic.Instance.SetCPULevel(matchSettings.CPULevel);
        GameLogic.Instance.SetTeamCount(matchSettings.TeamCount);

        if (matchSettings.TeamNumbers.Length > 1)
        {
            Array.Resize(ref matchSettings.TeamNumbers, matchSettings.Players);
            GameLogic.Instance.SetTeamNumbers(matchSettings.TeamNumbers);
        }

        GameLogic.Instance.SetCardSuitCount(matchSettings.cardSuitCount);
        GameLogic.Instance.SetUtilityPoolConfig(matchSettings.UtilityPoolConfig);
        GameLogic.Instance.SetTurnTimeLimit(matchSettings.TurnTimeLimit);
    }

    private async UniTask<bool> ValidateMatchSettings_Async()
    {
        try
        {
            if (GameLogic.Instance == null)
            {
                throw new NullReferenceException("GameLogic.Instance is null!");
            }

            if (!await Validate_PlayerCount_Async())
            {
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            DebugConsole.LogError(
                GetType(),
                $"{ex}",
                gameObject,
                true);
            return false;
        }
    }

    /// <summary>
    /// Turns off match settings menu.  Makes sure that stuff got applied to TableDimGrid live update.
    /// </summary>
    /// <remarks>
    /// <b>NOTE:</b>  This resumes asynchronously, so know that beforehand.
    /// </remarks>
    [UnityEventCallback]
    public void MatchSettings_TryCloseMenu()
    {
        UniTask.Create(
            async () =>
            {
                try
                {
                    if (!await ValidateMatchSettings_Async())
                    {
                        return;
                    }

                    ApplyMatchSettings_EnforcePlayerCount();
                    ApplyMatchSettings();

                    uicfgRSM.Menu.SetActive(true);
                    cfgMSUI.Menu.SetActive(false);
                }
                catch (Exception ex)
                {
                    DebugConsole.LogError(
                        GetType(),
                        $"{ex}",
                        gameObject,
                        true);
                }
            }).Forget();
    }

    /// <summary>
    /// Updates match settings button, making sure it isn't interactable for homies that ain't the senior client.
    /// </summary>
    void UIUpdate_MatchSettingsButton()
    {
        if (!NetworkOps.IsConnected())
        {
            return;
        }

        if (!NetworkManager.Singleton)
        {
            return;
        }

        if (!NetworkManager.Singleton.IsConnectedClient)
        {
            return;
        }

        // If we're not the senior dude, make sure we can't adjust the match settings lol
        if (!NetworkCustomUtilities.Instance.IsSeniorClient)
        {
            uicfgRSM.btnMatchSettings.interactable = false;
            if (uicfgRSM.btnMatchSettings.gameObject.TryGetComponentInChildren(out TextMeshProUGUI out_tmp))
            {
                out_tmp.color = uicfgRSM.btnMatchSettings.colors.disabledColor;
            }
            foreach (Image out_image in uicfgRSM.btnMatchSettings.gameObject.GetComponentsInChildren<Image>())
            {
                if (out_image.gameObject != uicfgRSM.btnMatchSettings.gameObject)
                {
                    out_image.color = uicfgRSM.btnMatchSettings.colors.disabledColor;
                }
            }
            return;
        }
    }

    /// <summary>
    /// Increments the player count, wrapping around the allowed player counts.
    /// </summary>
    [UnityEventCallback][ServerOnly]
    public void Edit_PlayerCount()
    {
        NetworkOps.ThrowIfNotServer(nameof(Edit_PlayerCount));

        int targetIndex = cfgMSUI.allPlayerCounts.IndexOf(matchSettings.Players) + 1;
        targetIndex = targetIndex.WrapIntValue_(0, cfgMSUI.allPlayerCounts.Length - 1);
        matchSettings.Players = cfgMSUI.allPlayerCounts[targetIndex];
        cfgMSUI.uiPlayersButtonText.text = $"{matchSettings.Players}";
        GameLogic.Instance.SetPlayerCount(matchSettings.Players);

        matchSettings.TeamCount = matchSettings.Players;
        TeamCount_Sync();
        GameLogic.Instance.SetTeamCount(matchSettings.TeamCount);

        Array.Resize(ref matchSettings.TeamNumbers, matchSettings.Players);
        TeamNumbers_Sync();
        GameLogic.Instance.SetTeamNumbers(matchSettings.TeamNumbers);

        cfgMSUI.uiTeamModeButtonText.text = matchSettings.GetTeamMode(true);

        Edit_TableRows("d");
        Edit_TableColumns("d");

        matchSettings.cardSuitCount = CardSuitCount.GetDefaults(matchSettings.TableSize.Length, matchSettings.Players, 5);
    }


    /// <summary>
    /// Throws ConfirmActionModal when we're about to play with fewer players than the number of connected clients. If nobody cares, return true.
    /// </summary>
    /// <returns>Returns true if ConfirmActionModal's reponse is "YES" or if enough seats are occupied; otherwise, returns false.</returns>
    /// <exception cref="NullReferenceException" />
    async UniTask<bool> Validate_PlayerCount_Async()
    {
        try
        {
            if (matchSettings.Players >= NetworkCustomUtilities.Instance.ConnectedClientIds.Count)
            {
                return true;
            }

            ConfirmAction_SpawnModal(
                RSM_LKs.LK_RoomMenu_Confirm_Caution.GetLocalizedString(fallback: "CAUTION")
                , RSM_LKs.LK_RoomMenu_Confirm_NotEnoughSeats
                    .GetLocalizedString(fallback: "Not enough seats for all connected players!\nExcess players will be kicked.\nAre you sure?")
                , RSM_LKs.LK_RoomMenu_Confirm_Yes.GetLocalizedString(fallback: "PRETTY SURE")
                , RSM_LKs.LK_RoomMenu_Confirm_No.GetLocalizedString(fallback: "CANCEL")
            );

            while (cfgCAM.reponse == "PENDING")
            {
                if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.Update, false))
                {
                    return default;
                }
            }

            return cfgCAM.reponse == "YES";
        }
        catch (Exception ex)
        {
            DebugConsole.LogError(GetType(), $"{ex}", gameObject, true);
            return false;
        }
    }

    /// <summary>
    /// Applies host's local value for player count to GameLogic. Also resolves steam-specifics.
    /// </summary>
    /// <exception cref="NullReferenceException" />
    [ServerOnly]
    void ApplyMatchSettings_EnforcePlayerCount()
    {
        NetworkOps.ThrowIfNotServer(nameof(ApplyMatchSettings_EnforcePlayerCount));

        GameLogic.Instance.SetPlayerCount(matchSettings.Players);

        if (NetworkCustomUtilities.Instance.IsUsingSteamTransport)
        {
            Steamworks.Data.Lobby? out_nullable_lobby = SteamLobby.Instance.currentLobby;
            if (out_nullable_lobby != null)
            {
                Steamworks.Data.Lobby out_nonNullable_lobby = (Steamworks.Data.Lobby)out_nullable_lobby;
                LorvotiaSteamUtils.SetMaxMembers(out_nonNullable_lobby, matchSettings.Players);
            }
        }
        ConnectionApprovalHandler.Instance.SetPlayerLimit(matchSettings.Players, true);

        TeamCount_Sync();
        GameLogic.Instance.SetTeamCount(matchSettings.TeamCount);

        Array.Resize(ref matchSettings.TeamNumbers, matchSettings.Players);
        TeamNumbers_Sync();
        GameLogic.Instance.SetTeamNumbers(matchSettings.TeamNumbers);
    }


    [UnityEventCallback][ServerOnly]
    public void Edit_CPULevel()
    {
        NetworkOps.ThrowIfNotServer(nameof(Edit_CPULevel));

        List<AIDifficultyPreset> allPresets = Enum.GetValues(typeof(AIDifficultyPreset)).Cast<AIDifficultyPreset>().ToList();
        int targetIndex = allPresets.IndexOf(matchSettings.CPULevel) + 1;
        targetIndex = targetIndex.WrapIntValue_(0, allPresets.Count - 1);
        matchSettings.CPULevel = allPresets[targetIndex];
        GameLogic.Instance.SetCPULevel(matchSettings.CPULevel);

        cfgMSUI.uiCpuLevelButtonText.text = GetLocalizedCPULevelName(matchSettings.CPULevel);
    }

    string GetLocalizedCPULevelName(AIDifficultyPreset _cpuLevel)
    {
        string name = $"{_cpuLevel}";
        switch (_cpuLevel)
        {
            case AIDifficultyPreset.FAIR:
                name = cfgMSUI.LK_UIText_Fair.GetLocalizedString();
                break;
            case AIDifficultyPreset.NORMAL:
                name = cfgMSUI.LK_UIText_Normal.GetLocalizedString();
                break;
            case AIDifficultyPreset.PITY:
                name = cfgMSUI.LK_UIText_Pity.GetLocalizedString();
                break;
            default:
                break;
        }

        return name;
    }

    /// <summary>
    /// Incremements the current TeamMode to its next value, as allowed by the total player count.
    /// </summary>
    /// <remarks>
    /// <b>NOTE:</b>  Setting TeamCount to the last value will reset and revert to its original (first) value.  Also sets that to TeamNumbers.
    /// </remarks>
    [ServerOnly]
    public void Edit_TeamCount()
    {
        NetworkOps.ThrowIfNotServer(nameof(Edit_TeamCount));

        int[] allTeamModes = MathOps.GetFactorsSorted(matchSettings.Players)
            .Reverse().ToArray();
        allTeamModes = allTeamModes.Removed(1);

        int currentIndex = allTeamModes.IndexOf(matchSettings.TeamCount);
        if (currentIndex < 0) currentIndex = 0;

        int targetIndex = currentIndex + 1;
        targetIndex = targetIndex.WrapIntValue_(0, allTeamModes.Length - 1);
        matchSettings.TeamCount = (byte)allTeamModes[targetIndex];
        TeamCount_Sync();

        cfgMSUI.uiTeamModeButtonText.text = matchSettings.GetTeamMode(true);

        if (matchSettings.TeamCount == matchSettings.Players)
        {
            matchSettings.TeamNumbers = Enumerable.Range(1, matchSettings.Players).Select(x => (byte)x).ToArray();
            return;
        }

        byte[] teamNumbers = GameLogic.GetTeamNumbers(matchSettings.TeamCount, new byte[matchSettings.Players]);
        matchSettings.TeamNumbers = teamNumbers;
        TeamNumbers_Sync();
    }

    /// <summary>
    /// Resets TeamMode to its original (highest) value.
    /// </summary>
    [UnusedAttribute]
    public void Edit_ResetTeamCount()
    {
        int[] allTeamModes = MathOps.GetFactorsSorted(matchSettings.Players)
            .Reverse().ToArray();
        allTeamModes = allTeamModes.Removed(1);
        matchSettings.TeamCount = (byte)allTeamModes[0];
        cfgMSUI.uiTeamModeButtonText.text = matchSettings.GetTeamMode(true);
    }

    /// <summary>
    /// Edits the table's row count through GameLogic and refreshes the table size UI.
    /// </summary>
    /// <param name="_moreLessOrEqual">Its first character selects how the row count is edited.</param>
    [UnityEventCallback]
    public void Edit_TableRows(string _moreLessOrEqual)
    {
        GameLogic.Instance.EditTable_Rows(_moreLessOrEqual[0]);
        GameLogic.MatchSettings gameLogicMatchSettings = GameLogic.Instance.GetSetupValues;

        cfgMSUI.uiTableSizeText.text = gameLogicMatchSettings.fieldSize.ToString("XY");
        uiTableSizeHeaderText.text = $"{gameLogicMatchSettings.fieldSize.Columns} x {gameLogicMatchSettings.fieldSize.Rows}";
        RenderTablePreview(gameLogicMatchSettings.fieldSize, gameLogicMatchSettings.towerCardPositions);

        matchSettings.TableSize = gameLogicMatchSettings.fieldSize;
        matchSettings.cardSuitCount = CardSuitCount.GetDefaults(matchSettings.TableSize.Length, matchSettings.Players, 5);
    }

    [UnityEventCallback]
    public void Edit_TableColumns(string _moreLessOrEqual)
    {
        GameLogic.Instance.EditTable_Columns(_moreLessOrEqual[0]);
        GameLogic.MatchSettings gameLogicMatchSettings = GameLogic.Instance.GetSetupValues;

        cfgMSUI.uiTableSizeText.text = gameLogicMatchSettings.fieldSize.ToString("XY");
        uiTableSizeHeaderText.text = $"{gameLogicMatchSettings.fieldSize.Columns} x {gameLogicMatchSettings.fieldSize.Rows}";
        RenderTablePreview(gameLogicMatchSettings.fieldSize, gameLogicMatchSettings.towerCardPositions);

        matchSettings.TableSize = gameLogicMatchSettings.fieldSize;
        matchSettings.cardSuitCount = CardSuitCount.GetDefaults(matchSettings.TableSize.Length, matchSettings.Players, 5);
    }

    [UnusedAttribute]
    public void RenderTablePreview(MatrixSize _tableSize, MatrixCoordinates[] _towerCardCoords)
    {
        string sprites = "";

        for (int y = 0; y < _tableSize.Rows; y++)
        {
            for (int x = 0; x < _tableSize.Columns; x++)
            {
                if (_towerCardCoords.Contains(new MatrixCoordinates(y, x)))
                {
                    sprites += StrOps.RttSprite("CardTower", "LiberationSans SDF");
                }
                else
                {
                    sprites += StrOps.RttSprite("CardAcre", "LiberationSans SDF");
                }
            }
            sprites += "\n";
        }

        uiTablePreview.text = sprites;
    }
    #endregion


    #region Edit CardSuits
    /// <summary>
    /// Opens the ModalWindow.
    /// </summary>
    [UnityEventCallback]
    public void Edit_CardSuits_SpawnUI()
    {
        SpawnEditCardSuitUI_Async().Forget();
    }

    /// <summary>
    /// Spawns the EditCardSuitUI.
    /// </summary>
    async UniTaskVoid SpawnEditCardSuitUI_Async()
    {
        try
        {
            Edit_CardSuit_UIUpdate();

            // Disabling button selectability
            foreach (Button out_button in uicfg_ecs.buttons)
            {
                out_button.interactable = false;
            }

            uicfg_ecs.modal.SetActive(true);
            if (uicfg_ecs.buttons.Length != 0)
            {
                uicfg_ecs.buttons[0].Select();
            }

            // TapeDeck START
            if (uicfg_ecs.sfxTapeDeckStart.audioClip != null)
            {
                SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckStart
#if OTHER_SIGNATURE_ARGS // Left out: SFXSourcePool.SpawnSFX has no such parameters.
                    , soloAudioSource: false
                    , toggleLoopMode: false
                    , manualVolumeMode: false
                    , getAudibleDistAsRef: false
                    , ignoreAudioSourceVolume: false
#endif
                    , priority: 128);
            }
            // TapeDeck INSERT
            if (uicfg_ecs.sfxTapeDeckInsert.audioClip != null)
            {
                SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckInsert
#if OTHER_SIGNATURE_ARGS
                    , soloAudioSource: false
                    , toggleLoopMode: false
                    , manualVolumeMode: false
                    , getAudibleDistAsRef: false
                    , ignoreAudioSourceVolume: false
#endif
                    , priority: 128);
            }
            if (uicfg_ecs.sfxTapeDeckWindStop.audioClip != null)
            {
                UniTask.Create(
                    async () =>
                    {
                        await UniTask.WaitForSeconds(0.45f, delayTiming: PlayerLoopTiming.FixedUpdate);
                        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckWindStop
#if OTHER_SIGNATURE_ARGS
                            , soloAudioSource: false
                            , toggleLoopMode: false
                            , manualVolumeMode: false
                            , getAudibleDistAsRef: false
                            , ignoreAudioSourceVolume: false
#endif
                            , priority: 128);
                    }).Forget();
            }

            if (uicfg_ecs.sfxTapeDeckFeed_as != null)
            {
                uicfg_ecs.sfxTapeDeckFeed_as.Stop();
            }
            UniTask.Create(
                async () =>
                {
                    await UniTask.WaitForSeconds(1f / 12f, delayTiming: PlayerLoopTiming.FixedUpdate);
                    if (uicfg_ecs.sfxTapeDeckFeed.audioClip != null)
                    {
                        uicfg_ecs.sfxTapeDeckFeed_as = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckFeed
#if OTHER_SIGNATURE_ARGS
                        , soloAudioSource: false
                        , toggleLoopMode: false
                        , manualVolumeMode: false
                        , getAudibleDistAsRef: false
                        , ignoreAudioSourceVolume: false
#endif
                        , priority: 128);
                }
                    if (uicfg_ecs.sfxTapeDeckPowerOn.audioClip != null)
                    {
                        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckPowerOn
#if OTHER_SIGNATURE_ARGS
                            , soloAudioSource: false
                            , toggleLoopMode: false
                            , manualVolumeMode: false
                            , getAudibleDistAsRef: false
                            , ignoreAudioSourceVolume: false
#endif
                            , priority: 128);
                    }
                }).Forget();

            for (int i = 0; i < uicfg_ecs.flickerTime; i++)
            {
                uicfg_ecs.panel.gameObject.SetActive(uicfg_ecs.panel.gameObject.activeInHierarchy == false);
                if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate, false)) return;
            }
            uicfg_ecs.panel.gameObject.SetActive(true);

            foreach (Button out_button in uicfg_ecs.buttons)
            {
                out_button.interactable = true;
            }

            uicfg_ecs.panel.gameObject.SetActive(false);
            uicfg_ecs.panel.gameObject.SetActive(true);
            if (uicfg_ecs.buttons.Length != 0)
            {
                uicfg_ecs.buttons[0].Select();
            }
        }
        catch (Exception ex)
        {
            DebugConsole.LogError(
                GetType(),
                $"{ex}",
                gameObject,
                true);
        }
    }

    /// <summary>
    /// Applies new counts from the matchSettings to CardSuitCount UI.
    /// </summary>
    void Edit_CardSuit_UIUpdate()
    {
        // Update CardSuitCounts
        uicfg_ecs.utilityCount.text = $"{StrOps.RttSprite_("alpha_utility", "#FF0000")}\n" +
            $"{matchSettings.cardSuitCount.Utilities}";
        uicfg_ecs.redrawCount.text = $"{StrOps.RttSprite_("alpha_redraw", "#FF0000")}\n" +
            $"{matchSettings.cardSuitCount.Redraws}";
        uicfg_ecs.blankCount.text = $"{StrOps.RttSprite_("alpha_flame", "#FF0000")}\n" +
            $"{matchSettings.cardSuitCount.Blanks}";

        Edit_CardSuits_HandleWarningText();
    }

    void Edit_CardSuits_HandleWarningText()
    {
        CardSuitCount defaultCardSuitCount = CardSuitCount.GetDefaults(
            matchSettings.TableSize.Length,
            matchSettings.Players,
            5);
        bool[] validation = CinematicManager.CheckUCS_MatchSettings(matchSettings.cardSuitCount, defaultCardSuitCount, matchSettings.UtilityPoolConfig);
        uicfg_ecs.tmp_payoutWarning.rectTransform.localScale = validation[0] ? Vector3.one : Vector3.zero;

        if (!validation[0])
        {
            return;
        }

        var sprite = StrOps.RttSprite("CardUtility2", 175, "LiberationSans SDF") + "\r"
            + StrOps.RttSprite("alpha_x", Color.red, 175, "LiberationSans SDF") + " ";
        uicfg_ecs.tmp_payoutWarning.text = sprite + RSM_LKs.LK_RoomMenu_MatchSettings_PayoutVoided
            .GetLocalizedString(fallback: "The current match settings will void utility credit payout.");
    }

    public void Edit_CardSuits_Utilities(int _amount) => Edit_CardSuit(AcreEvents.FoundUtility, _amount);

    public void Edit_CardSuits_Redraws(int _amount) => Edit_CardSuit(AcreEvents.Redraw, _amount);

    /// <summary>
    /// Increments or Decrements this CardSuit.
    /// </summary>
    void Edit_CardSuit(AcreEvents _acreEvent, int _amount)
    {
        if (_acreEvent != AcreEvents.FoundUtility && _acreEvent != AcreEvents.Redraw)
        {
            throw new InvalidOperationException("Editing of this CardSuit is unsupported!");
        }

        int totalAcreCards = matchSettings.TableSize.Length + 5 - matchSettings.Players;
        int acreEventCount = matchSettings.cardSuitCount.CountOf(_acreEvent);
        int targetCount = acreEventCount + _amount;
        if (targetCount > acreEventCount && matchSettings.cardSuitCount.Blanks < 1)
        {
            // We've hit the upper limit, play some SFX and make that clear
            CameraController.Instance.SFX_Deny();
            EditCardSuitUI_FlickerCount_Start();
            uicfg_ecs.hitLimit = true;
            return;
        }

        if (targetCount < 0)
        {
            CameraController.Instance.SFX_Deny();
            EditCardSuitUI_FlickerCount_Start();
            uicfg_ecs.hitLimit = true;
            return;
        }

        matchSettings.cardSuitCount.SetCount(_acreEvent, targetCount);
        matchSettings.cardSuitCount.Blanks = totalAcreCards
            - matchSettings.cardSuitCount.Utilities - matchSettings.cardSuitCount.Redraws;
        Edit_CardSuit_UIUpdate();
        uicfg_ecs.hitLimit = false;
    }

    /// <summary>
    /// Starts the EditCardSuit CTS UI flicker.
    /// </summary>
    void EditCardSuitUI_FlickerCount_Start()
    {
        XtraOps.UniTaskOps.ReplaceCTS(ref editCardSuitUI_FlickerCount_cts, this);
        EditCardSuitUI_FlickerCount_Async(editCardSuitUI_FlickerCount_cts.Token).Forget();
    }
    #endregion
}
