/*
 * Runs a computer-controlled player for a card-flipping field game in Unity. TakeTurn starts an
 * async routine. It waits out any running turn and any stall, then walks this player's utility
 * shelf and asks a per-type ShouldUse method whether to spend each item. If no item is spent, it
 * picks and flips a field card. These choices draw on SpyglassMemory (cards this player has seen),
 * difficultyConfig (percent rolls and a score handicap) and odds built from deck counts. Each step
 * appends to the decisionRoute trace, which Elaborate logs and clears. Delivery and double-down
 * handlers are public and called from outside.
 */
using System;
using XtraOps;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using OutdatedAttribute = XtraOps.OutdatedAttribute;
using System.Threading;
using Cysharp.Threading.Tasks;
using System.Text;
using UnityEngine;
using MyBox;
using BraleDor;
using UnityEngine.Audio;

namespace ZaltaTix {
    /// <summary>
    /// Each instance has to be listed in GameLogic.Instance.AIPlayers. Its position in that array
    /// sets its player index, its 1-based player number and, unless assigned, its team.
    /// </summary>
    [Outdated("SYNCED")]
    public class AIPlayer : MonoBehaviour
    {
        public AIPlayer() {}

        /// <summary>
        /// CTOD is handed to every await in the turn routine. When an await reports true, the
        /// routine returns at once and leaves the rest of the turn undone.
        /// </summary>
        public CancellationToken CTOD => ctod;
        private CancellationToken ctod;
        /// <summary>
        /// ConditionalAttribute("STRIP") makes the compiler drop every call to ISSUE unless the
        /// STRIP symbol is defined for the build.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("STRIP")]
        static void ISSUE() {}

        #region CSharp Properties
        /// <summary>
        /// A value of -1 means no team was assigned in the inspector. Start then replaces it with
        /// PlayerNumber, which puts each such AI on its own team.
        /// </summary>
        [SerializeField]
        private int teamNumber = -1;
        /// <summary>
        /// Caches the result of GetPlayerIndex. -1 means the lookup has not succeeded yet. Once
        /// set, it is never refreshed, so a later reorder of GameLogic.Instance.AIPlayers leaves it
        /// stale.
        /// </summary>
        [CachedResult] private int getPlayerIndex_c = -1;
        /// <summary>
        /// The first successful call scans AIPlayers by reference and caches the match, so later
        /// calls return at once. A failed scan caches nothing, so the next call scans again.
        /// </summary>
        private int GetPlayerIndex() {
            if (getPlayerIndex_c != -1) {
                return getPlayerIndex_c;
            }
            for (int i = 0; i < GameLogic.Instance.AIPlayers.Length; i++) {
                var aIPlayer = GameLogic.Instance.AIPlayers[i];
                if (aIPlayer == this) {
                    getPlayerIndex_c = i;
                    return getPlayerIndex_c;
                }
            }
            // Every member built on PlayerIndex or PlayerNumber throws this for a player that is
            // not registered. That covers shelf lookups, field domains, logging and Start.
            throw new Exception("This AIPlayer isn't in GameLogic.Instance.AIPlayers!");
        }
        public int PlayerIndex => GetPlayerIndex();
        /// <summary>
        /// The number is one-based: index 0 becomes player 1. GameLogic shelf and domain lookups
        /// are keyed by this number, not by the index.
        /// </summary>
        public int PlayerNumber => GetPlayerIndex() + 1;
        public int TeamNumber => teamNumber;
        public void SetTeamNumber(int _teamNumber) => teamNumber = _teamNumber;
        public byte MoveOnTurn => moveOnTurn; [SerializeField, Header("Opponent AI")] private byte moveOnTurn = 2;
        /// <summary>
        /// Scales how long TakeTurn_Async waits for a turn that is already running. The wait loop
        /// runs 50 × this value iterations, so the default 1 gives 50 yields before it gives up.
        /// </summary>
        [SerializeField] private float awaitTurnTimeout = 1f;
        #endregion CSharp Properties

        #region Unity Properties
        /// <summary>
        /// Presets are picked by index in SetDifficultyPreset: 0 FAIR, 1 NORMAL, 2 PITY.
        /// Clairvoyance, Gamble and Memory values are percents compared with random rolls.
        /// AIFitnessHandicap is compared with GetRelativeScore. With -7 (NORMAL), full sight
        /// switches on once this player's own burned cards outnumber the enemy's by 7 or more.
        /// </summary>
        [SerializeField]
        private BraleDor.AIDifficultyConfig[] aIDifficultyPresets = new BraleDor.AIDifficultyConfig[3]
        {
            #region FAIR Settings:
            new BraleDor.AIDifficultyConfig() 
            { 
                // Gamble values meet a 0–100 roll. Hatchet refuses when the roll is at least
                // Hatchet_Gamble; Arson goes ahead when the roll is below Arson_Gamble. With 50,
                // each passes about half the time. CountCards enables a deck-odds confidence test
                // that runs before the gamble.
                presetName = "FAIR",

                Flip_Clairvoyance = 0,

                Hatchet_Gamble = 50,
                Hatchet_CountCards = true,
                Hatchet_Clairvoyance = 0,

                Memory_Probability = 100,

                Spyglass_Clairvoyance = 0,

                Arson_Gamble = 50,
                Arson_CountCards = true,
                Arson_Clairvoyance = 0,

                AIFitnessHandicap = -127,
            },
            #endregion FAIR Settings
            #region NORMAL Settings:
            new BraleDor.AIDifficultyConfig() 
            { 
                presetName = "NORMAL",

                Flip_Clairvoyance = 0,

                Hatchet_Gamble = 50,
                Hatchet_CountCards = true,
                Hatchet_Clairvoyance = 0,

                Memory_Probability = 100,

                Spyglass_Clairvoyance = 50,

                Arson_Gamble = 50,
                Arson_CountCards = true,
                Arson_Clairvoyance = 0,

                AIFitnessHandicap = -7,
            },
            #endregion NORMAL Settings
            #region PITY Settings:
            new BraleDor.AIDifficultyConfig() 
            { 
                presetName = "PITY",

                Flip_Clairvoyance = 25,

                Hatchet_Gamble = 50,
                Hatchet_CountCards = true,
                Hatchet_Clairvoyance = 25,

                Memory_Probability = 100,

                Spyglass_Clairvoyance = 50,

                Arson_Gamble = 50,
                Arson_CountCards = true,
                Arson_Clairvoyance = 25,

                AIFitnessHandicap = -6,
            },
            #endregion PITY Settings
        };

        /// <summary>
        /// The center of these bounds stands in for this player's own position when a card farthest
        /// from the player is chosen. Start logs an error if it is unassigned.
        /// </summary>
        [SerializeField, Tooltip("Used to define this player's share of the field.")] private Collider fieldBounds;
        /// <summary>
        /// Set true once a turn passes its wait stage. The normal end of a turn clears it, as does
        /// the delivery exit and OnceUtilityFunctionComplete. A second TakeTurn waits on it.
        /// </summary>
        [SerializeField] private bool isTurnInProgress = false;

        [SerializeField, Tooltip("Plays when \"SpyglassMemory\" successfully influences a decision.")] 
        private AudioClip spyglassMemorySFX;
        /// <summary>
        /// Cards this player has seen, together with their AcreEvent, which later choices read as
        /// known. SpyglassMemoryAdmit appends without checks, so destroyed, inactive, burned or
        /// duplicate entries can build up until CleanSpyglassMemory rebuilds the list.
        /// </summary>
        [SerializeField, Header("Difficulty Parameters")]
        private List<AcreCard> SpyglassMemory = new();
        /// <summary>
        /// Live settings read by every decision. SetDifficultyParameters copies a preset into it
        /// field by field. SetDifficultyBoost overwrites only its four clairvoyance values.
        /// </summary>
        [SerializeField] private AIDifficultyConfig difficultyConfig;
        /// <summary>
        /// Holds the last value GetRelativeScore computed. The debug score label reads it, so it
        /// changes only when a decision or the label asks for a new score.
        /// </summary>
        [SerializeField, ReadOnly] private int currentRelativeScore;

        [RangeAttribute(-1, 100), Tooltip("NOTE: \"-1\" Means the AI will always pick an occupied locker.")]
        public float UseCrowbar_Probability = 100;
        /// <summary>
        /// HandleUtilityDelivery_RT appends the names of utility types rejected or swapped away
        /// during a delivery.
        /// </summary>
        private List<string> utilitiesRejected = new List<string>();

        [HeaderAttribute("Animation")]
        [SerializeField] private CinematicRig cinematicRig;
        /// <summary>
        /// TryPlayAnimation and TryPlayAnimation_Async set this false. It turns true only when
        /// TryPlayAnimation_RT sees the new clip finish.
        /// </summary>
        [SerializeField, ReadOnly] private bool isAnimationFinished = false;

        [SerializeField] private XtraOps.DebugOps.DebugSphere debugSphere_OptimizeSelection_Flip;
        /// <summary>
        /// Sets the radius, color and duration of the spheres that OptimizeSelection_Hatchet draws
        /// on each card it keeps.
        /// </summary>
        [SerializeField] private XtraOps.DebugOps.DebugSphere debugSphere_OptimizeSelection_Hatchet;
        [HeaderAttribute("DEBUG OPTIONS:")]
        [SerializeField] private bool debugLog = true;
        /// <summary>
        /// The console commands ai_showmemory and ai_showscore toggle these two flags at runtime.
        /// DebugUpdate reads them every frame.
        /// </summary>
        [SerializeField] private bool d_DrawSpyglassMemory = false;
        [SerializeField] private bool d_DrawRelativeScore = false;
        #endregion Unity Properties

        #region Functions (2019 Spaghetti Code)
        [UnusedAttribute]
        private IEnumerator TakeTurn_RT() { 
            yield break;
        }
        /// <summary>
        /// Starts the async turn without awaiting it, so a caller that runs again before the turn
        /// ends is queued by the isTurnInProgress wait inside. Exceptions are caught inside the
        /// routine, not raised to the caller.
        /// </summary>
        public void TakeTurn() => TakeTurn_Async().Forget();
        /// <summary>
        /// A single trace buffer shared by the turn, inventory, double-down and delivery decisions.
        /// AddElab and the nesting helpers append to it. Elaborate logs it and clears it, so
        /// anything not flushed runs on into the next trace.
        /// </summary>
        private StringBuilder decisionRoute = new StringBuilder();
        /// <summary>
        /// Order of a turn: wait for the previous turn, wait out stalls, face the field, try the
        /// inventory, drop out if a delivery is running, then play the intro, flip one card and
        /// play the outro. isTurnInProgress is set only after the wait, so the wait does not block
        /// on itself.
        /// </summary>
        private async UniTaskVoid TakeTurn_Async() {
            try {
                if (isTurnInProgress) {
                    DebugConsole.LogWarning<AIPlayer>($"{nameof(TakeTurn_Async)}(): Turn is already in progress! Awaiting current turn to complete...", gameObject);
                    // Each iteration yields once and re-checks the flag. When the limit is reached
                    // the loop only logs a warning and the turn goes ahead even though the earlier
                    // one still claims to run.
                    for (int i = 0; i < 50*awaitTurnTimeout; i++) {
                        if (!isTurnInProgress) { break; }
                        if (await UniTaskOps.Yield_WhileAlive(CTOD, this)) { return; }
                        // With awaitTurnTimeout 1 the limit is 50, so i = 49 is the last pass and
                        // the one that logs the timeout.
                        if (i >= 50*awaitTurnTimeout - 1) {
                            DebugConsole.LogWarning<AIPlayer>($"{nameof(TakeTurn_Async)}(): TURN AWAIT TIMED OUT!", gameObject);
                        }
                    }
                }

                // The trace for this turn starts with "P" and the player number. Later AddElab
                // calls append after it with " => ".
                Log($"{nameof(TakeTurn)}()| P{PlayerNumber} is thinking...\n");
                decisionRoute.Append($"P{PlayerNumber}");
                AddElab($"{nameof(TakeTurn_Async)}()");
                ElabNest();
                // Set after the wait loop, so the queued caller and the running turn never both
                // see themselves as the owner of the flag for long.
                isTurnInProgress = true;
                
                // Wait if turn is being stalled...
                while (GameLogic.Instance.IsTurnStalled) {
                    if (await UniTaskOps.Yield_WhileAlive(CTOD, this)) { return; }
                }

                while (GameLogic.Instance.IsTurnStalled) {
                    if (await UniTaskOps.Yield_WhileAlive(CTOD, this)) { return; }
                }

                // Turns the camera to the field, then yields before any decision so the view
                // change can happen first.
                NewPlayerController.Instance.LookAtField();
                if (await UniTaskOps.Yield_WhileAlive(CTOD, this, 25)) { return; }

                // 1. Handle inventory interaction:
                if (TryCheckOwnInventory()) 
                {
                    // A utility was spent. isTurnInProgress stays true here;
                    // OnceUtilityFunctionComplete clears it and starts another TakeTurn if the
                    // turn is not over.
                    ElabReturn();
                    Elaborate();
                    return;
                }            
                ElabNewline();


                // 2. Don't flip cards during a delivery!!!
                if (GameLogic.Instance.OngoingDelivery) {
                    // Without a utility to spend during a delivery, the turn closes the delivery
                    // instead of flipping. It dismisses the current player's lift and every lift,
                    // clears OngoingDelivery and ends the turn state.
                    Log($"AI CANNOT flip a card during a delivery! Closing delivery...");
                    GameLogic.Instance.GetCurrentPlayerUtilityShelf().UtilityLiftRef.Dismiss();
                    GameLogic.Instance.DismissAllLifts();
                    GameLogic.Instance.OngoingDelivery = false;
                    isTurnInProgress = false;
                    Elaborate();
                    return;
                }


                // 3. Inventory considerations exhausted; must flip a card:

                #region Play intro animation
                await CinematicRig.PlayAnimation_AwaitFinish_Async(2);
                #endregion

                // The intro animation await takes no CTOD, so cancellation is checked here before
                // a card is chosen and flipped.
                if (CTOD.IsCancellationRequested) { return; }
                
                // 4. Make a choice & flip a card:
                    AcreCard chosenCard = ChooseCardToFlip();
                    // Use flips the chosen card. The coordinates logged next come from FieldCards,
                    // so the card has to be part of that matrix.
                    chosenCard.Use();
                    AddElab($"chosenCard.Flip({GameLogic.Instance.FieldCards.MatrixCoordinatesOf(chosenCard).ToString("rRcC", null)})");
                    Elaborate();
                    // Wait until the card has finished animating and being logged:
                    while (!chosenCard.IsFlippingCinematicComplete) {
                        if (await UniTaskOps.Yield_WhileAlive(CTOD, this)) { return; }
                    }

                #region Play ending animation/cleanup
                    await CinematicRig.PlayAnimation_AwaitFinish_Async(8);
                    // Go back to idle pose:
                    CinematicRig.PlayAnimation(0);
                    // Look at field unless delivery...
                    if (!GameLogic.Instance.OngoingDelivery) {
                        NewPlayerController.Instance.LookAtField();
                    }
                    #endregion

                // Only this normal path, the delivery exit and OnceUtilityFunctionComplete clear
                // the flag. Other early returns leave it set.
                isTurnInProgress = false;
            }
            catch (Exception e) {
                // Logs the exception and pauses the editor through Debug.Break. Unless cancelled
                // or the game has ended, it waits one yield and starts a fresh turn. If
                // isTurnInProgress was left true, that retry waits out the full timeout first.
                DebugConsole.LogError<AIPlayer>($"{e}");
                UnityEngine.Debug.Break();
                if (UniTaskOps.CheckCancellation(CTOD, this)) { return; }
                if (GameLogic.Ending == GameLogic.Endings.None) {
                    if (await UniTaskOps.Yield_SCT(CTOD)) { return; }
                    TakeTurn();
                }
            }
        }
        public bool TurnInProgress => isTurnInProgress;
        /// <summary>
        /// Picks the card to flip. If the handicap or a Flip_Clairvoyance roll passes, every
        /// available card counts as known; otherwise only SpyglassMemory does.
        /// OptimizeSelection_Flip narrows the set, keeping a spare known utility unless doubling
        /// down, and one card is drawn at random.
        /// </summary>
        private AcreCard ChooseCardToFlip() {
            AddElab($"{nameof(ChooseCardToFlip)}();");
            ElabNest();

            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards().ToArray();

            // Memory is cleaned before it is copied, so destroyed or burned cards cannot end up in
            // the known set.
            CleanSpyglassMemory();
            // The || short-circuits: the Flip_Clairvoyance roll happens only when HandicapCheck
            // fails, so a handicapped player uses no random value here.
            var _knownCards = HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Flip_Clairvoyance)? availableFieldCards : SpyglassMemory.ToArray();
            availableFieldCards = OptimizeSelection_Flip(availableFieldCards, _knownCards, !GameLogic.Instance.IsDoublingDown);
            AcreCard returnInstance = availableFieldCards.X_GetRandom();

            AddElab($"CHOSEN CARD: {GameLogic.Instance.FieldCards.MatrixCoordinatesOf(returnInstance).ToString()}");
            ElabNewline();
            return returnInstance;
        }
        [UnusedAttribute]
        private AcreCard ChooseCardToFlip_V1() {
            // Takes every Ready card and returns the one whose position is farthest from the
            // center of fieldBounds.
            AcreCard GetFurthestCardFromSelf() {
                AcreCard[] hidden = GameLogic.Instance.FieldCards.FlattenArray().Where(card => card.State == UseState.Ready).ToArray();
                var hiddenPositions = hidden.Select(card => card.transform.position).ToList();
                var ownSelfPosition = fieldBounds.bounds.center;
                return hidden[OpsVector3.IndexOfFarthestPointFromPosition(hiddenPositions, ownSelfPosition)];
            }
            // Could we possibly return a random card?
            AcreCard returnInstance = GetFurthestCardFromSelf();
            
            // OPTIMIZATION:
            OptimizeChosenCardByMemory(ref returnInstance, false);
            var _acreEvent = returnInstance.AcreEvent;

            // PSYCHIC:
            if (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Flip_Clairvoyance))
            {
                // Full-knowledge pass: every Ready, non-tower card is both the selection and the
                // known set.
                var availableFieldCards = GameLogic.Instance.FieldCards.FlattenArray().Where(card => card.State == UseState.Ready).Where(card => !card.IsTowerCard).ToArray();

                availableFieldCards = OptimizeSelection_Flip(availableFieldCards, availableFieldCards, false);

                // NOTE: This could produce a bug! Needs extra precaution!!!!!
                if (availableFieldCards.Length > 0)
                { returnInstance = availableFieldCards.X_GetRandom(); }
            }

            return returnInstance;
        }
        /// <summary>
        /// Memory is used only when an integer roll from 0 to 99 is not above Memory_Probability.
        /// At 100 it always applies; at 0 it still applies when the roll is 0, which is 1 in 100.
        /// </summary>
        private void OptimizeChosenCardByMemory(ref AcreCard _acreCard, bool _includeGraveyard) {
            CleanSpyglassMemory();
            if (UnityEngine.Random.Range(0, 100) > difficultyConfig.Memory_Probability) { return; }
            
            // A remembered utility card takes priority. Only if none is found is the target moved
            // away from a remembered redraw card.
            if (!OptimizeCardSelection_FindKnownUtility(ref _acreCard, _includeGraveyard))
            { OptimizeCardSelection_AvoidRedraw(ref _acreCard); }
        }
        /// <summary>
        /// Returns true and sets the target to the first utility card in memory order that is still
        /// available and not a tower card. Graveyard cards count only when _includeGraveyard is
        /// true. Some callers pass a throwaway ref and use the result only as a "known utility
        /// exists" test.
        /// </summary>
        private bool OptimizeCardSelection_FindKnownUtility(ref AcreCard _targetCard, bool _includeGraveyard) { // Try recall utility card for optimization
            var availableFieldCards = 
                GameLogic.Instance.GetAvailableFieldCards()
                    .Where(x => !x.IsTowerCard)
                    .ToArray();
            // With no available non-tower cards there is nothing to recall, and the target is left
            // unchanged.
            if (!availableFieldCards.Any()) { return false; }
            CleanSpyglassMemory();
            IEnumerable<AcreCard> utilityCards =
                SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility)
                    .Where(x => availableFieldCards.Contains(x));
            if (!_includeGraveyard) { 
                utilityCards = utilityCards.Where(card => !card.IsInGraveyard);
            }
            if (utilityCards.Any()) {
                Log($"TryRememberUtilityCard():  FLIPPED UTILITY-CARD WITH MEMORY.");
                _targetCard = utilityCards.First();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Changes the target only when it is a remembered redraw card. It then picks the available
        /// non-tower, non-redraw card farthest from the center of fieldBounds. If no such card
        /// exists, the original target is kept.
        /// </summary>
        private void OptimizeCardSelection_AvoidRedraw(ref AcreCard _targetCard) { // Try recall redraw cards for optimization
            // This query is lazy, so every Contains below walks SpyglassMemory again.
            var redrawCards = SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            if (!redrawCards.Contains(_targetCard)) { return; }
            var availableFieldCards = 
                GameLogic.Instance.GetAvailableFieldCards()
                    .Where(card => !redrawCards.Contains(card))
                    .Where(card => !card.IsTowerCard)
                    .ToArray();
            if (!availableFieldCards.Any()) { return; }
            List<Vector3> vectors = availableFieldCards.Select(card => card.transform.position).ToList();
            var ownSelfPosition = fieldBounds.bounds.center;
            _targetCard = availableFieldCards[OpsVector3.IndexOfFarthestPointFromPosition(vectors, ownSelfPosition)];
            Log($"TryAvoidRedrawCard(): AVOIDED REDRAW-CARD WITH MEMORY.");
        }
        [UnusedAttribute] 
        private bool TryCheckInventory_V1() 
        {
            return false;
        }
        #region CheckInventory:
        /// <summary>
        /// Walks utility types in priority order. For each type, it finds the first locker holding
        /// that type and asks TryUseStoredUtility whether to spend it. The first type that is spent
        /// empties its locker and ends the search with true. Types whose locker check or decision
        /// fails are skipped.
        /// </summary>
        private bool TryCheckOwnInventory() 
        {
            AddElab($"{nameof(TryCheckOwnInventory)}()");
            ElabNest();
            
            UtilityShelf ownShelf = PlayerUtilityShelf;
            ShelfSlot ownShelfSlot = null;

            // Works on a copy so the reordering below does not change the shared SharedUtility
            // list.
            var legalUtility = SharedUtility.LegalUtilityTypes.CreateCopy();
            
            // Each call moves its type ahead of those moved before it. The check order therefore
            // starts Water, Spyglass, Crowbar, Arson, Hatchet, followed by any other legal types
            // in their original order.
            legalUtility.MoveElementToFront(UtilityType.Hatchet);
            legalUtility.MoveElementToFront(UtilityType.Arson);
            legalUtility.MoveElementToFront(UtilityType.Crowbar);
            legalUtility.MoveElementToFront(UtilityType.Spyglass);
            legalUtility.MoveElementToFront(UtilityType.Water);

            for (int i = 0; i < legalUtility.Length; i++) {
                UtilityType utility = legalUtility[i];
                // The && short-circuits, so a decision runs only when a locker was found.
                // ownShelfSlot is reused by ref from one type to the next.
                if (ownShelf.TryGetFirstLockerContainingUtility(ref ownShelfSlot, utility) && TryUseStoredUtility(ownShelfSlot.StoredUtility)) { 
                    // The locker is emptied only after TryUseStoredUtility has started the utility
                    // cinematic.
                    ownShelfSlot.RemoveStoredUtility();
                    AddElab($"{nameof(TryCheckOwnInventory)}(): TRUE; {utility}");
                    ElabReturn();
                    return true;
                }
            }
            AddElab("FALSE;");
            ElabReturn();
            return false;
        }
        #endregion CheckInventory:

        #region Getters:
        /// <summary>
        /// Resolved on every access from PlayerNumber, so it throws under the same conditions as
        /// PlayerNumber.
        /// </summary>
        public UtilityShelf PlayerUtilityShelf => GameLogic.Instance.GetPlayerNumberUtilityShelf(PlayerNumber);

        /// <summary>
        /// Allies are every AI with the same team number, this player included. The HashSet drops
        /// an instance that is listed twice.
        /// </summary>
        public AIPlayer[] GetAllyAIPlayers() {
            HashSet<AIPlayer> selectedAIPlayers = new HashSet<AIPlayer>();
            for (int i = 0; i < GameLogic.Instance.AIPlayers.Length; i++)
            {
                var aiPlayer = GameLogic.Instance.AIPlayers[i];
                if (aiPlayer.TeamNumber == TeamNumber) {
                    selectedAIPlayers.Add(aiPlayer);
                }
            }
            return selectedAIPlayers.ToArray();
        }
        /// <summary>
        /// Enemies are every AI whose team number differs. A player with an unassigned team of -1
        /// matches no one else who has one.
        /// </summary>
        public AIPlayer[] GetEnemyAIPlayers() {
            HashSet<AIPlayer> selectedAIPlayers = new HashSet<AIPlayer>();
            for (int i = 0; i < GameLogic.Instance.AIPlayers.Length; i++)
            {
                var aiPlayer = GameLogic.Instance.AIPlayers[i];
                if (aiPlayer.TeamNumber != TeamNumber) {
                    selectedAIPlayers.Add(aiPlayer);
                }
            }
            return selectedAIPlayers.ToArray();
        }
        /// <summary>
        /// Returns the cards in this player's own domain as GameLogic defines it. When the flag is
        /// false, mutual cards are filtered out.
        /// </summary>
        public AcreCard[] GetFieldCards(bool _includeMutualCards) { // Get player FieldCards
            if (_includeMutualCards) { return GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(PlayerNumber); }
            return GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(PlayerNumber).Where(card => !card.IsMutualCard).ToArray();
        }
        /// <summary>
        /// Despite the ally wording, this returns only this player's own domain, mutual cards
        /// included, not those of teammates.
        /// </summary>
        public AcreCard[] GetAllyFieldCards() => GetFieldCards(true);
        /// <summary>
        /// Collects every field card not owned by this player number. With the flag set, mutual
        /// cards are added even when they count as owned.
        /// </summary>
        public AcreCard[] GetEnemyFieldCards(bool _includeMutualCards) { // Get enemy(s) FieldCards
            List<AcreCard> selection = new List<AcreCard>();
            for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
            {   
                AcreCard acreCard = GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i);
                if (!acreCard.IsOwnedByPlayerNumber(PlayerNumber) || (_includeMutualCards && acreCard.IsMutualCard)) { selection.Add(acreCard); }
            }
            return selection.ToArray();
        }
        /// <summary>
        /// Adds up the count of the given type across every enemy shelf that PlayerUtilityShelf
        /// reports.
        /// </summary>
        public int GetEnemyCountOfUtilityType(UtilityType _utilityType) {
            int count = 0;
            UtilityShelf[] enemyUtilityShelfs = PlayerUtilityShelf.GetEnemyUtilityShelfs();
            for (int i = 0; i < enemyUtilityShelfs.Length; i++)
            {
                UtilityShelf enemyShelf = enemyUtilityShelfs[i];
                count += enemyShelf.CountOfUtilityType(_utilityType, false);
            }
            return count;
        }
        #endregion Getters:

        #region SpyglassMemoryFunctions:
        /// <summary>
        /// Appends without checks. Duplicates and later-destroyed cards remain until
        /// CleanSpyglassMemory runs.
        /// </summary>
        public void SpyglassMemoryAdmit(AcreCard _acreCard) {
            SpyglassMemory.Add(_acreCard);
        }
        /// <summary>
        /// Rebuilds the list, dropping destroyed cards, inactive cards, cards on fire and
        /// duplicates. Decisions call it before reading memory so stale cards cannot steer a
        /// choice.
        /// </summary>
        private void CleanSpyglassMemory() {
            SpyglassMemory = 
                SpyglassMemory
                    .Where(card => card != null)
                    .Where(card => card.gameObject.activeInHierarchy && !card.IsOnFire)
                    .Distinct()
                    .ToList();
        }
        public void WipeSpyglassMemory() => SpyglassMemory.Clear();
        #endregion SpyglassMemoryFunctions:
        
        /// <summary>
        /// Index 0 is FAIR, 1 NORMAL, 2 PITY. Any other index throws IndexOutOfRangeException from
        /// the array access.
        /// </summary>
        [XtraOps.UnityEventCallback]
        public void SetDifficultyPreset(int _index) {
            SetDifficultyParameters(aIDifficultyPresets[_index]);
        }
        /// <summary>
        /// Copies each tuning value except presetName. The live config keeps its own name while its
        /// numbers change.
        /// </summary>
        private void SetDifficultyParameters(BraleDor.AIDifficultyConfig _aIDifficultyPreset) {
            #region Override existing difficulty settings with _gameSess...
                difficultyConfig.Flip_Clairvoyance = _aIDifficultyPreset.Flip_Clairvoyance;

                difficultyConfig.Hatchet_Gamble = _aIDifficultyPreset.Hatchet_Gamble;
                difficultyConfig.Hatchet_CountCards = _aIDifficultyPreset.Hatchet_CountCards;
                difficultyConfig.Hatchet_Clairvoyance = _aIDifficultyPreset.Hatchet_Clairvoyance;

                difficultyConfig.Memory_Probability = _aIDifficultyPreset.Memory_Probability;

                difficultyConfig.Spyglass_Clairvoyance = _aIDifficultyPreset.Spyglass_Clairvoyance;

                difficultyConfig.Arson_Gamble = _aIDifficultyPreset.Arson_Gamble;
                difficultyConfig.Arson_CountCards = _aIDifficultyPreset.Arson_CountCards;
                difficultyConfig.Arson_Clairvoyance = _aIDifficultyPreset.Arson_Clairvoyance;

                difficultyConfig.AIFitnessHandicap = _aIDifficultyPreset.AIFitnessHandicap;
            #endregion Override existing difficulty settings with _gameSess...
        }
        /// <summary>
        /// The boost is levels × percent, capped at 100, and is written to all four clairvoyance
        /// fields. Three levels at 20 give 60; six give 120, capped to 100. A result of 0 or below
        /// makes every clairvoyance roll fail.
        /// </summary>
        public void SetDifficultyBoost(int _levels, int _percent) {
            var boostPercent = Mathf.Min(_levels*_percent, 100);

            difficultyConfig.Flip_Clairvoyance = boostPercent;
            difficultyConfig.Hatchet_Clairvoyance = boostPercent;
            difficultyConfig.Spyglass_Clairvoyance = boostPercent;
            difficultyConfig.Arson_Clairvoyance = boostPercent;
        }

        /// <summary>
        /// Null gives false. Otherwise the decision method for the utility's type runs. A true
        /// result starts the utility cinematic with the chosen index. For a crowbar that index is
        /// an enemy locker position; for the other types it is a flat FieldCards index. Types not
        /// listed leave the result false.
        /// </summary>
        private bool TryUseStoredUtility(Utility _utility) { 
            if (_utility == null) {
                return false; }

            bool result = false;
            int chosenCardIndex = 0;

            switch(_utility.UtilityTypeSwitch) 
            {
                case BraleDor.UtilityType.X_BearTrap:     { result = ShouldUseBearTrap(out chosenCardIndex);              } break;
                case BraleDor.UtilityType.Hatchet:  { result = ShouldUseHatchet(out chosenCardIndex);               } break;
                case BraleDor.UtilityType.Spyglass: { result = ShouldUseSpyglass(out chosenCardIndex);              } break;
                case BraleDor.UtilityType.Water:    { result = ShouldUseWater(out chosenCardIndex);                 } break;
                case BraleDor.UtilityType.Crowbar:  { result = ShouldUseCrowbar(out chosenCardIndex);               } break;
                case BraleDor.UtilityType.Arson:    { result = ShouldUseArson(out chosenCardIndex);                 } break;
            }
            
            // Only this call acts on the decision. All trace entries are written whatever the
            // result.
            if (result) { _utility.AI_UseUtilityCinematic(chosenCardIndex); }
            AddElab($"{nameof(TryUseStoredUtility)}(): {result}\n    ");
            return result; 
        }

        #region UseUtilityDecisionTree:
        /// <summary>
        /// Agrees to use the item whenever no delivery is running, and always targets index 0.
        /// </summary>
        private bool ShouldUseBearTrap(out int _acreCardIndex) {
            _acreCardIndex = 0;
            if (GameLogic.Instance.OngoingDelivery) { return false; }
            return true;
        }

        /// <summary>
        /// Outside a double-down, the hatchet is spent only when all of these hold: no delivery is
        /// running, no mutual card is still available, and the candidate set is not empty. It also
        /// needs a remembered redraw target, a passed psychic check, a count-based confidence pass
        /// or a passed gamble roll.
        /// </summary>
        private bool ShouldUseHatchet(out int _acreCardIndex) {
            _acreCardIndex = 0;
            AddElab($"{nameof(ShouldUseHatchet)}");
            ElabNest();

            // Only works before the utility has arrived:
            if (GameLogic.Instance.OngoingDelivery) {
                AddElab("Cannot use this during a delivery! => FALSE;");
                ElabReturn();
                return false;
            }

            // Forced use if in a Double Down:
            if (GameLogic.Instance.IsDoublingDown)
            {
                // During a double-down the separate rules in ShouldUseHatchet_DoubleDown decide,
                // and this method only records their result.
                bool result = ShouldUseHatchet_DoubleDown(out _acreCardIndex);
                AddElab($"{result.ToString().ToUpper()};");
                ElabReturn();
                return result;
            }

            // Don't use a hatchet if I'm bound to flip a utility...
            if(
                GameLogic.Instance
                .GetAvailableFieldCards()
                .Any(x => x.IsMutualCard)
            ) {
                // Reached when any available field card is mutual. The hatchet is kept.
                AddElab($"FALSE; Unflipped cards in middle row.");
                ElabReturn();
                return false; 
            }

            // IsDoublingDown is already false on this path, so the filter keeps non-mutual,
            // non-tower available cards.
            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards().Where(x => (GameLogic.Instance.IsDoublingDown || !x.IsMutualCard) && !x.IsTowerCard).ToArray();
            AcreCard[] optimizedSelection = availableFieldCards;
            string reason = string.Empty;
            CleanSpyglassMemory();
            // When the memory roll passes, OptimizeSelection_Hatchet removes remembered blanks and
            // utilities and, if it can, keeps only remembered redraws.
            if ((MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability)) {
                optimizedSelection = OptimizeSelection_Hatchet(availableFieldCards, SpyglassMemory.ToArray());    
            }

            // ignoreDuds is true when no remembered redraw lies in the selection. When one does,
            // every check below is skipped and a card is drawn at once from optimizedSelection. If
            // the memory roll failed, that is still the whole available set.
            bool ignoreDuds = 
                !SpyglassMemory
                    .Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw)
                    .Any(x => optimizedSelection.Contains(x));
                AddElab($"Any available Redraw cards in memory? => {(!ignoreDuds).ToString().ToUpper()};");
            if (!ignoreDuds) { ElabReturn(); }
            else { ElabNewline(); }

            // PSYCHIC:
            if (ignoreDuds && (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Hatchet_Clairvoyance))) 
            
            {
                AddElab("Psychic check PASSED.");
                ElabReturn();

                optimizedSelection = OptimizeSelection_Hatchet(availableFieldCards, availableFieldCards);
            }

            // GAMBLE CHANCE:
            else if(ignoreDuds && HatchetCountCardsCheck(BraleDor.AcreEvent.Redraw, out reason)) 
            {
                AddElab(reason);
                ElabReturn();
            } 
            else if (ignoreDuds && MathOps.RandomFloat(0, 100) >= difficultyConfig.Hatchet_Gamble) {
                AddElab($"PsychicCheck: FAILED");
                ElabNewline();
                AddElab($"FALSE; Failed GAMBLE Check.");
                ElabReturn();
                return false; 
            }
            else if(ignoreDuds) {
                AddElab("Passed GAMBLE check.");
                ElabReturn();
            }

            // Hatchets MUST flip a card:
            if (optimizedSelection.Length < 1) {
                AddElab("FALSE; No cards to flip.");
                ElabReturn();
                return false;
            }

            AcreCard[,] fieldCards = GameLogic.Instance.FieldCards;
            // The random card is converted to its flat index in FieldCards, which
            // AI_UseUtilityCinematic receives.
            _acreCardIndex = fieldCards.FlatIndexOf(optimizedSelection.X_GetRandom());
            AddElab($"TRUE;");
            ElabReturn();
            return true;

            // Without card counting this always fails. Otherwise it rolls against the odds of a
            // Redraw after ruling out remembered graveyard, mutual, unavailable and enemy cards,
            // but not ally cards.
            bool HatchetCountCardsCheck(BraleDor.AcreEvent _type, out string _reason) {
                if (!difficultyConfig.Hatchet_CountCards) {
                    _reason = "Hatchet_CountCards DISABLED";
                    return false;
                }
                return ConfidenceCheck(_type, true, true, true, true, false, out _reason);
            }
        }
        /// <summary>
        /// Double-down variant. It keeps the hatchet while memory holds an available redraw card.
        /// Otherwise it may narrow toward remembered utility cards, or toward real ones after a
        /// psychic pass when memory has none. It uses the hatchet whenever any card remains.
        /// </summary>
        private bool ShouldUseHatchet_DoubleDown(out int _acreCardIndex) {
            _acreCardIndex = 0;
            AddElab($"{nameof(ShouldUseHatchet_DoubleDown)}");
            ElabNest();

            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards().Where(x => !x.IsTowerCard).ToArray();
            var optimizedSelection = availableFieldCards;

            // If no redraw cards available, then there's no reason to use a hatchet on a utility card or a blank card:
            // PASS:
            CleanSpyglassMemory();
            #region Don't save hatchet from available known redraw cards...:
            // A remembered redraw that is still available saves the hatchet, even if every other
            // rule would spend it.
            if(SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw && optimizedSelection.Contains(x)).Any()) 
            {
                AddElab($"FALSE; Saving Hatchet for KnownAvailableRedrawCard.");
                ElabReturn();
                return false;
            }
            #endregion Don't save hatchet from available known redraw cards...:

            // Since doubling down, OptimizeSelection_Hatchet hands this to its double-down
            // variant. Known blanks and redraws are removed, and remembered utilities become the
            // only targets when any exist.
            if (MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability) {
                optimizedSelection = OptimizeSelection_Hatchet(availableFieldCards, SpyglassMemory.ToArray());    
            }

            #region Use clairvoyance when no utility cards are known:
            // Checks whether any remembered utility survived in the narrowed selection. Only if
            // none did does the psychic check get a chance.
            bool noUtilityInMemory = 
                !SpyglassMemory
                    .Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility)
                    .Where(x => optimizedSelection.Contains(x))
                    .Any();
            AddElab($"Any available Utility cards in memory? => {(!noUtilityInMemory).ToString().ToUpper()};");
            if (!noUtilityInMemory) { ElabReturn(); }
            else { ElabNewline(); }
            if(noUtilityInMemory) 
            {
                bool passedPsychicCheck = HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Hatchet_Clairvoyance);
                if(passedPsychicCheck)
                {
                    AddElab("Psychic check PASSED.");
                    ElabNewline();
                    // With every card treated as known, the selection becomes the real utility
                    // cards when any are available.
                    optimizedSelection = OptimizeSelection_Hatchet(availableFieldCards, availableFieldCards);
                }
            }
            #endregion Use clairvoyance when no utility cards are known.

            // Hatchets MUST flip a card:
            if (optimizedSelection.Length < 1) {
                AddElab("FALSE; No cards to flip.");
                ElabReturn();
                return false;
            }

            AcreCard[,] fieldCards = GameLogic.Instance.FieldCards;
            _acreCardIndex = fieldCards.FlatIndexOf(optimizedSelection.X_GetRandom());
            AddElab("Already doubling down. Let it ride. => TRUE;");
            ElabReturn();
            return true;
        }
        /// <summary>
        /// The spyglass targets field cards not on fire, not mutual, not tower and not already in
        /// memory. A psychic pass narrows them with full knowledge, else a memory roll narrows them
        /// with memory. An empty result keeps the spyglass.
        /// </summary>
        private bool ShouldUseSpyglass(out int _acreCardIndex) {
            _acreCardIndex = 0;
            AddElab($"{nameof(ShouldUseSpyglass)}()");
            ElabNest();

            // Only works before the utility has arrived:
            if (GameLogic.Instance.OngoingDelivery) {
                AddElab("Cannot use this during a delivery! => FALSE;");
                ElabReturn();
                return false;
            }

            // The candidates are not filtered by Ready state, so cards already flipped stay in the
            // set unless another filter drops them.
            AcreCard[,] fieldCards = GameLogic.Instance.FieldCards;
            AcreCard[] optimizedSelection = 
                GameLogic.Instance.FieldCards.FlattenArray()
                    .Where(x => !x.IsOnFire)
                    .Where(x => !x.IsMutualCard)
                    .Where(x => !x.IsTowerCard)
                    .Where(x => !SpyglassMemory.Contains(x))
                    .ToArray();

            // DEBUG:
            foreach (var card in optimizedSelection)
            {
                // Debug Draw:
                DebugOps.DrawBoxCastBoxForTime(
                    card.transform.position + (Vector3.up * 0.05f),
                    Vector3.one*0.025f, 
                    Vector3.one, 
                    Quaternion.identity, 
                    0, 
                    Color.yellow, 
                    4);
            }
            

            // Spyglasses AIM to flip a known utility card:
            if (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Spyglass_Clairvoyance)) {
                // With clairvoyance the candidate set is its own known set, so
                // OptimizeSelection_Spyglass sees the real event of every candidate.
                AddElab($"Passed PSYCHIC check");
                optimizedSelection = OptimizeSelection_Spyglass(optimizedSelection, optimizedSelection);
            }
            else if (MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability)
            { 
                AddElab($"Passed MEMORY check");
                // On the memory path, only remembered cards guide OptimizeSelection_Spyglass. When
                // that returns an empty array, the spyglass is kept.
                optimizedSelection = OptimizeSelection_Spyglass(optimizedSelection, SpyglassMemory.ToArray()); 
            }

            // Cyan boxes mark the cards left after optimizing. Yellow marked the first candidates,
            // and green marks the final pick, each shown for 4.
            foreach (var card in optimizedSelection)
            {
                // Debug Draw:
                DebugOps.DrawBoxCastBoxForTime(
                    card.transform.position + (Vector3.up * 0.1f),
                    Vector3.one*0.025f, 
                    Vector3.one, 
                    Quaternion.identity, 
                    0, 
                    Color.cyan, 
                    4);
            }

            // Spyglasses MUST take a hidden card that's NOT a utility:
            if (optimizedSelection.Length < 1) {
                AddElab("No unflipped field cards! => FALSE");
                ElabReturn();
                return false;
            }

            // Just in case any of the fetched cards are utilities:
            AcreCard chosenCard = optimizedSelection.X_GetRandom();
            // The pick is turned into a flat FieldCards index for the utility cinematic.
            _acreCardIndex = fieldCards.FlatIndexOf(chosenCard);

            // Debug Draw:
            DebugOps.DrawBoxCastBoxForTime(
                chosenCard.transform.position + (Vector3.up * 0.15f),
                Vector3.one*0.025f, 
                Vector3.one, 
                Quaternion.identity, 
                0, 
                Color.green, 
                4);
            
            AddElab($"TRUE;");
            ElabReturn();
            return true;
        }
        /// <summary>
        /// Water targets a random burning card in this player's own domain, skipping mutual,
        /// opening and tower cards. With no such card, or during a delivery, the water is kept.
        /// </summary>
        private bool ShouldUseWater(out int _acreCardIndex) {
            _acreCardIndex = 0;
            AddElab($"{nameof(ShouldUseWater)}()");
            ElabNest();

            /// Aim to put out a fire on an AI's friendly field:

            // Only works before the utility has arrived:
            if (GameLogic.Instance.OngoingDelivery) { return false; }

            AcreCard[] ownTeamFieldCards = GetAllyFieldCards();


            List<AcreCard> ownFireCards = new List<AcreCard>();
            for (int i = 0; i < ownTeamFieldCards.Length; i++)
            {
                AcreCard currentCard = ownTeamFieldCards[i];
                // Only cards that are on fire and not mutual, opening or tower cards qualify.
                if(currentCard.IsOnFire && !currentCard.IsMutualCard && !currentCard.IsOpeningCard && !currentCard.IsTowerCard) 
                { ownFireCards.Add(currentCard); }
            }

            if (ownFireCards.Count < 1) {
                AddElab($"No field cards are on fire! => FALSE;");
                ElabReturn();
                return false;
            }

            // Just in case any of the fetched cards are utilities:
            AcreCard chosenCard = ownFireCards.ToArray().X_GetRandom();
            // The card enters memory. CleanSpyglassMemory keeps it only while it is active and not
            // on fire.
            SpyglassMemoryAdmit(chosenCard);
            _acreCardIndex = GameLogic.Instance.FieldCards.FlatIndexOf(chosenCard);

            AddElab($"TRUE;");
            ElabReturn();
            return true;
        }
        /// <summary>
        /// A crowbar needs at least one occupied enemy locker. The random locker picked first
        /// survives only if OptimizeCrowbarChoice returns true without replacing it. If that method
        /// returns false, the crowbar is kept.
        /// </summary>
        private bool ShouldUseCrowbar(out int _lockerIndex) {
            _lockerIndex = 0;
            AddElab($"{nameof(ShouldUseCrowbar)}()");
            ElabNest();

            // AIs don't currently know a better time to use their crowbars other than sporadically stealing things from other player's inventories:
            ShelfSlot[] otherShelfSlots = PlayerUtilityShelf.GetEnemyLockers();
            ShelfSlot[] occupiedLockers = otherShelfSlots.Where(x => x.StoredUtility != null).ToArray();
            if (!occupiedLockers.Any()) {
                AddElab("Other inventory has no OCCUPIED shelfslots! => FALSE;");
                ElabReturn();
                return false;
            }

            ShelfSlot chosenOtherShelfSlot = occupiedLockers.ToArray().X_GetRandom();
            if (OptimizeCrowbarChoice(ref chosenOtherShelfSlot)) {
                // The index is the position within all enemy lockers, empty ones included, not
                // within the occupied subset.
                _lockerIndex = otherShelfSlots.IndexOf(chosenOtherShelfSlot);
                return true;
            }
            
            AddElab($"Save crowbar for later. => FALSE;");
            ElabReturn();
            return false;
        }
        /// <summary>
        /// Arson needs no running delivery and at least one arson on the shelf. It then tries, in
        /// order: a remembered target of the desired type, a psychic pass, a count-based confidence
        /// pass, having no unburned own cards left, holding extra arsons, a crowbar threat during a
        /// double-down, and a gamble roll. The first branch that holds commits.
        /// </summary>
        private bool ShouldUseArson(out int _acreCardIndex) {
            _acreCardIndex = 0;
            AddElab($"{nameof(ShouldUseArson)}");
            ElabNest();
            
            // It's a big fuck-you, don't use arson during a delivery:
            if (GameLogic.Instance.OngoingDelivery) { 
                AddElab("Cannot use this during a delivery! => FALSE;");
                ElabReturn();
                return false; 
            }
            
            // DIRECT_REJECT: Only works if there is more than one arson in inventory:
            AddElab("Is there at least one Arson in the inventory?");
            // The double-down checks call this method too, so a player holding no arson gets false
            // here without any rolls.
            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, false) < 1) {
                AddElab($"FALSE");
                ElabNewline();
                AddElab($"FALSE");
                ElabReturn();
                return false;
            }
            AddElab($"TRUE");
            ElabNewline();

            // Targets are enemy-side cards that are not on fire and not tower cards.
            // GetEnemyFieldCards(false) can still include mutual cards that this player does not
            // own.
            AcreCard[] selection = 
                GetEnemyFieldCards(false)
                    .Where(x => !x.IsOnFire)
                    .Where(x => !x.IsTowerCard)
                    .ToArray();

            // True only with two or more arsons. It lets the extra one be used even when every
            // other check fails.
            bool getRidOfExtra = PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, false) > 1;

            string reason = string.Empty;
            string reason2 = string.Empty;
            CleanSpyglassMemory();

            #region SpyglassMemory Optimization (Optional):
                AcreCard[] optimizedSelection = selection.ToArray();
                AcreCard.AcreEvents desiredCardType = AcreCard.AcreEvents.FoundUtility;
                bool foundDesiredCardType = false;
                // On a passed memory roll, OptimizeSelection_Arson reports which event type it
                // wants and whether memory holds such a card. On a failed roll, desiredCardType
                // stays FoundUtility and foundDesiredCardType stays false.
                if (MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability) {
                    optimizedSelection = OptimizeSelection_Arson(selection, SpyglassMemory.ToArray(), out foundDesiredCardType, out desiredCardType);
                }
            #endregion SpyglassMemory Optimization (Optional):

            // The narrowed set replaces the targets only when memory really holds a card of the
            // desired type.
            if(foundDesiredCardType) { selection = optimizedSelection.ToArray(); }

            // MEMORY_CHECK:
            if (foundDesiredCardType) 
            {
                AddElab($"Found desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
            }

            // PSYCHIC_CHECK:
            else if (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Arson_Clairvoyance))
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
                AddElab($"PsychicCheck: PASSED");
                ElabNewline();

                // Full-knowledge narrowing: the enemy targets serve as both the selection and the
                // known set.
                selection = OptimizeSelection_Arson(selection, selection, out _, out _);
            }

            // CONFIDENCE_CHECK:
            else if (ArsonCountCardsCheck((BraleDor.AcreEvent)desiredCardType, out reason)) 
            { 
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
                AddElab($"PsychicCheck: FAILED");
                ElabNewline();
                AddElab(reason);
                ElabNewline();

                // optimizedSelection is the memory-narrowed set if the memory roll passed, or a
                // copy of every target if it did not.
                selection = optimizedSelection;
            }

            // ONLY RELEVANT CARD:
            else if (!GetAllyFieldCards().Where(x => !x.IsOnFire).Where(x => !x.IsTowerCard).Any())
            { 
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
                AddElab($"PsychicCheck: FAILED");
                ElabNewline();
                AddElab(reason);
                ElabNewline();
                AddElab($"Only one card left. => TRUE;");
                ElabNewline(); 
            } 

            // CERTAINTY:
            else if(getRidOfExtra) 
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
                AddElab($"PsychicCheck: FAILED");
                ElabNewline();
                AddElab(reason);
                ElabNewline();
                AddElab($"Has more than one Arson. Use anyways => TRUE;");
                ElabNewline();
            }

            // DOUBLING_DOWN:
            else if(GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 && GameLogic.Instance.IsDoublingDown && ArsonCountCardsCheck(BraleDor.AcreEvent.Redraw, out reason2)) 
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
                AddElab($"PsychicCheck: FAILED");
                ElabNewline();
                AddElab(reason);
                ElabNewline();
                AddElab($"Enemy has a Crowbar! Get rid of this?");
                ElabNest();
                AddElab($"Currently doubling down? => TRUE;");
                ElabNewline();
                AddElab($"{reason2}");
                ElabNewline();
                AddElab($"TRUE;");
                ElabReturn(); 
            } 

            // GAMBLE_CHECK:
            else if (MathOps.RandomFloat(0, 100) < difficultyConfig.Arson_Gamble) 
            { 
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
                AddElab($"PsychicCheck: FAILED");
                ElabNewline();
                AddElab(reason);
                ElabNewline();
                if (GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 && GameLogic.Instance.IsDoublingDown) 
                {
                    AddElab($"Enemy has a Crowbar! Get rid of this?");
                    ElabNest();
                    AddElab($"Currently doubling down? => TRUE;");
                    ElabNewline();
                    AddElab($"{reason2}");
                    ElabNewline();
                    AddElab($"FALSE;");
                    ElabReturn();
                }
                AddElab($"Gamble Check => PASSED;");
                ElabNewline(); 
            }
            
            // TURN_EXPIRED:
            else { 
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}");
                ElabNewline();
                AddElab($"PsychicCheck: FAILED");
                ElabNewline();
                AddElab(reason);
                ElabNewline();
                if (GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 && GameLogic.Instance.IsDoublingDown) 
                {
                    AddElab($"Enemy has a Crowbar! Get rid of this?");
                    ElabNest();
                    AddElab($"Currently doubling down? => TRUE;");
                    ElabNewline();
                    AddElab($"{reason2}");
                    ElabNewline();
                    AddElab($"FALSE;");
                    ElabReturn();
                }
                AddElab($"Gamble Check => FAILED;");
                ElabReturn();
                return false; 
            }


            // Even after a check commits, an empty target set keeps the arson.
            if (selection.Length < 1) { 
                AddElab($"No field cards to select! => FALSE;");
                ElabReturn();
                return false; 
            }

            AcreCard[,] fieldCards = GameLogic.Instance.FieldCards;
            _acreCardIndex = fieldCards.FlatIndexOf(selection.X_GetRandom());
            AddElab("Fuck it, we ball.");
            ElabNewline();
            AddElab($"TRUE;");
            ElabReturn();
            return true;
        }
        /// <summary>
        /// Without card counting this always fails. Otherwise the confidence roll rules out
        /// remembered graveyard, mutual and ally cards, but keeps unavailable and enemy cards in
        /// the odds.
        /// </summary>
        private bool ArsonCountCardsCheck(BraleDor.AcreEvent _type, out string _reason) {
            if (!difficultyConfig.Arson_CountCards) {
                _reason = "Arson_CountCards DISABLED";
                return false;
            }
            return ConfidenceCheck(_type, true, true, false, false, true, out _reason);
        }
        #endregion UseUtilityDecisionTree:

        #region Ranges:
        
        /// <summary>
        /// Rolls an integer from 0 to 99 and passes when the roll is below _probability. At 0 it
        /// never passes and at 100 it always does. 25 passes for rolls 0–24, which is 25%; 50.5
        /// passes for rolls 0–50, which is 51%.
        /// </summary>
        private bool ClairvoyanceCheck(float _probability) {
            if (UnityEngine.Random.Range(0, 100) >= _probability) { return false; }
            return true; 
        }

        #endregion Ranges:

        #region Selections:
        /// <summary>
        /// Narrows flip candidates step by step. Mutual cards come first. Next, known utility cards
        /// are chosen, holding back one remembered utility as a spare when asked. Failing that, the
        /// pick falls to non-tower cards not known as utility or redraw, then widens through looser
        /// sets so the result is empty only if the selection is.
        /// </summary>
        private AcreCard[] OptimizeSelection_Flip(
            AcreCard[] _selection, 
            AcreCard[] _knownCards, 
            bool _keepSpareUtility = false
        ) {
            // Candidates are kept only if GameLogic still lists them as available.
            // GetAvailableFieldCards is called once per candidate.
            AcreCard[] _selectionClone = 
                _selection
                    .Where(x => GameLogic.Instance.GetAvailableFieldCards().Contains(x))
                    .ToArray();

            // Known cards outside the candidates are dropped, so nothing outside the selection can
            // be returned.
            _knownCards = 
                _knownCards
                    .Where(x => _selectionClone.Contains(x))
                    .ToArray();
            
            // Any known Spyglasses?
            AcreCard[] knownSpyglasses =
                SpyglassMemory
                    .Where(x => _selectionClone.Contains(x))
                    .ToArray();

            AcreCard[]  mutualCards = 
                _selectionClone
                .Where(x=>x.IsMutualCard)
                .ToArray();
            
            // Available mutual cards win over everything else, memory and sparing included.
            if (mutualCards.Any()) { return mutualCards; }

            // Any known utility cards?
            var knownUtilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);

            // Any known utility spyglasses?
            var knownUtilitySpyglasses = knownSpyglasses.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);

            // Prioritize known utility cards...
            if (knownUtilityCards.Count() > 1) {
                _selectionClone = knownUtilityCards.ToArray();
                if (_keepSpareUtility && knownUtilitySpyglasses.Count() > 0) {
                    _selectionClone = _selectionClone.Removed(knownUtilitySpyglasses.First());
                }
                return _selectionClone;
            }

            // No known utility spyglasses but known utility cards?

            // DANGER ZONE: 😬
            if (!_keepSpareUtility && knownUtilityCards.Count() > 0) {
                _selectionClone = knownUtilityCards.ToArray();
                return _selectionClone; 
            }

            // Any known redraw cards?
            var knownRedrawCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            
            // Avoid BlackList:
            AcreCard[] whiteList = _selectionClone.Where(x => !x.IsTowerCard).ToArray();
            // Unconfirmed means not a known utility. Known redraws are removed next, giving the
            // preferred set.
            AcreCard[] unconfirmedCards = whiteList
                .Where(x => !knownUtilityCards.Contains(x))
                .ToArray();
            AcreCard[] unconfirmedCardsExludingRedraws =  unconfirmedCards // Exclude known redraw cards...
                .Where(x => !knownRedrawCards.Contains(x))
                .ToArray();


            // Fallbacks widen in steps: first no known utility or redraw, then no known utility,
            // then any non-tower card, then the whole selection including tower cards.
            if (unconfirmedCardsExludingRedraws.Any()) {
                return unconfirmedCardsExludingRedraws; 
            }
            if (unconfirmedCards.Any()) { return unconfirmedCards; } // We're out of unconfirmed cards...
            if (whiteList.Any()) { return whiteList; } // We're out of cards entirely...
            return _selectionClone; // We're done for!... 
        }
        [UnusedAttribute]
        private AcreCard[] OptimizeSelection_Flip_V1(AcreCard[] _selection, AcreCard[] _knownCards) {
            AcreCard[] selection = 
                _selection
                    .Where(x => GameLogic.Instance.GetAvailableFieldCards().Contains(x))
                    .ToArray();
            // Known cards are limited to Ready ones. Known redraws are removed, and any known
            // utility replaces the selection outright.
            _knownCards = _knownCards.Where(x => x.State == UseState.Ready).ToArray();

            var redrawCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            selection = selection.Where(x => !redrawCards.Contains(x)).ToArray();

            var knownUtilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            if (knownUtilityCards.Any())
            { selection = knownUtilityCards.ToArray(); }

            return selection;
        }
        /// <summary>
        /// Outside a double-down, this drops known utility and blank cards from the available
        /// candidates. If any known redraw is available, it keeps only those. The result can be
        /// empty when the remembered redraws are not among _selection.
        /// </summary>
        private AcreCard[] OptimizeSelection_Hatchet(AcreCard[] _selection, AcreCard[] _knownCards) {
            // During a double-down the preferences flip: utility cards become the target and
            // redraws are avoided.
            if (GameLogic.Instance.IsDoublingDown) { return OptimizeSelection_Hatchet_DoubleDown(_selection, _knownCards);}
            
            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards();
            var selectionClone = 
                _selection
                    .Where(x => availableFieldCards.Contains(x))
                    .ToArray();

            _knownCards = 
                _knownCards
                    .Where(x => availableFieldCards.Contains(x))
                    .ToArray();

            var utilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            selectionClone = selectionClone.Where(x => !utilityCards.Contains(x)).ToArray();

            var nothingCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Nothing);
            selectionClone = selectionClone.Where(x => !nothingCards.Contains(x)).ToArray();

            var redrawCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            // Intersecting with known redraws can leave an empty set. Callers check the length
            // before picking.
            if(redrawCards.Any()) { selectionClone = selectionClone.Where(x => redrawCards.Contains(x)).ToArray(); }

            #region DEBUG_OPS:
            foreach (var card in selectionClone)
            {
                DebugOps.DrawSphere(card.transform.position, debugSphere_OptimizeSelection_Hatchet.radius, debugSphere_OptimizeSelection_Hatchet.color, debugSphere_OptimizeSelection_Hatchet.time);
            }
            #endregion DEBUG_OPS:

            return selectionClone;
        }
        /// <summary>
        /// Drops known blank and redraw cards from the available candidates. If any known utility
        /// card lies in the selection, only those are kept.
        /// </summary>
        private AcreCard[] OptimizeSelection_Hatchet_DoubleDown(AcreCard[] _selection, AcreCard[] _knownCards) {
            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards();
            var selectionClone = 
                _selection
                    .Where(card => availableFieldCards.Contains(card))
                    .ToArray();

            _knownCards = 
                _knownCards
                    .Where(x => selectionClone.Contains(x))
                    .ToArray();

            var blankCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Nothing);
            selectionClone = selectionClone.Where(x => !blankCards.Contains(x)).ToArray();

            var redrawCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            selectionClone = selectionClone.Where(x => !redrawCards.Contains(x)).ToArray();

            var utilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            if(utilityCards.Any()) { selectionClone = selectionClone.Where(x => utilityCards.Contains(x)).ToArray(); }

            #region DEBUG_OPS:
            foreach (var card in selectionClone)
            {
                DebugOps.DrawSphere(card.transform.position, 0.05f, Color.red, 10);
            }
            #endregion DEBUG_OPS:
            return selectionClone;
        }
        /// <summary>
        /// Chooses spyglass targets by looking at what the shelf can follow up with. Arson targets
        /// come first if an arson is held. Next comes flip optimizing during a double-down with no
        /// known utility, then hatchet targets if a hatchet is held, then flip optimizing if an
        /// enemy holds a crowbar. Otherwise it returns an empty array.
        /// </summary>
        private AcreCard[] OptimizeSelection_Spyglass(AcreCard[] _selection, AcreCard[] _knownCards) {
            AcreCard[] selectionClone = _selection.ToArray();

            #region Decision Making Elements:
            Log($"{nameof(OptimizeSelection_Spyglass)}():\n" +
                $"    Arsons: {PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, false)}\n" + 
                $"    Hatchets: {PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, false)}\n" + 
                $"    Opponent Crowbars: {GetEnemyCountOfUtilityType(UtilityType.Crowbar)}");
            #endregion Decision Making Elements:

            #region ARSON WITH MEMORY OPTIMIZATION:
            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, false) > 0) { 
                AddElab("Has Arson");
                // The first non-empty result from a follow-up wins. An empty result moves on to
                // the next rule.
                AcreCard[] selection = OptimizeSelection_Arson(selectionClone, _knownCards, out bool _, out AcreCard.AcreEvents _);
                if(selection.Any()) { 
                    AddElab("OptimizeSelection_Arson() returned selection");
                    return selection; 
                }
                AddElab("OptimizeSelection_Arson() returned nothing");
            }
            #endregion ARSON WITH MEMORY OPTIMIZATION:


            #region DOUBLE-DOWN RESPONSE

            if (GameLogic.Instance.IsDoublingDown) { 
                var knownUtilityCards = _knownCards.Where(card => card.AcreEvent == AcreCard.AcreEvents.FoundUtility);
                if (!knownUtilityCards.Any()) {
                    AddElab($"Currently Doubling Down! Use ASAP!");

                    // Called without the spare flag, so a double-down with no known utility spends
                    // every candidate freely.
                    selectionClone = OptimizeSelection_Flip(selectionClone, _knownCards);
                    return selectionClone;
                }
            }

            #endregion DOUBLE-DOWN RESPONSE

            #region HATCHET WITH MEMORY OPTIMIZATION:
            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, false) > 0) { 
                AddElab("Has Hatchet");
                AcreCard[] selection = OptimizeSelection_Hatchet(selectionClone, _knownCards);
                if(selection.Any()) { 
                    AddElab("OptimizeSelection_Hatchet() returned selection");
                    return selection; 
                }
                AddElab("OptimizeSelection_Hatchet() returned nothing");
            }
            #endregion HATCHET WITH MEMORY OPTIMIZATION:

            #region FLIP CARDS IF OPPONENTS HAVE CROWBARS:
            // Enemy crowbars can take held items, which is why this rule hands the candidates to
            // flip optimization.
            if (GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0) { 
                AddElab("Opponent has Crowbar!");
                selectionClone = OptimizeSelection_Flip(selectionClone, _knownCards);
                return selectionClone; 
            }
            #endregion FLIP CARDS IF OPPONENTS HAVE CROWBARS:

            return new AcreCard[0]; // Don't prevent against another spyglass.
        }
        #endregion Selections:

        #region OptimizeCrowbarChoice
        /// <summary>
        /// Picks which enemy locker to pry open. In order it looks for a crowbar (if the rule
        /// allows), an arson, a spyglass during a double-down with no known utility, and a hatchet
        /// when an enemy has one and memory holds a redraw in this player's domain. Then comes a
        /// hatchet when spyglasses outnumber hatchets plus arsons, a spyglass when they are fewer
        /// and an enemy has one, and finally water. A false result keeps the crowbar.
        /// </summary>
        private bool OptimizeCrowbarChoice(ref ShelfSlot _otherShelfSlot) {
            AddElab($"{nameof(OptimizeCrowbarChoice)}()");
            ElabNest();

            UtilityShelf ownUtilityShelf = PlayerUtilityShelf;

            // Simple: Steal crowbars on sight
            if (GameLogic.Instance.Rule_AllowStealingCrowbars && ownUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Crowbar)) {
                AddElab($"Enemy has a CROWBAR!");
                ElabReturn();
                return true; // Watch out! It might go to another AI's shelf!
            }

            // Simple: Steal arsons on sight
            if (ownUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Arson)) {
                AddElab($"Enemy has an ARSON!");
                ElabReturn();
                return true; // Watch out! It might go to another AI's shelf!
            }


            // Complex: Consider double-down state
            AddElab("Is currently Doubling Down? (Might need a spyglass.)");
            if(GameLogic.Instance.IsDoublingDown) {
                // Always steals spyglasses while doubling down if it needs more spyglasses:
                AddElab("TRUE");
                ElabNest();
                AddElab("Any known utility cards on the field?");
                // A throwaway target. Only the true or false result of the memory lookup matters
                // here.
                AcreCard nonExistent = null;
                if(!OptimizeCardSelection_FindKnownUtility(ref nonExistent, false)) {
                    AddElab("FALSE");
                    ElabNest();
                    AddElab("Any opponents have a spyglass?");
                    if(ownUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Spyglass)) {
                        AddElab("TRUE => Steal the SPYGLASS!");
                        ElabReturn();
                        ElabReturn();
                        ElabNewline();
                        return true;
                    }
                    AddElab("FALSE (Don't need to steal a spyglass.)");
                    ElabReturn();
                    ElabReturn();
                    ElabNewline();
                } else {
                    AddElab("TRUE (Don't need to steal a spyglass.)");
                    ElabReturn();
                    ElabNewline();
                }
            }
            else {
                AddElab("FALSE (Don't need to steal a spyglass.)");
                ElabNewline();
            }


            // Calculate
            var ownHatchetCount = ownUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, false);
            var ownArsonCount = ownUtilityShelf.CountOfUtilityType(UtilityType.Arson, false);
            var ownSpyglassCount = ownUtilityShelf.CountOfUtilityType(UtilityType.Spyglass, false);
            var opponentHasSpyglass = GetEnemyCountOfUtilityType(UtilityType.Spyglass) > 0;
            var opponentHasHatchet = GetEnemyCountOfUtilityType(UtilityType.Hatchet) > 0;
            var opponentHasWater = GetEnemyCountOfUtilityType(UtilityType.Water) > 0;
            
            var ownTeamFieldCards = GetAllyFieldCards();
            // Only remembered redraws in this player's own domain count, since an enemy hatchet
            // could be used on those.
            var memoryContainsRedrawCards = SpyglassMemory
                .Where(card => card.AcreEvent == AcreCard.AcreEvents.Redraw)
                .Where(card => ownTeamFieldCards.Contains(card))
                .Any();

            if(opponentHasHatchet && memoryContainsRedrawCards) 
            {
                AddElab($"Opponent has HATCHET! + REDRAW in MEMORY!");
                ElabReturn();
                if (ownUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Hatchet)) { return true; }
            }

            // Holding 3 spyglasses, 1 hatchet and 1 arson gives 3 > 2, so a hatchet is sought to
            // act on what the spyglasses reveal.
            if(ownSpyglassCount > ownHatchetCount+ownArsonCount) 
            {
                AddElab($"Too many spyglasses. Need Hatchet.");
                ElabReturn();
                if (ownUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Hatchet)) { return true; }
            }

            // Holding 1 spyglass and 2 hatchets gives 1 < 2, so an enemy spyglass is taken if one
            // exists. Equal counts skip both this rule and the one above.
            if(opponentHasSpyglass && ownSpyglassCount < ownHatchetCount+ownArsonCount) 
            {
                AddElab($"Need more Spyglasses. Opponent has SPYGLASS!");
                ElabReturn();
                if (ownUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Spyglass)) { return true; }
            }

            //  CONCLUSION_WATER:
            if(opponentHasWater) {
                AddElab($"Opponent has WATER!");
                ElabReturn();
                if (ownUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Water)) { return true; }
            }

            AddElab($"Nothing interesting here...");
            ElabReturn();
            return false;
        }
        #endregion OptimizeCrowbarChoice

        #region OptimizeSelection_Arson:
        /// <summary>
        /// Narrows arson targets to enemy-side cards that are not on fire, not in the graveyard and
        /// not towers. It picks a desired event type from the double-down state and the number of
        /// arsons held. It keeps remembered cards of that type if there are any; otherwise it drops
        /// remembered cards of other types. An empty array means no use.
        /// </summary>
        private AcreCard[] OptimizeSelection_Arson(
            AcreCard[] _selection, 
            AcreCard[] _knownCards, 
            out bool _foundDesiredCardType, 
            out AcreCard.AcreEvents _desiredCardType
        ) {
            AddElab($"{nameof(OptimizeSelection_Arson)}");
            ElabNest();

            #region PrepareLocalVariables
            _foundDesiredCardType = false;
            _desiredCardType = AcreCard.AcreEvents.FoundUtility;
            AcreCard[] ownFieldCards = GetAllyFieldCards();

            // A whitelist for cards that can be used on the other side of the field...
            AcreCard[] whitelistFieldCards = 
                _selection
                    .Where(x => !ownFieldCards.Contains(x))
                    .Where(x => !x.IsOnFire)
                    .Where(x => !x.IsInGraveyard)
                    .Where(x => !x.IsTowerCard)
                    .ToArray();

            _knownCards = 
                _knownCards
                    .Where(x => !ownFieldCards.Contains(x))
                    .Where(x => !x.IsOnFire)
                    .Where(x => !x.IsInGraveyard)
                    .Where(x => !x.IsTowerCard)
                    .ToArray();

            IEnumerable<AcreCard> knownUtilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            IEnumerable<AcreCard> knownRedrawCards = 
                _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            IEnumerable<AcreCard> knownBlankCards = 
                _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Nothing);

            // True with two or more arsons. It shifts the desired type to Redraw, or to Nothing
            // during a Redraw double-down.
            bool getRidOfExtra = PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, false) > 1;
            AcreCard.AcreEvents desiredCardType = GameLogic.Instance.DoubleDownCardType;
            
            // Known redraws are not intersected with the whitelist, so remembered redraws outside
            // _selection still count. For example, 2 known redraws against 2 whitelisted cards
            // returns empty.
            if (knownRedrawCards.Count() >= whitelistFieldCards.Length) {
                AddElab($"[!] Known relevant RedrawCards count: {knownRedrawCards.Count()}");
                ElabNewline();
                AddElab($"[!] Relevant available Cards count: {whitelistFieldCards.Length}");
                ElabNewline();
                AddElab($"Only RedrawCards are available on the opponent's field! Returning empty selection.");
                ElabReturn();
                return new AcreCard[0];
            }
            
            #endregion PrepareLocalVariables

            #region DecideDesiredCardType
            _desiredCardType = AcreCard.AcreEvents.FoundUtility;
            AddElab($"Has Doubled Down? => {GameLogic.Instance.IsDoublingDown.ToString().ToUpper()}");
            ElabNewline();
            if (GameLogic.Instance.IsDoublingDown) {
                AddElab($"Card Type? => {GameLogic.Instance.DoubleDownCardType.ToString().ToUpper()}");
                ElabNewline();
            }
            AddElab($"Has more than one Arson? => {getRidOfExtra}");
            ElabNewline();

            // During a double-down the type comes from DoubleDownCardType. A Nothing round aims at
            // Redraw and a Redraw round aims at Nothing when arsons are spare, otherwise at
            // FoundUtility. A FoundUtility round stays FoundUtility either way.
            if (GameLogic.Instance.IsDoublingDown) {
                if (desiredCardType == AcreCard.AcreEvents.FoundUtility) { _desiredCardType = getRidOfExtra? AcreCard.AcreEvents.FoundUtility : AcreCard.AcreEvents.FoundUtility; }
                if (desiredCardType == AcreCard.AcreEvents.Nothing) { _desiredCardType = getRidOfExtra? AcreCard.AcreEvents.Redraw : AcreCard.AcreEvents.FoundUtility; }
                if (desiredCardType == AcreCard.AcreEvents.Redraw) { _desiredCardType = getRidOfExtra? AcreCard.AcreEvents.Nothing : AcreCard.AcreEvents.FoundUtility; }
            }
            else {  _desiredCardType = getRidOfExtra? AcreCard.AcreEvents.Redraw : AcreCard.AcreEvents.FoundUtility; }

            AddElab($"Desired Card Type => {_desiredCardType.ToString().ToUpper()}");
            ElabNewline();
            #endregion DecideDesiredCardType

            #region ConfidentlyChooseCardToTarget:

            /// PROBLEM: A REDRAW wacks the opponent. Not optimal...

            if (_desiredCardType == AcreCard.AcreEvents.Redraw) {
                _foundDesiredCardType = knownRedrawCards.Any();
                if (_foundDesiredCardType) {
                    whitelistFieldCards = whitelistFieldCards.Where(x => knownRedrawCards.Contains(x)).ToArray();
                }
                else { 
                    // With no remembered card of the desired type, cards remembered as other types
                    // are removed and unknown cards stay.
                    whitelistFieldCards = whitelistFieldCards.Where(x => !knownUtilityCards.Contains(x)).ToArray();
                    whitelistFieldCards = whitelistFieldCards.Where(x => !knownBlankCards.Contains(x)).ToArray();
                }
            }
            else if (_desiredCardType == AcreCard.AcreEvents.Nothing) {
                _foundDesiredCardType = knownBlankCards.Any();
                if (_foundDesiredCardType) {
                    whitelistFieldCards = whitelistFieldCards.Where(x => knownBlankCards.Contains(x)).ToArray();
                } 
                else { 
                    whitelistFieldCards = whitelistFieldCards.Where(x => !knownUtilityCards.Contains(x)).ToArray();
                    whitelistFieldCards = whitelistFieldCards.Where(x => !knownRedrawCards.Contains(x)).ToArray();
                }
            }
            else if (_desiredCardType == AcreCard.AcreEvents.FoundUtility) {
                _foundDesiredCardType = knownUtilityCards.Any();
                if (_foundDesiredCardType) {
                    whitelistFieldCards = whitelistFieldCards.Where(x => knownUtilityCards.Contains(x)).ToArray(); 
                } 
                else { whitelistFieldCards = whitelistFieldCards.Where(x => !knownRedrawCards.Contains(x)).ToArray(); }
            }
            #endregion ConfidentlyChooseCardToTarget
            
            #region DEBUG:
            foreach (var card in whitelistFieldCards)
            {
                DebugOps.DrawSphere(card.transform.position, 0.05f, Color.red, 5);
            }
            #endregion DEBUG:

            AddElab($"Found desired Card Type? => {_foundDesiredCardType.ToString().ToUpper()}");
            ElabReturn();
            return whitelistFieldCards;
        }

        #endregion OptimizeSelection_Arson:
        #region EnemiesInMemory:
        /// <summary>
        /// Counts lockers whose stored utility has the given type. Empty lockers are skipped.
        /// </summary>
        private int GetCountOfUtilityType(ShelfSlot[] _lockers, UtilityType _utilityType) {
            int count = 0;
            for (int i = 0; i < _lockers.Length; i++)
            {
                ShelfSlot shelf = _lockers[i];
                if (shelf.StoredUtility != null) {
                    if (shelf.StoredUtility.UtilityType == _utilityType)
                    { count++; }
                }
            }
            return count;
        }
        #endregion SpyglassMemoryFunctions_EnemyItems:

        #region UtilityCinematics:

        /// <summary>
        /// Called once a utility's effect ends. It always releases the turn flag. If the turn has
        /// not expired, it starts a new TakeTurn, so one turn can spend several utilities before
        /// flipping.
        /// </summary>
        public void OnceUtilityFunctionComplete(bool _isTurnExpired) {
            isTurnInProgress = false;
            if (!_isTurnExpired) {
                Log($"{nameof(OnceUtilityFunctionComplete)}(): Turn is not over. Invoking TakeTurn().\n");
                TakeTurn();
            } else {
                Log($"{nameof(OnceUtilityFunctionComplete)}(): Turn is over. Utility function invokes NextTurn().\n");
            }
        }
        #endregion UtilityCinematics:

        #region Probability:

        [UnusedAttribute]
        private  float CardProbability_(AcreCard.AcreEvents _acreEvent, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards, bool _ruleOutKnownUnendangeredCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards) {
            CleanSpyglassMemory();
            IEnumerable<AcreCard> applicableCards =
                GameLogic.Instance.CardDeck.AcreCards
                    .Where(x => !x.IsOnFire)
                    .Where(x => !x.IsTowerCard);

            if (_ruleOutKnownGraveyardCards) { applicableCards = applicableCards.Where(card => !SpyglassMemory.Contains(card) || !card.IsInGraveyard); }
            if (_ruleOutMutualCards) { applicableCards = applicableCards.Where(card => !SpyglassMemory.Contains(card) || !card.IsMutualCard); }
            if (_ruleOutKnownUnendangeredCards) {
                AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards();
                applicableCards = applicableCards.Where(card => !SpyglassMemory.Contains(card) || availableFieldCards.Contains(card)); 
            }
            if (_ruleOutKnownEnemyCards) { 
                AcreCard[] ownFieldCards = GetAllyFieldCards();
                applicableCards = applicableCards.Where(card => !SpyglassMemory.Contains(card) || ownFieldCards.Contains(card) || (!_ruleOutMutualCards && card.IsMutualCard)); 
            }
            if (_ruleOutKnownAllyCards) { 
                AcreCard[] ownFieldCards = GetAllyFieldCards();
                applicableCards = applicableCards.Where(card => !SpyglassMemory.Contains(card) || !ownFieldCards.Contains(card) || (!_ruleOutMutualCards && card.IsMutualCard)); 
            }

            return
                (float)applicableCards
                    .Where(x => x.AcreEvent == _acreEvent).Count() /
                applicableCards.Count();
        }
        /// <summary>
        /// Remaining cards of the type, minus the remembered ones ruled out by the flags. A type
        /// with none remaining returns 0 before memory is consulted.
        /// </summary>
        private  int CardCount(BraleDor.AcreEvent _acreEvent, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards, bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards) {
            var count = CountRemainingCardsOfType(_acreEvent);
            if (count < 1) { return 0; }
            var removedDecoys = CountOfEliminatedCardsFromMemory(_acreEvent, _ruleOutKnownGraveyardCards, _ruleOutMutualCards, _ruleOutKnownUnavailableCards, _ruleOutKnownEnemyCards, _ruleOutKnownAllyCards);
            count -= removedDecoys;
            return count;
        }
        /// <summary>
        /// Odds that an unknown card has the given event. Both counts are remaining deck maximums
        /// minus burned cards, and the total spans Blank, Redraw and FoundUtility. Known
        /// eliminations are removed from both. With 6 utility, 10 blank and 8 redraw maximums, 2
        /// utilities burned and 1 ruled out: (6−2−1) / (24−2−1) = 3/21 ≈ 0.14.
        /// </summary>
        private  float CardProbability(BraleDor.AcreEvent _acreEvent, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards, bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards) {
            int desiredCardsCount = CountRemainingCardsOfType(_acreEvent);
            if (desiredCardsCount < 1) { return 0; }
            var remainingCardTotal = CountRemainingCardsOfType(BraleDor.AcreEvent.Blank, BraleDor.AcreEvent.Redraw, BraleDor.AcreEvent.FoundUtility); // Includes Graveyard && MutualCard
            if (remainingCardTotal < 1) { return 0; }
            var removedDecoys = CountOfEliminatedCardsFromMemory(_acreEvent, _ruleOutKnownGraveyardCards, _ruleOutMutualCards, _ruleOutKnownUnavailableCards, _ruleOutKnownEnemyCards, _ruleOutKnownAllyCards);
            desiredCardsCount -= removedDecoys;
            remainingCardTotal -= removedDecoys;
            if (remainingCardTotal < 1) { return 0; }
            return (float)desiredCardsCount / remainingCardTotal;
        }
        /// <summary>
        /// Turns CardProbability into a yes or no with one random roll. The reason string records
        /// the event type, the odds and the roll for the trace.
        /// </summary>
        private bool ConfidenceCheck(BraleDor.AcreEvent _type, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards, bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards, out string _reason) {
            _reason = $"{nameof(ConfidenceCheck)}({_type.ToString()})" + " => ";
            var weight =   CardProbability(_type, _ruleOutKnownGraveyardCards, _ruleOutMutualCards, _ruleOutKnownUnavailableCards, _ruleOutKnownEnemyCards, _ruleOutKnownAllyCards);
            return IsConfident(weight, ref _reason);
        }
        /// <summary>
        /// Draws a float from 0 to 1 and succeeds when it is below the odds. Odds of 0 never
        /// succeed, and 0.3 succeeds about 30% of the time.
        /// </summary>
        private bool IsConfident(float _probability01, ref string _reason) {
            float randomValue = MathOps.RandomFloat(0, 1);
            if (randomValue < _probability01) {
                _reason += $"{nameof(IsConfident)}( odds: {_probability01}, roll: {randomValue}) => CERTAIN;";
                return true;
            } else {
                _reason += $"{nameof(IsConfident)}( odds: {_probability01}, roll: {randomValue}) => UNCERTAIN;";
                return false;
            }
        }
        /// <summary>
        /// For each listed type, adds the deck's maximum count, then subtracts the burned cards of
        /// those types. This is the count still in play.
        /// </summary>
        private int CountRemainingCardsOfType(params BraleDor.AcreEvent[] _includedTypes) {
            int count = 0;
            for (int i = 0; i < _includedTypes.Length; i++) { count += GameLogic.Instance.CardDeck.MaxCountCardOfType(_includedTypes[i]); }
            count -= CountBurnedCardsOfType(_includedTypes);
            return count;
        }
        /// <summary>
        /// Scans every deck card and counts those on fire whose event, cast by value to AcreEvent,
        /// is among the listed types.
        /// </summary>
        private int CountBurnedCardsOfType(params BraleDor.AcreEvent[] _includedTypes) {
            int count = 0;
            for (int i = 0; i < GameLogic.Instance.CardDeck.AcreCards.Length; i++)
            {
                AcreCard acreCard = GameLogic.Instance.CardDeck.AcreCards[i];
                if (acreCard.IsOnFire && _includedTypes.Contains((BraleDor.AcreEvent)acreCard.AcreEvent)) { count++; }                
            }
            return count;
        }
        /// <summary>
        /// Each remembered card that is not burned and has the target event is counted at most
        /// once. The else-if chain stops at the first flag that rules it out: mutual, graveyard,
        /// unavailable, enemy-side or ally-side.
        /// </summary>
        private int CountOfEliminatedCardsFromMemory(BraleDor.AcreEvent _acreEvent, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards, bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards) {
            AcreCard[] ownFieldCards = GetAllyFieldCards();
            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards();
            CleanSpyglassMemory();
            int removedDecoys = 0;
            foreach (AcreCard card in SpyglassMemory)
            {
                if (!card.IsOnFire && (BraleDor.AcreEvent)card.AcreEvent == _acreEvent) {
                    if (_ruleOutMutualCards && card.IsMutualCard) { removedDecoys++; }
                    else if (_ruleOutKnownGraveyardCards && card.IsInGraveyard) { removedDecoys++; }
                    else if (_ruleOutKnownUnavailableCards && !availableFieldCards.Contains(card)) { removedDecoys++; }
                    else if (_ruleOutKnownEnemyCards && !ownFieldCards.Contains(card) && (_ruleOutMutualCards || !card.IsMutualCard)) { removedDecoys++; }
                    else if (_ruleOutKnownAllyCards && ownFieldCards.Contains(card) && (_ruleOutMutualCards || !card.IsMutualCard)) { removedDecoys++; }
                }
            }
            return removedDecoys;
        }
        /// <summary>
        /// Counts remembered unburned cards of the event for which the predicate returns false. A
        /// predicate that always returns true yields 0.
        /// </summary>
        private int CountOfEliminatedCardsFromMemory(BraleDor.AcreEvent _acreEvent, Func<AcreCard, bool> _cardCriteria) {
            CleanSpyglassMemory();
            int removedDecoys = 0;
            foreach (AcreCard card in SpyglassMemory) {
                if (card.IsOnFire == false && (BraleDor.AcreEvent)card.AcreEvent == _acreEvent && _cardCriteria.Invoke(card) == false ) { removedDecoys++; }
            }
            return removedDecoys;
        }

        // "https://en.wikipedia.org/wiki/Binomial_distribution"
        // "https://stackoverflow.com/q/36531755" 
        /*
            _desiredCardsCount  = Known cards of desired type
            _totalCount  = Known total number of cards 
            _attempts = Our probability attempts remaining
            Returns = The probability of drawing at least one known desired card
        */
        private float GetProbabilityOfDrawingFromDecayingSet(int _desiredValuesCount, int _totalCount, int _attempts) {
            // Return zero if out of attempts
            if (_attempts <= 0) { return 0; }
            // Zero or negative totals, or no desired cards, give 0 before any division can happen.
            if (_totalCount <= 0) { return 0; }
            if (_desiredValuesCount <= 0) { return 0; }
            // Prompt to check inputs
            if (_desiredValuesCount > _totalCount) { throw new ArgumentException($"Invalid input values.\nEnsure counts and attempts are positive and logical.\n{nameof(_desiredValuesCount)}({_desiredValuesCount}) > {nameof(_totalCount)}({_totalCount})"); }
            // More attempts than cards cannot help, so they are capped. 5 attempts on 3 cards act
            // as 3.
            if (_attempts > _totalCount) { _attempts = _totalCount; }
            // The chance of at least one hit without replacement. With 2 desired among 4 and 2
            // attempts: 0.5 + 0.5 × (2/3) ≈ 0.833, the same as 1 − (2/4 × 1/3).
            float probability = 0; // Total probability of drawing an event type
            float reverseProbability = 1; // Product of probabilities of failures
            // Iterate through all turns
            for (int i = 0; i < _attempts; i++) {
                // _desiredValuesCount stays fixed while _totalCount shrinks. Each pass therefore
                // gives the hit chance after the earlier draws all missed.
                float reversedCoinFlip = ((float)_desiredValuesCount / _totalCount);
                // Add the probability of drawing this turn times the probability we failed until now
                probability += (reverseProbability * reversedCoinFlip);
                // Calculate probability of failure this turn and append it to the accumulated value. If probability is zero, no event type exists in the set
                reverseProbability *= 1 - reversedCoinFlip;
                // Reduce totalValues since a turn ticked by
                _totalCount--;
                // Desired count stays the same, since each later draw assumes all earlier draws failed
            }
            return probability;
        }
        #endregion Probability:

        #region Fitness:
        /// <summary>
        /// Enemy burned non-tower cards minus this player's own burned non-mutual, non-tower cards.
        /// With 3 enemy cards burned and 5 own, the score is −2. The result is also stored for the
        /// debug label.
        /// </summary>
        public int GetRelativeScore() {
            AcreCard[,] fieldCards = GameLogic.Instance.FieldCards;
            var ownFitness = 
                GetAllyFieldCards()
                    .Where(x => !x.IsMutualCard)
                    .Where(x => !x.IsTowerCard)
                    .Where(x => x.IsOnFire)
                    .Count();
            var opponentFitness = 
                GetEnemyFieldCards(false)
                    .Where(x => !x.IsTowerCard)
                    .Where(x => x.IsOnFire)
                    .Count()
                - ownFitness;
            currentRelativeScore = opponentFitness;
            return opponentFitness;
        }
        /// <summary>
        /// True when the score is at or below AIFitnessHandicap. With NORMAL's −7, burning 8 own
        /// cards against 1 enemy card gives −7 and switches on full-knowledge play.
        /// </summary>
        public bool HandicapCheck() {
            // if the AI's relative score <= the AIFitnessHandicap... The AI will use Clairvoyance:
            if (GetRelativeScore() > difficultyConfig.AIFitnessHandicap) { return false; }
            return true;
        }
        #endregion Fitness:


        #region Deliver Utility:

        [UnusedAttribute]
        public void HandleUtilityDelivery() { 
            // Runs the delivery steps over fixed-update frames as a coroutine.
            StartCoroutine(HandleUtilityDelivery_RT());
        }
        [UnusedAttribute]
        private IEnumerator HandleUtilityDelivery_RT() { 
            // Works on the current player's shelf and lift, not on this player's own. It waits
            // until the lift locker holds a utility, then tries to accept it, then to reject it,
            // then to swap it. It records what was turned away, waits 50 fixed steps, dismisses
            // the lift and clears OngoingDelivery.
            UtilityShelf op_UtilityShelf = GameLogic.Instance.GetCurrentPlayerUtilityShelf();
            UtilityLift op_UtilityLift = op_UtilityShelf.UtilityLiftRef;
            ShelfSlot op_UtilityLiftShelfSlot = op_UtilityLift.ShelfSlot;
            while (op_UtilityLiftShelfSlot.StoredUtility == null) { yield return YieldOps.FixedUpdate; }
            UtilityType utilityTypeDelivered = op_UtilityLiftShelfSlot.StoredUtility.UtilityType;
            bool willEndTurn = op_UtilityShelf.AI_TryAcceptDelivery();
            bool wontEndTurn = false;
            if (!willEndTurn) { wontEndTurn = op_UtilityShelf.AI_TryRejectDelivery(); }
            bool willSwapTurns = false;
            if (!wontEndTurn) { willSwapTurns = op_UtilityShelf.AI_TrySwapDeliveryAtRandomIndex(); }
            if (wontEndTurn) { utilitiesRejected.Add(utilityTypeDelivered.ToString()); }
            // After a swap, the lift locker holds the item that was swapped out, and that item's
            // type is recorded.
            if (willSwapTurns) { utilitiesRejected.Add(op_UtilityLiftShelfSlot.StoredUtility.UtilityType.ToString()); }

            for (int i = 0; i < 50; i++) { yield return YieldOps.FixedUpdate; }
            op_UtilityLift.Dismiss();

            GameLogic.Instance.OngoingDelivery = false;
        }

        #endregion Deliver Utility


        #region Materialize Utility:

        /// <summary>
        /// Starts the coroutine that handles a utility delivered to this player's own lift.
        /// </summary>
        public void HandleUtilityMaterialization() { StartCoroutine(HandleUtilityMaterialization_RT()); }
        /// <summary>
        /// Waits for this player's own lift to hold a utility, then accepts it or rejects it. Only
        /// an accepted item plays its materialize cinematic. After 50 fixed steps, a delivered
        /// crowbar may be used at once, which skips the cleanup. Otherwise the lift is dismissed,
        /// its locker's utility destroyed and the delivery flag cleared.
        /// </summary>
        private IEnumerator HandleUtilityMaterialization_RT() { 
            UtilityShelf ownUtilityShelf = PlayerUtilityShelf;
            UtilityLift ownUtilityLift = ownUtilityShelf.UtilityLiftRef;
            ShelfSlot ownUtilityLiftLocker = ownUtilityLift.ShelfSlot;
            while (ownUtilityLiftLocker.StoredUtility == null) { yield return YieldOps.FixedUpdate; }
            Utility storedUtility = ownUtilityLiftLocker.StoredUtility;
            UtilityType utilityTypeDelivered = ownUtilityLiftLocker.StoredUtility.UtilityType;

            bool willAccept = ownUtilityShelf.AI_TryAcceptDelivery();
            if (!willAccept) {
                ownUtilityShelf.AI_TryRejectDelivery();
            }
            if (willAccept) { storedUtility.MaterializeCinematic(); }

            for (int i = 0; i < 50; i++) { yield return YieldOps.FixedUpdate; }

            // The type is checked whether or not the delivery was accepted.
            if (storedUtility.UtilityType == UtilityType.Crowbar) {
                if (HandleCrowbarDelivery(storedUtility)) { yield break; }
            }

            ownUtilityLift.Dismiss();
            ownUtilityLiftLocker.TryDestroyStoredUtility();
            GameLogic.Instance.OngoingDelivery = false;
        }

        /// <summary>
        /// Runs the normal crowbar decision on a crowbar that has just arrived and flushes the
        /// trace. If the crowbar is used, it is removed from whichever own locker holds it. First()
        /// throws if no locker does.
        /// </summary>
        private bool HandleCrowbarDelivery(Utility _crowbar) {
            if (_crowbar.UtilityType != UtilityType.Crowbar) { return false; }

            AddElab($"Crowbar was delivered. Use it immediately?");
            ElabNest();
            bool useCrowbarResult = TryUseStoredUtility(_crowbar);
            Elaborate();
            if (useCrowbarResult)
            {
                var heldCrowbar = PlayerUtilityShelf.Lockers.FlattenArray().Where(shelfSlot => shelfSlot.StoredUtility == _crowbar).First();
                heldCrowbar.RemoveStoredUtility();
            }
            // A true result makes the materialize coroutine stop before dismissing the lift or
            // clearing OngoingDelivery.
            return useCrowbarResult;
        }
        #endregion Materialize Utility:

        #region DoubleDown
        /// <summary>
        /// Chooses stand or double-down for the given card, starts the matching card cinematic
        /// without awaiting it, and flushes the trace.
        /// </summary>
        public void HandleDoubleDown(AcreCard _card) {
            AddElab($"{nameof(HandleDoubleDown)}()");
            if (!ShouldDoubleDown()) { 
                _card.CinematicStand_Async().Forget();
                AddElab($"STAND");
                Elaborate();
                return; 
            } 
            _card.CinematicDoubleDown_Async().Forget();
            AddElab($"DOUBLE DOWN");
            Elaborate();
        }

        /// <summary>
        /// Branches on the event of the card flipped most recently. Nothing uses the blank rules,
        /// while both Redraw and FoundUtility use the redraw rules. A yes then also has to pass the
        /// risk roll unless the branch cleared _checkRiskTolerance.
        /// </summary>
        private bool ShouldDoubleDown() {
            AddElab($"{nameof(ShouldDoubleDown)}()");
            bool _result = false;
            bool _checkRiskTolerance = true;
            switch (GameLogic.Instance.MostRecentCardFlipped.AcreEvent) {
                case AcreCard.AcreEvents.Nothing: { _result = ShouldDoubleDown_Blank(ref _checkRiskTolerance); } break;
                case AcreCard.AcreEvents.Redraw: { _result = ShouldDoubleDown_Redraw(ref _checkRiskTolerance); } break;
                case AcreCard.AcreEvents.FoundUtility: { _result = ShouldDoubleDown_Redraw(ref _checkRiskTolerance); } break;
            }
            if (_result && _checkRiskTolerance) { _result = ShouldDoubleDown_RiskToleranceCheck(); }
            return _result;
        }
        /// <summary>
        /// While handicapped, the X-ray check alone decides and the risk roll is skipped. Otherwise
        /// it says yes when arson would be used, when a utility is remembered, on a confidence pass
        /// for a utility, or when a roll beats the chance of flipping a utility with the spyglasses
        /// held.
        /// </summary>
        private bool ShouldDoubleDown_Redraw(ref bool _checkRiskTolerance) {
            AddElab($"{nameof(ShouldDoubleDown_Redraw)}()");
            ElabNest();
            if(HandicapCheck()) { 
                bool handicapXray = ShouldDoubleDown_Redraw_HandicapXray();
                if(handicapXray) {
                    // Always save Hatchet from that WID BID on the other side of the hut!:
                    if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, false) > 0) { _checkRiskTolerance = false; }
                    _checkRiskTolerance = false;

                    AddElab("TRUE");
                    ElabReturn();
                    return true;
                }
                AddElab("FALSE");
                ElabReturn();
                return false;
            }

            // Double Down if you can wreck face:
            AddElab("Is it possible to use Arson?");
            ElabNest();
            // Runs the full arson decision for its verdict alone. The index is dropped, but its
            // rolls and trace lines still happen.
            if (ShouldUseArson(out int index)) {
                _checkRiskTolerance = false;
                AddElab("TRUE");
                ElabReturn();
                return true;
            }
            
            AddElab("FALSE");
            ElabReturn();

            // Save hatchet if a utility card is in memory:
            AddElab("Any utility cards in memory on the field?");
            AcreCard nonexistentCard = null;
            if(OptimizeCardSelection_FindKnownUtility(ref nonexistentCard, false)) {
                // Always save Hatchet for known utility cards:
                if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, false) > 0) { _checkRiskTolerance = false; }
                AddElab("TRUE");
                ElabReturn();
                return true;
            }
            AddElab("FALSE");
            ElabNewline();

            AddElab("Confidence in finding a utility on the next turn?");
            // Rolls against the odds of a utility, ruling out remembered graveyard, unavailable
            // and enemy cards. A pass returns true and leaves the risk roll on.
            bool dir = ConfidenceCheck(BraleDor.AcreEvent.FoundUtility, true, false, true, true, false, out string dirReason);
            AddElab(dirReason);
            if (dir == true) { ElabReturn(); return true; }
            ElabNewline();

            AddElab("Confidence in finding a utility with the remaining number of spyglasses in the AI's inventory?");
            int utilityCountTotal = CountRemainingCardsOfType(BraleDor.AcreEvent.FoundUtility, BraleDor.AcreEvent.Blank, BraleDor.AcreEvent.Redraw);
            int utilityCountUtility = CountRemainingCardsOfType(BraleDor.AcreEvent.FoundUtility);
            int eliminatedCount = CountOfEliminatedCardsFromMemory(BraleDor.AcreEvent.FoundUtility, cardCriteria => true);
            utilityCountTotal -= eliminatedCount;
            utilityCountUtility -= eliminatedCount;
            // Each held spyglass counts as one attempt. With 3 utilities among 12 remaining and 2
            // spyglasses: 0.25 + 0.75 × 3/11 ≈ 0.45.
            float flipSuccessProb = GetProbabilityOfDrawingFromDecayingSet(utilityCountUtility, utilityCountTotal, PlayerUtilityShelf.CountOfUtilityType(UtilityType.Spyglass, false));
            float randomValue = MathOps.RandomFloat(0, 1);
            if (randomValue < flipSuccessProb) { 
            
                AddElab($"CERTAIN: CalculateProbability( result: {flipSuccessProb}, roll: {randomValue})");
                AddElab($"TRUE");
                ElabReturn();
                AddElab($"ShouldDoubleDown_Redraw(): TRUE");
                ElabReturn();
                return true; 

            } else {

                AddElab($"UNCERTAIN: CalculateProbability( result: {flipSuccessProb}, roll: {randomValue})");
                AddElab($"FALSE");
                ElabNewline();
                AddElab($"ShouldDoubleDown_Redraw(): FALSE");
                ElabReturn();
                return false; 
            }
        }
        /// <summary>
        /// Handicap mode reads real card events. It says yes when arson can reach an enemy card
        /// holding a utility, using actual enemy cards as known. It also says yes when this
        /// player's own domain still has an unburned utility card whose GetEndangeredLevel is above
        /// 0.
        /// </summary>
        private bool ShouldDoubleDown_Redraw_HandicapXray() {
            AddElab($"HANDICAP ACTIVATED: {nameof(ShouldDoubleDown_Redraw_HandicapXray)}()");
            ElabNest();

            // Does the AI have an arson?
            AddElab($"Is there at least ONE Arson in the inventory?");
            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, false) > 0)
            {
                AddElab($"TRUE");
                // The enemy cards serve as both selection and known set, so every real event is
                // visible to the arson filter.
                AcreCard[] selectedTargets = OptimizeSelection_Arson(
                    GetEnemyFieldCards(false), 
                    GetEnemyFieldCards(false), 
                    out _, 
                    out _);

                AddElab($"Is there a card to target on the other side of the field?");
                if (selectedTargets.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility).Any()) 
                {
                    AddElab($"TRUE");
                    ElabReturn();
                    return true;
                }   
                AddElab($"FALSE");
                ElabReturn();         
            }
            AddElab($"FALSE");
            ElabNewline();

            // Should confidence be high that flipping the remaining utility cards will be a good decision: 
            AddElab($"Are there any remaining utility cards available to flip on this side of the field?");
            ElabNest();
            IEnumerable<AcreCard> targetCards = 
                GetAllyFieldCards()
                    .Where(x => !x.IsOnFire && x.AcreEvent == AcreCard.AcreEvents.FoundUtility)
                    .Where(x => x.GetEndangeredLevel() > 0);
            AddElab($"Unburned Cards: {GetAllyFieldCards().Where(x => !x.IsOnFire).Count()}");
            ElabNewline();
            AddElab($"Unburned Utility Cards: {GetAllyFieldCards().Where(x => !x.IsOnFire && x.AcreEvent == AcreCard.AcreEvents.FoundUtility).Count()}");
            ElabNewline();
            AddElab($"Unburned EndangeredLevel Utility Cards: {targetCards.Count()}");
            ElabNewline();
            ElabReturn();
            if(targetCards.Count() > 0)  {
                AddElab($"TRUE");
                ElabReturn();
                return true;
            }
            AddElab($"FALSE");
            ElabNewline();

            AddElab($"FALSE");
            ElabReturn();
            return false;
        }
        /// <summary>
        /// Arson being usable gives yes without a risk roll. Two or more unburned mutual cards also
        /// give yes without one. With exactly one, it gives yes, risk roll included, unless a
        /// confidence roll predicts a Redraw. With none it stands.
        /// </summary>
        private bool ShouldDoubleDown_Blank(ref bool _checkRiskTolerance) {
            AddElab($"{nameof(ShouldDoubleDown_Blank)}"); 
            ElabNest();
            // Double Down without a risk check if you can wreck face:
            AddElab("Is it possible to use Arson?");
            ElabNest();
            if (ShouldUseArson(out int index)) {
                _checkRiskTolerance = false;
                AddElab("TRUE");
                ElabReturn();
                return true;
            }
            AddElab("FALSE");
            ElabNewline();

            // Double down if there's still at least TWO Mutual Cards to target... ( need to rule out the graveyard cards)
            AddElab("Do at least 2 Mutual Cards remain?");
            // Counts every unburned mutual card on the field, read straight from FieldCards, not
            // from memory.
            var mutualCardsInMemory = 
                GameLogic.Instance.FieldCards.FlattenArray()
                    .Where(x => x.IsMutualCard && x.IsOnFire == false)
                    .ToArray();
            AddElab($"{mutualCardsInMemory.Length}");
            if (mutualCardsInMemory.Length > 1) {
                AddElab("TRUE");
                ElabNewline();
                AddElab($"TRUE; DoubleDown on the Blank card!");
                ElabReturn();
                _checkRiskTolerance = false;
                return true; 
            }
            AddElab("FALSE");
            ElabNewline();

            AddElab($"Does at least 1 Mutual Card remain?");
            AddElab($"{mutualCardsInMemory.Length}");
            if (mutualCardsInMemory.Length > 0) {

                // Stand on the blank card unless you're fairly confident in not flipping a redraw on the last card...
                AddElab($"TRUE");
                ElabNewline();
                AddElab($"Confidence in NOT flipping a Redraw on the last Mutual Card?");
                ElabNest();
                // Redraw odds here rule out remembered graveyard, unavailable, enemy and ally
                // cards, but not mutual ones.
                bool redrawConfidence = ConfidenceCheck(BraleDor.AcreEvent.Redraw, true, false, true, true, true, out string redrawReason);
                AddElab(redrawReason);
                ElabNewline();

                if (!redrawConfidence) { 
                    AddElab($"TRUE; Not confident in flipping a Redraw on the last Mutual Card.");
                    ElabReturn();
                    AddElab($"TRUE; DoubleDown on the Blank card!");
                    ElabReturn();
                    return true; 
                }
                AddElab($"FALSE; Too confident in flipping a Redraw on the last Mutual Card.");
                ElabReturn();

            } else {
                AddElab("FALSE");
                ElabNewline(); 
            }

            AddElab("FALSE; STAND on the Blank card!");
            ElabReturn();
            return false;
        }
        /// <summary>
        /// Risk is 1 minus the relative score, floored at 1, and the odds are its reciprocal. A
        /// score of 0 or above gives odds of 1. A score of −3 gives risk 4 and odds 0.25, so the
        /// further behind this player is, the less it doubles down.
        /// </summary>
        private bool ShouldDoubleDown_RiskToleranceCheck() {
            AddElab("Are you sure?");
            float relativeRisk = -(GetRelativeScore()-1);
            relativeRisk = Mathf.Clamp(relativeRisk, 1, Mathf.Infinity);
            float odds = 1f/relativeRisk;
            float roll = UnityEngine.Random.Range(0.00f, 1.00f);
            if (roll < odds) { 
                AddElab($"{nameof(ShouldDoubleDown_RiskToleranceCheck)}( odds: {odds}, roll: {roll})");
                AddElab($"CERTAIN;");
                ElabNewline();
                return true;
            }
            AddElab($"{nameof(ShouldDoubleDown_RiskToleranceCheck)}( odds: {odds}, roll: {roll})");
            AddElab($"UNCERTAIN;");
            ElabNewline();
            return false;
        }
        #endregion DoubleDown

        #region Animator:
        public CinematicRig CinematicRig => cinematicRig;
        public bool IsAnimationFinished {
            get {
                return isAnimationFinished;
            } 
        }

        /// <summary>
        /// Returns false only when no rig is assigned. Otherwise it clears the finished flag and
        /// starts the coroutine that sets it once the clip ends.
        /// </summary>
        public bool TryPlayAnimation(int _index) { // Plays animation by index and returns status of animator process, returns false if the animator doesn't change its animation
            if (cinematicRig == null) { return false; } // Meaning the AI has no animator.
            isAnimationFinished = false; // Reset the boolean for this move.
            StartCoroutine(TryPlayAnimation_RT(_index));
            return true;
        }
        /// <summary>
        /// Records the animator time, plays the clip, waits for the time to drop below that mark as
        /// the clip restarts, then waits for the clip on layer 0 to finish before setting the flag.
        /// </summary>
        private IEnumerator TryPlayAnimation_RT(int _index) {
            float animatorCurrentTime = cinematicRig.Animator.GetActualTime();
            cinematicRig.PlayAnimation(_index);
            while (cinematicRig.Animator.GetActualTime() >= animatorCurrentTime) { yield return YieldOps.FixedUpdate; } 
            while (cinematicRig.IsCurrentClipFinished(0) == false) { yield return YieldOps.FixedUpdate; } 
            isAnimationFinished = true;
        }
        /// <summary>
        /// Starts the same coroutine, then polls about every 1/60 s, up to _timeoutSec × 60 times,
        /// for the animator time to drop. The default 0.5 gives 30 polls. A drop returns true while
        /// the coroutine keeps running to set the finished flag. No drop logs an error and returns
        /// false.
        /// </summary>
        public async UniTask<bool> TryPlayAnimation_Async(int _index, float _timeoutSec = 0.50f) { // Plays animation by index and returns status of animator process, returns false if the animator doesn't change its animation
            if (cinematicRig == null) { return false; } // Meaning the AI has no animator.
            isAnimationFinished = false; // Reset the boolean for this move.
            float animatorCurrentTime = cinematicRig.Animator.GetActualTime();
            StartCoroutine(TryPlayAnimation_RT(_index));
            for (int i = 0; i < _timeoutSec*60; i++) {
                if (cinematicRig.Animator.GetActualTime() < animatorCurrentTime) { return true; }
                await UniTask.Delay(TimeSpan.FromSeconds(1f/60f), false, PlayerLoopTiming.Update, default, false);
            }
            DebugConsole.LogError($"[AIPlayer.cs] {nameof(TryPlayAnimation_Async)}(): Animation call timed out!");
            return false;
        }
        #endregion Animator:

        #region Unity Functions:
        /// <summary>
        /// Only logs a missing fieldBounds; the farthest-card choices need it later. An unassigned
        /// team becomes PlayerNumber, and the warning prints the new value. This throws if the
        /// player is not in AIPlayers.
        /// </summary>
        private void Start() {
            if (fieldBounds == null) {
                Debug.LogError("fieldBounds is unassigned!", gameObject);
            }

            if (teamNumber < 0) {
                SetTeamNumber(PlayerNumber);
                DebugConsole.LogWarning<AIPlayer>($"[WARNING] {nameof(AIPlayer)}.{nameof(TeamNumber)} is -1! Audited {nameof(TeamNumber)}: {StrOps.Colored(teamNumber)}", gameObject);
            }
        }

        /// <summary>
        /// Per-frame work is limited to the debug overlays, which DebugUpdate gates on the dev
        /// console.
        /// </summary>
        private void Update() => DebugUpdate();
        #endregion Unity Functions:

        #region Helper Functions:
        /// <summary>
        /// Writes nothing unless the dev console and debugLog are both on. The log context defaults
        /// to this player's GameObject.
        /// </summary>
        private void Log(string _message, GameObject _context = null) {
            if (GameConfig.IsDevConsoleEnabled() == false) { return; }
            if (debugLog == false) { return; }
            DebugConsole.Log(GetType(), $"{_message}", _context ?? gameObject);
        }
        #endregion Helper Functions:

        #region DEBUG:
        /// <summary>
        /// Each nesting level in the trace indents new lines by two spaces.
        /// </summary>
        private const int indentSize = 2;
        private int indentLevel;
        /// <summary>
        /// Draws both overlays only while the dev console is enabled. Each overlay also checks its
        /// own flag and the cursor camera.
        /// </summary>
        private void DebugUpdate() {
            if (GameConfig.IsDevConsoleEnabled() == false) { return; }
            Debug_DrawSpyglassMemory();
            Debug_DrawRelativeScore();
        }
        /// <summary>
        /// Draws each remembered card's event as a label at its position: B for Nothing, R for
        /// Redraw, U for FoundUtility. Memory is read as stored, without cleaning.
        /// </summary>
        private void Debug_DrawSpyglassMemory() {
            if (d_DrawSpyglassMemory == false) { return; }
            if (NewPlayerController.CursorCameraExists == false) { return; }
            for (int i = 0; i < SpyglassMemory.Count; i++)
            {
                AcreCard card = SpyglassMemory[i];
                switch (card.AcreEvent)
                {
                    case AcreCard.AcreEvents.Nothing: {
                        LineDrawer.Instance?.DrawGUILabel(card.transform.position, NewPlayerController.Instance.CursorCamera, "B");
                    } break;
                    case AcreCard.AcreEvents.Redraw: {
                        LineDrawer.Instance?.DrawGUILabel(card.transform.position, NewPlayerController.Instance.CursorCamera, "R");
                    } break;
                    case AcreCard.AcreEvents.FoundUtility: {
                        LineDrawer.Instance?.DrawGUILabel(card.transform.position, NewPlayerController.Instance.CursorCamera, "U");
                    } break;
                }
            }
        }
        /// <summary>
        /// Shows the last stored relative score with the handicap threshold in parentheses, placed
        /// at the rig's head.
        /// </summary>
        private void Debug_DrawRelativeScore() {
            if (d_DrawRelativeScore == false) { return; }
            if (NewPlayerController.CursorCameraExists == false) { return; }
            LineDrawer.Instance?.DrawGUILabel(
                cinematicRig.Head.position, 
                NewPlayerController.Instance.CursorCamera, 
                $"Score: {currentRelativeScore} ({difficultyConfig.AIFitnessHandicap})");
        }
        /// <summary>
        /// Each entry is joined to the trace with " =&gt; ", so consecutive calls build a chain on
        /// one line.
        /// </summary>
        void AddElab(string _elaboration) {
            decisionRoute.Append($" => {_elaboration}");
        }
        /// <summary>
        /// Logs the whole trace, then clears it and resets indentation so the next decision starts
        /// a fresh trace.
        /// </summary>
        void Elaborate() {
            Log($"ELABORATE:\n{decisionRoute.ToString()}\n");
            decisionRoute.Clear();
            indentLevel = 0;
        }
        /// <summary>
        /// Starts a new trace line indented by indentLevel × 2 spaces. ElabNest and ElabReturn both
        /// end by calling it.
        /// </summary>
        void ElabNewline() {
            decisionRoute.Append($"\n" + new string(' ', indentLevel * indentSize));
        }
        void ElabNest(){
            indentLevel++;
            ElabNewline();
        }
        /// <summary>
        /// Indentation never goes below zero, so an extra return only adds a newline.
        /// </summary>
        void ElabReturn(){
            indentLevel = Math.Max(indentLevel-1, 0);
            ElabNewline();
        }
        /// <summary>
        /// Raises the level and adds two spaces on the current line without starting a new one.
        /// </summary>
        void ElabIndent(){
            indentLevel++;
            decisionRoute.Append(new string(' ', indentSize));
        }
        #region Console:
        [BraleDor.Command("AIPlayer (Solo)", "CMD_HEADER")] private static void CmdHeader() {}
        /// <summary>
        /// Console command taking a 1-based player number, checked against AIPlayers, and an
        /// optional true or false. The flag takes whatever TryParseNextArg_Bool outputs; its
        /// success result is ignored.
        /// </summary>
        [BraleDor.Command("ai_showmemory", "(Solo) View cpu player memory.")]
        static void ProcCmd_CPUShowMemory() {
            if (GameLogic.Instance == null) { 
                DebugConsole.LogError<AIPlayer>($"[ERROR] {nameof(GameLogic)}.{nameof(GameLogic.Instance)} is null!");
                return; 
            }

            string _prefix = "ai_showmemory";
            #region CommandInfo()
            string CommandInfo() { 
                CommandManager.TryGetCommandDesc(_prefix, out string _commandInfo);
                return ""
                    + StrOps.Clrd(StrOps.Qt(_prefix), "#FF5A5A") + "\n"
                    + " - " + _commandInfo + "\n"
                    + " - Usage: <color=#FFFFFF>" + _prefix + " <player-number> <true-false></color>"
                    + "\n";
            }
            #endregion CommandInfo()

            // Header Callbacks:
            if (CommandManager.AnyArgumentProvided() == false)
                { DebugConsole.Log($"{CommandInfo()}"); return; }

            if (CommandManager.TryParseNextArg_Int(out int _playerNumber) == false || GameLogic.Instance.AIPlayers.IsIndexValid(_playerNumber-1) == false)
                { DebugConsole.LogError($"\nERROR: Invalid playernumber!\n"); DebugConsole.Log($"{CommandInfo()}"); return; }

            // Check for optional argument: 
            CommandManager.TryParseNextArg_Bool(out bool _cmdState);
            var aiPlayer = GameLogic.Instance.GetPlayerNumberAIPlayer(_playerNumber);
            aiPlayer.d_DrawSpyglassMemory = _cmdState;
            DebugConsole.Log<AIPlayer>($"{StrOps.QtClrd(_prefix, "#FF5A5A")} {StrOps.Colored(_playerNumber)} set to {StrOps.Colored(aiPlayer.d_DrawSpyglassMemory)}");
        }

        /// <summary>
        /// Same argument handling as ai_showmemory, but it toggles the relative-score label for the
        /// chosen player.
        /// </summary>
        [BraleDor.Command("ai_showscore", "(Solo) View cpu player relative score.")]
        static void ProcCmd_CPUShowScore() {
            if (GameLogic.Instance == null) { 
                DebugConsole.LogError<AIPlayer>($"[ERROR] {nameof(GameLogic)}.{nameof(GameLogic.Instance)} is null!");
                return; 
            }

            string _prefix = "ai_showscore";
            #region CommandInfo()
            string CommandInfo() { 
                CommandManager.TryGetCommandDesc(_prefix, out string _commandInfo);
                return ""
                    + StrOps.Clrd(StrOps.Qt(_prefix), "#FF5A5A") + "\n"
                    + " - " + _commandInfo + "\n"
                    + " - Usage: <color=#FFFFFF>" + _prefix + " <player-number> <true-false></color>"
                    + "\n";
            }
            #endregion CommandInfo()

            // Header Callbacks:
            if (CommandManager.AnyArgumentProvided() == false)
                { DebugConsole.Log($"{CommandInfo()}"); return; }

            if (CommandManager.TryParseNextArg_Int(out int _playerNumber) == false || GameLogic.Instance.AIPlayers.IsIndexValid(_playerNumber-1) == false)
                { DebugConsole.LogError($"\nERROR: Invalid playernumber!\n"); DebugConsole.Log($"{CommandInfo()}"); return; }

            // Check for optional argument: 
            CommandManager.TryParseNextArg_Bool(out bool _cmdState);
            var aiPlayer = GameLogic.Instance.GetPlayerNumberAIPlayer(_playerNumber);
            aiPlayer.d_DrawRelativeScore = _cmdState;
            DebugConsole.Log<AIPlayer>($"{StrOps.QtClrd(_prefix, "#FF5A5A")} {StrOps.Colored(_playerNumber)} set to {StrOps.Colored(aiPlayer.d_DrawRelativeScore)}");
        }

        #endregion Console:
        #endregion DEBUG:
        #endregion Functions (2019 Spaghetti Code)
    }
}
