using UnityEngine;

using XtraOps;

using Cysharp.Threading.Tasks;
using BraleDor;
using Unity.Netcode;
using TransformOps = XtraOps.TransformOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using static Unity.Collections.AllocatorManager;
#endif



namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        #region //* Utility: Spyglass.


        [System.Obsolete("Use FixUtilityOrientation()")]
        private void GetHatchetPosition(
            AcreCard       _acreCard,
            Vector3        _observerPosition,
            out Quaternion _finalRotation,
            out Vector3    _finalPosition)
        {
            Vector3 tDirectionFromCardToObserver
                    = _observerPosition - _acreCard.transform.position;


            Vector3[] tLocalAxisList =
            {
                _acreCard.transform.TransformDirection(Vector3.right),
                _acreCard.transform.TransformDirection(Vector3.left),
                _acreCard.transform.TransformDirection(Vector3.forward),
                _acreCard.transform.TransformDirection(Vector3.back),
            };


            Vector3 tClosestLocalAxis
            = tLocalAxisList.FindClosestVectorFromDirection(tDirectionFromCardToObserver);

            _finalRotation = Quaternion.Euler(AIBuriedRotation);


           _finalPosition = Vector3.zero;


           if (tClosestLocalAxis == tLocalAxisList[0])
           {
                TransformOps.GetRotatedTransformation(
                        _acreCard.transform.TransformPoint(AIBuriedPositionOffset),
                        _finalRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        90,
                        ref _finalPosition,
                        ref _finalRotation);
           }
           else if (tClosestLocalAxis == tLocalAxisList[1])
           {
                TransformOps.GetRotatedTransformation(
                        _acreCard.transform.TransformPoint(AIBuriedPositionOffset),
                        _finalRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        -90,
                        ref _finalPosition,
                        ref _finalRotation);
           }
           else if (tClosestLocalAxis == tLocalAxisList[2])
           {
                TransformOps.GetRotatedTransformation(
                        _acreCard.transform.TransformPoint(AIBuriedPositionOffset),
                        _finalRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        0,
                        ref _finalPosition,
                        ref _finalRotation);
           }
           else if (tClosestLocalAxis == tLocalAxisList[3])
           {
                _finalPosition
                        = Quaternion.AngleAxis(180, _acreCard.transform.up)
                        * _acreCard.transform.TransformDirection(AIBuriedPositionOffset);
                TransformOps.GetRotatedTransformation(
                        _acreCard.transform.TransformPoint(AIBuriedPositionOffset),
                        _finalRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        180,
                        ref _finalPosition,
                        ref _finalRotation);
           }
        }

        private void FixUtilityOrientation(
            Transform        _transform,
            Vector3          _observerPosition,
            ref Quaternion   _resultRotation,
            ref Vector3      _resultPosition)
        {
            Vector3 tDirectionFromCardToObserver
                    = _observerPosition - _transform.position;


            Vector3[] tLocalAxisList =
            {
                Vector3.right,
                Vector3.left,
                Vector3.forward,
                Vector3.back,
            };


            // * Get closest axis.
            Vector3 tClosestLocalAxis
            = tLocalAxisList.FindClosestVectorFromDirection(tDirectionFromCardToObserver);


            // * Get card y-rotation.
            float tCardYRotation = -_transform.eulerAngles.y + 180;


            // * Correct camera rotation.
            if (tClosestLocalAxis == tLocalAxisList[0])
            {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _transform.position,
                        _transform.up,
                        90 - tCardYRotation,
                        ref _resultPosition,
                        ref _resultRotation);
            }
            else if (tClosestLocalAxis == tLocalAxisList[1])
            {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _transform.position,
                        _transform.up,
                        -90 - tCardYRotation,
                        ref _resultPosition,
                        ref _resultRotation);
            }
            else if (tClosestLocalAxis == tLocalAxisList[2])
            {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _transform.position,
                        _transform.up,
                        180 - tCardYRotation,
                        ref _resultPosition,
                        ref _resultRotation);
            }
            else if (tClosestLocalAxis == tLocalAxisList[3])
            {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _transform.position,
                        _transform.up,
                        0 - tCardYRotation,
                        ref _resultPosition,
                        ref _resultRotation);
            }
            Quaternion tRotationFix = Quaternion.Euler(_transform.up * tCardYRotation);
            _resultRotation = tRotationFix * _resultRotation;
        }


        [XtraOps.UnusedAttribute]
        private void FixUtilityOrientation_V1(
            AcreCard        _acreCard,
            Vector3         _observerPosition,
            ref Quaternion  _resultRotation,
            ref Vector3     _resultPosition)
        {
            Vector3 tDirectionFromCardToObserver
                    = _observerPosition - _acreCard.transform.position;


            Vector3[] tLocalAxisList =
            {
                _acreCard.transform.TransformDirection(Vector3.right),
                _acreCard.transform.TransformDirection(Vector3.left),
                _acreCard.transform.TransformDirection(Vector3.forward),
                _acreCard.transform.TransformDirection(Vector3.back),
            };


           Vector3 tClosestLocalAxis
            = tLocalAxisList.FindClosestVectorFromDirection(tDirectionFromCardToObserver);


           if (tClosestLocalAxis == tLocalAxisList[0])
           {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        90,
                        ref _resultPosition,
                        ref _resultRotation);
           }
           else if (tClosestLocalAxis == tLocalAxisList[1])
           {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        -90,
                        ref _resultPosition,
                        ref _resultRotation);
           }
           else if (tClosestLocalAxis == tLocalAxisList[2])
           {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        0,
                        ref _resultPosition,
                        ref _resultRotation);
           }
           else if (tClosestLocalAxis == tLocalAxisList[3])
           {
                TransformOps.GetRotatedTransformation(
                        _resultPosition,
                        _resultRotation,
                        _acreCard.transform.position,
                        _acreCard.transform.up,
                        180,
                        ref _resultPosition,
                        ref _resultRotation);
           }
        }


        private bool Validate_Spyglass(AcreCard _acreCard, bool _log)
        {
            /////////////////////////
            // DEBUG               //
            if (!GameLogic.Instance.D_CL_RequireValidation)
            {
                if (_log) Log($"WARNING: Validation check was bypassed!");
                return true;
            }
            // DEBUG               //
            /////////////////////////

            if (utilityType != UtilityType.Spyglass)
            {
                if (_log) LogError($"ERROR: \"Validate_Spyglass()\" was called in a Utility that isn't a spyglass! This message should NOT appear.");
                return false;
            }

            if (GameLogic.Instance.OngoingDelivery)
            {
                if (_log) Log($"DENIED: Spyglass cannot be used during delivery!");
                return false;
            }
            if (_acreCard.IsOnFire)
            {
                if (_log) Log($"DENIED: Card is already on fire!");
                return false;
            }
            if (_acreCard.IsTowerCard)
            {
                if (_log) Log($"DENIED: Cannot use on Tower Card!");
                return false;
            }
            if (GameLogic.Instance.OngoingDoubleDownPrompt)
            {
                if (_log) Log($"DENIED: Cannot use utility during an ongoing DoubleDown Prompt!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Utility function for the <b>Spyglass</b> utility.
        /// </summary>
        /// <param name="_acreCard">The target card.</param>
        private void UtilityFunction_Spyglass(AcreCard _acreCard)
        {
            UtilityFunction_Spyglass_RT(_acreCard).Forget();
        }

        /// <summary>
        /// Utility function for the <b>Spyglass</b> utility using UniTask.
        /// </summary>
        /// <param name="_acreCard">The target card.</param>
        private async UniTaskVoid UtilityFunction_Spyglass_RT(AcreCard _acreCard)
        {
            try
            {
                // Peek.
                if (GameLogic.Instance.Rule_AllowCollectiveCardPeeking)
                    await LoadCardType(_acreCard, GameLogic.Instance.GetCurrentTeamClientIds());
                else
                    await LoadCardType(_acreCard, new ulong[] { GameLogic.Instance.CurrentTurnClientId });

                // Show peering, if not the current turn client.
                if (GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    AI_UtilityFunction_Spyglass_RT(_acreCard).Forget();
                    return;
                }
                else if (GameLogic.Instance.CurrentTurnClientId != GameLogic.Instance.LocalClientId)
                {
                    UtilityFunction_Spyglass_ThirdPerson_RT(_acreCard).Forget();
                    return;
                }
                else
                {
                    UtilityFunction_Spyglass_ThirdPerson_RT(_acreCard).Forget();
                    return;
                }
            }
            catch (System.Exception e)
            {
                LogError($"{e}");
                LogError($"BREAK!");
            }
        }

        private async UniTaskVoid UtilityFunction_Spyglass_ThirdPerson_RT(
            AcreCard _acreCard)
        {
            try
            {
                XtraOps.Types.MatrixCoordinates tAcreCardCoords =
                        GameLogic.Instance.MatrixCoordsOfAcreCard(_acreCard);
                Log($"AI_UtilityFunction_Spyglass_RT()| P{GameLogic.Instance.CurrentTurnPlayerNumber} Used Spyglass at (x:{tAcreCardCoords.Column}, y:{tAcreCardCoords.Row})");


                AIPlayer tAIPlayer = GameLogic.Instance.GetCurrentAIPlayer();
                ulong tLocalClientId = NetworkManager.Singleton.LocalClientId;


                // Disable input.
                GameLogic.Instance.SetClientInputState(tLocalClientId, false);


                // Look at the field.
                CameraController.Instance.LookAtField();


                for (int tick = 0; tick < GameLogic.Instance.CameraLookAwaitTicks / 2; tick++)
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);


                // Play red eyes animation.
                await tAIPlayer.CinematicRig.PlayAnimation_AwaitStart_Async(2, 0.5f);
                if (!GameLogic.Instance.IsLocalClientsTurn())
                {
                    GameObject tRedEye = tAIPlayer.CinematicRig.Props[0];
                    tRedEye.SetActive(true);
                    tRedEye.GetComponent<AudioSource>().Stop();


                    Vector3 tRedEyeInitialScale = tRedEye.transform.localScale;
                    for (int tick = 0; tick < 15; tick++)
                    {
                        tRedEye.transform.localScale = Vector3.Lerp(
                                Vector3.zero,
                                tRedEyeInitialScale,
                                tick / 14f);
                        await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    }
                    tRedEye.transform.localScale = tRedEyeInitialScale;
                }
                while (!tAIPlayer.CinematicRig.IsCurrentClipFinished())
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }


                // Peer at card.
                _acreCard.CinematicPeer();


                for (int tick = 0; tick < GameLogic.Instance.CameraLookAwaitTicks; tick++)
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);


                HandleModelFading(0);
                while (_acreCard.IsPeering)
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }


                // End Utility.
                tAIPlayer.SpyglassMemoryAdmit(_acreCard);

                await tAIPlayer.CinematicRig.PlayAnimation_AwaitStart_Async(8, 0.5f);
                if (!GameLogic.Instance.IsLocalClientsTurn())
                {
                    GameObject tRedEye = tAIPlayer.CinematicRig.Props[0];


                    Vector3 tRedEyeInitialScale = tRedEye.transform.localScale;
                    for (int tick = 0; tick < 15; tick++)
                    {
                        tRedEye.transform.localScale = Vector3.Lerp(
                                tRedEyeInitialScale,
                                Vector3.zero,
                                tick / 14f);
                        await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    }
                    tRedEye.SetActive(false);
                    tRedEye.transform.localScale = tRedEyeInitialScale;
                }
                while (!tAIPlayer.CinematicRig.IsCurrentClipFinished())
                {
                    await UniTask.Yield(PlayerLoopTiming.Update);
                }
                tAIPlayer.CinematicRig.PlayAnimation(0);


                NetworkCustomUtilities.Instance.ClientIsReady_NTSRpg();
                if (IsServer)
                {
                    await NetworkCustomUtilities.AwaitClientsReady_Async(5f, 15f, true, "NO_CONTEXT");
                    GoAhead_ClientRpc();
                }
                else
                    await AwaitServerGoAhead_Async();


                // Finish event.
                if (IsServer && GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);
                    AI_UtilityFunctionRoutineComplete(false);
                }
                else if (IsServer || GameLogic.Instance.CurrentTurnClientId == NetworkManager.Singleton.LocalClientId)
                    GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);

                DiscardUtility();
            }
            catch (System.Exception e)
            {
                LogError($"{e}");
                LogError($"BREAK!");
            }
        }

        private async UniTaskVoid AI_UtilityFunction_Spyglass_RT(
            AcreCard _acreCard)
        {
            try
            {
                // Play cinematic.
                await AI_UseUtilityCinematic_RT();

                // Peer.
                UtilityFunction_Spyglass_ThirdPerson_RT(_acreCard).Forget();
            }
            catch(System.Exception e)
            {
                LogError($"{e}");
                LogError($"BREAK!");
            }
        }

        #endregion



        #region //* Utility: Water.

        private bool Validate_Water(AcreCard _acreCard, bool _log)
        {
            /////////////////////////
            // DEBUG               //
            if (!GameLogic.Instance.D_CL_RequireValidation)
            {
                if (_log) Log($"WARNING: Validation check was bypassed!");
                return true;
            }
            // DEBUG               //
            /////////////////////////

            if (utilityType != UtilityType.Water)
            {
                if (_log) LogError($"ERROR: \"Validate_Water()\" was called in a Utility that isn't a Water! This message should NOT appear.");
                return false;
            }

            if (GameLogic.Instance.OngoingDelivery)
            {
                if (_log) Log($"DENIED: Water cannot be used during delivery!");
                return false;
            }
            if (GameLogic.Instance.OngoingDoubleDownPrompt)
            {
                if (_log) Log($"DENIED: Cannot use utility during an ongoing DoubleDown Prompt!");
                return false;
            }
            if (!_acreCard.IsOnFire)
            {
                if (_log) Log($"DENIED: Card isn't on fire!");
                return false;
            }

            if (_acreCard.IsTowerCard)
            {
                if (_log) Log($"DENIED: Cannot use on Tower Card!");
                return false;
            }
            if (_acreCard.IsOpeningCard)
            {
                if (_log) Log($"DENIED: Cannot extinguish opening cards!");
                return false;
            }

            return true;
        }

        private void UtilityFunction_Water(AcreCard _acreCard)
        {
            UtilityFunction_Water_RT(_acreCard).Forget();
        }

        #endregion
    }
}
