/*
 * Runs the crowbar use on a shelf slot as frame-timed coroutines, for the human player and for the
 * AI. On a locked slot, the player routine swings the crowbar on the player's cinematic rig and
 * seats it in the slot's lock. It then pries the slot open, calls Use on it, burns the crowbar and
 * relocks the slot. The AI routine plays the opponent's clip while steering the player camera,
 * music lowpass and volume, vignette and a half-speed time scale. It then pries the slot and
 * starts AI_CrowbarThing_RT, which slides the stored utility into the first empty locker of the
 * current player's shelf. Each step waits either on animator frame numbers or on the slot's IsAjar
 * and StoredUtility flags, polled every frame or fixed step.
 */
using System.Collections;
using XtraOps;
using Cysharp.Threading.Tasks;
using System.Threading;
using System;
using System.Linq;
using System.Collections.Generic;
using BraleDor;
using ZaltaTix;

using UnityEngine;
using UnityEngine.Rendering.Universal;

public partial class Utility : MonoBehaviour, IInteractable
{
    #region YieldOp sequences

    /// <summary>
    /// Player input is turned off at the start and is turned back on only after the slot has been
    /// relocked. The two early exits leave input unchanged: the store path for an unlocked slot and
    /// the deny sound for a slot that fails Validate_Crowbar.
    /// </summary>
    private IEnumerator UtilityFunction_Crowbar_RT(ShelfSlot _shelfSlot)
    {
        Log("UtilityFunction_Crowbar_RT()");

        // An unlocked slot needs no prying, so the crowbar is stored through the slot's own
        // cinematic instead.
        if (!_shelfSlot.IsLocked)
        {
            _shelfSlot.Cinematic_Store(this);
            yield break;
        }

        if (!Validate_Crowbar(_shelfSlot)) {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        CinematicRig playerCinematicRig = NewPlayerController.Instance.CinematicRig;
        NewPlayerController.Instance.SetInputState_None();

        // Subtracting the root-to-head offset from the player's position puts the rig's head on
        // the player. For example, a head 1.6 units above the root puts the root 1.6 units below
        // the player.
        Vector3 offset = playerCinematicRig.Head.position - playerCinematicRig.transform.position;

        playerCinematicRig.transform.position = NewPlayerController.Instance.transform.position - offset;
        // The rig faces opposite the player's yaw: a player yaw of 30 gives a rig yaw of 210.
        playerCinematicRig.transform.SetRotation(NewPlayerController.Instance.transform.eulerAngles.y + 180f, TransformOps.Axis.Y);
        playerCinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3(0f, 180f, 0f), 120, 1f);

        playerCinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset, 120, 1f);


        DecoupleUtility();

        playerCinematicRig.PlayAnimation(1);
        playerCinematicRig.Animator.speed = 1.5f;
        // The first loop waits for the rig to leave the state named AnimationNames[0], so frame
        // numbers are read from the clip started by PlayAnimation(1). The second loop waits for
        // frame 60 at 1.5x speed.
        while (playerCinematicRig.Animator.GetCurrentAnimatorStateInfo(0).IsName(playerCinematicRig.AnimationNames[0]))
        {
            yield return YieldOps.FixedUpdate;
        }
        while (playerCinematicRig.Animator.GetCurrentFrame(0) < 60)
        {
            yield return null;
        }

        playerCinematicRig.Animator.speed = 1f;

        playerCinematicRig.ClearParentConstraintSources(this.gameObject);

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[1]);

        // -- SHELF ANIMATIONS --
        Vector3 iPosition = transform.position;
        // The target is built in slot-local space, so the crowbar lands in the lock wherever the
        // slot sits.
        Vector3 fPosition = _shelfSlot.transform.TransformPoint(e_crowbarLocalPosition);

        Vector3 iRotation = transform.eulerAngles;
        Vector3 fRotation = e_crowbarEulerAngles_Start;

        // From frame 59 onward, the crowbar eases from the hand to the lock over ten animator
        // frames, with t = (frame - 59) / 10. Frame 64 gives 0.5. The loop stops at frame 69, when
        // t has reached at most 0.9, so the pose is then snapped to the exact target.
        while (playerCinematicRig.Animator.GetCurrentFrame(0) - 59 < 10)
        {
            Log($"cinematicRig.Animator.GetCurrentFrame(0)-60: {playerCinematicRig.Animator.GetCurrentFrame(0) - 59}");
            float t = (playerCinematicRig.Animator.GetCurrentFrame(0) - 59f) / 10f;

            transform.position = Ops.ELerpVector3(iPosition, fPosition, t, 0.25f);
            transform.eulerAngles = OpsVector3.LerpAngles(iRotation, fRotation, Ops.ELerp(0f, 1f, t, 0.25f));
            yield return null;
        }
        transform.position = fPosition;
        transform.eulerAngles = fRotation;

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[2]);

        // --Things that need to be slowed down
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[4]).pitch = audioSFXes[4].pitch + UnityEngine.Random.Range(-0.05f, 0.05f);
        _particleSystems[0].gameObject.SetActive(true);
        while (playerCinematicRig.Animator.GetCurrentFrame(0) < 120)
        {
            yield return YieldOps.FixedUpdate;
        }


        // The rig returns to animation 0 and stops following the player's head before the camera
        // is pointed at the slot.
        playerCinematicRig.PlayAnimation(0);
        playerCinematicRig.ClearParentConstraintSources(NewPlayerController.Instance.gameObject);

        // The camera looks at the slot from a point offset along a slot-local direction, with a
        // field of view of 70.
        NewPlayerController.Instance.LookAtPoint(_shelfSlot.transform.position, _shelfSlot.transform.position + _shelfSlot.transform.TransformDirection(_lookFromLocalPoint), 70f, false, false);

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[3]);


        _shelfSlot.Open();

        // The pivot lies in slot-local coordinates. The crowbar swings 90 degrees about the slot's
        // right axis over 50 fixed steps, and the fraction i/49 reaches exactly 1 on the last
        // step.
        Vector3 pivotPosition = _shelfSlot.transform.TransformPoint(new Vector3(-.5f, .438f, 0.04f));
        Quaternion finalRotation = transform.RotateAroundGlobalAxis(_shelfSlot.transform.right, 90f);
        for (int i = 0; i < 50; i++)
        {
            Ops.InterpolateAroundPoint(transform, pivotPosition, transform.rotation, finalRotation, (i / 49f));
            yield return YieldOps.FixedUpdate;
        }
        // Waits until the slot reports its door ajar before the utility inside is dealt with.
        while (_shelfSlot.IsAjar == false)
        {
            yield return YieldOps.FixedUpdate;
        }

        if (_shelfSlot.StoredUtility != null)
        {
            DropThisUtility(false);
        }

        _shelfSlot.Use();

        // Waits until the slot no longer holds a utility before the crowbar is burned.
        while (_shelfSlot.StoredUtility != null)
        {
            yield return YieldOps.FixedUpdate;
        }

        BurnDiscardUtility(true);

        // The slot can only be locked again once it is no longer ajar.
        while (_shelfSlot.IsAjar)
        {
            yield return YieldOps.FixedUpdate;
        }

        _shelfSlot.Lock();

        // Full input returns only when no locker on that shelf is open and no utility lift is
        // present; otherwise the player gets use-only input.
        if (_shelfSlot.GetUtilityShelf().AnyOpenLockers() == false && !GameLogic.Instance.IsUtilityLiftPresent)
        {
            NewPlayerController.Instance.SetInputState_All();
        }
        else
        {
            NewPlayerController.Instance.SetInputState_UseOnly();
        }

        NewPlayerController.Instance.LookAtUtilityShelf();
        NewPlayerController.Instance.Nav_QuickPivot();

        DropThisUtility(false);

        // The routine ends only after the ember particles have died out.
        while (embersVFX.particleCount > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// With nothing stored in the slot, the routine waits one fixed step, reports completion with
    /// false and exits without animating.
    /// </summary>
    private IEnumerator AI_UtilityFunction_Crowbar_RT(ShelfSlot _shelfSlot)
    {
        Log("AI_UtilityFunction_Crowbar_RT()");
        
        if (_shelfSlot.StoredUtility == null)
        {
            yield return YieldOps.FixedUpdate;
            AI_UtilityFunctionRoutineComplete(false);
            yield break;
        };

        // These are frame numbers in the AI clip (animation 9), each marking when a step fires.
        // The crowbar travels into the lock over 2 frames.
        int EYE_VISIBLE_FRAME = 68;
        int CROWBAR_VISIBLE_FRAME = 54;
        
        int SLOW_MO_FRAME = 87;
        int CROWBAR_SWINGSFX_FRAME = 107;
        int CROWBAR_RELEASE_FRAME = 121;
        int CROWBAR_TRAVEL_FRAMES = 2;

        NewPlayerController.Instance.LookAtField();

        CinematicRig aiCinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;

        aiCinematicRig.SmoothConstrainToHand(this.gameObject, AIUsePositionOffset, AIUseRotationOffset);
        aiCinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset);

        // look at settings
        GameObject lookAtBone = aiCinematicRig.HandR.gameObject;

        // The look target defaults to the right hand. It is replaced by any descendant whose name
        // contains the spine bone text, and if several match, the last one wins.
        foreach (var child in aiCinematicRig.gameObject.FindRecursive_V2())
        {
            if (child.name.Contains("DEF-spine.003"))
            {
                lookAtBone = child;
            }
        }

        float lookFOV = 50f;
        // The camera position is captured once, so every LookAtPoint call below views from the
        // same spot.
        Vector3 lookFromPosition = NewPlayerController.Instance.CurrentRefCamera.transform.position;

        aiCinematicRig.PlayAnimation(9);
        // Frame counting waits until state 9 is current, so it never reads frames from the
        // previous clip.
        while (!aiCinematicRig.Animator.IsCurrentStateName(aiCinematicRig.AnimationNames[9], 0))
        {
            yield return YieldOps.FixedUpdate;
        }

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < CROWBAR_VISIBLE_FRAME)
        {
            yield return null;
        }

        HandleModelFading(1f);

        Vignette vignette;
        // The vignette is switched on at zero intensity and raised during the next loop.
        NewPlayerController.Instance.PPVolume.profile.TryGet(out vignette);
        vignette.active = true;
        vignette.intensity.value = 0f;

        // The siren's starting volume is kept so it can be lowered here and brought back during
        // the slot swing.
        float sirenMusicVol_i = TutorialSequence.Instance.SirenMusic.volume;

        float progress = 0f;
        // Progress runs from the frame at which this loop starts up to EYE_VISIBLE_FRAME. The
        // lowpass falls from 22000 Hz to 250 Hz with it: at a progress of 0.5, it is 11125 Hz.
        int frameStart = aiCinematicRig.Animator.GetCurrentFrame(0);

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < EYE_VISIBLE_FRAME)
        {
            progress = MathOps.GetProgress01(frameStart, EYE_VISIBLE_FRAME, aiCinematicRig.Animator.GetCurrentFrame(0));

            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);

            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000f, 250f, Mathf.Lerp(0f, 1f, progress)));
            float MusicVolume_t = Ops.ELerpN(0f, 1f, progress, 0.33333334f);
            MusicVolumeShih(Mathf.Lerp(0f, 5f, MusicVolume_t));
            // With a fixed fraction of 0.25, the siren sits at 0.875 of its start value on every
            // frame: 0.8 becomes 0.7.
            TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicVol_i, sirenMusicVol_i / 2f, 0.25f);
            // Each frame moves the vignette a quarter of the way toward 0.25: 0, then 0.0625, then
            // about 0.109.
            vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.25f, 0.25f );
            yield return null;
        }

        // The end values are pinned here because the loop can stop before progress reaches 1.
        SFXSourcePool.Instance.SetAmgMusicLowpass(250f);
        MusicVolumeShih(5f);

        vignette.intensity.value = 0.25f;

        aiCinematicRig.Props[0].SetActive(true);

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < SLOW_MO_FRAME)
        {
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }
        

        // Time runs at half speed from SLOW_MO_FRAME until the swing sound, then the time scale is
        // set to 1.
        Time.timeScale *= 0.5f;

        // Swing
        while (aiCinematicRig.Animator.GetCurrentFrame(0) < CROWBAR_SWINGSFX_FRAME)
        {
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[1]);

        Time.timeScale = 1f;

        // Release crowbar
        while (aiCinematicRig.Animator.GetCurrentFrame(0) < CROWBAR_RELEASE_FRAME)
        {
            // Near the release, the camera follows the crowbar instead of the spine bone.
            NewPlayerController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }

        aiCinematicRig.ClearParentConstraintSources(gameObject);

        // -- SHELF ANIMATIONS --
        Vector3 iPosition = transform.position;
        Vector3 fPosition = _shelfSlot.transform.TransformPoint(e_crowbarLocalPosition);

        Vector3 iRotation = transform.eulerAngles;
        // Unlike the player routine, here the start angles are converted from slot-local space to
        // world angles.
        Vector3 fRotation = _shelfSlot.transform.LocalizeEulerRotation(e_crowbarEulerAngles_Start).eulerAngles;

        // The loop runs while the frame is below 124, with t = (frame - 122) / 2: frame 122 gives
        // 0 and frame 123 gives 0.5. The pose is snapped to the target afterward.
        while (aiCinematicRig.Animator.GetCurrentFrame(0) - CROWBAR_RELEASE_FRAME-1 < CROWBAR_TRAVEL_FRAMES)
        {
            float t = ((float)aiCinematicRig.Animator.GetCurrentFrame(0) - CROWBAR_RELEASE_FRAME - 1f) / CROWBAR_TRAVEL_FRAMES;

            transform.position = Ops.ELerpVector3(iPosition, fPosition, t, 0.5f);
            transform.eulerAngles = OpsVector3.LerpAngles(iRotation, fRotation, Ops.ELerp(0f, 1f, t, 0.5f));

            NewPlayerController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }
        transform.position = fPosition;
        transform.eulerAngles = fRotation;

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[2]);

        // --Things that need to be slowed down
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[4]).pitch = audioSFXes[4].pitch + UnityEngine.Random.Range(-0.05f, 0.05f);
        NewPlayerController.Instance.QuickShake(1026, 0.25f, 15);
        NewPlayerController.Instance.SetTurbulence(0f, 0f);


        // The player's lerp speed is forced to 1 for the rest of the sequence and restored once
        // the stored utility is gone.
        float initialLerpSpeed = NewPlayerController.Instance.LerpSpeed;
        NewPlayerController.Instance.LerpSpeed = 1;

        NewPlayerController.Instance.LookAtUtilityShelf();

        NewPlayerController.Instance.LookAtPoint(_shelfSlot.transform.position, _shelfSlot.transform.position + _shelfSlot.transform.TransformDirection(_lookFromLocalPoint), 70f, false, true);

        yield return YieldOps.FixedUpdate;

        aiCinematicRig.Props[0].SetActive(false);

        _particleSystems[0].gameObject.SetActive(true);

        // The slot opens only after the AI clip has finished.
        while (aiCinematicRig.IsCurrentClipFinished(0) == false)
        {
            yield return null;
        }

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[3]);


        _shelfSlot.Open();

        Vector3 pivotPosition = _shelfSlot.transform.TransformPoint(new Vector3(-.5f, .438f, 0.04f));
        Quaternion finalRotation = transform.RotateAroundGlobalAxis(_shelfSlot.transform.right, 90f);

        Debug.Log($"finalRotation: {finalRotation.eulerAngles}", this.gameObject);

        // Over 50 fixed steps, the lowpass rises from 250 Hz to 22000 Hz, the siren returns from
        // half volume to its start value, and the vignette falls from 0.25 to 0. All three reach
        // their end values at i = 49.
        for (int i = 0; i < 50; i++)
        {
            Ops.InterpolateAroundPoint(transform, pivotPosition, transform.rotation, finalRotation, 0.25f);

            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(250f, 22000f, i / 49f));
            float MusicVolume_t = Ops.ELerpN(0f, 1f, i / 49f, 0.01f);
            MusicVolumeShih(Mathf.Lerp(5f, 0f, MusicVolume_t));
            TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicVol_i / 2f, sirenMusicVol_i, i / 49f);
            vignette.intensity.value = Mathf.Lerp(0.25f, 0f, i / 49f);
            yield return YieldOps.FixedUpdate;
        }

        vignette.active = false;

        while (_shelfSlot.IsAjar == false)
        {
            yield return YieldOps.FixedUpdate;
        }

        // After the crowbar is burned, the transfer of the stored utility runs as a separate
        // coroutine alongside the sit-down animation.
        BurnDiscardUtility(false);

        AI_Crowbar_Thing(_shelfSlot);

        UniTask sitDownAnim = aiCinematicRig.PlayAnimation_AwaitStart_Async(10, 0.5f);

        // A coroutine cannot await a UniTask, so its status is polled once per frame.
        while (!sitDownAnim.Status.IsCompleted())
        {
            yield return null;
        }

        aiCinematicRig.QueueAnimation(0);


        // Waits until the transfer coroutine has taken the utility out of the slot.
        while (_shelfSlot.StoredUtility != null)
        {
            yield return YieldOps.FixedUpdate;
        }


        NewPlayerController.Instance.SetTurbulence(.1f, .05f);

        NewPlayerController.Instance.LerpSpeed = initialLerpSpeed;

        // During a delivery the camera goes back to the utility shelf; otherwise it goes to the
        // field.
        if (GameLogic.Instance.OngoingDelivery)
        {
            NewPlayerController.Instance.LookAtUtilityShelf();
        }
        else
        {
            NewPlayerController.Instance.LookAtField();
        }

        // Wait till shelf animations are finished
        while (_shelfSlot.IsAjar == true)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Completion is reported before the embers finish, and the crowbar is discarded only after
        // they have died out.
        AI_UtilityFunctionRoutineComplete(false);
        while (embersVFX.particleCount > 0)
        {
            yield return null;
        }

        DiscardUtility();
    }

    private void AI_Crowbar_Thing(ShelfSlot _shelfSlot)
    {
        StartCoroutine(AI_CrowbarThing_RT(_shelfSlot));
    }

    /// <summary>
    /// There are three outcomes. An empty slot is closed and completion is reported. With no empty
    /// locker on the current player's shelf, the stored utility is discarded, the slot is closed
    /// and completion is reported. Otherwise the utility slides out, fades, and is moved into the
    /// first empty locker.
    /// </summary>
    private IEnumerator AI_CrowbarThing_RT(ShelfSlot _shelfSlot)
    {
        // The utility is captured up front, so it can still be handed to the shelf after
        // RemoveStoredUtility has cleared the slot.
        Utility targetUtility = _shelfSlot.StoredUtility;

        if (targetUtility == null)
        {
            _shelfSlot.Close(_shelfSlot.ShouldAutoLock());
            Log("_shelfSlot.Cinematic_Close(_lock: " + GameLogic.Instance.IsPlayersTurn() + ");");

            AI_UtilityFunctionRoutineComplete(false);
            yield break;
        }

        // A negative index means the current player's shelf has no empty locker.
        int shelfSlotFirstEmptyFlatIndex = GameLogic.Instance.GetCurrentPlayerUtilityShelf().FirstFlatIndexOfEmptyLocker();

        if (shelfSlotFirstEmptyFlatIndex < 0)
        {
            targetUtility.DiscardUtility();

            _shelfSlot.Close(_shelfSlot.ShouldAutoLock());
            Log("_shelfSlot.Cinematic_Close(_lock: " + GameLogic.Instance.IsPlayersTurn() + ");");

            AI_UtilityFunctionRoutineComplete(false);
            yield break;
        }
        else
        {
            // The pickup sound plays only when the utility has at least one sound and its first
            // clip is set.
            if (_shelfSlot.StoredUtility.AudioSFXes.Any() && _shelfSlot.StoredUtility.AudioSFXes[0].audioClip != null)
            {
                SFXSourcePool.Instance.SpawnSFX(_shelfSlot.StoredUtility.transform.position, _shelfSlot.StoredUtility.AudioSFXes[0]);
            }
        }

        Vector3 _velocity = Vector3.zero;
        Vector3 iPosition = _shelfSlot.StoredUtility.transform.position;
        // The slide target is 3 units along the utility's negative right axis.
        Vector3 targetPosition = iPosition + (_shelfSlot.StoredUtility.transform.right.normalized * -3f);

        for (int i = 0; i < 25; i++)
        {
            // The fade value goes from 1 to 0 across 25 fixed steps: at i = 12 it is 0.5.
            _shelfSlot.StoredUtility.transform.position = Vector3.SmoothDamp(iPosition, targetPosition, ref _velocity, 5f * Time.fixedDeltaTime);

            _shelfSlot.StoredUtility.HandleModelFading(Mathf.Lerp(1f, 0f, i / 24f));

            yield return YieldOps.FixedUpdate;
        }

        // The fade is reset to 1 before the utility is handed to its new locker.
        _shelfSlot.StoredUtility.HandleModelFading(1f);

        _shelfSlot.RemoveStoredUtility();
        GameLogic.Instance.GetCurrentPlayerUtilityShelf().TryAddUtilityToShelfSlotAtFlatIndex(targetUtility, shelfSlotFirstEmptyFlatIndex, true);

        // Whether the slot locks on closing is decided by ShouldAutoLock.
        _shelfSlot.Close(_shelfSlot.ShouldAutoLock());
        Log("_shelfSlot.Close(_lock: " + _shelfSlot.ShouldAutoLock() + ");");
    }

    #endregion

    #region Virtuals

    /// <summary>
    /// Both the "validDesc_1" and "altDesc_1" metadata entries must exist, but only the first is
    /// matched against the interactable's description. A match starts the door coroutine and
    /// returns true; anything else returns false.
    /// </summary>
    private bool CheckAltInteractions_Crowbar(GenericInteractable _gi)
    {
        if (TryGetMetaData("validDesc_1", out string _validDesc, true) && TryGetMetaData("altDesc_1", out string _altDesc, true))
        {
            if (_gi.Desc.Contains(_validDesc))
            {
                StartCoroutine(UtilityFunction_CrowbarOnDoor_RT(_gi));
                return true;
            }
        }
        return false;
    }

    #endregion
}
