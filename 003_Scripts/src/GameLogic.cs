using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Cysharp.Threading.Tasks;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using QuickOutline;
#endif
using Random = UnityEngine.Random;
using LocalizationManagerRuntime;

using static UnityEngine.Mathf;
using static BraleDor.DebugConsole;
#if UNRESOLVED_USINGS
using static BraleDor.FMath;
using static XtraOps.ForestUtility;
#endif
using static XtraOps.CollectionOps;
using static XtraOps.DebugOps;
using static XtraOps.MathOps;
using static XtraOps.Ops;
using static XtraOps.UniTaskOps;
using static XtraOps.YieldOps;
#if UNRESOLVED_USINGS
using static XtraOps.OpsRandom;
#endif
using static XtraOps.OpsVector3;

using __UnityObject = UnityEngine.Object;
using Object = System.Object;
using ForestFire = BraleDor.ForestFireManager;


using XtraOps;
using XtraOps.Types;
using BraleDor;
using ZaltaTix;

[Outdated("SYNCED")]
public class GameLogic : MonoBehaviour, IForceInitialize {
    #region IForceInit Implementation
    [SerializeField][Header("IForceInitialize")] bool forceInitialize = true;
    bool IForceInitialize.ForceInitialize => forceInitialize;
    bool IForceInitialize.Initialized { get; set; }
    void IForceInitialize.Init() {
        sfxTurnIndicatorActivate.TryPreload();
        sfxTurnIndicatorNext.TryPreload();
        sfxTurnIndicatorGoAgain.TryPreload();
        sfxTurnIndicatorDoubleDown.TryPreload();
    }
    #endregion
    
    
    // public controller (singleton).
    public static GameLogic Instance {get; private set;}

    
    public static Endings Ending { get; set; }

    private CancellationToken ctod_;
    public CancellationToken CTOD {get{
        var _ = ctod_;
        return ctod_;
    }}


    #region SFX Player
    [Header("AudioSFX")]
    [SerializeField] AudioSFX sfxTurnIndicatorActivate;
    [SerializeField] AudioSFX sfxTurnIndicatorNext;
    [SerializeField] AudioSFX sfxTurnIndicatorGoAgain;
    [SerializeField] AudioSFX sfxTurnIndicatorDoubleDown;
    public AudioSFX SfxTurnIndicatorGoAgain => sfxTurnIndicatorGoAgain;
    public AudioSFX SfxTurnIndicatorDoubleDown => sfxTurnIndicatorDoubleDown;
    #endregion

    #region Rule Switches
    [UnityEventCallback]
    public bool Rule_AllowStealingCrowbars {
        get => rule_AllowStealingCrowbars;
        set => rule_AllowStealingCrowbars = value;
    }
    [SerializeField][Header("Game Rule Switches")] bool rule_AllowStealingCrowbars = true;
    #endregion

    #region Setup

    [Header("Setup")]
    [SerializeField] Endings d_forceEnding;
    [SerializeField] bool d_setupOnStart;
    public Endings d_ForceEnding { get => d_forceEnding; set => d_forceEnding = value; }
        


    // Card deck reference and properties.
    [SerializeField] CardDeck cardDeck;
    public CardDeck CardDeck {get => cardDeck; }
    #endregion

    #region Player Card Interaction
    [SerializeField] bool materializeAIUtilityDeliveries;

    [SerializeField] AcreCard mostRecentCardFlipped;
    public AcreCard MostRecentCardFlipped => mostRecentCardFlipped;

    [SerializeField] AcreCard secondMostRecentCardFlipped;
    public AcreCard SecondMostRecentCardFlipped => secondMostRecentCardFlipped;

    public void SetMostRecentCardFlipped(AcreCard _acreCard) {
        secondMostRecentCardFlipped = mostRecentCardFlipped;
        mostRecentCardFlipped = _acreCard;
    }
    #endregion

    #region Card Arrangement
    [Tooltip("How many acres along the X and Y axis?")]
    [Header("Card Arrangement")]
    [SerializeField] MatrixSize fieldSize = new MatrixSize(7, 7);
    public MatrixSize FieldSize { get => fieldSize; private set => fieldSize = value; }
    [Tooltip("How far apart is each card?")]
    [SerializeField] Vector2 cardOffset;
    public Vector2 CardOffset => cardOffset;
    [SerializeField] Vector2 fieldOffset;
    [Tooltip("Which direction is the field facing?")]
    [SerializeField] Vector3 fieldRotation;

    [SerializeField][Tooltip("The cards on the field.")] AcreCard[,] fieldCards = new AcreCard[0, 0];
    public AcreCard[,] FieldCards => fieldCards;

    [SerializeField][Tooltip("Where are the cards?")] Vector3[,] cardPositions;

    [Tooltip("Positions of each card that can open the game.\n(Flip without an adjacent fire.)")]
    [SerializeField] MatrixCoordinates[] openingCardPositions;
    public MatrixCoordinates[] OpeningCardPositions { get => openingCardPositions; private set => openingCardPositions = value; }

    [SerializeField] int victoryCardIndex;
    [SerializeField] int gameOverCardIndex;
    [SerializeField] Vector3 graveyardLocalPosition;

    [Tooltip("Each can only flip cards within their respective bounds.\n(Also determines player count.)")]
    [SerializeField] List<Collider> playerFieldBounds;
    #endregion

    #region Gameloop
    [SerializeField] bool ongoingDelivery;

    [SerializeField] TextMeshPro helpText;

    [SerializeField] bool gameSet = false;

    [Tooltip("Invoked when the next turn has started.")]
    public UnityEvent OnNextTurn;

    bool doubleDownCardStruckByHatchet;

    [SerializeField] List<UtilityShelf> utilityShelves;

    [SerializeField] GameObject AIRadioLight;
    [SerializeField] AudioClip sfxRadioCut;

    [SerializeField] AcreEvent doubleDownCardType = AcreEvent.Null;

    [SerializeField] byte[] teamNumbers = new byte[]{ 1, 2 };

    public readonly int LocalClientPlayerNumber = 1;

    #region AI Players
    [Header("AI Players")]
    [SerializeField] AIPlayer[] aIPlayers;

    [SerializeField][Tooltip("Used to pause an AIs turn for events like dialogue sequences.")] bool isTurnStalled;
    #endregion

    #region Game-Ending Sequences
    // Victory
    [Header("Victory Sequence")]
    public UnityEvent OnPlayerVictory;

    // GameOver/Defeat
    [Header("GameOver Sequence")]
    public UnityEvent OnPlayerDefeat;
    #endregion
    #endregion

    #region Debug Options
    [SerializeField] float DEBUG_timescale = 1f;

    [SerializeField][Header("DEBUG OPTIONS:")] bool debugLog = true;
    #endregion

    #region Unity Messages
    private void Awake() {
        TrySetSingleton();

        if (Utility.HeldUtility != null) {
            Utility.HeldUtility.DiscardUtility();
        }
        Utility.ClearHeldUtility();
    }

    private void Start() {
        if (d_setupOnStart) {
            Setup();
        }

        Time.timeScale = Mathf.Clamp(DEBUG_timescale, 0.25f, float.PositiveInfinity);
    }

    private void Log(string _message, GameObject _context = null) {
        if (!debugLog)
            return;

        BraleDor.DebugConsole.Log(GetType(), _message, _context ?? gameObject, true, false, true);
    }
    #endregion
    
    #region Setup Methods

    /// <summary> Sets this <see cref="GameLogic"/> instance as the singleton. </summary>
    public void TrySetSingleton() {
        if (Instance == null) {
            Instance = this;
        } else {
            try {
                Destroy(gameObject.transform.root.gameObject);
            } catch (Exception x) {
                Debug.LogException(x);
            }
        }
    }

    public void Setup() {
        cardDeck.Populate();
        cardDeck.Shuffle();
        DealCards();
        DisableAllFieldCards();
        UpdateAvailableFieldCards();
    }

    // Populates the card arrangement with cards from the deck.
    private void DealCards() {
        // Create matrix of positions.
        cardPositions = GetFieldPositions3D();

        // Declare a new "stack of cards."
        this.fieldCards = new AcreCard[this.cardPositions.GetLength(0), this.cardPositions.GetLength(1)];

        // Caching...
        AcreCard tempAcreCard;

        

        // Put a card in each spot on the field.
        for (int i = 0; i < this.cardPositions.Length; i++) {
            if (IsTowerCardIndex(i))
                continue;

            bool anyNextCardIsAvailable = cardDeck.TryDrawNextUnusedCard(out tempAcreCard, setActive:true);

            if (anyNextCardIsAvailable == false)
                continue;

            PlaceCardOnFieldAtIndex(tempAcreCard, i, true);
        }

        if (cardDeck.TryDrawVictoryCard(out tempAcreCard, setActive:true)) {
            PlaceCardOnFieldAtIndex(tempAcreCard, victoryCardIndex, true);
        }

        if (cardDeck.TryDrawGameOverCard(out tempAcreCard, setActive:true)) {
            PlaceCardOnFieldAtIndex(tempAcreCard, gameOverCardIndex, true);
        }

        PopulateGraveyard();
    }
    
    public void DisableAllFieldCards() {
        for (int i = 0; i < fieldCards.Length; i++) {
            CoordsAtFlatIndex(this.fieldCards, i, out int y, out int x);
            this.fieldCards[y, x].Disable();
        }
    }

    private void PlaceCardOnFieldAtIndex(AcreCard _acreCard, int _flatIndex, bool _assignEvent)
    {
        CoordsAtFlatIndex(this.cardPositions, _flatIndex, out int y, out int x);

        this.fieldCards[y, x] = _acreCard;
        _acreCard.gameObject.transform.position = this.cardPositions[y, x];
        _acreCard.gameObject.transform.Rotate(this.transform.forward * 180);

        _acreCard.StruckByHatchet = false;

        if (_assignEvent) {
            AssignAcreCardEvent(_acreCard);
        }        
    }

    [Unused]
    private void PlaceCardBackIntoDeck(AcreCard _acreCard) {
        ;
    }

    [Unused]
    public void ReplaceCardOnField(AcreCard _acreCard) {
        ;
    }

    public int GetFlatIndexOfFieldCard(AcreCard _acreCard) {
        return FlatIndexOf(fieldCards, _acreCard);
    }

    private void AssignAcreCardEvent(AcreCard _acreCard)
    {
        _acreCard.OnUse.AddListener(OnCardUse);
        _acreCard.OnFlip.AddListener(OnCardFlip);
        
        // Localizes code in the card object.
        _acreCard.OnCreateFireAtFlatIndex.AddListener((int fi) => ForestFire.Instance.StartFireAtFlatIndex(fi));
        _acreCard.OnDestroyFireAtFlatIndex.AddListener((int fi) => ForestFire.Instance.StopFireAtFlatIndex(fi));
    }

    public void OnCardUse() {
        NewPlayerController.Instance.SetInputState_None();
        DisableAllFieldCards();
    }

    public void OnCardFlip() {
        DisableAllFieldCards();
    }
    #endregion
    
    #region Position Calculations

    private Vector2[,] GetFieldPositions2D(MatrixSize _fieldSize, Vector2 _offset) {
        int length = _fieldSize.Columns;
        int height = _fieldSize.Rows;

        var acc = new Vector2[height, length];

        for (int i = 0; i < height; i++) {
            for (int j = 0; j < length; j++) {
                acc[i, j] = new Vector2(j * _offset.x, i * _offset.y) + fieldOffset;
            }
        }

        return acc;
    }

    private Vector3[,] GetFieldPositions3D() {
        Vector3[,] acc;
        
        acc = GetFieldPositions2D(FieldSize, CardOffset).Convert_2DVector2Array_To_2DVector3Array();

        // Calculate a vector I will subtract from position to move card array.
        var offset = new Vector3(
            x: cardOffset.x * (FieldSize.Columns-1) / 2f,
            y: cardOffset.y * (FieldSize.Rows-1) / 2f,
            z: 0
        );

        // Rotate this vector to change how the array will be expanded.
        offset = Quaternion.Euler(fieldRotation) * offset;
        
        // Apply transformation to the matrix.
        acc.Vec3Matrix_ApplyTransformation(
            transform.position - offset,
            fieldRotation
        );

        return acc;
    }
    #endregion

    #region Game Rules and Regulations
    public bool IsTowerCardIndex(int _flatIndex) {
        return (IsVictoryCardIndex(_flatIndex) || IsGameOverCardIndex(_flatIndex));
    }

    public bool IsVictoryCardIndex(int _flatIndex) {
        return _flatIndex == victoryCardIndex;
    }

    public bool IsGameOverCardIndex(int _flatIndex) {
        return _flatIndex == gameOverCardIndex;
    }
    #endregion
    
    #region Gameloop Methods

    public void SetCurrentTurn(int _turn) {
        currentTurn = _turn;
    }

    [SerializeField][Header("Gameloop")] int currentTurn = 1;

    public int CurrentTurnPlayerNumber => currentTurn;

    public bool IsPlayersTurn() { 
        return currentTurn == 1; 
    }

    public bool IsLocalClientsTurn() { 
        return currentTurn == this.LocalClientPlayerNumber;
    }

    private void AdvanceTurn() {
        currentTurn++;
        currentTurn = MathOps.WrapIntValue_(currentTurn, 1, PlayerCount);
    }

    /// <summary> Returns the amount of AIPlayer scripts are set up in AIPlayers (in the inspector). </summary>
    public int PlayerCount => this.AIPlayers.Length;

    public int CurrentPlayerIndex => this.CurrentTurnPlayerNumber-1;

    public int CurrentTeamNumber => this.AIPlayers[this.CurrentPlayerIndex].TeamNumber;

    public bool OngoingDelivery { get => ongoingDelivery; set => ongoingDelivery = value; }

    public bool GameSet { get => gameSet; set => gameSet = value; }

    [SerializeField] Difficulty currentDifficulty = Difficulty.Normal;
    public Difficulty CurrentDifficulty => currentDifficulty;
    public void SetCurrentDifficulty(int _difficulty) {
        currentDifficulty = (Difficulty)(byte)_difficulty;
    }

    public void NextTurn(bool _proceedWithNextPlayer=true, bool _updateTurnIndicator=true) {
        if (_proceedWithNextPlayer) AdvanceTurn();
        TutorialSequence.Instance.CheckFireMusicSequence();

        // Invokes events.
        this.OnNextTurn?.Invoke();
        UpdateAvailableFieldCards();

        
        // Enables player UI if it's their turn, otherwise, disable UI.
        if (IsPlayersTurn()) {
            
            NewPlayerController.Instance.SetInputState_All();

            CutRadio();
            
            // If the player's turn prompt is already showing, the player goes again...
            if (helpText.text.Contains(LocalizationManager.GetLocalizedString("Help Text", "-YOUR TURN-", true)) ||
                helpText.text.Contains(LocalizationManager.GetLocalizedString("Help Text", "-GO AGAIN-", true))) {
                if (_updateTurnIndicator) {
                    UpdateTurnIndicator(
                        "-GO AGAIN-",
                        true,
                        sfxTurnIndicatorGoAgain
                    );
                }
                
            // ...Otherwise, notify player that their turn started.
            } else if (_updateTurnIndicator) {
                UpdateTurnIndicator(
                    "-YOUR TURN-",
                    true,
                    sfxTurnIndicatorNext
                );
            }
            
        } else {
            AIRadioLight.SetActive(true);
            
            if (_updateTurnIndicator) {
                UpdateTurnIndicator("-HOST'S TURN-", false);
            }
            
            // Disables the player UI until the AI has finished it's turn.
            NewPlayerController.Instance.SetInputState_None();
        }

        // If an AI is taking a turn...
        if (IsCurrentPlayerAIPlayer()) {
            // Take AI turn.
            GetCurrentAIPlayer().TakeTurn();
        }
    }

    public void InitializeTurnIndicator(string _content) {
        StartCoroutine(InitializeTurnIndicator_RT(_content));
    }
    private IEnumerator InitializeTurnIndicator_RT(string _content) {
        LocalizationManager.TryGetLocalizedString("Help Text", _content, ref _content);
        helpText.text = _content;
        
        SFXSourcePool.Instance.SpawnSFX(
            helpText.gameObject.transform.position,
            sfxTurnIndicatorActivate
        );

        // Flashes text on and off 15 times every 2 ticks.
        for (int i = 0; i < 15; i++) {
            helpText.gameObject.SetActive(!helpText.gameObject.activeSelf);
            yield return FixedUpdate;
            yield return FixedUpdate;
        }

        helpText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets gameplay text prompt. Argument may be inconsequential in recent years...
    /// </summary>
    public void UpdateTurnIndicator(string _content, bool _playSfx, AudioSFX _asfx = null) {
        StartCoroutine(UpdateTurnIndicator_RT(_content, _playSfx, _asfx));
    }
    IEnumerator UpdateTurnIndicator_RT(string _content, bool _playSfx, AudioSFX _audioSFX = null) {
        LocalizationManager.TryGetLocalizedString("Help Text", _content, ref _content);
        helpText.text = _content;
        helpText.gameObject.SetActive(false);

        for (int i = 0; i < 30; i++) {
            yield return FixedUpdate;
        }

        if (_audioSFX != null) {
            SFXSourcePool.Instance.SpawnSFX(
                helpText.gameObject.transform.position,
                _audioSFX,
                false
            );
        }

        helpText.gameObject.SetActive(true);
    }
    #endregion

    public void SetDoubleDownCardInfo(AcreCard.AcreEvents _type, bool _struckByHatchet) {
        doubleDownCardType = (AcreEvent)_type;
        doubleDownCardStruckByHatchet = _struckByHatchet;
    }

    public void ClearDoubleDownCardInfo() {
        doubleDownCardType = AcreEvent.Null;
        doubleDownCardStruckByHatchet = false;
    }

    public AcreCard.AcreEvents DoubleDownCardType => (AcreCard.AcreEvents)doubleDownCardType;
    public bool IsDoublingDown {
        get {
            switch (doubleDownCardType) {
                case AcreEvent.Blank:
                    return true;
                case AcreEvent.Redraw:
                    return true;
                case AcreEvent.FoundUtility:
                    return true;
                default:
                    return false;
            }
        }
    }

    public bool DoubleDownCard_WasStruckByHatchet => doubleDownCardStruckByHatchet;
    
    #region Utility Delivery (? / Old)

    public UtilityShelf GetCurrentPlayerUtilityShelf() {
        return utilityShelves[currentTurn-1];
    }

    private void CloseAllUtilityShelfSlots() {
        foreach (var shelf in this.utilityShelves) {
            shelf.CloseAllShelfSlots();
        }
    }

    public void DeliverRandomUtilityToPlayer(int _playerNumber) {
        this.utilityShelves[_playerNumber-1].DeliverRandomUtility();
    }

    
    


    public void MaterializeRandomUtilityToPlayer(int _playerNumber) {
        this.utilityShelves[_playerNumber-1].MaterializeRandomUtility();
    }

    public void MaterializeUtilityToPlayer(int _playerNumber, UtilityType _utilityType) {
        this.utilityShelves[_playerNumber-1].MaterializeUtility(_utilityType);
    }

    
    public bool TryGiveUtilityToPlayer(UtilityType _utilityType, byte _playerNumber, out Utility _utility) {
        _utility = null;

        UtilityShelf targetShelf = Instance.GetPlayerNumberUtilityShelf(_playerNumber);
        if (targetShelf.FirstFlatIndexOfEmptyLocker() < 0) {
            LogError(
                GetType(),
                $"\nERROR: Utility shelf has no more room!",
                null
            );
            return false;
        }
        
        // Create instance of requested utility...
        var utilityInstance = targetShelf.GetUtilityPrefab(_utilityType).Instantiate();
            _utility = utilityInstance.GetComponent<Utility>();
        
        // Then try to store it. Parameter teleports utility to slot.
        return targetShelf.TryAddUtilityToFirstEmptyShelfSlotFlatIndex(_utility, true);
    }

    public UtilityShelf GetPlayerNumberUtilityShelf(int _playerNumber) {
        if (_playerNumber < 1 || _playerNumber > Instance.PlayerCount)
            throw new Exception($"GetPlayerNumberUtilityShelf(): _playerNumber was out of bounds!" +
                $"\n    ({nameof(_playerNumber)}: {_playerNumber}, Player Count: {Instance.PlayerCount})");
        else
            return utilityShelves.ElementAt_Catch(_playerNumber-1);
    }

    public void DismissAllLifts() {
        foreach (UtilityShelf utilityShelf in this.utilityShelves) {
            if (utilityShelf.UtilityLiftRef.IsPresent)
                utilityShelf.UtilityLiftRef.Dismiss();      // <-- Tells lift to go back to the bottom shelf.
        }
    }

    public void CutRadio() {
        if (AIRadioLight.activeSelf) {
            SFXSourcePool.Instance.SpawnSFX(AIRadioLight.transform.position, sfxRadioCut);
        }
        AIRadioLight.SetActive(false);
    }
    #endregion

    #region AIPlayer Methods

    public AIPlayer[] AIPlayers => this.aIPlayers;

    public AIPlayer Opponent => aIPlayers[1];

    public AIPlayer GetCurrentAIPlayer() {

        for (int i = 0; i < this.AIPlayers.Length; i++) {
            if (this.CurrentTurnPlayerNumber == this.AIPlayers[i].PlayerNumber) {
                return this.AIPlayers[i];
            }
        }

        throw new Exception("GetCurrentAIPlayer(): No AIPlayer in \"AIPlayers\" is set to move on this turn!");
    }
    
    public AIPlayer GetNextAIPlayer() {
        int nextTurn = this.currentTurn + 1;

        nextTurn = MathOps.WrapIntValue_(nextTurn, 1, this.AIPlayers.Length);

        for (int i = 0; i < this.AIPlayers.Length; i++) {
            if (nextTurn == this.AIPlayers[i].MoveOnTurn) {
                return this.AIPlayers[i];
            }
        }

        throw new Exception("GetOtherAIPlayer(): No AIPlayer in \"AIPlayers\" is set to move on this turn!");
    }

    /// <summary> Normally false. If true, halts the AI Players own logic for turn-taking (for event sequences). </summary>
    public bool IsTurnStalled { get => isTurnStalled; set => isTurnStalled = value; }

    public AIPlayer GetPlayerNumberAIPlayer(int _playerNumber) {
        return this.AIPlayers[_playerNumber - 1];
    }

    public byte[] TeamNumbers { get => teamNumbers; private set => teamNumbers = value; }


    public bool IsPlayerAIPlayer(int _playerNumber) {
        return (_playerNumber != 1);
    }

    public bool IsCurrentPlayerAIPlayer() {
        return IsPlayerAIPlayer(this.CurrentTurnPlayerNumber);
    }


    #endregion

    #region Utility Delivery Funcs & Coroutines
    public void Cinematic_DeliverRandomUtility_Recursive(int _quantity = 1) {
        if (IsPlayersTurn()) {
            if (this.CurrentDifficulty == Difficulty.Pity) {
                this.DeliverUtility_Fast_Recursive(_quantity);
            } else {
                StartCoroutine(Cinematic_PlayerFoundUtility_Recursive_RT(_quantity));
            }
        } else {
            StartCoroutine(Cinematic_AIFoundUtilityMat_Recursive_RT(_quantity));
        }
    }

    private IEnumerator Cinematic_PlayerFoundUtility_Recursive_RT(int _quantity) {
        NewPlayerController.Instance.SetInputState_None();
        
        /// SEQUENCE:
        
        // 0. Check if utility shelf is full.
        var utilityShelf = GetCurrentPlayerUtilityShelf();
        if (utilityShelf.FirstFlatIndexOfEmptyLocker() == -1) {
            FoundUtility_Cleanup();
            yield break;
        }
        
        
        // 1. Focuses camera on utility shelf.
        NewPlayerController.Instance.LookAtUtilityShelf();
        yield return FixedUpdate;
        NewPlayerController.Instance.LookFromCamera(
            NewPlayerController.Instance.UtilityLiftCamera
        );
        NewPlayerController.Instance.LerpPrimaryLight(
            NewPlayerController.Instance.transform
        );

        if (Ops.TryFindObjectByNameRecursive(
                GetCurrentPlayerUtilityShelf().UtilityLiftRef.gameObject,
                "nashcat",
                out GameObject _foundNashcat,   
                isCaseSensitive: true,
                maxDepth: 2
            )
        ) {
            _foundNashcat.SetActive(_quantity > 6);
        }


        // 2. Summons lift. Deposits random utility.
        ongoingDelivery = true;
        DeliverRandomUtilityToPlayer(currentTurn);  // Can only deliver to self.

        
        // 3. Yield until the lift has arrived. (Await Lift);
         
        while (GetCurrentPlayerUtilityShelf().UtilityLiftRef.IsPresent == false) {
            yield return FixedUpdate;
        }        


        // 4. Allow user to take the utility from the shelf.
        NewPlayerController.Instance.SetInputState_UseOnly();


        // 5. Yield until the utility shelf is empty of the new utility.
        while (
            GetCurrentPlayerUtilityShelf().UtilityLiftRef.ShelfSlot.StoredUtility != null
        ) {
            yield return FixedUpdate;
        }

        
        // 6. Focus the camera back onto the utility shelf, as the mech is done inspecting it.
        NewPlayerController.Instance.LookAtUtilityShelf();

        // 7. Wait X seconds for the camera to move onto utility shelf before doing any timing related actions.
            // (Delay lift from coming down, delay "Found Utility" prompt text until mech inspection anim is played, etc.)
        for (int i = 0; i < Instance.CameraLookAwaitTicks; i++) {
            yield return FixedUpdate;
        }

        // 8. Once the utility was taken...
            // a. US[] is empty, so we start sending the lift down.
            // b. Lift deposits happen upon lift arrival.
            // c. Code opens up all shelf slots after all utility is deposited. (Anyone left unobtained will count as discarded).
        while (GetCurrentPlayerUtilityShelf().UtilityLiftRef.IsPresent == true) {
            
            yield return FixedUpdate;
        }
        CloseAllUtilityShelfSlots();



        // 9. As utility was taken from the shelf (canonically), repeat sequence until quantity reaches and/or is <= 0.

        _quantity--;

        if (_quantity > 0) {
            Cinematic_DeliverRandomUtility_Recursive(_quantity);
            yield break;
        }


        // 10. Focus camera back on the main point of view.
        NewPlayerController.Instance.LookAtField();

        // 11. Await camera movement completion.
        for (int i = 0; i < Instance.CameraLookAwaitTicks; i++) {
            ongoingDelivery = true;
            yield return FixedUpdate;
        }
        ongoingDelivery = false;

        
        FoundUtility_Cleanup();

        // ∴ END SEQUENCE.
        yield break;
    }

    private IEnumerator Cinematic_AIFoundUtilityMat_Recursive_RT(int _quantity) { 
        
        // 0. Check if utility shelf is full.
        var utilityShelf = GetCurrentPlayerUtilityShelf();
        if (utilityShelf.FirstFlatIndexOfEmptyLocker() < 0) {
            ongoingDelivery = false;
            FoundUtility_Cleanup();

            yield break;
        }

        AIPlayer currentAIPlayer = this.GetCurrentAIPlayer();
        NewPlayerController.Instance.SetInputState_None();
        NewPlayerController.Instance.LookAtUtilityShelf();

        // Switch-case for utility spawns depending on AI difficulty...
        if (this.GetCurrentAIPlayer().HandicapCheck()) {
            Debug.Log("HANDICAP ACTIVATED.");

            // If there are any enemy crowbars or there are any enemy crowbags AND steals allowed...
            if (
                currentAIPlayer.GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 ||
                (
                        currentAIPlayer.GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 &&
                        rule_AllowStealingCrowbars
                )
            ) {
                MaterializeUtilityToPlayer(
                    currentTurn,
                    X_GetRandom(new UtilityType[] {
                        UtilityType.Crowbar, UtilityType.Crowbar, UtilityType.Arson
                    })
                );

            // If there are no crowbars for AI to use...
            } else {
                MaterializeUtilityToPlayer(
                    currentTurn,
                    X_GetRandom(new UtilityType[] {
                        UtilityType.Crowbar, UtilityType.Arson
                    })
                );
            }

        } else {
            MaterializeRandomUtilityToPlayer(currentTurn);
        }

        GetCurrentAIPlayer().HandleUtilityMaterialization();
        
        // 4. Yield until the AI has taken its utility.
        while (this.ongoingDelivery) {
            yield return FixedUpdate;
        }

        _quantity--;

        
        // 5. If _quantity > 0, repeat sequence. Else, end sequence.
        if (_quantity > 0) {
            Cinematic_DeliverRandomUtility_Recursive(_quantity);
            yield break;
        }

        // 6. Focus camera back on the main point of view.
        NewPlayerController.Instance.LookAtField();

        // 7. Await camera movement completion.
        for (int i = 0; i < cameraLookAwaitTicks; i++) {
            yield return FixedUpdate;
        }


        // ∴ END SEQUENCE.
        FoundUtility_Cleanup();
    }


    // Fastforwards materialization sequence for people who had to wait too long for some reason.
    private void DeliverUtility_Fast_Recursive(int _amount) {
        this.utilityDeliveryAmount = _amount;
        DeliverUtilities_Async().Forget();
    }

    int utilityDeliveryAmount = 4;
    private async UniTaskVoid DeliverUtilities_Async() {
        await Delivery_CallLift_Async((byte)utilityDeliveryAmount);            
        if (Application.isPlaying == false)
            return;

        SpawnUtility_V2();
    }
    private void SpawnUtility_V2() {
        Instance.OngoingDelivery = true;
        GetPlayerNumberUtilityShelf(CurrentTurnPlayerNumber).
            SpawnRandomUtility_Fast();
    }
    

    private async UniTask Delivery_CallLift_Async(byte _counterValue) {
        try {
            NewPlayerController.Instance.SetInputState_None();

            // 0. Get the current utility shelf and its lift.
            var utilityShelf = Instance.GetCurrentPlayerUtilityShelf();
            UtilityLift currentUtilityLift = utilityShelf.UtilityLiftRef;

            // 1. Focuses camera on utility shelf.
            NewPlayerController.Instance.LookAtUtilityShelf();

            if (
                await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)
            )
                return;

            
            // 2. LERP-s any lights to the more "scifi" environment / Nashcat light.
            NewPlayerController.Instance.LookFromCamera(
                NewPlayerController.Instance.UtilityLiftCamera
            );
            NewPlayerController.Instance.LerpPrimaryLight(
                NewPlayerController.Instance.transform
            );
            

            // 3. Boolean event. Nashcat grin is enabled, if the utility being delivered is nice.
            if (Ops.TryFindObjectByNameRecursive(
                GetCurrentPlayerUtilityShelf().UtilityLiftRef.gameObject,
                "nashcat",
                out GameObject _foundNashcat,   
                isCaseSensitive: true,
                maxDepth: 2
            )
            ) {
                _foundNashcat.SetActive(_counterValue > 6);
            }


            // 4. Darken the lift interior and call the lift.
            currentUtilityLift.SetDarkInterior(true);
            currentUtilityLift.Call(false, false, false);
            
            // 5. Await lift arrival.
            while (currentUtilityLift.IsPresent == false) {
                if (
                    await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)
                )
                    return;
            }


            // 6. Open the utility shelf to the player.
            currentUtilityLift.ShelfSlot.Open();


            // 7. Await full openness.
            while (currentUtilityLift.ShelfSlot.IsAjar == false) {
                if (
                    await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)
                )
                    return;
            }
        
        } catch (Exception x) {
            DebugConsole.LogError<GameLogic>($"{x}");
        }
    }

    public async UniTaskVoid OnAllUtilitiesStored_Server() {
        try {
            await AwaitAllUtilitiesStored();
            
            /* If there is utility deliveries remaining, carry out a deposit. */
            utilityDeliveryAmount--;
            if (this.utilityDeliveryAmount > 0) {
                SpawnUtility_V2(); 
                return;
            }
            
            await OnDeliveryFinished_Async();

            /* Otherwise, exit locks. */
            Instance.OngoingDelivery = false;
            while (Instance.OngoingDelivery) {
                if (
                    await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)
                )
                    return;
            }
            FoundUtility_Cleanup();
        
        } catch (Exception x) {
            DebugConsole.LogError<GameLogic>($"{x}");
        }
    }

    private async UniTask AwaitAllUtilitiesStored() {
        try {
            while (Utility.HeldUtility != null) {
                if (
                    await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)
                )
                    return;
            }
        
        } catch (Exception x) {
            DebugConsole.LogError<GameLogic>($"{x}");
        }
    }

    private async UniTask OnDeliveryFinished_Async() {
        try {
            UtilityLift currentUtilityLift = GetPlayerNumberUtilityShelf(CurrentTurnPlayerNumber).
                UtilityLiftRef;
	        currentUtilityLift.ShelfSlot.Close(currentUtilityLift.ShelfSlot.IsLocked);
            
            while (currentUtilityLift.ShelfSlot.IsAjar) {
                if (
                    await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)
                )
                    return;
            }
            NewPlayerController.Instance.LookAtField();

            currentUtilityLift.Dismiss();

            while (currentUtilityLift.IsPresent) {
                if (
                    await Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)
                )
                    return;
            }
        
        } catch (Exception x) {
            DebugConsole.LogError<GameLogic>($"{x}");
        }
    }

    [SerializeField][Tooltip(
        "Number of physics ticks to wait for the camera to look at something. (50Hz)"
    )][Header("Cinematics")] int cameraLookAwaitTicks = 45;
    public int CameraLookAwaitTicks => cameraLookAwaitTicks;

    private void FoundUtility_Cleanup() {
        NextTurn(true);
    }

    #endregion

    public bool IsUtilityLiftPresent => GetCurrentPlayerUtilityShelf().UtilityLiftRef.IsPresent;
    public void SetFieldCardCollision(bool _state) {
        foreach (AcreCard fCard in FieldCards.FlattenArray()) {
            
            Collider _collider = fCard.GetComponent<Collider>();
            
            if (_collider == null) {
                continue;
            }

            _collider.enabled = _state;
        }
    }

    public AcreCard[] GetAllTowerCards() {
        List<AcreCard> acc = new ();

        AcreCard acreCard;
        for (int i = 0; i < fieldCards.Length; i++) {
            CoordsAtFlatIndex(fieldCards, i, out int y, out int x);
            acreCard = fieldCards[y, x];
            if (acreCard.IsTowerCard) { acc.Add(acreCard); }
        }

        return acc.ToArray();
    }

    /// <summary>
    /// Enables @endanged acre cards, but does not disable other cards.
    /// </summary>
    private void EnableEndageredAcreCards() {
        foreach (var acreCard in GetEndageredAcreCards()) {
            acreCard.Enable();
        }
    }

    public AcreCard[] GetEndageredAcreCards() {
        List<AcreCard> acc = new();
        
        AcreCard acreCard;
        for (int i = 0; i < fieldCards.Length; i++) {
            CoordsAtFlatIndex(fieldCards, i, out int y, out int x);
            acreCard = fieldCards[y, x];
            if (acreCard.IsEndangered()) { acc.Add(acreCard); }
        }

        return acc.ToArray();
    }

    /// <summary>
    /// Disables field cards if they are outside the given <see cref="UnityEngine.Bounds"/>.
    /// <para>
    /// Ignores a field card if they are currently requesting utility.
    /// </para>
    /// </summary>
    private void DisableFieldCardsOutsideBounds(Bounds _bounds) {
        AcreCard acreCard;
        for (int i = 0; i < this.fieldCards.Length; i++) {
            CoordsAtFlatIndex(this.fieldCards, i, out int y, out int x);
            acreCard = this.fieldCards[y, x];

            if (acreCard.State == UseState.Requesting) {
                continue;
            }

            if (!_bounds.Contains(acreCard.transform.position)) {
                acreCard.Disable();
            }
        }
    }

    public void UpdateAvailableFieldCards_() {
        DisableAllFieldCards();
        EnableEndageredAcreCards();
        DisableFieldCardsOutsideBounds(playerFieldBounds[currentTurn-1].bounds);
    }

    public void UpdateAvailableFieldCards() {
       
        AcreCard acreCard;

        for (int i = 0; i < graveyard.Count; i++) {
            if (graveyard[i] == null)
                continue;
            
            graveyard[i].Disable();
        }

        for (int i = 0; i < fieldCards.Length; i++) {

            acreCard = fieldCards.GetElementAtFlatIndex(i);   

            if (acreCard.IsCardAllowedToFlip()) { acreCard.Enable(); }
            else { acreCard.Disable(); }
            
        }
    }

    public AcreCard[] GetAvailableFieldCards() {
        this.UpdateAvailableFieldCards();

        List<AcreCard> acc = new();
        
        AcreCard acreCard;
        for (int i = 0; i < fieldCards.Length; i++) {
            CoordsAtFlatIndex(fieldCards, i, out int y, out int x);
            acreCard = fieldCards[y, x];
            if (acreCard.State == UseState.Ready) { acc.Add(acreCard); }
        }

        return acc.ToArray();
    }

    public AcreCard[] GetCurrentPlayerFieldCards() {
        return this.GetFieldCardsWithinDomainOfPlayer(this.CurrentTurnPlayerNumber);
    }

    public AcreCard[] GetFieldCardsWithinDomainOfPlayer(int _playerNumber) {
        Bounds playerBounds = playerFieldBounds[_playerNumber-1].bounds;

        List<AcreCard> fieldCards = new ();

        AcreCard bufAcreCard;   // Buffer.
        for (int i = 0; i < this.fieldCards.Length; i++) {
            bufAcreCard = this.fieldCards.GetElementAtFlatIndex(i);
            if (
                playerBounds.Contains(bufAcreCard.transform.position) &&
                bufAcreCard.IsInGraveyard == false
            ) {
                fieldCards.Add(bufAcreCard);
            }
        }

        return fieldCards.ToArray();
    }


    public int GetBurnedCardCount() {
        int _output = 0;
        for (int i = 0; i < Instance.FieldCards.Length; i++) {
            if (Instance.FieldCards.GetElementAtFlatIndex(i).IsOnFire) {
                _output++;
            }
        }
        return _output;
    }

    public int GetUnburnedCardCount() {
        int _output = 0;

        for (int i = 0; i < Instance.FieldCards.Length; i++) {
            if (!Instance.FieldCards.GetElementAtFlatIndex(i).IsOnFire) {
                _output++;
            }
        }

        return _output;
    }
    #region Graveyard Methods
    
    public bool IsCardInGraveyard(AcreCard _acreCard) {
        return this.graveyard.Contains(_acreCard);
    }

    [SerializeField] List<AcreCard> graveyard = new();
    public AcreCard[] GetGraveyardCards() {
        return this.graveyard.ToArray();
    }


    public Vector3 GraveyardLocalPosition {get=>graveyardLocalPosition;}
    // Called once at the start of the game.
    public void PopulateGraveyard() {

        this.graveyard = new List<AcreCard>();

        // Keep on pulling new cards until the deck is exhausted.
        AcreCard buffer;
        while (cardDeck.TryDrawNextUnusedCard(out buffer, setActive:true)) {
            this.graveyard.Insert(0, buffer);
        }

        foreach (AcreCard acreCard in graveyard) {
            acreCard.transform.Rotate(transform.forward * 180);
            acreCard.Disable();
        }

        UpdateGraveyardPositions(1f);
    }
    
    /// <summary>
    /// <para>Will provide a list of proper positions for graveyard cards.</para>
    /// </summary>
    private Vector3[] GetGraveyardPositions() {
        
        Vector3[] _output = new Vector3[graveyard.Count];


        float stackHeight = (graveyard.Count-1 /* from 0 := 1 */) * cardOffset.y;
        Vector3 location = graveyardLocalPosition + transform.forward * (stackHeight/2);

        Vector3 offset;
        for (int i = 0; i < graveyard.Count; i++) {

            offset = transform.forward * cardOffset.y * (i);
            _output[i] = transform.position + location - offset;

        }                

        return _output;
    }

    // Call (then discard) while lifting a card to make the stack look intentionally displaced.
    public void UpdateGraveyardPositions(float _lerpSpeed=0.25f) {
        Vector3[] tg_positions = GetGraveyardPositions();

        AcreCard _acreCard;
        
        for (int i = 0; i < this.graveyard.Count; i++) {
            _acreCard = this.graveyard[i];
            _acreCard.transform.position = Vector3.Lerp(
                _acreCard.transform.position,
                tg_positions[i],
                _lerpSpeed
            );
        }
    }

    /// <summary>
    /// Uses stock <see cref="GetGraveyardPositions"/><c>()</c> to insert the stack into the list 
    /// at the index closest to it's position in the world.
    /// </summary>
    [Unused] private void InsertStackAtNearestPosition(AcreCard _acreCard) {
        _ = (AcreCard[])graveyard.ToArray().Clone();

        Vector3[] tg_positions = GetGraveyardPositions();

        Vector3 _closest = tg_positions.ClosestPointTo(_acreCard.transform.position);

        int _closestIndex = tg_positions.IndexOf(_closest);

        graveyard.MoveElementToIndex(_acreCard, _closestIndex);

        DrawBoxForTime(tg_positions[_closestIndex], Vector3.one * 0.05f, Quaternion.identity, Color.magenta);
    }

    /// <summary>
    /// Will call <c>UpdateGraveyardPositions</c> repeatedly for the number of ticks you put in (50Hz).
    /// <para>
    /// (Suggestion: Wait ~25 ticks after UseAbilityAndSendDown() is called.)
    /// </para>
    /// </summary>
    public void PersistenlyUpdateGraveyardPositions(int _ticks) {
        StartCoroutine(PersistenlyUpdateGraveyardPositions_RT(_ticks));
    }

    private IEnumerator PersistenlyUpdateGraveyardPositions_RT(int _ticks) {
        for (int i = 0; i < _ticks; i++) {
            UpdateGraveyardPositions();

            yield return FixedUpdate;
        }
    }

    public void ReplaceCardOnField_V2(AcreCard _acreCard, int _ticks = 50) {
        StartCoroutine(ReplaceCardOnField_V2_RT(_acreCard, _ticks));
    }

    private IEnumerator ReplaceCardOnField_V2_RT(AcreCard _acreCard, int _ticks) {
        
        _acreCard.WasUnflipped();

        

        // 1. Grab the replacement card from the REAR of the graveyard list.
        AcreCard replacementCard = graveyard.Last();

        // 2. Remove the replacement card from the graveyard.
        graveyard.Remove(replacementCard);

        // 3. Store rotation data of field acre.
        var    acreCard_targetRot  = _acreCard.transform.rotation *
            Quaternion.Euler(_acreCard.AnimAddRotation);

        // 4. Add acre card to the graveyard.
        int _fieldFlatIndex = FlatIndexOf(fieldCards, _acreCard);
        CoordsAtFlatIndex(fieldCards, _fieldFlatIndex, out int y, out int x);
        fieldCards[y, x] = null;

        graveyard.Insert(0, _acreCard);



        // 5. Get the position for the replacement card in the matrix by the acre card's flat index.
        Vector3 origReplacePos = replacementCard.transform.position;
        PlaceCardOnFieldAtIndex(replacementCard, _fieldFlatIndex, _assignEvent:true);
        replacementCard.transform.Rotate(transform.forward * 180);
        Vector3 replacementCard_fPosition = replacementCard.transform.position;
        replacementCard.transform.position = origReplacePos;

        // 6. When the replacement card touches the spot in the field matrix it belongs...
        for (
            int i = 0;
            i < _ticks/2.0;
            i++
        ) {
            UpdateGraveyardPositions(0.25f);
            _acreCard.transform.position += Vector3.up * 0.01f;
            _acreCard.transform.rotation = Quaternion.Lerp(
                _acreCard.transform.rotation,
                acreCard_targetRot,
                0.25f
            );

            replacementCard.transform.position = Vector3.Lerp(
                replacementCard.transform.position,
                replacementCard_fPosition + Vector3.up * 0.05f,
                0.25f
            );

            yield return FixedUpdate;
        }

        _acreCard.transform.rotation = acreCard_targetRot;
        

        for (
            int i = 0;
            i < _ticks/2.0;
            i++
        ) {
            UpdateGraveyardPositions(0.25f);
            replacementCard.transform.position = Vector3.Lerp(
                replacementCard.transform.position,
                replacementCard_fPosition,
                0.25f
            );

            yield return FixedUpdate;
        }

        replacementCard.transform.position = replacementCard_fPosition;
        
        // Prepares next interactable fields for the player, once the gameboard visibly syncs.
        UpdateAvailableFieldCards();   
    }
    #endregion

    [Serializable]
    public enum Difficulty : byte {
        Fair = 0,
        Normal = 1,
        Pity = 2,
        Custom = 3,
        Orange = 4,
    }

    [Serializable]
    public enum Endings : byte {
        None = 0,
        Victory = 1,
        Defeat_Accept = 2,
        Defeat_Refuse = 3,
    }
}
