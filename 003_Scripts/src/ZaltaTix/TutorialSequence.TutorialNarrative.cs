/*
 * Runs a scripted tutorial walkthrough, plus two helpers that run beside it. The main coroutine
 * moves forward one physics step at a time. It alternates camera moves through
 * NewPlayerController, card highlights and dialogue lines, and after each it waits in a loop that
 * polls the dialogue's IsSpeaking flag or counts CameraLookAwaitTicks. It then runs a
 * fire-extinguisher demo on the player's card, walks through the tower cards and starts
 * OpenTheGame_Sequence_RT. A UniTask loop keeps the host interactable's visibility and description
 * in step with the utility the player holds, and a second coroutine fades the music into the
 * final-phase track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleDor;
using XtraOps;
using Cysharp.Threading.Tasks;
using MyBox;
using UnityEngine;
using UnityEngine.Serialization;
using static XtraOps.YieldOps;
using ForestFire = BraleDor.ForestFireManager;

// ReSharper disable CommentTypo

// ReSharper disable once CheckNamespace
namespace ZaltaTix
{
    public partial class TutorialSequence : MonoBehaviour, IForceInitialize
    {
	    // Coroutines
	    
	    private IEnumerator TutorialNarrative_Sequence()
	    {
		    // The flame card is taken by flat index Length / 2 of the two-dimensional FieldCards
		    // array; for a 5x5 grid Length is 25, so index 12 is used.
		    var flameCard = GameLogic.Instance.FieldCards.GetElementAtFlatIndex(GameLogic.Instance.FieldCards.Length / 2);
		    otherCinematicRig.PlayAnimation(2);
		    // Gives the rig one step to begin the new clip before layer 0 is polled for
		    // completion.
		    yield return FixedUpdate;
		    
		    while (!otherCinematicRig.IsCurrentClipFinished(0))
		    {
			    yield return FixedUpdate;
		    }

		    // A fixed pause of 25 physics steps, which is half a second at Unity's default fixed
		    // timestep of 0.02 seconds.
		    for (int i = 0; i < 25; i++)
		    {
			    yield return FixedUpdate;
		    }

		    NewPlayerController.Instance.LookAtPoint(
			    flameCard.transform.position, 
			    flameCard.transform.position + flameCard.LookFromLocalPoint, flameCard.FOV);
		    
		    CardHighlightRoutine(flameCard);

		    // Waits the tick count set in GameLogic, so the camera move can settle before any
		    // dialogue begins.
		    for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    // Each line follows the same pattern: start it, then poll IsSpeaking every fixed step
		    // until it ends, so the lines never overlap.
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._57A5B776);

		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }

		    yield return FixedUpdate;
		    dialogueInstance.Clear();
		    dialogueInstance.AppendHashed(Dialogue.DialogueHash._F86B7171);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    // The two outputs are used as the first and second indices into FieldCards. The
		    // neighbors are copied into a List so that one can be removed later.
		    XtraOps.CollectionOps.GetGridCenterCoords(GameLogic.Instance.FieldCards, out int left, out int right);
		    var neighbors = XtraOps.CollectionOps.GetGridNeighbors(GameLogic.Instance.FieldCards, left, right).ToList();
		    // Doubling LookFromLocalPoint and fixing the FOV at 70 pulls the camera back far
		    // enough to frame the highlighted neighbors.
		    NewPlayerController.Instance.LookAtPoint(
			    flameCard.transform.position, 
			    flameCard.transform.position + flameCard.LookFromLocalPoint * 2f, 70f);
		    CardHighlightRoutine(neighbors.ToArray());
		    for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
		    {
			    yield return FixedUpdate;
		    }

		    yield return FixedUpdate;
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._6E75185A);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    // Drops the card at [left + 1, right] and highlights the rest again; if that card is
		    // not in the list, Remove returns false and the same set is highlighted.
		    neighbors.Remove(GameLogic.Instance.FieldCards[left + 1, right]);
		    CardHighlightRoutine(neighbors.ToArray());

		    yield return FixedUpdate;
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._2C696F55);

		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    NewPlayerController.Instance.LookAtPoint(
			    fireCardTutorial_LookAtPoint.position, 
			    fireCardTutorial_LookAtPoint.position + flameCard.LookFromLocalPoint, 70f);

		    for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
		    {
			    yield return FixedUpdate;
		    }
		    
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._476FD82B);

		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }

		    yield return FixedUpdate;
		    GenericInteractableHighlight(exampleCard_Redraw);
		    
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._C62591B3);

		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    GenericInteractableHighlight(exampleCard_Utility);
		    
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._18D56268);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    // Ends the highlight coroutine held in highlightRoutine before the camera moves to the
		    // player's card.
		    StopCoroutine(highlightRoutine);

		    var ts = (WIDTH: GameLogic.Instance.FieldCards.GetLength(0), HEIGHT: GameLogic.Instance.FieldCards.GetLength(1));
		    // For a 5x5 grid, ts is (5, 5) and the player's card is FieldCards[1, 2], since 5 / 2
		    // - 1 = 1 and 5 / 2 = 2 in integer division.
		    var playerCard = GameLogic.Instance.FieldCards[ts.WIDTH / 2 - 1, ts.HEIGHT / 2];
		    
		    NewPlayerController.Instance.LookAtPoint(
			    playerCard.transform.position, 
			    playerCard.transform.position + playerCard.LookFromLocalPoint, playerCard.FOV);

		    for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
		    {
			    yield return FixedUpdate;
		    }
		    
		    playerCard.BurnFlip();
			
		    // The loop starts at RoundToInt(16.67) = 17 and stops before 50, so it waits 33 fixed
		    // steps.
		    for (int i = Mathf.RoundToInt(1f / 0.06f); i < 50; i++)
		    {
			    yield return FixedUpdate;
		    }

		    for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
		    {
			    yield return FixedUpdate;
		    }

		    playerCard.PromptDoubleDown();
		    NewPlayerController.Instance.SetInputState_None();
		    
		    // On each of 50 steps, any fire at the player card's flat index is stopped again while
		    // the double-down prompt is shown.
		    for (int i = 0; i < 50; i++)
		    {
			    ForestFire.Instance.StopFireAtFlatIndex(GameLogic.Instance.GetFlatIndexOfFieldCard(playerCard));
			    yield return FixedUpdate;
		    }

		    var standGI = (GameObject)null;
		    // The Stand and Double Down interactables are found by their exact child names under
		    // the player's card. If a name does not match, the code logs it and calls Debug.Break,
		    // which pauses the editor.
		    if (!XtraOps.Ops.TryFindObjectByNameRecursive(playerCard.gameObject, "(GenericInteractable) Stand (1)", ref standGI))
		    {
			    Log("ERROR: Couldn't find child by the name of \"(GenericInteractable) Stand (1)\" under the player's AcreCard!");
			    Debug.Break();
		    }
		    
		    var rerollGI = (GameObject)null;
		    if (!XtraOps.Ops.TryFindObjectByNameRecursive(playerCard.gameObject, "(GenericInteractable) Double Down (1)", ref rerollGI))
		    {
			    Log("ERROR: Couldn't find child by the name of \"(GenericInteractable) Double Down (1)\" under the player's AcreCard!");
			    Debug.Break();
		    }
		    
		    var sq_TargetHost_wood_stand_GI = standGI.GetComponent<GenericInteractable>();
		    var sq_TargetHost_wood_reroll_GI = rerollGI.GetComponent<GenericInteractable>();
		    
		    Dialogue.Instance.Clear();
		    dialogueInstance.AppendHashed(Dialogue.DialogueHash._016E3746);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    GenericInteractableHighlight(sq_TargetHost_wood_stand_GI);
		    
		    Dialogue.Instance.Clear();
		    dialogueInstance.AppendHashed(Dialogue.DialogueHash._8CE0EF35);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    GenericInteractableHighlight(sq_TargetHost_wood_reroll_GI);
		    
		    Dialogue.Instance.Clear();
		    dialogueInstance.AppendHashed(Dialogue.DialogueHash._827F5E51);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    Dialogue.Instance.Clear();
		    yield return FixedUpdate;
		    
		    Dialogue.Instance.Clear();
		    dialogueInstance.AppendHashed(Dialogue.DialogueHash._1B052028);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    Dialogue.Instance.Clear();
		    yield return FixedUpdate;
		    
		    Dialogue.Instance.Clear();
		    dialogueInstance.AppendHashed(Dialogue.DialogueHash._E0893B29);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    // Closes the dialogue outright once the last line of this stretch has finished.
		    Dialogue.Instance.ForceClose();
		    yield return FixedUpdate;
		    
		    StopCoroutine(highlightRoutine);
		    yield return FixedUpdate;
		    
		    // Both interactables have their GameObjects hidden, while each component is enabled,
		    // given focus state 0 and set to Ready.
		    sq_TargetHost_wood_reroll_GI.gameObject.SetActive(false);
		    sq_TargetHost_wood_reroll_GI.enabled = true;
		    sq_TargetHost_wood_reroll_GI.SetFocusState(0, true);
		    sq_TargetHost_wood_reroll_GI.State = UseState.Ready;
		    
		    sq_TargetHost_wood_stand_GI.gameObject.SetActive(false);
		    sq_TargetHost_wood_stand_GI.enabled = true;
		    sq_TargetHost_wood_stand_GI.SetFocusState(0, true);
		    sq_TargetHost_wood_stand_GI.State = UseState.Ready;
		    	
		    otherCinematicRig.PlayAnimation(8);
		    yield return FixedUpdate;
		    
		    while (!otherCinematicRig.IsCurrentClipFinished(0))
		    {
			    yield return FixedUpdate;
		    }

		    // The turn is set to 2 for the extinguisher demo and set back to 1 once the demo is
		    // done.
		    GameLogic.Instance.SetCurrentTurn(2);

		    var fireExt = Instantiate(fireExtinguisherRef, Vector3.zero, Quaternion.identity).GetComponent<Utility>();
		    fireExt.AI_UtilityFunction_FireExtinguisher(playerCard);
		    
		    // Unity's overloaded equality treats a destroyed component as null, so this loop ends
		    // when the extinguisher object is destroyed.
		    while (fireExt != null)
		    {
			    yield return FixedUpdate;
		    }
		    
		    GameLogic.Instance.SetCurrentTurn(1);

		    flameCard.Enable();
		    
		    otherCinematicRig.PlayAnimation(2);
		    // Every tower card is highlighted at once, with the camera pulled back 3.3 times the
		    // card's look-from offset.
		    var flameCards = GameLogic.Instance.GetAllTowerCards();
		    NewPlayerController.Instance.LookAtPoint(
			    flameCard.transform.position, 
			    flameCard.transform.position + flameCard.LookFromLocalPoint * 3.3f, 70f);
		    
		    CardHighlightRoutine(flameCards.ToArray());
		    
		    for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
		    {
			    yield return FixedUpdate;
		    }
		    
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._085FBE53);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._208F45AD);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    yield return FixedUpdate;
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._14B5C053);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }
		    
		    // A fixed pause of 30 physics steps between the two dialogue lines.
		    for (int i = 0; i < 30; i++)
		    {
			    yield return FixedUpdate;
		    }

		    dialogueInstance.SayHashed(Dialogue.DialogueHash._DCE9C259);

		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }

		    yield return FixedUpdate;
		    dialogueInstance.SayHashed(Dialogue.DialogueHash._29E388F0);
		    
		    while (dialogueInstance.IsSpeaking)
		    {
			    yield return FixedUpdate;
		    }

		    yield return FixedUpdate;

		    NewPlayerController.Instance.LookAtField();
		    StopCoroutine(highlightRoutine);

		    for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
		    {
			    yield return FixedUpdate;
		    }
		    
		    otherCinematicRig.PlayAnimation(8);
		    yield return FixedUpdate;
		    
		    while (!otherCinematicRig.IsCurrentClipFinished(0))
		    {
			    yield return FixedUpdate;
		    }

		    // Resets the rig to animation 0 and clears the card-count dialogue flag before handing
		    // control to the game-opening sequence.
		    otherCinematicRig.PlayAnimation(0);
		    s_EventFlag_CardCountDialogue = false;
		    StartCoroutine(OpenTheGame_Sequence_RT());
	    }

	    // UniTask Tasks
	    public async UniTaskVoid UpdateLastClickedGenericInteractable(System.Threading.CancellationToken _token)
	    {
		    // Any exception from the loop, including one raised by cancellation, is caught and
		    // logged, which ends the loop.
		    try
		    {
			    var host_GI_LastClickedInteractable = Get_HostGI();
			    // The original description is captured once, so every change of held utility can
			    // restore it.
			    var ogDesc = host_GI_LastClickedInteractable.Desc;
			    // The body runs once before the first await. After that, each pass waits one
			    // FixedUpdate and the loop repeats while Yield_WhileAlive returns false.
			    do
			    {
				    // When nothing is held and a type was recorded before, the host is shown again
				    // and its description restored once. Recording X_None stops this from
				    // repeating, and continue still goes through the awaited condition.
				    if (Utility.HeldUtility == null)
				    {
					    if (HeldUtilityType_i != UtilityType.X_None)
					    {
						    host_GI_LastClickedInteractable.gameObject.SetActive(true);
						    
						    host_GI_LastClickedInteractable.Desc = ogDesc;
						    
						    HeldUtilityType_i = UtilityType.X_None;
					    }

					    continue;
				    }

				    var canBeActive = false;
				    
				    // The switch runs only when the held type differs from the recorded one, so
				    // the condition checks run once per change rather than on every step.
				    if (Utility.HeldUtility.UtilityType != HeldUtilityType_i)
				    {
					    switch (Utility.HeldUtility.UtilityType)
					    {
						    // For Hatchet and Spyglass, the host is shown only when that utility's
						    // conditions hold, and its description switches to that utility's
						    // localized key. Any other type restores the description but leaves
						    // the host's active state as it was.
						    case UtilityType.Hatchet:
							    canBeActive = Event_HatchetOnHost_CheckConditions();
							    host_GI_LastClickedInteractable.gameObject.SetActive(canBeActive);
							    host_GI_LastClickedInteractable.Desc = canBeActive ? LK_InspectText_Utility_HatchetOnHost.EntryKeyName : ogDesc;
							    break;
						    case UtilityType.Spyglass:
							    canBeActive = Event_SpyglassOnHost_CheckConditions();
							    host_GI_LastClickedInteractable.gameObject.SetActive(canBeActive);
							    host_GI_LastClickedInteractable.Desc = canBeActive ? LK_InspectText_Utility_SpyglassOnHost.EntryKeyName : ogDesc;
							    break;
						    default:
							    host_GI_LastClickedInteractable.Desc = ogDesc;
							    break;
					    }

					    HeldUtilityType_i = Utility.HeldUtility.UtilityType;
				    }
			    }
			    while (!await XtraOps.UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.FixedUpdate));
		    }
		    catch (Exception e)
		    {
			    Debug.LogError($"{e}");
		    }
	    }
	    public IEnumerator OpenTheGame_Sequence_UT()
	    {
		    // Starts loading the clip asynchronously and polls its status once per rendered frame,
		    // since yield return null resumes on the next frame.
		    UniTask music = finalPhaseMusic.LoadAudioClip_Async();

		    while (!music.Status.IsCompleted())
			    yield return null;

		    // The current music volume is saved so it can be faded from here and restored at the
		    // end.
		    SFXSourcePool.Instance.TryGetAmgMusicVolume_Linear(out var baseGameMusicVol);
		    var sirenMusicVol = Instance.SirenMusic.volume;
		    
		    // Dividing by 99 rather than 100 lets the final step, i = 99, reach t = 1 exactly:
		    // music at 0 and the siren at sirenFinalPhaseVolume. At i = 49, t is about 0.495.
		    for (var i = 0; i < 100; i++)
		    {
			    SFXSourcePool.Instance.SetAmgMusicVolume_Linear(Mathf.Lerp(baseGameMusicVol, 0f, i / 99f));
			    Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicVol, sirenFinalPhaseVolume, i / 99f);
			    yield return FixedUpdate;
		    }

		    // Stops playback, then unloads the clip's audio data and clears the queue, one fixed
		    // step apart.
		    MusicManager.Instance.ActuallyStopHolyShit();
		    yield return FixedUpdate;

		    MusicManager.Instance.MusicAudioSource.clip.UnloadAudioData();
		    yield return FixedUpdate;
		    MusicManager.Instance.ClearQueue();
		    yield return FixedUpdate;

		    const eMC_Flags flags = eMC_Flags.IgnoreFadeIn
		                            | eMC_Flags.IgnoreCrossFadeIn
		                            | eMC_Flags.DontFadeOut
		                            | eMC_Flags.DontCrossFadeOut;

		    // Queues the "finalPhase" track, using the track's own length as its duration.
		    MusicManager.Instance.EnqueueTrack(
			    "finalPhase",
			    0f, false, 0f,
			    MusicManager.Instance.GetTrackLength("finalPhase"),
			    true, false, 0
		    );
		    
		    // Waits 60 fixed steps after queuing, then forces the track to loop.
		    for (var i = 0; i < 60; i++)
			    yield return FixedUpdate;

		    MusicManager.Instance.ForceLoop();
		    
		    // Restores the music volume read before the fade, now that the final-phase track has
		    // replaced the faded-out music.
		    SFXSourcePool.Instance.SetAmgMusicVolume_Linear(baseGameMusicVol);
	    }
    }
}
