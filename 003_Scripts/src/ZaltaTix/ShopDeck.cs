/*
 * Runs a table-top card shop in which the player spends utility credits from the save data on
 * cards, which are later turned into utilities. OpenShop slides the deck prop aside, deals a row
 * of sale cards, and then lerps sale and purchased cards toward computed slots on every fixed step
 * until handleCardPos is cleared. Buying withdraws credits, plays a "DEAL!" text and a host
 * animation, moves the card into purchasedCards and deals a replacement into the same slot, while
 * ongoingPurchase blocks other buys and closing. Done hides the sale cards as the host's hand
 * passes, burns away and destroys purchased cards, grants their types, and deactivates the shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using LocalizationManagerRuntime;
using MyBox;
using ReadOnlyAttribute = MyBox.ReadOnlyAttribute;
using TMPro;
using UnityEngine;
using VInspector;
using XtraOps;
using static BraleDor.DebugConsole;
using Random = UnityEngine.Random;

namespace ZaltaTix
{
    public class ShopDeck : MonoBehaviour
    {
        [FoldoutAttribute("AUDIO SFX")]
        [MustBeAssigned] [SerializeField] private AudioSFX cardSlideSFX            = null;
        [MustBeAssigned] [SerializeField] private AudioSFX cardCutSFX              = null;
        [MustBeAssigned] [SerializeField] private AudioSFX cardRiffleSFX           = null;
        [MustBeAssigned] [SerializeField] private AudioSFX sfxRadioCut             = null;
        [MustBeAssigned] [SerializeField] private AudioSFX deckPickupSFX           = null;
        [MustBeAssigned] [SerializeField] private AudioSFX deckPutdownSFX          = null;
        [MustBeAssigned] [SerializeField] private AudioSFX sfxCardFlip             = null;
        [MustBeAssigned] [SerializeField] private AudioSFX sfxDoubleDownDouble     = null;
        [MustBeAssigned] [SerializeField] private AudioSFX sfxDoubleDownJackpot    = null;
        [MustBeAssigned] [SerializeField] private AudioSFX sfxBurnaway             = null;
        [        SerializeField] private float d_timescale = 1f;
        /// <summary>
        /// Fraction of the remaining distance covered per fixed step. At 0.25 the deck slide ends
        /// after 30 steps within 0.75^30, about 0.02%, of its target.
        /// </summary>
        [        SerializeField] private float lerpSpeed    = 0.25f;
        [        SerializeField] private int   tickRate     = 60;
        /// <summary>
        /// The deck moves along the negative right axis of this shop's transform, not the deck's
        /// own axis.
        /// </summary>
        [        SerializeField, Tooltip("Distance to travel when sliding over before the cut.")]
        private  float slideDist = 0.125f;
        /// <summary>
        /// Sale card i sits at the deck position plus the deck's right axis times stackSpread * (i
        /// + 1). With 0.125 and three slots, that gives 0.125, 0.25 and 0.375.
        /// </summary>
        [        SerializeField, Tooltip("Distance between each card stack when cut.")]
        private float stackSpread     = 0.125f;
        /// <summary>
        /// Added on top of the lerp on each fixed step while a sale card is focused. Each step
        /// pulls a quarter of the gap back, so the card settles at stackLiftHeight / lerpSpeed
        /// above its slot: 0.05 / 0.25 = 0.2 with the defaults.
        /// </summary>
        [        SerializeField] private float stackLiftHeight = 0.05f;
        [MustBeAssigned][SerializeField] private GameObject prop_tableDeck;
        [MustBeAssigned][SerializeField] private GameObject deckModel;
        /// <summary>
        /// Source material for BurnAppear_Async only. Card burns read the material from each card's
        /// own child named "BurnMatRef" instead.
        /// </summary>
        [MustBeAssigned][SerializeField] private Material   burnMatRef;
        [SerializeField] private CardArrangement saleCardsArrangement = new CardArrangement()
        {
            LocalPosition  = Vector3.zero,
            LocalRotation  = Vector3.zero,
            CardOffset     = 0,
            Pivot          = 0,
            CardRotation   = Vector3.zero,
        };
        [MustBeAssigned,  SerializeField] private Camera camRef;
        /// <summary>
        /// Euler rotation that sale cards lerp toward. Cards other than re-roll get an extra 180°
        /// about z on top of it.
        /// </summary>
        [        SerializeField] private Vector3  cardRotation;
        [MustBeAssigned, SerializeField] private GenericInteractable utilityCardPrefab;
        /// <summary>
        /// Localized cost line for sale cards. Its "&lt;COST&gt;" placeholder is replaced with the
        /// card's cost.
        /// </summary>
        [ SerializeField] private Lowk LK_ShopDeck_CostInfo = new Lowk()
        {
            TableName    = "UI Text",
            EntryKeyName = "ShopDeck.CostInfo",
        };
        
        /// <summary>
        /// Pairs a spawned interactable with its type, face material and cost. Entries in
        /// utilityCardInfos act as templates, and sale or purchased cards are new instances filled
        /// from them.
        /// </summary>
        [Serializable]
        class UtilityCardInfo
        {
            public GenericInteractable GenericInteractable;
            public GameObject          GameObject => GenericInteractable.gameObject;
            public UtilityType         UtilityType;
            public Material            material;
            public int                 Cost;
        }

        /// <summary>
        /// The array's length fixes the number of sale slots. SpawnCards overwrites every element,
        /// and slot 0 is always dealt as the re-roll card.
        /// </summary>
        [TooltipAttribute("Length determines card count.")]
        [SerializeField] private UtilityCardInfo[] saleCards = new UtilityCardInfo[3];
        /// <summary>
        /// Describes a row of cards, as read by GetPurchasePositions: a position offset, a rotation
        /// that turns forward into the row direction, a spacing, and a pivot that slides the row's
        /// anchor by a fraction of the row width.
        /// </summary>
        [Serializable]
        private struct CardArrangement
        {
            public Vector3 LocalPosition;
            public Vector3 LocalRotation;
            public float   CardOffset;
            public float   Pivot;
            [TooltipAttribute("The rotation of the individual cards.")]
            public Vector3 CardRotation;
        }
        /// <summary>
        /// Drives the purchased-card row through GetPurchasePositions and the target rotation in
        /// HandleCardPositions.
        /// </summary>
        [SerializeField] private CardArrangement purchasedCardsArrangement;
        [ReadOnly]
        [SerializeField] private bool isShopOpen;
        [ReadOnly]
        [SerializeField] private bool handleCardPos;
        [ReadOnly]
        [SerializeField] private List<UtilityCardInfo> purchasedCards = new List<UtilityCardInfo>();
        /// <summary>
        /// Purchases are refused with the deny sound once purchasedCards.Count reaches this value.
        /// </summary>
        [SerializeField] private int purchaseLimit = 8;
        /// <summary>
        /// Read by key in InitSaleCard for each dealt type, including X_Re_Roll. ShouldOpenShop
        /// scans every entry for the lowest Cost.
        /// </summary>
        [SerializeField] private UDictionary<UtilityType, UtilityCardInfo> utilityCardInfos;
        /// <summary>
        /// Added to both the bought and the replacement card on each of _ticks / 2 yields. The
        /// positioning loop keeps lerping both cards toward their slots at the same time.
        /// </summary>
        [SerializeField] private float purchaseLiftHeight = 0.05f;
        /// <summary>
        /// Localized description per type. A sale card shows this plus the cost line, and a bought
        /// card is reset to this alone.
        /// </summary>
        [SerializeField] private UDictionary<UtilityType, Lowk> utilityCard_LKs;
        [ReadOnly, SerializeField] 
        private bool ongoingPurchase = false;
        [MustBeAssigned]
        [SerializeField] private TextMeshPro balanceText;
        /// <summary>
        /// Multiplier on the shake amplitude at the start of the "DEAL!" text. The shake then
        /// decays to zero.
        /// </summary>
        [ SerializeField] private float textShaker = 3f;
        [ SerializeField] private Lowk LK_ShopDeck_Deal = new Lowk()
        {
            TableName    = "UI Text",
            EntryKeyName = "ShopDeck.Deal",
        };
        /// <summary>
        /// The Done button, shown by SpawnTexts and hidden by DespawnTexts.
        /// </summary>
        [MustBeAssigned][SerializeField] private GenericInteractable giDone;
        /// <summary>
        /// Activates the table deck and burns its model into view over 50 ticks, which
        /// BurnAppear_Async turns into 50 / 50 = 1 second. Exceptions are logged, not rethrown.
        /// </summary>
        public async UniTask TableDeckReveal_Async()
        {
            try
            {
                var ctod = this.GetCancellationTokenOnDestroy();
                prop_tableDeck.SetActive(true);
                await BurnAppear_Async(deckModel, 50);
            }
            catch (Exception ex)
            {
                LogError($"{ex}");
            }
        }
        /// <summary>
        /// Animator frame from which HandleCardCollection starts hiding sale cards that the host's
        /// left hand has reached.
        /// </summary>
        [TooltipAttribute("Need these to disappear when host's hand passes over it.")]
        [SerializeField] private int cardCollectStart = 62;
        /// <summary>
        /// Animator frame from which the deck model is hidden as well.
        /// </summary>
        [SerializeField] private int cardCollectEnd   = 82;

        /// <summary>
        /// Burn length used by the card burns. It is divided by 50, so 50 gives a 1 second
        /// dissolve.
        /// </summary>
        [SerializeField] private int burnFrames = 50;
        [SerializeField] private int rerollCost = 9;
        /// <summary>
        /// A constant one sixtieth of a second, returned on every read.
        /// </summary>
        [SerializeField]
        private          float TickDelta => 0.016666668f;

        /// <summary>
        /// Finds the cheapest utility card and checks whether the current credits cover it. If the
        /// dictionary has no entries, minCost stays int.MaxValue and the check passes only if the
        /// credits equal int.MaxValue.
        /// </summary>
        public bool ShouldOpenShop()
        {
            var minCost = int.MaxValue;
            foreach (var utilityType in utilityCardInfos.Keys)
            {
                if (utilityCardInfos[utilityType].Cost < minCost)
                    minCost = utilityCardInfos[utilityType].Cost;
            }
            return CheckBalance(minCost);
        }

        public bool IsShopOpen => isShopOpen;
        /// <summary>
        /// Starts the open sequence as a coroutine on this component. Unity stops the coroutine if
        /// this GameObject is deactivated.
        /// </summary>
        public void OpenShop()
        {
            StartCoroutine(OpenShop_RT());
        }

        /// <summary>
        /// Ordered open sequence: block input and aim the camera, slide the deck for 30 fixed
        /// steps, cut and deal cards, schedule the UI, then run the positioning loop.
        /// </summary>
        IEnumerator OpenShop_RT()
        {
            isShopOpen = true;
            // Turns off the deck's collider for the time the shop is open.
            prop_tableDeck.GetComponent<Collider>().enabled = false;
            NewPlayerController.Instance.SetInputState_None();
            // Aims with the field of view widened by 5. SpawnTexts later aims again at the plain
            // field of view, so the view narrows once the UI appears.
            NewPlayerController.Instance.LookAtPoint(camRef.transform.position + camRef.transform.forward, 
                                                          camRef.transform.position, camRef.fieldOfView + 5,false,false);
            SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position, cardSlideSFX, false, false, false, false, false, 128);
            // The slide target is taken from the position before the loop, so each step lerps
            // toward one fixed point rather than a moving one.
            var initialPos = prop_tableDeck.transform.position;
            for (int i = 0; i < 30; i++)
            {
                prop_tableDeck.transform.position = Vector3.Lerp(prop_tableDeck.transform.position,
                    initialPos + -transform.right * slideDist, lerpSpeed);
                yield return YieldOps.FixedUpdate;
            }
            SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position, cardCutSFX, false, false, false, false, false, 128);
            SpawnCards();
            
            // The balance text and Done button appear half a second after the cards are dealt.
            // Invoke needs this component enabled and active to fire.
            Invoke(nameof(SpawnTexts), 0.5f);
            handleCardPos = true;
            // Runs once per fixed update until CloseShop_Async sets handleCardPos to false.
            while (handleCardPos)
            {
                HandleCardPositions(lerpSpeed);
                yield return YieldOps.FixedUpdate;
            }
        }

        /// <summary>
        /// Instantiates a card at the prefab's own pose, so it starts there and is lerped out to
        /// its slot by HandleCardPositions. The focus and use listeners capture _index, so a
        /// replacement dealt into a slot reports that same slot. Slot 0 is always a re-roll card,
        /// and other slots draw a random type from the current player's shelf.
        /// </summary>
        private UtilityCardInfo DrawSaleCard(int _index)
        {
            var card = new UtilityCardInfo();
            card.GenericInteractable =  FInitUtils.Instantiate(utilityCardPrefab.gameObject).GetComponent<GenericInteractable>();
            card.GameObject.transform.position = utilityCardPrefab.transform.position;
            card.GameObject.transform.rotation = utilityCardPrefab.transform.rotation;
            card.GameObject.SetActive(true);
            card.GameObject.GetComponent<Collider>().enabled = true;
            card.GenericInteractable.OnFocus.AddListener(()=>HoverOption(_index));
            card.GenericInteractable.OnUse.AddListener(()=>PurchaseCard(_index));
            if (_index == 0)
                InitSaleCard(card, UtilityType.X_Re_Roll);
            else
                InitSaleCard(card, GetRandomUtilityType());
            return card;
        }
        /// <summary>
        /// Copies type, cost and the face material (slot 1) from the template for _utilityType. It
        /// then builds the description as the localized type text, a newline, and the cost line.
        /// The sprite is appended before "&lt;COST&gt;" is replaced, so a cost of 5 turns the
        /// literal shown into "... Buy - 5x" followed by the sprite.
        /// </summary>
        private void InitSaleCard(UtilityCardInfo _card, UtilityType _utilityType)
        {
            var retrievedCard = utilityCardInfos[_utilityType];
            _card.UtilityType = retrievedCard.UtilityType;
            _card.GameObject.SetMaterialAtIndex(retrievedCard.material,1);
            _card.Cost = retrievedCard.Cost;
            var desc = string.Empty;
            utilityCard_LKs[_utilityType].TryGetLocalizedString(ref desc);
            _card.GenericInteractable.Desc = desc;
            var costInfo = LK_ShopDeck_CostInfo.GetLocalizedString(
                $"<color=#00000000>InputGlyph.Use</color> Buy - <COST>x", 
                true);
            costInfo += StrOps.RttSprite("CardUtility2");
            costInfo = costInfo.Replace("<COST>", $"{_card.Cost}");
            _card.GenericInteractable.Desc += $"\n{costInfo}";
        }
        /// <summary>
        /// Deals a fresh card into every sale slot, using each slot's index for its listeners.
        /// </summary>
        private void SpawnCards()
        {
            for (int i = 0; i < saleCards.Length; i++)
            {
                saleCards[i] = DrawSaleCard(i);
            }
        }

        /// <summary>
        /// Recomputed on each step from the deck's current position, so sale cards follow the deck
        /// while it is still moving.
        /// </summary>
        private Vector3[] GetSalePositions(int _cardCount)
        {
            var arr = new Vector3[_cardCount];
            for (int i = 0; i < _cardCount; i++)
            {
                arr[i] = prop_tableDeck.transform.position +
                    prop_tableDeck.transform.right * stackSpread * (i + 1);
            }
            return arr;
        }
        /// <summary>
        /// Lays purchased cards along a direction made by rotating this transform's forward axis by
        /// LocalRotation. The anchor is shifted by Pivot times the row width, (n - 1) * CardOffset.
        /// For example, with 3 cards, a spacing of 0.1 and a pivot of 0.5, the width is 0.2 and the
        /// cards land at +0.1, 0 and -0.1 along that direction, centred on LocalPosition.
        /// LocalPosition is added unrotated to transform.position, as a world-space offset.
        /// </summary>
        private Vector3[] GetPurchasePositions(int _cardCount)
        {
            var arr = new Vector3[_cardCount];
            var directionalOffset = Quaternion.Euler(purchasedCardsArrangement.LocalRotation) * transform.forward;
            var offsetWidth       = ((_cardCount-1) * purchasedCardsArrangement.CardOffset);
            var initAnchor        = purchasedCardsArrangement.LocalPosition + (offsetWidth * purchasedCardsArrangement.Pivot) * directionalOffset;
            for (int i = 0; i < _cardCount; i++)
            {
                arr[i] = transform.position + initAnchor - ((directionalOffset * purchasedCardsArrangement.CardOffset) * i);
            }
            return arr;
        }

        /// <summary>
        /// Moves each card a _lerpSpeed fraction toward its slot's position and rotation. It is
        /// called once per fixed step by the open coroutine.
        /// </summary>
        private void HandleCardPositions(float _lerpSpeed)
        {
            var saleData            = saleCards;
            var salePositions       = GetSalePositions(saleData.Length);
            var purchasedCardsCount = purchasedCards.Count;

            var purchasedPositions = GetPurchasePositions(purchasedCardsCount);
            for (int i = 0; i < saleData.Length; i++)
            {
                var cardInfo = saleData[i];
                // Skips empty slots and entries whose interactable is missing, so the loop still
                // runs before cards are dealt.
                if (cardInfo == null || cardInfo.GenericInteractable == null) 
                    continue;
                
                cardInfo.GenericInteractable.transform.position = Vector3.Lerp(cardInfo.GenericInteractable.transform.position, salePositions[i], _lerpSpeed);
                var rotation = Quaternion.Euler(cardRotation);
                // Cards other than re-roll get an extra half turn about z, so their other face
                // shows.
                if (cardInfo.UtilityType != UtilityType.X_Re_Roll)
                    rotation *= Quaternion.Euler(Vector3.forward * 180);
                cardInfo.GenericInteractable.transform.rotation = Quaternion.Lerp(cardInfo.GenericInteractable.transform.rotation, rotation, _lerpSpeed);
                // The lift is applied after the lerp, so a focused card holds a steady offset
                // rather than climbing without bound.
                if (cardInfo.GenericInteractable.IsFocused)
                {
                    cardInfo.GenericInteractable.transform.position += prop_tableDeck.transform.up * stackLiftHeight;
                }
            }
            for (int i = 0; i < purchasedCardsCount; i++)
            {
                // Obtain reference to interactable 
                var cardInfo = purchasedCards[i];
                if (cardInfo == null || cardInfo.GenericInteractable == null) 
                    continue;
                cardInfo.GenericInteractable.transform.position = Vector3.Lerp(cardInfo.GenericInteractable.transform.position, purchasedPositions[i], _lerpSpeed);
                var rotation = Quaternion.Euler(purchasedCardsArrangement.CardRotation);
                if (cardInfo.UtilityType != UtilityType.X_Re_Roll)
                    rotation *= Quaternion.Euler(Vector3.forward * 180);
                cardInfo.GenericInteractable.transform.rotation = Quaternion.Lerp(cardInfo.GenericInteractable.transform.rotation, rotation, _lerpSpeed);
            }
        }

        [UnityEventCallback]
        public void HoverOption(int index)
        {
            var card = saleCards.IsIndexValid(index);
        }

        /// <summary>
        /// Wired to each sale card's OnUse with that card's slot index.
        /// </summary>
        [UnityEventCallback]
        void PurchaseCard(int _index)
        {
            PurchaseCard_(_index);
        }

        /// <summary>
        /// Checks run in this order: valid slot, purchase limit, balance, then no purchase in
        /// progress. Each failed check plays the deny sound and returns. On success the credits are
        /// withdrawn immediately. The card's focus and use listeners are then stripped so it cannot
        /// be bought again, and its description drops the cost line before the animated part
        /// starts.
        /// </summary>
        private void PurchaseCard_(int _index)
        {
            UtilityCardInfo saleCard;
            try
            {
                // A failure to fetch the slot is logged and the purchase is dropped before any
                // credits are touched.
                saleCard = saleCards.ElementAt_Catch(_index);
            }
            catch (Exception ex)
            {
                LogError($"{ex}");
                return;
            }
            if (purchasedCards.Count >= purchaseLimit)
            {
                // Display error and Deny
                NewPlayerController.Instance.SFX_Deny();
                return;
            }
            // Check Balance
            if (!CheckBalance(saleCards[_index].Cost))
            {
                // Display error and Deny
                NewPlayerController.Instance.SFX_Deny();
                return;
            }

            if (ongoingPurchase)
            {
                NewPlayerController.Instance.SFX_Deny();
                return;
            }

            ongoingPurchase = true;
            WithdrawBalance(saleCard.Cost);
            saleCard.GenericInteractable.OnFocus.RemoveAllListeners();
            saleCard.GenericInteractable.OnUnfocus.RemoveAllListeners();
            saleCard.GenericInteractable.OnUse.RemoveAllListeners();
            var originalForground = string.Empty;
            utilityCard_LKs[saleCard.UtilityType].TryGetLocalizedString(ref originalForground);
            saleCard.GenericInteractable.Desc = originalForground;
            PurchaseCard_Async(saleCard, _index).Forget();
        }
        /// <summary>
        /// Starts the "DEAL!" text and host animation 2 together and waits for both. It then deals
        /// a replacement into the slot, moves the bought card to the front of purchasedCards, and
        /// lifts both cards. It finishes host animations 8 and 0 before clearing ongoingPurchase.
        /// </summary>
        private async UniTaskVoid PurchaseCard_Async(UtilityCardInfo _purchasedCard, int _index, int _ticks = 50)
        {
            try
            {
                var ctod            = this.GetCancellationTokenOnDestroy();
                var cardDealText_Task = CardDealText_Async(_purchasedCard);
                var hostCrig         = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
                var hostAnim_Task    = hostCrig.PlayAnimation_AwaitFinish_Async(2);
                // Polling both task statuses lets the text and the host animation run at the same
                // time instead of one after the other.
                await UniTask.WaitUntil(()=> cardDealText_Task.Status.IsCompleted()  
                    && hostAnim_Task.Status.IsCompleted());
                    
                
                // Create Replacement Card
                var replacementCard = DrawSaleCard(_index);
                
                // Add _purchasedCard to purchasedCards
                purchasedCards.Insert(0, _purchasedCard);

                // Remove saleCard from saleCards and replace it with replacementCard
                saleCards[_index] = replacementCard;
                
                SFXSourcePool.Instance.SpawnSFX(_purchasedCard.GameObject.transform.position, sfxCardFlip,
                    false, false, false, false, false, 128);
                // With a gamepad, controller focus moves to the new card in the same slot.
                if (InputOps.IsCurrentInputDeviceGamepad())
                {
                    if (replacementCard.GameObject.TryGetComponent<GamepadNav>(out var gpNav))
                        gpNav.SetControllerFocusToSelf();
                }
                // Comparing against _ticks / 2f gives 25 iterations for the default 50, and 26 for
                // an odd value such as 51.
                for (int i = 0; i < _ticks / 2f; i++)
                {
                    _purchasedCard.GameObject.transform.position += Vector3.up * purchaseLiftHeight;
                    replacementCard.GameObject.transform.position += Vector3.up * purchaseLiftHeight;
                    // Stops the sequence early if this component is destroyed during a yield.
                    if (await ctod.Yield_WhileAlive(this)) return;
                }
                await hostCrig.PlayAnimation_AwaitFinish_Async(8);
                await hostCrig.PlayAnimation_AwaitStart_Async(0);
                ongoingPurchase = false;
            }
            catch (Exception ex)
            {
                LogError($"{ex}");
            }
        }

        /// <summary>
        /// Loads and plays one of two sounds, the "double" sound for re-roll cards and the
        /// "jackpot" sound for others. It then shows "DEAL!" on the card's result text, shaking it
        /// with an amplitude that decays to zero, fades it to clear, and restores the text's
        /// earlier state. The caller only waits for this task to complete.
        /// </summary>
        async UniTask<bool> CardDealText_Async(UtilityCardInfo _purchasedCard)
        {
            if (_purchasedCard.UtilityType == UtilityType.X_Re_Roll)
                await sfxDoubleDownDouble.LoadAudioClip_Async();
            else 
                await sfxDoubleDownJackpot.LoadAudioClip_Async();
            
            int waitTicks = 24;
            if (_purchasedCard.UtilityType == UtilityType.X_Re_Roll)
                SFXSourcePool.Instance.SpawnSFX(_purchasedCard.GameObject.transform.position, sfxDoubleDownDouble,
                false, false, false, false, false, 128);
            else
                SFXSourcePool.Instance.SpawnSFX(_purchasedCard.GameObject.transform.position, sfxDoubleDownJackpot,
                false, false, false, false, false, 128);
            // Looks for a child named "(TMP) Result Text" on the card. The text, shake and
            // transform are then all fetched from that object.
            _purchasedCard.GameObject.TryFindObjectByNameRecursive("(TMP) Result Text", out var finalResultTextGO, true, 3);
            var resultTextTMPro     = finalResultTextGO.GetComponentInChildren<TextMeshPro>(true);
            var resultShake        = finalResultTextGO.GetComponentInChildren<UIShake>();
            var resultTextTransform = finalResultTextGO.GetComponentInChildren<RectTransform>();
            
            // Holds the local scale, despite its name. It is restored together with the position,
            // rotation and shake amplitude at the end, so the next purchase starts from the same
            // state.
            var initialAnchPos = resultTextTransform.localScale;
            var initAnch       = resultTextTransform.anchoredPosition3D;
            var initRot        = resultTextTransform.rotation;
            var initAmp        = resultShake.Amplitude;
                
            
            // The text starts at one fifth scale and just off the card's surface.
            resultTextTransform.localScale = Vector3.one * .2f;
            resultTextTMPro.text    = LK_ShopDeck_Deal.GetLocalizedString("DEAL!");
            resultTextTMPro.color     = Color.white;
            resultTextTransform.anchoredPosition3D = new Vector3(0, .002f, 0);
            resultTextTMPro.gameObject.SetActive(true);
            resultShake.StartShake();
            var initialShakeAmplitude = resultShake.Amplitude * textShaker;
            var targetShakeAmplitude  = Vector3.zero;
            int waitDivider    = waitTicks / 2;
            int tick           = waitTicks.TakeAway(waitDivider);
            float i = 0;
            while (i < tick)
            {
                // Dividing by tick - 1 makes the last iteration land exactly on the target
                // amplitude of zero.
                resultShake.Amplitude = Vector3.Lerp(initialShakeAmplitude, targetShakeAmplitude, i / (tick - 1));
                await UniTask.WaitForFixedUpdate();
                i++;
            }
            
            resultShake.StopShake();
            var initialTextColor = resultTextTMPro.color;
            var targetTextColor = Color.clear;
            tick= waitTicks.TakeAway(waitTicks);
            i   = 0; 
            while (i < tick)
            {
                float t                  = i / (tick - 1);
                // The fade follows the curve given by Ops.ELerpN rather than a straight line.
                resultTextTMPro.color      = Color.Lerp(initialTextColor, targetTextColor, Ops.ELerpN(0, 1, t, 0.33333334f));
                await UniTask.WaitForFixedUpdate();
                i++;
            }
            
            resultTextTMPro.gameObject.SetActive(false);
            resultTextTransform.localScale = initialAnchPos;
            resultTextTransform.anchoredPosition3D = initAnch;
            resultTextTransform.rotation           = initRot;
            resultShake.Amplitude                 = initAmp;
            resultTextTMPro.color = Color.white;
            // Every exit that reaches here returns true, and the caller only checks completion.
            return true;
        }

        /// <summary>
        /// Allows spending the exact balance. A cost of 0 passes whenever the credits are not
        /// negative.
        /// </summary>
        bool CheckBalance(int _cost) => SaveData.Instance.UtilityCredits >= _cost;
        /// <summary>
        /// Subtracts the cost, starts a save without awaiting it, and rewrites the balance as the
        /// sprite followed by "x" and the count, for example "x12" after the sprite. SpawnTexts
        /// calls it with 0 to refresh the text.
        /// </summary>
        void WithdrawBalance(int _cost)
        {
            SaveData.Instance.UtilityCredits -= _cost;
            SaveData.Save_Async().Forget();
            balanceText.text = $"{StrOps.RttSprite("CardUtility2")}x{SaveData.Instance.UtilityCredits}";
        }

        /// <summary>
        /// Shows the balance and Done button half a second after dealing. It re-aims the camera at
        /// the plain field of view and limits input to use actions.
        /// </summary>
        void SpawnTexts()
        {
            balanceText.gameObject.SetActive(true);
            WithdrawBalance(0);
            giDone.SetFocusState(0, true);
            giDone.State = UseState.Ready;
            giDone.gameObject.SetActive(true);
            var camTransf = NewPlayerController.Instance.CurrentRefCamera;
            NewPlayerController.Instance.LookAtPoint(camRef.transform.position +camRef.transform.forward , 
                                                          camRef.transform.position, camRef.fieldOfView,false,false);
            NewPlayerController.Instance.SetInputState_UseOnly();
        }
        
        void DespawnTexts()
        {
            balanceText.gameObject.SetActive(false);
            giDone.gameObject.SetActive(false);
        }

        /// <summary>
        /// Done button callback; the close sequence runs without being awaited.
        /// </summary>
        [UnityEventCallback]
        public void Done()
        {
            CloseShop_Async().Forget();
        }

        /// <summary>
        /// Refused while a purchase is in progress. Otherwise it stops the positioning loop, hides
        /// the UI, and turns the camera back. It then plays host animation 6 while sale cards and
        /// the deck are hidden as the hand passes. Purchased cards burn in staggered order, all are
        /// destroyed once every burn ends, their types are delivered, and the shop object is
        /// deactivated.
        /// </summary>
        async UniTask CloseShop_Async()
        {
            try
            {
                if (ongoingPurchase)
                {
                    NewPlayerController.Instance.SFX_Deny();
                    return;    
                }
                giDone.State = UseState.Ready;
                var ctod = this.GetCancellationTokenOnDestroy();
                
                handleCardPos = false;
                DespawnTexts();
            
                NewPlayerController.Instance.LookAtField();
                const int waitTicks = 50;
                // Input is set to none again on each of the 50 ticks, holding it off while the
                // camera turns.
                for (int i = 0; i < waitTicks; i++)
                {
                    NewPlayerController.Instance.SetInputState_None();
                    if (await ctod.Yield_WhileAlive(this)) return;
                }
            
                // Let host fetch items
                var hostCrig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
                var prevAnimAwaitFinish_Async =
                    hostCrig.PlayAnimation_AwaitStart_Async(6);
                await prevAnimAwaitFinish_Async;

                // Polls once per tick so card hiding follows the animation frame by frame until
                // the clip finishes.
                while (!hostCrig.IsCurrentClipFinished(0))
                {
                    HandleCardCollection(hostCrig);
                    if (await ctod.Yield_WhileAlive(this)) return;
                }
                hostCrig.PlayAnimation(0);
                
                // Types are captured before the cards are burned and destroyed, so delivery still
                // has them afterwards.
                var purchasedCardTypes = purchasedCards.Select(x => x.UtilityType).ToArray();
                purchasedCards.RemoveAll(item => item == null);           // null check required for elements removed;
                // The task array is sized after the removal, so it matches the list being
                // iterated.
                UniTask[] burnTasks = new UniTask[purchasedCards.Count];
                for (int i = 0; i < purchasedCards.Count; i++)
                {
                    burnTasks[i] = BurnAwayCard_Async(purchasedCards[i]);
                    // Each burn starts 12 ticks after the previous one, so the dissolves overlap
                    // in a wave.
                    if (await ctod.Yield_WhileAlive(this, 12)) return;
                }
                await UniTask.WhenAll(burnTasks);
                for (int i = 0; i < purchasedCards.Count; i++)
                {
                    // Cards are destroyed only after every burn has finished, so no dissolve loses
                    // its object mid-animation.
                    Destroy(purchasedCards[i].GameObject);
                }

                if (purchasedCardTypes.Length > 0)
                    await DeliverStuff_Async(purchasedCardTypes);

                isShopOpen = false;
                // Deactivating the object stops the open coroutine and any pending Invoke.
                gameObject.SetActive(false);
            }
            catch (Exception ex)
            {
                LogError($"{ex}");
            }
        }

        /// <summary>
        /// Delegates to the current player's utility shelf, so the pool of types depends on that
        /// player.
        /// </summary>
        UtilityType GetRandomUtilityType()
        {
            return GameLogic.Instance.GetCurrentPlayerUtilityShelf().GetRandomUtilityType();
        }

        /// <summary>
        /// Points the camera at the host if the host provides both look metadata points. It plays
        /// pickup animation 1, turns to the utility shelf, and grants one utility per purchased
        /// type, 12 ticks apart. It ends by looking back at the field. Re-roll cards are resolved
        /// to a random type only here.
        /// </summary>
        async UniTask DeliverStuff_Async(UtilityType[] _purchasedCardTypes)
        {
            try
            {
                var ctod = this.GetCancellationTokenOnDestroy();
                var hostCrig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

#region LOOK AT
                // The single & runs both metadata lookups every time, so both out values are
                // assigned before the combined check.
                if (hostCrig.TryGetMetaData("taptap_lookAtPoint", out Vector3 lookPoint) 
                    & hostCrig.TryGetMetaData("taptap_lookFromLocalPoint", out Vector3 lookLocalPoint))
                {
                    NewPlayerController.Instance.LookAtPoint(lookPoint, lookLocalPoint,70, false, false);
                    if (await ctod.Yield_WhileAlive(this, 15)) return;
                }
#endregion
                var hostPickupAnim      = hostCrig.PlayAnimation_AwaitFinish_Async(1);
                await hostPickupAnim;
                if (await ctod.Yield_WhileAlive(this, 25)) return;

#region LOOK AT
                NewPlayerController.Instance.LookAtUtilityShelf();
                if (await ctod.Yield_WhileAlive(this, GameLogic.Instance.CameraLookAwaitTicks)) return;
                
#endregion
                foreach (var utilityType in _purchasedCardTypes)
                {
                    var newUtilityType = utilityType;
                    if (newUtilityType == UtilityType.X_Re_Roll)
                        newUtilityType = GetRandomUtilityType();
                    var isEntityGranted = GameLogic.Instance.TryGiveUtilityToPlayer(newUtilityType, 1,
                        out var utility);
                    // If a grant fails, nothing is shown for that type and delivery continues with
                    // the next one.
                    if (isEntityGranted)
                    {
                        utility.BurnAppear();
                    }
                    if (await ctod.Yield_WhileAlive(this, 12)) return;
                }

                if (await ctod.Yield_WhileAlive(this, 25)) return;

                NewPlayerController.Instance.LookAtField();    
            }
            catch (Exception ex)
            {
                LogError($"{ex}");
            }
        }

        /// <summary>
        /// Does nothing before frame cardCollectStart. After that, it hides any sale card once the
        /// left hand's world x reaches the card's x. From frame cardCollectEnd it also hides the
        /// deck model. The comparison uses the world x axis, so it depends on how the table is
        /// oriented.
        /// </summary>
        void HandleCardCollection(CinematicRig _crig)
        {
            var frame = _crig.Animator.GetCurrentFrame();
            if (frame < cardCollectStart) return;
            
            for (int i = 0; i < saleCards.Length; i++)
            {
                if (_crig.HandL.position.x >= saleCards[i].GameObject.transform.position.x)
                    saleCards[i].GameObject.SetActive(false);
            }
            if (frame >= cardCollectEnd)
                deckModel.SetActive(false);
        }
        /// <summary>
        /// Builds a new instance of the burn material carrying the original's "_BaseMap" texture,
        /// so the dissolving surface still shows the card's face. Each call creates a separate
        /// material.
        /// </summary>
        private static  Material CreateBurnawayMat(Material _ogMat, Material _burnMat)
        { 
            var mat = Instantiate(_burnMat);
            var ogMat = _ogMat.GetTexture("_BaseMap");
            mat.SetTexture("_BaseMap", ogMat);
            return mat;
        }
        /// <summary>
        /// Swaps both card material slots for burn copies and starts the embers and sound. It then
        /// drives "_Progress" from 0.5 down to 0 over burnFrames / 50 seconds. If the card has no
        /// ParticleSystem child, it logs and returns without burning.
        /// </summary>
        async  UniTask BurnAwayCard_Async(UtilityCardInfo _card)
        {
            try
            {
                var ctod = this.GetCancellationTokenOnDestroy();
                if (!_card.GameObject.TryGetComponentInChildren<ParticleSystem>(out var embersVFX))
                {
                    DebugOps.LogError<ShopDeck>($"ParticleSystem not found in {_card.GameObject.name.Qt().Clrd("#FF5A5A")}!", _card.GameObject);
                    return;
                }

                {
                    
                    var og0 = _card.GameObject.GetMaterialAtIndex(0);
                    var og1 = _card.GameObject.GetMaterialAtIndex(1);
                
                    // The burn material comes from the card's own "BurnMatRef" child, not from the
                    // serialized burnMatRef field.
                    _card.GameObject.TryFindObjectByNameRecursive("BurnMatRef", out var burnMatGO, true);
                    var burnMatRef = burnMatGO.GetMaterialAtIndex(0);
                
                    var mat0 = CreateBurnawayMat(og0, burnMatRef);
                    var mat1 = CreateBurnawayMat(og1, burnMatRef);
                
                    _card.GameObject.SetMaterialAtIndex(mat0, 0);
                    _card.GameObject.SetMaterialAtIndex(mat1, 1);
                
                    // One random offset is shared by both slots, so the two faces dissolve with
                    // the same pattern.
                    var sharedOffset = new Vector2(MathOps.RandomFloat(0f, 2f), MathOps.RandomFloat(0f, 2f));
                    _card.GameObject.GetComponent<Renderer>().materials[0].SetTextureOffset("_DissolveTex", sharedOffset);
                    _card.GameObject.GetComponent<Renderer>().materials[1].SetTextureOffset("_DissolveTex", sharedOffset);
                }
                embersVFX.gameObject.SetActive(true);
                embersVFX.Play();
                // Pitch varies randomly by up to 0.1 either way around the clip's set pitch, so
                // repeated burns do not sound identical.
                SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway, false, false, false, false, false, 128).pitch = 
                    sfxBurnaway.pitch + Random.Range(-0.1f, 0.1f);

                var rendererMats = _card.GameObject.GetComponent<Renderer>().materials;
                var duration     = burnFrames / 50f;
                var elapsed      = 0f;
                float r = 0;
                while (elapsed < duration)
                {
                    // The loop ends before writing a value at elapsed = duration, so the last
                    // value set is just above 0.
                    r = Mathf.Lerp(0.5f,0f, elapsed / duration);
                    foreach (var material in rendererMats)
                    {
                        material.SetFloat("_Progress", r);
                    }

                    if (await ctod.Yield_WhileAlive(this, PlayerLoopTiming.Update)) return;
                    elapsed += Time.deltaTime;
                }
                // Runs without being awaited, so the method returns once the dissolve ends while
                // the embers die out on their own before their object is hidden.
                UniTask.Create(async () =>
                                      {
                                          try
                                          {
                                              embersVFX.Stop();
                                              while (embersVFX.particleCount > 0)
                                              {
                                                  if (await ctod.Yield_WhileAlive(this)) return;
                                              }
                                              embersVFX.gameObject.SetActive(false);
                                          }
                                          catch (Exception ex)
                                          {
                                              LogError($"{ex}");
                                          }
                                      }).Forget();
            }
            catch (Exception ex)
            {
                LogError($"{ex}");
            }

        }
        /// <summary>
        /// Reverse of a burn-away: it swaps every material slot for a burn copy and activates the
        /// object. It raises "_Progress" from 0 to 1 over _burnTicks / 50 seconds, then puts the
        /// original materials back. If there is no ParticleSystem child, it logs and returns
        /// without showing the object.
        /// </summary>
        async UniTask BurnAppear_Async(GameObject _go, int _burnTicks)
        {
            try
            {
                var ctod = this.GetCancellationTokenOnDestroy();
                if (!_go.TryGetComponentInChildren<ParticleSystem>(out var embersVFX))
                {
                    LogError<ShopDeck>($"ParticleSystem not found in {_go.name.Qt().Clrd("#FF5A5A")}!", _go);
                    return;
                }

                // The originals are kept in this array so they can be restored once the dissolve
                // completes.
                var rendererMats = _go.GetMaterials();
                var burnMatRef   = this.burnMatRef;
                var burnMats     = new Material[rendererMats.Length];
                for (int i = 0; i < rendererMats.Length; i++)
                {
                    burnMats[i] = CreateBurnawayMat(rendererMats[i], burnMatRef);
                }

                for (int i = 0; i < rendererMats.Length; i++)
                {
                    _go.SetMaterialAtIndex(burnMats[i], i);
                    var sharedOffset = new Vector2(MathOps.RandomFloat(0f, 2f), MathOps.RandomFloat(0f, 2f));
                    _go.GetComponent<Renderer>().materials[0].SetTextureOffset("_DissolveTex", sharedOffset);
                }
                
                // The object is activated only after the burn materials are in place, so its first
                // visible frame already uses them.
                _go.SetActive(true);
                embersVFX.gameObject.SetActive(true);
                embersVFX.Play();
                SFXSourcePool.Instance.SpawnSFX(_go.transform.position, sfxBurnaway, false, false, false, false, false, 128).pitch = sfxBurnaway.pitch + Random.Range(-0.1f, 0.1f);

                var duration     = _burnTicks / 50f;
                var elapsed      = 0f;
                float r         = 0;
                while (elapsed < duration)
                {
                    r = Mathf.Lerp(0,1f, elapsed / duration);
                    foreach (var material in burnMats)
                    {
                        material.SetFloat("_Progress", r);
                    }

                    for (int i = 0; i < _go.GetComponent<Renderer>().materials.Length; i++)
                    {
                        _go.GetComponent<Renderer>().materials[i].SetFloat("_Progress", r);
                    }
                    
                     
                    if (await ctod.Yield_WhileAlive(this, PlayerLoopTiming.Update)) return;
                    elapsed += Time.deltaTime;
                }
                UniTask.Create(async () =>
                                      {
                                          try
                                          {
                                              embersVFX.Stop();
                                              while (embersVFX.particleCount > 0)
                                              {
                                                  if (await ctod.Yield_WhileAlive(this)) return;
                                              }
                                              embersVFX.gameObject.SetActive(false);
                                          }
                                          catch (Exception ex)
                                          {
                                              LogError($"{ex}");
                                          }
                                      }).Forget();
                
                // Restores the original materials after the dissolve, so the model ends with its
                // normal look.
                for (int i = 0; i < rendererMats.Length; i++)
                {
                    _go.SetMaterialAtIndex(rendererMats[i], i);
                }
            }
            catch (Exception ex)
            {
                LogError($"{ex}");
            }

        }
        
        /// <summary>
        /// Same burn-away as BurnAwayCard_Async. It first resets and disables the card's
        /// interactable and collider, so the card cannot be focused or used while it dissolves.
        /// </summary>
        async UniTask BurnDisposeCard_Async(UtilityCardInfo _card)
        {
            try
            {
                var ctod = this.GetCancellationTokenOnDestroy();
                if (_card.GameObject.TryGetComponentInChildren<GenericInteractable>(out var interactable))
                {
                    interactable.State    = UseState.Ready;
                    interactable.enabled = false;
                }
            
                if (_card.GameObject.TryGetComponentInChildren<Collider>(out var collider))
                {
                    collider.enabled = false;
                }
                if (!_card.GameObject.TryGetComponentInChildren<ParticleSystem>(out var embersVFX))
                {
                    DebugOps.LogError<ShopDeck>($"ParticleSystem not found in {_card.GameObject.name.Qt().Clrd("#FF5A5A")}!", _card.GameObject);
                    return;
                }

                {
                    var og0 = _card.GameObject.GetMaterialAtIndex(0);
                    var og1 = _card.GameObject.GetMaterialAtIndex(1);
                
                    _card.GameObject.TryFindObjectByNameRecursive("BurnMatRef", out var burnMatGO, true);
                    var burnMatRef = burnMatGO.GetMaterialAtIndex(0);
                
                    var mat0 = CreateBurnawayMat(og0, burnMatRef);
                    var mat1 = CreateBurnawayMat(og1, burnMatRef);
                
                    _card.GameObject.SetMaterialAtIndex(mat0, 0);
                    _card.GameObject.SetMaterialAtIndex(mat1, 1);

                    var sharedOffset = new Vector2(MathOps.RandomFloat(0f, 2f), MathOps.RandomFloat(0f, 2f));
                    _card.GameObject.GetComponent<Renderer>().materials[0].SetTextureOffset("_DissolveTex", sharedOffset);
                    _card.GameObject.GetComponent<Renderer>().materials[1].SetTextureOffset("_DissolveTex", sharedOffset);
                }
                embersVFX.gameObject.SetActive(true);
                embersVFX.Play();
                SFXSourcePool.Instance.SpawnSFX(transform.position, sfxBurnaway, false, false, false, false, false, 128).pitch = 
                    sfxBurnaway.pitch + Random.Range(-0.1f, 0.1f);

                var rendererMats = _card.GameObject.GetComponent<Renderer>().materials;
                var duration     = burnFrames / 50f;
                var elapsed      = 0f;
                float r         = 0;
                while (elapsed < duration)
                {
                    r = Mathf.Lerp(0.5f,0f, elapsed / duration);
                    foreach (var material in rendererMats)
                    {
                        material.SetFloat("_Progress", r);
                    }

                    if (await ctod.Yield_WhileAlive(this, PlayerLoopTiming.Update)) return;
                    elapsed += Time.deltaTime;
                }
                UniTask.Create(async () =>
                                      {
                                          try
                                          {
                                              embersVFX.Stop();
                                              while (embersVFX.particleCount > 0)
                                              {
                                                  if (await ctod.Yield_WhileAlive(this)) return;
                                              }
                                              embersVFX.gameObject.SetActive(false);
                                          }
                                          catch (Exception ex)
                                          {
                                              LogError<ShopDeck>($"[ERROR] {ex}");
                                          }
                                      }).Forget();
            }
            catch (Exception ex)
            {
                LogError<ShopDeck>($"[ERROR] {ex}");
            }
        }

        [UnityEventCallback]
        public void Reroll()
        {
        }

        async UniTaskVoid Reroll_Async()
        {
            
        }
        /// <summary>
        /// Empties any serialized purchased entries and blanks the balance text until SpawnTexts
        /// fills it in.
        /// </summary>
        void Start()
        {
            purchasedCards.Clear();
            balanceText.text = string.Empty;
        }
        void Update()
        {
        }
        void FixedUpdate()
        {
        }
    }
}
