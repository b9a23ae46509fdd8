/*
 * Two coroutines on the partial TutorialSequence play the end-of-match cinematics: one where the
 * player wins and the opponent is burned, and one where the player is defeated. Both set
 * GameLogic's GameSet flag, lock input, preload clips, disable field cards and fade the music.
 * They then show "-GAME SET-" and run timed camera and dialogue beats, counted mostly in
 * FixedUpdate ticks. Each ends by delivering a utility to the player's shelf and waiting for the
 * player to take it before giving input back. Only the win path writes save data; the defeat path
 * registers itself as the ongoing sequence and clears that at the end.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using MyBox;
using UnityEngine.EventSystems;
using XtraOps;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using BraleDor;
using RetroLookPro.URP;

namespace ZaltaTix
{
	public partial class TutorialSequence : MonoBehaviour,IForceInitialize
	{
		/// <summary>
		/// Win cinematic: records the result in save data, plays the burn effect on the opponent's
		/// renderer, then hands the player an X_Key utility.
		/// </summary>
		private IEnumerator PlayerDefeatWin_Sequence()
		{

			#region FUNCTIONAL
			// Set first, before any yield, so other code reading GameSet sees the match as over
			// for the whole cinematic.
			GameLogic.Instance.GameSet = true;

			////CHECK IF DIFFICULTY IS FAIR, NORMAL, OR PITY AND MODIFY SAVE DATA ACCORDINGLY
			if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Fair)
			{
				// Fair only counts the game; Normal and Pity also pay bonus credits and a utility
				// credit score.
				SaveData.Instance.Solo_Fair_GamesTaken += 1;
			}
			else if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Normal)
			{
				SaveData.Instance.Solo_Normal_GamesTaken += 1;
				DepositBonusUTCredits();
				DepositBonus_UnburnedCards();
				int gainScore = GetUtilityCreditScore();
				SaveData.Instance.UtilityCreditsGain(gainScore);
			}
			else if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
			{
				// Pity also records the credit gain separately and resets the pity level-up notice
				// flag so it can be shown again.
				SaveData.Instance.Solo_Pity_GamesTaken_Admit(1);
				DepositBonusUTCredits();
				DepositBonus_UnburnedCards();
				int gainScore = GetUtilityCreditScore();
				SaveData.Instance.UtilityCreditsGain(gainScore);
				SaveData.Instance.Solo_Pity_CreditsAdmit(gainScore);
				SaveData.Instance.NotifShown_PityModeLevelIncrease = false;
			}

			// Fire-and-forget: the cinematic does not wait for the save to finish.
			SaveData.Save_Async().Forget();

			//LOAD AUDIO CLIPS TO PRE-EMPTIVELY PREVENT STUTTERING
			UniTask sfxAsync = sfxTurnIndicatorVictory.LoadAudioClip_Async();
			#endregion
			// Polls once per physics tick until the victory clip is loaded, so the clip is ready
			// before UpdateTurnIndicator plays it.
			while (!sfxAsync.Status.IsCompleted())
			{
				yield return YieldOps.FixedUpdate;
			}

			NewPlayerController.Instance.SetInputState_None();
			NewPlayerController.Instance.LookAtField();
			GameLogic.Instance.DisableAllFieldCards();
			GameLogic.Instance.SetFieldCardCollision(false);
			gi_attackTheHostTrigger.gameObject.SetActive(false);

			#region FUNCTIONAL
			float originalVolume = 0f;
			SFXSourcePool.Instance.TryGetAmgMusicVolume_Linear(out originalVolume);
			float originalSirenVolume = Instance.SirenMusic.volume;
			// Fades both music layers over 60 ticks; dividing by 59 makes the last step i = 59
			// reach exactly 0, e.g. i = 30 leaves about 49% of the starting volume.
			for (int i = 0; i < 60; i++)
			{
				SFXSourcePool.Instance.SetAmgMusicVolume_Linear(Mathf.Lerp(originalVolume, 0f, i / 59f));
				Instance.SirenMusic.volume = Mathf.Lerp(originalSirenVolume, 0f, i / 59f);
				yield return YieldOps.FixedUpdate;
			}
			// Playback is stopped only after the volume has reached zero.
			MusicManager.Instance.ActuallyStopHolyShit();
			Instance.SirenMusic.Stop();
			#endregion

			GameLogic.Instance.UpdateTurnIndicator("-GAME SET-", true, this.sfxTurnIndicatorVictory);

			// 210 ticks hold the game-set banner before the camera moves.
			for (int i = 0; i < 210; i++)
			{
				yield return YieldOps.FixedUpdate;
			}

			//FOCUS ON WINNER, WHO IS THE PLAYER
			NewPlayerController.Instance.LookAtPoint(pds_cam1LookAtPoint,pds_cam1LookFromPoint, 70);
			for (int i = 0; i < 50; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			this.dialogueInstance.SayHashed(Dialogue.DialogueHash._AFAD6289,true);
			// Blocks until this dialogue line finishes, plus one extra tick below before
			// continuing.
			while (this.dialogueInstance.IsSpeaking)
			{
				yield return YieldOps.FixedUpdate;
			}
			yield return YieldOps.FixedUpdate;

			#region FUNCTIONAL
			//SHOW OPPONENT BEING BURNED ALIVE
			for (int i = 0; i < 25; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			#endregion

			//FOCUS ON HOST, WHO HAS JUST HAD THEIR FACE MELTED
			NewPlayerController.Instance.LookAtPoint(pvs_cam2LookAtPoint, pvs_cam2LookFromPoint, 15);

			#region FUNCTIONAL
			float showMeltValue = Time.timeSinceLevelLoad;
			// Starts the tower-fall task and times the melt beat from showMeltValue.
			UniTask fallSFXWait = OpponentTowerFall();

			// Leaves when the fall task completes, or earlier when the fall clip is over 1 s long
			// and that many seconds have passed; e.g. a 3 s clip ends the wait after 3 s even if
			// the task is still running.
			while (!fallSFXWait.Status.IsCompleted() && !(pvs_sfxTowerFall.audioClip.length > 1f && Time.timeSinceLevelLoad - showMeltValue > pvs_sfxTowerFall.audioClip.length))
			{
				yield return YieldOps.FixedUpdate;
			}
			// The renderer is found under the opponent's root object; the first one found is the
			// one that gets the burn material.
			Renderer visual = GameLogic.Instance.Opponent.gameObject.transform.root.gameObject.GetComponentInChildren<Renderer>();

			// Renderer.materials returns an array, so slot 0 is replaced in the array and the
			// whole array is assigned back to the renderer.
			Material[] mats = visual.materials;
			mats[0] = pds_burnerMat;
			GameLogic.Instance.Opponent.gameObject.transform.root.gameObject.GetComponentInChildren<Renderer>().materials = mats;
			foreach (var mat in mats)
			{
				// Starts every material at full progress before the burn animation lowers it.
				mat.SetFloat("_Progress", 1f);
			}
			NewPlayerController.Instance.LookAtPoint(pds_cam1LookAtPoint, pds_cam1LookFromPoint, 70);
			#endregion

			for (int i = 0; i < 100; i++)
			{
				yield return YieldOps.FixedUpdate;
			}

			this.dialogueInstance.SayHashed(Dialogue.DialogueHash._C43742DF, true);
			while (this.dialogueInstance.IsSpeaking)
			{
				yield return YieldOps.FixedUpdate;
			}
			yield return YieldOps.FixedUpdate;

			#region FUNCTIONAL
			//SHOW FACE MELTING
			sfxAsync = pds_sfxFireManBurn.LoadAudioClip_Async();
			// The burn clip is loaded before spawning it so its length is known for the loop
			// below.
			while (!sfxAsync.Status.IsCompleted())
			{
				yield return YieldOps.FixedUpdate;
			}
			SFXSourcePool.Instance.SpawnSFX(transform.position, pds_sfxFireManBurn, false);

			pds_embersVFX.gameObject.SetActive(true);
			pds_embersVFX.Play();
			float burnElapsed;
			float burnProgressNormalized = 0f;
			//BURN EFFECT VERSION 1
			for (burnElapsed = 0f; burnElapsed < pds_sfxFireManBurn.audioClip.length * Time.timeScale; burnElapsed += Time.deltaTime)
			{
				// Elapsed time is clamped into the start-to-start+duration window and divided by
				// duration; e.g. start 0, duration 2, elapsed 1 gives 0.5, so _Progress sits
				// halfway from pds_startingBurnProgress to 0.
				burnProgressNormalized = Mathf.Clamp(burnElapsed / Time.timeScale, pds_burnProgressStart, pds_burnProgressStart + pds_burnProgressDuration) / pds_burnProgressDuration;
				foreach (var mat in mats)
				{
					mat.SetFloat("_Progress", Mathf.Lerp(pds_startingBurnProgress, 0f, burnProgressNormalized));
				}
				// Embers stop once the burn is fully progressed, even if the clip is still
				// playing.
				if (burnProgressNormalized >= 1f)
				{
					pds_embersVFX.Stop();
				}
				yield return null;
			}
			pds_embersVFX.Stop();
			// After the loop the opponent's renderer is hidden entirely.
			visual.enabled = false;
			#endregion
			for (int i = 0; i < 50; i++)
			{
				yield return YieldOps.FixedUpdate;
			}

			NewPlayerController.Instance.LookAtField();
			for (int i = 0; i < 50; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			NewPlayerController.Instance.LookAtUtilityShelf();
			// Waits the shared camera-settle tick count before switching to the lift camera.
			for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
			{
				yield return YieldOps.FixedUpdate;
			}

			NewPlayerController.Instance.LookFromCamera(NewPlayerController.Instance.UtilityLiftCamera);
			NewPlayerController.Instance.LerpPrimaryLight(NewPlayerController.Instance.transform);

			// Player number 1's shelf is used here, not the current player's.
			UtilityShelf shelf = GameLogic.Instance.GetPlayerNumberUtilityShelf(1);

			shelf.DeliverUtility(UtilityType.X_Key);
			#region FUNCTIONAL
			// The lift's dismiss collider is turned off so the delivered key cannot be sent away.
			shelf.UtilityLiftRef.DismissButton.GetComponent<Collider>().enabled = false;

			while (!shelf.UtilityLiftRef.IsPresent)
			{
				yield return YieldOps.FixedUpdate;
			}
			NewPlayerController.Instance.SetInputState_UseOnly();
			// Continues only once the player has taken the key out of the shelf slot.
			while (shelf.UtilityLiftRef.ShelfSlot.StoredUtility != null)
			{
				yield return YieldOps.FixedUpdate;
			}
			#endregion
			// Watches up to 10 ticks for use pressed without dismiss to restore full input; if it
			// never happens, input stays use-only when the coroutine ends.
			for (int i = 0; i < 10; i++)
			{
				NewPlayerController.Instance.GetInputState(out bool use, out bool dismiss);
				if (use && dismiss == false)
				{
					NewPlayerController.Instance.SetInputState_All();
					break;
				}
				yield return YieldOps.FixedUpdate;
			}
		}


		/// <summary>
		/// Defeat cinematic: host dialogue and reaction, then a fireman mask delivered to the
		/// current player's shelf with a deal trigger enabled.
		/// </summary>
		private IEnumerator PlayerDefeat_Sequence_RT()
		{
			// Paired with ClearOngoingSequence at the end; the early yield break exits skip that
			// call.
			this.DeclareOngoingSequence("PlayerDefeat_Sequence_RT");
			#region FUNCTIONAL
			GameLogic.Instance.GameSet = true;
			NewPlayerController.Instance.SetInputState_None();

			//LOAD AUDIO CLIPS TO PRE-EMPTIVELY PREVENT STUTTERING
			UniTask sfxAsync = sfxTurnIndicatorDefeat.LoadAudioClip_Async();
			#endregion
			// Four clips are loaded one after another, each polled per physics tick, before any
			// cue that uses them.
			while (!sfxAsync.Status.IsCompleted())
			{
				yield return YieldOps.FixedUpdate;
			}

			sfxAsync = sfxStab4.LoadAudioClip_Async();
			while (!sfxAsync.Status.IsCompleted())
			{
				yield return YieldOps.FixedUpdate;
			}

			sfxAsync = pds_sfxVoices.LoadAudioClip_Async();
			while (!sfxAsync.Status.IsCompleted())
			{
				yield return YieldOps.FixedUpdate;
			}

			sfxAsync = pds_sfxDramaticPulse.LoadAudioClip_Async();
			while (!sfxAsync.Status.IsCompleted())
			{
				yield return YieldOps.FixedUpdate;
			}

			GameLogic.Instance.DisableAllFieldCards();
			GameLogic.Instance.SetFieldCardCollision(false);
			gi_attackTheHostTrigger.gameObject.SetActive(false);

			NewPlayerController.Instance.LookAtField();
			#region FUNCTIONAL
			float originalVolume = 0f;
			SFXSourcePool.Instance.TryGetAmgMusicVolume_Linear(out originalVolume);
			float originalSirenVolume = Instance.SirenMusic.volume;
			// Same 60-tick fade to silence as the win path; originalVolume is kept to restore the
			// music later.
			for (int i = 0; i < 60; i++)
			{
				SFXSourcePool.Instance.SetAmgMusicVolume_Linear(Mathf.Lerp(originalVolume, 0f, i / 59f));
				Instance.SirenMusic.volume = Mathf.Lerp(originalSirenVolume, 0f, i / 59f);
				yield return YieldOps.FixedUpdate;
			}
			MusicManager.Instance.ActuallyStopHolyShit();
			Instance.SirenMusic.Stop();
			#endregion

			GameLogic.Instance.UpdateTurnIndicator("-GAME SET-", true, this.sfxTurnIndicatorDefeat);

			// Shorter hold than the win path: 90 ticks instead of 210.
			for (int i = 0; i < 90; i++)
			{
				yield return YieldOps.FixedUpdate;
			}

			//FOCUS ON WINNER
			NewPlayerController.Instance.LookAtPoint(pds_cam1LookAtPoint, pds_cam1LookFromPoint, 70);
			for (int i = 0; i < 50; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			this.dialogueInstance.SayHashed(Dialogue.DialogueHash._AFAD6289,true);
			while (Dialogue.Instance.IsSpeaking)
			{
				yield return YieldOps.FixedUpdate;
			}
			yield return YieldOps.FixedUpdate;

			NewPlayerController.Instance.LookAtField();
			#region FUNCTIONAL
			for (int i = 0; i < 50; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			#endregion

			Dialogue.Instance.Clear();
			this.dialogueInstance.AppendHashed(Dialogue.DialogueHash._D4EE9E6B,true);
			while (Dialogue.Instance.IsSpeaking)
			{
				yield return YieldOps.FixedUpdate;
			}
			Dialogue.Instance.ForceClose();
			
			#region Host reaction
			// The reaction targets the rig of GetNextAIPlayer, not GameLogic.Opponent used further
			// down.
			CinematicRig opponent_CinematicRig = GameLogic.Instance.GetNextAIPlayer().CinematicRig;

			GameObject gameObject = opponent_CinematicRig.Head.gameObject;
			// The head is the fallback target; the object is replaced only if a child named
			// "DEF-spine.006" is found.
			Ops.TryFindObjectByNameRecursive(opponent_CinematicRig.gameObject,"DEF-spine.006", ref gameObject);

			// Looking from the camera's current position turns the view toward the target without
			// moving the camera.
			Vector3 lookFromPoint = NewPlayerController.Instance.ThisCamera.transform.position;

			NewPlayerController.Instance.LookAtPoint(gameObject.transform.position, lookFromPoint, 35f);

			#region Gotta be honest
			//YES I DID MAKE THIS THING "EXPAND" TO MAKE THE CHARACTER LOOK TEASER. NO IT DIDN'T WORK!!!!
			NewPlayerController.Instance.PPVolume.profile.TryGet(out Vignette vignette);
			// TryGet's result is not checked, so the post-process profile must contain a Vignette.
			vignette.active = true;
			vignette.intensity.value = 0f;
			opponent_CinematicRig.Props[0].SetActive(true);

			Vector3 originalScale = opponent_CinematicRig.Props[0].transform.localScale;

			for (int i = 0; i < 60; i++)
			{
				// Each tick closes 25% of the gap to 0.4, so after 60 ticks the remainder is
				// 0.75^60 of it; the value is then set to exactly 0.4.
				vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.4f, 0.25f);
				opponent_CinematicRig.Props[0].transform.localScale = Vector3.Lerp(opponent_CinematicRig.Props[0].transform.localScale, originalScale, 0.25f);
				yield return YieldOps.FixedUpdate;
			}
			vignette.intensity.value = 0.4f;
			opponent_CinematicRig.Props[0].transform.localScale = originalScale;
			// Dialogue plane distance, colours and speech sound are changed for this red line; the
			// plane distance is set back to 0.05 afterwards.
			Dialogue.Instance.SetPlaneDistance(0.25f);
			Dialogue.Instance.Clear();
			Dialogue.Instance.SetCurrentTextColor(Color.red);
			Dialogue.Instance.SetBoxColor(Color.red);
			Dialogue.Instance.SpeechSFX.pitch -= 0.05f;
			Dialogue.Instance.SpeechSFX.volume += 0.5f;
			this.dialogueInstance.AppendHashed(Dialogue.DialogueHash._2CAFA1DB,true);
			while (Dialogue.Instance.IsSpeaking)
			{
				yield return YieldOps.FixedUpdate;
			}
			Dialogue.Instance.Clear();
			Dialogue.Instance.ForceClose();
			Dialogue.Instance.SetPlaneDistance(0.05f);
			#endregion
			#endregion

			yield return YieldOps.FixedUpdate;

			CinematicRig host_CinematicRig = GameLogic.Instance.Opponent.CinematicRig;
			// Without both metadata points the coroutine ends here, skipping the host animation
			// and the shelf steps.
			if (!host_CinematicRig.TryGetMetaData("taptap_lookAtPoint", out Vector3 hostLookAtPoint))
			{
				yield break;
			}
			if (!host_CinematicRig.TryGetMetaData("taptap_lookFromLocalPoint", out Vector3 hostLookFromPoint))
			{
				yield break;
			}
			NewPlayerController.Instance.LookAtPoint(hostLookAtPoint, hostLookFromPoint, 70);

			for (int i = 0; i < 20; i++)
			{
				yield return YieldOps.FixedUpdate;
			}

			// One tick is yielded after PlayAnimation before polling IsCurrentClipFinished.
			host_CinematicRig.PlayAnimation(1);
			yield return YieldOps.FixedUpdate;

			while (!host_CinematicRig.IsCurrentClipFinished())
			{
				yield return YieldOps.FixedUpdate;
			}
			#region FUNCTIONAL
			for (int i = 0; i < 50; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			#endregion
			NewPlayerController.Instance.LookAtUtilityShelf();
			for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			NewPlayerController.Instance.LookFromCamera(NewPlayerController.Instance.UtilityLiftCamera);
			NewPlayerController.Instance.LerpPrimaryLight(NewPlayerController.Instance.transform);

			// Uses the current player's shelf, unlike the win path's fixed player 1.
			UtilityShelf shelf = GameLogic.Instance.GetCurrentPlayerUtilityShelf();
			shelf.DeliverUtility(UtilityType.X_FiremanMask, false, true);
			shelf.UtilityLiftRef.DismissButton.GetComponent<Collider>().enabled = false;
			// Here the wait is for the mask to arrive in the slot, so the utility object exists
			// before sounds are attached to it.
			while (shelf.UtilityLiftRef.ShelfSlot.StoredUtility == null)
			{
				yield return YieldOps.FixedUpdate;
			}
			Utility utility = shelf.UtilityLiftRef.ShelfSlot.StoredUtility;

			// The voices sound is parented to the mask with zero offsets so it follows the utility
			// as it moves.
			AnimatorOps.AddParentConstraint(
							SFXSourcePool.Instance.SpawnSFX(
								position:	utility.transform.position,
								pds_sfxVoices).gameObject,
								utility.gameObject,
								Vector3.zero,
								Vector3.zero);
			// Music returns to the level captured before the fade.
			SFXSourcePool.Instance.SetAmgMusicVolume_Linear(originalVolume);
			// The pulse source is kept in a field rather than a local.
			as_dramaticPulse = SFXSourcePool.Instance.SpawnSFX(utility.transform.position, pds_sfxDramaticPulse);
			while (!shelf.UtilityLiftRef.IsPresent)
			{
				yield return YieldOps.FixedUpdate;
			}

			for (int i = 0; i < 50; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			this.dialogueInstance.Clear();
			Dialogue.Instance.SetCurrentTextColor(Color.red);
			Dialogue.Instance.SetBoxColor(Color.red);
			this.dialogueInstance.AppendHashed(Dialogue.DialogueHash._283730BF,true);
			while (this.dialogueInstance.IsSpeaking)
			{
				yield return YieldOps.FixedUpdate;
			}
			this.dialogueInstance.Clear();
			this.dialogueInstance.ForceClose();
			this.otherCinematicRig.PlayAnimation(0);
			// The deal trigger is enabled only after the dialogue has closed.
			gi_acceptDealTrigger.gameObject.SetActive(true);


			NewPlayerController.Instance.SetInputState_UseOnly();
			// Waits until the player takes the mask from the slot, then until it is no longer
			// held, before finishing.
			while (shelf.UtilityLiftRef.ShelfSlot.StoredUtility != null)
			{
				yield return YieldOps.FixedUpdate;
			}

			NewPlayerController.Instance.LookAtUtilityShelf();
			for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
			{
				yield return YieldOps.FixedUpdate;
			}
			NewPlayerController.Instance.SetInputState_All();

			while (Utility.HeldUtility != null)
			{
				yield return YieldOps.FixedUpdate;
			}

			// Clears the ongoing sequence before calling the accept and refuse sequence methods.
			this.ClearOngoingSequence();
			this.PlayerDefeatAccept_Sequence();
			this.PlayerDefeatRefuse_Sequence();
			yield break;
		}
	}
}
