/*
 * Plays a timeline asset forward from its start on game time, or walks a given director backward
 * from its end one frame at a time by hand.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

namespace DalmeTia
{
    [System.Serializable]
    public class AnimationClipPlayable
    {
        public PlayableDirector Director;
        public PlayableAsset Asset;
        public int QueueFrame;
        public bool IsReversed;
        public void Playback()
        {
            Director.Stop();
            Director.time = 0;
            Director.timeUpdateMode = DirectorUpdateMode.GameTime;
            Director.Play(Asset, DirectorWrapMode.None);
        }
        public IEnumerator PlayReverseCoroutine(PlayableDirector _director)
        {
            _director.time = _director.duration;
            _director.Pause();
            // Manual mode keeps the director from advancing time itself, so only the loop's
            // subtraction moves it.
            _director.timeUpdateMode = DirectorUpdateMode.Manual;

            while(_director.time > 0)
            {
                _director.time -= Time.deltaTime;
                _director.Evaluate();
                yield return null;
            }
            // The last subtraction can overshoot below zero, so time is pinned to 0 and evaluated
            // once more before stopping.
            _director.time = 0;
            _director.Evaluate();
            yield return null;
            _director.Stop();
        }
    }
}
