/*
 * Runs the title-screen startup and the startup notifications for a MonoBehaviour that also holds
 * many inspector-assigned references used by other sequences. InitializeTitleScreen_RT is the
 * entry path. It waits for an invite check, then CheckNotifications_RT runs up to four
 * notification coroutines in a fixed order, each gated by save flags. After that it sets up the
 * score and difficulty menus and either hands off to an ending-specific title screen or fades in
 * the default one. Deposit methods buffer utility-credit amounts in a static list, which the
 * credits notification later drains. IForceInitialize.Init preloads audio and picks the table
 * material.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using LocalizationManagerRuntime;
using MyBox;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using XtraOps;
using Random = UnityEngine.Random;
using TMPro;
using UnityEngine.UI;
using BraleDor;

namespace ZaltaTix
{
    [Outdated("SYNCED!")]
    public partial class TutorialSequence : MonoBehaviour, IForceInitialize
    {
        #region ADMIN
        /// <summary>
        /// Backing field for the CTOD property, so other code can read the token but not replace
        /// it.
        /// </summary>
        private CancellationToken ctod_;

        /// <summary>
        /// Init deactivates and reactivates only the entries that are active in the hierarchy;
        /// inactive entries are left alone.
        /// </summary>
        [Tooltip("Deactivates then reactivates GameObjects. This is useful for triggering localized assets.")]
        [SerializeField] private GameObject[] reactivateObjects = default;
        [SerializeField]  private AudioSFX sfxTitleMusic = default; 
        [SerializeField]  private AudioSFX sfxSirenMusic = default; 
        [SerializeField]  private AudioSFX sfxUncannyMusic = default;
        [SerializeField]  private AudioSFX cardSlideSFX = default;
        [SerializeField]  private AudioSFX cardCutSFX = default;
        [SerializeField]  private AudioSFX cardRiffleSFX = default; 
        [SerializeField]  private AudioSFX sfxRadioCut = default; 
        [SerializeField]  private AudioSFX deckPickupSFX = default; 
        [SerializeField] private AudioSFX deckPutdownSFX = default;
        [SerializeField]  private AudioSFX pvs_sfxTowerFall = default; 
        [SerializeField]  private AudioSFX pds_sfxFireManBurn = default; 
        [SerializeField]  private AudioSFX pds_sfxVoices = default; 
        [SerializeField]  private AudioSFX pds_sfxDramaticPulse = default; 
        [SerializeField]  private AudioSFX pds_sfxBoom = default; 
        [SerializeField]  private AudioSFX pds_sfxHit = default;
        [SerializeField]  private AudioSFX pds_sfxOwnTowerFall = default;

        /// <summary>
        /// PlaytableBloodSetActive swaps between these two materials on playtableRenderer, so all
        /// three must be assigned before Init runs.
        /// </summary>
        [VInspector.Foldout("INIT - Playtable Blood")]
        [MustBeAssigned]
        [SerializeField] private Material mat_playtableClean = default;
        [MustBeAssigned]
        [SerializeField] private Material mat_playtableBlood = default;
        [MustBeAssigned]
        [SerializeField] private Renderer playtableRenderer = default;
        
        /// <summary>
        /// Static, so it is shared by every instance; SupressEventSystem replaces it and
        /// InitializeTitleScreen_RT cancels it after the fade.
        /// </summary>
        private static CancellationTokenSource supressEventSystem_cts = default;
        
        public static TutorialSequence Instance { get; private set; }
        /// <summary>
        /// Keeps the first instance. Any later instance destroys its entire root hierarchy, not
        /// just its own GameObject.
        /// </summary>
        public void TrySetSingleton()
        {
            if (!Instance) Instance = this;
            else
            {
                try
                {
                    // Any exception from Destroy is logged rather than rethrown, so the caller
                    // carries on.
                    Destroy(gameObject.transform.root.gameObject);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        public CancellationToken CTOD => ctod_;
        
        [Command("TutorialSequence", "CMD_HEADER")]
        private static void CmdHeader() { }
        
        [VInspector.Foldout("INIT - Notifications Check")]
        [MustBeAssigned]
        [SerializeField] private UINotification uiNotification = default;
        #endregion

        #region TITLE SCREEN SEQUENCE
        [VInspector.Foldout("Initialize Title Screen - Main")]
        [SerializeField] private Camera titleCamera = default;
        [SerializeField] private Canvas titleScreenUI = default;
        [SerializeField] private Canvas titleScreenAltUI = default;
        [SerializeField] private Canvas introUI = default; 
        [SerializeField] private Canvas maskUI = default;
        [SerializeField] private AudioSource titleMusic = default;
        [SerializeField] private AudioSource as_clock = default;
        [SerializeField] private GameObject[] cullObjectsOnStart = default;
        /// <summary>
        /// InitializeTitleScreen_RT appends the spawned title music source to this list at runtime.
        /// </summary>
        [SerializeField] private List<AudioSource> stopAudioSourcesOnStart = default;
        [SerializeField] private GameObject socialButtonsSteam = default; 
        [SerializeField] [MustBeAssigned] private TextMeshProUGUI tmpScoreFair = default;
        [SerializeField] [MustBeAssigned] private TextMeshProUGUI tmpScoreNormal = default;
        [SerializeField] [MustBeAssigned] private TextMeshProUGUI tmpScorePity = default;
        [SerializeField] [MustBeAssigned] private TextMeshProUGUI tmpHighScore = default;
        [MustBeAssigned]
        [SerializeField] private TextMeshProUGUI tmpUtilityCredits = default;
        [SerializeField] [MustBeAssigned] private TextMeshProUGUI tmpScoreOnlineVs = default;
        /// <summary>
        /// When false, the Devil's Den unlock notification is never shown.
        /// </summary>
        [SerializeField] private bool devilsDenEnabled = default;
        [SerializeField] [MustBeAssigned] private GameObject devilsDen_btn = default;
        [MustBeAssigned]
        [SerializeField] private GameObject devilsDenLocked_btn = default;
        #endregion
        
        #region TITLE SCREEN - VICTORY
        [MustBeAssigned]
        [SerializeField] [VInspector.Foldout("Victory Card Sequence")] private Canvas victoryUI = default;
        [MustBeAssigned]
        [SerializeField] private TextMeshProUGUI promptContinue = default;
        [MustBeAssigned]
        [SerializeField] private Button steamButton = default;
        [MustBeAssigned]
        [SerializeField] private Button steamButton2 = default;
        #endregion
        
        #region TITLE SCREEN - VICTORY (RETAIL)
        [MustBeAssigned]
        [SerializeField] private Canvas victoryUI_retail = default;
        [MustBeAssigned]
        [SerializeField] private TextMeshProUGUI tmpVictoryRetail = default;
        [SerializeField] [MustBeAssigned] private TextMeshProUGUI tmpVictoryRetail_prompt = default;
        [SerializeField] [MustBeAssigned] private AudioSFX sfxWindDrone = default;
        #endregion

        #region TITLE SCREEN - DEFEAT (ACCEPT)
        [VInspector.Foldout("Initialize Title Screen - Defeat Accept")]
        [SerializeField] private Camera fieldCamera = default;
        [SerializeField] private Camera titleCamera_defeatAccept = default;
        [SerializeField] private AudioSFX sfxVoices = default;
        [SerializeField] private Vector3 titleCamera_defeatAccept_positionOffset = default;
        [SerializeField] private Vector3 titleCamera_defeatAccept_rotationOffset = default;
        [SerializeField] private GameObject fireHatchet = default;
        #endregion

        #region TITLE SCREEN - DEFEAT (REFUSE)
        [VInspector.Foldout("Initialize Title Screen - Defeat Refuse")]
        [SerializeField] private Camera titleCameraAlt = default;
        /// <summary>
        /// Private and not serialized; its value is set outside the code shown here.
        /// </summary>
        private AudioSource sirenMusicInstance;
        #endregion
                
        #region TITLE SCREEN - VICTORY
        [VInspector.Foldout("Initialize Title Screen - Victory")]
        [SerializeField] private Camera titleCamera_victory = default;
        [SerializeField] private GameObject titleScreenVictory_setPiece = default;
        private GameObject titleScreenVictory_setPiece_instance;
        [SerializeField] private AudioSFX sfxTitleMusicAlt = default; 
        [SerializeField] private AudioSFX sfxtitleMusicAltAmbience = default; 
        [SerializeField] private Light mainLight = default;
        [SerializeField] private Vector3 mainLightRotation = default;
        [SerializeField] private GameObject refForest = default;
        [SerializeField] private Material mat_roadSignBloody = default;
        [SerializeField] private AudioSFX sfxBoom = default;
        [SerializeField] private GameObject tRedEye = default;
        [SerializeField] private TextMeshProUGUI intro_promptContinue = default;
        #endregion
        
        public UnityEvent OnStartMultiplayer_RT_End = default;
        
        #region TUTORIAL BACKDROP SEQUENCE
        [VInspector.Foldout("Tutorial UI Prompt Sequence")]
        [SerializeField] 
        [MustBeAssigned]
        private Canvas tutorialPromptUI = default;

        [SerializeField] 
        [MustBeAssigned]
        private Image mouseTutorial = default;

        [SerializeField] 
        [MustBeAssigned]
        private TextMeshProUGUI mouseTutorialTMP = default;

        [SerializeField] 
        private string mouseTutorialTextContent = default;

        [SerializeField]
        private InputActionGlyphsTable inputActionGlyphsTable;
        #endregion
        
        #region TUTORIAL SEQUENCE
        [VInspector.Foldout("Tutorial Sequence")]
        [SerializeField] private bool forceAltTutorial = default;
        [SerializeField] private bool story_skipopening = default;
        [SerializeField] private bool d_noWelcome = default;
        [SerializeField] private Dialogue dialogueInstance = default;
        [SerializeField] private GameObject radioLightRef = default;
        private AudioSource uncannyMusic;
        private CinematicRig otherCinematicRig;
        #endregion

        #region TUTORIAL SEQUENCE - CutShuffle
        [MustBeAssigned]
        [SerializeField] [VInspector.Foldout("Tutorial Sequence - CutShuffle Sequence")] private GameObject tableTrigger = default;
        [MustBeAssigned]
        [SerializeField] private GameObject prop_tableDeck = default;
        [ReadOnly]
        [SerializeField] private int shuffleCount = default;
        [ReadOnly]
        [SerializeField] private int timeout = default;
        [SerializeField] [MustBeAssigned] private GameObject btn_cutShuffleDone = default;
        #endregion

        #region TUTORIAL SEQUENCE - RULES OVERVIEW
        [MustBeAssigned]
        [SerializeField] [VInspector.Foldout("Tutorial Sequence - Rules Overview")] private Transform fireCardTutorial_LookAtPoint = default;
        [MustBeAssigned]
        [SerializeField] private GenericInteractable exampleCard_Redraw = default;
        [MustBeAssigned]
        [SerializeField] private GenericInteractable exampleCard_Utility = default;
        [MustBeAssigned]
        [SerializeField] private GameObject fireExtinguisherRef = default;
        private Coroutine highlightRoutine;
        #endregion

        #region MISC
        [SerializeField]  [VInspector.Foldout("MISC")] private GameObject[] cardStacks = default;
        [VInspector.ReadOnly]
        [SerializeField] private GameObject currentlyHeldStack = default;
        [SerializeField] private int[] collectStackOnFrames = default;
        [SerializeField] private Collider tableCollider = default;
        [SerializeField] private int[] dealStackOnFrames = default;
        #endregion
        
        #region SHOP SEQUENCE
        [MustBeAssigned]
        [SerializeField] [VInspector.Foldout("Shop Sequence")] private ShopDeck shopDeck = default;
        #endregion

        #region SIREN SEQUENCE
        [SerializeField] [VInspector.Foldout("Siren Sequence")] private AudioSource sirenMusic = default;
        [SerializeField] private AudioClip peeringSFX = default;
        [SerializeField] private AudioSFX sfxEAS = default; 
        [SerializeField] private AudioSFX sfxStab3 = default; 
        [SerializeField] private bool lowBatterySeq_englishOnly = default;
        [ReadOnly]
        [SerializeField] private int lostFocusTime = default;
        [SerializeField] private bool lostFocusSeq_englishOnly = default;
        [SerializeField] private AudioSFX voicesSFX = default;
        
        /// <summary>
        /// Static like supressEventSystem_cts, so a single token source is shared by all instances.
        /// </summary>
        private static CancellationTokenSource lostFocusUpdateTimeLoop_cts = default;
        private Coroutine lostFocusRoutine;
        #endregion

        #region SEQUENCE 03D - SPEND DOUBLEDOWN
        [SerializeField] [VInspector.Foldout("Event - Hatchet on Host")] private bool EventFlag_HatchetOnHost = default;
        #endregion
        
        #region SEQUENCE 03E - INSPECT CLIPBOARD
        [SerializeField] [VInspector.Foldout("Event - Spyglass on Host")] private bool EventFlag_SpyglassOnHost = default;
        [SerializeField] private bool spyglassOnHostEvent_englishOnly = default;
        [XtraOps.CachedResult]
        private GenericInteractable hostGI = default;
        private CancellationTokenSource EventCheck_HostEventTrigger_cts = default;
        #endregion
        
        #region SEQUENCE 04A - FINAL PHASE MUSIC
        [SerializeField] [VInspector.Foldout("Final Phase Music Sequence")] private AudioSFX finalPhaseMusic = default;
        #endregion

        #region SEQUENCE 5.1 - PLAYER VICTORY SEQUENCE
        [SerializeField] [VInspector.Foldout("Player Victory Sequence")] private Material pds_burnerMat = default;
        [SerializeField] private Vector3 pds_cam1LookAtPoint = default;
        [SerializeField] private Vector3 pds_cam1LookFromPoint = default;
        [SerializeField] private ParticleSystem pds_embersVFX = default;
        [SerializeField] private float pds_startingBurnProgress = default;
        [SerializeField] private float pds_burnProgressStart = default;
        [SerializeField] private float pds_burnProgressDuration = default;
        [SerializeField] private Vector3 pvs_cam2LookAtPoint = default;
        [SerializeField] private Vector3 pvs_cam2LookFromPoint = default;
        [SerializeField] private AudioSFX sfxTurnIndicatorVictory = default;
        [SerializeField] private GameObject pds_opponentTower = default; 
        [SerializeField] private Vector3 pds_oppTower_gravity = default; 
        private Vector3 pds_oppTowerInitialPosition = default;
        #endregion
        
        #region SEQUENCE  5.2 - PLAYER DEFEAT SEQUENCE
        [VInspector.Foldout("Player Defeat Sequence")]
        [SerializeField] private Vector3 pds_cam2LookAtPoint = default;
        [SerializeField] private Vector3 pds_cam2LookFromPoint = default;
        [SerializeField] private AudioSFX sfxTurnIndicatorDefeat = default;
        [SerializeField] private AudioSFX sfxStab4 = default;
        [SerializeField] private GenericInteractable gi_acceptDealTrigger = default;
        [SerializeField] private GenericInteractable gi_attackTheHostTrigger = default;
        [SerializeField] private GameObject hatchetRef = default;
        [SerializeField] private AudioSource as_dramaticPulse = default;

        #endregion
        
        #region FEATURE SPECIFIC - SETUP DOUBLEDOWN CLIPBOARD
        [VInspector.Foldout("Setup DoubleDown Clipboard")] private bool fo_sddc = default;
        [MustBeAssigned]
        [SerializeField] private GenericInteractable giClipboard = default;
        [VInspector.EndFoldout] private bool efo_sddc = default;
        #endregion
        
        #region DEBUG
        [Tooltip("When set, the game will play the quick version of each sequence.")]
        [SerializeField] private bool d_isVeteran = default;
        #endregion

        #region FORCE INITIALIZATION

        /// <summary>
        /// Initialized starts false; the interface's caller reads and sets it, this class does not.
        /// </summary>
        bool IForceInitialize.ForceInitialize => forceInitialize;
        bool IForceInitialize.Initialized { get; set; } = false;
        
        /// <summary>
        /// Logs, starts the reactivation pass without awaiting it, preloads the listed clips, and
        /// then picks the table material. The material depends only on whether the stored ending is
        /// Defeat_Accept.
        /// </summary>
        void IForceInitialize.Init()
        {
            Log($"{nameof(IForceInitialize.Init)}()", null);
            // Forget() is used, so Init returns before the objects are reactivated; they come back
            // one FixedUpdate later.
            ReactivateObjects_Async().Forget();
            sfxTitleMusic.TryPreload();
            sfxSirenMusic.TryPreload();
            sfxUncannyMusic.TryPreload();
            cardSlideSFX.TryPreload();
            cardCutSFX.TryPreload();
            cardRiffleSFX.TryPreload();
            sfxRadioCut.TryPreload();
            deckPickupSFX.TryPreload();
            deckPutdownSFX.TryPreload();
            pvs_sfxTowerFall.TryPreload();
            pds_sfxFireManBurn.TryPreload();
            sfxTurnIndicatorDefeat.TryPreload();
            sfxTurnIndicatorVictory.TryPreload();
            pds_sfxVoices.TryPreload();
            pds_sfxDramaticPulse.TryPreload();
            pds_sfxBoom.TryPreload();
            pds_sfxHit.TryPreload();
            pds_sfxOwnTowerFall.TryPreload();
            
            // Blood material for the Defeat_Accept ending, clean material for every other ending.
            PlaytableBloodSetActive(GameLogic.Ending == GameLogic.Endings.Defeat_Accept);
        }

        /// <summary>
        /// Records which listed objects are active and deactivates them. It waits one FixedUpdate
        /// and then reactivates exactly those objects, so each one gets a fresh disable/enable
        /// cycle.
        /// </summary>
        private async UniTaskVoid ReactivateObjects_Async()
        {
            List<GameObject> activeObjects = new List<GameObject>();
            foreach (var g in reactivateObjects)
            {
                if (g.activeInHierarchy)
                {
                    activeObjects.Add(g);
                    g.SetActive(false);
                }
            }

            // Without this yield, both loops would run in the same frame.
            await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            foreach (var r in activeObjects)
            {
                r.SetActive(true);
            }
        }
        #endregion
        
        #region FEATURE SPECIFIC - PREVENT NESTED SEQUENCE BUG
        /// <summary>
        /// ClearOngoingSequence resets the field to string.Empty, and this property reads that
        /// value as no sequence running.
        /// </summary>
        public bool AnyOngoingSequence => ongoingSequence != string.Empty;
        private void ClearOngoingSequence() => ongoingSequence = string.Empty;
        /// <summary>
        /// Does not block a second sequence: it logs a warning with both names and then the new
        /// name replaces the old one.
        /// </summary>
        private void DeclareOngoingSequence(string _name)
        {
            if (AnyOngoingSequence)
            {
                DebugConsole.LogWarning(typeof(TutorialSequence),
                    $"[WARNING] " +
                    $"{nameof(DeclareOngoingSequence)}() was called in the middle on an ongoing sequence! " +
                    $"Current sequence alias will be overwritten.\n" +
                    $"    ongoingSequence: {ongoingSequence}\n" +
                    $"    _name: {_name}");
            }
            ongoingSequence = _name;
        }
        #endregion

        #region EVENT SYSTEM SUPPRESSION
        /// <summary>
        /// Replaces the static token source through UniTaskOps.ReplaceCTS and starts a fresh
        /// clearing loop on its token.
        /// </summary>
        public void SupressEventSystem()
        {
            UniTaskOps.ReplaceCTS(ref supressEventSystem_cts, this);
            SupressEventSystem_Async(supressEventSystem_cts.Token).Forget();
        }

        /// <summary>
        /// Each Update it clears the EventSystem's selected object unless the debug console is
        /// open. It stops when the token is cancelled or when Yield_WhileAlive returns true.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        private async UniTaskVoid SupressEventSystem_Async(CancellationToken _token)
        {
            try
            {
                while (!_token.IsCancellationRequested)
                {
                    // Skipped while the debug console is active, so the console keeps its
                    // selection.
                    if (!DebugConsole.IsActive) EventSystem.current.SetSelectedGameObject(null);
                    if (await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.Update, false)) return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"{ex}");
            }
        }
        #endregion

        #region PLAYTABLE BLOOD
        private void PlaytableBloodSetActive(bool _active)
        {
            playtableRenderer.material = _active ? mat_playtableBlood : mat_playtableClean;
        }
        #endregion
        
        #region NOTIFICATIONS
        /// <summary>
        /// Shows the notification canvas and hides the blackout's parent for one frame. It then
        /// stops all SFX, reloads audio settings, and calls the three volume setters with -1000.
        /// Next it waits on each notification check in order. Afterwards it turns the blackout back
        /// on as opaque black before hiding the notification UI, so the screen stays black, and
        /// finally reloads audio settings again.
        /// </summary>
        private IEnumerator CheckNotifications_RT()
        {
            uiNotification.gameObject.SetActive(true);
            
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(false);
            yield return null;
            
            SFXSourcePool.Instance.StopAllSFX();
            SFXSourcePool.Instance.LoadAudioSettings(null);
            SFXSourcePool.Instance.SetAmgMusicVolume_Linear(-1000f);
            SFXSourcePool.Instance.SetAmgSfxDiegeticVolume_Linear(-1000f);
            SFXSourcePool.Instance.SetAmgSfxDiegeticBoostedVolume_Linear(-1000f);
            
            // The four checks run one after another; each waits for the previous one to finish,
            // and each may end at once if its gates fail.
            yield return StartCoroutine(CheckNotif_UnlockedPityMode_RT());
            yield return StartCoroutine(CheckNotif_UnlockedDevilsDen_RT());
            yield return StartCoroutine(CheckNotif_PityModeLevelIncrease_RT());
            yield return StartCoroutine(CheckNotif_UtilityCreditsScore_RT());
            
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            NewPlayerController.Instance.ImgBlackout.color = Color.black;
            yield return null;
            
            uiNotification.gameObject.SetActive(false);
            yield return null;
            
            SFXSourcePool.Instance.LoadAudioSettings(null);
        }

        /// <summary>
        /// Returns the Coroutine so InitializeTitleScreen_RT can yield on it until all
        /// notifications are done.
        /// </summary>
        public Coroutine CheckNotifications() => StartCoroutine(CheckNotifications_RT());

        /// <summary>
        /// Needs at least one solo Normal game taken and the shown flag still unset. The flag is
        /// saved only after the notification finishes, so it appears once.
        /// </summary>
        private IEnumerator CheckNotif_UnlockedPityMode_RT()
        {
            if (SaveData.Instance.Solo_Normal_GamesTaken < 1) yield break;
            if (SaveData.Instance.NotifShown_PityModeUnlocked) yield break;

            var audioClip = Resources.Load<AudioClip>("sounds/stab3");
            string localizedContent = LK_StartupNotif_PityModeUnlocked.GetLocalizedString(
                "<color=#FF0000>PITY MODE</color> is now available.",
                true,
                true);

            uiNotification.SetBackground(1);
            yield return StartCoroutine(uiNotification.ShowNotification_RT(localizedContent, audioClip));
            
            SaveData.Instance.NotifShown_PityModeUnlocked = true;
            SaveData.Save();

            // The clip is loaded from Resources for this notification only; its audio data is
            // unloaded once the notification coroutine completes.
            audioClip.UnloadAudioData();
        }
        
        /// <summary>
        /// Three gates must pass in order: the feature is enabled on this component, the save
        /// records a rejected final deal, and the notification has not been shown yet.
        /// </summary>
        private IEnumerator CheckNotif_UnlockedDevilsDen_RT()
        {
            if (!devilsDenEnabled) yield break;
            if (!SaveData.Instance.Solo_RejectedFinalDeal) yield break;
            if (SaveData.Instance.NotifShown_DevilsDenUnlocked) yield break;

            var audioClip = Resources.Load<AudioClip>("sounds/stab3");
            string localizedContent = LK_StartupNotif_DevilsDenUnlocked.GetLocalizedString(
                "<color=#9900ff>DEVIL'S DEN</color> is now available.",
                true,
                true);

            uiNotification.SetBackground(0);
            yield return StartCoroutine(uiNotification.ShowNotification_RT(localizedContent, audioClip));
            
            SaveData.Instance.NotifShown_DevilsDenUnlocked = true;
            SaveData.Save();
            
            audioClip.UnloadAudioData();
        }
        
        /// <summary>
        /// Shows the level text only when progress is between 1 and 100 inclusive. The shown flag
        /// is set and saved after the if block, so the check runs at most once even when nothing is
        /// displayed.
        /// </summary>
        private IEnumerator CheckNotif_PityModeLevelIncrease_RT()
        {
            if (SaveData.Instance.NotifShown_PityModeLevelIncrease) yield break;

            // Progress is pity games taken times pityModeLevelScale. For example, a scale of 10
            // with 3 games gives 30, which passes the range check and is shown as 30%.
            float progress = SaveData.Instance.Solo_Pity_GamesTaken * pityModeLevelScale;
            if (!(progress > 100f) && !(progress < 1f))
            {
                var audioClip = Resources.Load<AudioClip>("sounds/stab3");
                string localizedContent = LK_StartupNotif_PityModeLvIncrease.GetLocalizedString(
                    "<color=#FF0000>PITY MODE</color> level is now increased:",
                    true,
                    true);
                
                // Recomputes the same product and rounds it to a whole percent for display.
                int roundedPercent = MathOps.RoundToInt(SaveData.Instance.Solo_Pity_GamesTaken * pityModeLevelScale);
                localizedContent += $" <color=#FF0000>{roundedPercent}%</color>";
                
                uiNotification.SetBackground(1);
                yield return StartCoroutine(uiNotification.ShowNotification_RT(localizedContent, audioClip));
                
                audioClip.UnloadAudioData();
            }

            SaveData.Instance.NotifShown_PityModeLevelIncrease = true;
            SaveData.Save();
        }
        
        #region UCS
        /// <summary>
        /// Buffers one deposit entry in the static list. Entries accumulate until
        /// CheckNotif_UtilityCreditsScore_RT drains them.
        /// </summary>
        public static void Notif_UCS_BufferDepositInfo(int _amount, string _prefix, string _postfix) => s_NotifUtilityCreditsScoreDepositBuffer.Add(new UIScoreCounter.DepositInfo(_amount, _prefix, _postfix));
        /// <summary>
        /// Sums the amounts in the buffer; an empty buffer gives 0.
        /// </summary>
        public static int GetUtilityCreditScore() => s_NotifUtilityCreditsScoreDepositBuffer.Sum(dih => dih.amount);
        /// <summary>
        /// If the notification was already shown, it just empties the buffer. Otherwise the counter
        /// starts from the saved credits minus the buffered amounts and receives the buffered
        /// entries to show. The flag is then set and saved.
        /// </summary>
        private IEnumerator CheckNotif_UtilityCreditsScore_RT()
        {
            if (SaveData.Instance.NotifShown_UtilityCreditsScore)
            {
                // Cleared here so deposits from this game do not carry over into a later
                // notification.
                s_NotifUtilityCreditsScoreDepositBuffer.Clear();
                yield break;
            }
            
            int notifScore = GetUtilityCreditScore();
            // For example, 50 saved credits with buffered deposits of 3 and 2 gives a starting
            // display of 45.
            int scoreToDisplay = SaveData.Instance.UtilityCredits - notifScore;
            // ToList makes a new list, so the counter keeps its entries when the static buffer is
            // cleared on the next line.
            uiNotification.UIScoreCounter.DepositInfoBuffer = s_NotifUtilityCreditsScoreDepositBuffer.ToList();
            s_NotifUtilityCreditsScoreDepositBuffer.Clear();
            
            uiNotification.UIScoreCounter.SetPrefix(String.Empty);
            uiNotification.UIScoreCounter.SetPostfix($"{StrOps.RttSprite("CardUtility2", 150, "LiberationSans SDF")}");
            // The counter is forced to 0 before ShowNotif_ScoreCounter2_RT receives the starting
            // value.
            uiNotification.UIScoreCounter.SetScoreForceUpdate(0);
            uiNotification.SetBackground(0);
            yield return StartCoroutine(uiNotification.ShowNotif_ScoreCounter2_RT(scoreToDisplay, true));
            
            s_NotifUtilityCreditsScoreDepositBuffer.Clear();
            
            SaveData.Instance.NotifShown_UtilityCreditsScore = true;
            SaveData.Save();
        }

        /// <summary>
        /// Deposits one credit per utility on player 1's shelf, labelled with their sprites joined
        /// by '+'. For example, three utilities deposit 3. An empty shelf deposits nothing.
        /// </summary>
        private void DepositBonusUTCredits()
        {
            Utility[] playerOneUtilities = GameLogic.Instance.GetPlayerNumberUtilityShelf(1).GetUtilities();
            if (playerOneUtilities.Length  < 1) return;
            string content = string.Join("+", playerOneUtilities.Select(ut => SharedUtility.UtilityCardSprite(ut.UtilityTypeSwitch, 150)));
            string tagContent = LK_ScoreCounter_Bonus.GetLocalizedString("BONUS!", true, true);
            Notif_UCS_BufferDepositInfo(playerOneUtilities.Length, $"{content}  <i>{tagContent}</i> (", ")");
        }

        /// <summary>
        /// Counts field cards in the local player's domain that are not on fire and deposits that
        /// count. For example, 4 unburned cards deposit 4 with the label 'x4'. Zero deposits
        /// nothing.
        /// </summary>
        private void DepositBonus_UnburnedCards()
        {
            int bonus = GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(GameLogic.Instance.LocalClientPlayerNumber).Where(x => !x.IsOnFire).Count();
            if (bonus < 1) return;
            string content = StrOps.RttSprite("CardTree", 150, "LiberationSans SDF");
            string tagContent = LK_ScoreCounter_Bonus.GetLocalizedString("BONUS!", true, true);
            Notif_UCS_BufferDepositInfo(bonus, $"{content}x{bonus}  <i>{tagContent}</i> (", ")");
        }
        #endregion
        #endregion
        
        #region STEAM SEQUENCES

        /// <summary>
        /// Returns the Coroutine handle so InitializeTitleScreen_RT can wait for it before showing
        /// notifications.
        /// </summary>
        public Coroutine CheckSteamInvite() => StartCoroutine(new fx(0));

        #endregion

        #region INTRO SEQUENCE
        public Canvas IntroUI => introUI;
        public Canvas MaskUI => maskUI;

        public void InitializeTitleScreen() => StartCoroutine(InitializeTitleScreen_RT());
        /// <summary>
        /// Hides the title UI first and waits for the invite check and then the notifications. Next
        /// it sets up score counters and difficulty menus. Each of the three stored endings
        /// branches to its own title setup and exits early. Otherwise the default title is shown
        /// with music, and the screen fades in from the blackout.
        /// </summary>
        private IEnumerator InitializeTitleScreen_RT()
        {
            titleScreenUI.gameObject.SetActive(false);
            
            yield return CheckSteamInvite();

            yield return CheckNotifications();

            #region INIT SEQUENCE
            Init_ScoreCounters();
            Init_DifficultyMenu_PityMode();
            Init_DifficultyMenu_DevilsDen();
            
            // These ending checks run after the menus are set up, so every branch sees updated
            // score and difficulty UI.
            if (GameLogic.Ending == GameLogic.Endings.Defeat_Accept)
            {
                InitializeTitleScreen_DefeatAccept();
                yield break;
            }
            if (GameLogic.Ending == GameLogic.Endings.Defeat_Refuse)
            {
                InitializeTitleScreen_DefeatRefuse();
                yield break;
            }
            if (GameLogic.Ending == GameLogic.Endings.Victory)
            {
                InitializeTitleScreen_Victory();
                yield break;
            }
            
            #endregion
            
            #region TITLE SCREEN (BRANCH)
            NewPlayerController.Instance.LookAtTitle();
            titleScreenUI.gameObject.SetActive(true);
            NewPlayerController.Instance.SetInputState_None();
            
            // Keeps the UI selection cleared during the fade below; the token is cancelled at the
            // end of this branch.
            SupressEventSystem();
            
            titleMusic = SFXSourcePool.Instance.SpawnSFX(Vector3.zero,
                sfxTitleMusic,
                false,
                false,
                false,
                false,
                false,
                128,
                0f,
                0.3333333f,
                0f,
                AudioRolloffMode.Logarithmic,
                1f,
                500f);
            // The spawned source is appended at runtime, so the list grows by one each time this
            // branch runs.
            stopAudioSourcesOnStart.Add(titleMusic);
            
            // fadein
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(true);
            // Over 60 FixedUpdate steps, i/60 runs from 0 to 59/60. The last step is therefore
            // nearly clear rather than fully clear, and the blackout parent is then deactivated.
            for (int i = 0; i < 60; i++)
            {
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.black, Color.clear, i / 60f);
                yield return YieldOps.FixedUpdate;
            }
            // 30 more FixedUpdate steps pass before the blackout is hidden and selection
            // suppression ends.
            for (int i = 0; i < 30; i++) yield return YieldOps.FixedUpdate;
            
            NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject.SetActive(false);
            
            // Stops the loop started by SupressEventSystem, so UI selection works again once the
            // title is visible.
            supressEventSystem_cts.Cancel();
            yield break;
            #endregion
        }
        
        #region SELSAREX TITLE BUTTONS
        /// <summary>
        /// Goes through the static Instance, so a button on any copy starts the sequence on the
        /// kept singleton.
        /// </summary>
        public void Title_StartGame() => Instance.StartSequence();
        
        [XtraOps.UnityEventCallback]
        public void Title_ExitGame() => XtraOps.Ops.ExitGame();
        #endregion
        #endregion
    }
}
