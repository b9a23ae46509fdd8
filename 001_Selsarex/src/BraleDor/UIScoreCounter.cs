using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using MyBox;
using TMPro;
using UnityEngine;
using XtraOps;

namespace BraleDor
{
    /// <summary>
    /// Displays the score of something in a scoreboard and supports transition animations
    /// for increments and decrements, "sound fx" and "visual fx".
    /// </summary>
    public class UIScoreCounter : MonoBehaviour
    {
        // - PROPERTIES, FIELDS AND TYPES
        // -- SERIALIZED FIELDS
        [SerializeField]
        private int tickRate = 30; // in frames
        
        [SerializeField]
        private int internalValue; // internally, shouldn't be displayed. this value is the actual score but the internal value will be updated gradually based on the deposit amount
        /// <summary>
        /// Unlike SetScoreForceUpdate, this does not refresh the displayed text, and it leaves
        /// deltaValue as is.
        /// </summary>
        public void SetInternalValue(int _value) { internalValue = _value; }
        public int InternalValue { get { return internalValue; } }
        
        [SerializeField]
        private int deltaValue; // this value equals [actual score] - [internal score]
        public bool IsFinishedCounting { get { 
                // Counting only counts as finished once all floating deposit texts are despawned
                // too, not just when the delta reaches zero.
                return deltaValue == 0 && tmpPool.SpawnedObjectsCount < 1; } }
        /// <summary>
        /// tickRate is used as ticks per second: 30 gives a wait of about 0.033 s per step. A
        /// tickRate of 0 makes this infinity.
        /// </summary>
        private float TickSec { get {  return 1f / tickRate; } }

        [SerializeField]
        private string prefix = string.Empty;
        
        [SerializeField]
        private string postfix = string.Empty;
        
        [SerializeField]
        private float depositTextDuration = 1f;
        
        [SerializeField]
        private float depositTextTravelDist = 1f;
        
        [SerializeField, ConditionalField(new[] { "setColorOnDeposit" })] 
        private Color depositColor = Color.white;
        
        [SerializeField, ConditionalField(new[] { "setColorOnWithdraw" })]
        private Color withdrawColor = Color.red;

        [SerializeField]
        private TextMeshProUGUI tmpUGUI;
        public TextMeshProUGUI TmpUGUI => tmpUGUI;
        
        [SerializeField]
        private TextMeshPro tmp;
        
        [SerializeField]
        private GameObjectPool tmpPool;

        [SerializeField]
        private bool setColorOnDeposit;

        [SerializeField]
        private bool setColorOnWithdraw;

        //-----
        
        [System.Serializable]
        public struct DepositInfo
        {
            public int amount;
            public string prefix;
            public string postfix;
            
            public DepositInfo(int amount, string prefix, string postfix)
            {
                this.amount = amount;
                this.prefix = prefix;
                this.postfix = postfix;
            }
        }

        [SerializeField]
        private List<DepositInfo> depositInfoBuffer = new();
        public List<DepositInfo> DepositInfoBuffer {
            get { return depositInfoBuffer; }
            set { depositInfoBuffer = value; }
        }

        [Header("AUDIO SFX")]
        [SerializeField] private AudioSFX depositSFX;
        [SerializeField, Tooltip("SFX to play everytime the counter increments.")]
        private AudioSFX tickSFX;

        private void SetText(string _text)
        {
            // Either text target may be left unassigned. Whichever ones are set get the same
            // string.
            if (tmpUGUI != null) tmpUGUI.text = _text;
            if (tmp != null) tmp.text = _text;
        }
        
        public void SetPrefix(string _prefix)
        {
            prefix = _prefix;
        }
        
        public void SetPostfix(string _postfix)
        {
            postfix = _postfix;
        }
            
        private void SetTextScore(int _score)
        {
            SetText(prefix + _score.ToString() + postfix);
        }
        
        /// <summary>
        /// deltaValue is left as is, so a running count carries on from the new value.
        /// </summary>
        public void SetScoreForceUpdate(int _score)
        {
            internalValue = _score;
            SetTextScore(_score);
        }

        private void SFX_Desposit()
        {
            // Play SFX .
            
            // #check if audio-source is not null
            if (depositSFX != null)
            {
                SFXSourcePool.Instance.SpawnSFX(depositSFX);
            }
        }
        
        private void SFX_Tick()
        {
            // Play SFX
            if (tickSFX.audioClip != null)
            {
                SFXSourcePool.Instance.SpawnSFX(tickSFX);
            }
        }

        /// <summary>
        /// Deposits(adds, withdraws depending on the sign) to the score.
        /// <param name="_amount">Multiple of the scoring unit to add.</param>
        /// </summary>
        public void Deposit(int _amount)
        {
            UniTaskOps.ReplaceCTS(ref deposit_cts, this);
            Deposit_Async(_amount, deposit_cts.Token).Forget();
            // The text animation uses the destroy token rather than deposit_cts, so each deposit
            // keeps its own floating text for the full duration even when a later deposit follows.
            DepositTextAnim_Async(_amount, string.Empty, string.Empty, this.GetCancellationTokenOnDestroy()).Forget();
        }

        private CancellationTokenSource deposit_cts;
        private async UniTaskVoid Deposit_Async(int _amount, CancellationToken _token)
        {
            try
            {
                SFX_Desposit();
                //----------
                
                deltaValue += _amount;
                
                // do-while runs the body at least once, so even a zero deposit rewrites the text
                // and plays one tick sound.
                do{
                    
                    // deltaValue is shared by every deposit, so a newer counting loop also counts
                    // out whatever an earlier deposit left pending. Deposits add up rather than
                    // restart the count.
                    internalValue += deltaValue.TakeAway(deltaValue.Clamp(-1, 1));
                    
                    SetTextScore(internalValue);
                    
                    SFX_Tick();
                    await UniTask.WaitForSeconds(TickSec, cancellationToken : _token);
                }
                while(!_token.CheckCancellation(this) && deltaValue != 0);
            } 
            catch (System.Exception ex)
            { DebugConsole.LogError<UIScoreCounter>($"{ex}"); }
        }
        
        /// <summary>
        /// Deposits(adds, withdraws depending on the sign) to the score with accompanying text animation.
        /// <param name="_amount">Multiple of the scoring unit to add.</param>
        /// </summary>
        public void Deposit(int _amount, string _prefix, string _postfix)
        {
            UniTaskOps.ReplaceCTS(ref deposit_cts, this);
            Deposit_Async(_amount, deposit_cts.Token).Forget();
            DepositTextAnim_Async(_amount, _prefix, _postfix, this.GetCancellationTokenOnDestroy()).Forget();
        }

        /// <summary>
        /// Same as <see cref="Deposit(int, string, string)"/>, but uses struct as parameter.
        /// </summary>
        public void Deposit(DepositInfo di) =>
            Deposit(di.amount, di.prefix, di.postfix);

        /// <summary>Stores deposit data into a buffer.</summary>
        public void BufferDeposit(int _amount, string _prefix, string _postfix) => 
            depositInfoBuffer.Add(new DepositInfo(_amount, _prefix, _postfix));
        
        /// <summary>Pick a buffer wih index and perform deposit</summary>
        public void DepositFromBufferAtIndex(int _index)
        {
            // Deposit runs before RemoveAt, so a bad index throws before any deposit starts.
            // RemoveAt then shifts every later entry down by one index.
            Deposit(depositInfoBuffer[_index]);
            depositInfoBuffer.RemoveAt(_index);
        }

        // Text animation for deposited amounts.
        private async UniTaskVoid DepositTextAnim_Async(int _amount, string _prefix, string _postfix, CancellationToken _token)
        {
            try
            {
                // Spawn a text objects and use it for animation (until it is despawned, reset and reused by the pool next time).
                RectTransform depositTextParent = tmpPool.Spawn().GetComponent<RectTransform>();
                TextMeshProUGUI depositText = depositTextParent.gameObject.GetComponentInChildren<TextMeshProUGUI>();
                depositText.text = _amount.ToString();
                // Kept so the pooled text gets its colour back before reuse, because the fade
                // drives alpha toward 0 and the deposit or withdraw colour may replace it.
                Color depositText_color_i = depositText.color;
                
                // Set deposit text color and signage
                if (_amount > -1)
                { 
                    // Zero is shown as "+0". Negative amounts already carry "-" from ToString.
                    depositText.text = depositText.text.Insert(0, "+");    // + is deposit
                    if (setColorOnDeposit) depositText.color = depositColor;
                }
                else
                { 
                    // - is withdraw
                    if (setColorOnWithdraw) depositText.color = withdrawColor;
                }
                
                // Append postfix and prefix
                depositText.text = _prefix + depositText.text + _postfix;
                
                // Animate position change
                Vector2 depositTextPos_i = depositTextParent.anchoredPosition;
                Vector2 depositTextPos_f = depositTextParent.anchoredPosition.OffsetY(depositTextTravelDist);
                
                float duration = depositTextDuration;
                float elapsed = 0f;
                float progress_normalized = 0;
                
                while (elapsed < duration)
                {
                    // elapsed / duration stays in [0, 1) inside the loop. A duration of 0 or less
                    // skips the loop, so the text is despawned straight away.
                    progress_normalized = Mathf.Lerp(0f, 1f, elapsed / duration);
                    
                    // Set alpha
                    depositText.color = depositText.color.WithAlphaAs(1f - progress_normalized);
                    
                    // Set Y pos
                    depositTextParent.anchoredPosition = 
                        Vector2.Lerp(depositTextPos_i, depositTextPos_f, progress_normalized);
                    
                    if (await UniTaskOps.Yield_WhileAlive(_token, this)) return; 
                    
                    // Time is added after the yield, so the first frame shows full alpha at the
                    // start position.
                    elapsed += Time.deltaTime;
                }
                
                // Despawn after animation.
                depositText.color = depositText_color_i;
                tmpPool.Despawn(depositTextParent.gameObject);
            }
            catch (System.Exception ex)
            { DebugConsole.LogError<UIScoreCounter>($"{ex}"); }
        }
        
        private void Awake() 
        {
            
        }
        
        void Start()
        {
        
        }

        void OnEnable()
        {
        }
    }
}
