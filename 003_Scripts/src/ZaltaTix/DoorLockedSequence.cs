/*
 * Plays a locked-door reaction on a door handle. DoorLocked_Sequence turns off player input, turns
 * the camera toward the handle and waits, then runs the jostle. After the jostle it looks away,
 * waits again and turns input back on. TurnHandle runs separately: it plays the open sound and
 * rotates the handle along an eased curve. Both motions add an offset along axisInfluence to the
 * handle's starting angles.
 */
using System.Collections;
using UnityEngine;
using XtraOps;

namespace ZaltaTix
{
    public class DoorLockedSequence : MonoBehaviour
    {
        // Door locked sequence
        [Header("DoorLocked Sequence")] [SerializeField]
        private GameObject doorHandleRef;
        [SerializeField] Vector3 _lookFromLocalPoint;
        [SerializeField] private AudioSFX sfxDoorLocked;

        [Header("JostleHandle Parameters")] [SerializeField]
        private float dropHeight;
        [SerializeField] private float freq;
        [SerializeField] private float dampening;
        [SerializeField] private Vector3 axisInfluence;
        
        [Header("TurnHandle Parameters")] [SerializeField]
        private AudioSFX sfxDoorOpen;
        [SerializeField] private float t_startValue;
        [SerializeField] private float t_endValue;
        [SerializeField] private float t_duration = 60;
        [SerializeField] private float t_steepness = 2;

        public void DoorLocked_Sequence()
        {
            StartCoroutine(DoorLocked_Sequence_RT());
        }

        IEnumerator DoorLocked_Sequence_RT()
        {
            // Input stays off for the whole sequence and is only turned back on in the last step.
            NewPlayerController.Instance.SetInputState_None();
            NewPlayerController.Instance.LookAtPoint
            (
                doorHandleRef.transform.position, 
                doorHandleRef.transform.position + _lookFromLocalPoint, 
                70
            );  
            
            // Waits the configured number of physics ticks so the camera look can settle before
            // the handle moves.
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                yield return new WaitForFixedUpdate();
            
            // Yielding the Coroutine returned by JostleHandle makes this sequence pause until the
            // jostle has finished.
            yield return JostleHandle();
            
            NewPlayerController.Instance.LookAtExit();
            
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                yield return new WaitForFixedUpdate();
            
            NewPlayerController.Instance.SetInputState_All();
        }
        
        

        public Coroutine JostleHandle()
        {
            return StartCoroutine(JostleHandle_RT());
        }
        
        IEnumerator JostleHandle_RT()
        {
            // The starting angles are captured once, and each step adds its offset to them rather
            // than to the current angles, so the offsets never build up.
            Vector3 handleInitialRot = doorHandleRef.transform.eulerAngles;

            // --------------------

            SFXSourcePool.Instance.SpawnSFX(doorHandleRef.transform.position,
                sfxDoorLocked,
                false,
                false,
                false,
                false,

                false,

                128,
                0f,
                0.3333333f,
                0f,

                AudioRolloffMode.Logarithmic,
                1,
                500
            );
            
            NewPlayerController.Instance.SFX_Deny();

            // Simulate rubber band sound over duration.
            float duration = 1.2f;
            float elapsed = 0f;
            float calc = 0f;

            // Progress runs from 0 toward 1 over 1.2 seconds of scaled time; at 0.6 s elapsed,
            // calc is 0.5. The loop yields before adding deltaTime, so the first frame uses calc
            // 0.
            while (elapsed < duration)
            {
                calc = Mathf.Lerp(0, 1, elapsed / duration);
                
                float result = Ops.RubberBandCurve(dropHeight, freq, dampening, calc);
                
                // TransformDirection turns axisInfluence from this object's local space into world
                // space, which applies only rotation, before it is scaled by the curve value.
                doorHandleRef.transform.eulerAngles = handleInitialRot + (transform.TransformDirection(axisInfluence) * result);
                
                yield return null;
                elapsed += Time.deltaTime;
            }
            
            // Puts the handle back at the exact starting angles once the timed loop ends.
            doorHandleRef.transform.eulerAngles = handleInitialRot;
        }

        public void TurnHandle()
        {
            StartCoroutine(TurnHandle_RT());
        }
        
        IEnumerator TurnHandle_RT()
        {
            Vector3 handleInitialRot = doorHandleRef.transform.eulerAngles;

            // --------------------
            SFXSourcePool.Instance.SpawnSFX(doorHandleRef.transform.position, 
                sfxDoorOpen,
                false,
                false,
                false,
                false,

                false,

                128,
                0f,
                0.3333333f,
                0f,

                AudioRolloffMode.Logarithmic,
                1,
                500
            );

            // --------------------
            
            // Rotate handle.
            for (int i = 0; i < t_duration; i++)
            {
                // The clamp keeps the divisor at 1 or more. With t_duration 60, progress goes from
                // 0 to 1 in steps of 1/59.
                float result = Ops.ELerpN(t_startValue, t_endValue, i / Mathf.Clamp(t_duration - 1, 1, t_duration), t_steepness);
                
                doorHandleRef.transform.eulerAngles = handleInitialRot + (transform.TransformDirection(axisInfluence) * result);
                
                yield return new WaitForFixedUpdate();
            }
            
            // Keeps the coroutine running for 60 more fixed steps and leaves the handle at its
            // last rotated angle.
            for (int i = 0; i < 60; i++)
            {
                yield return new WaitForFixedUpdate();
            }
            
        }
    }
}
