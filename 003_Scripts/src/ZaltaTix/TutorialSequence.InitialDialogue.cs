/*
 * Runs the tutorial's opening and closing sequences as coroutines on the partial TutorialSequence
 * component, timed in FixedUpdate ticks. The two intro variants take the same path. They wait for
 * the player controller to exist and come within triggerRadius, then lock input while music starts
 * and the radio light turns on. Next they play dialogue, aim the view at the AI player's cinematic
 * rig and play its enter clip, then deliver an X_Deck utility to the current shelf and hand
 * control back once that shelf slot is emptied. They differ only in dialogue lines and in how the
 * _Enc variant guards its second line with a static flag. Phase_SeatTheShelf fades screen and
 * audio, shows the victory text and reloads scene 0.
 */
using XtraOps;
using BraleDor;
using MyBox;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZaltaTix
{
    public partial class TutorialSequence : MonoBehaviour, BraleDor.IForceInitialize
    {
        /// <summary>
        /// Intro variant that assigns otherCinematicRig itself and speaks its second line only
        /// while s_EventFlag_WelcomeDialogue is false.
        /// </summary>
        private IEnumerator InitialDialogue_Enc()
        {
            // The shelf is fetched once here, and every later delivery and wait in this coroutine
            // uses this same reference.
            var m_CurrentShelf = GameLogic.Instance.GetCurrentPlayerUtilityShelf();
            this.otherCinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

            while (NewPlayerController.Instance == null) yield return null;
            // Polled once per fixed tick; the loop ends as soon as the distance is at or below
            // triggerRadius.
            while (Vector3.Distance(this.transform.position, NewPlayerController.Instance.transform.position) > this.triggerRadius)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            this.uncannyMusic = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, this.sfxUncannyMusic);

            // Input is set to none on every tick rather than once, so the locked state is
            // reapplied across both 50-tick waits.
            for (int i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            this.radioLightRef.SetActive(true);

            for (int i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return XtraOps.YieldOps.FixedUpdate;
            }
            
            NewPlayerController.Instance.LookAtField();

            this.dialogueInstance.SayHashed(Dialogue.DialogueHash._A1D67791);
            while (this.dialogueInstance.IsSpeaking) yield return XtraOps.YieldOps.FixedUpdate;

            // Precedence groups this as (both TryGetMetaData) && (both parses). The single & makes
            // both lookups run and both parses run, so each out variable is assigned before use.
            // If either key is missing, the parses are skipped and the look-at and its extra 15
            // ticks are skipped too. When all four succeed the wait before the enter clip is 15 +
            // 15 = 30 ticks; otherwise it is 15.
            if (
                this.otherCinematicRig.TryGetMetaData("taptap_lookAtPoint", out string lookAtPointString)
                & this.otherCinematicRig.TryGetMetaData("taptap_lookFromLocalPoint", out string lookFromLocalString)
                && OpsVector3.TryParseVector3(lookAtPointString, out Vector3 m_LookAtPoint)
                & OpsVector3.TryParseVector3(lookFromLocalString, out Vector3 m_LocalFromLocalString)
                )
            {
                NewPlayerController.Instance.LookAtPoint(m_LookAtPoint, m_LocalFromLocalString);
                
                for (int i = 0; i < 15; i++)
                    yield return XtraOps.YieldOps.FixedUpdate;
            }

            for (int i = 0; i < 15; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            this.otherCinematicRig.PlayAnimation(1); //ENTER
            // One tick passes after PlayAnimation before the loop below first polls
            // IsCurrentClipFinished(0).
            yield return XtraOps.YieldOps.FixedUpdate;

            while (!this.otherCinematicRig.IsCurrentClipFinished(0))
                yield return XtraOps.YieldOps.FixedUpdate;

            for (int i = 0; i < 50; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookAtUtilityShelf();

            // GameLogic sets the wait length; a value of zero or less skips the wait.
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookFromCamera(NewPlayerController.Instance.UtilityLiftCamera);
            NewPlayerController.Instance.LerpPrimaryLight(NewPlayerController.Instance.transform);

            m_CurrentShelf.DeliverUtility(UtilityType.X_Deck);
            // Once the utility is delivered, the lift's dismiss collider is turned off so the
            // player cannot send the lift away during the tutorial.
            m_CurrentShelf.UtilityLiftRef.DismissButton.GetComponent<Collider>().enabled = false; //BEEN DISMISSED!

            // The welcome dialogue waits until the lift reports the utility is present.
            while (!m_CurrentShelf.UtilityLiftRef.IsPresent)
                yield return XtraOps.YieldOps.FixedUpdate;

            for (int i = 0; i < 50; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            // The flag is static, so it outlives the scene reload at the end of
            // Phase_SeatTheShelf, and this line is heard only on the first run in a process.
            if (!s_EventFlag_WelcomeDialogue)
            {
                this.dialogueInstance.SayHashed(Dialogue.DialogueHash._D34FD3A3);
                while (this.dialogueInstance.IsSpeaking) yield return XtraOps.YieldOps.FixedUpdate;
            }

            // Set whether or not the line was spoken, so later runs skip it.
            s_EventFlag_WelcomeDialogue = true;

            this.otherCinematicRig.PlayAnimation(0);

            // The table trigger is activated and made Ready before input is opened, so the one
            // permitted action has a target.
            this.tableTrigger.SetActive(true);
            GenericInteractable intr = this.tableTrigger.GetComponent<GenericInteractable>();
            intr.State = UseState.Ready;
            
            // Input is limited to use-only until the player takes the utility off the shelf.
            NewPlayerController.Instance.SetInputState_UseOnly();

            // Exits once the slot's StoredUtility becomes null, meaning the player has removed it.
            while (m_CurrentShelf.UtilityLiftRef.ShelfSlot.StoredUtility != null) //IS DELIVERED!
                yield return XtraOps.YieldOps.FixedUpdate;

            //OTHERWISE SEAMLESS STUFF..
            NewPlayerController.Instance.LookAtUtilityShelf();

            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            // Full control returns only after the camera has had CameraLookAwaitTicks to settle on
            // the shelf.
            NewPlayerController.Instance.SetInputState_All();

        }

        /// <summary>
        /// Same sequence as InitialDialogue_Enc with other dialogue lines. It never assigns
        /// otherCinematicRig, so that field must be set before this coroutine starts.
        /// </summary>
        private IEnumerator InitialDialogue_Guerilla()
        {
            var m_CurrentShelf = GameLogic.Instance.GetCurrentPlayerUtilityShelf();

            while (NewPlayerController.Instance == null) yield return null;
            while (Vector3.Distance(this.transform.position, NewPlayerController.Instance.transform.position) > this.triggerRadius)
            {
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            this.uncannyMusic = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, this.sfxUncannyMusic);

            for (int i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            this.radioLightRef.SetActive(true);

            for (int i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return XtraOps.YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.LookAtField();

            this.dialogueInstance.SayHashed(Dialogue.DialogueHash._64A2582B);
            while (this.dialogueInstance.IsSpeaking) yield return XtraOps.YieldOps.FixedUpdate;

            if (
                this.otherCinematicRig.TryGetMetaData("taptap_lookAtPoint", out string lookAtPointString)
                & this.otherCinematicRig.TryGetMetaData("taptap_lookFromLocalPoint", out string lookFromLocalString)
                && OpsVector3.TryParseVector3(lookAtPointString, out Vector3 m_LookAtPoint)
                & OpsVector3.TryParseVector3(lookFromLocalString, out Vector3 m_LocalFromLocalString)
                )
            {
                NewPlayerController.Instance.LookAtPoint(m_LookAtPoint, m_LocalFromLocalString);
                
                for (int i = 0; i < 15; i++)
                    yield return XtraOps.YieldOps.FixedUpdate;
            }

            for (int i = 0; i < 15; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            this.otherCinematicRig.PlayAnimation(1); //ENTER
            yield return XtraOps.YieldOps.FixedUpdate;

            while (!this.otherCinematicRig.IsCurrentClipFinished(0))
                yield return XtraOps.YieldOps.FixedUpdate;

            for (int i = 0; i < 50; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookAtUtilityShelf();

            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookFromCamera(NewPlayerController.Instance.UtilityLiftCamera);
            NewPlayerController.Instance.LerpPrimaryLight(NewPlayerController.Instance.transform);

            m_CurrentShelf.DeliverUtility(UtilityType.X_Deck);
            m_CurrentShelf.UtilityLiftRef.DismissButton.GetComponent<Collider>().enabled = false; //BEEN DISMISSED!

            while (!m_CurrentShelf.UtilityLiftRef.IsPresent)
                yield return XtraOps.YieldOps.FixedUpdate;

            for (int i = 0; i < 50; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            // Spoken on every run; this variant has no event flag.
            this.dialogueInstance.SayHashed(Dialogue.DialogueHash._60856219);
            while (this.dialogueInstance.IsSpeaking) yield return XtraOps.YieldOps.FixedUpdate;

            this.otherCinematicRig.PlayAnimation(0);

            this.tableTrigger.SetActive(true);
            GenericInteractable intr = this.tableTrigger.GetComponent<GenericInteractable>();
            intr.State = UseState.Ready;
            
            NewPlayerController.Instance.SetInputState_UseOnly();

            while (m_CurrentShelf.UtilityLiftRef.ShelfSlot.StoredUtility != null) //IS DELIVERED!
                yield return XtraOps.YieldOps.FixedUpdate;

            //OTHERWISE SEAMLESS STUFF..
            NewPlayerController.Instance.LookAtUtilityShelf();

            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.SetInputState_All();

        }

        /// <summary>
        /// Closing sequence. It blocks restarts, fades to black and to silence, then plays the
        /// victory text and returns to scene 0.
        /// </summary>
        private IEnumerator Phase_SeatTheShelf()
        {
            //FINAL VICTORY...
            NewPlayerController.Instance.AllowRestartGame = false;

            // On Orange difficulty the ending is left as it already was.
            if (GameLogic.Instance.CurrentDifficulty != GameLogic.Difficulty.Orange) GameLogic.Ending = GameLogic.Endings.Victory;


            // The blackout image's parent object is activated so the image can show.
            var m_FindObjFade = NewPlayerController.Instance.ImgBlackout.transform.parent.gameObject;
            m_FindObjFade.SetActive(true);
            //SHOW ALIGNED FAKED SCREEN UI
            for (int i = 0; i < 50; i++) //FOR A BIT
            {
                // i / 49f runs from 0 to 1 over the 50 ticks, so the last tick (i = 49) is fully
                // black.
                NewPlayerController.Instance.ImgBlackout.color = Color.Lerp(Color.clear, Color.black, i / (49f)); //FANCY
                yield return XtraOps.YieldOps.FixedUpdate;
            }


            SFXSourcePool.Instance.TryGetAmgMusicVolume_dB(out float m_InitialMusic);
            SFXSourcePool.Instance.TryGetAmgSfxDiegeticVolume_dB(out float m_InitialDiegetic);
            // The nondiegetic level is read as linear and converted below, so all three buses fade
            // in decibels.
            SFXSourcePool.Instance.TryGetAmgSfxNondiegeticVolume_Linear(out float m_InitialNondiegetic);
            m_InitialNondiegetic = SFXSourcePool.LinearToDecibel(m_InitialNondiegetic);

            //FADE OUT SFX
            for (int i = 0; i < 50; i++) //FOR [x] SECONDS...
            {
                // Each bus goes from its starting level to -80 dB, reaching -80 on the last tick.
                SFXSourcePool.Instance.SetAmgMusicVolume_dB(Mathf.Lerp(m_InitialMusic, -80f, i / (49f)));
                SFXSourcePool.Instance.SetAmgSfxDiegeticVolume_dB(Mathf.Lerp(m_InitialDiegetic, -80f, i / (49f)));
                SFXSourcePool.Instance.SetAmgSfxNondiegeticVolume_dB(Mathf.Lerp(m_InitialNondiegetic, -80f, i / (49f)));

                yield return XtraOps.YieldOps.FixedUpdate;
            }


            float m_LastLerp = NewPlayerController.Instance.LerpSpeed;
            // LerpSpeed 1 makes the look-at below land at once instead of easing; the old speed is
            // restored after one tick.
            NewPlayerController.Instance.LerpSpeed = 1f; //INSTANT LOOK

            NewPlayerController.Instance.LookAtPoint(Vector3.down*10f, Vector3.down*1f); //DOWN BIT

            yield return XtraOps.YieldOps.FixedUpdate;

            NewPlayerController.Instance.LerpSpeed = m_LastLerp;
            // Only the nondiegetic bus is put back to its start level; music and diegetic stay at
            // -80 dB.
            SFXSourcePool.Instance.SetAmgSfxNondiegeticVolume_dB(m_InitialNondiegetic);
            
            var m_SFXWindDrone = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, this.sfxWindDrone);
            // The drone's spawned volume is kept as the peak target, and it is faded in from zero.
            float m_DroneVolume = m_SFXWindDrone.volume;



            for (int i = 0; i < 100; i++)
            {
                // i / 99f reaches the full stored volume on tick 99 of the 100-tick fade.
                m_SFXWindDrone.volume = Mathf.Lerp(0f, m_DroneVolume, i / (99f));

                yield return XtraOps.YieldOps.FixedUpdate;
            }

            this.victoryUI_retail.gameObject.SetActive(true);
            // The two store buttons are hidden, so the prompt is moved to x = 0 and centred to
            // fill the space.
            this.steamButton.gameObject.SetActive(false);
            this.steamButton2.gameObject.SetActive(false);

            MyBox.MyUI.SetPositionX(this.tmpVictoryRetail_prompt.gameObject.GetComponent<RectTransform>(), 0f);
            this.tmpVictoryRetail_prompt.horizontalAlignment = HorizontalAlignmentOptions.Center;

            //VICTORY UI
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            this.tmpVictoryRetail.color = Color.red;

            for (int i = 0; i < this.LK_Solo_EndingText_Victory.Length; i++) 
            {
                string m_LocalizedText = this.LK_Solo_EndingText_Victory[i].GetLocalizedString();
                // Yielding the started coroutine waits for each line to finish showing, so the
                // localized lines show in order.
                yield return this.StartCoroutine(
                    VictoryCard_TextShow(m_LocalizedText));
            }

            //the sequence is now visually over...
            for (int i = 0; i < 100; i++)
            {
                // The drone fades back from its peak to silence over 100 ticks.
                m_SFXWindDrone.volume = Mathf.Lerp(m_DroneVolume, 0f, i / (99f));

                yield return XtraOps.YieldOps.FixedUpdate;
            }

            m_SFXWindDrone.Stop();
            // Loads scene 0 after the drone stops, ending the sequence.
            XtraOps.Ops.SceneLoadClean(0);
        }
    
    }
}
