// Stand-in for Unity's Animator and animation clips (Unity is not available here): nothing is posed,
// but the played state (from the next frame on) has its time advance with game time (scaled by speed), so code that waits for a clip
// to reach a frame or to finish goes on. A state plays the controller's clip of the same name; a state
// without a clip lasts one second, as an empty Unity state does.
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get => speedValue; set { stateTime = stateTime; speedValue = value; } }
        float speedValue = 1f;

        // The state's time runs with game time from the moment it was set (an Animator is no MonoBehaviour: it gets no
        // Update). As in Unity, a state asked for with Play starts at the animator's next update (the next frame): until
        // then the animator reports the state it was in.
        string current = string.Empty, pending;
        float pendingNormalizedTime, pendingStartTime;
        float stateTimeAtSet, timeAtSet;

        string stateName
        {
            get
            {
                if (pending != null && Time.time >= pendingStartTime)
                {
                    current = pending;
                    pending = null;
                    var clip = CurrentClip;
                    stateTimeAtSet = pendingNormalizedTime * (clip != null ? clip.length : 1f);
                    timeAtSet = pendingStartTime;
                }
                return current;
            }
        }

        float stateTime
        {
            get { _ = stateName; return stateTimeAtSet + (Time.time - timeAtSet) * speedValue; }
            set { _ = stateName; stateTimeAtSet = value; timeAtSet = Time.time; }
        }

        AnimationClip CurrentClip => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == current);

        /// <summary>
        /// layer is ignored here, as it is in the state queries below. Negative infinity always
        /// starts at 0 here, where Unity keeps the time of a state already playing.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            pending = stateName;
            pendingNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            pendingStartTime = Time.time + Time.deltaTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            _ = stateName;
            var clip = CurrentClip;
            float length = clip != null ? clip.length : 1f;
            return new AnimatorStateInfo
            {
                stateName = stateName,
                length = length,
                normalizedTime = length > 0f ? stateTime / length : 1f,
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            _ = stateName;
            var clip = CurrentClip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }

    }
}
