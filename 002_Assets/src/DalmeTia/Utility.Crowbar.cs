/*
 * Implements the Crowbar utility as a long cinematic. The current AI player's cinematic rig
 * carries the crowbar to a Locker and pries it open, the stored utility is fetched for the current
 * player, and then the camera, music and vignette are restored. Each step waits on animator frame
 * numbers of layer 0, yielding on Update or FixedUpdate in between. AI_CrowbarFetch_RT moves the
 * stolen utility onto the current player's shelf, or burns or discards it when the shelf is full.
 * CrowbarFetch_RT lets the local turn owner pick the utility up, or plays a take-away slide on
 * other clients. After the locker closes, the server waits for every client to report ready before
 * it gives input back. InitSpecialCrowbar swaps in alternate models when a config flag is set.
 */
using System;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using XtraOps;
using System.Linq;
using BraleDor;

namespace DalmeTia
{
    public partial class Utility
    {
        //############
        //# FUNCTION #
        //############

        private async UniTaskVoid UtilityFunction_Crowbar_ThirdPerson_RT(Locker _shelfSlot)
        {
            try
            {
                // The log runs only when the locker holds something; an empty locker still plays
                // the whole cinematic.
                if (_shelfSlot.StoredUtility != null)
                {
                    Log($"AI_UtilityFunction_Crowbar_RT()| P{GameLogic.Instance.CurrentTurnPlayerNumber}" +
                        $" used a Crowbar to steal" +
                        $" a {_shelfSlot.StoredUtility.UtilityType.ToString()}" +
                        $" from P{_shelfSlot.PlayerNumber}!\n");
                }

                metaData.RebuildCache_EDITOR();

                // Each pose value starts from a built-in default and is replaced only when
                // metadata exists under the same key, so a missing key falls back without error.
                Vector3 e_crowbarLocalPosition = new Vector3(-0.965557098f, 0.124084531f, 0f);
                if (TryGetMetaData_Vector3("e_crowbarLocalPosition", out Vector3 l_crowbarLocalPosition)) e_crowbarLocalPosition = l_crowbarLocalPosition;

                Vector3 e_crowbarEulerAngles_Start = new Vector3(-179.291992f, 44.9959946f, 0.707992614f);
                if (TryGetMetaData_Vector3("e_crowbarEulerAngles_Start", out Vector3 l_crowbarEulerAngles_Start)) e_crowbarEulerAngles_Start = l_crowbarEulerAngles_Start;

                Vector3 e_pivotPosition = new Vector3(-0.5f, 0.438f, 0.04f);
                if (TryGetMetaData_Vector3("e_pivotPosition", out Vector3 l_pivotPosition)) e_pivotPosition = l_pivotPosition;

                Vector3 e_localPivotAxis = Vector3.forward;
                if (TryGetMetaData_Vector3("e_localPivotAxis", out Vector3 l_localPivotAxis)) e_localPivotAxis = l_localPivotAxis;

                // The main model is shown and the burnaway model and first particle system are
                // hidden. Fading is set to 0 below and returns to 1 once CROWBAR_VISIBLE_FRAME is
                // reached.
                mainModel.SetActive(true);
                burnawayModel.SetActive(false);
                _particleSystems[0].gameObject.SetActive(false);

                Utility shelfSlotStoredUtility = null;
                // Only the server keeps a reference to the stolen utility, which it uses at the
                // end to record the thief's player number; on clients it stays null.
                if (base.IsServer && _shelfSlot.StoredUtility != null)
                {
                    shelfSlotStoredUtility = _shelfSlot.StoredUtility;
                }

                // Reading the type throws when the locker is empty, and the empty catch then
                // leaves -1 in place for Crowbar_PutCameraBack.
                UtilityType l_stolenUtilityType = (UtilityType)(-1);
                try { l_stolenUtilityType = _shelfSlot.StoredUtility.utilityType; } catch { }

                // Frame thresholds that the waits below compare against. Each loop exits once the
                // current frame reaches its value, so a threshold that is not above the previous
                // one skips its stage at once.
                int CROWBAR_VISIBLE_FRAME = 54; // 55th frame shows the Crowbar.
                int EYE_VISIBLE_FRAME = 68;
                int SLOW_MO_FRAME = 87;
                int CROWBAR_SWINGSFX_FRAME = 107;
                int CROWBAR_RELEASE_FRAME = 121;
                int CROWBAR_TRAVEL_FRAMES = 2;

                HandleModelFading(0f);
                // Stops the holding coroutine so the camera-follow loop stops moving this object
                // while the rig carries it.
                DecoupleUtility();

                // The rig always comes from the current AI player, even on a human turn, so
                // GetCurrentAIPlayer must return a player with a CinematicRig here.
                CinematicRig l_aiCinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;
                l_aiCinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120, 1f);
                l_aiCinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset, 120, 1f);

                // The camera target starts as the right hand and switches to the last descendant
                // whose name contains the spine bone name, if one exists.
                GameObject lookAtBone = l_aiCinematicRig.HandR.gameObject;

                foreach (GameObject gameObject in Ops.FindRecursive_V2(l_aiCinematicRig.gameObject))
                {
                    if (gameObject.name.Contains("DEF-spine.003"))
                    {
                        lookAtBone = gameObject;
                    }
                }

                float lookFOV = 50f;
                Vector3 lookFromPosition = CameraController.Instance.FieldCamera.transform.position;
                FixPOV(ref lookFromPosition);

                // Awaited so the frame polling below begins only after the queued clip has
                // started.
                await l_aiCinematicRig.QueueAnimation_AwaitStart_Async(9, new int[] { 0 }, 30f);

                while (l_aiCinematicRig.Animator.GetCurrentFrame(0) < CROWBAR_VISIBLE_FRAME)
                {
                    await UniTask.Yield();
                }

                HandleModelFading(1f);

                // The vignette is switched on at zero intensity, eased toward 0.25 during the eye
                // stretch, and faded back to 0 while the locker opens.
                Vignette l_vignette;
                CameraController.Instance.PPVolume.profile.TryGet(out l_vignette);
                l_vignette.active = true;
                l_vignette.intensity.value = 0.0f;

                float l_progessn01 = 0f;
                int l_frameStart = l_aiCinematicRig.Animator.GetCurrentFrame(0);
                while (l_aiCinematicRig.Animator.GetCurrentFrame(0) < EYE_VISIBLE_FRAME)
                {
                    // Progress runs from the frame at which the loop began up to
                    // EYE_VISIBLE_FRAME. At progress 0.5 the lowpass cutoff is Lerp(22000, 250,
                    // 0.5) = 11125 Hz.
                    l_progessn01 = XtraOps.MathOps.GetProgress01(l_frameStart, EYE_VISIBLE_FRAME, l_aiCinematicRig.Animator.GetCurrentFrame(0));
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
                    SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000f, 250f, Mathf.Lerp(0f, 1f, l_progessn01)));
                    float p = XtraOps.Ops.ELerpN(0f, 1f, l_progessn01, (float)1 / (float)3);
                    MusicVolumeShih(Mathf.Lerp(0f, 5f, p));
                    // Each FixedUpdate step closes a quarter of the remaining gap: 0, then 0.0625,
                    // then about 0.109. The exact 0.25 is set after the loop.
                    l_vignette.intensity.value = Mathf.Lerp(l_vignette.intensity.value, 0.25f, 0.25f);

                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                // The end values are forced here because the loop can exit before progress reaches
                // 1.
                SFXSourcePool.Instance.SetAmgMusicLowpass(250f);
                MusicVolumeShih(5f);
                l_vignette.intensity.value = 0.25f;

                //# SHOW CROWBAR
                l_aiCinematicRig.Props[0].SetActive(true);

                while (l_aiCinematicRig.Animator.GetCurrentFrame(0) < SLOW_MO_FRAME)
                {
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                // Halving the time scale gives slow motion until the swing sound plays. Afterwards
                // it is set to exactly 1, not multiplied back.
                Time.timeScale *= 0.5f;

                while (l_aiCinematicRig.Animator.GetCurrentFrame(0) < CROWBAR_SWINGSFX_FRAME)
                {
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, false, true);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[1], false,
                    false, false, false, false,
                    128, 0.0f, 0.33333333f, 0.0f, AudioRolloffMode.Logarithmic,
                    1.0f, 500.0f);

                Time.timeScale = 1f;

                while (l_aiCinematicRig.Animator.GetCurrentFrame(0) < CROWBAR_RELEASE_FRAME)
                {
                    // From here on the camera follows the crowbar itself rather than the bone.
                    CameraController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, false, true);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                // Releasing the hand constraint before the travel loop lets the code below move
                // the transform directly.
                l_aiCinematicRig.ClearParentConstraintSources(this.gameObject, true);

                Vector3 iPosition = transform.position;
                // The target pose is given in the locker's local space, so it follows the locker
                // wherever the shelf sits.
                Vector3 fPosition = _shelfSlot.transform.TransformPoint(e_crowbarLocalPosition);

                Vector3 iRotation = transform.eulerAngles;
                Vector3 fRotation = (_shelfSlot.transform.rotation * Quaternion.Euler(e_crowbarEulerAngles_Start)).eulerAngles;

                // Travel lasts CROWBAR_TRAVEL_FRAMES frames after the release frame. With 2, frame
                // 122 gives progress 0, frame 123 gives 0.5, and the loop exits at frame 124.
                // Because progress never reaches 1, the pose is then snapped to the target.
                while (l_aiCinematicRig.Animator.GetCurrentFrame(0) - CROWBAR_RELEASE_FRAME - 1 < CROWBAR_TRAVEL_FRAMES)
                {
                    float l_progress = (((float)l_aiCinematicRig.Animator.GetCurrentFrame(0) - CROWBAR_RELEASE_FRAME - 1f) / CROWBAR_TRAVEL_FRAMES);
                    transform.position = XtraOps.Ops.ELerpVector3(iPosition, fPosition, l_progress, 1 / 2f);
                    transform.eulerAngles = XtraOps.OpsVector3.LerpAngles(iRotation, fRotation, XtraOps.Ops.ELerp(0f, 1f, l_progress, 1 / 2f));

                    CameraController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, false, true);

                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                transform.position = fPosition;
                transform.eulerAngles = fRotation;

                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[2], false,
                    false, false, false, false,
                    128, 0.0f, 0.33333333f, 0.0f, AudioRolloffMode.Logarithmic,
                    1.0f, 500.0f);

                AudioSource l_sfx0 = SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[4], false,
                    false, false, false, false,
                    128, 0.0f, 0.33333333f, 0.0f, AudioRolloffMode.Logarithmic,
                    1.0f, 500.0f);
                // Pitch varies by up to 0.05 either way around the configured pitch.
                l_sfx0.pitch = audioSFXes[4].pitch + UnityEngine.Random.Range(-0.05f, 0.05f);

                CameraController.Instance.QuickShake(1026, 0.25f, 15);
                CameraController.Instance.SetTurbulence(0f, 0f);

                // LerpSpeed is set to 1 only for the cut to the shelf camera, and is restored
                // after one FixedUpdate yield.
                float initialLerpSpeed = CameraController.Instance.LerpSpeed;
                CameraController.Instance.LerpSpeed = 1f;

                CameraController.Instance.LookFromCamera(_shelfSlot.UtilityShelf.CameraRef);
                CameraController.Instance.LerpPrimaryLight(_shelfSlot.UtilityShelf.CameraRef.transform);
                CameraController.Instance.LerpSecondaryLight(_shelfSlot.UtilityShelf.LightRef);

                CameraController.Instance.LookAtPoint(_shelfSlot.transform.position,
                    _shelfSlot.transform.position + _shelfSlot.transform.TransformDirection(utility_lookFromLocalPoint),
                    70, false, true);

                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);

                SFXSourcePool.Instance.SetAmgMusicLowpass(22000f);
                MusicVolumeShih(0f);

                CameraController.Instance.LerpSpeed = initialLerpSpeed;

                l_aiCinematicRig.Props[0].SetActive(false);
                _particleSystems[0].gameObject.SetActive(true);

                // The locker opens only after the crowbar clip has finished.
                while (!l_aiCinematicRig.IsCurrentClipFinished(0))
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                // Open shelf
                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[3], false,
                    false, false, false, false,
                    128, 0.0f, 0.33333333f, 0.0f, AudioRolloffMode.Logarithmic,
                    1.0f, 500.0f);
                _shelfSlot.Open();

                Vector3 pivotPosition = _shelfSlot.transform.TransformPoint(new Vector3(-0.5f, 0.438f, 0.04f));
                // The target rotation is 90 degrees about e_localPivotAxis. Each of the 50
                // FixedUpdate steps moves a quarter of the way toward it around the pivot point,
                // while the vignette falls linearly; i / 49 reaches exactly 0 on the last step.
                Quaternion finalRotation = transform.RotateAroundLocalAxis(e_localPivotAxis, 90f);

                for (int i = 0; i < 50; i++)
                {
                    Ops.InterpolateAroundPoint(transform,
                        pivotPosition, transform.rotation, finalRotation,
                        0.25f);

                    l_vignette.intensity.value = Mathf.Lerp(0.25f, 0.0f, i / 49f);
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }

                l_vignette.active = false;

                // Burning the crowbar away and starting the fetch both wait until the locker
                // reports it is ajar.
                while(!_shelfSlot.IsAjar)
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }

                BurnawayUtility(false);

                // The fetch runs alongside this routine. The loop below waits for it by polling
                // until the locker's StoredUtility becomes null.
                if (GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    AI_CrowbarFetch_RT(_shelfSlot).Forget();
                }
                else
                {
                    CrowbarFetch_RT(_shelfSlot).Forget();
                }

                await l_aiCinematicRig.PlayAnimation_AwaitStart_Async(10, 0.5f);
                l_aiCinematicRig.QueueAnimation(0);

                while (_shelfSlot.StoredUtility != null)
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }

                // On the server only, the stolen utility is tagged with the thief's turn player
                // number, cast to byte.
                if (IsServer && shelfSlotStoredUtility != null)
                {
                    shelfSlotStoredUtility.SetKnownOwnerPlayerNumber((byte)GameLogic.Instance.CurrentTurnPlayerNumber);
                }

                CameraController.Instance.SetTurbulence(0.1f, 0.05f);

                Crowbar_PutCameraBack(_shelfSlot, l_stolenUtilityType);

                while (_shelfSlot.IsAjar)
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }

                DropThisUtility(false);
                ignoreStorageState = true;

                // Every client, the server included, reports ready. The server waits for all of
                // them and then sends GoAhead_ClientRpc, which the other clients await before
                // input is restored.
                NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();

                if (base.IsServer)
                {
                    await NetworkCustomUtilities.AwaitClientsReady_Async(5f, 15f, true, "Waiting for all clients to finish Crowbar cinematic.");
                    GoAhead_ClientRpc();
                }
                else
                {
                    await AwaitServerGoAhead_Async();
                }

                // Input is turned off for everyone, then turned back on only for the turn owner.
                // On an AI turn the server does this and also reports the AI routine complete. On
                // a human turn it happens on the server and on the turn owner's own client; other
                // clients leave input off.
                GameLogic.Instance.SetAllClientInputStates(false);

                if (base.IsServer && GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                    AI_UtilityFunctionRoutineComplete(false);
                }
                else if(base.IsServer == false && GameLogic.Instance.CurrentTurnClientId != NetworkManager.Singleton.LocalClientId)
                {
                    //Do nothing...
                }
                else
                {
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                }

                // Discarding waits until the embers particle system has no live particles, so the
                // burnaway effect plays to the end.
                while (embersVFX.particleCount > 0)
                {
                    await UniTask.Yield();
                }

                DiscardUtility();
            }
            catch (Exception _e)
            {
                LogError($"{_e}");
                LogError($"BREAK!");
            }
        }

        private async UniTaskVoid AI_UtilityFunction_Crowbar_RT(Locker _shelfSlot)
        {
            try
            {
                // Awaited so the crowbar cinematic starts only after the AI use cinematic ends.
                await AI_UseUtilityCinematic_RT();
                UtilityFunction_Crowbar_ThirdPerson_RT(_shelfSlot).Forget();
            }
            catch (Exception _e)
            {
                LogError($"{_e}");
                LogError($"BREAK!");
            }
        }

        private async UniTaskVoid AI_CrowbarFetch_RT(Locker _shelfSlot)
        {
            try
            {
                Utility targetUtility = _shelfSlot.StoredUtility;

                // An empty locker is just closed; the cinematic's waiting loop then finds
                // StoredUtility already null.
                if (targetUtility == null)
                {
                    _shelfSlot.Close();

                    return;
                }

                //or burn the thing if you can't store it.
                int shelfSlotFirstEmptyFlatIndex = GameLogic.Instance.GetCurrentPlayerUtilityShelf().GetIndexOfFirstEmptyLocker();

                // A negative index means the current player's shelf has no empty locker. The
                // stolen utility is then burned or discarded according to its burnDiscard flag
                // instead of stored, and on an AI turn the server reports completion here.
                if (shelfSlotFirstEmptyFlatIndex < 0)
                {
                    if (targetUtility.burnDiscard)
                    {
                        targetUtility.BurnawayUtility(true);
                    }
                    else
                    {
                        targetUtility.DiscardUtility();
                    }
                    _shelfSlot.Close();

                    if (IsServer)
                    {
                        if (GameLogic.Instance.IsCurrentPlayerAIPlayer())
                        {
                            AI_UtilityFunctionRoutineComplete(false);
                        }
                    }

                    return;
                }

                if (targetUtility.AudioSFXes.Any() && targetUtility.AudioSFXes[0].audioClip != null)
                {
                    SFXSourcePool.Instance.SpawnSFX(targetUtility.transform.position, targetUtility.AudioSFXes[0], false,
                        false, false, false, false,
                        128, 0.0f, 0.33333333f, 0.0f, AudioRolloffMode.Logarithmic,
                        1.0f, 500.0f);
                }

                Vector3 _velocity = Vector3.zero;
                Vector3 iPosition = targetUtility.transform.position;
                // The utility slides 3 units along its own negative right axis while fading from 1
                // to 0 over 25 FixedUpdate steps; i / 24 reaches 0 on the last step.
                Vector3 targetPosition = iPosition + targetUtility.transform.right.normalized * -3f;

                for (int i = 0; i < 25; i++)
                {
                    targetUtility.transform
                        .position = Vector3.SmoothDamp(iPosition,
                        targetPosition, ref _velocity, 5f * Time.fixedDeltaTime);

                    targetUtility
                        .HandleModelFading(Mathf.Lerp(1f, 0f, (float)i / 24));
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }

                // The utility is removed from the victim's locker before it is added at the found
                // index. Fading is reset to 1 so it shows in its new slot.
                _shelfSlot.AI_RemoveStoredUtility();
                GameLogic.Instance.GetCurrentPlayerUtilityShelf().TryAddUtilityToLockupAtIndex(targetUtility, shelfSlotFirstEmptyFlatIndex, true);
                targetUtility.HandleModelFading(1f);
                CameraController.Instance.LookAtField(-1);
                _shelfSlot.Close();
            }
            catch (Exception _e)
            {
                LogError($"{_e}");
                LogError($"BREAK!");
            }
        }

        private async UniTaskVoid CrowbarFetch_RT(Locker _locker)
        {
            try
            {
                if (_locker.StoredUtility == null)
                {
                    _locker.Close();
                    return;
                }

                Utility storedUtility = _locker.StoredUtility;

                // On the turn owner's client the crowbar is dropped first, because TryHold refuses
                // while another utility is held, and then the stolen utility is picked up
                // directly. Other clients play the take-away slide and wait for the locker to
                // empty.
                if (GameLogic.Instance.IsLocalClientsTurn())
                {
                    DropThisUtility(false);
                    _locker.AI_RemoveStoredUtility();
                    storedUtility.TryPickup();
                }
                else
                {
                    await Crowbar_UtilityTaken_RT(_locker);

                    while (_locker.StoredUtility != null)
                    {
                        await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    }
                }

                // storedUtility was captured before removal, so its type is still known after the
                // locker empties.
                Crowbar_PutCameraBack(_locker, storedUtility.utilityType);

                _locker.Close();

                while (_locker.IsAjar)
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
            }
            catch (Exception _e)
            {
                LogError($"{_e}");
                LogError($"BREAK!");
            }
        }

        private async UniTask Crowbar_UtilityTaken_RT(Locker _locker)
        {
            _locker.StoredUtility.SfxPickup();
            _locker.StoredUtility.transform.position = _locker.transform.position;
            _locker.StoredUtility.transform.rotation = _locker.transform.rotation;

            Vector3 _velocity = Vector3.zero;
            Vector3 iPosition = _locker.StoredUtility.transform.position;
            Vector3 targetPosition = iPosition + _locker.StoredUtility.transform.right.normalized * -3f;

            for (int i = 0; i < 25; i++)
            {
                _locker.StoredUtility.transform
                    .position = Vector3.SmoothDamp(iPosition,
                    targetPosition, ref _velocity, 5f * Time.fixedDeltaTime);

                _locker.StoredUtility
                    .HandleModelFading(Mathf.Lerp(1f, 0f, (float)i / 24));
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
            }

            // After the slide the utility is parked at y = -512 and its fading reset. It is then
            // removed from the locker, which ends the waiting loop in CrowbarFetch_RT.
            _locker.StoredUtility.transform.position = Vector3.down * 512;
            _locker.StoredUtility.HandleModelFading(1f);
            _locker.AI_RemoveStoredUtility();
        }

        private void Crowbar_PutCameraBack(Locker _refLocker, UtilityType _stolenUtilityType)
        {
            try
            {
                // AI turns return to the field view. On a human turn, the camera goes back to the
                // shelf during a delivery or when the stolen utility is itself a Crowbar, and to
                // the field otherwise. Any exception falls back to the field view.
                if (GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    CameraController.Instance.LookAtField(-1);
                    return;
                }

                if (GameLogic.Instance.OngoingDelivery
                    || _stolenUtilityType == UtilityType.Crowbar)
                {
                    UtilityShelf l_utilityShelf = _refLocker.UtilityShelf;

                    CameraController.Instance.LookFromCamera(l_utilityShelf.CameraRef);
                    CameraController.Instance.LerpPrimaryLight(l_utilityShelf.CameraRef.transform);
                    CameraController.Instance.LerpSecondaryLight(l_utilityShelf.LightRef);
                    CameraController.Instance.Nav_QuickPivot();
                }
                else
                {
                    CameraController.Instance.LookAtField(-1);
                    CameraController.Instance.Nav_QuickPivot();
                }
            }
            catch
            {
                CameraController.Instance.LookAtField(-1);
            }
        }

        private void InitSpecialCrowbar()
        {
            // Only a Crowbar with the config flag set and with additionalObjects entries 3 and 4
            // present is changed; in every other case the default models stay.
            if (UtilityType != UtilityType.Crowbar)
            {
                return;
            }

            if (GameConfig.Flags.IsFlagSet(GameConfigFlags.LOAD_OG_SHIELD_IN_TUTORIAL) == false)
            {
                return;
            }

            if (!additionalObjects.IsIndexValid(3) || !additionalObjects.IsIndexValid(4))
            {
                return;
            }

            GameObject ogModel = additionalObjects[3];
            GameObject ogBurnawayModel = additionalObjects[4];

            // The old main model is hidden before its reference is replaced, because afterwards
            // mainModel no longer points to it.
            mainModel.SetActive(false);
            mainModel = ogModel;
            mainModel.SetActive(true);

            burnawayModel = ogBurnawayModel;
            // The alternate burnaway model's materials are copied onto additionalObjects entries 1
            // and 2, so both entries must carry a Renderer.
            Material[] ogTypeMaterials = ogBurnawayModel.GetComponent<Renderer>().materials;
            additionalObjects[1].GetComponent<Renderer>().materials = ogTypeMaterials;
            additionalObjects[2].GetComponent<Renderer>().materials = ogTypeMaterials;
        }
    }
}
