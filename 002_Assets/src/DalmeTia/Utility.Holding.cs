/*
 * Tracks the single Utility the local player holds, through the static HeldUtility, and keeps it
 * in front of the camera. TryHold claims the slot only when it is empty, then starts Hold_RT.
 * Hold_RT disables the collider and follows the camera's position and rotation every FixedUpdate
 * until HeldUtility changes, then re-enables the collider. DropThisUtility stops that coroutine,
 * clears the slot only if this utility holds it, and sets the collider as requested.
 */
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using XtraOps;
using System.Collections;
using BraleDor;

namespace DalmeTia
{
    public partial class Utility : NetworkBehaviour, IInteractable
    {
        /// <summary>
        /// Static, so all Utility instances share one held utility.
        /// </summary>
        public static Utility HeldUtility { get; private set; }
        public static void ClearHeldUtility()
        {
            HeldUtility = null;
        }

        public void SetThisAsHeldUtility()
        {
            HeldUtility = this;
        }

        [Temp]
        public static void SetHeldUtility(Utility _utility)
        {
            HeldUtility = _utility;
        }

        public void TryPickup()
        {
            TryHold();
        }

        private bool TryHold() 
        {
            // An already held utility is not replaced; the call logs an error and returns false,
            // so the current one must be dropped first.
            if (HeldUtility != null)
            {
                Debug.LogError("TryHold(): FAILED! " +
                    $"\nPlayer is already holding " +
                    $"\"{HeldUtility.UtilityType}\"", base.gameObject);
                return false;
            }

            SetThisAsHeldUtility();

            // Any earlier hold coroutine is stopped, so only one loop drives this transform.
            if (holdingCoroutine != null)
            {
                StopCoroutine(holdingCoroutine);
            }

            holdingCoroutine = StartCoroutine(Hold_RT());
            SfxPickup();

            try
            {
                // Exceptions from nav curation are only logged, so the pickup still completes and
                // the state becomes Hold.
                CurateAcreCardControllerNavs();
            }
            catch(System.Exception _e)
            {
                LogError(_e.Message);
            }

            this._state = UseState.Hold;
            return true;
        }

        private IEnumerator Hold_RT()
        {
            GetComponent<BoxCollider>().enabled = false;
            // The utility starts one camera-up unit below its target point and eases upward into
            // place over the first steps.
            transform.position = CameraController.Instance.transform.position + CameraController.Instance.transform.TransformDirection(PovLocalPosition) - CameraController.Instance.transform.up;

            // The loop ends once HeldUtility points elsewhere, including null. Stopping the
            // coroutine instead skips the collider line after the loop, which is why
            // DropThisUtility sets the collider itself.
            while (HeldUtility == this)
            {
                FollowCamera();
                FollowCameraRotation();
                yield return YieldOps.FixedUpdate;
            }

            GetComponent<BoxCollider>().enabled = true;
        }

        private void FollowCamera()
        {
            // Each step halves the distance to the target, so 1 unit away becomes 0.5. The result
            // is then passed with the target to ClampToRootPosition using 0.1.
            transform.position = Vector3.Lerp(transform.position,
                CameraController.Instance.transform.position + CameraController.Instance.transform.TransformDirection(PovLocalPosition), 0.5f);

            transform.position = OpsVector3.ClampToRootPosition(transform.position, 
                CameraController.Instance.transform.position + CameraController.Instance.transform.TransformDirection(PovLocalPosition), 
                0.1f);
        }

        private void FollowCameraRotation()
        {
            transform.rotation = CameraController.Instance.transform.rotation
                * Quaternion.Euler(PovRotation);
        }

        [Temp]
        private void TEMP_Hold_RT()
        {
            int playerIndex = GameLogic.Instance.GetClientPlayerNumber(NetworkManager.Singleton.LocalClientId) - 1;
            AIPlayer l_aip = GameLogic.Instance.AIPlayers[playerIndex];
            transform.position = l_aip.transform.position + l_aip.transform.TransformDirection(holdLocalPos);
        }

        public void DropThisUtility(bool _enableCollision = true)
        {
            // The held reference is read before clearing, so default navs are restored only if
            // this utility was the one held.
            Utility l_workingRef = HeldUtility;

            DecoupleUtility();

            if (HeldUtility == this)
            {
                ClearHeldUtility();
            }
            // The collider is set even when this utility was not held; the default true re-enables
            // it.
            GetComponent<BoxCollider>().enabled = _enableCollision;

            try
            {
                if (l_workingRef == this)
                {
                    CurateControllerNavs_Default();
                }
            }
            catch
            {

            }
        }

        private void DecoupleUtility()
        {
            if (holdingCoroutine != null)
            {
                StopCoroutine(holdingCoroutine);
            }
        }

        [ExecAllClients]
        private void DiscardHeldUtility(bool _initialInputState)
        {
            DiscardHeldUtility_RT(_initialInputState).Forget();
        }
    }
}
