using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using XtraOps;

using VInspector;
using static BraleDor.FInitUtils;

//Namespaces make getters and setters on enums easier
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using static BraleDor.FocusState;
using static BraleDor.PlayerAlly;
#endif
using static BraleDor.AcreEvent;
#if UNRESOLVED_USINGS
using static DalmeTia.UI_GameLog;
#endif
using BraleDor;

namespace DalmeTia
{
    public class CardDeck : MonoBehaviour
    {
        #region FIELDS

        #region SERIALIZED

        //DEBUG:

        [Header("DEBUG OPTIONS:")]
        [SerializeField][ShowInInspector] public static bool s_debugLog = true;

        [SerializeField] private CardSuitCount cardSuitCount;
        [SerializeField] private int victoryCards = 1;
        [SerializeField] private GameObject acreCardPrefab;
        [SerializeField] private List<AcreCard> acreCards = new List<AcreCard>();
        #endregion FIELDS

        #region PROPERTIES
        public CardSuitCount CardSuitCount { get => cardSuitCount; set => cardSuitCount = value; }
        [Unused] public int VictoryCards => victoryCards;
        public AcreCard[] AcreCards => acreCards.ToArray();
        public GameObject AcreCardPrefab => acreCardPrefab;

        #endregion PROPERTIES

        #endregion FIELDS

        #region METHODS
        private AcreCard SpawnAcreCard(AcreCard.AcreEvents acreEvent)
        {
            GameObject clone = FInitUtils.Instantiate(acreCardPrefab);
            AcreCard acreCard = clone.GetComponent<AcreCard>();
            clone.transform.SetParent(transform);
            clone.SetActive(false);
            acreCard.SetAcreEvent(acreEvent);

            return acreCard;
        }

        public void Populate(int _blankCards, int _redrawCards, int _utilityCards, int _victoryCards)
        {
            if(acreCards.Count > 0)
            {
                LogError("[ERROR] Populate(): The deck is already populated!");
                return;
            }

            cardSuitCount.Blanks = _blankCards;
            cardSuitCount.Redraws = _redrawCards;
            cardSuitCount.Utilities = _utilityCards;
            victoryCards = _victoryCards;

            //Spawn Acre Cards:
            acreCards = new List<AcreCard>();
            for (int i = 0; i < _blankCards; i++)
            {
                acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.Nothing));
            }
            for (int i = 0; i < _redrawCards; i++)
            {
                acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.Redraw));
            }
            for (int i = 0; i < _utilityCards; i++)
            {
                acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.FoundUtility));
            }
            for (int i = 0; i < _victoryCards; i++)
            {
                acreCards.Add(SpawnAcreCard(AcreCard.AcreEvents.Victory));
            }
        }

        #region GET

        /// <summary>
        /// Gets the cards that are neither on the field nor in the graveyard.
        /// </summary>
        public AcreCard[] GetUnusedCards()
        {
            List<AcreCard> unusedCards = new List<AcreCard>();

            foreach (AcreCard acreCard in AcreCards)
            {
                if (!GameLogic.Instance.FieldCards.Contains(acreCard) && !GameLogic.Instance.GraveyardCards.Contains(acreCard))
                    unusedCards.Add(acreCard);
            }

            return unusedCards.ToArray();
        }
        #endregion GET

        public void Shuffle()
        {
            acreCards.Randomize();
        }

        public bool TryDrawNextUnusedCard(out AcreCard _acreCard, bool _setActive = true)
        {
            _acreCard = null;
            foreach (AcreCard c in GetUnusedCards())
            {
                if (false == c.IsTowerCard) //ignore glorified face-down graveyard piles
                {
                    _acreCard = c;
                    break;
                }
            }
            if (_acreCard == null)
            {
                Log("TryDrawNextUnusedCard() | ERROR: No unused cards found!");
                return false;
            }

            //Right now I'm simply moving known drawn cards to the end of deck as an optimization
            acreCards.MoveElementToEnd(_acreCard);

            if (_acreCard.IsOnFire)
            {
                Log("TryDrawNextUnusedCard() | WARNING: Drawn card was face up!?");
                return false;
            }

            _acreCard.gameObject.SetActive(_setActive);
            return true;
        }

        public bool TryDrawTowerCard(out AcreCard acreCard, bool setActive)
        {
            acreCard = null;
            foreach (AcreCard c in GetUnusedCards())
            {
                if (c.IsTowerCard)
                {
                    acreCard = c;
                    break;
                }
            }
            if (acreCard == null)
            {
                Log("TryDrawTowerCard() | ERROR: No unused tower card found!");
                throw new System.Exception("ERROR: GameLogic.DealCards.TryDrawTowerCard() failed! Are there more TowerCards than players?");
            }

            //Right now I'm simply moving known drawn cards to the end of deck as an optimization
            acreCards.MoveElementToEnd(acreCard);

            //Simulate Flip-Up
            acreCard.IsOnFire = false;

            acreCard.gameObject.SetActive(setActive);
            return true;
        }

        public void DestroyAllCards()
        {
            //Destroy in array
            foreach (AcreCard acreCard in acreCards)
            {
                Destroy(acreCard.gameObject);
            }

            //Clean up list
            acreCards = new List<AcreCard>();
        }

        public int MaxCountCardOfType(BraleDor.AcreEvent _type)
        {
            int cardsCount = AcreCards.Length;
            switch (_type)
            {
                case BraleDor.AcreEvent.Blank:
                    return CardSuitCount.Blanks;
                case BraleDor.AcreEvent.Redraw:
                    return CardSuitCount.Redraws;
                case BraleDor.AcreEvent.FoundUtility:
                    return CardSuitCount.Utilities;
                default:
                    return ManualCount();
            }

            int ManualCount()
            {
                int count = 0;
                for(int i = 0; i < AcreCards.Length; i++)
                {
                    if((byte)AcreCards[i].AcreEvent == (byte)_type)
                    {
                        count++;
                    }
                }
                return count;
            }
        }
        #region DEBUG
        private void Log(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled()) { return; }
            if (!s_debugLog) { return; }
            BraleDor.DebugConsole.Log(GetType(), _message, gameObject);
        }

        private void LogWarning(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled()) { return; }
            if (!s_debugLog) { return; }
            BraleDor.DebugConsole.LogWarning(GetType(), _message, gameObject);
        }

        private void LogError(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled()) { return; }
            if (!s_debugLog) { return; }
            BraleDor.DebugConsole.LogError(GetType(), _message, gameObject);
        }
        #endregion DEBUG
        #endregion METHODS
    }
}
