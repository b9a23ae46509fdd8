/*
 * Runs the cinematic coroutines for the hatchet and spyglass utilities and checks whether water
 * may be used on a card. The AI hatchet routine is timed by polling the frame number of the AI
 * cinematic rig's animator. Reaching each frame threshold triggers the next step: the model fade,
 * audio ducking and vignette, slow motion, and the hatchet's flight onto the target acre card. The
 * routine then restores the audio and burns and discards the utility. The player's hatchet picks a
 * door or host coroutine by matching metadata strings against an interactable's description. The
 * spyglass routines disable input and wait on the card's peering flag before discarding the held
 * utility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZaltaTix;
using BraleDor;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using XtraOps;

public partial class Utility : MonoBehaviour, IInteractable
{
    #region Hatchet
    /// <summary>
    /// Each wait loop re-reads the current frame of animator layer 0 once per rendered frame, so
    /// every step follows the progress of animation 9 rather than elapsed time.
    /// </summary>
    IEnumerator AI_UtilityFunction_Hatchet_RT(AcreCard _acreCard)
    {
        Log("AI_UtilityFunction_Hatchet_RT()");

        // These thresholds must stay in ascending order, because each loop only starts waiting
        // once the previous threshold has passed.
        int HATCHET_VISIBLE_FRAME = 54;
        int EYE_VISIBLE_FRAME = 68;
        int SLOW_MO_FRAME = 87;
        int HATCHET_SWINGSFX_FRAME = 107;
        int HATCHET_RELEASE_FRAME = 121;
        // The hatchet's flight spans this many animator frames, counted from one frame after
        // HATCHET_RELEASE_FRAME.
        int HATCHET_TRAVEL_FRAMES = 2;

        // The model fade is set to 0 here and to 1 once the animation reaches
        // HATCHET_VISIBLE_FRAME.
        HandleModelFading(0);
        NewPlayerController.Instance.LookAtField();

        CinematicRig aiCinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;
        aiCinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120);
        aiCinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120);

        // The camera target defaults to the right hand. It is replaced by the last descendant
        // whose name contains "DEF-spine.003", so if no such bone exists the camera tracks the
        // hand.
        GameObject lookAtBone = aiCinematicRig.HandR.gameObject;
        foreach (var leftChildren in Ops.FindRecursive_V2(aiCinematicRig.gameObject))
        {
            if (leftChildren.name.Contains("DEF-spine.003")) lookAtBone = leftChildren;
        }
        float lookFOV = 50;
        Vector3 lookFromPosition = NewPlayerController.Instance.CurrentRefCamera.transform.position;

        // Frames are only read once state 9 is current; otherwise frame numbers from the previous
        // state could satisfy the thresholds early.
        aiCinematicRig.PlayAnimation(9);
        while (!aiCinematicRig.Animator.IsCurrentStateName(aiCinematicRig.AnimationNames[9])) yield return null;

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < HATCHET_VISIBLE_FRAME) yield return null;
        HandleModelFading(1);

        // The vignette starts active at zero intensity so the loop below can ramp it up, and it is
        // turned off again after the recovery fade.
        NewPlayerController.Instance.PPVolume.profile.TryGet<Vignette>(out Vignette vignette);
        vignette.active = true;
        vignette.intensity.value = 0;

        // The siren's starting volume is kept so it can be halved here and restored to this exact
        // value in the recovery loop.
        float sirenMusicVol_i = TutorialSequence.Instance.SirenMusic.volume;

        float lerpEye = 0;
        // Eye progress is measured from the frame at which this loop starts, not from
        // HATCHET_VISIBLE_FRAME.
        int frameStart = aiCinematicRig.Animator.GetCurrentFrame(0);

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < EYE_VISIBLE_FRAME)
        {
            lerpEye = MathOps.GetProgress01(frameStart,EYE_VISIBLE_FRAME,aiCinematicRig.Animator.GetCurrentFrame(0));

            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV);
            // The lowpass cutoff moves from 22000 down to 250; at lerpEye 0.5 it is 22000 + (250 -
            // 22000) * 0.5 = 11125.
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000, 250, Mathf.Lerp(0,1,lerpEye)));

            float lpAmp = Ops.ELerpN(0, 1, lerpEye, 1f / 3f);
            MusicVolumeShih(Mathf.Lerp(0, 5, lpAmp));
            // The interpolation factor is fixed at 0.25, so each frame sets the same value, seven
            // eighths of the start volume; a start of 0.8 gives 0.7.
            TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicVol_i, sirenMusicVol_i/2, 0.25f);
            // The vignette eases toward 0.25 by a quarter of the remaining gap each frame: 0.0625
            // after one frame, about 0.109 after two.
            vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.25f, 0.25f);
            yield return null;
        }

        // The final values are applied directly because the loop may exit before progress reaches
        // 1, or may not run at all.
        SFXSourcePool.Instance.SetAmgMusicLowpass(250);
        MusicVolumeShih(5);
        TutorialSequence.Instance.SirenMusic.volume = sirenMusicVol_i/2;
        vignette.intensity.value = 0.25f;

        aiCinematicRig.Props[0].SetActive(true);

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < SLOW_MO_FRAME)
        {
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV);
            yield return null;
        }
        Time.timeScale *= 0.5f;

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < HATCHET_SWINGSFX_FRAME)
        {
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV);
            yield return null;
        }
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[1]);

        Time.timeScale = 1;

        while (aiCinematicRig.Animator.GetCurrentFrame(0) < HATCHET_RELEASE_FRAME)
        {
            // After the swing sound, the camera follows the hatchet itself instead of the spine
            // bone.
            NewPlayerController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV);
            yield return null;
        }

        // The hatchet is freed from the hand constraint so its transform can be driven by hand
        // below.
        aiCinematicRig.ClearParentConstraintSources(gameObject);

        Vector3 iPosition = transform.position;
        Vector3 fPosition = _acreCard.transform.position + AIBuriedPositionOffset;
        Vector3 iRotation = transform.eulerAngles;
        Vector3 fRotation = AIBuriedRotation;

        // With a release frame of 121, the loop runs while the frame is below 124. Progress is
        // (frame - 122) / 2, which gives 0 at frame 122 and 0.5 at frame 123.
        while (aiCinematicRig.Animator.GetCurrentFrame(0) - HATCHET_RELEASE_FRAME - 1 < HATCHET_TRAVEL_FRAMES)
        {
            Log($"cinematicRig.Animator.GetCurrentFrame(0)-60: {aiCinematicRig.Animator.GetCurrentFrame(0) - HATCHET_RELEASE_FRAME - 1}");
            float prog = ((float)aiCinematicRig.Animator.GetCurrentFrame(0) - HATCHET_RELEASE_FRAME - 1) / HATCHET_TRAVEL_FRAMES;
            transform.position = iPosition.ELerpVector3(fPosition, prog, 0.5f);
            transform.eulerAngles = XtraOps.OpsVector3.LerpAngles(iRotation, fRotation, Ops.ELerp(0, 1, prog, 0.5f));

            NewPlayerController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV);
            yield return null;
        }
        // The hatchet is placed exactly at the buried pose, since the last loop step leaves it
        // short of progress 1.
        transform.position = fPosition;
        transform.eulerAngles = fRotation;
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[2]);
        aiCinematicRig.Props[0].SetActive(false);

        NewPlayerController.Instance.QuickShake(1026, 0.25f, 15);
        NewPlayerController.Instance.SetTurbulence(0, 0);
        // The camera lerp speed is saved so it can be restored after the burn delay.
        float initialLerpSpeed = NewPlayerController.Instance.LerpSpeed;
        NewPlayerController.Instance.LerpSpeed = 1;

        Vector3 recoverLookFromPoint = _acreCard.LookFromLocalPoint;
        NewPlayerController.Instance.LookAtPoint(_acreCard.transform.position, _acreCard.transform.position + recoverLookFromPoint, 70);

        yield return YieldOps.FixedUpdate;

        // AI Siren fade-in here!
        while (!aiCinematicRig.IsCurrentClipFinished()) yield return null;
        // The 25 steps use i/24, so at i = 24 the cutoff is back at 22000 and the siren at its
        // start volume. The vignette uses i/25 and ends at 0.01 before being deactivated.
        int i;
        for (i = 0; i < 25; i++)
        {
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(250, 22000, i/24f));

            float lpAmp = Ops.ELerpN(0, 1, i/24f, 0.01f);
            MusicVolumeShih(Mathf.Lerp(5, 0, lpAmp));
            TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicVol_i/2, sirenMusicVol_i, i/24f);
            vignette.intensity.value = Mathf.Lerp(0.25f, 0, i / 25f);
            yield return YieldOps.FixedUpdate;
        }

        vignette.active = false;

        BurnDiscardUtility();
        // The two loops together wait 2 × burnSpeed fixed updates after the burn starts.
        for (i = 0; i < burnSpeed; i++) yield return YieldOps.FixedUpdate; ;
        for (i = 0; i < burnSpeed; i++) yield return YieldOps.FixedUpdate;;

        NewPlayerController.Instance.SetTurbulence(0.1f, 0.05f);
        NewPlayerController.Instance.LerpSpeed = initialLerpSpeed;

        // The struck flag is set before Use() is called on the card.
        _acreCard.StruckByHatchet = true;

        _acreCard.Use();

        // Proceed to sit down animation, then cleanup.
        var sitDownAnim = aiCinematicRig.PlayAnimation_AwaitFinish_Async(10);
        while (!sitDownAnim.Status.IsCompleted()) yield return null;
        // After the sit-down animation (10) finishes, the rig returns to animation 0.
        aiCinematicRig.PlayAnimation(0);

        // Completion is reported before the ember wait, so the discard happens later, once every
        // ember particle is gone.
        AI_UtilityFunctionRoutineComplete(true);

        while (embersVFX.particleCount > 0) yield return null;
        DiscardUtility();
    }

    /// <summary>
    /// Returns true only when it started a coroutine. The door case is checked first and wins if
    /// the description contains both strings. The host case also requires the tutorial conditions,
    /// which are evaluated first. The alt descriptions are only checked for presence.
    /// </summary>
    bool CheckAltInteractions_Hatchet(GenericInteractable _gi)
    {
        if (TryGetMetaData("validDesc_1", out string validDesc_1, true) &&
            TryGetMetaData("altDesc_1", out string altDesc_1) &&
            _gi.Desc.Contains(validDesc_1))
        {
            StartCoroutine(UtilityFunction_HatchetOnDoor_RT(_gi));
            return true;
        }

        if (TutorialSequence.Instance.Event_HatchetOnHost_CheckConditions() &&
            TryGetMetaData("validDesc_2", out string validDesc_2, true) &&
            TryGetMetaData("altDesc_2", out string altDesc_2) &&
            _gi.Desc.Contains(validDesc_2))
        {
            StartCoroutine(UtilityFunction_HatchetOnHost_RT(_gi));

            TutorialSequence.Event_HatchetOnHost_Start();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Plays the player's hatchet throw into a door. The buried pose and the final camera viewpoint
    /// are read from the player's cinematic rig metadata.
    /// </summary>
    IEnumerator UtilityFunction_HatchetOnDoor_RT(GenericInteractable _genericInteractable)
    {
        Log("UtilityFunction_HatchetOnDoor_RT()");

        CinematicRig cinematicRig = NewPlayerController.Instance.CinematicRig;

        cinematicRig.MetaData.RebuildCache_EDITOR(); // temp. replaces button press.

        #region validate
        // Any missing metadata ends the routine before input is disabled, so the player keeps
        // control.
        if (!cinematicRig.TryGetMetaData("hatchetOnDoor_lookFromLocalPoint", out Vector3 hatchetLookFromLocalPoint))
            yield break; ;

        if (!cinematicRig.TryGetMetaData("hatchetOnDoor_buriedPosition", out Vector3 hatchetBuriedPosition))
            yield break; ;

        if (!cinematicRig.TryGetMetaData("hatchetOnDoor_buriedRotation", out Vector3 hatchetBuriedRotation))
            yield break; ;
        #endregion

        NewPlayerController.Instance.SetInputState_None();

        #region Reconstraining Helds

        // The rig is moved so that its head lands on the player's position, then turned to face
        // the player's yaw plus 180 degrees.
        Vector3 offsetBetweenHeadAndVirt = cinematicRig.Head.position - cinematicRig.transform.position;
        cinematicRig.transform.position = NewPlayerController.Instance.transform.position - offsetBetweenHeadAndVirt;
        cinematicRig.transform.SetRotation(NewPlayerController.Instance.transform.eulerAngles.y + 180);

        /* Utility */

        cinematicRig.SmoothConstrainToHead(NewPlayerController.Instance.gameObject, Vector3.zero, new Vector3(0, 180, 0), 120);

        /* Right Hand Tool */
        cinematicRig.SmoothConstrainToHand(gameObject, PovUsePositionOffset, PovUseRotationOffset, 120);

        #endregion

        #region Cinematic Logic
        DropThisUtility(true);

        cinematicRig.PlayAnimation(1);
        while (cinematicRig.Animator.GetCurrentAnimatorStateInfo(0).IsName(cinematicRig.AnimationNames[0])) yield return null;

        while (cinematicRig.Animator.GetCurrentFrame(0) < 60) yield return null;
        cinematicRig.ClearParentConstraintSources(gameObject);
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[1]);

        Vector3 iPosition = transform.position;
        Vector3 fPosition = _genericInteractable.transform.position + hatchetBuriedPosition;
        Vector3 iRotation = transform.eulerAngles;
        Vector3 fRotation = hatchetBuriedRotation;

        // Progress is (frame - 59) / 10: 0.1 at frame 60 and 0.9 at frame 68. The loop exits at
        // frame 69, and the exact pose is then set directly.
        while (cinematicRig.Animator.GetCurrentFrame(0)-59 < 10)
        {
            Log($"cinematicRig.Animator.GetCurrentFrame(0)-60: {cinematicRig.Animator.GetCurrentFrame(0) - 59}");
            float prog = ((float)cinematicRig.Animator.GetCurrentFrame(0)-59) / 10f;
            transform.position = iPosition.ELerpVector3(fPosition, prog, 0.25f);
            transform.eulerAngles = XtraOps.OpsVector3.LerpAngles(iRotation, fRotation, Ops.ELerp(0, 1, prog, 0.25f));
            yield return null;
        }
        transform.position = fPosition;
        transform.eulerAngles = fRotation;
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[2]);

        while (cinematicRig.Animator.GetCurrentFrame(0) < 120) yield return YieldOps.FixedUpdate; ;

        cinematicRig.PlayAnimation(0);
        #endregion

        cinematicRig.ClearParentConstraintSources(NewPlayerController.Instance.gameObject);
        NewPlayerController.Instance.LookAtPoint(transform.position, transform.position + hatchetLookFromLocalPoint, 70, false, false);
        BurnDiscardUtility();

        // The camera holds on the burning hatchet for 150 fixed updates.
        for (int i = 0; i < 150; i++) yield return YieldOps.FixedUpdate;

        NewPlayerController.Instance.LookAtExit();

        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) yield return YieldOps.FixedUpdate; ;
        // If the game is not yet set, the taunt routine takes over and restores input and discards
        // the utility itself, so this routine stops here.
        if (!GameLogic.Instance.GameSet)
        {
            StartCoroutine(Fireman_HatchetOnDoor_Taunt_RT());
            yield break; ;
        }
        NewPlayerController.Instance.SetInputState_All();

        while (embersVFX.particleCount > 0) yield return null;
        DiscardHeldUtility();
    }

    IEnumerator Fireman_HatchetOnDoor_Taunt_RT()
    {
        Log("UtilityFunction_HatchetOnDoor_Taunt_RT()");
        NewPlayerController.Instance.LookAtField();
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) yield return YieldOps.FixedUpdate; ;

        // One of three hashed dialogue lines is chosen at random, and input returns only after
        // speech ends.
        var tauntOptions = new Dialogue.DialogueHash[] { Dialogue.DialogueHash._17B76DD2, Dialogue.DialogueHash._77798AA0, Dialogue.DialogueHash._5B08916A };
        Dialogue.Instance.SayHashed(tauntOptions.X_GetRandom());
        
        while (Dialogue.Instance.IsSpeaking) yield return YieldOps.FixedUpdate;

        NewPlayerController.Instance.SetInputState_All();

        DiscardHeldUtility();
    }

    #endregion

    #region Spyglass

    void UtilityFunction_Spyglass(AcreCard _acreCard)
    {
        StartCoroutine(UtilityFunction_Spyglass_RT(_acreCard));
    }

    /// <summary>
    /// The spyglass is denied while a utility lift is present, on burning cards and on tower cards.
    /// </summary>
    bool Validate_Spyglass(AcreCard _acreCard)
    {
        // denylist
        if (GameLogic.Instance.IsUtilityLiftPresent) return false;
        if (_acreCard.IsOnFire) return false;
        if (_acreCard.IsTowerCard) return false;
        return true;
    }
    IEnumerator UtilityFunction_Spyglass_RT(AcreCard _acreCard)
    {
        Log("UtilityFunction_Spyglass()");
        if(!Validate_Spyglass(_acreCard)) // Should have been checked already, but this is a safeguard.
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        NewPlayerController.Instance.SetInputState_None();
        // Peering runs on the card, and this routine polls IsPeering each fixed update before
        // returning control.
        _acreCard.CinematicPeer();

        while (_acreCard.IsPeering) yield return YieldOps.FixedUpdate;

        NewPlayerController.Instance.SetInputState_All();
        DiscardHeldUtility();
    }

    IEnumerator AI_UtilityFunction_Spyglass_RT(AcreCard _acreCard)
    {
        Log("AI_UtilityFunction_Spyglass_RT()");
        AIPlayer aiPlayer = GameLogic.Instance.GetCurrentAIPlayer();
        NewPlayerController.Instance.LookAtField();
        // The routine waits half the usual camera-look ticks before the AI acts.
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks/2; i++) yield return YieldOps.FixedUpdate;

        // The red-eye prop grows from zero to its stored scale over 15 fixed steps; i/14 reaches 1
        // at i = 14.
        if (aiPlayer.TryPlayAnimation(2)) // Red Eye!
        {
            GameObject tRedEye = aiPlayer.CinematicRig.Props[0];
            tRedEye.SetActive(true);
            tRedEye.GetComponent<AudioSource>().Stop();
            Vector3 redEyeIScale = tRedEye.transform.localScale;
            for (int i = 0; i < 15; i++)
            {
                tRedEye.transform.localScale = Vector3.Lerp(Vector3.zero, redEyeIScale, i/14f);
                yield return YieldOps.FixedUpdate;
            }
            tRedEye.transform.localScale = redEyeIScale;
            while (!aiPlayer.IsAnimationFinished) yield return null;
        }
        _acreCard.AI_CinematicPeer();

        while (_acreCard.IsPeering) yield return YieldOps.FixedUpdate;

        // The card is admitted to the AI's spyglass memory only after peering ends.
        aiPlayer.SpyglassMemoryAdmit(_acreCard);

        // The red eye shrinks back to zero, then its stored scale is restored while it is hidden,
        // so the next use grows to the right size.
        if (aiPlayer.TryPlayAnimation(8))
        {
            GameObject tRedEye = aiPlayer.CinematicRig.Props[0];
            Vector3 redEyeIScale = tRedEye.transform.localScale;
            for (int i = 0; i < 15; i++)
            {
                tRedEye.transform.localScale = Vector3.Lerp(redEyeIScale, Vector3.zero, i / 14f);
                yield return YieldOps.FixedUpdate;
            }

            tRedEye.SetActive(false);
            tRedEye.transform.localScale = redEyeIScale;

            while (!aiPlayer.IsAnimationFinished) yield return null;
        }
        aiPlayer.CinematicRig.PlayAnimation(0);
        DiscardHeldUtility();

        // The spyglass reports completion with false, where the hatchet routine passes true.
        AI_UtilityFunctionRoutineComplete(false);
    }

    #endregion

    #region Water
    void UtilityFunction_Water(AcreCard _acreCard)
    {
        StartCoroutine(UtilityFunction_Water_RT(_acreCard));
    }

    /// <summary>
    /// The checks run in order, and the first failure logs (when _log is true) and returns false. A
    /// card passes only when no delivery or lift is active and it is on fire, not a tower card and
    /// not an opening card.
    /// </summary>
    bool Validate_Water(AcreCard _acreCard, bool _log = true)
    {
        if(GameLogic.Instance.OngoingDelivery || GameLogic.Instance.IsUtilityLiftPresent)
        {
            if (_log) LogError("DENIED: Water cannot be used during delivery!");
            return false;
        }

        if (!_acreCard.IsOnFire) // not on fire
        {
            if (_log) LogError($"DENIED: Card isn't on fire! ({GameLogic.Instance.FieldCards.MatrixCoordinatesOf(_acreCard):rRcC})");
            return false;
        }

        if (_acreCard.IsTowerCard) // tower card
        {
            if (_log) LogError($"DENIED: Cannot use on Tower Card!");
            return false;
        }

        if (_acreCard.IsOpeningCard) // opening card
        {
            if (_log) LogError($"DENIED: Cannot extinguish opening cards!");
            return false;
        }

        return true;
    }
    #endregion
}
