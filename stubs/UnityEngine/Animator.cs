// Stand-in for Unity's Animator and animation clips (Unity is not available here): nothing is posed,
// but the played state's time advances with game time (scaled by speed), so code that waits for a clip
// to reach a frame or to finish goes on. A state plays the controller's clip of the same name; a state
// without a clip lasts one second, as an empty Unity state does.
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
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
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
        public int shortNameHash => Animator.StringToHash(stateName ?? string.Empty);
        public int fullPathHash => Animator.StringToHash("Base Layer." + (stateName ?? string.Empty));
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        string stateName = string.Empty;
        float startTime, playedAt;
        float stateTime => startTime + (Time.time - playedAt) * speed;   // an Animator is a Behaviour: the frame loop sends it no Update

        AnimationClip CurrentClip => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == stateName);

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            var clip = CurrentClip;
            startTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * (clip != null ? clip.length : 1f);
            playedAt = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = CurrentClip;
            float length = clip != null ? clip.length : 1f;
            return new AnimatorStateInfo
            {
                stateName = stateName,
                length = length,
                normalizedTime = length > 0f ? stateTime / length : 1f,
                speed = speed,
                loop = clip != null && clip.isLooping,
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = CurrentClip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = 1f } };
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = 23;
                foreach (char c in name) hash = hash * 31 + c;
                return hash;
            }
        }
    }
}
