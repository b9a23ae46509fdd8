using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using ZaltaTix;
using Cysharp.Threading.Tasks;
using LocalizationManagerRuntime;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using MonkeyWrench.AudioPlus.Modules.SFXSourceSpawner;
using QuickOutline;
#endif
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using VInspector;
#if UNRESOLVED_USINGS
using VolumeSys;
#endif
using Object              = UnityEngine.Object;
using Ops                 = XtraOps.Ops;
using StrOps              = XtraOps.StrOps;
using MaterialOps         = XtraOps.MaterialOps;
using MathOps             = XtraOps.MathOps;
#if UNRESOLVED_USINGS
using VariableOps         = XtraOps.VariableOps;
using VectorOps           = XtraOps.VectorOps;
#endif
using ColorOps            = XtraOps.ColorOps;
using CollectionOps       = XtraOps.CollectionOps;
using YieldOps            = XtraOps.YieldOps;
#if UNRESOLVED_USINGS
using GridOrientationStdDD = BraleDor.SH_GridNav.GridOrientationStdDD;
#endif
using DebugConsole        = BraleDor.DebugConsole;

public class AcreCard : MonoBehaviour, IInteractable
{
    // <class variables>
    #region IInteractable
    [Foldout("IInteractable")] private byte Foldout_IInteractable;
    [SerializeField, Header("IInteractable")] private UseState _state;
    [Multiline, SerializeField] private string _desc = "";
    [Tooltip("Time spent being inspected."), SerializeField] private byte focusState;
    #region ITextTranslatable
    [SerializeField] private bool reportMissingTranslation = true;
    #endregion //ITextTranslatable
    #region IReportable
    #endregion //IReportable
    [SerializeField] private OutlineFlashing outlineFlashing;
    [SerializeField] private GameObject highlight;
    [Foldout("IInteractable")] private byte EndFoldout_IInteractable;
    #endregion //IInteractable
    [SerializeField, Foldout("SFX")] private AudioSFX SFXCardFlip;
    [SerializeField] private AudioSFX sfxBurnaway;
    [SerializeField] private AudioClip thudSFX;
    // <MyEvents>
    public UnityEvent OnUse;
    public UnityEvent OnEnable;
    public UnityEvent OnDisable;
    [SerializeField, Header("AcreCard")] private bool isOnFire = false;
    [SerializeField] private AcreEvents acreEvent;
    [System.Serializable] public class MyEvent : UnityEvent<int> { }
    // <LK_DoubleDown>
    [SerializeField] private LocalizationManagerRuntime.Lowk LK_DoubleDown_Stand      = new LocalizationManagerRuntime.Lowk() { TableName = "Help Text", EntryKeyName = "STAND" };
    [SerializeField] private LocalizationManagerRuntime.Lowk LK_DoubleDown_DoubleDown = new LocalizationManagerRuntime.Lowk() { TableName = "Help Text", EntryKeyName = "DOUBLE\nDOWN!" };
    [SerializeField] private LocalizationManagerRuntime.Lowk LK_DoubleDown_Single     = new LocalizationManagerRuntime.Lowk() { TableName = "Help Text", EntryKeyName = "SINGLE!" };
    [SerializeField] private LocalizationManagerRuntime.Lowk LK_DoubleDown_Double     = new LocalizationManagerRuntime.Lowk() { TableName = "Help Text", EntryKeyName = "DOUBLE!" };
    [SerializeField] private LocalizationManagerRuntime.Lowk LK_DoubleDown_Jackpot    = new LocalizationManagerRuntime.Lowk() { TableName = "Help Text", EntryKeyName = "JACKPOT!" };
    [SerializeField] private LocalizationManagerRuntime.Lowk LK_DoubleDown_Bust       = new LocalizationManagerRuntime.Lowk() { TableName = "Help Text", EntryKeyName = "BUST!" };
    [SerializeField] private LocalizationManagerRuntime.Lowk LK_DoubleDown_Redraw     = new LocalizationManagerRuntime.Lowk() { TableName = "Help Text", EntryKeyName = "REDRAW!" };
    [VInspector.Foldout("Alternate Materials")] [SerializeField] private Material mat_card_Nothing;
    [SerializeField] private Material mat_card_GoAgain;
    [SerializeField] private Material mat_card_FoundUtility;
    [SerializeField] private Material mat_card_FoundUtilityB;
    [SerializeField] private Material mat_card_GameOver;
    [SerializeField] private Material mat_card_Victory;
    [SerializeField] private Material mat_card_Grene;
    public UnityEvent OnFlip;
    private float initialLerpSpeed;
    [Foldout("Flipping"), SerializeField] private float flipHeight = 0.1f;
    [SerializeField] private GameObject burnerCard;
    [SerializeField] private ParticleSystem embersVFX;
    [SerializeField] private bool struckByHatchet = true;
    [SerializeField] private float animLerpSpeed = 0.25f;
    [SerializeField] private Vector3 animAddRotation = new Vector3(0, 0, 180f);
    [SerializeField] private int animframes = 40;
    [SerializeField] private int burnFrames = 50;
    public MyEvent OnCreateFireAtFlatIndex;
    public MyEvent OnDestroyFireAtFlatIndex;
    [SerializeField, Foldout("Flipping Cinematics"), Tooltip("Camera will lerp to this position before the card flips over.")] private Vector3 _lookFromLocalPoint = Vector3.zero;
    [SerializeField] private float _fov = 70f;
    [SerializeField] private bool isFlippingCinematicComplete = false;
    [SerializeField] private GenericInteractable giDoubleDown;
    [SerializeField] private GenericInteractable giStand;
    [XtraOps.Unused, SerializeField] private bool awaitDoubleDownChoice;
    [SerializeField] private TMPro.TextMeshPro doubleDownResultText;
    [SerializeField] private float cinematicStandRT_shakeAmpFactor = 3;
    [SerializeField] private int statusText_ticks = 24;
    [SerializeField] private int textGlyphSize = 150;
    [SerializeField] private AudioSFXSource sfxStand;
    [SerializeField] private AudioSFXSource sfxDoubleDown;
    [SerializeField] private AudioSFXSource sfxDoubleDownCheck;
    [SerializeField] private AudioSFXSource sfxDoubleDownDouble;
    [SerializeField] private AudioSFXSource sfxDoubleDownJackpot;
    [SerializeField, VInspector.Foldout("Peering Cinematic"), VInspector.ShowInInspector] public static float s_eLerpFac = 0.01f;
    [SerializeField] private bool isPeering = false;
    [SerializeField] private Vector3 peer_lookFromLocalPoint;
    [SerializeField] private Vector3 peeringRotation = new Vector3(-60f, 0, 0);
    [SerializeField] private AudioClip peeringSFX;

    #region IInteractable
    public UseState State
    {
        get { return _state; }
        set { _state = value; }
    }
    public string Desc
    {
        get { return _desc; }
        set { _desc = value; }
    }
    public bool ReportMissingTranslation
    {
        get { return reportMissingTranslation; }
    }
    public void Use()
    {
        _state = UseState.Inactive;
        OnUse?.Invoke();
        CinematicFlip();
    }
    public string Inspect()
    {
        if (State == UseState.Ready) { focusState = 2; }
        return Desc;
    }
    public void ForceFocusState() { focusState = 2; }
    private void HandleOutline()
    {
        if (focusState > 1)
        {
            focusState--;
            outlineFlashing.enabled = true;
            outlineFlashing.OutlineRef.enabled = true;
        }
        else if (focusState > 0)
        {
            focusState--;
            outlineFlashing.enabled = false;
            outlineFlashing.OutlineRef.enabled = false;
        }
    }
    private void ShowHighlight(bool _active)
    {
        highlight.gameObject.SetActive(_active);
    }
    private void SetHighlightColor(Color _color)
    {
        highlight.gameObject.GetComponent<SpriteRenderer>().color = _color;
    }
    [XtraOps.CachedResult] private GamepadNav controllerNav_cached;
    private GamepadNav GetControllerNav()
    {
        // cached result
        if (controllerNav_cached != null) { return controllerNav_cached; }
        controllerNav_cached = gameObject.GetComponent<GamepadNav>();
        if (controllerNav_cached == null)
        {
            DebugConsole.LogError<AcreCard>($"[ERROR] GetControllerNav(): returned null!", gameObject);
        }
        return controllerNav_cached;
    }
    public GamepadNav ControllerNav
    {
        get { return GetControllerNav(); }
    }
    [Foldout("Enable-Disable")] public void Enable()
    {
        _state = UseState.Ready;
        ShowHighlight(true);
        OnEnable?.Invoke();
        ControllerNav.enabled = true;
    }
    public void Disable()
    {
        _state = UseState.Inactive;
        ShowHighlight(false);
        OnDisable?.Invoke();
        ControllerNav.enabled = false;
    }
    #endregion //IInteractable
    // <AcreCard>
    #region AcreCard
    public bool IsOnFire
    {
        get { return isOnFire; }
    }
    public int GetEndangeredLevel()
    {
        XtraOps.Types.MatrixCoordinates myCoords = CollectionOps.MatrixCoordinatesOf(GameLogic.Instance.FieldCards, this);
        return CollectionOps.GetGridNeighbors(GameLogic.Instance.FieldCards, myCoords.Row, myCoords.Column).Where(gn => gn.IsOnFire).Count();
    }
    public AcreEvents AcreEvent
    {
        get { return acreEvent; }
    }
    public void SetAcreEvent(AcreEvents _acreEvent)
    {
        acreEvent = _acreEvent;
        switch (acreEvent)
        {
            case AcreEvents.Nothing: //=> 
            {
                MaterialOps.SetMaterialAtIndex(gameObject, mat_card_Nothing, 1);
            };
            break;

            case AcreEvents.Redraw: //=> 
            {
                MaterialOps.SetMaterialAtIndex(gameObject, mat_card_GoAgain, 1);
            };
            break;

            case AcreEvents.FoundUtility: //=> 
            {
                MaterialOps.SetMaterialAtIndex(gameObject, mat_card_FoundUtility, 1);
            };
            break;

            case AcreEvents.GameOver: //=> 
            {
                MaterialOps.SetMaterialAtIndex(gameObject, mat_card_GameOver, 0);
                MaterialOps.SetMaterialAtIndex(gameObject, mat_card_Grene, 1);
            };
            break;

            case AcreEvents.Victory: //=> 
            {
                MaterialOps.SetMaterialAtIndex(gameObject, mat_card_Victory, 0);
                MaterialOps.SetMaterialAtIndex(gameObject, mat_card_Grene, 1);
            };
            break;
        }
    }
    public bool IsTowerCard
    {
        get { return (IsVictoryCard() || IsGameOverCard()); }
    }
    public bool IsVictoryCard()
    {
        return (AcreEvent == AcreEvents.Victory) ? true : false;
    }
    public bool IsGameOverCard()
    {
        return (AcreEvent == AcreEvents.GameOver) ? true : false;
    }
    public bool IsInGraveyard
    {
        get { return GameLogic.Instance.IsCardInGraveyard(this); }
    }
    public bool IsDoubleDownAllowed()
    {
        if (GameLogic.Instance.IsDoublingDown) { return false; }
        if (IsTowerCard) { return false; }
        if (IsMutualCard) { return false; }
        return true;
    }
    public bool IsOpeningCard
    {
        get
        {
            if (GameLogic.Instance.FieldCards.Length < 1)
            {
                DebugConsole.LogError<AcreCard>($"[ERROR] IsOpeningCard(): There are no AcreCards on the field!");
                return false;
            }
            return (GameLogic.Instance.OpeningCardPositions.Contains(CollectionOps.MatrixCoordinatesOf(GameLogic.Instance.FieldCards, this))) ? true : false;
        }
    }
    public bool IsEndangered()
    {
        if (IsOnFire) { return false; }
        if (IsOpeningCard) { return true; }
        if (GetEndangeredLevel() < 1) { return false; }
        if (IsTowerCard)
        {
            int flatIndex = CollectionOps.FlatIndexOf(GameLogic.Instance.FieldCards, this);
            int row, col;
            CollectionOps.CoordsAtFlatIndex(GameLogic.Instance.FieldCards, flatIndex, out row, out col);
            var gridNeighbors = CollectionOps.GetGridNeighbors(GameLogic.Instance.FieldCards, row, col);
            if (GetEndangeredLevel() < gridNeighbors.Count) { return false; }
        }
        return true;
    }
    public bool IsCardAllowedToFlip()
    {
        if (!IsEndangered()) { return false; }
        if (IsTowerCard)
        {
            if (!IsOwnedByCurrentPlayer()) { return false; }
        }
        else
        {
            if (!IsOwnedByCurrentPlayer()) { return false; }
        }
        return true;
    }
    public bool IsOwnedByPlayerIndex(int _playerIndex)
    {
        return (GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(_playerIndex + 1).Contains(this));
    }
    public bool IsOwnedByPlayerNumber(int _playerNumber)
    {
        return IsOwnedByPlayerIndex(_playerNumber - 1);
    }
    public bool IsOwnedByCurrentPlayer()
    {
        return IsOwnedByPlayerIndex(GameLogic.Instance.CurrentPlayerIndex);
    }
    public int[] GetAllTeamOwners()
    {
        HashSet<int> ownedTeams = new HashSet<int>();
        foreach (AIPlayer aiPlayer in GameLogic.Instance.AIPlayers)
        {
            if (IsOwnedByPlayerIndex(aiPlayer.PlayerIndex)) { ownedTeams.Add(aiPlayer.TeamNumber); }
        }
        return ownedTeams.ToArray();
    }
    public bool IsOwnedByCurrentTeam()
    {
        return (GetAllTeamOwners().Contains(GameLogic.Instance.CurrentTeamNumber)) ? true : false;
    }
    public bool IsOwnedByTeamNumber(int _teamNumber)
    {
        return (GetAllTeamOwners().Contains(_teamNumber)) ? true : false;
    }
    public bool IsMutualCard
    {
        get { return CollectionOps.IsInMiddleRow(GameLogic.Instance.FieldCards, this); }
    }
    public bool StruckByHatchet
    {
        get { return struckByHatchet; }
        set { struckByHatchet = value; }
    }
    public Vector3 AnimAddRotation { get { return animAddRotation; } }
    public void Flip()
    {
        if (isOnFire) { Debug.LogError("THIS CARD IS ALREADY ON FIRE!", gameObject); Debug.Break(); return; }
        StartCoroutine(Flip_RT());
    }
    // (RT) = Runtime
    IEnumerator Flip_RT()
    {
        GameLogic.Instance.SetMostRecentCardFlipped(this);
        bool isDoubleDownAllowed = IsDoubleDownAllowed();
        bool isDoublingDown = GameLogic.Instance.IsDoublingDown;
        isOnFire = true;
        OnFlip?.Invoke();
        SFXSourcePool.Instance.SpawnSFX(transform.position, SFXCardFlip);
        Vector3 initialPos = transform.position;
        Vector3 targetPos = initialPos + (Vector3.up * flipHeight);
        Quaternion initialRot = transform.rotation;
        Quaternion targetRot = transform.rotation * Quaternion.Euler(animAddRotation);
        for (int i = 0; i < animframes / 2; i++)
        {
            transform.position = Vector3.Lerp(transform.position, targetPos, animLerpSpeed);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, animLerpSpeed);
            yield return YieldOps.FixedUpdate;
        }
        transform.position = targetPos;
        transform.rotation = targetRot;
        for (int i = 0; i < animframes / 2; i++)
        {
            transform.position = Vector3.Lerp(transform.position, initialPos, animLerpSpeed);
            yield return YieldOps.FixedUpdate;
        }
        transform.position = initialPos;
        if (!isDoublingDown || IsTowerCard)
        {
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
            {
                yield return YieldOps.FixedUpdate;
            }
        }
        OnCreateFireAtFlatIndex?.Invoke(GameLogic.Instance.GetFlatIndexOfFieldCard(this));
        if (isDoubleDownAllowed) { yield break; }
        ExecuteEffect();
    }
    private void Redraw_AdditionalFX()
    {
        StartCoroutine(Redraw_AdditionalFX_RT());
    }
    // (RT) = Runtime
    IEnumerator Redraw_AdditionalFX_RT()
    {
        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, thudSFX);
        initialLerpSpeed = NewPlayerController.Instance.LerpSpeed;
        NewPlayerController.Instance.LerpSpeed = 1f;
        NewPlayerController.Instance.IncludeShakeOffset = true;
        NewPlayerController.Instance.SetTurbulence(0, 0);
        NewPlayerController.Instance.QuickShake(1026f, 1 / 16f, 15);
        for (int i = 0; i < 16; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        NewPlayerController.Instance.IncludeShakeOffset = false;
        NewPlayerController.Instance.SetTurbulence(0.1f, 0.05f);
        yield return YieldOps.FixedUpdate;
        NewPlayerController.Instance.LerpSpeed = initialLerpSpeed;
    }
    public void Unflip()
    {
        StartCoroutine(Anim_Unflip_RT());
    }
    private IEnumerator Anim_Unflip_RT()
    {
        SFXSourcePool.Instance.SpawnSFX(transform.position, SFXCardFlip);
        Vector3 initialPos = transform.position;
        Vector3 targetPos = initialPos + (Vector3.up * flipHeight);
        Quaternion initialRot = transform.rotation;
        Quaternion targetRot = transform.rotation * Quaternion.Euler(animAddRotation);
        for (int i = 0; i < animframes / 2; i++)
        {
            transform.position = Vector3.Lerp(transform.position, targetPos, animLerpSpeed);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, animLerpSpeed);
            yield return YieldOps.FixedUpdate;
        }
        transform.position = targetPos;
        transform.rotation = targetRot;
        for (int i = 0; i < animframes / 2; i++)
        {
            transform.position = Vector3.Lerp(transform.position, initialPos, animLerpSpeed);
            yield return YieldOps.FixedUpdate;
        }
        transform.position = initialPos;
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks / 2; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        isOnFire = false;
        OnDestroyFireAtFlatIndex?.Invoke(GameLogic.Instance.GetFlatIndexOfFieldCard(this));
    }
    public void WasUnflipped()
    {
        SFXSourcePool.Instance.SpawnSFX(transform.position, SFXCardFlip);
        isOnFire = false;
        struckByHatchet = false;
        OnDestroyFireAtFlatIndex?.Invoke(GameLogic.Instance.GetFlatIndexOfFieldCard(this));
    }
    public void BurnFlip()
    {
        StartCoroutine(BurnFlip_RT());
    }
    IEnumerator BurnFlip_RT()
    {
        GameLogic.Instance.SetMostRecentCardFlipped(this);
        bool isDoubleDownAllowed = IsDoubleDownAllowed();
        bool isDoublingDown = GameLogic.Instance.IsDoublingDown;
        isOnFire = true;
        OnFlip?.Invoke();
        burnerCard.SetActive(true);
        embersVFX.gameObject.SetActive(true); embersVFX.Play();
        transform.rotation = transform.rotation * Quaternion.Euler(animAddRotation);
        SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway).pitch = sfxBurnaway.pitch + UnityEngine.Random.Range(-0.05f, 0.05f);
        Material[] rendererMats = burnerCard.GetComponent<Renderer>().materials;
        for (int i = Mathf.RoundToInt(burnFrames * 0.33333333f); i < burnFrames; i++)
        {
            foreach (var mat in rendererMats)
            {
                mat.SetFloat("_Progress", Mathf.Lerp(1f, 0f, i / ((float)burnFrames - 1)));
            }
            yield return YieldOps.FixedUpdate;
        }
        burnerCard.SetActive(false); ParticleSystemQueueDeactivate(embersVFX);
        if (!isDoublingDown)
        {
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
            {
                yield return YieldOps.FixedUpdate;
            }
        }
        OnCreateFireAtFlatIndex?.Invoke(GameLogic.Instance.GetFlatIndexOfFieldCard(this));
        if (isDoubleDownAllowed) { yield break; }
        ExecuteEffect();
    }
    void ParticleSystemQueueDeactivate(ParticleSystem _particleSystem)
    {
        StartCoroutine(ParticleSystemQueueDeactivate_RT(_particleSystem));
    }
    IEnumerator ParticleSystemQueueDeactivate_RT(ParticleSystem _particleSystem)
    {
        _particleSystem.Stop();
        while (_particleSystem.particleCount > 0) { yield return null; }
        _particleSystem.gameObject.SetActive(false);
    }
    [XtraOps.UnityEventCallback]
    public void ExecuteEffect()
    {
        if (struckByHatchet) { CardEffect_Blank(); return; }
        switch (acreEvent)
        {
            case AcreEvents.Nothing: //=> 
            {
                CardEffect_Blank();
            };
            break;

            case AcreEvents.Redraw: //=> 
            {
                CardEffect_Redraw();
            };
            break;

            case AcreEvents.FoundUtility: //=> 
            {
                CardEffect_FoundUtility();
            };
            break;

            case AcreEvents.GameOver: //=> 
            {
                CardEffect_GameOver();
            };
            break;

            case AcreEvents.Victory: //=> 
            {
                CardEffect_Victory();
            };
            break;
        }
    }
    public void CardEffect_Blank()
    {
        if (GameLogic.Instance.IsDoublingDown) { OnceCardFlipped_DuringDoubleDown().Forget(); return; }
        GameLogic.Instance.NextTurn(true, true);
    }
    public void CardEffect_Redraw()
    {
        if (GameLogic.Instance.IsDoublingDown) { OnceCardFlipped_DuringDoubleDown().Forget(); return; }
        GameLogic.Instance.NextTurn(false, true);
    }
    public void CardEffect_FoundUtility()
    {
        if (GameLogic.Instance.IsDoublingDown)
        {
            OnceCardFlipped_DuringDoubleDown().Forget();
            return;
        }
        GameLogic.Instance.Cinematic_DeliverRandomUtility_Recursive(1); //<uses NextTurn()>
        if (GameLogic.Instance.IsPlayersTurn())
        {
            ZaltaTix.TutorialSequence.Notif_UCS_BufferDepositInfo(1, $"{StrOps.RttSprite("CardUtility", textGlyphSize, "LiberationSans SDF")}  (", ")");
        }
    }
    public void CardEffect_GameOver()
    {
        GameLogic.Instance.OnPlayerDefeat?.Invoke();
    }
    public void CardEffect_Victory()
    {
        GameLogic.Instance.OnPlayerVictory?.Invoke();
    }
    async UniTaskVoid OnceCardFlipped_DuringDoubleDown()
    {
        try
        {
            var (card1_type, card1_wasStruckByHatchet) = (GameLogic.Instance.DoubleDownCardType, GameLogic.Instance.DoubleDownCard_WasStruckByHatchet);
            var (card2_type, card2_wasStruckByHatchet) = (acreEvent, struckByHatchet);
            string cardCombo = GetCardCombo(card1_type, card1_wasStruckByHatchet, card2_type, card2_wasStruckByHatchet, textGlyphSize);
            string handName = string.Empty;
            int GetPayout(int _payout)
            {
                if (card1_wasStruckByHatchet) { _payout += 2; }
                if (card2_wasStruckByHatchet) { _payout += 2; }
                return _payout;
            }
            Debug.Log($"OnceCardFlipped_DuringDoubleDown: {card1_type.ToString()}, {card2_type.ToString()}");
            GameLogic.Instance.ClearDoubleDownCardInfo();
            if (card1_type == AcreEvents.FoundUtility) //=> 
            {
                switch (card2_type) //<DoubleDown Result>
                {
                    case AcreEvents.FoundUtility: //=> 
                    {
                        handName = LK_DoubleDown_Jackpot.GetLocalizedString("JACKPOT!", true, true);
                        int payout = GetPayout(3);
                        await CinematicJackpot_Async(cardCombo, handName, payout, 3);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.Cinematic_DeliverRandomUtility_Recursive(payout);
                        if (GameLogic.Instance.IsPlayersTurn())
                        {
                            ZaltaTix.TutorialSequence.Notif_UCS_BufferDepositInfo(payout, $"{cardCombo}  <i>{handName}</i> (", ")");
                        }
                    };
                    return;

                    case AcreEvents.Nothing: //=> 
                    {
                        handName = LK_DoubleDown_Bust.GetLocalizedString("BUST!", true, true);
                        await CinematicBust_Async(cardCombo, handName);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.NextTurn(true, true);
                    };
                    return;

                    case AcreEvents.Redraw: //=> 
                    {
                        handName = LK_DoubleDown_Redraw.GetLocalizedString("REDRAW!", true, true);
                        await CinematicBust_Async(cardCombo, handName);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.NextTurn(false, true);
                    };
                    return;
                }
            }
            else if (card1_type == AcreEvents.Nothing) //=> 
            {
                switch (card2_type) //<DoubleDown Result>
                {
                    case AcreEvents.FoundUtility: //=> 
                    {
                        handName = LK_DoubleDown_Single.GetLocalizedString("SINGLE!", true, true);
                        int payout = GetPayout(1);
                        await CinematicJackpot_Async(cardCombo, handName, payout, 1);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.Cinematic_DeliverRandomUtility_Recursive(payout);
                        if (GameLogic.Instance.IsPlayersTurn())
                        {
                            ZaltaTix.TutorialSequence.Notif_UCS_BufferDepositInfo(payout, $"{cardCombo}  <i>{handName}</i> (", ")");
                        }
                    };
                    return;

                    case AcreEvents.Nothing: //=> 
                    {
                        handName = LK_DoubleDown_Bust.GetLocalizedString("BUST!", true, true);
                        await CinematicBust_Async(cardCombo, handName);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.NextTurn(true, true);
                    };
                    return;

                    case AcreEvents.Redraw: //=> 
                    {
                        handName = LK_DoubleDown_Redraw.GetLocalizedString("REDRAW!", true, true);
                        await CinematicBust_Async(cardCombo, handName);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.NextTurn(false, true);
                    };
                    return;
                }
            }
            else if (card1_type == AcreEvents.Redraw) //=> 
            {
                switch (card2_type) //<DoubleDown Result>
                {
                    case AcreEvents.FoundUtility: //=> 
                    {
                        handName = LK_DoubleDown_Double.GetLocalizedString("DOUBLE!", true, true);
                        int payout = GetPayout(2);
                        await CinematicJackpot_Async(cardCombo, handName, payout, 2);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.Cinematic_DeliverRandomUtility_Recursive(payout);
                        if (GameLogic.Instance.IsPlayersTurn())
                        {
                            ZaltaTix.TutorialSequence.Notif_UCS_BufferDepositInfo(payout, $"{cardCombo}  <i>{handName}</i> (", ")");
                        }
                    };
                    return;

                    case AcreEvents.Nothing: //=> 
                    {
                        handName = LK_DoubleDown_Redraw.GetLocalizedString("REDRAW!", true, true);
                        await CinematicBust_Async(cardCombo, handName);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.NextTurn(false, false);
                        GameLogic.Instance.UpdateTurnIndicator("-REDRAW-", true, GameLogic.Instance.SfxTurnIndicatorGoAgain);
                    };
                    return;

                    case AcreEvents.Redraw: //=> 
                    {
                        handName = LK_DoubleDown_Redraw.GetLocalizedString("REDRAW!", true, true);
                        await CinematicBust_Async(cardCombo, handName);
                        NewPlayerController.Instance.LookAtField();
                        GameLogic.Instance.NextTurn(false, false);
                        GameLogic.Instance.UpdateTurnIndicator("-REDRAW-", true, GameLogic.Instance.SfxTurnIndicatorGoAgain);
                    };
                    return;
                }
            }
        }
        catch (System.Exception ex) //=> 
        {
            DebugConsole.LogError(GetType(), $"{ex}", gameObject);
        }
    }
    public bool IsFlippingCinematicComplete
    {
        get { return isFlippingCinematicComplete; }
    }
    public Vector3 LookFromLocalPoint
    {
        get { return _lookFromLocalPoint; }
    }
    public float FOV
    {
        get { return _fov; }
    }
    void CinematicFlip()
    {
        StartCoroutine(CinematicFlip_RT());
    }
    IEnumerator CinematicFlip_RT()
    {
        isFlippingCinematicComplete = false;
        bool isDoubleDownAllowed = IsDoubleDownAllowed();
        bool isDoublingDown = GameLogic.Instance.IsDoublingDown;
        Vector3 _tempLookFromLocalPoint = new Vector3(_lookFromLocalPoint.x, _lookFromLocalPoint.y, _lookFromLocalPoint.z);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            _tempLookFromLocalPoint.x = -_lookFromLocalPoint.x; //<mirror cinematic so the AI looks at the field, from its perspective, just like the player>
        }
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + _tempLookFromLocalPoint, _fov, false);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks / 2; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        Flip();
        for (int i = 0; i < animframes; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        if ((acreEvent == AcreEvents.Redraw && !struckByHatchet) || IsTowerCard)
        {
            Redraw_AdditionalFX();
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
            {
                yield return YieldOps.FixedUpdate;
            }
        }
        if (isDoubleDownAllowed) { PromptDoubleDown(); yield break; }
        if (!isDoublingDown) { NewPlayerController.Instance.LookAtField(); }
        isFlippingCinematicComplete = true;
    }
    public void CinematicBurnFlip()
    {
        StartCoroutine(CinematicBurnFlip_RT());
    }
    IEnumerator CinematicBurnFlip_RT()
    {
        isFlippingCinematicComplete = false;
        bool isDoubleDownAllowed = IsDoubleDownAllowed();
        bool isDoublingDown = GameLogic.Instance.IsDoublingDown;
        Vector3 _tempLookFromLocalPoint = new Vector3(_lookFromLocalPoint.x, _lookFromLocalPoint.y, _lookFromLocalPoint.z);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            _tempLookFromLocalPoint.x = -_lookFromLocalPoint.x; //<mirror cinematic so the AI looks at the field, from its perspective, just like the player>
        }
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + _tempLookFromLocalPoint, _fov, false);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks / 2; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        BurnFlip();
        for (int i = Mathf.RoundToInt(burnFrames * 0.33333333f); i < burnFrames; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        if ((acreEvent == AcreEvents.Redraw) || IsTowerCard) { Redraw_AdditionalFX(); }
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        if (isDoubleDownAllowed) { PromptDoubleDown(); yield break; }
        if (!isDoublingDown) { NewPlayerController.Instance.LookAtField(); }
        isFlippingCinematicComplete = true;
    }
    public void PromptDoubleDown()
    {
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            GameLogic.Instance.GetCurrentAIPlayer().HandleDoubleDown(this);
            return;
        }
        giDoubleDown.gameObject.GetComponentInChildren<GamepadNav>().enabled = true;
        giDoubleDown.enabled = true;
        giDoubleDown.SetFocusState(0, true);
        giDoubleDown.State = UseState.Ready;
        giStand.gameObject.GetComponentInChildren<GamepadNav>().enabled = true;
        giStand.enabled = true;
        giStand.SetFocusState(0, true);
        giStand.State = UseState.Ready;
        giDoubleDown.gameObject.SetActive(true);
        giStand.gameObject.SetActive(true);
        NewPlayerController.Instance.SetInputState_UseOnly();
        Vector3 _tempLookFromLocalPoint = new Vector3(_lookFromLocalPoint.x, _lookFromLocalPoint.y, _lookFromLocalPoint.z);
        if (!GameLogic.Instance.IsPlayersTurn()) { _tempLookFromLocalPoint.x = -_tempLookFromLocalPoint.x; }
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + _tempLookFromLocalPoint, _fov - 5f, false);
    }
    [XtraOps.UnityEventCallback]
    public void CinematicStand()
    {
        giDoubleDown.gameObject.SetActive(false);
        giStand.gameObject.SetActive(false);
        CinematicStand_Async().Forget();
    }
    [XtraOps.UnityEventCallback]
    public void CinematicDoubleDown()
    {
        giDoubleDown.gameObject.SetActive(false);
        giStand.gameObject.SetActive(false);
        CinematicDoubleDown_Async().Forget();
    }
    public int StatusText_ticks { get { return statusText_ticks; } }
    public async UniTask<bool> CinematicBust_Async(string _cardCombo, string _text)
    {
        Debug.Log("CinematicBust_Async(): Called!");
        int tempTicks = statusText_ticks;
        Vector3 _tempLookFromLocalPoint = new Vector3(_lookFromLocalPoint.x, _lookFromLocalPoint.y, _lookFromLocalPoint.z);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            _tempLookFromLocalPoint.x = -_lookFromLocalPoint.x; //<mirror cinematic so the AI looks at the field, from its perspective, just like the player>
        }
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + _tempLookFromLocalPoint, _fov - 10f, false);
        TMPro.TextMeshPro tmp = doubleDownResultText;
        UIShake uiShake = tmp.gameObject.GetComponentInChildren<UIShake>();
        RectTransform rect = tmp.gameObject.GetComponentInChildren<RectTransform>();
        Vector3 tempScale = rect.localScale, tempPos = rect.anchoredPosition3D, tempRot = rect.rotation.eulerAngles;
        (Vector3 tempAmp, Vector3 tempAmpZero) = (uiShake.Amplitude, Vector3.zero);
        rect.localScale = Vector3.one * 0.2f;
        string tmpString = string.Empty;
        tmpString += _cardCombo;
        tmpString += $"\n{_text}";
        tmpString += $"\n0{StrOps.RttSprite("CardUtility2", textGlyphSize, "LiberationSans SDF")}";
        tmp.text = tmpString;
        tmp.color = Color.red;
        rect.anchoredPosition3D = new Vector3(0, 0.002f, 0);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            rect.Rotate(Vector3.forward * -135f, Space.Self);
        }
        tmp.gameObject.SetActive(true);
        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, thudSFX);
        uiShake.StartShake();
        Vector3 stepAmplitude = uiShake.Amplitude * cinematicStandRT_shakeAmpFactor;
        int ticks = MathOps.TakeAway(ref tempTicks, tempTicks / 2);
        float elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            uiShake.Amplitude = Vector3.Lerp(stepAmplitude, tempAmpZero, elapsedTicks / (ticks - 1));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        uiShake.StopShake(); //<end shake movement>
        Color initialColor = tmp.color;
        Color targetColor = Color.clear;
        ticks = MathOps.TakeAway(ref tempTicks, tempTicks);
        elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            tmp.color = Color.Lerp(initialColor, targetColor, Ops.ELerpN(0f, 1f, elapsedTicks / (ticks - 1), 0.33333333f));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        tmp.gameObject.SetActive(false);
        rect.localScale = tempScale; //<reset scale>
        rect.anchoredPosition3D = tempPos; //<reset position>
        rect.rotation = Quaternion.Euler(tempRot); //<reset rotation>
        uiShake.Amplitude = tempAmp; //<reset shake amplitude>
        ColorOps.TryParseColorFromHex("#808080", out initialColor);
        tmp.color = initialColor; //<reset text color>
        Debug.Log("CinematicBust_Async(): Returned true!");
        return true;
    }
    public async UniTask<bool> CinematicJackpot_Async(string _cardCombo, string _text, int _payout, byte _sfxIndex)
    {
        int tempTicks = statusText_ticks;
        Vector3 _tempLookFromLocalPoint = new Vector3(_lookFromLocalPoint.x, _lookFromLocalPoint.y, _lookFromLocalPoint.z);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            _tempLookFromLocalPoint.x = -_lookFromLocalPoint.x; //<mirror cinematic so the AI looks at the field, from its perspective, just like the player>
        }
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + _tempLookFromLocalPoint, _fov - 10f, false);
        TMPro.TextMeshPro tmp = doubleDownResultText;
        UIShake uiShake = tmp.gameObject.GetComponentInChildren<UIShake>();
        RectTransform rect = tmp.gameObject.GetComponentInChildren<RectTransform>();
        Vector3 tempScale = rect.localScale, tempPos = rect.anchoredPosition3D, tempRot = rect.rotation.eulerAngles;
        (Vector3 tempAmp, Vector3 tempAmpZero) = (uiShake.Amplitude, Vector3.zero);
        rect.localScale = Vector3.one * 0.2f;
        string tmpString = string.Empty;
        tmpString += $"{_cardCombo}";
        tmpString += $"\n{_text}";
        tmpString += $"\n{_payout}{StrOps.RttSprite("CardUtility2", textGlyphSize, "LiberationSans SDF")}";
        tmp.text = tmpString;
        tmp.color = Color.white;
        rect.anchoredPosition3D = new Vector3(0, 0.002f, 0);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            rect.Rotate(Vector3.forward * -135f, Space.Self);
        }
        tmp.gameObject.SetActive(true);
        switch (_sfxIndex)
        {
            case 1: { sfxDoubleDownCheck.Playback(); }; break;
            case 2: { sfxDoubleDownDouble.Playback(); }; break;
            case 3: { sfxDoubleDownJackpot.Playback(); }; break;
        }
        uiShake.StartShake();
        Vector3 stepAmplitude = uiShake.Amplitude * cinematicStandRT_shakeAmpFactor;
        int ticks = MathOps.TakeAway(ref tempTicks, tempTicks / 2);
        float elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            uiShake.Amplitude = Vector3.Lerp(stepAmplitude, tempAmpZero, elapsedTicks / (ticks - 1));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        uiShake.StopShake(); //<end shake movement>
        Color initialColor = tmp.color;
        Color targetColor = Color.clear;
        ticks = MathOps.TakeAway(ref tempTicks, tempTicks);
        elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            tmp.color = Color.Lerp(initialColor, targetColor, Ops.ELerpN(0f, 1f, elapsedTicks / (ticks - 1), 0.33333333f));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        tmp.gameObject.SetActive(false);
        rect.localScale = tempScale; //<reset scale>
        rect.anchoredPosition3D = tempPos; //<reset position>
        rect.rotation = Quaternion.Euler(tempRot); //<reset rotation>
        uiShake.Amplitude = tempAmp; //<reset shake amplitude>
        ColorOps.TryParseColorFromHex("#808080", out initialColor);
        tmp.color = initialColor; //<reset text color>
        Debug.Log("CinematicJackpot_Async(): Returned true!");
        return true;
    }
    static string GetCardCombo(
    AcreEvents card1_type, bool card1_wasStruckByHatchet,
    AcreEvents card2_type, bool card2_wasStruckByHatchet,
    int _textGlyphSize)
    {
        string result = string.Empty;
        result += BraleDor.SH_AcreCard.GetTextGlyphFromCardType((BraleDor.AcreEvent)card1_type, _textGlyphSize);
        if (card1_wasStruckByHatchet) { result += XtraOps.StrOps.RttSprite("CardHatchetPlus2", _textGlyphSize, "LiberationSans SDF"); }
        if (card2_type != AcreEvents.Null) { result += "+"; }
        result += BraleDor.SH_AcreCard.GetTextGlyphFromCardType((BraleDor.AcreEvent)card2_type, _textGlyphSize);
        if (card2_wasStruckByHatchet) { result += XtraOps.StrOps.RttSprite("CardHatchetPlus2", _textGlyphSize, "LiberationSans SDF"); }
        return result;
    }
    public async UniTask<bool> CinematicStand_Async()
    {
        int tempTicks = statusText_ticks;
        await sfxStand.AudioSFX.LoadAudioClip_Async();
        sfxStand.Playback();
        Vector3 _tempLookFromLocalPoint = new Vector3(_lookFromLocalPoint.x, _lookFromLocalPoint.y, _lookFromLocalPoint.z);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            _tempLookFromLocalPoint.x = -_lookFromLocalPoint.x; //<mirror cinematic so the AI looks at the field, from its perspective, just like the player>
        }
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + _tempLookFromLocalPoint, _fov - 10f, false);
        TMPro.TextMeshPro tmp = doubleDownResultText;
        UIShake uiShake = tmp.gameObject.GetComponentInChildren<UIShake>();
        RectTransform rect = tmp.gameObject.GetComponentInChildren<RectTransform>();
        Vector3 tempScale = rect.localScale, tempPos = rect.anchoredPosition3D, tempRot = rect.rotation.eulerAngles;
        (Vector3 tempAmp, Vector3 tempAmpZero) = (uiShake.Amplitude, Vector3.zero);
        rect.localScale = Vector3.one * 0.2f;
        tmp.text = LK_DoubleDown_Stand.GetLocalizedString("STAND", true, true);
        tmp.color = Color.white;
        rect.anchoredPosition3D = new Vector3(0, 0.002f, 0);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            rect.Rotate(Vector3.forward * -135f, Space.Self);
        }
        tmp.gameObject.SetActive(true);
        uiShake.StartShake();
        Vector3 stepAmplitude = uiShake.Amplitude * cinematicStandRT_shakeAmpFactor;
        int ticks = MathOps.TakeAway(ref tempTicks, tempTicks / 2);
        float elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            uiShake.Amplitude = Vector3.Lerp(stepAmplitude, tempAmpZero, elapsedTicks / (ticks - 1));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        uiShake.StopShake(); //<end shake movement>
        Color initialColor = tmp.color;
        Color targetColor = Color.clear;
        ticks = MathOps.TakeAway(ref tempTicks, tempTicks);
        elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            tmp.color = Color.Lerp(initialColor, targetColor, Ops.ELerpN(0f, 1f, elapsedTicks / (ticks - 1), 0.33333333f));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        tmp.gameObject.SetActive(false);
        rect.localScale = tempScale; //<reset scale>
        rect.anchoredPosition3D = tempPos; //<reset position>
        rect.rotation = Quaternion.Euler(tempRot); //<reset rotation>
        uiShake.Amplitude = tempAmp; //<reset shake amplitude>
        ColorOps.TryParseColorFromHex("#FFFFFF", out initialColor);
        tmp.color = initialColor; //<reset text color>
        NewPlayerController.Instance.LookAtField();
        ExecuteEffect();
        isFlippingCinematicComplete = true;
        return true;
    }
    public async UniTask<bool> CinematicDoubleDown_Async()
    {
        int tempTicks = statusText_ticks;
        await sfxDoubleDown.AudioSFX.LoadAudioClip_Async();
        sfxDoubleDown.Playback();
        Vector3 _tempLookFromLocalPoint = new Vector3(_lookFromLocalPoint.x, _lookFromLocalPoint.y, _lookFromLocalPoint.z);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            _tempLookFromLocalPoint.x = -_lookFromLocalPoint.x; //<mirror cinematic so the AI looks at the field, from its perspective, just like the player>
        }
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + _tempLookFromLocalPoint, _fov - 10f, false);
        TMPro.TextMeshPro tmp = doubleDownResultText;
        UIShake uiShake = tmp.gameObject.GetComponentInChildren<UIShake>();
        RectTransform rect = tmp.gameObject.GetComponentInChildren<RectTransform>();
        Vector3 tempScale = rect.localScale, tempPos = rect.anchoredPosition3D, tempRot = rect.rotation.eulerAngles;
        (Vector3 tempAmp, Vector3 tempAmpZero) = (uiShake.Amplitude, Vector3.zero);
        rect.localScale = Vector3.one * 0.2f;
        tmp.text = LK_DoubleDown_DoubleDown.GetLocalizedString("DOUBLE\nDOWN!", true, true);
        tmp.color = Color.red;
        rect.anchoredPosition3D = new Vector3(0, 0.002f, 0);
        if (!GameLogic.Instance.IsPlayersTurn())
        {
            rect.Rotate(Vector3.forward * -135f, Space.Self);
        }
        tmp.gameObject.SetActive(true);
        uiShake.StartShake();
        Vector3 stepAmplitude = uiShake.Amplitude * cinematicStandRT_shakeAmpFactor;
        int ticks = MathOps.TakeAway(ref tempTicks, tempTicks / 2);
        float elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            uiShake.Amplitude = Vector3.Lerp(stepAmplitude, tempAmpZero, elapsedTicks / (ticks - 1));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        uiShake.StopShake(); //<end shake movement>
        Color initialColor = tmp.color;
        Color targetColor = Color.clear;
        ticks = MathOps.TakeAway(ref tempTicks, tempTicks);
        elapsedTicks = 0;
        while (elapsedTicks < ticks)
        {
            tmp.color = Color.Lerp(initialColor, targetColor, Ops.ELerpN(0f, 1f, elapsedTicks / (ticks - 1), 0.33333333f));
            await UniTask.WaitForFixedUpdate();
            elapsedTicks ++;
        }
        tmp.gameObject.SetActive(false);
        rect.localScale = tempScale; //<reset scale>
        rect.anchoredPosition3D = tempPos; //<reset position>
        rect.rotation = Quaternion.Euler(tempRot); //<reset rotation>
        uiShake.Amplitude = tempAmp; //<reset shake amplitude>
        ColorOps.TryParseColorFromHex("#FFFFFF", out initialColor);
        tmp.color = initialColor; //<reset text color>
        NewPlayerController.Instance.LookAtField();
        GameLogic.Instance.NextTurn(false, false);
        GameLogic.Instance.UpdateTurnIndicator("-DOUBLE DOWN-", true, GameLogic.Instance.SfxTurnIndicatorDoubleDown);
        GameLogic.Instance.SetDoubleDownCardInfo(acreEvent, struckByHatchet);
        isFlippingCinematicComplete = true;
        return true;
    }
    public bool IsPeering { get { return isPeering; } }
    public void CinematicPeer()
    {
        StartCoroutine(CinematicPeer_RT());
    }
    IEnumerator CinematicPeer_RT()
    {
        isPeering = true;
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + peer_lookFromLocalPoint, 60f, false);
        UnityEngine.Rendering.Universal.Vignette tempVig; NewPlayerController.Instance.PPVolume.profile.TryGet<UnityEngine.Rendering.Universal.Vignette>(out tempVig);
        tempVig.active = true;
        tempVig.intensity.value = 0f;
        float sirenMusicInitialVol = ZaltaTix.TutorialSequence.Instance.SirenMusic.volume;
        for (int i = 0; i < 25; i++)
        {
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000, 250, i / 24f));
            float eVal = Ops.ELerpN(0f, 1f, i / 24f, 0.33333333f);
            SFXSourcePool.Instance.SetAmgMusicVolume_dB(Mathf.Lerp(0, 5f, eVal));
            ZaltaTix.TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicInitialVol, sirenMusicInitialVol / 2f, i / 24f);
            tempVig.intensity.value = Mathf.Lerp(0, 0.5f, i / 24f);
            yield return YieldOps.FixedUpdate;
        }
        tempVig.intensity.value = 0.5f;
        Vector3 initialPosition = transform.position;
        Quaternion initialRotation = transform.rotation;
        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, peeringSFX,
                                        SFXSourcePool.Instance.AMG_SFXNondiegetic,
                                        volume: 0.5f);
        Vector3 pivotPosition = transform.position - transform.forward * GetComponent<Collider>().bounds.extents.z;
        Quaternion finalRotation = Quaternion.Euler(transform.eulerAngles + peeringRotation); //<according to peering card>
        for (int i = 0; i < 50; i++)
        {
            Ops.InterpolateAroundPoint(transform, pivotPosition, transform.rotation, finalRotation, 0.25f);
            yield return YieldOps.FixedUpdate;
        }
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        for (int i = 0; i < 25; i++)
        {
            Ops.InterpolateAroundPoint(transform, pivotPosition, transform.rotation, initialRotation, 0.25f);
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(250, 22000, i / 24f));
            float eVal = Ops.ELerpN(0f, 1f, i / 24f, 0.01f);
            SFXSourcePool.Instance.SetAmgMusicVolume_dB(Mathf.Lerp(5f, 0, eVal));
            ZaltaTix.TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicInitialVol / 2f, sirenMusicInitialVol, i / 24f);
            tempVig.intensity.value = Mathf.Lerp(0.5f, 0, i / 24f);
            yield return YieldOps.FixedUpdate;
        }
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        tempVig.active = false;
        NewPlayerController.Instance.LookAtField();
        isPeering = false;
    }
    public void AI_CinematicPeer()
    {
        StartCoroutine(AI_CinematicPeer_RT());
    }
    IEnumerator AI_CinematicPeer_RT()
    {
        isPeering = true;
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + peer_lookFromLocalPoint, 60f, false);
        UnityEngine.Rendering.Universal.Vignette tempVig; NewPlayerController.Instance.PPVolume.profile.TryGet<UnityEngine.Rendering.Universal.Vignette>(out tempVig);
        tempVig.active = true;
        tempVig.intensity.value = 0f;
        float sirenMusicInitialVol = ZaltaTix.TutorialSequence.Instance.SirenMusic.volume;
        for (int i = 0; i < 25; i++)
        {
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000, 250, i / 24f));
            float eVal = Ops.ELerpN(0f, 1f, i / 24f, 0.33333333f);
            SFXSourcePool.Instance.SetAmgMusicVolume_dB(Mathf.Lerp(0, 5f, eVal));
            ZaltaTix.TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicInitialVol, sirenMusicInitialVol / 2f, i / 24f);
            tempVig.intensity.value = Mathf.Lerp(0, 0.5f, i / 24f);
            yield return YieldOps.FixedUpdate;
        }
        tempVig.intensity.value = 0.5f;
        Vector3 initialPosition = transform.position;
        Quaternion initialRotation = transform.rotation;
        SFXSourcePool.Instance.SpawnSFX(Vector3.zero, peeringSFX,
                                        SFXSourcePool.Instance.AMG_SFXNondiegetic,
                                        volume: 0.5f);
        Vector3 pivotPosition = transform.position - -transform.forward * GetComponent<Collider>().bounds.extents.z;
        Quaternion finalRotation = Quaternion.Euler(transform.eulerAngles - peeringRotation); //<according to peering card>
        for (int i = 0; i < 50; i++)
        {
            Ops.InterpolateAroundPoint(transform, pivotPosition, transform.rotation, finalRotation, 0.25f);
            yield return YieldOps.FixedUpdate;
        }
        Dialogue.Instance.SayTimeoutHashed(Dialogue.DialogueHash._CF8C5555, 50);
        while (Dialogue.Instance.IsSpeaking)
        {
            yield return YieldOps.FixedUpdate;
        }
        yield return YieldOps.FixedUpdate;
        for (int i = 0; i < 25f; i++)
        {
            Ops.InterpolateAroundPoint(transform, pivotPosition, transform.rotation, initialRotation, 0.25f);
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(250, 22000, i / 24f));
            float eVal = Ops.ELerpN(0f, 1f, i / 24f, 0.01f);
            SFXSourcePool.Instance.SetAmgMusicVolume_dB(Mathf.Lerp(5f, 0, eVal));
            ZaltaTix.TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicInitialVol / 2f, sirenMusicInitialVol, i / 25f);
            tempVig.intensity.value = Mathf.Lerp(0.5f, 0, i / 24f);
            yield return YieldOps.FixedUpdate;
        }
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        tempVig.active = false;
        NewPlayerController.Instance.LookAtField();
        isPeering = false;
    }
    #endregion //AcreCard
    // </class variables>
    // <class functions>
    #region Monobehaviour
    private void FixedUpdate()
    {
        HandleOutline();
    }
    #endregion //Monobehaviour
    // </class functions>
    // </AcreCard>
    public enum AcreEvents : byte { Nothing, Redraw, FoundUtility, GameOver, Victory, Null }
}
