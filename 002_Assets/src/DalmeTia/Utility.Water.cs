using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
using Unity.Netcode;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Cysharp.Threading.Tasks;
using XtraOps;
using BraleDor;
using MyBox;
using static XtraOps.Ops;
using static XtraOps.OpsVector3;
using static XtraOps.AnimatorOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using static XtraOps.WaitOps;
#endif
using static XtraOps.MathOps;
using static XtraOps.CollectionOps;
#if UNRESOLVED_USINGS
using static DalmeTia.Ops_Network;
#endif
namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        // Tools:
        // ██████████████████████
        public bool IgnoreStorageState => ignoreStorageState;
        
        // Water:
        // ██████████████████████
        private IEnumerator Water_SpoonDrop_RT()
        {
            int WATER_SPOON_DROP_DURATION = 10;
            WATER_SPOON_DROP_DURATION += 5;

            float CONSTANT_0_3 = 0.3f;
            CONSTANT_0_3 += 0.2f;
            CONSTANT_0_3 += 0.25f;

            GameObject spoon = additionalObjects[1];
            spoon.transform.SetParent(null);
            SFXSourcePool.Instance.SpawnSFX(spoon.transform.position, audioSFXes[2]);
            Vector3 spoonTargetPos = spoon.transform.TransformPoint(Vector3.up * CONSTANT_0_3);
            Debug.DrawLine(spoon.transform.position, spoonTargetPos, Color.magenta, 10);

            for (int i = 0; i < WATER_SPOON_DROP_DURATION; i++)
            {
                spoon.transform.position = Vector3.Lerp(spoon.transform.position, spoonTargetPos, i / (WATER_SPOON_DROP_DURATION - 1f));
                spoon.transform.Rotate(Vector3.forward * (-180f / WATER_SPOON_DROP_DURATION), Space.World);
                yield return YieldOps.FixedUpdate;
            }
            Destroy(spoon);
        }
        // Actions:
        // ██████████████████████
        private async UniTaskVoid UtilityFunction_Water_ThirdPerson_RT(AcreCard _acreCard)
        {
            try
            {
                GameLogic.Instance.FieldCards.CoordsAtFlatIndex(GameLogic.Instance.FieldCards.FlatIndexOf(_acreCard), out int x, out int y);
                Log($"AI_UtilityFunction_Water_RT(): P{GameLogic.Instance.CurrentTurnPlayerNumber} Used Water at (c{y},r{x})");
                
                metaData.RebuildCache_EDITOR();

                // Locate [buriedLocalPosition]; default:
                Vector3 WATER_BURIED_LOCAL_POSITION = new Vector3(-0.1f, 0.1f, -0.125f);
                if (TryGetMetaData_Vector3("buriedLocalPosition", out Vector3 buriedLocalPosition)) WATER_BURIED_LOCAL_POSITION = buriedLocalPosition;

                // Locate [buriedRotation]; default:
                Vector3 WATER_BURIED_ROTATION = new Vector3(135f, 90f, 0);
                if (TryGetMetaData_Vector3("buriedRotation", out Vector3 buriedRotation)) WATER_BURIED_ROTATION = buriedRotation;

                // Preload SFX:
                foreach (AudioSFX sfx in audioSFXes)
                {
                    sfx.TryPreload();
                }

                // [renderer] fallback to main if not already assigned:
                if (renderer == null)
                {
                    renderer = gameObject.GetComponentsInChildren<Renderer>().Last();
                }

                // Vanish from screen (useful when cloned for multiple players):
                HandleModelFading(0f);
                HandleModelFading(renderers, 0f);
                // Remove it from its constraints on the floor:
                DecoupleUtility();

                // Align Utility into a position visible to the AI (the first-person rig is off-screen):
                CinematicRig cinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;
                cinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset);
                cinematicRig.SmoothConstrainToHand(gameObject, AIUsePositionOffset, AIUseRotationOffset); // Called just to fix any inconsistencies; multi-proxy constraints bug
                
                GameObject lookAtBone = cinematicRig.HandR.gameObject; //Fallback
                foreach (GameObject bone in Ops.FindRecursive_V2(cinematicRig.gameObject))
                {
                    if (bone.name.Contains("DEF-spine.003"))
                    {
                        lookAtBone = bone;
                    }
                }

                // Camera settings:
                float lookFOV = 50f;
                Vector3 lookFromPosition = CameraController.Instance.FieldCamera.transform.position; // Fallback Return
                FixPOV(ref lookFromPosition);

                cinematicRig.PlayAnimation((int)AnimationName.Water_ThirdPerson);
                while (!cinematicRig.Animator.IsCurrentStateName(cinematicRig.AnimationNames[(int)AnimationName.Water_ThirdPerson]))
                {
                    await UniTask.Yield(PlayerLoopTiming.Update); //Wait until anim start
                }
                while (cinematicRig.Animator.GetCurrentFrame() < 54)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update); //Wait until Water cap pull (54)
                }

                // Show water model
                HandleModelFading(renderers, 1f);
                // Setup vignette-in effect:
                CameraController.Instance.PPVolume.profile.TryGet(out Vignette vignette);
                vignette.active = true;
                vignette.intensity.value = 0;
                
                // Wait until slightly before the pin pull event (linger on idle):
                float lookT = 0;
                int frameStart = cinematicRig.Animator.GetCurrentFrame(); //To fix Idle discrepancies (some start at Frame 6, etc)
                while (cinematicRig.Animator.GetCurrentFrame() < 68) //Extend top end to start early
                {
                    lookT = GetProgress01(frameStart, 68, cinematicRig.Animator.GetCurrentFrame());
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, true);
                    SFXSourcePool.Instance.SetAmgMusicLowpass(Mathf.Lerp(22000f, 250f, Mathf.Lerp(0, 1f, lookT)));
                    
                    float interpolant = ELerpN(0, 1f, lookT, 0.33333334f);
                    MusicVolumeShih(Mathf.Lerp(0, 5f, interpolant));
                    vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.25f, 0.25f);

                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                SFXSourcePool.Instance.SetAmgMusicLowpass(250f);
                MusicVolumeShih(5f);
                vignette.intensity.value = 0.25f;

                // Spawn pin
                cinematicRig.Props[0].SetActive(true);

                while (cinematicRig.Animator.GetCurrentFrame() < 87)
                {
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, true);
                    await UniTask.Yield(PlayerLoopTiming.Update); 
                }

                // Slow-Mo:
                Time.timeScale *= 0.5f; //len88
                while (cinematicRig.Animator.GetCurrentFrame() < 88)
                {
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, true);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                // PROJECTILE PIN
                StartCoroutine(AI_Water_PinPull_RT(15));
                while (cinematicRig.Animator.GetCurrentFrame() < 107)
                {
                    CameraController.Instance.LookAtPoint(lookAtBone.transform.position, lookFromPosition, lookFOV, true);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
            
                // Apply impossible leaping animation to the item, from hand to its final destination:
                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[3]); //Smack
                Time.timeScale = 1f; //len88 off

                while (cinematicRig.Animator.GetCurrentFrame() < 121)
                {
                    CameraController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, true);
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                cinematicRig.ClearParentConstraintSources(gameObject, true);
                Vector3 iPosition = transform.position; // No need to add [cinematicRigPosition] as they are not parented as such
                Vector3 iRotation = transform.eulerAngles;
                Vector3 fPosition = _acreCard.transform.TransformPoint(WATER_BURIED_LOCAL_POSITION);
                Quaternion fRotation = Quaternion.Euler(WATER_BURIED_ROTATION);
                Vector3 cardRelativeForward = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig.Head.position - GameLogic.Instance.GetCurrentAIPlayer().transform.forward * 100f; // Assuming AI players are always inverted
                FixUtilityOrientation(_acreCard.transform, cardRelativeForward, ref fRotation, ref fPosition);
                
                while (cinematicRig.Animator.GetCurrentFrame() - 121 - 1 < 2)
                {
                    Log($"cinematicRig.Animator.GetCurrentFrame(0)-60: {cinematicRig.Animator.GetCurrentFrame() - 121 - 1}");
                    float lerpAlpha = (cinematicRig.Animator.GetCurrentFrame() - 121f - 1) / 2f; // line (121-2)
                    transform.position = ELerpVector3(iPosition, fPosition, lerpAlpha, 0.5f); // line (121-2)
                    transform.eulerAngles = LerpAngles(iRotation, fRotation.eulerAngles, Ops.ELerp(0, 1f, lerpAlpha, 0.5f)); // len2
                    
                    CameraController.Instance.LookAtPoint(transform.position, lookFromPosition, lookFOV, true);
                    await UniTask.Yield(PlayerLoopTiming.Update); // Intentional (len 2)
                }
                transform.position = fPosition;
                transform.rotation = fRotation;

                // SFXs:
                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[4]);
                SFXSourcePool.Instance.SpawnSFX(transform.position, audioSFXes[5]);

                // VFXs::
                _particleSystems[0].gameObject.SetActive(true);
                cinematicRig.Props[0].SetActive(false); //Pin projectile proxy
            
                CameraController.Instance.QuickShake();
                CameraController.Instance.SetTurbulence(0, 0);
                float initialLerpSpeed = CameraController.Instance.LerpSpeed;
                CameraController.Instance.LerpSpeed = 1f;

                // Bring back audio:
                SFXSourcePool.Instance.SetAmgMusicLowpass(22000f);
                MusicVolumeShih(0f);
                // Reorient camera to prepare for card burning:
                Vector3 lookDirection = _acreCard.transform.TransformDirection(_acreCard.Flip_lookFromLocalPoint);
                lookDirection = Quaternion.AngleAxis(180f, _acreCard.transform.forward) * _acreCard.transform.TransformDirection(_acreCard.Flip_lookFromLocalPoint);
                CameraController.Instance.LookAtPoint(_acreCard.transform.position, _acreCard.transform.position + lookDirection, 70f, true);
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                for (int i = 0; i < 25; i++) //25tck
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                while (!cinematicRig.IsCurrentClipFinished()) //94 Frames
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                // Ignite AcreCard (also dissolves cactus)
                BurnawayUtility(false);
                for (int i = 0; i < 25; i++) //25tck
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                vignette.active = false;

                CameraController.Instance.SetTurbulence(0.1f, 0.05f);
                CameraController.Instance.LerpSpeed = initialLerpSpeed;
                CameraController.Instance.LookAtField();
                cinematicRig.PlayAnimation((int)AnimationName.Place); //47-95
                // Give viewers time to notice card status, extends BurnAway by a little bit more:
                for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                foreach (AIPlayer aiPlayer in GameLogic.Instance.AIPlayers)
                {
                    aiPlayer.SpyglassMemoryAdmit(_acreCard);
                }
                float replacementFinishTime = Time.fixedTime + 1f; //Max 1s wait for replace-on-field to complete
                GameLogic.Instance.ReplaceCardOnField(_acreCard, 50);
                
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate); //Wait 1 tick so the anim starts
                
                while (!cinematicRig.IsCurrentClipFinished()) // 120 Frames
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                cinematicRig.PlayAnimation((int)AnimationName.Idle); //0

                // Put utility and cactus back in their place (allow for 1s timeout as players can take their time depending on their position within field)
                for (int i = 0; i < 120; i++)
                {
                    if (Time.fixedTime > replacementFinishTime) //Break early if too long
                    {
                        break; 
                    }

                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                DropThisUtility(false);
                
                NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg(); //Server does this too
                if (IsServer)
                {
                    // Server must wait until all clients sent ready message:
                    await NetworkCustomUtilities.AwaitClientsReady_Async(_nonPlayersAwait: true);
                    GoAhead_ClientRpc(); //Let clients know all are ready
                }
                else
                {
                    // Wait for server to confirm all clients ready:
                    await AwaitServerGoAhead_Async();
                }

                // Client Input Routine:
                if (IsServer && GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    // One last safety check to assert input right before server goes AI:
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);

                    // Avoids the heavy use of scripting the AI to Replace as well, which is unnecessary:
                    AI_UtilityFunctionRoutineComplete(false);
                }
                else if (IsServer || GameLogic.Instance.CurrentTurnClientId == NetworkManager.Singleton.LocalClientId)
                {
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                }
                // Else: Authorities that aren't Current Turn must remain immobile 

                ParticleSystem gyass = _particleSystems[1]; //Lingering embers, destroys self
                while (gyass.particleCount > 0)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                while (embersVFX.particleCount > 0)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                DiscardUtility();
            }
            catch (Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }
        // Called only by Server Authority:
        private async UniTaskVoid AI_UtilityFunction_Water_RT(AcreCard _acreCard)
        {
            try
            {
                // Await AI Utility Cinematic:
                await AI_UseUtilityCinematic_RT();

                // Start routine as any other Authority:
                UtilityFunction_Water_ThirdPerson_RT(_acreCard).Forget(); //NOTE: On Server, this is freed after first yield!
            }
            catch(Exception e)
            {
                LogError($"{e}");
            }
        }
        private IEnumerator AI_Water_PinPull_RT(int _duration)
        {
            GameObject pin = additionalObjects[0];
            pin.transform.SetParent(null);

            SFXSourcePool.Instance.SpawnSFX(pin.transform.position, audioSFXes[1]);
            Vector3 initialPoint = pin.transform.position;
            Vector3 finalPoint = pin.transform.position + pin.transform.forward + Vector3.down * 0.5f + Vector3.right; //Destination towards exterior
            Vector3 controlPoint = Vector3.Lerp(initialPoint, finalPoint, 0.5f) + Vector3.up * 0.1f;
            // Draw the path as per [_duration]:
            Vector3 lineStart = initialPoint;
            for (int i = 0; i <= _duration; i++)
            {
                Vector3 nextPoint = Ops.GetPointInBallisticPath(initialPoint, controlPoint, finalPoint, i / (float)_duration);
                Debug.DrawLine(lineStart, nextPoint, Color.magenta, 5);
                lineStart = nextPoint;
            }
            for (int i = 0; i <= _duration; i++)
            {
                // Spawn Spoon Event:
                if (i == 4)
                {
                    StartCoroutine(Water_SpoonDrop_RT());
                }

                Vector3 position = Ops.GetPointInBallisticPath(initialPoint, controlPoint, finalPoint, i / (float)_duration);
                pin.transform.position = position;

                pin.transform.Rotate(Vector3.right * (-365f / _duration), Space.World);

                yield return YieldOps.FixedUpdate;
            }
            Destroy(pin);
        }
        // Primitives:
        // ██████████████████████
        /// <summary> Determines whether an action will be allowed based on status of the <see cref="Crowbar"/>. </summary>
        public bool Validate_Crowbar(Locker _shelfSlot, bool _log)
        {
            // Assert Rule is NOT in effect, skip checks completely.
            if (!GameLogic.Instance.D_CL_RequireValidation)
            {
                if (_log) Log("WARNING: Validation check was bypassed!");
                return true;
            }

            if (this.utilityType != UtilityType.Crowbar)
            {
                if (_log) LogError($"ERROR: \"Validate_Crowbar()\" was called in a Utility that isn't a Crowbar! This message should NOT appear.");
                return false;
            }

            if (_shelfSlot.PlayerNumber == GameLogic.Instance.CurrentTurnPlayerNumber)
            {
                if (_log) Log($"DENIED: ShelfSlot belongs to the current player! (ShelfSlot.Owner: P{_shelfSlot.PlayerNumber}; CurrentTurn: {GameLogic.Instance.CurrentTurnPlayerNumber})");
                return false;
            }

            if (GameLogic.Instance.OngoingDelivery && allowCrowbarUseDuringDeliveries == false)
            {
                if (_log) Log("DENIED: Crowbar use during delivery is disabled!");
                return false;
            }

            if (_shelfSlot.StoredUtility != null)
            {
                if (_shelfSlot.StoredUtility.UtilityType == UtilityType.Crowbar)
                {
                    if (GameLogic.Instance.Rule_AllowStealingCrowbars == false)
                    {
                        if (_log) Log("DENIED: Crowbar stealing is disabled!");
                        return false;
                    }
                }
            }

            if (GameLogic.Instance.OngoingDoubleDownPrompt)
            {
                if (_log) Log("DENIED: Cannot use Crowbar during an ongoing Double Down prompt!");
                return false;
            }

            return true;
        }
        /// <summary> Quick access to <see cref="Validate_Crowbar(Locker, bool)"/> </summary>
        public bool Validate_Crowbar(Locker _shelfSlot, ref string _reason)
        {
            if (this.utilityType != UtilityType.Crowbar)
            {
                return false;
            }

            if (GameLogic.Instance.OngoingDelivery && allowCrowbarUseDuringDeliveries == false)
            {
                _reason = $"Cannot use Utilities during deliveries!\n";
                return false;
            }

            if (_shelfSlot.StoredUtility != null)
            {
                if (_shelfSlot.StoredUtility.UtilityType == UtilityType.Crowbar)
                {
                    if (GameLogic.Instance.Rule_AllowStealingCrowbars == false)
                    {
                        _reason = $"Cannot steal another crowbar!\n";
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary> "Fire-And-Forget" wrapper for this <see cref="Utility"/>'s <see cref="UtilityType"/> ability. </summary>
        private void UtilityFunction_Crowbar(Locker _shelfSlot)
        {
            UtilityFunction_Crowbar_RT(_shelfSlot).Forget();
        }
    }
}
