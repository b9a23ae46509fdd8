using BraleDor;
using Cysharp.Threading.Tasks;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using static XtraOps.AnimatorOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using static XtraOps.AudioAidsOps;
#endif
using static XtraOps.CollectionOps;
using static XtraOps.MaterialOps;
#if UNRESOLVED_USINGS
using static XtraOps.NetOps;
#endif
using static XtraOps.Ops;
#if UNRESOLVED_USINGS
using static XtraOps.UtilOps;
#endif


namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        private async UniTaskVoid UtilityFunction_Crowbar_RT(Locker _shelfSlot)
        {
            try
            {
                if(GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    AI_UtilityFunction_Crowbar_RT(_shelfSlot).Forget();
                }

                else if (GameLogic.Instance.CurrentTurnClientId != GameLogic.Instance.LocalClientId)
                {
                    UtilityFunction_Crowbar_ThirdPerson_RT(_shelfSlot).Forget();
                }
                else UtilityFunction_Crowbar_ThirdPerson_RT(_shelfSlot).Forget();
            }
            catch (System.Exception y) { LogError($"{y}"); LogError("BREAK!"); }
        }



        private async UniTaskVoid UtilityFunction_Arson_ThirdPerson_RT(AcreCard _acreCard)
        {
            try
            {
                GameLogic.Instance.FieldCards.CoordsAtFlatIndex(
                 GameLogic.Instance.FieldCards.FlatIndexOf(_acreCard), out int r, out int c
                );



                Log($"AI_UtilityFunction_Arson_RT()| P{GameLogic.Instance.CurrentTurnPlayerNumber} Used Arson at ({c},{r})");


                // CinematicRig
                AIPlayer _aiPlayer = GameLogic.Instance.IsCurrentPlayerAIPlayer() ? GameLogic.Instance.GetCurrentAIPlayer() : null;   // the burning card may pass the turn on before this ends
                CinematicRig _cinematicRig = GameLogic.Instance.GetCurrentAIPlayer().CinematicRig;


                // Getting CinematicRigData
                if (!_cinematicRig.TryGetMetaData(
                     "useArson_handRPositionOffset",
                     out Vector3 _rHandPositionOffset))
                { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_handRRotationOffset",
                     out Vector3 _rHandRotationOffset
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_visibleFrame",
                     out int _utilityVisiblityFrame
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_changeHandsFrame",
                     out int _changeHandsFrame
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_handLPositionOffset",
                     out Vector3 _lHandPositionOffset
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_handLRotationOffset",
                     out Vector3 _lHandRotationOffset
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_gasolineVFX_frame",
                     out int _gasolineVFX_Frame
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_changeHandsLRFrame",
                     out int _matchstickVFXFrame
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_invisibleFrame",
                     out int _utilityInvisibilityFrame
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_matchstick_handRPositionOffset",
                     out Vector3 _matchstickHandRPositionOffset
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_matchstick_handRRotationOffset",
                     out Vector3 _matchstickHandRRotationOffset
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_matchstickToss_frame",
                     out int _matchstickTossFrame
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_matchstickTossHeight",
                     out float _matchstickTossHeight
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_matchstickToss_duration",
                     out int matchstickToss_duration
                )) { return; }

                /* the first camera lookAt */
                if (!_cinematicRig.TryGetMetaData(
                     "useArson_cam1_lookAtPoint",
                     out Vector3 _lookAtPoint1
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_cam1_lookFromPoint",
                     out Vector3 _lookFromPoint1
                )) { return; }

                /* the second camera lookAt */
                if (!_cinematicRig.TryGetMetaData(
                     "useArson_cam2_lookAtPoint",
                     out Vector3 _lookAtPoint2
                )) { return; }

                if (!_cinematicRig.TryGetMetaData(
                     "useArson_cam2_lookFromPoint",
                     out Vector3 _lookFromPoint2
                )) { return; }


                // Making the Utility visible
                HandleModelFading(0);

                DecoupleUtility();

                // Constraining the Utility
                _cinematicRig.ConstrainToHand
                (
                    gameObject,
                    _rHandPositionOffset,
                    _rHandRotationOffset
                );


                // Adjusting the field camera's viewpoint
                Vector3 _viewpoint = CameraController.Instance.FieldCamera.gameObject.transform.position;
                FixPOV(ref _viewpoint);


                await _cinematicRig.PlayAnimation_AwaitStart_Async((int)INTERACTION_TYPE.UTILITY, 0.5f);


                // Setting the CAMERA for the first shot
                CameraController.Instance.LookAtPoint
                (
                 GameLogic.Instance.GetCurrentAIPlayer().transform.TransformPoint(new Vector3(0f, 1f, -0.2581864f)),
                 GameLogic.Instance.GetCurrentAIPlayer().transform.TransformPoint(new Vector3(0.446f, 0.95f, 0.4f)),
                 70,
                 false,
                 false
                );

                while (GetCurrentFrame(_cinematicRig.Animator, layer: 0) < _utilityVisiblityFrame)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                HandleModelFading(1);


                while (GetCurrentFrame(_cinematicRig.Animator, layer: 0) < _changeHandsFrame)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                _cinematicRig.ConstrainToHandL
                (
                    gameObject,
                    _lHandPositionOffset,
                    _lHandRotationOffset
                );

                // Setting the CAMERA for holding the matchstick
                CameraController.Instance.LookAtPoint
                (
                 GameLogic.Instance.GetCurrentAIPlayer().transform.TransformPoint(new Vector3(0f, 0.8968315f, 0.40081024f)),
                 GameLogic.Instance.GetCurrentAIPlayer().transform.TransformPoint(new Vector3(0.375f, 0.7718315f, 0.8508148f)),
                 70,
                 false,
                 false
                );

                while (GetCurrentFrame(_cinematicRig.Animator, layer: 0) < _gasolineVFX_Frame)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }




                // Pouring the gasoline
                if (!TryFindObjectInSceneByName
                    (
                     gameObject.scene,
                     "(Particle Plane)",
                     out GameObject particleImpactPlane,
                     false
                    )
                   )
                { throw new System.Exception("Object \"(Particle Plane)\" not found in the scene!"); }

                _particleSystems[0].collision.SetPlane(0, particleImpactPlane.transform);


                // Emitting particles
                ParticleSystem.Burst burst = new ParticleSystem.Burst
                {
                    time = 0,
                    count = 50,
                    cycleCount = 1,
                    probability = 1
                };

                _particleSystems[0].emission.SetBursts(new ParticleSystem.Burst[] { burst });
                _particleSystems[0].Play();


                // Animating the particle stopping
                ParticleSystem.MainModule psMain = _particleSystems[0].main;

                for (int i = 0; i <= 22; i++)
                {
                    psMain.startSpeed = new ParticleSystem.MinMaxCurve
                        (Mathf.Lerp(1.5f, 0, i / 22.0f), Mathf.Lerp(2.5f, 0, i / 22.0f));

                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }




                _particleSystems[0].Stop();
                while (GetCurrentFrame(_cinematicRig.Animator, layer: 0) < _matchstickVFXFrame)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                _cinematicRig.ConstrainToHand
                (
                    gameObject,
                    _rHandPositionOffset,
                    _rHandRotationOffset
                );




                while (GetCurrentFrame(_cinematicRig.Animator, layer: 0) < _utilityInvisibilityFrame)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }


                HandleModelFading(0);
                _cinematicRig.ClearParentConstraintSources(gameObject, true);


                // Activating the utility's projectile counterpart
                GameObject _utilityProjectile = additionalObjects[0];
                _utilityProjectile.SetActive(true);

                // Igniting the "propellant" to simulate deflagration
                _particleSystems[1].Play();


                _cinematicRig.ConstrainToHand
                (
                    _utilityProjectile,
                    _matchstickHandRPositionOffset,
                    _matchstickHandRRotationOffset
                );


                ////////////////////////////////////////////////////////
                /// THROWING THE LIT MATCH
                ////////////////////////////////////////////////////////

                // Waiting for the toss frame of the animation
                while (GetCurrentFrame(_cinematicRig.Animator, layer: 0) < _matchstickTossFrame)
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }

                _cinematicRig.ClearParentConstraintSources(_utilityProjectile, true);

                // Get me the thrower position
                Vector3 startPoint = _utilityProjectile.transform.position;


                // Get me the target (could be a field card)
                Vector3 endPoint = _acreCard.transform.position;


                // Define a peak for the motion
                Vector3 peakPoint = Vector3.Lerp(startPoint, endPoint, .5f) + Vector3.up * _matchstickTossHeight;



                // Draw a preview of the motion 
                Vector3 previousPosition = startPoint;
                for (int i = 0, n = matchstickToss_duration + 0; i <= n; i++)
                {
                    // Retrieving the next point of the path
                    Vector3 currentPosition = GetPointInBallisticPath(startPoint, peakPoint, endPoint, i / (float)matchstickToss_duration);
                    Debug.DrawLine(previousPosition, currentPosition, Color.magenta, 5);

                    // Remembering the last drawn point
                    previousPosition = currentPosition;
                }


                for (int i = 0; i <= matchstickToss_duration; i++)
                {
                    // Retrieving the current position of the projectile
                    Vector3 currentPosition = startPoint;
                    currentPosition = GetPointInBallisticPath
                    (startPoint, peakPoint, endPoint, i / (float)matchstickToss_duration);


                    // Moving the projectile towards its target
                    _utilityProjectile.transform.position = currentPosition;


                    // This is a fake rotation that simulates
                    // the spinning motion of the projectile
                    _utilityProjectile.transform.Rotate(
                        Vector3.right * (365 / (float)matchstickToss_duration),
                        Space.World
                    );

                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }


                ////////////////////////////////////////////////////////
                /// DESTROYING THE CARD WITH FIRE
                ////////////////////////////////////////////////////////
                _acreCard.CinematicBurnFlip(); // the utility has arrived at it's destination

                Renderer _rendererOfUtilityProjectile = _utilityProjectile.GetComponentsInChildren<Renderer>().First();

                // Fading the projectile and shrinking its flame
                Vector3 scale_0 = _particleSystems[1].gameObject.transform.localScale;

                for (int i = 0; i < 25; i++)
                {
                    HandleModelFading(_rendererOfUtilityProjectile, 1 - i / 24.0f);
                    _particleSystems[1].gameObject.transform.localScale = Vector3.Lerp(scale_0, Vector3.zero, i / 24.0f);

                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }

                while (!_cinematicRig.IsCurrentClipFinished(0))
                { await UniTask.Yield(PlayerLoopTiming.Update); }

                // Resuming normal operations
                _cinematicRig.PlayAnimation((int)INTERACTION_TYPE.UTILITY);
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);

                while (!_cinematicRig.IsCurrentClipFinished(0))
                { await UniTask.Yield(PlayerLoopTiming.Update); }

                _cinematicRig.PlayAnimation((int)ALL_ANIMATIONS.IDLE1);

                // if its the server and the AI's move, continue with ending the AI's turn
                if (IsServer && _aiPlayer != null)
                {
                    _aiPlayer.OnceUtilityFunctionComplete(
                            _isTurnExpired: true
                        );
                }

                DiscardUtility();
            }
            catch (System.Exception y) { LogError($"{y}"); LogError("BREAK!"); }
        }
    }
}
