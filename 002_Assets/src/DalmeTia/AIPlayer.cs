using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using MyBox;
using XtraOps;
using UnityEngine;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using XtraOps.Effects;
#endif
using XtraOps.Types;
using BraleDor;
#if UNRESOLVED_USINGS
using BraleDor.PlayerManagementRoot;
#endif
using Cysharp.Threading.Tasks;
using System.Linq;
using System.Text;

namespace DalmeTia
{
    public class AIPlayer : MonoBehaviour
    {
        public enum AIDifficultyPreset : byte { FAIR, NORMAL, PITY }

        [VInspector.ShowInInspector, Header("DEBUG OPTIONS:"), SerializeField] public static bool s_debugLog = true;

        [CachedResult]                       private int          getPlayerIndex_c    = -1;

        public CancellationToken CTOD { get => ctod; }
        [CachedResult] CancellationToken ctod;
        int GetPlayerIndex()
        {
            if (getPlayerIndex_c != -1) return getPlayerIndex_c;

            for (int i = 0; i < GameLogic.Instance.AIPlayers.Length; i++)
                if (GameLogic.Instance.AIPlayers[i] == this) { getPlayerIndex_c = i; return getPlayerIndex_c; }
            
            throw new Exception($"This AIPlayer isn't in GameLogic.Instance.AIPlayers!");
        }
        public int PlayerIndex       { get => GetPlayerIndex(); }
        public int PlayerNumber      { get => GetPlayerIndex() + 1; }


        [SerializeField]                     int         teamNumber = -1;                                                                             /// <summary>TeamNumber &gt; 0: Affiliates with that number. TeamNumber == 0: Neutral. TeamNumber &lt; 0: Unaffiliated.</summary>
        public int TeamNumber { get => teamNumber; }

        public void SetTeamNumber(int _teamNumber) => teamNumber = _teamNumber;

        [SerializeField] [Tooltip("false = Makes the AIPlayer wait indefinitely for its previous turn sequence to end.")] bool    allowTurnAwaitTimeout   = false;
                         [SerializeField]                                                                                 float   awaitTurnTimeout        = 1;
        bool      isTurnInProgress = false;
        public bool TurnInProgress  { get => isTurnInProgress; }

        [SerializeField] AIDifficultyConfig difficultyConfig = null;
        public AIDifficultyConfig DifficultyConfig { get => difficultyConfig; set => difficultyConfig = value; }

        [MyBox.ReadOnly, SerializeField, Tooltip("Number of unburned AcreCards belonging to this Player's Team.")] short teamScore;

        public static AIDifficultyConfig GetAIDifficultyPreset(AIDifficultyPreset _aiDifficultyPreset)
        {
            AIDifficultyConfig config = new AIDifficultyConfig();

            switch (_aiDifficultyPreset)
            {
                case AIDifficultyPreset.FAIR:
                    config.Flip_Clairvoyance        =    0f;
                    config.Hatchet_Gamble           =   50f;
                    config.Hatchet_CountCards       = true;
                    config.Hatchet_Clairvoyance     =    0f;
                    config.Memory_Probability       =  100f;
                    config.Spyglass_Clairvoyance    =    0f;
                    config.Arson_Gamble             =   50f;
                    config.Arson_CountCards         = true;
                    config.Arson_Clairvoyance       =    0f;
                    config.AIFitnessHandicap        = -127;
                break;


                case AIDifficultyPreset.NORMAL:
                    config.Flip_Clairvoyance        =  0f;
                    config.Hatchet_Gamble           = 50f;
                    config.Hatchet_CountCards       = true;
                    config.Hatchet_Clairvoyance     = 0f;
                    config.Memory_Probability       = 100f;
                    config.Spyglass_Clairvoyance    = 50f;
                    config.Arson_Gamble             = 50f;
                    config.Arson_CountCards         = true;
                    config.Arson_Clairvoyance       = 0f;
                    config.AIFitnessHandicap        = -4;
                break;


                case AIDifficultyPreset.PITY:
                    config.Flip_Clairvoyance        =  25f;
                    config.Hatchet_Gamble           =   0f;
                    config.Hatchet_CountCards       = true;
                    config.Hatchet_Clairvoyance     =  25f;
                    config.Memory_Probability       = 100f;
                    config.Spyglass_Clairvoyance    =  50f;
                    config.Arson_Gamble             = 100f;
                    config.Arson_CountCards         = true;
                    config.Arson_Clairvoyance       =  25f;
                    config.AIFitnessHandicap        = -3;
                break;
            }

            return config;
        }

        [SerializeField, MustBeAssigned] CinematicRig cinematicRig = null;

        #region Camera-Functions
        public void CameraToPlayerSeat()
        {
            if (this.CinematicRig == null)
                throw new NullReferenceException("CinematicRig is unassigned!");

            if (this.CinematicRig.PlayerSeatPOV == null)
                throw new NullReferenceException("CinematicRig.PlayerSeatPOV is unassigned!");

            if (this.CinematicRig.PlayerPOVCrigPoint == null)
                throw new NullReferenceException("CinematicRig.PlayerPOVCrigPoint is unassigned!");

            if (CameraController.Instance == null)
                throw new NullReferenceException("CameraController.Instance is unassigned!");

            if (CameraController.Instance.FieldCamera == null)
                throw new NullReferenceException("CameraController.Instance.FieldCamera is unassigned!");

            CameraController.Instance.FieldCamera.transform.position    = this.CinematicRig.PlayerSeatPOV.position;
            CameraController.Instance.FieldCamera.transform.rotation    = this.CinematicRig.PlayerSeatPOV.rotation;

            CameraController.Instance.CinematicRig.transform.position   = this.CinematicRig.PlayerPOVCrigPoint.position;
            CameraController.Instance.CinematicRig.transform.rotation   = this.CinematicRig.PlayerPOVCrigPoint.rotation;
        }
        #endregion



        StringBuilder decisionRoute = new StringBuilder();
        const int indentSize = 2;
        int indentLevel = 0;

        [SerializeField] bool useUtilities = true;
        #region HandleTakeTurnAsync
        /// <summary>
        /// <para>Possible actions:</para>
        /// <para>a. Start currently selected use utility at the field cards</para>
        /// <para>b. Stand on the currently selected field card</para>
        /// <para>c. Flip another season card</para>
        /// </summary>
        [ServerGuarded] public void HandleTakeTurn() => TakeTurn_Async().Forget();
        [ServerGuarded] async UniTaskVoid TakeTurn_Async()
        {
            try
            {
                if (!NetworkCustomUtilities.Instance.IsHoes) return;

                if (isTurnInProgress)
                {
                    DebugConsole.LogWarning<AIPlayer>($"TakeTurn_Async(): Turn is already in progress! Awaiting current turn to complete...", gameObject);

                    for (int i = 0; i < GameLogic.ScaledTime(50 * awaitTurnTimeout); i++)
                    {
                        if (!allowTurnAwaitTimeout) i--;

                        // Once the turn sequence has completed, this bool will be reset to false and this while loop's exit-condition will be met.
                        if (!isTurnInProgress) break;

                        // Cancel this async function entirely if game ends.
                        if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)) return;

                        if (i >= GameLogic.ScaledTime(50 * awaitTurnTimeout) - 1) DebugConsole.LogWarning<AIPlayer>($"TakeTurn_Async(): TURN AWAIT TIMED OUT!", gameObject);
                    }
                }

                Log($"TakeTurn()| P{PlayerNumber} is thinking...\n");

                // Signal start of AI thinking
                decisionRoute.Append($"P{PlayerNumber}");
                AddElab($"TakeTurn_RT()");

                isTurnInProgress = true;

                // Await the previous turn's utility functions to finish.
                while (GameLogic.Instance.IsTurnStalled)
                {
                    if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)) return;
                }

                // Take time to think
                if (await UniTaskOps.Yield_WhileAlive(CTOD, this, 25, PlayerLoopTiming.FixedUpdate)) return;


                if (TryCheckInventory())
                {
                    AddElab($"TryCheckInventory(): TRUE");
                    ElabReturn();
                    Elaborate();
                    return;
                }
                else AddElab($"TryCheckInventory(): FALSE");

                ElabNewline();

                if (GameLogic.Instance.OngoingDelivery)
                {
                    Log("AI CANNOT flip a card during a delivery! Closing delivery...");

                    // If a utility lift is open, close it.
                    PlayerUtilityShelf.UtilityLiftRef.Dismiss();

                    GameLogic.Instance.DismissAllLifts();

                    GameLogic.Instance.OngoingDelivery = false;

                    isTurnInProgress = false;

                    Elaborate();
                    return;
                }
                
                await cinematicRig.NetPlayAnimation_AwaitFinish_Async(2, 0.5f);

                AcreCard chosenCard = ChooseCardToFlip();

                // Prior to this function: Choose a field card.
                chosenCard.AI_ActionRequest_TryUse(PlayerNumber);
                AddElab("chosenCard.Flip(" + GameLogic.Instance.FieldCards.MatrixCoordinatesOf(chosenCard) + ")");
                Elaborate();

                // Wait for field card flip to complete.
                while (!chosenCard.isFlippingCinematicComplete)
                {
                    if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate)) return;
                }

                await cinematicRig.NetPlayAnimation_AwaitFinish_Async(8, 0.5f);
                cinematicRig.NetPlayAnimation_STCRpc(0);

                isTurnInProgress = false;


                return;
            }
            catch (Exception e)
            {
                DebugConsole.LogError<AIPlayer>($"{e}", gameObject);
                LogError("BREAK!");
                isTurnInProgress = false;
            }
        }
        #endregion

        private AcreCard ChooseCardToFlip()
        {
            AddElab($"ChooseCardToFlip();");

            ElabNest();

            AcreCard[] optimizedSelection = GameLogic.Instance.GetAvailableFieldCards().ToArray();

            CleanSpyglassMemory();


            // Determine which cards to include in the consideration set.
            AcreCard[] unevaluatedCards = HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Flip_Clairvoyance) 
                                        ? optimizedSelection : SpyglassMemory.ToArray();

            // Optimize the selection
            optimizedSelection = OptimizeSelection_Flip(optimizedSelection, unevaluatedCards, !GameLogic.Instance.IsDoublingDown && GameLogic.Instance.Rule_AllowDoublingDown);


            // Select one targetCard from chosen AcreCards array.
            AcreCard chosenCard = optimizedSelection.X_GetRandom();

            
            AddElab($"CHOSEN CARD: {GameLogic.Instance.FieldCards.MatrixCoordinatesOf(chosenCard)}");
            ElabNewline();
            
            return chosenCard;
        }

        private bool TryCheckInventory()
        {
            if (!useUtilities) return false;

            AddElab("TryCheckInventory()");

            ElabNest();

            if (!GameLogic.Instance.Rule_AllowTeamUtilityShare)
            {
                bool teamInventoryEmpty = TryCheckOwnInventory();
                AddElab($"TryCheckInventory(): {teamInventoryEmpty}");
                ElabReturn();
                return teamInventoryEmpty;
            }
            else
            {
                if (TryCheckAlliesInventory())
                {
                    AddElab("TryCheckInventory(): TRUE");
                    ElabReturn();
                    return true;
                }
                else
                {
                    AddElab("TryCheckInventory(): FALSE");
                    ElabReturn();
                    return false;
                }
            }
        }

        public UtilityShelf PlayerUtilityShelf { get => GameLogic.Instance.GetPlayerNumberUtilityShelf(PlayerNumber); }

        public AIPlayer[] GetAllyAIPlayers()
        {
            HashSet<AIPlayer> aiPlayersSet_Team = new HashSet<AIPlayer>();

            foreach (var aiPlayer in GameLogic.Instance.AIPlayers)
                if (aiPlayer.TeamNumber == TeamNumber)
                    aiPlayersSet_Team.Add(aiPlayer);

            return aiPlayersSet_Team.ToArray();
        }
        public AIPlayer[] GetEnemyAIPlayers()
        {
            HashSet<AIPlayer> aiPlayersSet_enemy = new HashSet<AIPlayer>();

            foreach (AIPlayer otherAIPlayer in GameLogic.Instance.AIPlayers)
                if (otherAIPlayer.TeamNumber != TeamNumber)
                    aiPlayersSet_enemy.Add(otherAIPlayer);

            return aiPlayersSet_enemy.ToArray();
        }

        public AIPlayer GetLeadingEnemy()
        {
            // The enemy AIPlayer with the highest team score leads; ties are broken by upkeep.
            AIPlayer[] enemyAIs = GetEnemyAIPlayers().Randomized();

            AIPlayer biggestThreatAI = null;

            short enemyScore          = -1;
            short enemyUpkeep         = -1;

            short highestTeamScoreSoFar     = -1;
            short highestTeamUpkeepSoFar    = -1;


            foreach (AIPlayer threat in enemyAIs)
            {
                enemyScore = threat.GetTeamScore();
                
                if (enemyScore == highestTeamScoreSoFar)
                {
                    enemyUpkeep = threat.PlayerUtilityShelf.GetOccupiedLockers().ShortLength();

                    // On equal Team-Score, determine which has the higher Upkeep.
                    if (enemyUpkeep > highestTeamUpkeepSoFar)
                    {
                        highestTeamUpkeepSoFar    = enemyUpkeep;
                        biggestThreatAI           = threat;
                    }
                }
                else if (enemyScore >= highestTeamScoreSoFar)
                {
                    highestTeamScoreSoFar = enemyScore;
                    biggestThreatAI       = threat;
                }
            }

            return biggestThreatAI;
        }



        // This AIPlayer's Domain + Unaligned Cards == GetFieldCards()
        // This AIPlayer's Domain - Unaligned Cards == GetAllyFieldCards()
        public AcreCard[] GetFieldCards(bool _includeMutualCards = true)
        {
            if (_includeMutualCards) return GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(PlayerNumber);
            else                     return GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(PlayerNumber).Where(card => !card.IsMutualCard).ToArray();
        }

        public AcreCard[] GetAllyFieldCards()
        {
            List<AcreCard> ownFieldCards = new List<AcreCard>();
            for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
            {
                AcreCard card = GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i);
                if (card.IsOwnedByTeamNumber(TeamNumber)) ownFieldCards.Add(card);
            }
            
            return ownFieldCards.ToArray();
        }

        public AcreCard[] GetEnemyFieldCards(bool _includeMutualCards = true)
        {
            List<AcreCard> enemyFieldCards = new List<AcreCard>();
            for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
            {
                AcreCard card = GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i);

                if (!card.IsOwnedByTeamNumber(TeamNumber) || (_includeMutualCards && card.IsMutualCard))
                {
                    enemyFieldCards.Add(card);
                }
            }
            
            return enemyFieldCards.ToArray();
        }

        public int GetEnemyCountOfUtilityType(UtilityType _utilityType)
        {
            int numberOfAcreChoppers = 0;

            foreach (UtilityShelf enemyUtilityShelf in PlayerUtilityShelf.GetEnemyUtilityShelfs())
            {
                numberOfAcreChoppers += enemyUtilityShelf.CountOfUtilityType(_utilityType, false);
            }

            return numberOfAcreChoppers;
        }

        #region Team-Based Functions
        public bool IsTeamAlive()
        {
            // If no tower cards are available, then the team is dead.
            if (!GetAllyFieldCards().Where(card => card.IsTowerCard && !card.IsOnFire).Any()) return false;

            return true;
        }

        public short GetTeamScore()
        {
            // Count available team cards - burned cards - mutual cards.
            AcreCard[] teamAvailableFieldCards = GetAllyFieldCards().Where(x => !x.IsMutualCard).ToArray();

            int burnedTeamFieldCardsCount = teamAvailableFieldCards.Where(x => x.IsOnFire).Count();

            return (short)(teamAvailableFieldCards.Length - burnedTeamFieldCardsCount);
        }

        [SerializeField, MyBox.ReadOnly, Tooltip("Score relative to collective enemy's score.")] short currentRelativeScore;
        public short GetRelativeScore()
        {
            // Get available field cards by both teams.
            AcreCard[] ownAvailableFieldCards = GetAllyFieldCards().Where(x => !x.IsMutualCard && !x.IsTowerCard).ToArray();

            int dausCardCount = ownAvailableFieldCards.Where(x => x.IsOnFire).Count();


            AcreCard[] enemyAvailableFieldCards = GetEnemyFieldCards(false).Where(x => !x.IsMutualCard && !x.IsTowerCard).ToArray();

            int enemyDausCardCount = MathOps.RoundToInt((float)enemyAvailableFieldCards.Where(x => x.IsOnFire).Count() / enemyAvailableFieldCards.Length * ownAvailableFieldCards.Length);


            // Then compare the relative percentages of each set of card.
            currentRelativeScore = (short)(enemyDausCardCount - dausCardCount);

            return currentRelativeScore;
        }
        #endregion


        #region Inventory-AI
        private bool TryCheckOwnInventory()
        {
            AddElab("TryCheckOwnInventory()");
            ElabNest();

            UtilityShelf playerUtilityShelf = PlayerUtilityShelf;
            Locker camyUtilityLocker        = null;

            UtilityType[] utilityPriority = SharedUtility.LegalUtilityTypes.CreateCopy();
            utilityPriority.MoveElementToFront(UtilityType.Hatchet);
            utilityPriority.MoveElementToFront(UtilityType.Arson);
            utilityPriority.MoveElementToFront(UtilityType.Crowbar);
            utilityPriority.MoveElementToFront(UtilityType.Spyglass);
            utilityPriority.MoveElementToFront(UtilityType.Water);

            foreach (UtilityType utilityType in utilityPriority)
            {
                if (playerUtilityShelf.TryGetFirstLockerContainingUtility(ref camyUtilityLocker, utilityType) && TryUseStoredUtility(camyUtilityLocker.StoredUtility))
                {
                    camyUtilityLocker.AI_RemoveStoredUtility();
                    AddElab($"TryCheckOwnInventory(): TRUE; {utilityType}");
                    ElabReturn();
                    return true;
                }
            }

            AddElab("TryCheckOwnInventory(): FALSE");
            ElabReturn();

            return false;
        }

        private bool TryCheckAlliesInventory()
        {
            AddElab("TryCheckAlliesInventory()");
            ElabNest();

            UtilityShelf playerUtilityShelf = PlayerUtilityShelf;
            Locker camyUtilityLocker        = null;

            if (playerUtilityShelf.TryGetAllyFirstLockerContainingUtility(ref camyUtilityLocker, UtilityType.Water) && TryUseStoredUtility(camyUtilityLocker.StoredUtility))
            {
                camyUtilityLocker.AI_RemoveStoredUtility();
                AddElab("TryCheckAlliesInventory(): TRUE");
                ElabReturn();
                return true;
            }

            if (playerUtilityShelf.TryGetAllyFirstLockerContainingUtility(ref camyUtilityLocker, UtilityType.Spyglass) && TryUseStoredUtility(camyUtilityLocker.StoredUtility))
            {
                camyUtilityLocker.AI_RemoveStoredUtility();
                AddElab("TryCheckAlliesInventory(): TRUE");
                ElabReturn();
                return true;
            }

            if (playerUtilityShelf.TryGetAllyFirstLockerContainingUtility(ref camyUtilityLocker, UtilityType.Crowbar) && TryUseStoredUtility(camyUtilityLocker.StoredUtility))
            {
                camyUtilityLocker.AI_RemoveStoredUtility();
                AddElab("TryCheckAlliesInventory(): TRUE");
                ElabReturn();
                return true;
            }

            if (playerUtilityShelf.TryGetAllyFirstLockerContainingUtility(ref camyUtilityLocker, UtilityType.Arson) && TryUseStoredUtility(camyUtilityLocker.StoredUtility))
            {
                camyUtilityLocker.AI_RemoveStoredUtility();
                AddElab("TryCheckAlliesInventory(): TRUE");
                ElabReturn();
                return true;
            }

            if (playerUtilityShelf.TryGetAllyFirstLockerContainingUtility(ref camyUtilityLocker, UtilityType.Hatchet) && TryUseStoredUtility(camyUtilityLocker.StoredUtility))
            {
                camyUtilityLocker.AI_RemoveStoredUtility();
                AddElab("TryCheckAlliesInventory(): TRUE");
                ElabReturn();
                return true;
            }

            AddElab("TryCheckAlliesInventory(): FALSE");
            ElabReturn();

            return false;
        }

        #region Utility Functions
        private AcreCard[] OptimizeSelection_Flip(AcreCard[] _selection, AcreCard[] _knownCards, bool _keepSpareUtility = false)
        {
            // Filter all unflipped cards.
            AcreCard[] unflippedCards = _selection.Where(x => GameLogic.Instance.GetAvailableFieldCards().Contains(x)).ToArray();

            // Filter all card items in the previous set to only cards belonging to unflippedcards.
            _knownCards = _knownCards.Where(x => unflippedCards.Contains(x)).ToArray();

            // Remembered cards among the unflipped cards.
            AcreCard[] sparedCards = SpyglassMemory.Where(x => unflippedCards.Contains(x)).ToArray();


            AcreCard[] mutualCards = unflippedCards.Where(x => x.IsMutualCard).ToArray();

            if (mutualCards.Any()) return mutualCards;


            var knownUtilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            var sparedUtilityCards = sparedCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);

            if (knownUtilityCards.Count() > 1)
            {
                _selection = knownUtilityCards.ToArray();

                if (_keepSpareUtility && sparedUtilityCards.Count() > 0) { _selection = _selection.Removed(sparedUtilityCards.First()); }

                return _selection;
            }


            var knownRedrawCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);

            var currentSelection = unflippedCards.Where(x => !x.IsTowerCard).ToArray();

            var optimizedSelection = currentSelection.Where(x => !knownUtilityCards.Contains(x)).ToArray();

            var NoTrumpSelection = optimizedSelection.Where(x => !knownRedrawCards.Contains(x)).ToArray();

            if (NoTrumpSelection.Any()) return NoTrumpSelection;
            
            if (optimizedSelection.Any()) return optimizedSelection;
            if (currentSelection.Any()) return currentSelection;

            return unflippedCards;
        }


        private void OptimizeChosenCardByMemory(ref AcreCard _acreCard, bool _includeGraveyard)
        {
            CleanSpyglassMemory();

            if (MathOps.RandomFloat(0f, 100f) > difficultyConfig.Memory_Probability) return;

            // Try to flip an existing known utility card
            if (OptimizeCardSelection_FindKnownUtility(ref _acreCard, _includeGraveyard)) { }

            // If no known utility cards remain, avoid redraws from memory
            else OptimizeCardSelection_AvoidRedraw(ref _acreCard);
        }

        private bool OptimizeCardSelection_FindKnownUtility(ref AcreCard _targetCard, bool _includeGraveyard)
        {
            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards().Where(x => !x.IsTowerCard).ToArray();

            if (!availableFieldCards.Any()) return false;

            // Clean memory
            CleanSpyglassMemory();

            var knownAvailableUtilityCards = SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility).Where(card => availableFieldCards.Contains(card));
            if (!_includeGraveyard) knownAvailableUtilityCards = knownAvailableUtilityCards.Where(card => !card.IsInGraveyard);

            // If there IS a utility card to flip, and we remember it, re-pick targetted card
            if (knownAvailableUtilityCards.Any())
            {
                Log($"TryRememberUtilityCard():  FLIPPED UTILITY-CARD WITH MEMORY.");
                _targetCard = knownAvailableUtilityCards.First();

                return true;
            }

            else return false;
        }

        private void OptimizeCardSelection_AvoidRedraw(ref AcreCard _targetCard)
        {
            // If the AI card IS claimed to be a redraw, and there exists a known redraw card, try not to flip that card, by picking something else
            var knownRedrawCards = SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            if (!knownRedrawCards.Contains(_targetCard)) return;


            AcreCard[] knownAvailableUnredrawCards = GameLogic.Instance.GetAvailableFieldCards().Where(card => !knownRedrawCards.Contains(card) && !card.IsTowerCard).ToArray();

            // If alternative or multiple alternative options exist.
            if (!knownAvailableUnredrawCards.Any()) return;

            Log($"TryAvoidRedrawCard(): AVOIDED REDRAW-CARD WITH MEMORY.");
            _targetCard = knownAvailableUnredrawCards.X_GetRandom();
        }



        [SerializeField] List<AcreCard> SpyglassMemory       = new List<AcreCard>();
        [ServerGuarded] public void SpyglassMemoryAdmit(AcreCard _acreCard)
        {
            if (!NetworkCustomUtilities.Instance.IsServer) return;

            // Give the option to admit the acrecard to the list of knownCards for all players
            if (GameLogic.Instance.Rule_AllowCollectiveCardPeeking)
            {
                AIPlayer[] allyAIs = GetAllyAIPlayers();
                foreach (AIPlayer allyAIPlayer in allyAIs) allyAIPlayer.SpyglassMemory.Add(_acreCard);
            }
            else SpyglassMemory.Add(_acreCard);
        }

        private void CleanSpyglassMemory() => SpyglassMemory = SpyglassMemory.Where(card => card != null && card.gameObject.activeInHierarchy && !card.IsOnFire).Distinct().ToList();

        public void WipeSpyglassMemory() => SpyglassMemory.Clear();
        #endregion
        #endregion

        #region Utility-AI
        #region Use-Utility Functions
        private bool TryUseStoredUtility(Utility _utility)
        {
            if (_utility == null) return false;

            bool shouldUse = false;

            int _acreCardIndex = 0; // int in lieu of Vector2Int.
            MatrixCoordinates _targetCoords = new MatrixCoordinates();

            switch (_utility.UtilityTypeSwitch)
            {
                case UtilityType.X_BearTrap:
                shouldUse       = ShouldUseBearTrap(out _acreCardIndex);
                _targetCoords   = GameLogic.Instance.FieldCards.CoordsAtFlatIndex(_acreCardIndex);
                break;

                case UtilityType.Hatchet:
                shouldUse       = ShouldUseHatchet(out _acreCardIndex);
                _targetCoords   = GameLogic.Instance.FieldCards.CoordsAtFlatIndex(_acreCardIndex);
                break;

                case UtilityType.Spyglass:
                shouldUse       = ShouldUseSpyglass(out _acreCardIndex);
                _targetCoords   = GameLogic.Instance.FieldCards.CoordsAtFlatIndex(_acreCardIndex);
                break;

                case UtilityType.Water:
                shouldUse       = ShouldUseWater(out _acreCardIndex);
                _targetCoords   = GameLogic.Instance.FieldCards.CoordsAtFlatIndex(_acreCardIndex);
                break;

                // Cross-Board Utilities
                case UtilityType.Crowbar:
                shouldUse       = ShouldUseCrowbar(out _acreCardIndex);
                Locker otherShelfSlot   = GameLogic.Instance.GetCurrentAIPlayer().PlayerUtilityShelf.GetEnemyLockers()[_acreCardIndex];
                _targetCoords.Column    = otherShelfSlot.PlayerNumber;
                _targetCoords.Row       = otherShelfSlot.UtilityShelfFlatIndex;
                break;

                case UtilityType.Arson:
                shouldUse       = ShouldUseArson(out _acreCardIndex);
                _targetCoords   = GameLogic.Instance.FieldCards.CoordsAtFlatIndex(_acreCardIndex);
                break;

                // Land-Onkeep Utilities
#if OTHER_GAME_CODE // Left out: UtilityType.Fire is another game's utility type; this game has none.
                case UtilityType.Fire:
                break;
#endif
                default: break;
            }

            if (shouldUse) _utility.AI_ActionRequest_TryExecute(_targetCoords, PlayerNumber);

            return shouldUse;
        }



        private bool ShouldUseBearTrap(out int _acreCardIndex)
        {
            _acreCardIndex = 0;

            if (GameLogic.Instance.OngoingDelivery) { return false; }

            return true;
        }
        private bool ShouldUseHatchet(out int _acreCardIndex)
        {
            _acreCardIndex = 0;

            AddElab("ShouldUseHatchet");
            ElabNest();

            if (GameLogic.Instance.OngoingDelivery)
            {
                AddElab("Cannot use this during a delivery! => FALSE;");
                ElabReturn();
                return false;
            }

            if (GameLogic.Instance.IsDoublingDown && difficultyConfig.Hatchet_UseInDoubleDown)
            {
                bool doubleDownHatchet = ShouldUseHatchet_DoubleDown(out _acreCardIndex);

                AddElab($"{doubleDownHatchet.ToString().ToUpper()};");
                ElabReturn();

                return doubleDownHatchet;
            }

            if (GameLogic.Instance.GetAvailableFieldCards().Where(x => x.IsMutualCard).Any())
            {
                AddElab("FALSE; Unflipped cards in middle row.");
                ElabReturn();
                return false;
            }


            AcreCard[] availableFieldCards = GameLogic.Instance.GetAvailableFieldCards().Where(x => (GameLogic.Instance.IsDoublingDown || !x.IsMutualCard) && !x.IsTowerCard).ToArray();

            AcreCard[] optimizedSelection = availableFieldCards;

            string reason = string.Empty;

            CleanSpyglassMemory();

            if (MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability)
                optimizedSelection = OptimizeSelection_Hatchet(availableFieldCards, SpyglassMemory.ToArray());


            bool gambleCheck = !SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw && optimizedSelection.Contains(x)).Any();
            AddElab($"Any available Redraw cards in memory? => {(!gambleCheck).ToString().ToUpper()};");
            if (!gambleCheck) ElabReturn();
            else ElabNewline();


            if (gambleCheck && (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Hatchet_Clairvoyance)))
            {
                AddElab("Psychic check PASSED.");
                ElabReturn();
                optimizedSelection = OptimizeSelection_Hatchet(availableFieldCards, availableFieldCards);
            }
            else if (gambleCheck && HatchetConfidenceCheck(AcreEvent.Redraw, out reason)) { AddElab("TRUE;"); ElabReturn(); }
            else if (gambleCheck && !(MathOps.RandomFloat(0, 100) < difficultyConfig.Hatchet_Gamble))
            {
                AddElab("FALSE; Failed GAMBLE Check.");
                ElabReturn();
                return false;
            }
            else if (gambleCheck) { AddElab("Passed GAMBLE check."); ElabReturn(); }

            if (optimizedSelection.Length < 1)
            {
                AddElab("FALSE; No cards to flip.");
                ElabReturn();
                return false;
            }

            AcreCard[,] fieldCards = GameLogic.Instance.FieldCards;
            _acreCardIndex = fieldCards.FlatIndexOf(optimizedSelection.X_GetRandom());

            AddElab("TRUE;");
            ElabReturn();
            return true;

            bool HatchetConfidenceCheck(AcreEvent _type, out string _reason)
            {
                if (!difficultyConfig.Hatchet_CountCards) { _reason = $"Hatchet_CountCards DISABLED"; return false; }

                return ConfidenceCheck(_type, true, true, true, true, false, out _reason);
            }
        }
        private bool ShouldUseHatchet_DoubleDown(out int _acreCardIndex)
        {
            _acreCardIndex = 0;

            AddElab($"ShouldUseHatchet_DoubleDown");
            ElabNest();

            AcreCard[] all = GameLogic.Instance.GetAvailableFieldCards().Where(x => !x.IsTowerCard).ToArray();
            AcreCard[] optimizedSelection = all;

            CleanSpyglassMemory();

            // Save the hatchet for a known redraw card, if one is available.
            if (SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw && optimizedSelection.Contains(x)).Any())
            {
                AddElab("FALSE; Saving Hatchet for KnownAvailableRedrawCard.");
                ElabReturn();
                return false;
            }

            // Otherwise: does the CPU remember a redraw card? Then keep playing it safe - avoid flipping it.
            if (MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability)
                optimizedSelection = OptimizeSelection_Hatchet(all, SpyglassMemory.ToArray());


            bool gambleCheck = !SpyglassMemory.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility && optimizedSelection.Contains(x)).Any();
            AddElab($"Any available Utility cards in memory? => {gambleCheck.ToString().ToUpper()};");
            if (!gambleCheck) ElabReturn();
            else ElabNewline();

            if (gambleCheck)
            {
                if (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Hatchet_Clairvoyance))
                {
                    AddElab("Psychic check PASSED.");
                    ElabNewline();
                    optimizedSelection = OptimizeSelection_Hatchet(all, all);
                }
            }
                

            if (optimizedSelection.Length < 1)
            {
                AddElab("FALSE; No cards to flip.");
                ElabReturn();
                return false;
            }

            AcreCard[,] fieldCards = GameLogic.Instance.FieldCards;
            _acreCardIndex = fieldCards.FlatIndexOf(optimizedSelection.X_GetRandom());

            AddElab($"Already doubling down. Let it ride. => TRUE;");
            ElabReturn();

            return true;
        }

        private bool ShouldUseSpyglass(out int _acreCardIndex)
        {
            _acreCardIndex = 0;

            AddElab("ShouldUseSpyglass()");
            ElabNest();

            if (GameLogic.Instance.OngoingDelivery)
            {
                AddElab("Cannot use this during a delivery! => FALSE;");
                ElabReturn();
                return false;
            }


            // Only consider cards that are not burning, not Mutual Cards, not Tower Cards, and not already remembered.
            List<AcreCard> unspiedFieldCards = new List<AcreCard>();
            for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
            {
                AcreCard card = GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i);
                if (!card.IsOnFire && !card.IsMutualCard && !card.IsTowerCard && !SpyglassMemory.Contains(card)) unspiedFieldCards.Add(card);
            }


            AcreCard[] unspiedFieldCards_Array = unspiedFieldCards.ToArray();

            if (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Spyglass_Clairvoyance)) { AddElab("Passed PSYCHIC check"); unspiedFieldCards_Array = OptimizeSelection_Spyglass(unspiedFieldCards_Array, unspiedFieldCards_Array); }
            else if (MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability)      { AddElab("Passed MEMORY check");  unspiedFieldCards_Array = OptimizeSelection_Spyglass(unspiedFieldCards_Array, SpyglassMemory.ToArray()); }


            if (unspiedFieldCards_Array.Length < 1)
            {
                AddElab("No card selection to flip! => FALSE");
                ElabReturn();
                return false;
            }

            AcreCard selectedCard = unspiedFieldCards_Array.X_GetRandom();

            _acreCardIndex = GameLogic.Instance.FieldCards.FlatIndexOf(selectedCard);

            AddElab($"TRUE;");
            ElabReturn();
            return true;
        }

        private bool ShouldUseWater(out int _acreCardIndex)
        {
            _acreCardIndex = 0;

            AddElab("ShouldUseWater()");
            ElabNest();

            if (GameLogic.Instance.OngoingDelivery) { return false; }

            List<AcreCard> camyAutoUsePairs_UseWater = new List<AcreCard>();
            for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
            {
                AcreCard fieldCard = GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i);
                if (fieldCard.IsOnFire && fieldCard.IsOwnedByTeamNumber(TeamNumber) && !fieldCard.IsMutualCard && !fieldCard.IsOpeningCard && !fieldCard.IsTowerCard)
                {
                    camyAutoUsePairs_UseWater.Add(fieldCard);
                }
            }

            if (camyAutoUsePairs_UseWater.Count < 1)
            {
                AddElab("No exclusive field cards are on fire! => FALSE;");
                ElabReturn();
                return false;
            }

            AcreCard waterTarget    = camyAutoUsePairs_UseWater.X_GetRandom();
            SpyglassMemoryAdmit(waterTarget);

            _acreCardIndex          = GameLogic.Instance.FieldCards.FlatIndexOf(waterTarget);

            AddElab($"TRUE;");
            ElabReturn();
            return true;
        }
        private bool ShouldUseCrowbar(out int _lockerIndex)
        {
            _lockerIndex = 0;

            AddElab($"ShouldUseCrowbar()");
            ElabNest();

            // Get all enemy lockers
            Locker[] enemyLockers               = PlayerUtilityShelf.GetEnemyLockers();
            Locker[] enemyPlayerOccupiedLockers = enemyLockers.Where(x => x.StoredUtility != null).ToArray();

            if (!enemyPlayerOccupiedLockers.Any())
            {
                AddElab("Opponent has no utilities! => FALSE;");
                ElabReturn();
                return false;
            }

            // If exists: Start with a preliminary random, that will differ between attentables.
            Locker otherShelfSlot = enemyPlayerOccupiedLockers.X_GetRandom();

            // Now find the right target in the remaining selection. If there is no remaining selection, return false.
            if (OptimizeCrowbarChoice(ref otherShelfSlot))
            {
                _lockerIndex = enemyLockers.IndexOf(otherShelfSlot);

                return true;
            }

            AddElab($"Save crowbar for later. => FALSE;");
            ElabReturn();
            return false;
        }
        private bool ShouldUseArson(out int _acreCardIndex)
        {
            AddElab("ShouldUseArson");
            ElabNest();

            _acreCardIndex = 0;

            if (GameLogic.Instance.OngoingDelivery)
            {
                AddElab("Cannot use this during a delivery! => FALSE;");
                ElabReturn();
                return false;
            }

            // If we have an arson, procede below.
            AddElab($"Is there at least one Arson in the inventory?");
            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare) < 1)
            {
                AddElab("FALSE"); ElabNewline(); AddElab("FALSE"); ElabReturn();
                return false;
            }
            else { AddElab("TRUE"); ElabNewline(); }


            AcreCard[] camyEnemyFieldCards      = GetEnemyFieldCards(false).Where(x => !x.IsOnFire && !x.IsTowerCard).ToArray();

            bool camyHasMultipleArsons = PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare) > 1;

            string reason = string.Empty;

            CleanSpyglassMemory();


            AcreCard[] optimizedFieldCards = camyEnemyFieldCards.ToArray();

            bool foundDesiredCardType = false;

            AcreCard.AcreEvents desiredCardType = AcreCard.AcreEvents.FoundUtility;
            if (MathOps.RandomFloat(0, 100) <= difficultyConfig.Memory_Probability)
            {
                optimizedFieldCards = OptimizeSelection_Arson(camyEnemyFieldCards, SpyglassMemory.ToArray(), out foundDesiredCardType, out desiredCardType);
            }


            if (foundDesiredCardType)
            {
                camyEnemyFieldCards = optimizedFieldCards;

                AddElab($"Found desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
            }
            else if (HandicapCheck() || ClairvoyanceCheck(difficultyConfig.Arson_Clairvoyance))
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
                AddElab($"PsychicCheck: PASSED"); ElabNewline();

                bool isDesiredCardTypeConfirmed;
                AcreCard.AcreEvents desiredCardTypeConfirmed;
                camyEnemyFieldCards = OptimizeSelection_Arson(camyEnemyFieldCards, camyEnemyFieldCards, out isDesiredCardTypeConfirmed, out desiredCardTypeConfirmed);
            }
            else if (ArsonConfidenceCheck((AcreEvent)desiredCardType, out string confidenceReportReason))
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
                AddElab($"PsychicCheck: FAILED"); ElabNewline();
                AddElab(confidenceReportReason); ElabNewline();

                camyEnemyFieldCards = optimizedFieldCards;
            }
            else if (!GetAllyFieldCards().Where(x => !x.IsOnFire && !x.IsTowerCard).Any()) // This sets a hard rule that we can't gamble with friendly fire if we're about to lose the game anyway.
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
                AddElab($"PsychicCheck: FAILED"); ElabNewline();
                AddElab(confidenceReportReason); ElabNewline();


                AddElab("Only one card left. => TRUE;"); ElabNewline();
            }
            else if (camyHasMultipleArsons)
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
                AddElab($"PsychicCheck: FAILED"); ElabNewline();
                AddElab(confidenceReportReason); ElabNewline();

                AddElab("Has more than one Arson. Use anyways => TRUE;"); ElabNewline();
            }
            else if (GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 && GameLogic.Instance.IsDoublingDown && ArsonConfidenceCheck(AcreEvent.Redraw, out reason))
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
                AddElab($"PsychicCheck: FAILED"); ElabNewline();
                AddElab(confidenceReportReason); ElabNewline();

                AddElab("Enemy has a Crowbar! Get rid of this?");

                ElabNest();
                AddElab("Currently doubling down? => TRUE;"); ElabNewline();
                AddElab(reason); ElabNewline();
                AddElab("TRUE;"); ElabReturn();
            }
            else if (MathOps.RandomFloat(0, 100) < difficultyConfig.Arson_Gamble)
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
                AddElab($"PsychicCheck: FAILED"); ElabNewline();
                AddElab(confidenceReportReason); ElabNewline();

                if (GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 && GameLogic.Instance.IsDoublingDown)
                {
                    AddElab("Enemy has a Crowbar! Get rid of this?");

                    ElabNest();
                    AddElab("Currently doubling down? => TRUE;"); ElabNewline();
                    AddElab(reason); ElabNewline();
                    AddElab("FALSE;"); ElabReturn();
                }
                AddElab("Gamble Check => PASSED;"); ElabNewline();
            }
            else
            {
                AddElab($"Unable to find desired card type in memory: {desiredCardType.ToString()}"); ElabNewline();
                AddElab($"PsychicCheck: FAILED"); ElabNewline();
                AddElab(confidenceReportReason); ElabNewline();

                if (GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0 && GameLogic.Instance.IsDoublingDown)
                {
                    AddElab("Enemy has a Crowbar! Get rid of this?");

                    ElabNest();
                    AddElab("Currently doubling down? => TRUE;"); ElabNewline();
                    AddElab(reason); ElabNewline();
                    AddElab("FALSE;"); ElabReturn();
                }
                AddElab("Gamble Check => FAILED;");
                ElabReturn();

                return false;
            }
            



            if (camyEnemyFieldCards.Length < 1)
            {
                AddElab("No field cards to select! => FALSE;");
                ElabReturn();
                return false;
            }

            _acreCardIndex = GameLogic.Instance.FieldCards.FlatIndexOf(camyEnemyFieldCards.X_GetRandom());

            AddElab("Fuck it, we ball."); ElabNewline();
            AddElab("TRUE;");
            ElabReturn();

            return true;
        }

        /// <summary>
        /// <para> Return: A non-zero chance that this AIPlayer can see through the entirety of the field.</para>
        /// <para>Intended purpose: leverage the AI's better-than-human memory and prediction capabilities, to balance multiplayer fairness.</para>
        /// </summary>
        /// <param name="_probability">Chance in percent (0 - 100).</param>
        /// <returns></returns>
        private bool ClairvoyanceCheck(float _probability)
        {
            if (MathOps.RandomFloat(0, 100) >= _probability) return false;

            return true;
        }

        private AcreCard[] OptimizeSelection_Hatchet(AcreCard[] _selection, AcreCard[] _knownCards)
        {
            if (GameLogic.Instance.IsDoublingDown) return OptimizeSelection_Hatchet_DoubleDown(_selection, _knownCards);

            AcreCard[] availableFieldCards    = GameLogic.Instance.GetAvailableFieldCards();

            AcreCard[] selectionClone          = _selection.Where(card => availableFieldCards.Contains(card)).ToArray();
            _knownCards                             = _knownCards.Where(x => selectionClone.Contains(x)).ToArray();

            var utilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            selectionClone = selectionClone.Where(x => !utilityCards.Contains(x)).ToArray();

            var nothingCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Nothing);
            selectionClone = selectionClone.Where(x => !nothingCards.Contains(x)).ToArray();

            // Determine the relevant redraw cards
            var redrawCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);

            if (redrawCards.Any())
                selectionClone = selectionClone.Where(x => redrawCards.Contains(x)).ToArray();

            return selectionClone;
        }

        private AcreCard[] OptimizeSelection_Hatchet_DoubleDown(AcreCard[] _selection, AcreCard[] _knownCards)
        {
            AcreCard[] availableFieldCards    = GameLogic.Instance.GetAvailableFieldCards();

            AcreCard[] selectionClone          = _selection.Where(card => availableFieldCards.Contains(card)).ToArray();
            _knownCards                             = _knownCards.Where(x => selectionClone.Contains(x)).ToArray();

            var blankCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Nothing);
            selectionClone = selectionClone.Where(x => !blankCards.Contains(x)).ToArray();

            var redrawCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            selectionClone = selectionClone.Where(x => !redrawCards.Contains(x)).ToArray();

            var utilityCards = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            if (utilityCards.Any()) selectionClone = selectionClone.Where(x => utilityCards.Contains(x)).ToArray();

            return selectionClone;
        }

        private AcreCard[] OptimizeSelection_Spyglass(AcreCard[] _selection, AcreCard[] _knownCards)
        {
            AcreCard[] optimizedSelection = _selection.ToArray();

            Log(
                "OptimizeSelection_Spyglass():\n" +
                $"    Arsons: {PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare)}\n" +
                $"    Hatchets: {PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, GameLogic.Instance.Rule_AllowTeamUtilityShare)}\n" +
                $"    Opponent Crowbars: {GetEnemyCountOfUtilityType(UtilityType.Crowbar)}"
            );

            // When use_util cards are known
            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare) > 0)
            {
                AddElab($"Has Arson");
                AcreCard[] arsonOptimizedSelection = OptimizeSelection_Arson(optimizedSelection, _knownCards, out _, out _);

                if (arsonOptimizedSelection.Any())
                {
                    AddElab($"OptimizeSelection_Arson() returned selection");
                    return arsonOptimizedSelection;
                }
                else { AddElab($"OptimizeSelection_Arson() returned nothing"); }
            }
            if (GameLogic.Instance.IsDoublingDown)
            {
                // Does not really matter what cartegory of cards we have unless it's use_util. We're just trying to burn more.
                if (!_knownCards.Where(card => card.AcreEvent == AcreCard.AcreEvents.FoundUtility).Any())
                {
                    AddElab($"Currently Doubling Down! Use ASAP!");
                    optimizedSelection = OptimizeSelection_Flip(optimizedSelection, _knownCards);
                    return optimizedSelection;
                }
            }

            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, GameLogic.Instance.Rule_AllowTeamUtilityShare) > 0)
            {
                AddElab($"Has Hatchet");
                AcreCard[] hatchetOptimizedSelection = OptimizeSelection_Hatchet(optimizedSelection, _knownCards);

                if (hatchetOptimizedSelection.Any())
                {
                    AddElab($"OptimizeSelection_Hatchet() returned selection");
                    return hatchetOptimizedSelection;
                }
                else { AddElab($"OptimizeSelection_Hatchet() returned nothing"); }
            }

            if (GetEnemyCountOfUtilityType(UtilityType.Crowbar) > 0)
            {
                AddElab($"Opponent has Crowbar!");
                optimizedSelection = OptimizeSelection_Flip(optimizedSelection, _knownCards);
                return optimizedSelection;
            }

            // If there exists nothing to select after all else that we know...
            return new AcreCard[0];
        }

        private bool OptimizeCrowbarChoice(ref Locker _otherShelfSlot)
        {
            AddElab($"OptimizeCrowbarChoice()");
            ElabNest();

            UtilityShelf camyUtilityShelf = PlayerUtilityShelf;

            // The first utility card target in the selector:
            //      - a crowbar, if stealing Crowbars is allowed
            //      - an arson
            //      - a utility card

            if (GameLogic.Instance.Rule_AllowStealingCrowbars && camyUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Crowbar))
            {
                AddElab($"Enemy has a CROWBAR!");
                ElabReturn();
                return true;
            }
            else if (camyUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Arson))
            {
                AddElab($"Enemy has an ARSON!");
                ElabReturn();
                return true;
            }

            AddElab($"Is currently Doubling Down? (Might need a spyglass.)");
            if (GameLogic.Instance.IsDoublingDown)
            {
                AddElab($"TRUE");
                ElabNest();

                AddElab($"Any known utility cards on the field?");
                AcreCard knownAvailableUtilityCard = null;
                if (!OptimizeCardSelection_FindKnownUtility(ref knownAvailableUtilityCard, false))
                {
                    AddElab($"FALSE");
                    ElabNest();

                    AddElab($"Any opponents have a spyglass?");
                    if (camyUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Spyglass))
                    {
                        AddElab($"TRUE => Steal the SPYGLASS!");
                        ElabReturn();
                        ElabReturn();
                        ElabNewline();
                        return true;
                    }
                    AddElab($"FALSE (Don't need to steal a spyglass.)");
                    ElabReturn();
                    ElabReturn();
                    ElabNewline();
                }
                else
                {
                    AddElab($"TRUE (Don't need to steal a spyglass.)");
                    ElabReturn();
                    ElabNewline();
                }
            }
            else
            {
                AddElab($"FALSE (Don't need to steal a spyglass.)");
                ElabNewline();
            }

            int camyHatchetCount    = camyUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, GameLogic.Instance.Rule_AllowTeamUtilityShare);
            int camyArsonCount      = camyUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare);
            int camySpyglassCount   = camyUtilityShelf.CountOfUtilityType(UtilityType.Spyglass, GameLogic.Instance.Rule_AllowTeamUtilityShare);
            bool theyHaveSpyglass   = GetEnemyCountOfUtilityType(UtilityType.Spyglass) > 0;
            bool theyHaveHatchet    = GetEnemyCountOfUtilityType(UtilityType.Hatchet) > 0;
            bool theyHaveWater      = GetEnemyCountOfUtilityType(UtilityType.Water) > 0;

            AcreCard[] ownTeamFieldCards = GetAllyFieldCards();
            // allyHasRedraw
            bool ownRedrawCardKnown = SpyglassMemory.Where(card => card.AcreEvent == AcreCard.AcreEvents.Redraw).Where(card => ownTeamFieldCards.Contains(card)).Any();


            if (theyHaveHatchet && ownRedrawCardKnown)
            {
                AddElab($"Opponent has HATCHET! + REDRAW in MEMORY!");
                ElabReturn();

                // If you're worried about this and have these resources, steal the hatchet. (Lower priority than arson steals)
                if (camyUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Hatchet))
                {
                    return true;
                }
            }
            if (camySpyglassCount > camyHatchetCount + camyArsonCount)
            {
                AddElab($"Too many spyglasses. Need Hatchet.");
                ElabReturn();

                if (camyUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Hatchet))
                {
                    return true;
                }
            }
            if (theyHaveSpyglass && camySpyglassCount < camyHatchetCount + camyArsonCount)
            {
                AddElab($"Need more Spyglasses. Opponent has SPYGLASS!");
                ElabReturn();

                if (camyUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Spyglass))
                {
                    return true;
                }
            }

            // If you have any resource, disable their ability to use water.
            if (theyHaveWater)
            {
                AddElab($"Opponent has WATER!");
                ElabReturn();
                if (camyUtilityShelf.TryGetEnemyRandomLockerContainingUtility(ref _otherShelfSlot, UtilityType.Water))
                {
                    return true;
                }
            }

            AddElab($"Nothing interesting here...");
            ElabReturn();
            return false;
        }
        private AcreCard[] OptimizeSelection_Arson(AcreCard[] _selection, AcreCard[] _knownCards, out bool _foundDesiredCardType, out AcreCard.AcreEvents _desiredCardType)
        {
            AddElab($"OptimizeSelection_Arson");
            ElabNest();

            _foundDesiredCardType = false;
            _desiredCardType = AcreCard.AcreEvents.FoundUtility;

            AcreCard[] ownFieldCards    = GetAllyFieldCards();

            AcreCard[] selectionClone   = _selection.Where(x => !ownFieldCards.Contains(x) && !x.IsOnFire && !x.IsInGraveyard && !x.IsTowerCard).ToArray();
            _knownCards                 = _knownCards.Where(x => !ownFieldCards.Contains(x) && !x.IsOnFire && !x.IsInGraveyard && !x.IsTowerCard).ToArray();

            var knownUtilityCards     = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility);
            var knownRedrawCards      = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Redraw);
            var knownBlankCards       = _knownCards.Where(x => x.AcreEvent == AcreCard.AcreEvents.Nothing);

            bool camyHasMultipleArsons              = PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare) > 1;

            AcreCard.AcreEvents optimalCardType     = GameLogic.Instance.DoubleDownCardType;


            if (knownRedrawCards.Count() >= selectionClone.Length)
            {
                AddElab($"[!] Known relevant RedrawCards count: {knownRedrawCards.Count()}"); ElabNewline();
                AddElab($"[!] Relevant available Cards count: {selectionClone.Length}"); ElabNewline();
                AddElab($"Only RedrawCards are available on the opponent's field! Returning empty selection.");
                ElabReturn();

                return new AcreCard[0];
            }

            // Default
            _desiredCardType = AcreCard.AcreEvents.FoundUtility;
            AddElab($"Has Doubled Down? => {GameLogic.Instance.IsDoublingDown.ToString().ToUpper()}"); ElabNewline();
            if (GameLogic.Instance.IsDoublingDown) { AddElab($"Card Type? => {optimalCardType.ToString().ToUpper()}"); ElabNewline(); }
            AddElab($"Has more than one Arson? => {camyHasMultipleArsons}"); ElabNewline();
            if (GameLogic.Instance.IsDoublingDown)
            {
                if (optimalCardType == AcreCard.AcreEvents.FoundUtility) { _desiredCardType = camyHasMultipleArsons ? AcreCard.AcreEvents.FoundUtility : AcreCard.AcreEvents.FoundUtility; }
                if (optimalCardType == AcreCard.AcreEvents.Nothing) { _desiredCardType = camyHasMultipleArsons ? AcreCard.AcreEvents.Redraw : AcreCard.AcreEvents.FoundUtility; }
                if (optimalCardType == AcreCard.AcreEvents.Redraw) { _desiredCardType = camyHasMultipleArsons ? AcreCard.AcreEvents.Nothing : AcreCard.AcreEvents.FoundUtility; }
            }
            else { _desiredCardType = camyHasMultipleArsons ? AcreCard.AcreEvents.Redraw : AcreCard.AcreEvents.FoundUtility; }

            AddElab($"Desired Card Type => {_desiredCardType.ToString().ToUpper()}"); ElabNewline();
            if (_desiredCardType == AcreCard.AcreEvents.Redraw)
            {
                _foundDesiredCardType = knownRedrawCards.Any();
                if (_foundDesiredCardType) selectionClone = selectionClone.Where(x => knownRedrawCards.Contains(x)).ToArray();
                else
                {
                    selectionClone = selectionClone.Where(x => !knownUtilityCards.Contains(x)).ToArray();
                    selectionClone = selectionClone.Where(x => !knownBlankCards.Contains(x)).ToArray();
                }
            }
            else if (_desiredCardType == AcreCard.AcreEvents.Nothing)
            {
                _foundDesiredCardType = knownBlankCards.Any();
                if (_foundDesiredCardType) selectionClone = selectionClone.Where(x => knownBlankCards.Contains(x)).ToArray();
                else
                {
                    selectionClone = selectionClone.Where(x => !knownUtilityCards.Contains(x)).ToArray();
                    selectionClone = selectionClone.Where(x => !knownRedrawCards.Contains(x)).ToArray();
                }
            }
            else if (_desiredCardType == AcreCard.AcreEvents.FoundUtility)
            {
                _foundDesiredCardType = knownUtilityCards.Any();
                if (_foundDesiredCardType) selectionClone = selectionClone.Where(x => knownUtilityCards.Contains(x)).ToArray();
                else selectionClone = selectionClone.Where(x => !knownRedrawCards.Contains(x)).ToArray();
            }

            AddElab($"Found desired Card Type? => {_foundDesiredCardType.ToString().ToUpper()}"); ElabReturn();
            return selectionClone;
        }
        public bool TryOptimizeCrowbarChoice(Locker[] _lockers, out Locker _enemyLocker)
        {
            _enemyLocker = null;

            UtilityShelf camyUtilityShelf = PlayerUtilityShelf;

            // The first utility card target in the selector:
            //      - an arson
            //      - a utility card

            if (GameLogic.Instance.Rule_AllowStealingCrowbars && TryGetRandomLockerContainingUtility(_lockers, UtilityType.Crowbar, out Locker crowbarLocker)) { _enemyLocker = crowbarLocker; return true; }
            if (TryGetRandomLockerContainingUtility(_lockers, UtilityType.Arson, out Locker camyArsonLocker)) { _enemyLocker = camyArsonLocker; return true; }

            int camyHatchetCount    = camyUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, GameLogic.Instance.Rule_AllowTeamUtilityShare);
            int camyArsonCount      = camyUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare);
            int camySpyglassCount   = camyUtilityShelf.CountOfUtilityType(UtilityType.Spyglass, GameLogic.Instance.Rule_AllowTeamUtilityShare);
            bool theyHaveSpyglass   = GetCountOfUtilityType(_lockers, UtilityType.Spyglass) > 0;
            bool theyHaveHatchet    = GetCountOfUtilityType(_lockers, UtilityType.Hatchet) > 0;
            bool theyHaveWater      = GetCountOfUtilityType(_lockers, UtilityType.Water) > 0;


            AcreCard[] ownTeamFieldCards    = GetAllyFieldCards();
            bool ownRedrawCardKnown         = SpyglassMemory.Where(card => card.AcreEvent == AcreCard.AcreEvents.Redraw).Where(card => ownTeamFieldCards.Contains(card)).Any();

            
            if (theyHaveHatchet && ownRedrawCardKnown) { if (TryGetRandomLockerContainingUtility(_lockers, UtilityType.Hatchet, out Locker locker3)) { _enemyLocker = locker3; return true; } }

            if (camySpyglassCount > camyHatchetCount + camyArsonCount)
            {
                if (TryGetRandomLockerContainingUtility(_lockers, UtilityType.Hatchet, out Locker locker1)) { _enemyLocker = locker1; return true; }
            }

            if (theyHaveSpyglass && camySpyglassCount < camyHatchetCount + camyArsonCount) { if (TryGetRandomLockerContainingUtility(_lockers, UtilityType.Spyglass, out Locker locker2)) { _enemyLocker = locker2; return true; } }

            if (theyHaveWater) { if (TryGetRandomLockerContainingUtility(_lockers, UtilityType.Water, out Locker locker4)) { _enemyLocker = locker4; return true; } }

            return false;
        }

        // A wrapper function - similar to TryGetFirstLockerContainingUtility
        private bool TryGetRandomLockerContainingUtility(Locker[] _lockers, UtilityType _utilityType, out Locker _locker)
        {
            _locker = null;

            List<Locker> lockerList = new List<Locker>();
            foreach (Locker locker in _lockers)
            {
                if (locker.StoredUtility == null) continue;
                if (locker.StoredUtility.UtilityType == _utilityType) lockerList.Add(locker);
            }

            if (lockerList.Count < 1) { return false; }

            _locker = lockerList.X_GetRandom();
            return true;
        }

        private int GetCountOfUtilityType(Locker[] _lockers, UtilityType _utilityType)
        {
            int count = 0;
            foreach (Locker locker in _lockers)
            {
                if (locker.StoredUtility == null) continue;
                if (locker.StoredUtility.UtilityType == _utilityType) count++;
            }

            return count;
        }
        #endregion

        #region Once-Utilty-Function-Complete Callbacks
        /// <summary>
        /// <para>Call this after each and every utilty-function that may be invoked by an AIPlayer has finished.</para>
        /// <para>The purpose? End the AIPlayer's turn once the utilty-function has ended.</para>
        /// </summary>
        /// <param name="_isTurnExpired">
        /// <para>true  = The turn is over; TakeTurn() is not invoked again.</para>
        /// <para>false = The turn is not over; TakeTurn() is invoked again.</para>
        /// </param>
        public void OnceUtilityFunctionComplete(bool _isTurnExpired)
        {
            // The higher function that invoked TakeTurn() is finished; either don't do anything, or set var to false and end their turn.
            isTurnInProgress = false;

            if (!_isTurnExpired)
            {
                Log($"OnceUtilityFunctionComplete(): Turn is not over. Invoking TakeTurn().\n");
                HandleTakeTurn();
            }
            else Log($"OnceUtilityFunctionComplete(): Turn is over. Utility function invokes NextTurn().\n");
        }

        /// <summary>
        /// <para>Callback for utilities that evoke dynamic deliveries.</para>
        /// <para>Use this once a notable AIPlayer receives a utility mid-turn; a delivered crowbar is used immediately.</para>
        /// </summary>
        [ServerOnly]
        public bool HandleCrowbarDelivery(Utility _utility)
        {
            NetworkOps.ThrowIfNotServer(nameof(HandleCrowbarDelivery));

            // If I got a crowbar, use it immediately. Otherwise, bleed my turn off and wait for further reaction time elapsing.
            if (_utility.UtilityType == UtilityType.Crowbar)
            {
                AddElab("Crowbar was delivered. Use it immediately?");
                ElabNest();

                bool tryUsingUtility = TryUseStoredUtility(_utility);

                Elaborate();

                if (tryUsingUtility)
                {
                    // Remove the utility as it's been used in the locker.
                    PlayerUtilityShelf.Lockers.FlattenArray().Where(shelfSlot => shelfSlot.StoredUtility == _utility).First().AI_RemoveStoredUtility();
                    return true;
                }
            }

            GameLogic.Instance.OngoingDelivery = false;
            return false;
        }
        #endregion

        #region Memory
        private float CardProbability_(AcreCard.AcreEvents _acreEvent, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards,
            bool _ruleOutKnownUnendangeredCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards)
        {
            CleanSpyglassMemory();


            IEnumerable<AcreCard> availableCardsOfGivenType = GameLogic.Instance.CardDeck.AcreCards.Where(x => !x.IsOnFire).Where(x => !x.IsTowerCard);

            if (_ruleOutKnownGraveyardCards)      availableCardsOfGivenType = availableCardsOfGivenType.Where(card => SpyglassMemory.Contains(card) ? !card.IsInGraveyard : true);
            if (_ruleOutMutualCards)              availableCardsOfGivenType = availableCardsOfGivenType.Where(card => SpyglassMemory.Contains(card) ? !card.IsMutualCard : true);
            if (_ruleOutKnownUnendangeredCards)
            {
                AcreCard[] endangeredCards = GameLogic.Instance.GetAvailableFieldCards();
                availableCardsOfGivenType = availableCardsOfGivenType.Where(card => SpyglassMemory.Contains(card) ? endangeredCards.Contains(card) : true);
            }
            if (_ruleOutKnownEnemyCards)
            {            
                AcreCard[] ownFieldCards    = GetAllyFieldCards();
                availableCardsOfGivenType = availableCardsOfGivenType.Where(card => SpyglassMemory.Contains(card) ? ( 
                    ownFieldCards.Contains(card) || (!_ruleOutMutualCards && card.IsMutualCard))
                : true);
            }
            if (_ruleOutKnownAllyCards)
            {
                AcreCard[] ownFieldCards = GetAllyFieldCards();
                availableCardsOfGivenType = availableCardsOfGivenType.Where(card => SpyglassMemory.Contains(card) ? (
                    !ownFieldCards.Contains(card) || (!_ruleOutMutualCards && card.IsMutualCard))
                : true);
            }

            float remainingSpecificCardsInDeckHere = availableCardsOfGivenType.Where(x => x.AcreEvent == _acreEvent).Count();
            float remainingTotalCardsInDeckHere = availableCardsOfGivenType.Count();
            return remainingSpecificCardsInDeckHere / (remainingTotalCardsInDeckHere);
        }

        // Flipped cards must be counted, so it comprehends a deck's entirety
        // Tower cards should not be counted at all

        private int CardCount(AcreEvent _acreEvent, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards,
            bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards)
        {
            // All remaining cards of given type
            int potentialTypedCardsInDeck = CountRemainingCardsOfType(_acreEvent);
            if (potentialTypedCardsInDeck < 1) return 0; // Skip all the fluff if no remaining cards of there type

            // Subtract known cards  by these parameters
            int eliminatedMemoryCards = CountOfEliminatedCardsFromMemory(_acreEvent, _ruleOutKnownGraveyardCards, _ruleOutMutualCards, _ruleOutKnownUnavailableCards, _ruleOutKnownEnemyCards, _ruleOutKnownAllyCards);
            potentialTypedCardsInDeck -= eliminatedMemoryCards;

            return potentialTypedCardsInDeck;
        }

        private float CardProbability(AcreEvent _acreEvent, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards,
            bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards)
        {
            // All remaining cards of given type
            int potentialTypedCardsInDeck   = CountRemainingCardsOfType(_acreEvent);
            if (potentialTypedCardsInDeck   < 1) return 0; // Skip all the fluff if no remaining cards of there type
            int totalCardsInDeckButGiven    = CountRemainingCardsOfType(AcreEvent.Blank, AcreEvent.Redraw, AcreEvent.FoundUtility);
            if (totalCardsInDeckButGiven    < 1) return 0;

            // Subtract known cards by these parameters
            int eliminatedMemoryCards = CountOfEliminatedCardsFromMemory(_acreEvent, _ruleOutKnownGraveyardCards, _ruleOutMutualCards, _ruleOutKnownUnavailableCards, _ruleOutKnownEnemyCards, _ruleOutKnownAllyCards);
            potentialTypedCardsInDeck   -= eliminatedMemoryCards;
            totalCardsInDeckButGiven    -= eliminatedMemoryCards;

            if (totalCardsInDeckButGiven <= 0) return 0;

            return (float)potentialTypedCardsInDeck / totalCardsInDeckButGiven;
        }

        private bool ConfidenceCheck(AcreEvent _type, bool _ruleOutKnownGraveyardCards, bool _ruleOutMutualCards,
            bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards, out string _reason)
        {
            _reason = $"ConfidenceCheck({_type.ToString()} => ";


            float probability = CardProbability(_type, _ruleOutKnownGraveyardCards, _ruleOutMutualCards, _ruleOutKnownUnavailableCards, _ruleOutKnownEnemyCards, _ruleOutKnownAllyCards);
            bool check = IsConfident(probability, ref _reason);

            return check;
        }

        private bool IsConfident(float _probability01, ref string _reason)
        {
            float result = MathOps.RandomFloat(0, 1);

            if (result < _probability01)
            {
                _reason += $"IsConfident( odds: {_probability01}, roll: {result}) => CERTAIN;";
                return true;
            }

            _reason += $"IsConfident( odds: {_probability01}, roll: {result}) => UNCERTAIN;";
            return false;
        }

        private bool ArsonConfidenceCheck(AcreEvent _type, out string _reason)
        {
            if (!difficultyConfig.Arson_CountCards) { _reason = $"Arson_CountCards DISABLED"; return false; }

            return ConfidenceCheck(_type, true, true, false, false, true, out _reason);
        }

        // CountRemainingCardsOfType: Return number of cards that haven't been burned yet
        private int CountRemainingCardsOfType(params AcreEvent[] _includedTypes)
        {
            int remainingCards = 0;
            for (int i = 0; i < _includedTypes.Length; i++)
            {
                remainingCards += GameLogic.Instance.CardDeck.MaxCountCardOfType(_includedTypes[i]);
            }

            remainingCards -= CountBurnedCardsOfType(_includedTypes);

            return remainingCards;
        }

        #region Count Burned Cards
        // Count quantity of cards of type
        private int CountBurnedCardsOfType(params AcreEvent[] _includedTypes)
        {
            int numberOfGivenType = 0;
            foreach (var x in GameLogic.Instance.CardDeck.AcreCards)
            {
                if (x.IsOnFire && _includedTypes.Contains((AcreEvent)x.AcreEvent)) { numberOfGivenType++; }
            }

            return numberOfGivenType;
        }
        #endregion

        #region Count & Types of Burned Cards

        // Workhorse
        private int CountOfEliminatedCardsFromMemory(AcreEvent _acreEvent, bool _ruleOutKnownGraveyardCards,
            bool _ruleOutMutualCards, bool _ruleOutKnownUnavailableCards, bool _ruleOutKnownEnemyCards, bool _ruleOutKnownAllyCards)
        {
            AcreCard[] ownFieldCards    = GetAllyFieldCards();
            AcreCard[] availableCards   = GameLogic.Instance.GetAvailableFieldCards();


            CleanSpyglassMemory();


            int eliminatedCards = 0;
            foreach (AcreCard card in SpyglassMemory)
            {
                bool cardOwnedByCurrentPlayer   = ownFieldCards.Contains(card);
                bool cardMutual                 = card.IsMutualCard;

                bool cardInGraveyard            = card.IsInGraveyard;
                bool cardOnCurrentlyAvailable   = availableCards.Contains(card);

                if (card.IsOnFire || card.AcreEvent != (AcreCard.AcreEvents)_acreEvent) continue;

                if (_ruleOutMutualCards         &&                  cardMutual)  { eliminatedCards++; continue; }
                if (_ruleOutKnownGraveyardCards &&               cardInGraveyard){ eliminatedCards++; continue; }
                if (_ruleOutKnownUnavailableCards && !cardOnCurrentlyAvailable ) { eliminatedCards++; continue; }
                if (_ruleOutKnownEnemyCards     &&               !cardOwnedByCurrentPlayer && (_ruleOutMutualCards || !cardMutual)) { eliminatedCards++; continue; }
                if (_ruleOutKnownAllyCards      &&                cardOwnedByCurrentPlayer && (_ruleOutMutualCards || !cardMutual)) { eliminatedCards++; continue; }
            }

            return eliminatedCards;
        }

        // Generic
        private int CountOfEliminatedCardsFromMemory(AcreEvent _acreEvent, Func<AcreCard, bool> _cardCriteria)
        {
            CleanSpyglassMemory();


            int eliminatedCards = 0;
            foreach (AcreCard card in SpyglassMemory)
            {
                if (!card.IsOnFire && card.AcreEvent == (AcreCard.AcreEvents)_acreEvent && !_cardCriteria.Invoke(card)) eliminatedCards++;
            }

            return eliminatedCards;
        }
        #endregion

        #region cardProbability
        private float GetProbabilityOfDrawingFromDecayingSet(int _desiredValuesCount, int _totalCount, int _attempts)
        {
            if (_attempts <= 0)
            {
                return 0.0f;
            }

            if (_totalCount <= 0)
            {
                return 0.0f; 
            }
            if (_desiredValuesCount <= 0)
            {
                return 0.0f; 
            }

            if (_desiredValuesCount > _totalCount)
            {
                throw new ArgumentException($"Invalid input values.\nEnsure counts and attempts are positive and logical.\n_desiredValuesCount({_desiredValuesCount}) > _totalCount({_totalCount})");
            }

            if (_attempts > _totalCount)
            {
                throw new ArgumentException($"Invalid input values.\nEnsure counts and attempts are positive and logical.\n_attempts({_attempts}) > _totalCount({_totalCount})");
            }
            
            float probability = 0.0f;
            float remain      = 1.0f;

            for (int i = 0; i < _attempts; i++)
            {
                float prob = ((float)_desiredValuesCount / _totalCount);
                probability += remain * prob;
                remain *= 1.0f - prob;

                _totalCount--;
            }

            return probability;
        }
        #endregion
        #endregion
        #endregion


        public bool HandicapCheck() { if (GetRelativeScore() > difficultyConfig.AIFitnessHandicap) return false; else return true; }

        #region Double Down & Buzzer-Beating
        [ServerOnly] public void HandleDoubleDown()
        {
            NetworkOps.ThrowIfNotServer(nameof(HandleDoubleDown));

            AddElab($"P{PlayerNumber}");
            AddElab($"HandleDoubleDown()");

            if (!ShouldDoubleDown())
            {
                GameLogic.Instance.MostRecentCardFlipped.AI_ActionRequest_TryStand(PlayerNumber);
                AddElab($"HandleDoubleDown(): STAND");
                Elaborate();
            }

            else
            {
                GameLogic.Instance.MostRecentCardFlipped.AI_ActionRequest_TryDoubleDown(PlayerNumber);
                AddElab($"HandleDoubleDown(): DOUBLE DOWN");
                Elaborate();
            }
        }

        #region New
        private bool ShouldDoubleDown()
        {
            AddElab($"ShouldDoubleDown()");
            ElabNest();


            bool initiateDoubleDown = false;
            bool buzzerBeat = true;

            switch (GameLogic.Instance.MostRecentCardFlipped.AcreEvent)
            {
                case AcreCard.AcreEvents.Nothing:
                    initiateDoubleDown = ShouldDoubleDown_Blank(ref buzzerBeat);
                break;

                case AcreCard.AcreEvents.Redraw:
                    initiateDoubleDown = ShouldDoubleDown_Redraw(ref buzzerBeat);
                break;

                case AcreCard.AcreEvents.FoundUtility:
                    initiateDoubleDown = ShouldDoubleDown_Redraw(ref buzzerBeat);
                break;
            }


            // Cancel a doubledown decision based on if we're losing on the metric of our current existing risk-reward - then if we should consider it.
            if (initiateDoubleDown && buzzerBeat)
                initiateDoubleDown = ShouldDoubleDown_RiskToleranceCheck();




            return initiateDoubleDown;
        }

        private bool ShouldDoubleDown_Redraw(ref bool _checkRiskTolerance)
        {
            AddElab($"ShouldDoubleDown_Redraw()");
            ElabNest();

            if (HandicapCheck())
            {
                if (ShouldDoubleDown_Redraw_HandicapXray())
                {
                    if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, GameLogic.Instance.Rule_AllowTeamUtilityShare) > 0)
                         _checkRiskTolerance = false;
                    else _checkRiskTolerance = false;

                    AddElab($"TRUE");
                    ElabReturn();
                    return true;
                }
                else
                {
                    AddElab($"FALSE");
                    ElabReturn();
                    return false;
                }
            }

            AddElab($"Is it possible to use Arson?");
            ElabNest();

            if (ShouldUseArson(out _))
            {
                _checkRiskTolerance = false;
                AddElab($"TRUE");
                ElabReturn();
                return true;
            }
            else
            {
                AddElab($"FALSE");
                ElabReturn();
            }

            AddElab($"Any utility cards in memory on the field?");
            AcreCard knownUtilityCardOnField = null;
            if (OptimizeCardSelection_FindKnownUtility(ref knownUtilityCardOnField, false))
            {
                if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Hatchet, GameLogic.Instance.Rule_AllowTeamUtilityShare) > 0)
                     _checkRiskTolerance = false;

                AddElab($"TRUE");
                ElabReturn();
                return true;
            }
            else { AddElab($"FALSE"); ElabNewline(); }

            AddElab($"Confidence in finding a utility on the next turn?");
            bool isConfidentUtility = ConfidenceCheck(AcreEvent.FoundUtility, true, false, true, true, false, out string reason);
            AddElab(reason);
            if (isConfidentUtility)
            {
                ElabReturn();
                return true;
            }
            else ElabNewline();

            AddElab($"Confidence in finding a utility with the remaining number of spyglasses in the AI's inventory?");
            int remainingDeckCount  = CountRemainingCardsOfType(AcreEvent.FoundUtility, AcreEvent.Blank, AcreEvent.Redraw);
            int remainingVisions    = CountRemainingCardsOfType(AcreEvent.FoundUtility);
            int eliminatedSpyglasses = CountOfEliminatedCardsFromMemory(AcreEvent.FoundUtility, ac => true);
            remainingDeckCount -= eliminatedSpyglasses;
            remainingVisions -= eliminatedSpyglasses;
            float probability = GetProbabilityOfDrawingFromDecayingSet(remainingVisions, remainingDeckCount, Math.Min(PlayerUtilityShelf.CountOfUtilityType(UtilityType.Spyglass, GameLogic.Instance.Rule_AllowTeamUtilityShare), remainingDeckCount));
            float ListedProbability = MathOps.RandomFloat(0, 1);

            if (ListedProbability < probability)
            {
                AddElab($"CERTAIN: CalculateProbability( result: {probability}, roll: {ListedProbability})");
                AddElab($"TRUE");
                ElabReturn();
                AddElab($"ShouldDoubleDown_Redraw(): TRUE");
                ElabReturn();
                return true;
            }
            else
            {
                AddElab($"UNCERTAIN: CalculateProbability( result: {probability}, roll: {ListedProbability})");
                AddElab($"FALSE");
                ElabNewline();
                AddElab($"ShouldDoubleDown_Redraw(): FALSE");
                ElabReturn();
                return false;
            }
        }

        private bool ShouldDoubleDown_Redraw_HandicapXray()
        {
            AddElab($"HANDICAP ACTIVATED: ShouldDoubleDown_Redraw_HandicapXray()");
            ElabNest();

            AddElab($"Is there at least ONE Arson in the inventory?");
            ElabNest();
            if (PlayerUtilityShelf.CountOfUtilityType(UtilityType.Arson, GameLogic.Instance.Rule_AllowTeamUtilityShare) > 0)
            {
                AddElab($"TRUE");
                ElabReturn();

                AcreCard[] enemyFieldCards = GetEnemyFieldCards(false);
                AcreCard[] cardSelection = OptimizeSelection_Arson(enemyFieldCards, enemyFieldCards, out _, out _);

                AddElab($"Is there a card to target on the other side of the field?");
                ElabNest();

                if (cardSelection.Where(x => x.AcreEvent == AcreCard.AcreEvents.FoundUtility).Any())
                {
                    AddElab($"TRUE");
                    ElabReturn();
                    AddElab($"ShouldDoubleDown_Redraw_HandicapXray(): TRUE");
                    ElabReturn();
                    return true;
                }

                AddElab($"FALSE");
                ElabReturn();
            }


            AddElab($"FALSE");
            ElabReturn();

            AddElab($"Are there any remaining utility cards available to flip on this side of the field?");
            ElabNest();

            AcreCard[] techcampyEndangeredCards = GameLogic.Instance.GetEndageredFieldCards();

            if (GetAllyFieldCards().Where(x => techcampyEndangeredCards.Contains(x) && x.AcreEvent == AcreCard.AcreEvents.FoundUtility).Any())
            {
                AddElab($"TRUE");
                ElabReturn();
                AddElab($"ShouldDoubleDown_Redraw_HandicapXray(): TRUE");
                ElabReturn();
                return true;
            }
            else
            {
                AddElab($"FALSE");
                ElabReturn();
            }



            AddElab($"ShouldDoubleDown_Redraw_HandicapXray(): FALSE");
            ElabReturn();

            return false;
        }
        private bool ShouldDoubleDown_Blank(ref bool _checkRiskTolerance)
        {
            AddElab($"ShouldDoubleDown_Blank");
            ElabNest();

            AddElab($"Is it possible to use Arson?");
            ElabNest();


            if (ShouldUseArson(out _))
            {
                _checkRiskTolerance = false;
                AddElab($"TRUE");
                ElabReturn();
                return true;
            }
            else
            {
                AddElab($"FALSE");
                ElabNewline();
            }

            AddElab($"Do at least 2 Mutual Cards remain?");
            AcreCard[] camyUnburnedMutualCards = GameLogic.Instance.FieldCards.FlattenArray().Where(x => x.IsMutualCard && !x.IsOnFire).ToArray();
            AddElab($"{camyUnburnedMutualCards.Length}");
            if (camyUnburnedMutualCards.Length > 1)
            {
                AddElab($"TRUE");
                ElabNewline();
                AddElab($"TRUE; DoubleDown on the Blank card!");
                ElabReturn();

                _checkRiskTolerance = false;
                return true;
            }
            else
            {
                AddElab($"FALSE");
                ElabNewline();
            }

            AddElab($"Does at least 1 Mutual Card remain?");
            AddElab($"{camyUnburnedMutualCards.Length}");
            if (camyUnburnedMutualCards.Length != 0)
            {
                AddElab($"TRUE");
                ElabNewline();
                AddElab($"Confidence in NOT flipping a Redraw on the last Mutual Card?");
                ElabNest();

                bool isCertainNoRedraw = ConfidenceCheck(AcreEvent.Redraw, true, false, true, true, true, out string isCertainNoRedrawReason);
                AddElab(isCertainNoRedrawReason);
                ElabNewline();

                if (!isCertainNoRedraw)
                {
                    AddElab($"TRUE; Not confident in flipping a Redraw on the last Mutual Card.");
                    ElabReturn();
                    AddElab($"TRUE; DoubleDown on the Blank card!");
                    ElabReturn();
                    return true;
                }
                else
                {
                    AddElab($"FALSE; Too confident in flipping a Redraw on the last Mutual Card.");
                    ElabReturn();
                }
            }
            else
            {
                AddElab($"FALSE");
                ElabNewline();
            }

            AddElab($"FALSE; STAND on the Blank card!");
            ElabReturn();
            return false;
        }
        private bool ShouldDoubleDown_RiskToleranceCheck()
        {
            #region Risk Score
            int relativeScore = GetRelativeScore();

            float noFucksGivenProbability = 1f / MathOps.Clamp(-(relativeScore - 1), 1f, float.MaxValue);
            #endregion

            float evilKnieval = MathOps.RandomFloat(0f, 1f);

            AddElab($"Are you sure?");

            if (evilKnieval < noFucksGivenProbability) { AddElab($"ShouldDoubleDown_RiskToleranceCheck( odds: {noFucksGivenProbability}, roll: {evilKnieval})"); AddElab($"CERTAIN;"); ElabNewline(); return true; }
            else { AddElab($"ShouldDoubleDown_RiskToleranceCheck( odds: {noFucksGivenProbability}, roll: {evilKnieval})"); AddElab($"UNCERTAIN;"); ElabNewline(); return false; }
        }
        #endregion
        #endregion


        #region Set Get Members
        public CinematicRig CinematicRig { get => cinematicRig; }
        #endregion




        #region Initialization & Updates
        void Start()
        {

        }

        void Update()
        {
            DebugUpdate();
        }
        #endregion




        #region Private Code-Utilities
        private void Log(string _message)        { if (!GameConfig.IsDevConsoleEnabled()) return; if (!s_debugLog) return; DebugConsole.Log       (GetType(), _message, gameObject); }
        private void LogWarning(string _message) { if (!GameConfig.IsDevConsoleEnabled()) return; if (!s_debugLog) return; DebugConsole.LogWarning(GetType(), _message, gameObject); }
        private void LogError(string _message)   { if (!GameConfig.IsDevConsoleEnabled()) return; if (!s_debugLog) return; DebugConsole.LogError  (GetType(), _message, gameObject); }
        #endregion

        #region Debug
        [SerializeField] bool d_DrawSpyglassMemory      = false;

        private void DebugUpdate()
        {
            if (!GameConfig.IsDevConsoleEnabled()) return;

            Debug_DrawSpyglassMemory();
        }



        [Command("AIPlayer (Online)", "CMD_HEADER")]
        static void CmdHeader() { }

        #region Debug-Requests
        private void Debug_DrawSpyglassMemory()
        {
            if (!d_DrawSpyglassMemory)                  return;
            if (!CameraController.CursorCameraExists)   return;


            foreach (AcreCard card in SpyglassMemory)
            {
                switch (card.AcreEvent)
                {
                    case AcreCard.AcreEvents.Nothing:
                        LineDrawer.Instance?.DrawGUILabel(card.transform.position, CameraController.Instance.CursorCamera, "B", 14, TextAnchor.LowerCenter);
                        break;
                    case AcreCard.AcreEvents.Redraw:
                        LineDrawer.Instance?.DrawGUILabel(card.transform.position, CameraController.Instance.CursorCamera, "R", 14, TextAnchor.LowerCenter);
                        break;
                    case AcreCard.AcreEvents.FoundUtility:
                        LineDrawer.Instance?.DrawGUILabel(card.transform.position, CameraController.Instance.CursorCamera, "U", 14, TextAnchor.LowerCenter);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Debug Cmd-Helpers
        #region Cmd Parsing
        [Command("mp_ai_showmemory", "(Online) View cpu player memory.")]
        static void ProcCmd_TemplateSetBoolean()
        {
            if (GameLogic.Instance == null) { DebugConsole.LogError<AIPlayer>($"[ERROR] GameLogic.Instance is null!", null); return; }


            string alias = "mp_ai_showmemory";
            string CommandInfo()
            {
                _ = CommandManager.TryGetCommandDesc(alias, out string desc);
                return
                $"{(alias.Qt().Clrd("#FF5A5A"))}\n" +
                $" - {desc}\n" +
                $" - Usage: <color=#FFFFFF>{alias} <player-number> <true-false></color>\n";
            }


            if (!CommandManager.AnyArgumentProvided()) { DebugConsole.Log(CommandInfo()); return; }


            if (!CommandManager.TryParseNextArg_Int(out int playerNum) || !GameLogic.Instance.AIPlayers.IsIndexValid(playerNum-1))
            {
                DebugConsole.LogError("\nERROR: Invalid playernumber!\n");
                DebugConsole.Log(CommandInfo());
                return;
            }


            bool isEnabled = false;
            _ = CommandManager.TryParseNextArg_Bool(out isEnabled);
            GameLogic.Instance.GetPlayerNumberAIPlayer(playerNum).d_DrawSpyglassMemory = isEnabled;
            DebugConsole.Log<AIPlayer>($"{alias.QtClrd("#FF5A5A")} {playerNum.Colored()} set to {GameLogic.Instance.GetPlayerNumberAIPlayer(playerNum).d_DrawSpyglassMemory.Colored()}", null);
        }
        #endregion
        #endregion
        #endregion

        #region Indent
        void AddElab(string _elaboration) => decisionRoute.Append($" => {_elaboration}");

        void Elaborate()
        {
            Log($"ELABORATE:\n{decisionRoute.ToString()}\n");
            decisionRoute.Clear();
            indentLevel = 0;
        }

        void ElabNewline() => decisionRoute.Append("\n" + new string(' ', indentLevel * indentSize));

        void ElabNest()
        {
            indentLevel++;
            ElabNewline();
        }

        void ElabReturn()
        {
            indentLevel = Math.Max(indentLevel - 1, 0);
            ElabNewline();
        }

        void ElabIndent() { indentLevel++; decisionRoute.Append(new string(' ', indentSize)); }
        #endregion
    }
}
