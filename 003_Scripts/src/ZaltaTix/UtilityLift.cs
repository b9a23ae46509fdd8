/*
 * Moves a lift object between two stored local positions and records whether it is presenting an
 * item on its ShelfSlot. Call eases the lift from positionClosed to positionOpen and then plays a
 * bounce, and Dismiss does the reverse. Both run as cancellable UniTask routines that take their
 * tokens from the shared moveRoutineCts field, and each step calls
 * ShelfSlot.SyncStoredUtilityPosition so the stored item follows the lift. When Call is asked to
 * auto-dismiss, a coroutine waits for an item to appear, for the slot to open and for the item to
 * be taken, and then AutoDismiss closes the lift. isPresent, isCalling and
 * GameLogic.Instance.OngoingDelivery carry the lift's state across these routines.
 */
using System;
using System.Collections;
using BraleDor;
using Cysharp.Threading.Tasks;
using MyBox;
using UnityEngine;
using XtraOps;

namespace ZaltaTix
{
    /// <summary>
    /// Manages player interactions with the Utility Lift
    /// </summary>
    public class UtilityLift : MonoBehaviour, IForceInitialize
    {
        //IForceInitialize
        bool IForceInitialize.ForceInitialize => forceInitialize;
        /// <summary>
        /// Exposed through IForceInitialize.ForceInitialize and defaults to true.
        /// </summary>
        [Header("IForceInitialize"), SerializeField] private bool forceInitialize = true;

        //Header
        [Header("UtilityLift")]

        //Bools
        [SerializeField] bool isPresent;

        //Components
        [SerializeField] ShelfSlot shelfSlot;
        [SerializeField] GenericInteractable dismissButton;

        //Vector3s
        [SerializeField] Vector3 positionClosed;
        /// <summary>
        /// These are local-space targets: the movement routines write transform.localPosition and
        /// lerp between positionClosed and positionOpen.
        /// </summary>
        [SerializeField] Vector3 positionOpen;

        //Coroutines
        Coroutine moveRoutine;
#nullable enable
        /// <summary>
        /// Token source for the Call and Dismiss routines; UniTaskOps.ReplaceCTS replaces it before
        /// each new movement.
        /// </summary>
        private System.Threading.CancellationTokenSource? moveRoutineCts;
#nullable disable
        /// <summary>
        /// Set at the start of a Call and cleared when its bounce ends or when Dismiss runs. It
        /// lets Dismiss go ahead while a call is still in progress.
        /// </summary>
        private bool isCalling;

        //Floats
        [SerializeField] float speed = 0.125f;
        /// <summary>
        /// Length of one Call or Dismiss in seconds. Each one splits it into two phases of
        /// travelSec / 2, so the default of 1 gives 0.5 s of easing and 0.5 s of bounce.
        /// AutoDismiss_RT instead uses it as a step count together with speed.
        /// </summary>
        [SerializeField] float travelSec = 1f;
        
        //SFX Open/Close
        [Header("SFX"), SerializeField, Range(0f, 1f)] float sfxVolume = 0.5f;
        [SerializeField] bool bounceMovement;
        [SerializeField] AudioClip sfxOpen;
        [SerializeField] AudioClip sfxClose;
        //SFX Move
        [Header("SFX Move")]
        [SerializeField] AudioSFX sfxCall;
        /// <summary>
        /// sfxArrived plays when Call's easing phase ends, and only if it has a clip. sfxCall plays
        /// at the start of a Dismiss, and sfxDismissed plays when the Dismiss easing phase ends.
        /// </summary>
        [SerializeField] AudioSFX sfxArrived;
        [SerializeField] AudioSFX sfxDismissed;

        //Bounce
        [Header("Bounce Parameters")]
        [SerializeField] float bounce_elerpSteepness = 1f;
        /// <summary>
        /// These are passed to Ops.BounceCurve, whose result is the lerp fraction in the second
        /// phase of Call and Dismiss. bounce_elerpSteepness goes instead to Ops.ELerp in the first
        /// phase.
        /// </summary>
        [SerializeField] float bounce_freq;
        [SerializeField] float bounce_power = 1f;
        [SerializeField] float bounce_dampening;
        // Floating distance between the utility's default model position and the floor of the lift.
        [SerializeField]
        private float utilityFloatDistance = 0.33333334f;

        /// <summary>
        /// SetDarkInterior switches material slot 0 on mainRenderer between baseMat and darkMat and
        /// shows or hides falseWall to match.
        /// </summary>
        [Header("Materials")]
        [SerializeField, MustBeAssigned] Renderer mainRenderer;
        [SerializeField, MustBeAssigned] GameObject falseWall;
        [SerializeField, MustBeAssigned] Material baseMat;
        [SerializeField, MustBeAssigned] Material darkMat;

        //IForceInitialize
        bool IForceInitialize.Initialized { get; set; }
        void IForceInitialize.Init()
        {
            // Preloads the three AudioSFX used by the movement routines when the interface's Init
            // is called.
            sfxCall.TryPreload();
            sfxArrived.TryPreload();
            sfxDismissed.TryPreload();
        }

        //Property
        /// <summary>
        /// Returns if an object is currently on a platform. Managed exclusively by this script.
        /// </summary>
        public bool IsPresent => isPresent;

        public ShelfSlot ShelfSlot => shelfSlot;
        //GenericInteractable
        public GenericInteractable DismissButton => dismissButton;
        /// <summary>
        /// These setters and getters only store and return values; a new position takes effect at
        /// the next movement step that reads it.
        /// </summary>
        public void SetPositionClosed(Vector3 position)
        {
            positionClosed = position;
        }

        public Vector3 GetPositionClosed()
        {
            return positionClosed;
        }
        public void SetPositionOpen(Vector3 position)
        {
            positionOpen = position;
        }
        public Vector3 GetPositionOpen()
        {
            return positionOpen;
        }

        public float UtilityFloatDistance => utilityFloatDistance;

        public void SetDarkInterior(bool _enabled)
        {
            mainRenderer.SetMaterialAtIndex(_enabled ? darkMat : baseMat, 0);
            falseWall.SetActive( _enabled );
        }

        private void Start()
        {
            // Places the lift at positionClosed before any Call.
            transform.position = GetPositionClosed();
        }

        /// <summary>
        /// Renews the token source, allows fallback targeting on the GamepadNav, then starts
        /// CallBounce_RT without awaiting it.
        /// </summary>
        public void Call(bool _allowDismissButton, bool _allowAutoDismiss, bool _disableInputAfterDismissal)
        {
            UniTaskOps.ReplaceCTS(ref moveRoutineCts, this);
            TrySetControllerNavFallback(true);
            CallBounce_RT(_allowAutoDismiss, _disableInputAfterDismissal, moveRoutineCts.Token).Forget();
        }
        private async UniTaskVoid CallBounce_RT(bool _allowAutoDismiss, bool _disableInputAfterDismissal, System.Threading.CancellationToken _token)
        {
            try
            {
                // Set before any motion, so the delivery counts as ongoing for the whole call;
                // only the end of a dismiss or an auto-dismiss clears it.
                GameLogic.Instance.OngoingDelivery = true;
                isCalling = true;

                float duration = travelSec / 2f;

                // elapsed grows by the frame time after each step, so the loop ends on the first
                // check where elapsed reaches duration, and the last fraction it uses is below 1.
                for (float elapsed = 0f, a = 0f; elapsed < duration; elapsed += Time.deltaTime)
                {
                    // ELerp maps the linear progress elapsed / duration onto 0..1 with the given
                    // steepness; for example, 0.25 s into a 0.5 s phase the input is 0.5.
                    a = Ops.ELerp(0f, 1f, elapsed / duration, bounce_elerpSteepness);
                    transform.localPosition = Vector3.Lerp(positionClosed, positionOpen, a);
                    ShelfSlot.SyncStoredUtilityPosition();
                    // Each step waits one Update; if the yield returns true, the routine returns
                    // at once and leaves isCalling, isPresent and OngoingDelivery as they were.
                    if (await _token.Yield_SCT(PlayerLoopTiming.Update)) return;
                }
                if (sfxArrived.audioClip != null)
                    SFXSourcePool.Instance.SpawnSFX(transform.position, sfxArrived, false);

                //Bouncing
                for (float elapsed = 0f, a = 0f; elapsed < duration; elapsed += Time.deltaTime)
                {
                    // The BounceCurve value is used as the fraction from positionOpen back toward
                    // positionClosed, so a value of 0 means fully open.
                    a = Ops.BounceCurve(bounce_power, bounce_freq, bounce_dampening, elapsed / duration);
                    transform.localPosition = Vector3.Lerp(positionOpen, positionClosed, a);
                    ShelfSlot.SyncStoredUtilityPosition();
                    if (await _token.Yield_SCT(PlayerLoopTiming.Update)) return;
                }

                // Snaps to fully open, because the bounce loop's last fraction need not be 0.
                transform.localPosition = positionOpen;
                isPresent = true;
                isCalling = false;

                // The watcher for auto-dismiss starts only after the lift has fully arrived.
                if (_allowAutoDismiss) AwaitAutoDismiss(_disableInputAfterDismissal);
            }
            //Needed for reporting Awaiting exceptions.
            catch (Exception e)
            {
                DebugConsole.LogError<UtilityLift>($"{e}", null, true);
            }
        }
        public void Dismiss()
        {
            // Replaces the shared token source and turns off fallback targeting on the GamepadNav
            // before it starts the dismiss routine.
            UniTaskOps.ReplaceCTS(ref moveRoutineCts, this);
            TrySetControllerNavFallback(false);
            DismissBounce_RT(moveRoutineCts.Token).Forget();
        }
        private async UniTaskVoid DismissBounce_RT(System.Threading.CancellationToken _token)
        {
            try
            {
                // Returns unless the lift is up or still rising. The first step lerps from
                // positionOpen, so a lift stopped halfway through a call jumps to the open
                // position.
                if (!isPresent && !isCalling) return;
                isCalling = false;

                //Shutoff input so the player can't interact with anything while we dismiss the lift.
                NewPlayerController.Instance.SetInputState_None();

                SFXSourcePool.Instance.SpawnSFX(transform.position, sfxCall, false);

                float duration = travelSec / 2f;

                for (float elapsed = 0f, a = 0f; elapsed < duration; elapsed += Time.deltaTime)
                {
                    a = Ops.ELerp(0f, 1f, elapsed / duration, bounce_elerpSteepness);
                    transform.localPosition = Vector3.Lerp(positionOpen, positionClosed, a);
                    ShelfSlot.SyncStoredUtilityPosition();
                    // Yield_WhileAlive also receives this component, unlike the Yield_SCT calls in
                    // CallBounce_RT.
                    if (await _token.Yield_WhileAlive(this, PlayerLoopTiming.Update)) return;
                }

                SFXSourcePool.Instance.SpawnSFX(transform.position, sfxDismissed, false);

                for (float elapsed = 0f, a = 0f; elapsed < duration; elapsed += Time.deltaTime)
                {
                    a = Ops.BounceCurve(bounce_power, bounce_freq, bounce_dampening, elapsed / duration);
                    // Mirror of Call's bounce: a is the fraction from positionClosed toward
                    // positionOpen.
                    transform.localPosition = Vector3.Lerp(positionClosed, positionOpen, a);
                    ShelfSlot.SyncStoredUtilityPosition();
                    if (await _token.Yield_WhileAlive(this, PlayerLoopTiming.Update)) return;
                }

                transform.localPosition = positionClosed;
                isPresent = false;
                // Clears the delivery flag that CallBounce_RT set.
                GameLogic.Instance.OngoingDelivery = false;

                // Just in case there's an unwanted Utility pasted in the Utility Lift when the FPV is loaded.
                shelfSlot.TryDestroyStoredUtility();
            }
            //Needed for reporting Awaiting exceptions.
            catch (Exception e)
            {
                DebugConsole.LogError<UtilityLift>($"{e}", null, true);
            }
        }
        /// <summary>
        /// Handle for the watcher coroutine; starting a new watcher stops any previous one, so only
        /// one runs at a time.
        /// </summary>
        Coroutine awaitAutoDismissRoutine;
        void AwaitAutoDismiss(bool _disableInputAfterDismissal)
        {
            if (awaitAutoDismissRoutine != null) StopCoroutine(awaitAutoDismissRoutine);
            awaitAutoDismissRoutine = StartCoroutine(AwaitAutoDismiss_RT(_disableInputAfterDismissal));
        }
        IEnumerator AwaitAutoDismiss_RT(bool _disableInputAfterDismissal)
        {
            // Checks for up to 50 FixedUpdate steps for an item to appear in the slot. If none
            // appears, it logs an error and calls Debug.Break, which pauses play in the editor,
            // and then carries on.
            for (int waitMs = 0; waitMs < 50; waitMs++)
            {
                if (ShelfSlot.StoredUtility != null) break;
                yield return YieldOps.FixedUpdate;
            }
            if (ShelfSlot.StoredUtility == null)
            {
                DebugConsole.LogError<UtilityLift>("AwaitAutoDismiss_RT(): Waited for a Utility to spawn in the Lift but it's still empty!", gameObject, true);
                Debug.Break();
            }

            // Waits with no time limit until the slot reports IsAjar.
            while (!ShelfSlot.IsAjar)
            {
                yield return YieldOps.FixedUpdate;
            }

            // While the lift is open, restrict the gamepad navigation to the lift.
            TrySetControllerNavFallback(false);

            // Now, wait for the player to put the utility away.
            while (ShelfSlot.StoredUtility != null)
            {
                // Continues once StoredUtility becomes null, meaning the item has left the slot.
                yield return YieldOps.FixedUpdate;
            }

            AutoDismiss(_disableInputAfterDismissal);
        }

        public void AutoDismiss(bool _disableInputAfterDismissal)
        {
            // AutoDismiss tracks its own routine with the Coroutine field moveRoutine, not with
            // moveRoutineCts, so this routine and the token-based ones are managed separately.
            if (moveRoutine != null) StopCoroutine(moveRoutine);
            moveRoutine = StartCoroutine(AutoDismiss_RT(_disableInputAfterDismissal));
        }
        IEnumerator AutoDismiss_RT(bool _disableInputAfterDismissal)
        {
            //Punting the utility away.
            shelfSlot.TryDestroyStoredUtility();
            // Each pass moves the lift a fraction speed of its remaining distance toward
            // positionClosed, and the integer counter stops once it reaches travelSec. With the
            // defaults (1 and 0.125) that is one step of an eighth of the way, and the next line
            // then snaps the lift shut.
            for (int i = 0; i < travelSec; i++)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, positionClosed, speed);
                yield return YieldOps.FixedUpdate;
            }
            transform.localPosition = positionClosed;

            //Wait for the player to grab the utility before locking controls.
            while (Utility.HeldUtility != null) yield return YieldOps.FixedUpdate;

            //Lock controls.
            if (_disableInputAfterDismissal)
            {
                // Input is locked only when the caller asked for it, and only after
                // Utility.HeldUtility has become null.
                NewPlayerController.Instance.SetInputState_None();
            }
            isPresent = false;
            // isPresent and OngoingDelivery are cleared last, after the wait above.
            GameLogic.Instance.OngoingDelivery = false;
        }

        GamepadNav tryGetControllerNav_c;
        /// <summary>
        /// Caches the first GamepadNav found on this object or its children, inactive ones
        /// included. It returns false when none exists and searches again on the next call.
        /// </summary>
        bool TryGetControllerNav(out GamepadNav _result)
        {
            _result = null;
            if (tryGetControllerNav_c != null)
            {
                _result = tryGetControllerNav_c;
                return true;
            }

            _result = GetComponentInChildren<GamepadNav>(true);
            if (_result != null)
            {
                tryGetControllerNav_c = _result;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns false and changes nothing when no GamepadNav exists, so the callers also work on
        /// lifts that have none.
        /// </summary>
        bool TrySetControllerNavFallback(bool _allowFallback)
        {
            if (!TryGetControllerNav(out var controllerNav))
            {
                return false;
            }
            controllerNav.AllowFallbackTargeting = _allowFallback;
            return true;
        }
    }
}
