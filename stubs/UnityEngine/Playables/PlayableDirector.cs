// Stand-in for Unity's Timeline player (Unity is not available here): a director plays a playable asset
// for the asset's duration of game time (or is moved by hand in Manual mode); nothing is animated.
namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
    public enum PlayState { Paused = 0, Playing = 1 }

    public class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get; set; } = 1.0;
    }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public double time { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0.0;
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public PlayState state { get; private set; } = PlayState.Paused;

        public void Play() => state = PlayState.Playing;
        public void Play(PlayableAsset asset) { playableAsset = asset; time = 0; Play(); }
        public void Play(PlayableAsset asset, DirectorWrapMode mode) { extrapolationMode = mode; Play(asset); }
        public void Pause() => state = PlayState.Paused;
        public void Stop() { state = PlayState.Paused; time = 0; }
        /// <summary>
        /// Evaluate does nothing in this stub; Unity evaluates the timeline at the current time.
        /// </summary>
        public void Evaluate() { }

        void Update()
        {
            if (state != PlayState.Playing || timeUpdateMode == DirectorUpdateMode.Manual) return;
            // DSPClock mode advances by the scaled frame time here, where Unity follows the audio
            // DSP clock.
            time += timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (time < duration) return;
            if (extrapolationMode == DirectorWrapMode.Loop && duration > 0) time %= duration;
            else if (extrapolationMode == DirectorWrapMode.None) Stop();
            else { time = duration; Pause(); }
        }
    }
}
