/*
 * Drives a networked character rig for cinematic scenes. It fades the rig's materials by camera
 * distance, attaches objects to the head or hand bones through ParentConstraint components, and
 * plays animator states chosen by index into a serialized clip table. Playing a state also starts
 * coroutines that poll the animator's state name and current frame, firing sound cues and
 * playables when their frames are reached. Async wrappers, either local or sent from server to
 * clients by RPC, wait until the animator's time restarts or the clip ends. String metadata can be
 * read with typed parsing, and console commands fetch Steam avatar images onto a mask renderer or
 * a shirt decal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;
using BraleDor;
using MyBox;
using Debug = UnityEngine.Debug;
using Animations = UnityEngine.Animations;

using static XtraOps.StrOps;
using static XtraOps.AnimatorOps;
using static XtraOps.NetworkOps;
using static XtraOps.UniTaskOps;
using static XtraOps.OpsVector3;
using static BraleDor.CommandManager;
using static LorvotiaSteamUtils;
using XtraOps;
using static XtraOps.CollectionOps;
using UnityEngine.Rendering.Universal;

namespace DalmeTia
{

    /// <summary>
    /// Shared mutable state is lastPlayedIndex, set by PlayAnimation and read by the interrupt
    /// overload, plus the coroutine and token-source fields that let a new queue or fade request
    /// stop the one before it.
    /// </summary>
    public class CinematicRig : NetworkBehaviour
    {
        /// <summary>
        /// The renderers whose materials the parameterless HandleModelFading overload switches
        /// between opaque and transparent.
        /// </summary>
        [SerializeField] Renderer[] renderers = Array.Empty<Renderer>();
        public Transform Root => root;
        public Transform Head => head;
        public Transform HandR => handR;
        public Transform HandL => handL;
        public Animator Animator => animator;
        public Transform PlayerSeatPOV => playerSeatPOV;
        public Transform PlayerPOVCrigPoint => playerPOVCrigPoint;

        CancellationToken ctod;
        public CancellationToken CTOD => ctod;

        [SerializeField] Transform root;
        [SerializeField] Transform head;
        [SerializeField] Transform handR;
        [SerializeField] Transform handL;
        [SerializeField] Animator animator;
        [SerializeField] Transform playerSeatPOV;
        [SerializeField] Transform playerPOVCrigPoint;

        /// <summary>
        /// Alpha 1 switches every non-opaque material back to an opaque setup; any other alpha
        /// writes that alpha and makes sure the material uses a transparent blend. Both the
        /// built-in Standard shader properties (_Mode, blend keywords) and the URP ones (_Surface,
        /// _SURFACE_TYPE_TRANSPARENT) are set, so either shader family reacts.
        /// </summary>
        void HandleModelFading(Renderer _renderer, float _alphaArg = 1f)
        {
            if (_renderer == null)
            {
                throw new Exception("_renderer argument was null!");
            }
            // Renderer.materials hands back this renderer's own material instances, so edits
            // affect only this renderer and not the shared assets.
            Material[] _rendererMats = _renderer.materials;
            Color prev;
            // The equality test is exact, so 0.999 takes the transparent path and only a true 1
            // restores opacity.
            if (_alphaArg == 1f)
            {
                foreach (var item in _rendererMats)
                {
                    // A queue of 2000 marks a material that has already been restored, so it is
                    // skipped and its settings are not written every frame.
                    if (item.renderQueue == 2000) // RenderQueue.Geometry
                    {
                        continue;
                    }
                    prev = new Color(item.color.r, item.color.g, item.color.b, 1f);
                    item.SetColor("_Color", prev);
                    if (item.HasProperty("_Color"))
                    {
                        item.color = prev;
                    }
                    // Opaque setup: source One and destination Zero replace the pixel, depth
                    // writes turn back on, and the queue returns to 2000, which is the value the
                    // check above looks for.
                    item.SetFloat("_Mode", 0);
                    item.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                    item.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                    item.SetInt("_ZWrite", 1);
                    item.EnableKeyword("_ALPHATEST_ON");
                    item.DisableKeyword("_ALPHABLEND_ON");
                    item.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    item.SetInt("_Surface", 0);
                    item.DisableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    item.renderQueue = 2000;
                }
                return;
            }

            // Color and the alpha-test keyword are written on every call, but the blend setup
            // below runs only once per material, until the queue reaches 3000.
            foreach (var item in _rendererMats)
            {
                prev = new Color(item.color.r, item.color.g, item.color.b, _alphaArg);
                item.SetColor("_Color", prev);
                if (item.HasProperty("_Color"))
                {
                    item.color = prev;
                }
                // Alpha test is on only at exactly 0 alpha; for example, InverseLerp clamps a
                // camera inside the near distance to 0, which turns it on.
                if (_alphaArg > 0.0f)
                {
                    item.DisableKeyword("_ALPHATEST_ON");
                }
                else
                {
                    item.EnableKeyword("_ALPHATEST_ON");
                }
                // A material already in the transparent queue has its blend state set, so the rest
                // is skipped.
                if (item.renderQueue == 3000) // RenderQueue.Transparent
                {
                    continue;
                }

                // Transparent setup: SrcAlpha and OneMinusSrcAlpha blending with depth writes off,
                // queue 3000, which is what the skip check above tests.
                item.SetFloat("_Mode", 2f);
                item.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                item.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                item.SetInt("_ZWrite", 0);
                item.EnableKeyword("_ALPHABLEND_ON");
                item.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                item.SetInt("_Surface", 1);
                item.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                item.renderQueue = 3000;
            }
        }

        /// <summary>
        /// A null entry throws in the single-renderer overload and stops the loop, so renderers
        /// after it are left unchanged.
        /// </summary>
        void HandleModelFading(Renderer[] _renderers, float _alphaArg = 1f)
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                HandleModelFading(_renderers[i], _alphaArg);
            }
        }

        /// <summary>
        /// Applies the alpha to the serialized renderers array; the proximity fade loop calls this
        /// once per frame.
        /// </summary>
        public void HandleModelFading(float _alphaArg = 1f)
        {
            HandleModelFading(renderers, _alphaArg);
        }

        CancellationTokenSource fadeAvatarRT_cts;
        /// <summary>
        /// The second and third arguments reach the loop as the far and near distances of the fade,
        /// not as alpha values; dur is its length in seconds.
        /// </summary>
        public void FadeAvatarByProximity(float dur, float maxAlpha, float minAlpha)
        {
            // Cancelling and disposing the previous source stops any running fade loop, so only
            // one loop writes alpha at a time.
            fadeAvatarRT_cts?.Cancel();
            fadeAvatarRT_cts?.Dispose();
            fadeAvatarRT_cts = new();
            // Ties the token to this component's destruction, so the loop ends if the rig is
            // destroyed mid-fade.
            fadeAvatarRT_cts.RegisterRaiseCancelOnDestroy(this);
            FadeAvatarByProximity_RT(dur, maxAlpha, minAlpha, fadeAvatarRT_cts.Token).Forget();
        }

        /// <summary>
        /// Each frame it maps the camera-to-head distance onto 0..1 and applies it as alpha, until
        /// _sec seconds of deltaTime have passed, the token cancels, or the camera's proximity-fade
        /// flag turns off.
        /// </summary>
        async UniTaskVoid FadeAvatarByProximity_RT(float _sec, float _maxDistance, float _minDistance, CancellationToken _token)
        {
            try
            {
                Transform CrigHead = Head;
                float fadeAmount = 0f; // fade-value for this moment in time.
                float elapsed = 0f;
                while (elapsed < _sec)
                {
                    // Distance is taken from the camera controller's transform to the head bone,
                    // not to the rig root.
                    float dist = OpsVector3.DistanceTo(CameraController.Instance.transform.position, CrigHead.position);
                    // InverseLerp clamps: with near 1 and far 3, a distance of 2 gives 0.5 alpha,
                    // 0.5 or less gives 0, and 4 gives 1.
                    fadeAmount = Mathf.InverseLerp(_minDistance, _maxDistance, dist);
                    HandleModelFading(fadeAmount);
                    // A true result from the yield ends the loop at once, without the final
                    // rounding pass.
                    if (await _token.Yield_SCT(PlayerLoopTiming.Update))
                    {
                        return;
                    }
                    // Turning the camera's flag off leaves the rig at whatever partial alpha the
                    // last frame set.
                    if (!CameraController.Instance.FadeAvatarsByProx)
                    {
                        return;
                    }
                    // Time is added after the yield, so the frame count depends on frame rate
                    // while the total stays near _sec seconds.
                    elapsed += Time.deltaTime;
                }
                // One last assurance next frame.
                HandleModelFading(fadeAmount.RoundToInt());
            }
            catch (Exception e)
            {
                // Exceptions are logged rather than rethrown, and LogError writes nothing unless
                // the dev console is enabled.
                LogError($"{e}");
                LogError("BREAK!");
            }
        }
        #region Props
        /// <summary>
        /// Prop objects assigned in the inspector and exposed as is through Props.
        /// </summary>
        [SerializeField] GameObject[] props;
        public GameObject[] Props => props;
        #endregion
        #region ParentConstraints

        /// <summary>
        /// Attach a GameObject to the head bone.
        /// </summary>
        /// <param name="_object"></param>
        /// <param name="_positionOffset"></param>
        /// <param name="_eulerAnglesOffset"></param>
        public void ConstrainToHead(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            AddParentConstraint(head.gameObject, _object, _positionOffset, _eulerAnglesOffset);
        }

        /// <summary>
        /// Attach a GameObject to the head bone, with some weight.
        /// </summary>
        /// <param name="_object"></param>
        /// <param name="_positionOffset"></param>
        /// <param name="_eulerAnglesOffset"></param>
        public void SmoothConstrainToHead(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf = 120, float _smoothTime = 1f)
        {
            StartCoroutine(SmoothConstrainToHead_RT(_object, _positionOffset, _eulerAnglesOffset, _durationf, _smoothTime));
        }

        /// <summary>
        /// Attaches _object to the head with a constraint weight that starts at 0 and eases toward
        /// 1 over _durationf fixed-update steps.
        /// </summary>
        IEnumerator SmoothConstrainToHead_RT(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf, float _smoothTime)
        {
            AddParentConstraint(head.gameObject, _object, _positionOffset, _eulerAnglesOffset);
            Animations.ParentConstraint parentConstraint = _object.GetComponent<Animations.ParentConstraint>();
            if (parentConstraint == null)
            {
                yield break;
            }
            // Resets the weight that AddParentConstraint left at its default, so the object starts
            // from its own pose instead of snapping to the bone.
            parentConstraint.weight = 0f;

            // Each step moves the weight 20% of the way to 1, so after n steps it is 1 − 0.8^n:
            // about 0.67 after 5, 0.89 after 10, and within rounding of 1 long before 120.
            for (int i = 0; i < _durationf; i++)
            {
                parentConstraint.weight = Mathf.Lerp(parentConstraint.weight, 1f, 0.2f);
                yield return new WaitForFixedUpdate();
            }
            // Forces exactly 1 at the end, since the geometric approach never reaches it; with
            // _durationf 0 this jumps straight to 1.
            parentConstraint.weight = 1f;
        }

        /// <summary>
        /// Attach a GameObject to the hand bone.
        /// </summary>
        /// <param name="_object"></param>
        /// <param name="_positionOffset"></param>
        /// <param name="_eulerAnglesOffset"></param>
        public void ConstrainToHand(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            AddParentConstraint(handR.gameObject, _object, _positionOffset, _eulerAnglesOffset);
        }

        /// <summary>
        /// Attach a GameObject to the hand bone, with some weight.
        /// </summary>
        /// <param name="_object"></param>
        /// <param name="_positionOffset"></param>
        /// <param name="_eulerAnglesOffset"></param>
        public void SmoothConstrainToHand(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf = 120, float _smoothTime = 1f)
        {
            StartCoroutine(SmoothConstrainToHand_RT(_object, _positionOffset, _eulerAnglesOffset, _durationf, _smoothTime));
        }

        /// <summary>
        /// Same weight ramp as the head version, applied to the right-hand bone.
        /// </summary>
        IEnumerator SmoothConstrainToHand_RT(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf, float _smoothTime)
        {
            AddParentConstraint(handR.gameObject, _object, _positionOffset, _eulerAnglesOffset);
            Animations.ParentConstraint parentConstraint = _object.GetComponent<Animations.ParentConstraint>();
            if (parentConstraint == null)
            {
                yield break;
            }
            parentConstraint.weight = 0f;

            for (int i = 0; i < _durationf; i++)
            {
                parentConstraint.weight = Mathf.Lerp(parentConstraint.weight, 1f, 0.2f);
                yield return new WaitForFixedUpdate();
            }
            parentConstraint.weight = 1f;
        }

        /// <summary>
        /// Attach a GameObject to the left hand bone.
        /// </summary>
        /// <param name="_object"></param>
        /// <param name="_positionOffset"></param>
        /// <param name="_eulerAnglesOffset"></param>
        public void ConstrainToHandL(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            AddParentConstraint(handL.gameObject, _object, _positionOffset, _eulerAnglesOffset);
        }

        /// <summary>
        /// Attach a GameObject to the left hand bone, with some weight.
        /// </summary>
        /// <param name="_object"></param>
        /// <param name="_positionOffset"></param>
        /// <param name="_eulerAnglesOffset"></param>
        public void SmoothConstrainToHandL(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf = 120, float _smoothTime = 1f)
        {
            StartCoroutine(SmoothConstrainToHandL_RT(_object, _positionOffset, _eulerAnglesOffset, _durationf, _smoothTime));
        }

        /// <summary>
        /// Same weight ramp as the head version, applied to the left-hand bone.
        /// </summary>
        IEnumerator SmoothConstrainToHandL_RT(GameObject _object, Vector3 _positionOffset, Vector3 _eulerAnglesOffset, int _durationf, float _smoothTime)
        {
            AddParentConstraint(handL.gameObject, _object, _positionOffset, _eulerAnglesOffset);
            Animations.ParentConstraint parentConstraint = _object.GetComponent<Animations.ParentConstraint>();
            if (parentConstraint == null)
            {
                yield break;
            }
            parentConstraint.weight = 0f;

            for (int i = 0; i < _durationf; i++)
            {
                parentConstraint.weight = Mathf.Lerp(parentConstraint.weight, 1f, 0.2f);
                yield return new WaitForFixedUpdate();
            }
            parentConstraint.weight = 1f;
        }
        #endregion
        #region Animation_SFX
        [Header("Animation SFX")]
        [SerializeField] AnimationClipSfxQueue_KVP[] animationClipSfxQueue_KVPs = Array.Empty<AnimationClipSfxQueue_KVP>();

        /// <summary>
        /// Layer −1 plays the named state on the first layer that has it, and normalized time 0
        /// restarts the state even when it is already playing.
        /// </summary>
        public void PlayAnimation(int index)
        {
            animator.Play(animationClipSfxQueue_KVPs[index].key, -1, 0f);
            // Recorded before the cue coroutines start; the interrupt overload of
            // QueueAnimation_AwaitStart_Async compares against it.
            lastPlayedIndex = index;
            // Cue watchers are matched by the clip key string, so a table entry whose key differs
            // from the animator state name never fires.
            AwaitSFXQueue(index);
            AwaitPlayableQueue(animationClipSfxQueue_KVPs[index].key);
        }

        /// <summary>
        /// Builds a new list on each access, in the same order as the table, so a list index equals
        /// a PlayAnimation index.
        /// </summary>
        public List<string> AnimationNames => animationClipSfxQueue_KVPs.Select(x => x.key).ToList();

        [SerializeField] [ReadOnly] int lastPlayedIndex;
        public int LastPlayedIndex => lastPlayedIndex;

        /// <summary>
        /// normalizedTime counts loops, so a looping clip reports finished once its first cycle
        /// ends and stays finished after that.
        /// </summary>
        public bool IsCurrentClipFinished(int _layer = 0)
        {
            return animator.GetCurrentAnimatorStateInfo(_layer).normalizedTime >= 1;
        }

        /// <summary>
        /// Play a VFX/SFX on an animation's queue frame.
        /// </summary>
        /// <param name="_index"></param>
        void AwaitSFXQueue(int _index)
        {
            StartCoroutine(AwaitSFXQueue_RT(_index));
        }

        /// <summary>
        /// Fires the sound cues of one table entry in order, as the animator's current frame passes
        /// each cue's queueFrame.
        /// </summary>
        IEnumerator AwaitSFXQueue_RT(int _index)
        {
            AnimationClipSfxQueue_KVP kvp = animationClipSfxQueue_KVPs[_index];
            string animationName = kvp.key;
            AnimationClipSfxQueue[] currentAnimationSFXQueues = kvp.value;
            int currentQueueIndex = 0;
            // Counts only fixed-update waits spent in a different state, before or after the clip
            // starts; ten of them end the routine.
            int timeout = 10;

            // Wait until the animation state matches and is no longer finished
            while (timeout > 0)
            {
                // Right after Play the state may not have switched yet, so a mismatch waits a
                // fixed step instead of giving up.
                if (!IsCurrentStateName(Animator, animationName))
                {
                    timeout--;
                    yield return new WaitForFixedUpdate();
                    continue;
                }
                // Stops when the clip finishes or every cue has fired; cues whose frame comes
                // after the end of the clip are dropped.
                if (IsCurrentClipFinished() || currentQueueIndex >= currentAnimationSFXQueues.Length)
                {
                    break;
                }
                AnimationClipSfxQueue currentQueue = currentAnimationSFXQueues[currentQueueIndex];
                // Cues are checked only at the current index, so the array must be sorted by
                // queueFrame; an earlier frame listed later fires right after the one before it.
                if (GetCurrentFrame(Animator) >= currentQueue.queueFrame)
                {
                    SFXSourcePool.Instance.SpawnSFX(
                        transform.position + currentQueue.localPosition,
                        currentQueue.sfx,
                        currentQueue.audioMixerGroup,
                        volume: currentQueue.volume,
                        pitch: currentQueue.pitch,
                        spatialBlend: currentQueue.spatialBlend);
                    // Continuing without yielding lets several cues whose frames were passed in
                    // the same frame all fire in that frame.
                    currentQueueIndex++;
                    continue;
                }
                yield return null;
            }

            // Check if the operation timed out
            if (timeout < 1)
            {
                Log($"AwaitSFXQueue_RT(): Operation timed out.");
            }
        }
        #endregion
        #region Queuing
        Coroutine queueAnimationRT;
        CancellationTokenSource queueAnimationCTS;

        /// <summary>
        /// Stopping the previous coroutine means only the latest queued index plays; earlier
        /// requests that are still waiting are dropped.
        /// </summary>
        public void QueueAnimation(int _index)
        {
            if (queueAnimationRT != null)
            {
                StopCoroutine(queueAnimationRT);
            }
            queueAnimationRT = StartCoroutine(QueueAnimation_RT(_index));
        }

        /// <summary>
        /// Polls layer 0 each frame until the current clip reaches normalized time 1, then plays
        /// the index; a looping clip past its first cycle counts as finished at once.
        /// </summary>
        IEnumerator QueueAnimation_RT(int _index)
        {
            while (!IsCurrentClipFinished())
            {
                yield return null;
            }
            PlayAnimation(_index);
        }

        /// <summary>
        /// Queues the index, then waits until the animator's time drops below the value recorded
        /// beforehand, which is taken as the new clip starting from zero.
        /// </summary>
        public async UniTask QueueAnimation_AwaitStart_Async(int _index, float _timeoutSec = 30f)
        {
            try
            {
                // The old source is handed in by reference, so a new call takes over from any wait
                // that is still running.
                ReplaceCTS(ref queueAnimationCTS, CTOD);
                // Recorded before queueing: a clip at 1.8s that is replaced reads near 0s on the
                // next check, and 0 < 1.8 ends the wait.
                float animatorRecordedTime = animator.GetActualTime();
                string animatorRecordedName = animator.GetCurrentClipName();
                QueueAnimation(_index);
                // Counts fixed-update yields at 50 per second, so the default 30 seconds allows
                // 1500 checks, assuming the default 0.02s fixed step.
                for (int i = 0; i < _timeoutSec * 50f; i++)
                {
                    // The same check would also pass if the current clip loops back to its start
                    // before the queued one begins.
                    if (animator.GetActualTime() < animatorRecordedTime)
                    {
                        return;
                    }
                    // A true result from the yield ends the wait silently, without the timeout
                    // error.
                    if (await queueAnimationCTS.Token.Yield_SCT(PlayerLoopTiming.FixedUpdate))
                    {
                        return;
                    }
                }
                // The throw is caught just below and only logged, so callers awaiting this method
                // never see a timeout as an exception.
                throw new Exception("QueueAnimation_AwaitStart_Async: Animation call timed out!\n"
                    + $" *Animator Recorded Time: {animatorRecordedTime}\n"
                    + $" *Animator Current Time: {animator.GetActualTime()}\n"
                    + $"*Was waiting for animation time to restart, but it never happened?\n"
                    + $" *Animator Recorded Name: \"{animatorRecordedName}\"\n"
                    + $" *Animator Current Name: \"{animator.GetCurrentClipName()}\"\n");
            }
            catch (Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }

        /// <summary>
        /// If the last played index appears in _interruptAnimations, that clip is cut off at once
        /// instead of waiting for it to finish.
        /// </summary>
        public async UniTask QueueAnimation_AwaitStart_Async(int _index, int[] _interruptAnimations, float _timeoutSec = 30f)
        {
            try
            {
                // For example, with lastPlayedIndex 3 and interrupts {3, 5}, index 7 plays
                // immediately; with lastPlayedIndex 2 it waits in the queue.
                if (_interruptAnimations.Contains(lastPlayedIndex))
                {
                    await PlayAnimation_AwaitStart_Async(_index); // use a short timeout.
                    return;
                }
                await QueueAnimation_AwaitStart_Async(_index, _timeoutSec);
            }
            catch (Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }

        /// <summary>
        /// Plays at once and polls about 60 times a second for the animator time to fall below the
        /// recorded value.
        /// </summary>
        public async UniTask PlayAnimation_AwaitStart_Async(int _index, float _timeoutSec = 0.5f)
        {
            try
            {
                float animatorRecordedTime = animator.GetActualTime();
                string animatorRecordedName = animator.GetCurrentClipName();
                PlayAnimation(_index);
                // With the default 0.5s this is 30 checks of about 16.7ms, so the cap depends on
                // the delay and not on frame rate.
                for (int i = 0; i < _timeoutSec * 60; i++)
                {
                    if (animator.GetActualTime() < animatorRecordedTime)
                    {
                        return;
                    }
                    await UniTask.Delay(TimeSpan.FromSeconds(1f / 60f));
                }
                throw new Exception("PlayAnimation_AwaitStart_Async(): Animation call timed out!\n"
                    + $" *Animator Recorded Time: {animatorRecordedTime}\n"
                    + $" *Animator Current Time: {animator.GetActualTime()}\n"
                    + $"*Was waiting for animation time to restart, but it never happened?\n"
                    + $" *Animator Recorded Name: \"{animatorRecordedName}\"\n"
                    + $" *Animator Current Name: \"{animator.GetCurrentClipName()}\"\n");
            }
            catch (Exception e)
            {
                LogError($"{e}");
            }
        }

        /// <summary>
        /// Awaits the start, then the clip length, then polls until normalizedTime reaches 1; only
        /// the start phase has a timeout.
        /// </summary>
        public async UniTask PlayAnimation_AwaitFinish_Async(int _index, float _timeoutSec = 0.5f)
        {
            try
            {
                await PlayAnimation_AwaitStart_Async(_index, _timeoutSec);
                // One fixed step gives the animator time to report the new state before its length
                // is read.
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                // Length is read from layer 0, so it matches the played clip only when that state
                // lives on the base layer.
                float clipDuration = animator.GetCurrentAnimatorStateInfo(0).length;
                await UniTask.WaitForSeconds(clipDuration, false, PlayerLoopTiming.FixedUpdate);
                // Has no iteration cap, unlike the networked version; it returns only once the
                // clip on layer 0 reports finished.
                while (!IsCurrentClipFinished())
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
            }
            catch (Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }
        #endregion
        #region Meta_Data

        public AnimationClipSfxQueue_KVP[] AnimationClipSfxQueue_KVPs => animationClipSfxQueue_KVPs;
        [SerializeField] AnimationClipPlayables_KVP[] animationClipPlayables = Array.Empty<AnimationClipPlayables_KVP>();


        /// <summary>
        /// Disabled for: Development-only; Debug.Log out-of-the-box
        /// </summary>
        [Unused]
        void AnimationClipMetaDataParse(AnimationClipSfxQueue_KVP _animationClipSfxQueue_KVP, int _index)
        {

        }

        #endregion
        #region Playable_Data

        public AnimationClipPlayables_KVP[] AnimationClipPlayables => animationClipPlayables;
        /// <summary>
        /// Only the first table entry whose ClipName matches is used; later entries with the same
        /// name are ignored.
        /// </summary>
        void AwaitPlayableQueue(string _clipName)
        {
            foreach (var kvp in AnimationClipPlayables)
            {
                if (kvp.ClipName != _clipName)
                {
                    continue;
                }
                foreach (var item in kvp.Playables)
                {
                    StartCoroutine(AwaitPlayableQueue_RT(_clipName, item));
                }
                // Each playable gets its own watcher coroutine, so several playables on one clip
                // can fire at different frames.
                return;
            }
        }

        /// <summary>
        /// Waits up to ten fixed steps for the clip to be current and unfinished, then each frame
        /// checks whether the queue frame was reached, and fires the playable once.
        /// </summary>
        IEnumerator AwaitPlayableQueue_RT(string _clipName, AnimationClipPlayable _acp)
        {
            // Wait until the animation state matches and is no longer finished
            for (int timeout = 10, i = 0; i < timeout; i++)
            {
                if (IsCurrentStateName(Animator, _clipName) && !IsCurrentClipFinished())
                {
                    break;
                }
                yield return new WaitForFixedUpdate();
                if (i >= timeout - 1)
                {
                    Log("AwaitPlayableQueue_RT: Operation timed out.");
                    yield break;
                }
            }
            while (true)
            {
                if (!IsCurrentStateName(Animator, _clipName))
                {
                    yield break;
                }
                if (IsCurrentClipFinished())
                {
                    yield break;
                }
                // If the state changes or the clip ends before QueueFrame, the checks above end
                // the routine and the playable never plays.
                if (GetCurrentFrame(Animator) >= _acp.QueueFrame)
                {
                    // Reversed playback runs as a coroutine on this rig against the playable's
                    // director; forward playback is a single call.
                    if (_acp.IsReversed)
                    {
                        StartCoroutine(_acp.PlayReverseCoroutine(_acp.Director));
                    }
                    else
                    {
                        _acp.Playback();
                    }
                    yield break;
                }
                yield return null;
            }
        }
        #endregion
        #region Metadata_Fetch
        [SerializeField] UDictionary<string, string> metaData = new();
        public UDictionary<string, string> MetaData => metaData;

        /// <summary>
        /// A missing key logs an error and returns false with an empty string; the typed overloads
        /// below build on this one.
        /// </summary>
        public bool TryGetMetaData(string _key, out string _result)
        {
            _result = string.Empty;
            if (!metaData.ContainsKey(_key))
            {
                Debug.LogError($"TryGetMetaData({_key}): Not Found!", gameObject);
                return false;
            }
            // Key presence was already checked, so this lookup is expected to succeed and its
            // result is ignored.
            metaData.TryGetValue(_key, out _result);
            return true;
        }

        /// <summary>
        /// Fetch metaData value, and try to parse to int.
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public bool TryGetMetaData(string _key, out int _result)
        {
            // On any failure the out value stays −1, which callers cannot tell apart from a stored
            // −1 unless they check the return value.
            _result = -1;
            if (!TryGetMetaData(_key, out string _value))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not get \"{_key}\".", gameObject);
                return false;
            }
            if (!_value.TryParseInt(out _result))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not parse\"{_key}\": \"{_value}\"", gameObject);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetch metaData value, and try to parse to float.
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public bool TryGetMetaData(string _key, out float _result)
        {
            // A missing key logs twice: once in the string overload and once here; −1 remains on
            // failure.
            _result = -1f;
            if (!TryGetMetaData(_key, out string _value))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not get \"{_key}\".", gameObject);
                return false;
            }
            if (!_value.TryParseFloat(ref _result))
            {
                Debug.LogError($"TryGetMetaData_Int(): Could not parse\"{_key}\": \"{_value}\"", gameObject);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetch metaData value, and try to parse to Vector3.
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public bool TryGetMetaData(string _key, out Vector3 _result)
        {
            // Falls back to Vector3.zero on failure; the parse call gets the result by ref, so a
            // failed parse may still leave part of it written.
            _result = Vector3.zero;
            if (!TryGetMetaData(_key, out string _value))
            {
                Debug.LogError($"TryGetMetaData_Vector3(): Could not get \"{_key}\".", gameObject);
                return false;
            }
            if (!_value.TryParseVector3(ref _result, false))
            {
                Debug.LogError($"TryGetMetaData_Vector3(): Could not parse\"{_key}\": \"{_value}\"", gameObject);
                return false;
            }
            return true;
        }

        #endregion
        #region NET

        /// <summary>
        /// Must run on the server; it forwards the index to clients only if the server owns this
        /// object, and otherwise only logs a warning.
        /// </summary>
        [ServerOnly]
        public void NetPlayAnimation_STCRpc(ushort _index)
        {
            ThrowIfNotServer(nameof(NetPlayAnimation_STCRpc));
            // Both ownership flags must hold; a client-owned rig is never animated through this
            // path.
            if (IsOwner && IsOwnedByServer)
            {
                NetPlayAnimation_ClientRpc(_index);
                return;
            }
            DebugConsole.LogWarning<CinematicRig>($"NetPlayAnimation_STCRpc(): IsOwnedByServer:{IsOwnedByServer.Colored()}, IsOwner:{IsOwner.Colored()}", gameObject);
        }

        /// <summary>
        /// Runs on each client's copy of the rig, host included, and plays the index there with all
        /// of its cue watchers.
        /// </summary>
        [ClientRpc]
        void NetPlayAnimation_ClientRpc(ushort _index)
        {
            PlayAnimation(_index);
        }

        /// <summary>
        /// Sends the play RPC, then watches this instance's own animator for its time to restart,
        /// checking about 60 times a second.
        /// </summary>
        [ServerOnly]
        public async UniTask NetPlayAnimation_AwaitStart_Async(int _index, float _timeoutSec = 0.5f)
        {
            ThrowIfNotServer(nameof(NetPlayAnimation_AwaitStart_Async));
            try
            {
                // The ushort cast below wraps indexes above 65535, so the table is expected to
                // stay far smaller.
                float animatorRecordedTime = animator.GetActualTime();
                string animatorRecordedName = animator.GetCurrentClipName();
                NetPlayAnimation_STCRpc((ushort)_index);
                // Default 0.5s gives 30 checks; cancellation of CTOD, checked after each delay,
                // ends the wait quietly.
                for (int i = 0; i < _timeoutSec * 60f; i++)
                {
                    if (animator.GetActualTime() < animatorRecordedTime)
                    {
                        return;
                    }
                    await UniTask.Delay(TimeOps.Tick60Hz);
                    if (CTOD.CheckCancellation(this))
                    {
                        return;
                    }
                }
                // Unlike the local version, a timeout is only logged, with the requested clip name
                // looked up by index for the message.
                LogError("NetPlayAnimation_AwaitStart_Async(): Animation call timed out! (" + _timeoutSec.Colored() + $"s)\n" +
                    $"*Was waiting for animation time to restart, but it never happened?\n" +
                    $"  Animator Recorded Time: {animatorRecordedTime.Colored()}s\n" +
                    $"  Animator Current Time: {animator.GetActualTime().Colored()}s\n" +
                    $"  Requested Clip Name: [{_index.Colored()}] {AnimationNames.ElementAt_Catch(_index).Qt().Clrd("#FF5A5A")}\n" +
                    $"  Animator Recorded Name: {animatorRecordedName.Qt().Clrd("#FF5A5A")}\n" +
                    $"  Animator Current Name: {animator.GetCurrentClipName().Qt().Clrd("#FF5A5A")}\n");
            }
            catch (Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }

        /// <summary>
        /// Network counterpart of the finish wait, except that the last polling phase is capped.
        /// </summary>
        [ServerOnly]
        public async UniTask NetPlayAnimation_AwaitFinish_Async(int _index, float _timeoutSec = 0.5f)
        {
            ThrowIfNotServer(nameof(NetPlayAnimation_AwaitFinish_Async));
            try
            {
                // A start timeout is only logged inside the call, so this goes on to measure
                // whatever state is current.
                await NetPlayAnimation_AwaitStart_Async(_index, _timeoutSec);
                await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                float clipDuration = animator.GetCurrentAnimatorStateInfo(0).length;
                await UniTask.WaitForSeconds(clipDuration, false, PlayerLoopTiming.FixedUpdate);
                // Gives the clip another length of fixed steps to report finished: a 2s clip
                // allows 100 more checks before the warning.
                for (int i = 0; i < clipDuration * 50f; i++)
                {
                    if (IsCurrentClipFinished())
                    {
                        return;
                    }
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                }
                DebugConsole.LogWarning<CinematicRig>($"[WARNING] NetPlayAnimation_AwaitFinish_Async(): Timed out while waiting for animation to finish: {AnimationNames.ElementAt_Catch(_index).QtClrd("#FF5A5A")}");
            }
            catch (System.Exception e)
            {
                LogError($"{e}");
                LogError("BREAK!");
            }
        }
        #endregion
        #region Engine_Routines

        /// <summary>
        /// Editor hook that rebuilds the dictionary's lookup cache whenever inspector values
        /// change, so edits take effect in TryGetMetaData.
        /// </summary>
        void OnValidate()
        {
            metaData.RebuildCache_EDITOR();
        }
        #endregion
        #region Constraints_Creation
        /// <summary>
        /// Makes _childObject follow _parentObject through a single-source ParentConstraint,
        /// reusing a constraint that is already there instead of adding a second one.
        /// </summary>
        void AddParentConstraint(GameObject _parentObject, GameObject _childObject, Vector3 _positionOffset, Vector3 _eulerAnglesOffset)
        {
            Animations.ConstraintSource constraintSource = new()
            {
                sourceTransform = _parentObject.transform,
                weight = 1f
            };
            // A new component starts with no sources; a reused one is cleared below, so the added
            // source always lands at index 0.
            Animations.ParentConstraint parentConstraint = _childObject.GetComponent<Animations.ParentConstraint>();
            if (parentConstraint == null)
            {
                parentConstraint = _childObject.AddComponent<Animations.ParentConstraint>();
            }
            else
            {
                // Removes sources from the end so the remaining indices stay valid while the list
                // shrinks.
                for (int i = parentConstraint.sourceCount - 1; i >= 0; i--)
                {
                    parentConstraint.RemoveSource(i);
                }
                // The rest pose becomes the object's current world pose, which it returns to when
                // the constraint weight is low.
                parentConstraint.translationAtRest = _childObject.transform.position;
                parentConstraint.rotationAtRest = _childObject.transform.eulerAngles;
            }
            parentConstraint.AddSource(constraintSource);
            parentConstraint.constraintActive = true;

            // A zero offset is skipped, so the new source keeps its default offset; offsets set on
            // earlier sources were removed with them.
            if (_positionOffset != Vector3.zero)
            {
                parentConstraint.SetTranslationOffset(0, _positionOffset);
            }
            if (_eulerAnglesOffset != Vector3.zero)
            {
                parentConstraint.SetRotationOffset(0, _eulerAnglesOffset);
            }
        }

        /// <summary>
        /// Removes every source from the child's constraint; an object without one is left alone.
        /// </summary>
        public void ClearParentConstraintSources(GameObject _childObject, bool _keepTransform = true)
        {
            Animations.ParentConstraint parentConstraint = _childObject.GetComponent<Animations.ParentConstraint>();
            // Abort if the constraint could not be found.
            if (parentConstraint == null)
            {
                return;
            }

            // Iterate through all constraint sources and remove them.
            for (int i = parentConstraint.sourceCount - 1; i >= 0; i--)
            {
                parentConstraint.RemoveSource(i);
            }

            // Deactivate the constraint so the object stays where it currently is
            if (_keepTransform)
            {
                // Deactivating leaves the object at its last constrained pose; with _keepTransform
                // false the constraint stays active with no sources.
                parentConstraint.constraintActive = false;
            }
        }
        #endregion
        #region Console_Commands
        [Command("CinematicRig", "CMD_HEADER")]
        static void CmdHeader()
        {
        }

        /// <summary>
        /// Console usage: player number, then size. The rig of that player's AIPlayer fetches the
        /// portrait and applies it to its mask.
        /// </summary>
        [Command("mp_wearMaskSteamAvatar", "Render a player's Steam avatar on top their mask.")]
        public static void ProcessCommand_MpWearSteamAvatar()
        {
            // Arguments are read in order from the command line, and any missing or invalid one
            // prints the usage text.
            if (!TryParseNextArg_Int(out int num))
            {
                DebugConsole.LogError("\nERROR: Invalid player number!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamAvatar(), null, true, false, false);
                return;
            }
            if (!TryParseNextArg_String(out string sizeStr))
            {
                DebugConsole.LogError("\nERROR: Invalid avatar size!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamAvatar(), null, true, false, false);
                return;
            }
            // Only the first letter counts, after lowercasing, so "S", "small" and "sm" all pick
            // Small; any other first letter is rejected.
            sizeStr = sizeStr.ToLowerInvariant();
            AvatarSize avatarSize = AvatarSize.Small;
            if (sizeStr[0] == 's')
            {
                avatarSize = AvatarSize.Small;
            }
            else if (sizeStr[0] == 'm')
            {
                avatarSize = AvatarSize.Medium;
            }
            else if (sizeStr[0] == 'l')
            {
                avatarSize = AvatarSize.Large;
            }
            else
            {
                DebugConsole.LogError("\nERROR: Invalid avatar size!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamAvatar(), null, true, false, false);
                return;
            }

            DebugConsole.Log($"Testing WearMask on {NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(num)}...\n", null, true, false, false);
            // The lookup by player number picks the target rig; the async task is not awaited, so
            // its errors surface only through its own logging.
            GameLogic.Instance.GetPlayerNumberAIPlayer(num).CinematicRig.WearImageMask_SteamAvatar_Async(avatarSize).Forget();
        }
        static string CommandInfo_MpWearSteamAvatar()
        {
            const string CMD = "mp_wearMaskSteamAvatar";
            _ = TryGetCommandDesc(CMD, out string _desc);
            return $"<color=#ff5a5a>\"{CMD}\"</color>\n - {_desc}\n - Usage: <color=#FFFFFF>{CMD} <player-number> <small|medium|large></color>\n";
        }

        [Command("mp_wearMaskSteamIdAvatar", "Render a Steam avatar on top of a player's mask.")]
        public static void ProcessCommand_MpWearSteamIDAvatar()
        {
            if (!TryParseNextArg_Int(out int num))
            {
                DebugConsole.LogError("\nERROR: Invalid player number!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatar(), null, true, false, false);
                return;
            }
            // The Steam id is read as the second argument here, so the size moves to third place.
            if (!TryParseNextArg_Ulong(out ulong steamID))
            {
                DebugConsole.LogError("\nERROR: Invalid steam id!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatar(), null, true, false, false);
                return;
            }
            if (!TryParseNextArg_String(out string sizeStr))
            {
                DebugConsole.LogError("\nERROR: Invalid avatar size!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatar(), null, true, false, false);
                return;
            }
            sizeStr = sizeStr.ToLowerInvariant();
            AvatarSize avatarSize = AvatarSize.Small;
            if (sizeStr[0] == 's')
            {
                avatarSize = AvatarSize.Small;
            }
            else if (sizeStr[0] == 'm')
            {
                avatarSize = AvatarSize.Medium;
            }
            else if (sizeStr[0] == 'l')
            {
                avatarSize = AvatarSize.Large;
            }
            else
            {
                DebugConsole.LogError("\nERROR: Invalid avatar size!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatar(), null, true, false, false);
                return;
            }

            DebugConsole.Log($"Testing WearSteamIDMask on {NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(num)}...\n", null, true, false, false);
            GameLogic.Instance.GetPlayerNumberAIPlayer(num).CinematicRig.WearImageMask_SteamIdAvatar_Async(steamID, avatarSize).Forget();
        }
        static string CommandInfo_MpWearSteamIDAvatar()
        {
            const string CMD = "mp_wearMaskSteamIdAvatar";
            _ = TryGetCommandDesc(CMD, out string _desc);
            return $"<color=#ff5a5a>\"{CMD}\"</color>\n - {_desc}\n - Usage: <color=#FFFFFF>{CMD} <player-number> <steam-id> <small|medium|large></color>\n";
        }

        /// <summary>
        /// Same argument layout as the mask-by-id command, but the avatar is projected onto the
        /// shirt decal.
        /// </summary>
        [Command("mp_wearShirtSteamIdAvatar", "Render a Steam avatar on top of a player's shirt.")]
        public static void ProcessCommand_MpWearShirtSteamIdAvatar()
        {
            if (!TryParseNextArg_Int(out int num))
            {
                DebugConsole.LogError("\nERROR: Invalid player number!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatarShirt(), null, true, false, false);
                return;
            }
            if (!TryParseNextArg_Ulong(out ulong steamID))
            {
                DebugConsole.LogError("\nERROR: Invalid steam id!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatarShirt(), null, true, false, false);
                return;
            }
            if (!TryParseNextArg_String(out string sizeStr))
            {
                DebugConsole.LogError("\nERROR: Invalid avatar size!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatarShirt(), null, true, false, false);
                return;
            }
            sizeStr = sizeStr.ToLowerInvariant();
            AvatarSize avatarSize = AvatarSize.Small;
            if (sizeStr[0] == 's')
            {
                avatarSize = AvatarSize.Small;
            }
            else if (sizeStr[0] == 'm')
            {
                avatarSize = AvatarSize.Medium;
            }
            else if (sizeStr[0] == 'l')
            {
                avatarSize = AvatarSize.Large;
            }
            else
            {
                DebugConsole.LogError("\nERROR: Invalid avatar size!\n", null, true, false, false);
                DebugConsole.Log(CommandInfo_MpWearSteamIDAvatarShirt(), null, true, false, false);
                return;
            }

            DebugConsole.Log($"Testing WearSteamIDMask on {NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(num)}...\n", null, true, false, false);
            GameLogic.Instance.GetPlayerNumberAIPlayer(num).CinematicRig.WearImageShirt_SteamIdAvatar_Async(steamID, avatarSize).Forget();
        }
        static string CommandInfo_MpWearSteamIDAvatarShirt()
        {
            const string CMD = "mp_wearShirtSteamIdAvatar";
            _ = TryGetCommandDesc(CMD, out string _desc);
            return $"<color=#ff5a5a>\"{CMD}\"</color>\n - {_desc}\n - Usage: <color=#FFFFFF>{CMD} <player-number> <steam-id> <small|medium|large></color>\n";
        }
        #endregion
        #region Steam_Avatar_Mask

        /// <summary>
        /// Sets the image on a SpriteRenderer, if the mask object has one.
        /// </summary>
        void WearImageMask_Sprite(Texture2D _image)
        {
            if (imageMaskobj.TryGetComponent(out SpriteRenderer _spriteRenderer))
            {
                _spriteRenderer.sprite = _image.AsSprite();
            }
        }

        /// <summary>
        /// Shows the mask object and puts the image into the _BaseMap texture of its first
        /// material.
        /// </summary>
        void WearImageMask(Texture2D _image)
        {
            imageMaskobj.SetActive(true);
            Renderer rend = imageMaskobj.GetComponent<Renderer>();
            // materials returns copies for this renderer, so the change affects only this mask;
            // the array is reassigned below so the edited copy is kept.
            Material _material = rend.materials[0];
            _material.SetTexture("_BaseMap", _image);
            Material[] mats = rend.materials.ToArray();
            mats[0] = _material;
            rend.materials = mats;
        }

        /// <summary>
        /// Sets an AIPlayer's steam avatar image onto the mask object.
        /// </summary>
        /// <param name="_avatarSize">The scale of the image pulled from steam client.</param>
        /// <returns></returns>
        async UniTaskVoid WearImageMask_SteamAvatar_Async(AvatarSize _avatarSize)
        {
            try
            {
                // Returns quietly when the Steam check fails, before any lookup.
                if (!NetworkCustomUtilities.Instance.SteamCheck())
                {
                    return;
                }
                // Finds which AIPlayer owns this rig, since the portrait is looked up by player
                // number.
                if (!TryGetAIPlayer(out AIPlayer _aiPlayer))
                {
                    DebugConsole.LogError("ERROR: Failed to fetch AIPlayer belonging to this Rig!");
                    return;
                }

                Texture2D avatarTex2D = await NetworkCustomUtilities.Instance.GetPlayerNumberPlayerPortrait(_aiPlayer.PlayerNumber, _avatarSize);
                // A null texture, or one under 2 pixels tall, counts as a failed fetch and leaves
                // the mask unchanged.
                if (avatarTex2D == null || avatarTex2D.height < 2.0f)
                {
                    DebugConsole.LogError("ERROR: Failed to fetch avatarTex2D belonging to this player!");
                    return;
                }
                // Point filtering keeps the low-resolution avatar pixels sharp when the mask shows
                // them enlarged.
                avatarTex2D.filterMode = FilterMode.Point;
                WearImageMask(avatarTex2D);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"{e}");
            }
        }

        async UniTaskVoid WearImageMask_SteamIdAvatar_Async(ulong _steamID, AvatarSize _avatarSize)
        {
            try
            {
                if (!NetworkCustomUtilities.Instance.SteamCheck())
                {
                    return;
                }

                // Same flow as the player-number version, but the portrait comes from an explicit
                // Steam id, so it needs no AIPlayer lookup.
                Texture2D avatarTex2D = await NetworkCustomUtilities.Instance.GetSteamIdPlayerPortrait(_steamID, _avatarSize);
                if (avatarTex2D == null || avatarTex2D.height < 2.0f)
                {
                    DebugConsole.LogError("ERROR: Failed to fetch avatarTex2D belonging to this player!");
                    return;
                }
                avatarTex2D.filterMode = FilterMode.Point;
                WearImageMask(avatarTex2D);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"{e}");
            }
        }
        #endregion
        #region Steam_Avatar_Shirt

        async UniTaskVoid WearImageShirt_SteamIdAvatar_Async(ulong _steamID, AvatarSize _avatarSize)
        {
            try
            {
                // Checked before the Steam call, so a rig without a projector never starts a
                // fetch.
                if (decalProjector == null)
                {
                    DebugConsole.LogError("ERROR: This rig has no assigned DecalProjector!");
                    return;
                }
                if (!NetworkCustomUtilities.Instance.SteamCheck())
                {
                    return;
                }
                Texture2D avatarTex2D = await NetworkCustomUtilities.Instance.GetSteamIdPlayerPortrait(_steamID, _avatarSize);
                if (avatarTex2D == null || avatarTex2D.height < 2.0f)
                {
                    DebugConsole.LogError("ERROR: Failed to fetch avatarTex2D belonging to this player!");
                    return;
                }
                avatarTex2D.filterMode = FilterMode.Point;
                WearImageShirt(avatarTex2D);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"{e}");
            }
        }

        [SerializeField] GameObject imageMaskobj;
        [SerializeField] DecalProjector decalProjector;
        /// <summary>
        /// Shows the projector and gives it a new material carrying the image in its Base_Map
        /// property.
        /// </summary>
        void WearImageShirt(Texture2D _image)
        {
            decalProjector.gameObject.SetActive(true);
            // Instantiating copies the material, so the image does not change the asset that other
            // projectors share; each call makes a new copy.
            Material _decalMaterial = Instantiate(decalProjector.material);
            _decalMaterial.SetTexture("Base_Map", _image);
            decalProjector.material = _decalMaterial;
        }
        #endregion
        #region Validators

        /// <summary>
        /// Searches GameLogic's AIPlayers in order for the first one whose CinematicRig is this
        /// component; throws if GameLogic is missing.
        /// </summary>
        bool TryGetAIPlayer(out AIPlayer _aiPlayer)
        {
            if (GameLogic.Instance == null)
            {
                throw new NullReferenceException("GameLogic.Instance is null!");
            }
            _aiPlayer = null;
            foreach (var item in GameLogic.Instance.AIPlayers)
            {
                if (item.CinematicRig != this)
                {
                    continue;
                }
                _aiPlayer = item;
                return true;
            }
            return false;
        }
        #endregion
        #region Misc_Methods
        /// <summary>
        /// These wrappers tag messages with this type and GameObject and drop them when the dev
        /// console is disabled.
        /// </summary>
        void Log(string _message)
        {
            // With the console off, the errors caught in the async methods above disappear without
            // a trace.
            if (!GameConfig.IsDevConsoleEnabled())
            {
                return;
            }
            DebugConsole.Log(GetType(), _message, gameObject);
        }
        void LogWarning(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled())
            {
                return;
            }
            DebugConsole.LogWarning(GetType(), _message, gameObject);
        }
        void LogError(string _message)
        {
            if (!GameConfig.IsDevConsoleEnabled())
            {
                return;
            }
            DebugConsole.LogError(GetType(), _message, gameObject);
        }
        #endregion
    }
}
