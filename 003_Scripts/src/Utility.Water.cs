/*
 * Carries out the Water utility on an acre card and validates the Crowbar utility. The player
 * routine checks the card, reads timing and pose values from the player's cinematic rig, then
 * waits on animation frames to pull the pin, drop the spoon, bury this object at the card, fade it
 * out, replace the card and either restore input or invoke victory. The AI routine does the same
 * with its own rig and fixed frame numbers, and also drives the camera, music lowpass, siren
 * volume, vignette and time scale, restoring each one afterwards. Both routines start
 * Water_SpoonDrop_RT partway through the pin pull. They also share additionalObjects[0] (pin),
 * additionalObjects[1] (spoon) and audioSFXes[1..5].
 */
using BraleDor;
using ZaltaTix;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using XtraOps;
using static XtraOps.Ops;

public partial class Utility : MonoBehaviour, IInteractable
{
    /// <summary>
    /// Player Water routine. Validation and all metadata reads happen before input is disabled, so
    /// an early exit leaves the player in control and nothing moved.
    /// </summary>
    private IEnumerator UtilityFunction_Water_RT(AcreCard _acreCard)
    {
        Log("UtilityFunction_Water()");

        // External validation required.
        if (!Validate_Water(_acreCard))
        {
            // A failed validation plays the deny sound and ends the coroutine without consuming
            // the utility.
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        // The player's rig supplies the root pose, the hand offsets and the frame timings used
        // below.
        ZaltaTix.CinematicRig cinematicRig = NewPlayerController.Instance.CinematicRig;

        // Record cached bone configurations.
        if (!cinematicRig.TryGetMetaData("useArson_rootPosition", out Vector3 WATER_ROOT_POSITION))
            yield break;
        // Any missing key ends the routine silently. By this point validation has passed but no
        // state has changed yet.
        if (!cinematicRig.TryGetMetaData("useArson_rootRotation", out Vector3 WATER_ROOT_ROTATION))
            yield break;
        if (!cinematicRig.TryGetMetaData("useArson_handRPositionOffset", out Vector3 WATER_HANDR_POSITION_OFFSET))
            yield break;
        if (!cinematicRig.TryGetMetaData("useArson_handRRotationOffset", out Vector3 WATER_HANDR_ROTATION_OFFSET))
            yield break;

        // Record cinematic timestamps.
        if (!cinematicRig.TryGetMetaData("useWater_pinPullFrame", out int WATER_PIN_PULL_FRAME))
            yield break;
        // Distance is measured along the pin's own forward axis once it is unparented.
        if (!cinematicRig.TryGetMetaData("useWater_pinPullDistance", out float WATER_PIN_PULL_DISTANCE))
            yield break;
        // Release frame anchors three steps: the speed-up at RELEASE-60, the constraint release at
        // RELEASE, and the 10-frame bury blend after it.
        if (!cinematicRig.TryGetMetaData("useWater_releaseFrame", out int WATER_RELEASE_FRAME))
            yield break;

        // Leave these be. The default value resembles what it was originally, when Water didn't have so many metadata fields.
        // @ ONLY CHANGE THEM IF ABSOLUTELY NEEDED.
        Vector3 WATER_BURIED_LOCAL_POSITION = new Vector3(-0.1f, 0.1f, -0.125f);
        // Per-prefab metadata overrides the buried pose. Without it the hard-coded defaults are
        // used.
        if (TryGetMetaData_Vector3("buriedLocalPosition", out Vector3 buriedLocalPosition)) WATER_BURIED_LOCAL_POSITION = buriedLocalPosition;
        Vector3 WATER_BURIED_ROTATION = new(135, 90, 0);
        if (TryGetMetaData_Vector3("buriedRotation", out Vector3 buriedRotation)) WATER_BURIED_ROTATION = buriedRotation;

        // Preload water SFX.
        foreach (AudioSFX audioSFX in audioSFXes)
            audioSFX.TryPreload();


        // = EXECUTION PHASE ========
        NewPlayerController.Instance.LookAtField();
        // Input stays off until the end, where it is restored only when more than one endangered
        // card remains.
        NewPlayerController.Instance.SetInputState_None();

        // Prepare Cinematic Rig.
        cinematicRig.transform.position = WATER_ROOT_POSITION;
        // The root is placed before the smooth constraints start, so they blend from this fixed
        // pose.
        cinematicRig.transform.eulerAngles = WATER_ROOT_ROTATION;
        cinematicRig.SmoothConstrainToHead
        (
            NewPlayerController.Instance.gameObject,
            Vector3.zero, new(0, 180, 0),
            120, 1f
        );
        // This object follows the rig's right hand, offset by the metadata values, until it is
        // released at the release frame.
        cinematicRig.SmoothConstrainToHand
        (
            gameObject,
            WATER_HANDR_POSITION_OFFSET, WATER_HANDR_ROTATION_OFFSET,
            120, 1f
        );

        // Play water use animation.
        DropThisUtility();
        // Waiting for the state name keeps the frame checks below from reading frames of the clip
        // that was playing before.
        cinematicRig.PlayAnimation(5);
        while (!cinematicRig.Animator.GetCurrentAnimatorStateInfo(0).IsName(cinematicRig.AnimationNames[5]))
            yield return YieldOps.FixedUpdate;

        // Wait some frames before pulling the pin.
        while (cinematicRig.Animator.GetCurrentFrame() < WATER_PIN_PULL_FRAME)
            yield return null;
        // Unparenting frees the pin from the utility's hierarchy, so it can be moved in world
        // space and destroyed on its own.
        GameObject pin = additionalObjects[0];
        pin.transform.SetParent(null);
        SFXSourcePool.Instance.SpawnSFX(pin.transform.position, audioSFXes[1]);
        // The target is fixed once, at the distance along the pin's local forward axis.
        Vector3 pinTargetPos = pin.transform.TransformPoint(Vector3.forward * WATER_PIN_PULL_DISTANCE);
        Debug.DrawLine(pin.transform.position, pinTargetPos, Color.magenta, 10);
        // Each step lerps from the current position with t = i/9. Step 0 leaves the pin in place,
        // the steps ease toward the target, and step 9 lands exactly on it.
        for (int i = 0; i < 10; i++)
        {
            // The spoon drop starts partway through the pin pull and runs alongside it.
            if (i == 6)
                StartCoroutine(Water_SpoonDrop_RT());
            pin.transform.position = Vector3.Lerp(pin.transform.position, pinTargetPos, i / 9f);
            yield return YieldOps.FixedUpdate;
        }
        Destroy(pin);

        // Waits until target frame to open spoon.
        while (cinematicRig.Animator.GetCurrentFrame() < WATER_RELEASE_FRAME - 60)
            yield return null;

        // Prepare to close and bury.
        cinematicRig.Animator.speed = 1.5f;
        // The animator runs at 1.5x speed for the last 60 frames before the release frame and
        // returns to 1x there.
        while (cinematicRig.Animator.GetCurrentFrame() < WATER_RELEASE_FRAME)
            yield return null;
        // The rig's constraint sources for this object are cleared so the script can drive its
        // transform directly.
        cinematicRig.ClearParentConstraintSources(gameObject, true);
        cinematicRig.Animator.speed = 1;
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[3]);

        // Animate element's transform towards buried.
        Vector3 iPosition = transform.position;
        // Target is the card position plus the buried offset in world axes. It is not rotated by
        // the card.
        Vector3 fPosition = _acreCard.transform.position + WATER_BURIED_LOCAL_POSITION;
        Vector3 iRotation = transform.eulerAngles;
        Vector3 fRotation = WATER_BURIED_ROTATION;
        // Example with release frame 60: frame 60 gives lerpparam 0.1 and frame 68 gives 0.9. At
        // frame 69 the loop exits and the pose snaps to the exact target.
        while (cinematicRig.Animator.GetCurrentFrame() - (WATER_RELEASE_FRAME - 1) < 10)
        {
            Log("cinematicRig.Animator.GetCurrentFrame(0)-60: " + (cinematicRig.Animator.GetCurrentFrame() - (WATER_RELEASE_FRAME - 1)));
            float lerpparam = (cinematicRig.Animator.GetCurrentFrame() - (WATER_RELEASE_FRAME - 1)) / 10f;
            transform.position = ELerpVector3(iPosition, fPosition, lerpparam, 0.25f);
            transform.eulerAngles = OpsVector3.LerpAngles(iRotation, fRotation, ELerp(0, 1, lerpparam, 0.25f));
            yield return null;
        }
        transform.position = fPosition;
        transform.eulerAngles = fRotation;
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[4]);
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[5]);

        // Enable particle effects and fade out model.
        _particleSystems[0].gameObject.SetActive(true);
        // 25 fixed steps pass 1, 23/24 … 0 to HandleModelFading, reaching 0 exactly on the last
        // step before the renderer is turned off.
        for (int i = 0; i < 25; i++)
        {
            HandleModelFading(Mathf.Lerp(1f, 0f, i / 24f));
            yield return YieldOps.FixedUpdate;
        }
        renderer.enabled = false;

        // Wrap up animation.
        while (!cinematicRig.IsCurrentClipFinished(0))
            yield return null;
        // After the use clip finishes, the rig returns to animation 0 and its constraints on the
        // player object are cleared.
        cinematicRig.PlayAnimation(0);
        cinematicRig.ClearParentConstraintSources(NewPlayerController.Instance.gameObject, true);

        // Every AI player is told about this card before it is replaced on the field.
        foreach (var item in GameLogic.Instance.AIPlayers)
        {
            item.SpyglassMemoryAdmit(_acreCard);
        }

        // The count is taken before replacement. A count of 1 or 0 invokes OnPlayerVictory, and in
        // that case input is not re-enabled here.
        int cardsRemaining = GameLogic.Instance.FieldCards.FlattenArray().Where(card => card.IsEndangered()).Count();
        GameLogic.Instance.ReplaceCardOnField_V2(_acreCard);
        NewPlayerController.Instance.LookAtField();
        // Waits CameraLookAwaitTicks fixed steps so the camera can settle on the field before
        // input or victory.
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        if (cardsRemaining > 1)
        {
            NewPlayerController.Instance.SetInputState_All();
        }
        else
        {
            GameLogic.Instance.OnPlayerVictory?.Invoke();
        }

        // Wait and then discard utility.
        ParticleSystem gyass = _particleSystems[1];
        // Discards only once the second particle system has no live particles. If it is already
        // empty, the discard happens at once.
        while (gyass.particleCount > 0)
            yield return null;
        DiscardUtility();
    }
    /// <summary>
    /// AI Water routine. Unlike the player routine it does no validation and reads no rig metadata.
    /// It gates each step on hard-coded frames of AI animation 14 (54, 68, 87, 88, 107, 121).
    /// </summary>
    IEnumerator AI_UtilityFunction_Water_RT(AcreCard _acreCard)
    {
        Log("AI_UtilityFunction_Water_RT()");
        // The coordinates are looked up but nothing below reads them.
        XtraOps.Types.MatrixCoordinates mc = GameLogic.Instance.FieldCards.MatrixCoordinatesOf(_acreCard);
        mc.ToString();

        // Necessary to refresh any c# dictionaries that depend on prefab editing during playmode.
        metaData.RebuildCache_EDITOR();

        Vector3 WATER_BURIED_LOCAL_POSITION = new Vector3(-0.1f, 0.1f, -0.125f);
        if (TryGetMetaData_Vector3("buriedLocalPosition", out Vector3 buriedLocalPosition)) WATER_BURIED_LOCAL_POSITION = buriedLocalPosition;
        Vector3 WATER_BURIED_ROTATION = new(135, 90, 0);
        if (TryGetMetaData_Vector3("buriedRotation", out Vector3 buriedRotation)) WATER_BURIED_ROTATION = buriedRotation;

        // Preload water SFX.
        foreach (AudioSFX audioSFX in audioSFXes)
            audioSFX.TryPreload();

        // Falls back to the last Renderer among the children. Enumerable.Last throws if there is
        // none.
        if (renderer == null)
        {
            renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
        }

        // The model is hidden until frame 54 of the AI clip and shown there with
        // HandleModelFading(1).
        HandleModelFading(0f);
        NewPlayerController.Instance.LookAtField();
        var aiCinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;
        aiCinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120, 1f);
        aiCinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120, 1f);

        // Enumerate possible LookAt reference bones.
        GameObject lookAtBone = aiCinematicRig.HandR.gameObject;
        // The camera targets the last descendant whose name contains "DEF-spine.003". If none is
        // found it stays on the right hand.
        foreach (var item in aiCinematicRig.gameObject.FindRecursive_V2())
        {
            if ((item).name.Contains("DEF-spine.003"))
            {
                lookAtBone = item;
            }
        }
        float lookFOV = 50f;
        // The camera position is captured once, so the camera turns to follow the bone but does
        // not move.
        Vector3 lookFromPosition = NewPlayerController.Instance.CurrentRefCamera.transform.position;

        aiCinematicRig.PlayAnimation(14);
        while (!aiCinematicRig.Animator.IsCurrentStateName(aiCinematicRig.AnimationNames[14]))
            yield return null;
        while (aiCinematicRig.Animator.GetCurrentFrame() < 54)
            yield return null;

        HandleModelFading(1);

        NewPlayerController.Instance.PPVolume.profile.TryGet(out Vignette vignette);
        vignette.active = true;
        vignette.intensity.value = 0;

        float sirenMusicVol_i = ZaltaTix.TutorialSequence.Instance.SirenMusic.volume;
        float lerpProgress = 0;
        // Progress runs from the frame at loop entry up to frame 68.
        int frameStart = aiCinematicRig.Animator.GetCurrentFrame();
        while (aiCinematicRig.Animator.GetCurrentFrame() < 68)
        {
            lerpProgress = MathOps.GetProgress01(frameStart, 68, aiCinematicRig.Animator.GetCurrentFrame());
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
            // The lowpass cutoff falls from 22000 to 250 with progress. For example, progress 0.5
            // gives 11125.
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000, 250, Mathf.Lerp(0, 1, lerpProgress)));
            float ratio = ELerpN(0, 1, lerpProgress, 0.3333333f);
            MusicVolumeShih(Mathf.Lerp(0, 5, ratio));
            ZaltaTix.TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicVol_i, sirenMusicVol_i / 2, 0.25f);
            // Each frame closes a quarter of the gap to 0.25. The value is snapped to exactly 0.25
            // after the loop.
            vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.25f, .25f);
            
            yield return null;
        }

        // Snaps the music and vignette effects to their end values in case the last frames skipped
        // past 68.
        SFXSourcePool.Instance.SetAmgMusicLowpass(250);
        MusicVolumeShih(5);
        vignette.intensity.value = 0.25f;
        aiCinematicRig.Props[0].SetActive(true);
        while (aiCinematicRig.Animator.GetCurrentFrame() < 87)
        {
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }
        // Time runs at half speed from frame 87 until the card sound at frame 107.
        Time.timeScale *= 0.5f; // Slow down the animation.
        while (aiCinematicRig.Animator.GetCurrentFrame() < 88)
        {
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }

        // Pin pull and spoon drop run concurrently with the frame waits below.
        StartCoroutine(AI_Water_PinPull_RT(15));

        while (aiCinematicRig.Animator.GetCurrentFrame() < 107)
        {
            NewPlayerController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }

        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[3]);
        // The scale is set to exactly 1 here, not multiplied back by 2.
        Time.timeScale = 1f; // Restore original time scale.
        while (aiCinematicRig.Animator.GetCurrentFrame() < 121) // Redundancy.
        {
            // From here the camera follows this object instead of the spine bone.
            NewPlayerController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }
        aiCinematicRig.ClearParentConstraintSources(gameObject, true);

        // Animate element's transform towards buried.
        Vector3 iPosition = transform.position;
        Vector3 fPosition = _acreCard.transform.position + WATER_BURIED_LOCAL_POSITION;
        Vector3 iRotation = transform.eulerAngles;
        Vector3 fRotation = WATER_BURIED_ROTATION;
        // The blend runs while the frame is below 124. Frame 122 gives lerpparam 0 and frame 123
        // gives 0.5, then the pose snaps to the target.
        while (aiCinematicRig.Animator.GetCurrentFrame() - 121 - 1 < 2)
        {
            Log("cinematicRig.Animator.GetCurrentFrame(0)-60: " + (aiCinematicRig.Animator.GetCurrentFrame() - 121 - 1));
            float lerpparam = (aiCinematicRig.Animator.GetCurrentFrame() - 121 - 1) / 2f;
            transform.position = ELerpVector3(iPosition, fPosition, lerpparam, 0.5f);
            transform.eulerAngles = OpsVector3.LerpAngles(iRotation, fRotation, ELerp(0, 1, lerpparam, 0.5f));
            NewPlayerController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, false, true);
            yield return null;
        }
        transform.position = fPosition;
        transform.eulerAngles = fRotation;
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[4]);
        SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[5]);

        // Enable particle effects and fade out model.
        _particleSystems[0].gameObject.SetActive(true);
        aiCinematicRig.Props[0].SetActive(false);
        NewPlayerController.Instance.QuickShake(1026);
        NewPlayerController.Instance.SetTurbulence(0f, 0);

        // LerpSpeed is saved so the faster camera move toward the card can be undone at the end.
        float initialLerpSpeed = NewPlayerController.Instance.LerpSpeed;
        NewPlayerController.Instance.LerpSpeed = 1f;
        NewPlayerController.Instance.LookAtPoint(
            _acreCard.transform.position,
            _acreCard.transform.position + _acreCard.LookFromLocalPoint, 
            70, false, true);

        yield return YieldOps.FixedUpdate;
        for (int i = 0; i < 25; i++)
        {
            HandleModelFading(Mathf.Lerp(1f, 0f, i / 24f));
            yield return YieldOps.FixedUpdate;
        }
        renderer.enabled = false;
        while (!aiCinematicRig.IsCurrentClipFinished(0)) yield return null;

        // Over 25 fixed steps, the effects applied during the approach are reversed: cutoff
        // 250→22000, volume 5→0, siren half→initial, vignette 0.25→0.
        for (int i = 0; i < 25; i++)
        {
            SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(250, 22000, i/24f));
            float ratio = ELerpN(0, 1, i / 24f, 0.01f);
            MusicVolumeShih(Mathf.Lerp(5, 0, ratio));
            ZaltaTix.TutorialSequence.Instance.SirenMusic.volume = Mathf.Lerp(sirenMusicVol_i/2, sirenMusicVol_i, i/24f);
            vignette.intensity.value = Mathf.Lerp(0.25f, 0, i/24f);
            yield return YieldOps.FixedUpdate;
        }
        vignette.active = false;

        NewPlayerController.Instance.SetTurbulence(.1f, 0.05f);
        NewPlayerController.Instance.LerpSpeed = initialLerpSpeed;
        NewPlayerController.Instance.LookAtField();

        aiCinematicRig.PlayAnimation(10);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }

        foreach (var item in GameLogic.Instance.AIPlayers)
        {
            item.SpyglassMemoryAdmit(_acreCard);
        }

        // The wait after replacement ends after one second of fixed time or 120 fixed steps,
        // whichever comes first.
        float replacementFinishTime = Time.fixedTime + 1.00f;
        GameLogic.Instance.ReplaceCardOnField_V2(_acreCard);
        yield return YieldOps.FixedUpdate;
        // Wraps up animation.

        while (!aiCinematicRig.IsCurrentClipFinished(0))
            yield return null;
        aiCinematicRig.PlayAnimation(0);

        for (int i = 0; i < 120; i++)
        {
            // Failsafe
            if (Time.fixedTime > replacementFinishTime) break;  
            yield return YieldOps.FixedUpdate;
        }
        // Completion is reported before the particle wait, so discarding does not delay the AI
        // turn.
        AI_UtilityFunctionRoutineComplete(false);

        // Discard spent utility.
        ParticleSystem gyass = _particleSystems[1];
        while (gyass.particleCount > 0)
            yield return null;
        DiscardUtility();
    }

    [Unused]
    private IEnumerator UtilityFunction_Water_RT_NoCinematic(AcreCard _acreCard)
    {
        Log("UtilityFunction_Water()");

        // External validation required.
        if (!Validate_Water(_acreCard))
        {
            NewPlayerController.Instance.SFX_Deny();
            yield break;
        }

        NewPlayerController.Instance.LookAtField();
        NewPlayerController.Instance.SetInputState_None();
        DropThisUtility();
        transform.position = Vector3.one * short.MaxValue;

        NewPlayerController.Instance.LookAtPoint(
            _acreCard.transform.position,
            _acreCard.transform.position + _acreCard.LookFromLocalPoint,
            _acreCard.FOV, false, false);
        for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        _acreCard.Unflip();
        while (_acreCard.IsOnFire)
        {
            yield return YieldOps.FixedUpdate;
        }

        GameLogic.Instance.ReplaceCardOnField_V2(_acreCard);
        NewPlayerController.Instance.LookAtField();
        for (int i = 0; i < 50; i++)
        {
            yield return YieldOps.FixedUpdate;
        }
        NewPlayerController.Instance.SetInputState_All();
        DiscardUtility();

    }

    /// <summary>
    /// Moves the pin along a curve over _duration+1 fixed steps. The end point is one unit along
    /// its forward axis, half a unit down and one unit along world right. The mid control point is
    /// raised 0.1.
    /// </summary>
    IEnumerator AI_Water_PinPull_RT(int _duration)
    {
        GameObject pin = additionalObjects[0];
        pin.transform.SetParent(null);
        SFXSourcePool.Instance.SpawnSFX(pin.transform.position, audioSFXes[1]);

        Vector3 initialPoint = pin.transform.position;
        Vector3 finalPoint = pin.transform.position + pin.transform.forward + Vector3.down * 0.5f + Vector3.right;
        Vector3 controlPoint = Vector3.Lerp(initialPoint, finalPoint, .5f) + Vector3.up * 0.1f;
        Vector3 prevPoint = initialPoint;
        // This first pass only draws the path for debugging and does not move the pin.
        for (int i = 0; i <= _duration; i ++)
        {
            Vector3 currentPoint = GetPointInBallisticPath(initialPoint, controlPoint, finalPoint, (float)i / _duration);
            Debug.DrawLine(prevPoint, currentPoint, Color.magenta, 5);
            prevPoint = currentPoint;
        }
        for (int i = 0; i <= _duration; i++)
        {
            // The spoon drop starts on the fifth step.
            if (i == 4)
                StartCoroutine(Water_SpoonDrop_RT());
            Vector3 currentPoint = GetPointInBallisticPath(initialPoint, controlPoint, finalPoint, (float)i / _duration);
            pin.transform.position = currentPoint;
            // Each step rotates -365/_duration degrees about local X. With 15, that is about
            // -24.3° per step, or about -389° over all 16 steps.
            pin.transform.Rotate(Vector3.right * -365 / _duration);
            yield return YieldOps.FixedUpdate;
        }
        Destroy(pin);
    }
    /// <summary>
    /// Drops the spoon along its local up axis over 10 fixed steps while spinning it -18° per step,
    /// 180° in total, then destroys it. The distance is read from the player's rig even when the AI
    /// routine starts this.
    /// </summary>
    IEnumerator Water_SpoonDrop_RT()
    {
        int WATER_SPOON_DROP_DURATION = 10;
        if (!NewPlayerController.Instance.CinematicRig.TryGetMetaData("useWater_spoonDropDistance", out float WATER_SPOON_DROP_DISTANCE))
            yield break;
        WATER_SPOON_DROP_DISTANCE += 0.2f;

        GameObject spoon = additionalObjects[1];
        spoon.transform.SetParent(null);
        SFXSourcePool.Instance.SpawnSFX(spoon.transform.position, audioSFXes[2]);

        Vector3 spoonTargetPos = spoon.transform.TransformPoint(Vector3.up * WATER_SPOON_DROP_DISTANCE);
        Debug.DrawLine(spoon.transform.position, spoonTargetPos, Color.magenta, 10);
        for (int i = 0; i < WATER_SPOON_DROP_DURATION; i++)
        {
            // t = i/9 from the current position, so the spoon eases toward the target and reaches
            // it on the tenth step.
            spoon.transform.position = Vector3.Lerp(spoon.transform.position, spoonTargetPos, i / (WATER_SPOON_DROP_DURATION - 1f));
            spoon.transform.Rotate(Vector3.forward * (-180f / WATER_SPOON_DROP_DURATION));
            yield return YieldOps.FixedUpdate;
        }
        Destroy(spoon);
    }

#region Crowbar
    /// <summary>
    /// Starts the crowbar routine without any validation check here.
    /// </summary>
    private void UtilityFunction_Crowbar(ZaltaTix.ShelfSlot _shelfSlot)                   => StartCoroutine(UtilityFunction_Crowbar_RT(_shelfSlot));

    /// <summary>
    /// For internal validation only.
    /// </summary>
    public bool Validate_Crowbar(ZaltaTix.ShelfSlot _shelfSlot)
    {
        // Rejects if this is not a crowbar, if a utility lift is present and this utility may not
        // be used during deliveries, or if the slot holds a crowbar and stealing crowbars is not
        // allowed.
        if (utilityType != UtilityType.Crowbar)                                                              return false;
        if (GameLogic.Instance.IsUtilityLiftPresent && !allowUseDuringDeliveries)                            return false;
        if (_shelfSlot.StoredUtility != null && _shelfSlot.StoredUtility.UtilityType == UtilityType.Crowbar &&
                                      !GameLogic.Instance.Rule_AllowStealingCrowbars)                        return false;
        return true;
    }
    /// <summary>
    /// For internal validation only.
    /// </summary>
    public bool Validate_Crowbar(ZaltaTix.ShelfSlot _shelfSlot, ref string _reason)
    {
        // Same checks as the overload above, kept in the same order. A type mismatch returns false
        // without setting _reason, and on success _reason is left unchanged.
        if (utilityType != UtilityType.Crowbar)                                                              return false;
        if (GameLogic.Instance.IsUtilityLiftPresent && !allowUseDuringDeliveries)
        {
            _reason = "Cannot use Utilities during deliveries!\n";                                           return false;
        }
        if (_shelfSlot.StoredUtility != null && _shelfSlot.StoredUtility.UtilityType == UtilityType.Crowbar &&
                                         !GameLogic.Instance.Rule_AllowStealingCrowbars)
        {
            _reason = "Cannot steal another crowbar!\n";                                                     return false;
        }
        return true;
    }
    #endregion
}
