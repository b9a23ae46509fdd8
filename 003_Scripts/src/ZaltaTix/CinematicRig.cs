using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using BraleDor;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using QuickOutline;
#endif
using XtraOps;
using MyBox;
using UnityEngine;
using UnityEngine.Animations;
using TimeSpan = System.TimeSpan;

namespace ZaltaTix
{
    [XtraOps.Outdated("SYNCED")]
    public class CinematicRig : MonoBehaviour
    { 
        // WARNING: Synced From: Assets\_NECROFORGE_PROJECT\CinematicRigs\CinematicRig.cs
        
        #region INSPECTOR READONLY FIELDS.

        [SerializeField] Transform root;
        [SerializeField] Transform head;
        [SerializeField] Transform handR;
        [SerializeField] Transform handL;
        [SerializeField] Animator animator;
        [SerializeField] GameObject[] props;
        
        [SerializeField][Header("Animation SFX")] AnimationClipSfxQueue_KVP[] animationClipSfxQueue_KVPs = Array.Empty<AnimationClipSfxQueue_KVP>();
        
        // Note: The KVPs are not simple strings because you can't implement ISerializationCallbackReceive.
        // To still be able to inspect these data, we convert each meta data KVP into its own native string,
        // which can be read both inside the inspector, or while the game is playing.
        [SerializeField] XtraOps.UDictionary<string, string> metaData = new XtraOps.UDictionary<string, string>();

        // DEBUG OPTIONS
        [SerializeField][Header("DEBUG OPTIONS:")] bool debugLog = true;
        
        #endregion
        #region PROPERTIES.

        public Transform Root => root;
        public Transform Head => head;
        public Transform HandR => handR;
        public Transform HandL => handL;
        public Animator Animator => animator;
        public GameObject[] Props => props;

        #endregion
        #region CONSTRAINT HELPERS (SPAWN /W SMOOTHING)
        
        
        public void ConstrainToHead(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            AddParentConstraint(Head.gameObject, _object, _positionOffset, _eulerAnglesOffset);
        }
        
        public void SmoothConstrainToHead(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf = 120, float _smoothTime = 1f)
        {
            StartCoroutine(SmoothConstrainToHead_RT(_object, _positionOffset, _eulerAnglesOffset, _durationf, _smoothTime));
        }
        
        IEnumerator SmoothConstrainToHead_RT(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf, float _smoothTime)
        {
            AddParentConstraint(Head.gameObject, _object, _positionOffset, _eulerAnglesOffset);
            
            // Get the parent constraint component
            ParentConstraint parentConstraint = _object.GetComponent<ParentConstraint>();

            if (parentConstraint == null)
                yield break; // Exit if no ParentConstraint is found
            
            // Set initial weight to 0
            parentConstraint.weight = 0f;
            
            // Gradually increase the weight over time
            for (int i = 0; i < _durationf; i++)
            {
                // Smoothly approach the target weight
                parentConstraint.weight = Mathf.Lerp(parentConstraint.weight, 1f, 0.2f); // Use your own formula here
                yield return new WaitForFixedUpdate(); // Wait for the next fixed update
            }

            // Ensure the final weight is 1 after the loop
            parentConstraint.weight = 1f;
        }

        
        public void ConstrainToHand(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            AddParentConstraint(HandR.gameObject, _object, _positionOffset, _eulerAnglesOffset);
        }
        
        public void SmoothConstrainToHand(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf = 120, float _smoothTime = 1f)
        {
            StartCoroutine(SmoothConstrainToHand_RT(_object, _positionOffset, _eulerAnglesOffset, _durationf, _smoothTime));
        }
        
        IEnumerator SmoothConstrainToHand_RT(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf, float _smoothTime)
        {
            AddParentConstraint(HandR.gameObject, _object, _positionOffset, _eulerAnglesOffset);
            
            // Get the parent constraint component
            ParentConstraint parentConstraint = _object.GetComponent<ParentConstraint>();

            if (parentConstraint == null)
                yield break; // Exit if no ParentConstraint is found
            
            // Set initial weight to 0
            parentConstraint.weight = 0f;
            
            // Gradually increase the weight over time
            for (int i = 0; i < _durationf; i++)
            {
                // Smoothly approach the target weight
                parentConstraint.weight = Mathf.Lerp(parentConstraint.weight, 1f, 0.2f); // Use your own formula here
                yield return new WaitForFixedUpdate(); // Wait for the next fixed update
            }

            // Ensure the final weight is 1 after the loop
            parentConstraint.weight = 1f;
        }
        
        
        public void ConstrainToHandL(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            AddParentConstraint(HandL.gameObject, _object, _positionOffset, _eulerAnglesOffset);
        }
        
        public void SmoothConstrainToHandL(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf = 120, float _smoothTime = 1f)
        {
            StartCoroutine(SmoothConstrainToHandL_RT(_object, _positionOffset, _eulerAnglesOffset, _durationf, _smoothTime));
        }
        
        IEnumerator SmoothConstrainToHandL_RT(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf, float _smoothTime)
        {
            AddParentConstraint(HandL.gameObject, _object, _positionOffset, _eulerAnglesOffset);
            
            // Get the parent constraint component
            ParentConstraint parentConstraint = _object.GetComponent<ParentConstraint>();

            if (parentConstraint == null)
                yield break; // Exit if no ParentConstraint is found
            
            // Set initial weight to 0
            parentConstraint.weight = 0f;
            
            // Gradually increase the weight over time
            for (int i = 0; i < _durationf; i++)
            {
                // Smoothly approach the target weight
                parentConstraint.weight = Mathf.Lerp(parentConstraint.weight, 1f, 0.2f); // Use your own formula here
                yield return new WaitForFixedUpdate(); // Wait for the next fixed update
            }

            // Ensure the final weight is 1 after the loop
            parentConstraint.weight = 1f;
        }
        #endregion
        #region ANIMATIONS, ANIMATION METADATA AND ANIMATION SFX.

        public List<string> AnimationNames => animationClipSfxQueue_KVPs.Select(x => x.key).ToList();
        public enum AnimationName { _idle = 0, _arson_0_gasoline = 4, _arson_AI_0_gasoline = 11 } // Indices into AnimationNames (player rig / AI rig).
        
        /// <summary>
        /// Plays an Animation With Attached Features (Like SFX).
        /// </summary>
        /// <param name="index"></param>
        public void PlayAnimation(int index)
        {
            // Play the animation.
            animator.Play(animationClipSfxQueue_KVPs[index].key, -1, 0);
            
            // Start animation queue coroutine.
            AwaitSFXQueue(index);
        }
        
        /// <summary>
        /// Returns TRUE if the animator has reached the end of the current animation clip.
        /// </summary>
        /// <param name="_layer"></param>
        /// <returns></returns>
        public bool IsCurrentClipFinished(int _layer = 0)
        {
            return animator.GetCurrentAnimatorStateInfo(_layer).normalizedTime >= 1.0f;
        }

        void AwaitSFXQueue(int _index)
        {
            StartCoroutine(AwaitSFXQueue_RT(_index));
        }
        
        /// <summary>
        /// Plays Animation SFX Queue based on Animator Frame.
        /// </summary>
        IEnumerator AwaitSFXQueue_RT(int _index)
        {
            AnimationClipSfxQueue_KVP animationClipSfxQueue_KVP = animationClipSfxQueue_KVPs[_index];
            string animationName = animationClipSfxQueue_KVP.key;
            AnimationClipSfxQueue[] currentAnimationSFXQueues = animationClipSfxQueue_KVP.value;
            
            int currentQueueIndex = 0;
            int timeout = 10;
            
            while (timeout > 0)
            {
                if (!Animator.IsCurrentStateName(animationName))
                {
                    timeout--;
                    yield return new WaitForFixedUpdate(); 
                    continue;
                }
                
                // If animation has finished or there are no more SFX in the queue, break out of the loop
                if (IsCurrentClipFinished() || (currentQueueIndex >= currentAnimationSFXQueues.Length)) 
                {
                    break; 
                }
                
                AnimationClipSfxQueue currentSFX = currentAnimationSFXQueues[currentQueueIndex];
                
                // Check if the current animation frame has reached or exceeded the queue frame for this SFX
                if (Animator.GetCurrentFrame() >= currentSFX.queueFrame)
                {
                    SFXSourcePool.Instance.SpawnSFX(
                        transform.position + currentSFX.localPosition,
                        currentSFX.sfx,
                        currentSFX.audioMixerGroup,
                        
#if OTHER_SIGNATURE_ARGS // Left out: SFXSourcePool.SpawnSFX has no such parameters.
                        dotSpatializeSFX: false,
                        parentToListener: false,
                        parentToAimTarget: false,
                        isUnimportant: false,
                        
                        forceRepool: true,
#endif
                        
                        priority: 128,
                        volume: currentSFX.volume,
                        pitch: currentSFX.pitch,
                        
                        panStereo: 0,
                        spatialBlend: currentSFX.spatialBlend, // Adjust this value as necessary
                        reverbZoneMix: 1,
                        dopplerLevel: 0.3333333f,
                         
                        spread: 0,
                        rolloffMode: AudioRolloffMode.Logarithmic,
                        minDistance: 1,
                        maxDistance: 500
                    );
                    
                    currentQueueIndex++;
                }
                else
                {
                    yield return null; // Wait until the current animation frame reaches the queue frame
                }
            }
            
            if (timeout < 1)
                Log("AwaitSFXQueue_RT(): Operation timed out.");
        }
        
        /// <summary>
        /// Queue, and play subsequent animation when current animation finishes.
        /// </summary>
        /// <param name="_index"></param>
        public void QueueAnimation(int _index)
        {
            StartCoroutine(QueueAnimation_RT(_index));
        }

        IEnumerator QueueAnimation_RT(int _index)
        {
            while (!IsCurrentClipFinished())
            {
                yield return null;
            }
            
            PlayAnimation(_index);
        }
        
        public async UniTask PlayAnimation_AwaitStart_Async(int _index, float _timeoutSec = 0.5f)
        {
            try
            {
                float animatorRecordedTime = animator.GetActualTime();
                string animatorRecordedName = animator.GetCurrentClipName();
            
                PlayAnimation(_index);
            
                for (int i = 0; i < _timeoutSec * 60f; i++)
                {
                    if (animator.GetActualTime() < animatorRecordedTime) return;
                
                    // Wait for the next 1/60th of a second.
                    await UniTask.Delay(TimeSpan.FromSeconds(1f / 60f), ignoreTimeScale: false);
                }
            
                throw new Exception($"PlayAnimation_AwaitStart_Async(): Animation call timed out!\n" +
                                    $" *Animator Recorded Time: {animatorRecordedTime}\n" +
                                    $" *Animator Current Time: {animator.GetActualTime()}\n" +
                                    $"*Was waiting for animation time to restart, but it never happened?\n" +
                                    $" *Animator Recorded Name: \"{animatorRecordedName}\"\n" +
                                    $" *Animator Current Name: \"{animator.GetCurrentClipName()}\"\n"
                    );
            } 
            catch(Exception e) 
            {
                DebugConsole.LogError<CinematicRig>($"{e}");
            } 
        }
        
        
        public async UniTask PlayAnimation_AwaitFinish_Async(int _index)
        {
            try
            {
                await PlayAnimation_AwaitStart_Async(_index);
                
                // YIELD ONE FRAME FOR INTERPOLATION SAKE.
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                
                float clipDuration = animator.GetCurrentAnimatorStateInfo(0).length;
                
                // YIELD WAIT FOR PLAYBACK TO FINISH.
                await UniTask.WaitForSeconds(clipDuration, ignoreTimeScale: false, PlayerLoopTiming.FixedUpdate);

                // SAFEGUARD SLICE.
                for (int i = 0; i < clipDuration * 50f; i++)
                {
                    if (IsCurrentClipFinished()) return;
                    
                    // Wait for the next frame
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                
                DebugConsole.LogWarning<CinematicRig>(
                    $"[WARNING] NetPlayAnimation_AwaitFinish_Async(): Timed out while waiting for animation to finish: " +
                    $"{AnimationNames.ElementAt_Catch(_index).QtClrd("#FF5A5A")}");
            }
            catch(Exception e)
            {
                DebugConsole.LogError<CinematicRig>($"{e}"); 
            }
        }

        public AnimationClipSfxQueue_KVP[] AnimationClipSfxQueue_KVPs => animationClipSfxQueue_KVPs;

        void AnimationClipMetaDataParse(AnimationClipSfxQueue_KVP _animationClipSfxQueue_KVP, int _index)
        {
        }
        
        public bool TryGetMetaData(string _key, out string _result)
        {
            _result = string.Empty;
            
            if(!metaData.ContainsKey(_key))
            {
                Debug.LogError($"TryGetMetaData({_key}): Not Found!", gameObject);
                return false;
            }
            
            metaData.TryGetValue(_key, out _result);
            
            return true;
        }
        
        public bool TryGetMetaData(string _key, out int _result)
        {
            _result = -1;
            string result;
            
            if (!TryGetMetaData(_key, out result))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not get \"{_key}\".", gameObject);
                return false;
            } else if(!StrOps.TryParseInt(result, out _result))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not parse\"{_key}\": \"{result}\"", gameObject);
                return false;
            }
            
            return true;

        }
        
        public bool TryGetMetaData(string _key, out float _result)
        {
            _result = -1f;
            string result;
            
            if (!TryGetMetaData(_key, out result))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not get \"{_key}\".", gameObject);
                return false;
            } else if(!StrOps.TryParseFloat(result, out _result))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not parse\"{_key}\": \"{result}\"", gameObject);
                return false;
            }
            
            return true;

        }
        
        public bool TryGetMetaData(string _key, out Vector3 _result)
        {
            _result = Vector3.zero;
            string result;
            
            if (!TryGetMetaData(_key, out result))
            {
                Debug.LogError($"TryGetMetaData_Vector3(): Could not get \"{_key}\".", gameObject);
                return false;
            } else if(!OpsVector3.TryParseVector3(result, out _result))
            {
                Debug.LogError($"TryGetMetaData_Vector3(): Could not parse\"{_key}\": \"{result}\"", gameObject);
                return false;
            }
            
            return true;
        }
        
        public UDictionary<string, string> MetaData => metaData;
        

        #endregion
        #region EDITOR OPS.
        
        void OnValidate()
        {
            // Rebuild Cache for UI Editor Visualizations.
            metaData.RebuildCache_EDITOR();
        }
        #endregion
        
        #region PARENT CONSTRAINT POSITION HELPER FUNCTIONS.

        void AddParentConstraint(GameObject _parentObject, GameObject _childObject, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            // Create and configure the new source
            ConstraintSource newSource = new ConstraintSource
            {
                sourceTransform = _parentObject.transform,
                weight = 1.0f
            };
        
            // Get or add the ParentConstraint component
            ParentConstraint parentConstraint = _childObject.GetComponent<ParentConstraint>();
            if (parentConstraint == null)
            {
                parentConstraint = _childObject.AddComponent<ParentConstraint>();
            }
            else
            {
                // Remove existing sources to clear any references to old parents
                for (int i = parentConstraint.sourceCount - 1; i >= 0; i--)
                {
                    parentConstraint.RemoveSource(i);
                }
            
                // Reset the resting position and rotation as needed
                parentConstraint.translationAtRest = _childObject.transform.position; // Optional: Reset to original position after removing sources
                parentConstraint.rotationAtRest = _childObject.transform.eulerAngles;  // Optional: Reset to original rotation after removing sources
            }
        
            // Add the new source to the ParentConstraint
            parentConstraint.AddSource(newSource);
            
            // Enable the constraint
            parentConstraint.constraintActive = true;
        
            // Set the positional offset if needed
            if (_positionOffset != Vector3.zero)
            {
                parentConstraint.SetTranslationOffset(0, _positionOffset);
            }
            
            // Set the rotational offset if needed
            if (_eulerAnglesOffset != Vector3.zero)
            {
                parentConstraint.SetRotationOffset(0, _eulerAnglesOffset);
            }
        }
        
        public void ClearParentConstraintSources(GameObject _childObject, bool _keepTransform = true)
        {
            // Get the ParentConstraint component from the child object
            ParentConstraint parentConstraint = _childObject.GetComponent<ParentConstraint>();

            // If no ParentConstraint exists, exit the function
            if (parentConstraint == null)
            {
                return;
            }
            
            // Remove all sources from the ParentConstraint
            for (int i = parentConstraint.sourceCount - 1; i >= 0; i--)
            {
                parentConstraint.RemoveSource(i);
            }

            // Deactivate the constraint so the object stays where it currently is
            if (_keepTransform)
            {
                parentConstraint.constraintActive = false;
            }
        }

        #endregion
        
        void Log(string _message, GameObject _context = null)
        { 
            if(!debugLog) return;
            
            // [TECH.DEBUG] 17-07-2023
            DebugConsole.Log(GetType(), _message, _context ?? gameObject, 
                true, false, true);
        }
    }
}
