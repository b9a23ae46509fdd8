/*
 * Holds the Arson branch of Utility. Validate_Arson decides whether a chosen AcreCard may be set
 * on fire. UtilityFunction_Arson starts an async routine that first loads the card type for every
 * connected client, then hands off to the third-person Arson routine, passing through the AI use
 * cinematic when the current player is an AI. These routines are started with Forget(), so each
 * one catches and logs its own exceptions instead of passing them to the caller.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using XtraOps;
using BraleDor;
using Unity.Netcode;

namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        //############
        //# FUNCTION #
        //############

        private bool Validate_Arson(AcreCard _acreCard, bool _log)
        {
            // When the validation flag is off, every check below is skipped and the card is
            // accepted whatever its state.
            if (GameLogic.Instance.D_CL_RequireValidation == false)
            {
                if (_log) { Log("WARNING: Validation check was bypassed!"); }
                return true;
            }

            // Calling this on a utility of another type returns false and logs an error; it does
            // not throw.
            if (utilityType != UtilityType.Arson)
            {
                if (_log) { LogError($"ERROR: \"Validate_Arson()\" was called in a Utility that isn't an Arson! This message should NOT appear."); }
                return false;
            }

            // The checks run in order and the first one that fails decides the result. _log only
            // controls whether the reason is printed, so the returned value is the same either
            // way.
            if (GameLogic.Instance.OngoingDelivery)
            {
                if (_log) { Log("DENIED: Cannot use Arson during a delivery!"); }
                return false;
            }

            if (_acreCard.IsOnFire)
            {
                if (_log) { Log("DENIED: Card is already on fire!"); }
                return false;
            }

            if (_acreCard.IsTowerCard)
            {
                if (_log) { Log("DENIED: Cannot use on Tower Card!"); }
                return false;
            }
            if (_acreCard.IsInGraveyard)
            {
                if (_log) { Log("DENIED: Cannot use on Graveyard Card!"); }
                return false;
            }

            if (GameLogic.Instance.OngoingDoubleDownPrompt)
            {
                if (_log) { Log("DENIED: Cannot use utility during an ongoing DoubleDown Prompt!"); }
                return false;
            }

            return true;
        }

        private void UtilityFunction_Arson(AcreCard _acreCard)
        {
            // Forget() starts the routine without awaiting it, so this method returns before the
            // load and the cinematic finish.
            UtilityFunction_Arson_RT(_acreCard).Forget();
        }

        private async UniTaskVoid UtilityFunction_Arson_RT(AcreCard _acreCard)
        {
            try
            {
                // The card-type load for all connected client ids is awaited first, so no branch
                // below starts until it completes.
                await LoadCardType(_acreCard, NetworkCustomUtilities.Instance.ConnectedClientIds.ToArray());

                if (GameLogic.Instance.IsCurrentPlayerAIPlayer())
                {
                    // On an AI turn, the AI use cinematic plays before the third-person routine.
                    // The return stops that routine from also being started below.
                    AI_UtilityFunction_Arson_RT(_acreCard).Forget();
                    return;
                }

                if(GameLogic.Instance.CurrentTurnClientId != GameLogic.Instance.LocalClientId)
                {
                    UtilityFunction_Arson_ThirdPerson_RT(_acreCard).Forget();
                    return;
                }

                UtilityFunction_Arson_ThirdPerson_RT(_acreCard).Forget();
            }
            catch (Exception _e)
            {
                LogError($"{_e}");
                LogError($"BREAK!");
            }
        }

        private async UniTaskVoid AI_UtilityFunction_Arson_RT(AcreCard _acreCard)
        {
            try
            {
                // Awaited so the third-person Arson routine starts only after the AI use cinematic
                // ends.
                await AI_UseUtilityCinematic_RT();
                UtilityFunction_Arson_ThirdPerson_RT(_acreCard).Forget();
            }
            catch (Exception _e)
            {
                LogError($"{_e}");
                LogError($"BREAK!");
            }
        }
    }
}
