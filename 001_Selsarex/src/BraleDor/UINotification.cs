using System.Collections;
using LocalizationManagerRuntime;
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.Localization.Settings;
using UnityEngine.Scripting.APIUpdating;
using static XtraOps.YieldOps;
using YieldOps = XtraOps.YieldOps;
using static XtraOps.InputOps.PlayerInputSingletonOps;
using static XtraOps.CollectionOps;
using static XtraOps.LogOps;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using Dataspace;
using Omnix.Localization;
#endif
using UnityEngine.Animations;
using Object = UnityEngine.Object;
#if UNRESOLVED_USINGS
using Omnix.Global;
using Omnix.Loboto;
using Omnix.Paintball;
using TS.PlayerMount;
using TS.SaveDataSlotSystem;
#endif
using XtraOps;
using static XtraOps.InputOps;
#if UNRESOLVED_USINGS
using XtraOps.PrefabInstantiator;
#endif
using Cysharp.Threading.Tasks;
using UnityEngine.Rendering;

namespace BraleDor
{ public class UINotification : MonoBehaviour {
        
        [SerializeField, MustBeAssigned] AudioSFXSource         sfxSrcNotification;
        
        [SerializeField, MustBeAssigned] TextMeshProUGUI        tmpNotification;
        [SerializeField, MustBeAssigned] TextMeshProUGUI        tmpInputPrompt;
        [SerializeField, MustBeAssigned] Image                  imgBlackout;
        [SerializeField, MustBeAssigned] InputActionGlyphsTable inputActionGlyphsTable;
        
        [SerializeField] Lowk LK_PromptContinueText = new Lowk{TableName = "UI Text", EntryKeyName = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n<color=#00000000>InputGlyph.Use</color> Continue"};
        
        [SerializeField] GameObject[] backgrounds;
        [SerializeField] float bufferSec = 1;
        [SerializeField] float fadeSec = 1;
        [SerializeField] float timeoutSec = 15;
        
        public IEnumerator ShowNotification_RT(string _message, AudioClip _audioClip) {             
            imgBlackout.gameObject.SetActive(true);
            imgBlackout.color = Color.black;
            tmpNotification.transform.parent.gameObject.SetActive(true);
            uiScoreCounter.gameObject.SetActive(false);
            tmpInputPrompt.gameObject.SetActive(false);
            
            DateTime bufferEndTme = DateTime.Now.AddSeconds(bufferSec);
            while (!LocalizationManager.IsInitializationOperationDone) { yield return null; }
            while (DateTime.Now < bufferEndTme) { yield return null; }
            
            tmpNotification.text = _message;
            tmpNotification.gameObject.SetActive(true);
            
            sfxSrcNotification.Playback();                       
            
            sfxSrcNotification.TryGetAudioSource(out AudioSource sfxAS);
            
            float duration = fadeSec;
            float elapsed = 0f;
            float lerpTime = 0;
            while (elapsed < duration) {                
                lerpTime = Mathf.Lerp(0, 1, elapsed / duration);
                imgBlackout.color = Color.Lerp(Color.black, Color.clear, lerpTime);
                
                yield return null;
                elapsed += UnityEngine.Time.deltaTime;
            }
            imgBlackout.gameObject.SetActive(false);
            
            for (int i = 0; i < 250; i++) {
                if (sfxAS.isPlaying == false) { break; }
                yield return FixedUpdate;
            }
            
            yield return StartCoroutine(ContinuePrompt_RT());
            
            
            
            imgBlackout.gameObject.SetActive(true);
            duration = fadeSec;
            elapsed = 0f; lerpTime = 0; 
            while (elapsed < duration) {
                
                lerpTime = Mathf.Lerp(0, 1, elapsed / duration);
                imgBlackout.color = Color.Lerp(Color.clear, Color.black, lerpTime);
                
                yield return null;
                elapsed += UnityEngine.Time.deltaTime;
            }            
            imgBlackout.color = Color.black;
            
            
            yield return new WaitForSeconds(bufferSec);
        }

        public UIScoreCounter UIScoreCounter { get { return uiScoreCounter; } }

        public void SetBackground(int _index) {
            for (int i = 0; i < backgrounds.Length; i++) {
                backgrounds[i].SetActive(false);
            }
            
            if (_index < 1) return;
            
            ElementAt_Catch(backgrounds, _index).SetActive(true);
        }

        public IEnumerator ContinuePrompt_RT() {
            var inputAwaiter = new InputOps.AnyInputAwait();
            inputAwaiter.CheckAnyInput_KBM_Start();
            
            for (int i = 0; i < 50; i++) {
                if (inputAwaiter.AnyInputDetected) { break; }
                yield return FixedUpdate;
            }
            
            tmpInputPrompt.gameObject.SetActive(true);
            string TRANSLATE = LK_PromptContinueText.GetLocalizedString("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n<color=#00000000>InputGlyph.Use</color> Continue", replace_html_newline: true, glyphs: true);
            
            tmpInputPrompt.text = Regex.Unescape(TRANSLATE);
            tmpInputPrompt.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(TRANSLATE, inputActionGlyphsTable);
            
            for (int i = 0; i < 50; i++) {
                tmpInputPrompt.color = Color.Lerp(Color.black, Color.white, i/49f);
                
                if (inputAwaiter.AnyInputDetected) { break; }
                yield return FixedUpdate;
                
                tmpInputPrompt.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(TRANSLATE, inputActionGlyphsTable);
            }
            tmpInputPrompt.color = Color.white;
            
            for (int i = 0; i < 50f * timeoutSec; i++) {               
                if (inputAwaiter.AnyInputDetected) { break; }
                yield return FixedUpdate;
                
                tmpInputPrompt.text = InputActionDeviceGlyphs.InjectInputDeviceGlyph(TRANSLATE, inputActionGlyphsTable);
            }
            inputAwaiter.CheckAnyInput_KBM_Cleanup();
            
        }



        [SerializeField, MustBeAssigned] UIScoreCounter uiScoreCounter;
        
        public IEnumerator ShowNotif_ScoreCounter_RT() {
            {
                imgBlackout.gameObject.SetActive(true);
                imgBlackout.color = Color.black;

                tmpNotification.transform.parent.gameObject.SetActive(false);
                
                uiScoreCounter.gameObject.SetActive(true);
                tmpInputPrompt.gameObject.SetActive(false);
            }
            
            DateTime bufferEndTme = DateTime.Now.AddSeconds(bufferSec);
            while (!LocalizationManager.IsInitializationOperationDone) { yield return null; }
            while (DateTime.Now < bufferEndTme) { yield return null; }
            {
                float duration = fadeSec;
                float elapsed = 0f;
                float lerpTime = 0;
                while (elapsed < duration) {                
                    lerpTime = Mathf.Lerp(0, 1, elapsed / duration);
                    imgBlackout.color = Color.Lerp(Color.black, Color.clear, lerpTime);
                
                    yield return null;
                    elapsed += UnityEngine.Time.deltaTime;
                }
                imgBlackout.gameObject.SetActive(false);
                
                while (UIScoreCounter.DepositInfoBuffer.Count > 0) {
                    UIScoreCounter.DepositFromBufferAtIndex(0);
                    yield return new WaitForSeconds(1f / 3);
                }
            }
            while (!uiScoreCounter.IsFinishedCounting) { yield return FixedUpdate; }
            
            
            yield return StartCoroutine(ContinuePrompt_RT());


            
            {
                imgBlackout.gameObject.SetActive(true);
                
                float duration = fadeSec;
                float elapsed = 0f;
                float lerpTime = 0;
                while (elapsed < duration) {                
                    lerpTime = Mathf.Lerp(0, 1, elapsed / duration);
                    imgBlackout.color = Color.Lerp(Color.clear, Color.black, lerpTime);
                
                    yield return null;
                    elapsed += UnityEngine.Time.deltaTime;
                }            
                imgBlackout.color = Color.black;
                
                imgBlackout.gameObject.SetActive(true);
                
                
                imgBlackout.color = Color.black;

                tmpNotification.transform.parent.gameObject.SetActive(true);
                
                uiScoreCounter.gameObject.SetActive(false);
                tmpInputPrompt.gameObject.SetActive(false);
            }
            
            
            yield return new WaitForSeconds(bufferSec);
        }
        
        public IEnumerator ShowNotif_ScoreCounter2_RT(int _counterBStartValue, bool _continuePrompt = true) {
            float duration;
            float elapsed;
            float lerpTime;
            {
                imgBlackout.gameObject.SetActive(true);
                imgBlackout.color = Color.black;

                tmpNotification.transform.parent.gameObject.SetActive(false);
                
                uiScoreCounter.gameObject.SetActive(true);
                tmpInputPrompt.gameObject.SetActive(false);
            }
            
            DateTime bufferEndTme = DateTime.Now.AddSeconds(bufferSec);
            while (!LocalizationManager.IsInitializationOperationDone) { yield return null; }
            while (DateTime.Now < bufferEndTme) { yield return null; }
            {
                duration = fadeSec;
                elapsed = 0f;
                lerpTime = 0;
                while (elapsed < duration) {                
                    lerpTime = Mathf.Lerp(0, 1, elapsed / duration);
                    imgBlackout.color = Color.Lerp(Color.black, Color.clear, lerpTime);
                
                    yield return null;
                    elapsed += UnityEngine.Time.deltaTime;
                }
                imgBlackout.gameObject.SetActive(false);
                
                while (UIScoreCounter.DepositInfoBuffer.Count > 0) {
                    UIScoreCounter.DepositFromBufferAtIndex(0);
                    yield return new WaitForSeconds(1f / 3);
                }
            }
            while (!uiScoreCounter.IsFinishedCounting) { yield return FixedUpdate; }

            UIScoreCounter counterB = null;
            yield return StartCoroutine(SwapToCounterB_RT(_counterBStartValue));

            if (_continuePrompt) { yield return StartCoroutine(ContinuePrompt_RT()); }
            
            {
                imgBlackout.gameObject.SetActive(true);
                imgBlackout.transform.SetAsLastSibling();

                duration = fadeSec;
                elapsed = 0f; lerpTime = 0; 
                while (elapsed < duration) {
                
                    lerpTime = Mathf.Lerp(0, 1, elapsed / duration);
                    imgBlackout.color = Color.Lerp(Color.clear, Color.black, lerpTime);
                
                    yield return null;
                    elapsed += UnityEngine.Time.deltaTime;
                }
                imgBlackout.color = Color.black;
                
                imgBlackout.gameObject.SetActive(true);
                
                
                imgBlackout.color = Color.black;

                tmpNotification.transform.parent.gameObject.SetActive(true);
                
                uiScoreCounter.gameObject.SetActive(false);
                tmpInputPrompt.gameObject.SetActive(false);

                if (counterB != null) { Destroy(counterB.gameObject); }
            }
            
            yield return new WaitForSeconds(bufferSec);

            IEnumerator SwapToCounterB_RT(int _startValue) {
                UIScoreCounter counterA = uiScoreCounter;
                RectTransform counterA_rt = counterA.gameObject.GetComponent<RectTransform>();

                GameObject counterB_go = Instantiate(counterA.gameObject, counterA.transform.parent);
                counterB_go.transform.CopyFrom(counterA.transform);
                counterB = counterB_go.GetComponent<UIScoreCounter>();
                counterB.SetPrefix($"{"CardUtility2".RttSprite(150, "LiberationSans SDF")} x");
                counterB.SetPostfix("");
                counterB.SetScoreForceUpdate(_startValue);
                RectTransform counterB_rt = counterB_go.GetComponent<RectTransform>();

                counterA.TmpUGUI.ForceMeshUpdate();
                
                float counterOffset = counterA.TmpUGUI.textBounds.size.y;
                counterB_rt.anchoredPosition = counterB_rt.anchoredPosition.OffsetY(-counterOffset);

                Vector2 counterA_iPos = counterA_rt.anchoredPosition;
                Vector2 counterA_fPos = counterA_rt.anchoredPosition.OffsetY(+counterOffset);
                Vector2 counterB_iPos = counterB_rt.anchoredPosition;
                Vector2 counterB_fPos = counterA_rt.anchoredPosition;

                {
                    duration = 1;
                    elapsed = 0f;
                    lerpTime = 0;
                    while (elapsed < duration) {                
                        lerpTime = Mathf.Lerp(0, 1, elapsed / duration);
                        counterB.TmpUGUI.color = Color.Lerp(Color.clear, Color.white, lerpTime);
                        
                        counterB_rt.anchoredPosition = Vector2.Lerp(counterB_iPos, counterB_fPos, lerpTime);
                        counterA_rt.anchoredPosition = Vector2.Lerp(counterA_iPos, counterA_fPos, lerpTime);
                        
                        yield return null;
                        elapsed += UnityEngine.Time.deltaTime;
                    }
                    counterB.TmpUGUI.color = Color.white;
                    counterA.gameObject.SetActive(false);
                    counterA_rt.anchoredPosition = counterA_iPos;
                }
                counterB.Deposit(counterA.InternalValue, "", $"{"CardUtility2".RttSprite(150, "LiberationSans SDF")}");


                while (!counterB.IsFinishedCounting) { yield return FixedUpdate; }
            }
        }

        void Start() {
            imgBlackout.gameObject.SetActive(true);
            imgBlackout.color = Color.black;
        }

        void Update() {
            
        }

    }
}
