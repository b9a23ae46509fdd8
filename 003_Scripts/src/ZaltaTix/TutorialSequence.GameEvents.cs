using System;
using System.Collections;
using System.Linq;
using System.Threading;
using BraleDor;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using outeraxis.quickoutline;
#endif
using Cysharp.Threading.Tasks;
using MyBox;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using XtraOps;
using Debug = UnityEngine.Debug;

namespace ZaltaTix
{
    public partial class TutorialSequence : MonoBehaviour, IForceInitialize
    {
        public void CheckLowBatterySequence()
        {
            if (GameLogic.Instance.GameSet) { return; } // Game Has Been Won
            
            if (GameLogic.Instance.GetBurnedCardCount() < GameLogic.Instance.FieldCards.Length * triggerLowBatterySeqAtBurnedCardRatio) { return; } // It's too early to shout at the player
            if (LocalizationSettings.AvailableLocales.GetLocale(new("en")) != LocalizationSettings.SelectedLocale && lowBatterySeq_englishOnly) { return; } // Low Battery Sequence only happens in English for now
            if (!IsBatteryLevelLow()) { return; } // If Battery Level isn't low, skip
            if (AnyOngoingSequence) { return; } // Another sequence is in progress, break early.

            if (!s_EventFlag_LowBatteryDialogue) StartCoroutine(Event_LowBattery_RT());
        }
        private bool IsBatteryLevelLow()
        {
            if (SystemInfo.batteryLevel < 0) { return false; }
            if (SystemInfo.batteryLevel > lowBatteryLevel) { return false; }
            if (SystemInfo.batteryStatus != BatteryStatus.Discharging) { return false; } // Battery is charging or not present
            return true;
        }
        private IEnumerator   Event_LowBattery_RT() {
            DeclareOngoingSequence("LowBattery_Sequence_RT");

            while (!GameLogic.Instance.IsPlayersTurn()) { yield return YieldOps.FixedUpdate; } // Until player's turn, don't do anything
            NewPlayerController.Instance.LookAtField();

            for (int i = 0; i < 100; i++) { NewPlayerController.Instance.SetInputState_None(); yield return YieldOps.FixedUpdate; }
            Dialogue.Instance.Clear();
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._4DDD883A);
            while (dialogueInstance.IsSpeaking) {  yield return YieldOps.FixedUpdate;  }
            Dialogue.Instance.Clear();

            for (int i = 0; i < 25; i++) { yield return YieldOps.FixedUpdate; }

            dialogueInstance.AppendHashed(Dialogue.DialogueHash._02DDCCE5);
            while (dialogueInstance.IsSpeaking) {  yield return YieldOps.FixedUpdate;  }
            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose();

            for (int i = 0; i < 25; i++) { yield return YieldOps.FixedUpdate; }
            for (int i = 0; i < 25; i++) { NewPlayerController.Instance.SetInputState_None(); yield return YieldOps.FixedUpdate; }
            NewPlayerController.Instance.LookAtField();
            NewPlayerController.Instance.SetInputState_All();
            
            s_EventFlag_LowBatteryDialogue = true;
            ClearOngoingSequence();
        }
        
        [Cutscene("Event_LowBattery", "The Host calls out the Player's low battery level.")]
        public static void Event_LowBattery_Start() {
            Instance.StartCoroutine(Instance.Event_LowBattery_RT());
        }

        public void LostFocusUpdateTimeLoop_Start() {
            if (s_EventFlag_LostFocusDialogue) { return; }
            
            UniTaskOps.ReplaceCTS(ref lostFocusUpdateTimeLoop_cts, this); // Cancel previous task if there is one, then replace the current task with a new one.
            
            LostFocus_CheckLoop(lostFocusUpdateTimeLoop_cts.Token).Forget();
        }

        private async UniTaskVoid LostFocus_CheckLoop(CancellationToken _token)
        {
            lostFocusTime = 0;

            while (true)
            {
                if (_token.IsCancellationRequested) { return; }
                
                if (LostFocus_CheckConditions())
                {
                    if (lostFocusTime < lostFocusMaxTime) 
                    { 
                        lostFocusTime++;
                    }

                    lostFocusTime = MathOps.Clamp(lostFocusTime, 0, lostFocusMaxTime);

                    if (lostFocusTime > lostFocusTriggerTime)
                    {
                        LostFocus_RT_Start();
                        return;
                    }
                }
                else { if (lostFocusTime > 0) { lostFocusTime--; } }
                
                await UniTask.WaitForSeconds(1f,false,PlayerLoopTiming.Update,_token).SuppressCancellationThrow();
            }
        }
        private bool LostFocus_CheckConditions()
        {
            if (GameLogic.Instance.GameSet) { return false; } // Game Has Been Won
            if (Application.isFocused) { return false; } // FIRST CONDITION: Application must NOT be focused
            if (GameLogic.Instance.GetBurnedCardCount() < GameLogic.Instance.FieldCards.Length * lostFocus_minBurnedCardRatio) { return false; } // Game is still fresh and are not at the correct area
            if (GameLogic.Instance.GetBurnedCardCount() > GameLogic.Instance.FieldCards.Length * lostFocus_maxBurnedCardRatio) { return false; } // Game has progressed too far and player is probably cheesing.
            if (LocalizationSettings.AvailableLocales.GetLocale(new("en")) != LocalizationSettings.SelectedLocale && lowBatterySeq_englishOnly) { return false; } // Low Battery Sequence only happens in English for now
            if (AnyOngoingSequence) { return false; } // Another sequence is in progress, break early.
            if (!GameLogic.Instance.IsPlayersTurn()) { return false; } // Not players turn, skip.
            if (GameLogic.Instance.IsUtilityLiftPresent) { return false; } // Player is busy!
            if (GameLogic.Instance.OngoingDelivery) { return false; } // Delivery is in progress, skip.

            NewPlayerController.Instance.GetInputState(out bool zAxisLookStatus, out bool xAxisLookStatus);
            if (!zAxisLookStatus || !xAxisLookStatus) { return false; } // Potentially a cutscene is playing or a similar event that would change the rotation of the player camera.
            if (!NewPlayerController.Instance.InputAllowed) { return false; } // Player is unable to interact with the game at the moment (stunned, etc)

            return true;
        }

        private void  LostFocus_RT_Start()
        {
            if (s_EventFlag_LostFocusDialogue) { return; }
            if (lostFocusRoutine != null) { StopCoroutine(lostFocusRoutine); } 
            lostFocusRoutine = StartCoroutine(LostFocus_Sequence_RT());
        }
        private IEnumerator LostFocus_Sequence_RT()
        {
            DeclareOngoingSequence(nameof(LostFocus_Sequence_RT)); // Game will not perform major actions while sequence is ongoing.

            // Wait until all actions are completed
            while (!GameLogic.Instance.IsPlayersTurn()) { yield return YieldOps.FixedUpdate; } // Until player's turn, don't do anything
            while (!NewPlayerController.Instance.InputAllowed) { yield return YieldOps.FixedUpdate; } // The player is NOT able to act.

            // All actions completed;
            NewPlayerController.Instance.LookAtField();

            // Cutscene Start
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) { NewPlayerController.Instance.SetInputState_None(); yield return YieldOps.FixedUpdate; }

            // Set blur scale / vignette to "killer" state
            NewPlayerController.Instance.PPVolume.profile.TryGet<Vignette>(out var pp_vignette);
            pp_vignette.active = true;
            pp_vignette.intensity.value = 0f;

            UniTask asyncTaskLoadSFX = voicesSFX.LoadAudioClip_Async(0.5f);
            while (!asyncTaskLoadSFX.Status.IsCompleted()) { yield return YieldOps.FixedUpdate; }
            AudioSource as_voices = SFXSourcePool.Instance.SpawnSFX(transform.position, voicesSFX , false, false, false, false, false, 128, 0f, 0.3333333f, 0f, AudioRolloffMode.Logarithmic, 1f, 500f);
            Instance.SirenMusic.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXIsolated; // Siren Music must be isolated because Music mixer is getting cut
            float speechInitialVol = Dialogue.Instance.SpeechSFX.volume;

            float musicInitialVol = 0f;
            float sfxDiegeticInitialVol = 0f;
            float sfxNondiegeticInitialVol = 0f;
            
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out musicInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume", out sfxDiegeticInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume", out sfxNondiegeticInitialVol);
            for (int i = 0; i < 120; i++) // 0.5s fade
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(musicInitialVol, -80f, i / 119f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(sfxDiegeticInitialVol, -80f, i / 119f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(sfxNondiegeticInitialVol, -80f, i / 119f));
                
                pp_vignette.intensity.value = Mathf.Lerp(pp_vignette.intensity.value, 0.25f, i / 119f);
                yield return YieldOps.FixedUpdate;
            }
            
            pp_vignette.intensity.value = 0.25f;

            for (int i = 0; i < 50; i++) { NewPlayerController.Instance.SetInputState_None(); yield return YieldOps.FixedUpdate; } // Pause the game; fleeting time
            CinematicRig nextAIRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
            GameObject CR_RedEye = nextAIRig.Props[0]; // Red Eye found on the next AI Player! CONSTANT .

            CR_RedEye.SetActive(true);
            CR_RedEye.GetComponent<AudioSource>().Stop();
            Vector3 redEyeIScale = CR_RedEye.transform.localScale;

            for (int i = 0; i < 50; i++) // 50 ticks transition 
            {
                CR_RedEye.transform.localScale = Vector3.Lerp(CR_RedEye.transform.localScale, redEyeIScale, 0.25f);
                yield return YieldOps.FixedUpdate;
            }
            
            // To ensure Lerping does not cause the localScale to be undesirable
            CR_RedEye.transform.localScale = redEyeIScale; 
            
            // Prepare the host to speak in the dialogue font
            Dialogue.Instance.Clear();
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            Dialogue.Instance.SetBoxColor(Color.red);
            Dialogue.Instance.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXIsolated; // Eliminate Music Diegetic filter for the Host line.
            Dialogue.Instance.SpeechSFX.pitch -= 0.05f; // Small pitch drop for ??? effect
            Dialogue.Instance.SpeechSFX.volume += 0.5f;
            
            // Yell at player about them losing focus

            string dialogueLine = LK_Dialogue_Host_PlayerLostFocus_1.GetLocalizedString("DOES SOMETHING ELSE HAVE YOUR INTEREST?");
            dialogueInstance.Append_(dialogueLine); while (dialogueInstance.IsSpeaking) { yield return YieldOps.FixedUpdate;  }
            Dialogue.Instance.Clear();

            for (int i = 0; i < 25; i++) { yield return YieldOps.FixedUpdate; }
            
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            dialogueLine = LK_Dialogue_Host_PlayerLostFocus_2.GetLocalizedString("PAY ATTENTION.");
            dialogueInstance.Append_(dialogueLine); while (Dialogue.Instance.IsSpeaking) { yield return YieldOps.FixedUpdate;  }
            Dialogue.Instance.Clear();
            
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            dialogueLine = LK_Dialogue_Host_PlayerLostFocus_3.GetLocalizedString("THE GAME ISN'T OVER YET.");
            dialogueInstance.Append_(dialogueLine); while (Dialogue.Instance.IsSpeaking) { yield return YieldOps.FixedUpdate;  }
            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose(false);
            
            Dialogue.Instance.SetBoxColor(Color.white);
            Dialogue.Instance.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXDiegetic; // Return host music filter to normal.
            Dialogue.Instance.SpeechSFX.pitch += 0.05f; // Revert pitch drop.
            Dialogue.Instance.SpeechSFX.volume = speechInitialVol;
            
            // Wait for a moment
            yield return YieldOps.FixedUpdate;
            for (int i = 0; i < 50; i++) { NewPlayerController.Instance.SetInputState_None(); yield return YieldOps.FixedUpdate; } // The player shouldn't have input
            
            // Reverse cutscene.
            float as_voicesIVol = as_voices.volume;
            for (int i = 0; i < 60; i++) // 0.5s fade; 10 ticks before this code runs
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(-80f, musicInitialVol, i / 59f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(-80f, sfxDiegeticInitialVol, i / 59f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(-80f, sfxNondiegeticInitialVol, i / 59f));
                as_voices.volume = Mathf.Lerp(as_voicesIVol, 0f, i / 59f);
                
                pp_vignette.intensity.value = Mathf.Lerp(0.25f, 0f, i / 59f);
                
                CR_RedEye.transform.localScale = Vector3.Lerp(redEyeIScale, Vector3.zero, i / 59f);
                
                yield return YieldOps.FixedUpdate;
            }
            
            // Prepare the gameplay to resume! It's just like nothing happened!
            // ---Things that reverses changes that the cutscene has done, for example,---
            pp_vignette.active = false;
            CR_RedEye.transform.localScale = redEyeIScale;
            CR_RedEye.SetActive(false);
            as_voices.Stop();
            Instance.SirenMusic.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXDiegetic;
            // ---Things that reverses changes that the cutscene has done, for example,---
            
            NewPlayerController.Instance.LookAtField();
            NewPlayerController.Instance.SetInputState_All();
            
            // Set the event flag up to prevent infinite looping Host LostFocus.
            s_EventFlag_LostFocusDialogue = true;
            
            ClearOngoingSequence();
        }

        public static void Event_HatchetOnHost_Start()
        {
            if (Instance.Event_HatchetOnHost_CheckConditions()) { Instance.StartCoroutine(Instance.Event_HatchetOnHost_RT()); }
        }
        public bool Event_HatchetOnHost_CheckConditions()
        {
            if (EventFlag_HatchetOnHost) { return false; } // Prevent Hatchet flag from being triggered multiple times

            return true;
        }
        private IEnumerator Event_HatchetOnHost_RT()
        {
            Instance.EventFlag_HatchetOnHost = true;
            HeldUtilityType_i = UtilityType.Hatchet;
            yield break;
        }
        
        [Cutscene("Event_SpyglassOnHost", "Called when Player uses a Spyglass on the Host.")]
        public static void Event_SpyglassOnHost_Start() {

            if (Instance.Event_SpyglassOnHost_CheckConditions()) { Instance.StartCoroutine(Instance.Event_SpyglassOnHost_RT()); }
        }
        public bool Event_SpyglassOnHost_CheckConditions() {

            if (EventFlag_SpyglassOnHost) { return false; } // Prevent Spyglass flag from being triggered multiple times
            if (GameLogic.Instance.GameSet) { return false; } // Game Has Been Won
            if (LocalizationSettings.AvailableLocales.GetLocale(new("en")) != LocalizationSettings.SelectedLocale && spyglassOnHostEvent_englishOnly) { return false; } // Spyglass event only happens in English for now
            if (AnyOngoingSequence) { return false; } // Another sequence is in progress, break early.
            if (!GameLogic.Instance.IsPlayersTurn()) { return false; } // Not players turn, skip.
            if (GameLogic.Instance.IsUtilityLiftPresent) { return false; } // Player is busy!
            if (GameLogic.Instance.OngoingDelivery) { return false; } // Delivery is in progress, skip.

            return true;
        }
        private IEnumerator Event_SpyglassOnHost_RT() {
            
            DeclareOngoingSequence(nameof(Event_SpyglassOnHost_RT)); // Game will not perform major actions while sequence is ongoing.
            
            // All actions completed;
            NewPlayerController.Instance.LookAtField();
            
            // Cutscene Start
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) { NewPlayerController.Instance.SetInputState_None(); yield return YieldOps.FixedUpdate; }

            Get_HostGI().gameObject.SetActive(false);
            
            // Set blur scale / vignette to "killer" state
            NewPlayerController.Instance.PPVolume.profile.TryGet<Vignette>(out var pp_vignette);
            pp_vignette.active = true;
            pp_vignette.intensity.value = 0f;

            UniTask asyncTaskLoadSFX = voicesSFX.LoadAudioClip_Async(0.5f);
            while (!asyncTaskLoadSFX.Status.IsCompleted()) { yield return YieldOps.FixedUpdate; }
            AudioSource as_voices = SFXSourcePool.Instance.SpawnSFX(transform.position, voicesSFX , false, false, false, false, false, 128, 0f, 0.3333333f, 0f, AudioRolloffMode.Logarithmic, 1f, 500f);

            float musicVol_i = 0f;
            float sfxDiegeticVol_i = 0f;
            float sfxNondiegeticVol_i = 0f;
            
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume", out musicVol_i);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume", out sfxDiegeticVol_i);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume", out sfxNondiegeticVol_i);
            for (int i = 0; i < 120; i++) // 0.5s fade
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(musicVol_i, -80f, i / 119f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(sfxDiegeticVol_i, -80f, i / 119f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(sfxNondiegeticVol_i, -80f, i / 119f));
                
                pp_vignette.intensity.value = Mathf.Lerp(pp_vignette.intensity.value, 0.33f, i / 119f);
                yield return YieldOps.FixedUpdate;
            }
            
            pp_vignette.intensity.value = 0.33f;

            // Start Movement Of Camera
            CinematicRig nextAIRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;
            GameObject CR_Head = nextAIRig.Head.gameObject;
            Vector3 postAnimCameraPos = NewPlayerController.Instance.ThisCamera.transform.position;
            NewPlayerController.Instance.LookAtPoint(CR_Head.transform.position, postAnimCameraPos,
                35f);
            // End Movement Of Camera
            
            GameObject CR_RedEye = nextAIRig.Props[0]; // Red Eye found on the next AI Player! CONSTANT .

            CR_RedEye.SetActive(true);
            CR_RedEye.GetComponent<AudioSource>().Stop();
            Vector3 redEyeIScale = CR_RedEye.transform.localScale;

            for (int i = 0; i < 50; i++) // 50 ticks transition 
            {
                CR_RedEye.transform.localScale = Vector3.Lerp(CR_RedEye.transform.localScale, redEyeIScale, 0.25f);
                yield return YieldOps.FixedUpdate;
            }
            
            // To ensure Lerping does not cause the localScale to be undesirable
            CR_RedEye.transform.localScale = redEyeIScale; 
            
            Dialogue.Instance.SetPlaneDistance(0.25f);
            // Prepare the host to speak in the dialogue font
            Dialogue.Instance.Clear();
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            Dialogue.Instance.SetBoxColor(Color.red);
            Dialogue.Instance.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXIsolated; // Eliminate Music Diegetic filter for the Host line.
            Dialogue.Instance.SpeechSFX.pitch -= 0.05f; // Small pitch drop for ??? effect
            float speechInitialVol = Dialogue.Instance.SpeechSFX.volume;
            Dialogue.Instance.SpeechSFX.volume += 0.5f;
            
            // Warn the player about using the spyglass on the host

            string dialogueLine = LK_Dialogue_Host_SpyglassOnHost_1.GetLocalizedString("AN UNWISE DECISION.");
            dialogueInstance.Append_(dialogueLine); while (Dialogue.Instance.IsSpeaking) { yield return YieldOps.FixedUpdate;  }
            Dialogue.Instance.Clear();

            for (int i = 0; i < 50; i++) { yield return YieldOps.FixedUpdate; }
            
            Dialogue.Instance.SetCurrentTextColor(Color.red);
            dialogueLine = LK_Dialogue_Host_SpyglassOnHost_2.GetLocalizedString("YOU WILL SEE IN DUE TIME.");
            dialogueInstance.Append_(dialogueLine); while (Dialogue.Instance.IsSpeaking) { yield return YieldOps.FixedUpdate;  }
            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose(false);
            
            Dialogue.Instance.SetBoxColor(Color.white);
            Dialogue.Instance.SpeechSFX.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXDiegetic; // Return host music filter to normal.
            Dialogue.Instance.SpeechSFX.pitch += 0.05f; // Revert pitch drop.
            Dialogue.Instance.SpeechSFX.volume = speechInitialVol;
            Dialogue.Instance.SetPlaneDistance(0.05f);
            
            // Wait for a moment
            yield return YieldOps.FixedUpdate;
            for (int i = 0; i < 50; i++) { NewPlayerController.Instance.SetInputState_None(); yield return YieldOps.FixedUpdate; } // The player shouldn't have input
            
            // Reverse cutscene.
            float as_voicesIVol = as_voices.volume;
            for (int i = 0; i < 50; i++) // 0.5s fade; 10 ticks before this code runs
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume", Mathf.Lerp(-80f, musicVol_i, i / 49f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume", Mathf.Lerp(-80f, sfxDiegeticVol_i, i / 49f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume", Mathf.Lerp(-80f, sfxNondiegeticVol_i, i / 49f));
                as_voices.volume = Mathf.Lerp(as_voicesIVol, 0f, i / 49f);
                
                pp_vignette.intensity.value = Mathf.Lerp(0.33f, 0f, i / 49f);
                
                CR_RedEye.transform.localScale = Vector3.Lerp(redEyeIScale, Vector3.zero, i / 49f);
                
                yield return YieldOps.FixedUpdate;
            }
            
            // Prepare the gameplay to resume! It's just like nothing happened!
            pp_vignette.active = false;
            CR_RedEye.transform.localScale = redEyeIScale;
            CR_RedEye.SetActive(false);
            as_voices.Stop();
            // ---Things that reverses changes that the cutscene has done, for example,---
            
            NewPlayerController.Instance.LookAtField();
            NewPlayerController.Instance.SetInputState_All();
            
            EventFlag_SpyglassOnHost = true; // Set the event flag up to prevent the Spyglass event from repeating.
            ClearOngoingSequence();
        }

        private GenericInteractable Get_HostGI() {
            if (hostGI != null) { return  hostGI; }
            
            if (Ops.TryFindObjectInSceneByName(gameObject.scene, HostGIName, out var go, false)
            && go.TryGetComponent(out hostGI)) {
                return hostGI;
            }
            
            Debug.Break();
            throw new NullReferenceException($"Failed to find object in scene: {name}");
        }
        
        private void EventCheck_HostEventTrigger_Start()
        {
            UniTaskOps.ReplaceCTS(ref EventCheck_HostEventTrigger_cts, this); // Cancel previous task if there is one, then replace the current task with a new one.
            
            EventCheck_HostEventTrigger_Async(EventCheck_HostEventTrigger_cts.Token).Forget();
        }

        private async UniTaskVoid EventCheck_HostEventTrigger_Async(CancellationToken _token)
        {
            UpdateLastClickedGenericInteractable(_token).Forget();
        }
        
        #region GI CALLBACKS
        
        [UnityEventCallback]
        public void OnUse_HostGI()
        {
            if (Utility.HeldUtility == null) { return; }

            if (Utility.HeldUtility.UtilityType == UtilityType.Spyglass) { Event_SpyglassOnHost_Start(); }
        }
        
        #endregion
        
        public AudioSFX FinalPhaseMusic => finalPhaseMusic;
        
        [UnityEventCallback]
        public void CheckFinalPhaseMusicSequence() {
            
            if (GameLogic.Instance.GameSet) { return; } // Game Has Been Won
            if (MusicManager.Instance.CurrentTrackInfo.TrackName == "finalPhase") { return; } // Final Phase music is already playing
            if ((GameLogic.Instance.GetCurrentAIPlayer().GetFieldCards(true)
                .Where(x => !GameLogic.Instance.FieldCards.IsInMiddleRow(x)) // Must not be at the middle row
                .Where(x => !x.IsOnFire)).ToArray().Length > triggerFinalPhaseMusicAtRemainingPlayerCardCount
                ) { return; } // Too many remaining player cards at play
            
            StartCoroutine(FinalPhaseMusic_Sequence_RT());
        }

        private IEnumerator FinalPhaseMusic_Sequence_RT() {
                yield break;
        }
        
        [UnityEventCallback]
        public void CheckFinalGambitSequence() {
            if (s_EventFlag_FinalGambitDialogue) { return; } // We should only have one final gambit.
            if (GameLogic.Instance.GameSet) { return; } // Game Has Been Won
            if (!GameLogic.Instance.IsPlayersTurn()){ return; } // Wait for player's turn

            AcreCard[] pCards = GameLogic.Instance.GetCurrentPlayerFieldCards()
                .Where(x => !x.IsOnFire)
                .Where(x => !x.IsTowerCard).ToArray();
            AcreCard[] aiCards = GameLogic.Instance.GetCurrentAIPlayer().GetEnemyFieldCards(false)
                .Where(x => !x.IsOnFire)
                .Where(x => !x.IsTowerCard).ToArray();
            
            if (pCards.Length != 1) { return; } // Player must have 1 remaining fieldcard.

            UtilityShelf utilShelf = GameLogic.Instance.GetCurrentPlayerUtilityShelf();
            ShelfSlot firstSlotFound = null;
#if OTHER_GAME_UTILITIES // Left out: Firearm, Taser and GearWrench are utilities of another game (no UtilityType of this game), so a player never holds one and these checks never return.
            if (utilShelf.TryGetFirstLockerContainingUtility(ref firstSlotFound, UtilityType.Firearm)) { return; } // Player must have NO firearms left.
            if (utilShelf.TryGetFirstLockerContainingUtility(ref firstSlotFound, UtilityType.Taser)) { // Player must have NO tazers left.
                if (GameLogic.Instance.GetCurrentAIPlayer().GetEnemyCountOfUtilityType(UtilityType.Firearm) > 0) { // AI must have firearm(s) left.
                    return; 
                }
            }
            if (utilShelf.TryGetFirstLockerContainingUtility(ref firstSlotFound, UtilityType.GearWrench)) { // Player must have NO gear wrenches left
                if (aiCards.Length != 0) { // AI must not have any remaining card
                    return;
                }
            }
#endif
            
            StartCoroutine(FinalGambitSequence_RT());
        }
    }
}
