using Cysharp.Threading.Tasks;
using UnityEngine;
using TMPro;
using System.Collections;
using DalmeTia;
using MyBox;
using XtraOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using AssFist.Steamworks;
#endif
using System.Linq;
using System.Collections.Generic;
using System;
using static XtraOps.Ops;
using static XtraOps.StrOps;
using XtraOps.Types;
using System.Threading;
using BraleDor;
using static BraleDor.DebugConsole;
using Unity.Netcode;

/// <summary>
/// Handles diplaying the TurnIndicator and LockerLabels.
/// </summary>
public partial class TurnIndicator : NetworkBehaviour
{
    [System.Serializable]
    public enum TurnIndicatorSfx
    {
        None, //* FOR FUTURE USE
        Activate,
        Next,
        Redraw,
        DoubleDown,
        Victory,
    }

    #region SINGLETON
    public static TurnIndicator Instance { get; private set; }

    public void TrySetSingleton()
    {
        if (Instance == this) return;

        if (Instance != null)
        {
            try
            {
                Destroy(gameObject.transform.root.gameObject); //* NOTE: Destroys entire hierarchy root!
            }
            catch (Exception e) { Debug.LogException(e); }
        }
        else
        {
            Instance = this;
        }
    }
    #endregion

    #region CTOD: CANCELLATION MANAGEMENT 
    private CancellationToken ctod_;
    public CancellationToken CTOD => ctod_;
    #endregion

    /// <inheritdoc/>
    void Awake()
    {
        TrySetSingleton();
    }

    /// <summary>
    /// Should be called after a player joins, leaves or perishes. <br/>
    /// Uses GameLogic.Instance.PlayerCount to determine which LockerLabels should be initialized and displayed.
    /// </summary>
    public void InitializeTurnIndicator(string _content)
    {
        StartCoroutine(InitializeTurnIndicator_RT(_content));
        InitializeNameTags_Async().Forget();
        InitializeLockerLabels_Async().Forget();
    }

    [SerializeField, MustBeAssigned] private TextMeshPro turnIndicatorText;

    //* SFX OPTIONS
    [MustBeAssigned, SerializeField] AudioSFX sfxTurnIndicatorActivate = null;
    [MustBeAssigned, SerializeField] AudioSFX sfxTurnIndicatorNext = null;
    [SerializeField, MustBeAssigned] AudioSFX sfxTurnIndicatorGoAgain;
    [MustBeAssigned, SerializeField] AudioSFX sfxTurnIndicatorDoubleDown = null;
    [SerializeField, MustBeAssigned] AudioSFX sfxTurnIndicatorVictory;

    /// <summary>
    /// Coroutine that initializes the TurnIndicator.
    /// <br/><see cref="sfxTurnIndicatorActivate"/> is played on initialization.
    /// </summary>
    private IEnumerator InitializeTurnIndicator_RT(string _content)
    {
        turnIndicatorText.text = _content;

        PlaySfx(TurnIndicatorSfx.Activate);

        int repeatCount = 15;
        //*Play animation that initializes the TurnIndicator.
        for (int i = 0; i < repeatCount; i++)
        {
            turnIndicatorText.gameObject.SetActive(!turnIndicatorText.gameObject.activeSelf);
            yield return YieldOps.FixedUpdate;
            yield return YieldOps.FixedUpdate;
        }
        turnIndicatorText.gameObject.SetActive(true);
    }

    [ServerOnly]
    public void UpdateTurnIndicator_Next_STCRpc()
    {
        NetworkOps.ThrowIfNotServer(nameof(UpdateTurnIndicator_Next_STCRpc));

        UpdateTurnIndicator_Next_ClientRpc();
    }

    /// <summary>
    /// TurnIndicatorText displays the name of the incoming player.
    /// </summary>
    [ClientRpc]
    private void UpdateTurnIndicator_Next_ClientRpc()
    {
        if (NetworkManager?.IsListening != true) return;

        UpdateTurnIndicator_NextTurn();
    }

    public void UpdateTurnIndicator_NextTurn()
    {
        bool localClientsTurn = GameLogic.Instance.IsLocalClientsTurn();

        if (localClientsTurn)
        {
            UpdateTurnIndicator(LK_NameTag_YourTurn.GetLocalizedString("", true, true), TurnIndicatorSfx.Next);

            SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxCountdownStart); //* Countdown SFX - STARTED
        }
        else
        {
            string localized = LK_NameTag_TurnPName.GetLocalizedString("", true, true);
            localized = localized.Replace("<PlayerName>", NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(GameLogic.Instance.CurrentTurnPlayerNumber));
            UpdateTurnIndicator(localized, TurnIndicatorSfx.Next);
        }

        string localizedTurnIndicator = LK_NameTag_YourTurn.GetLocalizedString("", true, true);
        localizedTurnIndicator = localizedTurnIndicator + "\n" + GetCardCountString();
        UpdateNameTag(GameLogic.Instance.CurrentTurnPlayerNumber, localizedTurnIndicator, _back: false);

        //* Update NameTags
        localizedTurnIndicator = LK_NameTag_TurnPName.GetLocalizedString("", true, true);
        string currentTurnPlayerName = NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(GameLogic.Instance.CurrentTurnPlayerNumber, 16);
        localizedTurnIndicator = localizedTurnIndicator.Replace("<PlayerName>", currentTurnPlayerName);
        localizedTurnIndicator = localizedTurnIndicator + "\n" + GetCardCountString();

        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            if(i != GameLogic.Instance.CurrentTurnPlayerNumber && GameLogic.Instance.IsPlayerIndexAlive(i-1))
                UpdateNameTag(i, localizedTurnIndicator, _back: false);
        }

        if (IsServer)
        {
            TurnTimer_Start(_reset: true, _ignoreTurnTimeLimit: false);
        }

        if (IsTurnTimerEnabled)
        {
            timeRemaining.ClientSet((byte)(GameLogic.Instance.GetSetupValues.TurnTimeLimit + 1));
            UpdateUI_TurnTimer(timeRemaining.Value);

            bool isAI = GameLogic.Instance.IsCurrentPlayerAIPlayer();

            if (isAI)
            {
                GetUITurnTimerTMP_Underlay().gameObject.SetActive(false); //* AI does not get a Timer.
            }
        }


    }

    public void UpdateTurnIndicator_Redraw()
    {
        bool localClientsTurn = GameLogic.Instance.IsLocalClientsTurn();

        if (localClientsTurn)
        {
            UpdateTurnIndicator(LK_NameTag_Redraw.GetLocalizedString("", true, true), TurnIndicatorSfx.Redraw);
            SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxCountdownStart); //* Countdown SFX - STARTED
        }
        else
        {
            string localized = LK_NameTag_RedrawPNumber.GetLocalizedString("", true, true);
            localized = localized.Replace("<PlayerNumber>", $"{GameLogic.Instance.CurrentTurnPlayerNumber}");
            UpdateTurnIndicator(localized, TurnIndicatorSfx.Redraw);
        }

        string localizedTurnIndicator = LK_NameTag_Redraw.GetLocalizedString("", true, true);
        localizedTurnIndicator = localizedTurnIndicator + "\n" + GetCardCountString();
        UpdateNameTag(GameLogic.Instance.CurrentTurnPlayerNumber, localizedTurnIndicator, _back: false);

        localizedTurnIndicator = LK_NameTag_RedrawPNumber.GetLocalizedString("", true, true);
        localizedTurnIndicator = localizedTurnIndicator.Replace("<PlayerNumber>", $"{GameLogic.Instance.CurrentTurnPlayerNumber}");
        localizedTurnIndicator = localizedTurnIndicator + "\n" + GetCardCountString();

        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            if (i != GameLogic.Instance.CurrentTurnPlayerNumber && GameLogic.Instance.IsPlayerIndexAlive(i - 1))
                UpdateNameTag(i, localizedTurnIndicator, _back: false);
        }

        if (IsServer)
        {
            TurnTimer_Start(_reset: true, _ignoreTurnTimeLimit: false);
        }

        if (IsTurnTimerEnabled)
        {
            timeRemaining.ClientSet((byte)(GameLogic.Instance.GetSetupValues.TurnTimeLimit + 1));
            UpdateUI_TurnTimer(timeRemaining.Value);

            bool isAI = GameLogic.Instance.IsCurrentPlayerAIPlayer();

            if (isAI)
            {
                GetUITurnTimerTMP_Underlay().gameObject.SetActive(false); //* AI does not get a Timer.
            }
        }

    }

    public void UpdateTurnIndicator_DoubleDown()
    {
        bool localClientsTurn = GameLogic.Instance.IsLocalClientsTurn();

        if (localClientsTurn)
        {
            UpdateTurnIndicator(LK_NameTag_DoubleDown.GetLocalizedString("", true, true), TurnIndicatorSfx.DoubleDown);
            SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxCountdownStart); //* Countdown SFX - STARTED
        }
        else
        {
            string localized = LK_NameTag_DoubleDownPNumber.GetLocalizedString("", true, true);
            localized = localized.Replace("<PlayerNumber>", $"{GameLogic.Instance.CurrentTurnPlayerNumber}");
            UpdateTurnIndicator(localized, TurnIndicatorSfx.DoubleDown);
        }

        string localizedTurnIndicator = LK_NameTag_DoubleDown.GetLocalizedString("", true, true);
        localizedTurnIndicator = localizedTurnIndicator + "\n" + GetCardCountString();
        UpdateNameTag(GameLogic.Instance.CurrentTurnPlayerNumber, localizedTurnIndicator, _back: false);

        localizedTurnIndicator = LK_NameTag_DoubleDownPNumber.GetLocalizedString("", true, true);
        localizedTurnIndicator = localizedTurnIndicator.Replace("<PlayerNumber>", $"{GameLogic.Instance.CurrentTurnPlayerNumber}");
        localizedTurnIndicator = localizedTurnIndicator + "\n" + GetCardCountString();

        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            if (i != GameLogic.Instance.CurrentTurnPlayerNumber && GameLogic.Instance.IsPlayerIndexAlive(i - 1))
                UpdateNameTag(i, localizedTurnIndicator, _back: false);
        }

        if (IsServer)
        {
            TurnTimer_Start(_reset: true, _ignoreTurnTimeLimit: false);
        }

        if (IsTurnTimerEnabled)
        {
            timeRemaining.ClientSet((byte)(GameLogic.Instance.GetSetupValues.TurnTimeLimit + 1));
            UpdateUI_TurnTimer(timeRemaining.Value);

            bool isAI = GameLogic.Instance.IsCurrentPlayerAIPlayer();

            if (isAI)
            {
                GetUITurnTimerTMP_Underlay().gameObject.SetActive(false); //* AI does not get a Timer.
            }
        }
    }

    public void UpdateTurnIndicator(string _content, TurnIndicatorSfx _sfx)
    {
        StartCoroutine(UpdateTurnIndicator_RT(_content, _sfx));
    }

    private IEnumerator UpdateTurnIndicator_RT(string _content, TurnIndicatorSfx _sfx)
    {
        turnIndicatorText.text = _content;

        turnIndicatorText.gameObject.SetActive(false);

        for (int i = 0; i < updateDelayTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        PlaySfx(_sfx);

        turnIndicatorText.gameObject.SetActive(true);
    }

    /// <summary>
    /// TurnIndicatorText displays the name of the incoming player.
    /// </summary>
    [ServerOnly, Unused]
    public void UpdateTurnIndicator_STCRpc(string _content, TurnIndicatorSfx _sfx) //* FOR FUTURE USE
    {
        NetworkOps.ThrowIfNotServer(nameof(UpdateTurnIndicator_STCRpc));

        UpdateTurnIndicator_ClientRpc(_content, _sfx);
    }

    /// <summary>
    /// Plays TurnIndicator_Activate or TurnIndicator_Next SFX depending on the specified type.
    /// </summary>
    private void PlaySfx(TurnIndicatorSfx _sfx)
    {
        switch (_sfx)
        {
            case TurnIndicatorSfx.Activate:
                SFXSourcePool.Instance.SpawnSFX(turnIndicatorText.gameObject.transform.position, sfxTurnIndicatorActivate);
                break;
            case TurnIndicatorSfx.Next:
                SFXSourcePool.Instance.SpawnSFX(turnIndicatorText.gameObject.transform.position, sfxTurnIndicatorNext);
                break;
            case TurnIndicatorSfx.Redraw:
                SFXSourcePool.Instance.SpawnSFX(turnIndicatorText.gameObject.transform.position, sfxTurnIndicatorGoAgain);
                break;
            case TurnIndicatorSfx.DoubleDown:
                SFXSourcePool.Instance.SpawnSFX(turnIndicatorText.gameObject.transform.position, sfxTurnIndicatorDoubleDown);
                break;
            case TurnIndicatorSfx.Victory:
                SFXSourcePool.Instance.SpawnSFX(turnIndicatorText.gameObject.transform.position, sfxTurnIndicatorVictory);
                break;
            case TurnIndicatorSfx.None:
                break;
        }
    }

    #region LockerLabels
    [SerializeField] LocalizationManagerRuntime.Lowk LK_RoomMenu_Start = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Start" };

    [SerializeField, MustBeAssigned] private int updateDelayTicks = 25;
    [SerializeField] TextMeshPro[] lockerLabels;

    public void TurnOffAllLockerLabels()
    {
        for (int i = 0; i < lockerLabels.Length; i++)
        {
            lockerLabels[i].gameObject.SetActive(false);
        }
    }

    private void InitializeLockerLabelsText()
    {
        if (lockerLabels.Length < GameLogic.Instance.PlayerCount)
            throw new InvalidOperationException($"[ERROR] Not enough LockerLabels! GameLogic.Instance.PlayerCount({GameLogic.Instance.PlayerCount}), TurnIndicator.lockerLabels.Length({lockerLabels.Length})");

        string playerName = string.Empty;

        //? If we have 3 players, we only need te DisplayCount 0, 1, 2
        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            //* Set the TextMeshPro engrav for each LockerLabel
            playerName = NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(i);

            lockerLabels[i - 1].text = playerName;
        }

        if (UseTeamColors)
        {
            for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
            {
                lockerLabels.ElementAt_Catch(i - 1).color = GetPlayerNumberTeamColor(i);
            }
        }
        else
        {
            for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
            {
                lockerLabels[i - 1].color = defNameTagColor;
            }
        }
    }

    /// <summary>
    /// Initializes the TextMeshPro displays of the LockerLabels.
    /// </summary>
    private async UniTaskVoid InitializeLockerLabels_Async()
    {
        try
        {
            TextMeshPro[] relevantLockerLabels = lockerLabels.CreateCopy(GameLogic.Instance.PlayerCount); 

            InitializeLockerLabelsText(); //* Set the text - must be after the players name is set.

            TextMeshPro lockerLabel;
            for (int i = 0; i < 15; i++) //* Play <>Patterned animation on the NameTags.
            {
                //* Set all the GameObject active state 
                for (int x = 0; x < relevantLockerLabels.Length; x++)
                {
                    lockerLabel = relevantLockerLabels[x];
                    lockerLabel.gameObject.SetActive(!lockerLabel.gameObject.activeInHierarchy); //* Play the fun flickery doody animation :D
                }

                if (await CTOD.Yield_WhileAlive(this, 2))
                    return;
            }

            for (int i = 0; i < relevantLockerLabels.Length; i++)
            {
                lockerLabel = relevantLockerLabels[i];
                lockerLabel.gameObject.SetActive(true); //* Display the text.
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"{e}");
        }
    }
    #endregion

    #region Nametags
    public GameObject[] ActiveNameTags => nametags.Where(x => x.gameObject.activeInHierarchy).ToArray();

    public Color[] TeamColors => teamColors;

    public Color GetPlayerNumberTeamColor(int _playerNumber)
    {
        return teamColors.ElementAt_Catch(GameLogic.Instance.GetPlayerTeamNumber(_playerNumber));
    }

    /// <summary>
    /// Player name's color match their Team's color when NameTags are displayed.
    /// </summary>
    public bool UseTeamColors
    { 
        get
        {
            if (GameLogic.Instance.IsTeamBattle) return true;
            if (useColoredTagsInFFA)
                if (GameLogic.Instance.PlayerCount > 2) return true; //* NOTE: PlayerNumber is used as the TeamNumber in FFA, so we don't want that behaviour.

            return false;
        }
    }

    /// <summary>
    /// Returns the local client + remote player count remaining NameTags.
    /// </summary>
    /// <returns></returns>
    private GameObject[] GetRelevantNameTags()
    {
        List<GameObject> relevant = new List<GameObject>();

        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            relevant.Add(GetPlayerNumberNameTag(i));
        }

        return relevant.ToArray();
    }

    private async UniTaskVoid InitializeNameTags_Async()
    {
        try
        {
            GameObject[] relevantNameTags = GetRelevantNameTags();


            List<TextMeshPro> tmps = new List<TextMeshPro>();
            foreach (var tag in relevantNameTags)
            {
                tmps.AddRange(tag.GetComponentsInChildren<TextMeshPro>(true));
            }

            //* Set the relevant text 
            InitializeNameTagsText(); //! NOTE: MUST HAPPEN AFTER GameLogic.Instance.PlayerCount IS SET!! Set the text - must be after the players name is set.

            //* TextMeshPro the relevant NameTags
            TextMeshPro nameTagDisplay;

            for (int i = 0; i < 15; i++) //* Play <>Patterned animation on the NameTags.
            {
                //* Set all the GameObject active state 
                for (int x = 0; x < tmps.Count; x++)
                {
                    nameTagDisplay = tmps[x];
                    nameTagDisplay.gameObject.SetActive(!nameTagDisplay.gameObject.activeInHierarchy);
                    //* Play the fun flickery doody animation :D
                }


                if (await CTOD.Yield_WhileAlive(this, 2))
                    return;
            }

            for (int i = 0; i < tmps.Count; i++)
            {
                nameTagDisplay = tmps[i];
                nameTagDisplay.gameObject.SetActive(true);
            }
        }
        catch (Exception e) { DebugConsole.LogError<TurnIndicator>($"{e}"); }
    }
    #endregion

    #region nameTags

    /// <summary>
    /// Turns off every NameTagFront and NameTagBack.
    /// </summary>
    public void TurnOffAllNameTagDisplays()
    {
        List<TextMeshPro> toBeDisabled = new List<TextMeshPro>();

        foreach (var tag in nametags)
        {
            toBeDisabled.AddRange(tag.GetComponentsInChildren<TextMeshPro>(true));
        }

        for (int i = 0; i < toBeDisabled.Count; i++)
        {
            toBeDisabled[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets every NameTag to its starting rotation.
    /// </summary>
    public void ResetNameTagRotations()
    {
        foreach (var tag in nametags)
        {
            tag.transform.localEulerAngles = startRot;
        }
    }

    [HeaderAttribute("NameTag Config")]
    [SerializeField] GameObject[] nametags;

    [SerializeField] Vector3 startRot;
    [SerializeField] Vector3 endRot;

    [SerializeField] AudioSFX sfxFlip = null;

    [SerializeField] float timeSec = 1f;
    [SerializeField] float bounce_elerpSteepness = 0.05f;
    [SerializeField] float bounce_power = 0.05f;
    [SerializeField] float bounce_freq = 8f;
    [SerializeField] float bounce_dampening = 4f;

    [SerializeField] Color defNameTagColor = Color.red;

    CancellationTokenSource turnTimer_cts;
    [SerializeField, NetworkSynced] NetVar<byte> timeRemaining = new NetVar<byte>(0);

    [MustBeAssigned, SerializeField] AudioSFX sfxCountdownStart = null;
    [SerializeField, MustBeAssigned] AudioSFX sfxCountdownTick;

    [CachedResult] TextMeshProUGUI uiTurnTimerTMP_Underlay_cached = null;
    [CachedResult] TextMeshProUGUI uiTurnTimerTMP_cached = null;

    [Tooltip("Used to avoid automatically pausing the TurnTimer when the CurrentPlayer is Inactionable. \nPrevents the player from being able to spam Lockers in order to stall the TurnTimer. \nFlag is automatically cleared once the player is actionable again, or another TurnTimer is started."), SerializeField] bool timerBypassSuspend = false;

    [SerializeField] LocalizationManagerRuntime.Lowk LK_NameTag_YourTurn = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.YourTurn" };
    //? Need this since it gets complicated to handle two LocalizedStrings in one text/line. Also gets complicated when two LocalizedStrings are a pair instead of part of an aggregated paragraph or line.
    [SerializeField] LocalizationManagerRuntime.Lowk LK_NameTag_TurnPNumber = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.TurnPNumber" };
    [SerializeField] LocalizationManagerRuntime.Lowk LK_NameTag_TurnPName = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.TurnPName" };
    [SerializeField] LocalizationManagerRuntime.Lowk LK_NameTag_DoubleDown = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.DoubleDown" };
    [SerializeField] LocalizationManagerRuntime.Lowk LK_NameTag_DoubleDownPNumber = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.DoubleDownPNumber" };
    [SerializeField] LocalizationManagerRuntime.Lowk LK_NameTag_Redraw = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.Redraw" };
    [SerializeField] LocalizationManagerRuntime.Lowk LK_NameTag_RedrawPNumber = new LocalizationManagerRuntime.Lowk() { TableName = "OnlineVs", EntryKeyName = "NameTag.RedrawPNumber" };

    [SerializeField] bool useColoredTagsInFFA = true;
    [SerializeField] Color[] teamColors = new Color[] { Color.white, Color.red, Color.cyan, Color.green, Color.yellow, ColorOps.Orange, ColorOps.Ourple };

    [HeaderAttribute("DEBUG OPTIONS:")]
    [SerializeField] bool debugLog = true;

    /// <summary>
    /// Initializes the text on the display front and back depending on the configuration set in Inspector.
    /// </summary>
    private void InitializeNameTagsText()
    {
        timeRemaining.ClientSet(0);

        if (nametags.Length < GameLogic.Instance.PlayerCount)
            throw new InvalidOperationException($"[ERROR] Not enough NameTags! GameLogic.Instance.PlayerCount({GameLogic.Instance.PlayerCount}), TurnIndicator.nameTags.Length({nametags.Length})");

        string playerName = string.Empty;

        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            PlayerNameTagTMP_Back_SetText(i, NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(i), UseTeamColors);
        }

        string localized = "-" + LK_RoomMenu_Start.GetLocalizedString("", true, true) + "-";
        localized = localized + "\n" + GetCardCountString();
        PlayerNameTagTMP_Front_SetText(GameLogic.Instance.CurrentTurnPlayerNumber, localized, UseTeamColors);

        localized = LK_NameTag_TurnPName.GetLocalizedString("", true, true);
        string currentTurnPlayerName = NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(GameLogic.Instance.CurrentTurnPlayerNumber, 16);
        localized = localized.Replace("<PlayerName>", currentTurnPlayerName);
        localized = localized + "\n" + GetCardCountString();

        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            if (i != GameLogic.Instance.CurrentTurnPlayerNumber)
                PlayerNameTagTMP_Front_SetText(i, localized, UseTeamColors);
        }
    }

    /// <summary>
    /// Returns the NameTag corresponding to the specified player number using a distance weighted method.
    /// </summary>
    /// <returns></returns>
    public GameObject GetPlayerNumberNameTag(int _playerNumber)
    {
        AIPlayer self = GameLogic.Instance.GetPlayerNumberAIPlayer(_playerNumber);

        return ActiveNameTags.GetClosestGameObjectFromPoint(self.CinematicRig.Head.transform.position);
    }

    /// <summary>
    /// Updates the TextMeshPro displays of the specified NameTag. <br/>
    /// </summary>
    public void UpdateNameTag(int _playerNumber, string _text, bool _front = true, bool _back = true)
    {
        StartCoroutine(UpdateNameTag_RT(_playerNumber, _text, _front, _back));
    }

    /// <summary>
    /// Coroutine that updates the TextMeshPro displays of the specified NameTag.
    /// </summary>
    private IEnumerator UpdateNameTag_RT(int _playerNumber, string _text, bool _front = true, bool _back = true)
    {
        if (_front)
            PlayerNameTagTMP_Front_SetText(_playerNumber, string.Empty, false);
        if (_back)
            PlayerNameTagTMP_Back_SetText(_playerNumber, string.Empty, false);

        for (int i = 0; i < updateDelayTicks; i++)
            yield return YieldOps.FixedUpdate;

        if (_front)
            PlayerNameTagTMP_Front_SetText(_playerNumber, _text, UseTeamColors);
        if (_back)
            PlayerNameTagTMP_Back_SetText(_playerNumber, _text, UseTeamColors);

        TextMeshPro frontDisplay = GetPlayerNameTagTMP_Front(_playerNumber);
        TextMeshPro backDisplay = GetPlayerNameTagTMP_Back(_playerNumber);
        for (int i = 0; i < 8; i++) //* Play <>Patterned animation on the NameTags.
        {
            if (_front)
                frontDisplay.gameObject.SetActive(!frontDisplay.gameObject.activeInHierarchy);
            if (_back)
                backDisplay.gameObject.SetActive(!backDisplay.gameObject.activeInHierarchy);

            yield return YieldOps.FixedUpdate; //* <-- Play the fun flickery doody animation :D
        }

        if (_front)
            frontDisplay.gameObject.SetActive(true);
        if (_back)
            backDisplay.gameObject.SetActive(true);
    }
    #endregion

    #region NameTag - Flip

    public void NameTagFlip(int _playerNumber)
    {
        NameTagFlip_RT(_playerNumber).Forget();
    }
    /// <inheritdoc cref="NameTagFlip(int)"/>
    private async UniTaskVoid NameTagFlip_RT(int _playerNumber)
    {
        try
        {
            GameObject playerNameTag = GetPlayerNumberNameTag(_playerNumber);

            float halfTimef = timeSec / 2;
            float elapsed = 0f;

            while (elapsed < halfTimef)
            {
                float t = ELerp(0f, 1f, elapsed / halfTimef, bounce_elerpSteepness);
                playerNameTag.transform.localEulerAngles = OpsVector3.LerpAngles(startRot, endRot, t);

                if (await CTOD.Yield_WhileAlive(this, PlayerLoopTiming.Update))
                    return;


                elapsed += Time.deltaTime;
            }



            if (sfxFlip.audioClip != null) SFXSourcePool.Instance.SpawnSFX(playerNameTag.transform.position, sfxFlip);

            playerNameTag.transform.localEulerAngles = endRot;  // Ensure final angle

            if (await CTOD.Yield_WhileAlive(this, PlayerLoopTiming.FixedUpdate))
                return;


            //* BOUNCE
            elapsed = 0f;
            while (elapsed < halfTimef)
            {
                float t = BounceCurve(bounce_power, bounce_freq, bounce_dampening, elapsed / halfTimef);
                playerNameTag.transform.localEulerAngles = OpsVector3.LerpAngles(endRot, startRot, t);

                if (await CTOD.Yield_WhileAlive(this, PlayerLoopTiming.Update))
                    return;


                elapsed += Time.deltaTime;
            }

            playerNameTag.transform.localEulerAngles = endRot;

        }
        catch (Exception e)
        {
            DebugOps.LogError($"{e}", this.gameObject);
            DebugOps.LogError("BREAK!", this.gameObject);
        }

    }
    #endregion

    #region NameTag - Unflip
    public void NameTagUnflip(int _playerNumber)
    {
        NameTagUnflip_RT(_playerNumber).Forget();
    }
    /// <inheritdoc cref="NameTagUnflip(int)"/>
    private async UniTaskVoid NameTagUnflip_RT(int _playerNumber)
    {
        try
        {
            GameObject playerNameTag = GetPlayerNumberNameTag(_playerNumber);

            float halfTimef = timeSec / 2;
            float elapsed = 0f;

            while (elapsed < halfTimef)
            {
                float t = ELerp(0f, 1f, elapsed / halfTimef, bounce_elerpSteepness);
                playerNameTag.transform.localEulerAngles = OpsVector3.LerpAngles(endRot, startRot, t);

                if (await CTOD.Yield_WhileAlive(this, PlayerLoopTiming.Update))
                    return;


                elapsed += Time.deltaTime;
            }



            if (sfxFlip.audioClip != null) SFXSourcePool.Instance.SpawnSFX(playerNameTag.transform.position, sfxFlip);

            playerNameTag.transform.localEulerAngles = startRot;  // Ensure final angle

            if (await CTOD.Yield_WhileAlive(this, PlayerLoopTiming.FixedUpdate))
                return;


            //* BOUNCE
            elapsed = 0f;
            while (elapsed < halfTimef)
            {
                float t = BounceCurve(bounce_power, bounce_freq, bounce_dampening, elapsed / halfTimef);
                playerNameTag.transform.localEulerAngles = OpsVector3.LerpAngles(startRot, endRot, t);

                if (await CTOD.Yield_WhileAlive(this, PlayerLoopTiming.Update))
                    return;


                elapsed += Time.deltaTime;
            }

            playerNameTag.transform.localEulerAngles = startRot;
        }
        catch (Exception e)
        {
            DebugOps.LogError($"{e}", this.gameObject);
            DebugOps.LogError("BREAK!", this.gameObject);
        }
    }
    #endregion

    #region Nametag - Timer
    //* ------------ TIME LIMIT / COUNTDOWN ------------ *//

    /// <summary>
    /// *(Server only) Manages the turnTimer state. The proper flow without issues is assumed, such that a 'Start' state will occur right after the 'Stop' state. <br/>
    /// <b>REMARKS:</b> <br/>
    /// Many assumptions are made (invalid at times) - CanBegin for turns, timers, etc. 
    /// </summary>
    [ServerOnly] public void Timer_TimeRemaining_Set(byte _value)
    {
        NetworkOps.ThrowIfNotServer(nameof(Timer_TimeRemaining_Set));

        if (!timeRemaining.IsSyncRpcInitialized)
            timeRemaining = new NetVar<byte>((x, clientRpcParams) => 
            { 
                Timer_Sync_ClientRpc(x, clientRpcParams);
            }, timeRemaining.Value);

        timeRemaining.Set(_value);

        UpdateNameTags_TurnTimer(timeRemaining.Value);
        UpdateUI_TurnTimer(timeRemaining.Value);
    }

    [ClientRpc]
    private void Timer_Sync_ClientRpc(byte _value, ClientRpcParams clientRpcParams = default)
    {
        if (NetworkManager?.IsListening != true) return;
        if (IsHost) return;

        timeRemaining.ClientSet(_value);
        UpdateNameTags_TurnTimer(timeRemaining.Value);
        UpdateUI_TurnTimer(timeRemaining.Value);
    }

    [NetworkSafe]
    public byte Timer_TimeRemaining => timeRemaining.Value;

    public bool IsTurnTimerEnabled => GameLogic.Instance.GetSetupValues.TurnTimeLimit > 0;

    [ServerOnly]
    private void TurnTimer_Start(bool _reset, bool _ignoreTurnTimeLimit = false)
    {
        NetworkOps.ThrowIfNotServer(nameof(TurnTimer_Start));

        if (!_ignoreTurnTimeLimit && !IsTurnTimerEnabled) return;
        if (GameLogic.Instance.IsCurrentPlayerAIPlayer()) return;

        UniTaskOps.ReplaceCTS(ref turnTimer_cts, this);

        TurnTimer_Async(_reset, turnTimer_cts.Token).Forget();
    }

    [ServerOnly]
    async UniTaskVoid TurnTimer_Async(bool _reset, CancellationToken _token)
    {
        NetworkOps.ThrowIfNotServer(nameof(TurnTimer_Async));

        try
        {
            if (_token.IsCancellationRequested)
                return;

            timerBypassSuspend = false;

            ulong turnClientId = GameLogic.Instance.CurrentTurnClientId;

            if (_reset)
                timeRemaining.ClientSet((byte)(GameLogic.Instance.GetSetupValues.TurnTimeLimit + 1));

            //? Wait updateDelay for network var sync,
            for (int i = 0; i < updateDelayTicks; i++)
            {
                if (await _token.Yield_WhileAlive(this))
                    return;
            }
            
            //? then coutdown from TimeRemaining.
            while (timeRemaining.Value > 0)
            {
                for (int i = 0; i < 50; i++)
                {
                    if (await _token.Yield_WhileAlive(this))
                        return;

                    if (Timer_IsSuspended())
                        i--;

                    if (turnClientId != GameLogic.Instance.CurrentTurnClientId)
                    {
                        return;
                    }
                }

                Timer_TimeRemaining_Set((byte)(timeRemaining.Value - 1));

            }


            //? Now we are in hot waters.
            GameLogic.Instance.SetCurrentPlayerAsAFK();

            while (!GameLogic.Instance.IsClientInputAllowed(turnClientId))
            {
                if (await _token.Yield_WhileAlive(this))
                    return;


                if (turnClientId != GameLogic.Instance.CurrentTurnClientId) //? If the players turn ended while yielding, there is nothing left to do here on the server, just return...
                    return;
            }

            //* Do something, like next player!
            if (IsServer)
                OnTurnTimerExpired();
        }
        catch (Exception e) { LogError($"{e}\n"); }
    }

    private void UpdateNameTags_TurnTimer(int _timeRemaining)
    {
        for (int i = 1; i <= GameLogic.Instance.PlayerCount; i++)
        {
            if (GameLogic.Instance.IsPlayerIndexAlive(i - 1))
            UpdateNameTag_TurnTimer(i, _timeRemaining);
        }

        sfxCountdownTick.LoadAudioClip_Async().Forget();

        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxCountdownTick);

        if (timeRemaining.Value >= 6) return;
        //* Flush currently playing sfx
        UniTask.Create(async () =>
        {
            for (int i = 0; i < 4; i++)
            {
                SFXSourcePool.Instance.SpawnSFX(Vector3.zero, sfxCountdownTick);
                await UniTask.WaitForSeconds(0.25f, delayTiming: PlayerLoopTiming.FixedUpdate);
            }
        }).Forget();
    }

    private void UpdateNameTag_TurnTimer(int _playerNumber, int _timeRemaining)
    {
        string[] splitted = GetPlayerNameTagTMP_Front(_playerNumber).text.Split("\n");
        string str = splitted[1];
        if (str.Contains("alpha_watch"))
        {
            str = SafeSubstring(str, 0, str.IndexOf(" <sprite name=\"alpha_watch\""));
        }

        str += $" {StrOps.RttSprite_("alpha_watch", defNameTagColor)}{_timeRemaining}";

        splitted[1] = str;
        string text = string.Join("\n", splitted);

        PlayerNameTagTMP_Front_SetText(_playerNumber, text, UseTeamColors);
    }

    [Unused]
    private void UpdateNameTag_TurnTimer_V1(int _playerNumber, int _timeRemaining)
    {
        //* Must first cut off all RTT from the previous TurnTimer value,
        //? We'll split on '-' and only take the first half.
        string[] splitted = GetPlayerNameTagTMP_Front(_playerNumber).text.Split("\n");
        string str = SafeSubstring(splitted[0], 0, splitted[0].LastIndexOf("-") + 1);

        str += $"{StrOps.RttSprite_("alpha_watch", defNameTagColor)}{_timeRemaining}";

        splitted[0] = str;
        string text = string.Join("\n", splitted);

        PlayerNameTagTMP_Front_SetText(_playerNumber, text, UseTeamColors);
    }

    /// <summary>
    /// Updates the TextMeshProUGUI on the UI.
    /// </summary>
    private void UpdateUI_TurnTimer(int _timeRemaining)
    {
        TextMeshProUGUI uiTurnTimerTMP_Underlay = GetUITurnTimerTMP_Underlay();
        uiTurnTimerTMP_Underlay.gameObject.SetActive(true);

        if (_timeRemaining == (GameLogic.Instance.GetSetupValues.TurnTimeLimit + 1))
        {
            uiTurnTimerTMP_Underlay.gameObject.SetActive(false);
            return;
        }

        uiTurnTimerTMP_Underlay.gameObject.SetActive(true);
        UITurnTimerTMP_SetText($"<sprite name=\"alpha_watch\" color=#FF0000>{_timeRemaining}");
    }

    /// <summary>
    /// Return the TextMeshPro on the UI Timer that displays the timer description.
    /// </summary>
    /// <returns></returns>
    private TextMeshProUGUI GetUITurnTimerTMP_Underlay()
    {
        if (uiTurnTimerTMP_Underlay_cached != null)
            return uiTurnTimerTMP_Underlay_cached;

        //? uiTimerTMP isn't cached - we must search for it.
        if (CameraController.Instance == null)
            throw new Exception($"CamerController.Instance is null!");

        string name = "(TMP) TurnTimer UI (DropShadow)";

        int limitChildSearchDepth = 2;
        TextMeshProUGUI tmpUnderlay = null;
        if (!TryFindObjectComponentByNameRecursive(CameraController.Instance.gameObject, name, ref tmpUnderlay, true, limitChildSearchDepth))
            throw new Exception($"Could not find \"{name}\" in CamerController.Instance!");

        uiTurnTimerTMP_Underlay_cached = tmpUnderlay;

        return uiTurnTimerTMP_Underlay_cached;
    }

    /// <summary>
    /// Return the TextMeshPro on the UI Timer that displays the timer description.
    /// </summary>
    /// <returns></returns>
    private TextMeshProUGUI GetUITurnTimerTMP()
    {
        if (uiTurnTimerTMP_cached != null)
            return uiTurnTimerTMP_cached;

        //? uiTimerTMP isn't cached - we must search for it.
        string name = "(TMP) TurnTimer UI";

        int limitChildSearchDepth = 2;
        TextMeshProUGUI tmp = null;
        if (!TryFindObjectComponentByNameRecursive(GetUITurnTimerTMP_Underlay().gameObject, name, ref tmp, true, limitChildSearchDepth))
            throw new Exception($"Could not find \"{name}\" in uiTurnTimerTMP_Underlay!");


        uiTurnTimerTMP_cached = tmp;

        return uiTurnTimerTMP_cached;
    }

    public void HideUITurnTimer()
    {
        GetUITurnTimerTMP_Underlay().gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the text on the UI Timer that displays the timer description.
    /// </summary>
    /// <param name="_text"></param>
    private void UITurnTimerTMP_SetText(string _text)
    {
        TextMeshProUGUI tmpUnderlay = GetUITurnTimerTMP_Underlay();

        GetUITurnTimerTMP().text = _text;

        if (_text.Contains($"color=#"))
        {
            int colorSubtagPreIndex = _text.IndexOf($"color=#");
            string colorSubtag = SubstringToChar(_text, colorSubtagPreIndex + 7, '>', false);
            string colorSubtagText = $"color=#{colorSubtag}";
            _text = _text.Replace(colorSubtagText, "color=#000000");
        }

        tmpUnderlay.text = _text;
    }
    #endregion

    [ServerOnly]
    private void OnTurnTimerExpired()
    {
        NetworkOps.ThrowIfNotServer(nameof(OnTurnTimerExpired));

        GameLogic.Instance.SetCurrentPlayerAsAFK();
        GameLogic.Instance.PlayerDC_CheckAIPlayerTakeover(GameLogic.Instance.CurrentTurnClientId);
    }

    #region Effects
    [ServerOnly] public bool Timer_IsSuspended()
    {
        NetworkOps.ThrowIfNotServer(nameof(Timer_IsSuspended));

        if (!GameLogic.Instance.IsClientInputAllowed(GameLogic.Instance.CurrentTurnClientId))
        {
            if (!timerBypassSuspend)
                return true;
        }
        else
        {
            if (timerBypassSuspend)
                timerBypassSuspend = false;
        }

        return false;
    }

    [ServerOnly]
    public void Timer_BypassSuspend()
    {
        NetworkOps.ThrowIfNotServer(nameof(Timer_BypassSuspend));

        if (turnTimer_cts == null) return; //* Timer wasn't started. Needs to be restarted first!
        if (turnTimer_cts.Token.IsCancellationRequested) return; //* Timer wasn't started. Needs to be restarted first!

        if (GameLogic.Instance.GetSetupValues.TurnTimeLimit < 1) return; //* Timer wasn't started. Needs to be restarted first!

        timerBypassSuspend = true;
    }
    #endregion

    #region PlayerNameTag
    private TextMeshPro GetPlayerNameTagTMP_Front(int _playerNumber)
    {
        if (!TryFindObjectByNameRecursive(GetPlayerNumberNameTag(_playerNumber), "NameTag Front", out GameObject frontDisplay))
            DebugConsole.LogError(GetType(), "[ERROR] Unable to find object of name: NameTag Front", this.gameObject);

        return frontDisplay.GetComponentInChildren<TextMeshPro>(true);
    }

    private TextMeshPro GetPlayerNameTagTMP_Back(int _playerNumber)
    {
        if (!TryFindObjectByNameRecursive(GetPlayerNumberNameTag(_playerNumber), "NameTag Back", out GameObject backDisplay))
            DebugConsole.LogError(GetType(), "[ERROR] Unable to find object of name: NameTag Back", this.gameObject);

        return backDisplay.GetComponentInChildren<TextMeshPro>(true);
    }

    private void PlayerNameTagTMP_Front_SetText(int _playerNumber, string _text, bool _matchTeamColor)
    {
        TextMeshPro tmp = GetPlayerNameTagTMP_Front(_playerNumber);
        if (_matchTeamColor)
        {
            Color teamColor = GetPlayerNumberTeamColor(_playerNumber);
            tmp.color = teamColor;
            string defNameTagColorString = $"color=#{ColorUtility.ToHtmlStringRGB(defNameTagColor)}";
            string teamColorString = $"color=#{ColorUtility.ToHtmlStringRGB(teamColor)}";
            _text = _text.Replace(defNameTagColorString, teamColorString);
            //* NOTE: This is pretty much referencing how the <color=#> RTT works in the TMP Library.
        }

        tmp.text = _text;
    }

    private void PlayerNameTagTMP_Back_SetText(int _playerNumber, string _text, bool _matchTeamColor)
    {
        TextMeshPro tmp = GetPlayerNameTagTMP_Back(_playerNumber);

        if (_matchTeamColor)
        {
            Color teamColor = GetPlayerNumberTeamColor(_playerNumber);
            tmp.color = teamColor;
            string defNameTagColorString = $"color=#{ColorUtility.ToHtmlStringRGB(defNameTagColor)}";
            string teamColorString = $"color=#{ColorUtility.ToHtmlStringRGB(teamColor)}";
            _text = _text.Replace(defNameTagColorString, teamColorString);
        }
        tmp.text = _text;
    }

    string GetCardCountString()
    {
        string color = "#" + UnityEngine.ColorUtility.ToHtmlStringRGB(defNameTagColor);
        string str = $"{StrOps.RttSprite_("alpha_utility", color)}{GameLogic.Instance.RemainingCountCardOfType(AcreEvent.FoundUtility)}";
        str += $" {StrOps.RttSprite_("alpha_redraw", color)}{GameLogic.Instance.RemainingCountCardOfType(AcreEvent.Redraw)}";
        str += $" {StrOps.RttSprite_("alpha_flame", color)}{GameLogic.Instance.RemainingCountCardOfType(AcreEvent.Blank)}";
        return RttFont(str, "repetition-scrolling TMP_RC");
    }
    #endregion

    #region DEBUGGING
    private void Log(string _message)
    {
        if (!GameConfig.IsDevConsoleEnabled()) return;
        if (!debugLog) return;

        DebugConsole.Log(GetType(), _message, this.gameObject);
    }

    private void LogWarning(string _message)
    {
        if (!GameConfig.IsDevConsoleEnabled()) return;
        if (!debugLog) return;

        DebugConsole.LogWarning(GetType(), _message, this.gameObject);
    }

    private void LogError(string _message)
    {
        if (!GameConfig.IsDevConsoleEnabled()) return;
        if (!debugLog) return;

        DebugConsole.LogError(GetType(), _message, this.gameObject);
    }


    //? Can make this runtime accessible - registered under the same name for where ever its expected to run...
    [Command("TurnIndicator", "CMD_HEADER")]
    static void CmdHeader()
    {

    }

    [Command("mp_afk", "Simulates a turn timer expiration or client disconnection event.")]
    public static void ProcessCommand_MpAFK()
    {
        if (GameLogic.Instance == null)
        {
            DebugConsole.LogError("\n[ERROR] GameLogic.Instance is null!\n");
            return;
        }

        if (Instance == null)
        {
            DebugConsole.LogError("\n[ERROR] TurnIndicator.Instance is null!\n");
            return;
        }

        if (!NetworkOps.IsServer(false))
        {
            DebugConsole.LogError("\n[ERROR] Must be Server!\n");
            return;
        }

        if (GameLogic.Instance.GameSet)
        {
            DebugConsole.LogError("\n[ERROR] No ongoing match!\n");
            return;
        }

        Instance.timeRemaining.ClientSet(0);
        Instance.TurnTimer_Start(_reset: false, _ignoreTurnTimeLimit: true);
    }
    #endregion
}
