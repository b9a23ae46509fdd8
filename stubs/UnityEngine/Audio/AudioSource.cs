// Stand-in for UnityEngine.AudioSource (Unity is not available here): no sound is made, but playback keeps
// time. A playing source advances through its clip at its pitch with the unscaled game clock (audio does
// not follow Time.timeScale); isPlaying turns false at the clip's end unless it loops. Setting time before
// Play starts there; Stop and the end rewind to 0; disabling stops, and playOnAwake plays on enable.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioSource : Behaviour
    {
        AudioClip clipValue;
        float pitchValue = 1f, volumeValue = 1f;
        bool playing, paused;
        double anchorClock, anchorPosition;

        public AudioClip clip
        {
            get => clipValue;
            set { if (value == clipValue) return; Stop(); clipValue = value; }
        }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public int priority { get; set; } = 128;
        public float volume { get => volumeValue; set => volumeValue = Mathf.Clamp01(value); }
        public float pitch { get => pitchValue; set { Anchor(); pitchValue = Mathf.Clamp(value, -3f, 3f); } }
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        static double Clock => Time.unscaledTimeD;
        double Length => clipValue != null ? clipValue.length : 0.0;

        /// <summary>Brings the playback position up to now; a clip that ran out stops (or wraps when looping).</summary>
        void Anchor()
        {
            if (playing && !paused)
            {
                anchorPosition += (Clock - anchorClock) * pitchValue;
                anchorClock = Clock;
                if (anchorPosition >= Length || anchorPosition < 0)
                {
                    if (loop && Length > 0) anchorPosition = (anchorPosition % Length + Length) % Length;
                    else { playing = false; anchorPosition = 0; }
                }
            }
        }

        public bool isPlaying { get { Anchor(); return playing && !paused; } }
        public float time
        {
            get { Anchor(); return (float)anchorPosition; }
            set { Anchor(); anchorPosition = clipValue == null ? 0 : Mathf.Clamp(value, 0f, (float)Length); }
        }
        public int timeSamples
        {
            get => clipValue == null ? 0 : (int)(time * clipValue.frequency);
            set { if (clipValue != null && clipValue.frequency > 0) time = (float)value / clipValue.frequency; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clipValue == null) return;
            if (clipValue.loadState != AudioDataLoadState.Loaded) clipValue.LoadAudioData();
            Anchor();
            if (playing && !paused) anchorPosition = 0;
            playing = true;
            paused = false;
            anchorClock = Clock;
        }
        public void Stop()
        {
            playing = paused = false;
            anchorPosition = 0;
        }
        public void Pause()
        {
            Anchor();
            if (playing) paused = true;
        }

        void OnEnable() { if (playOnAwake && clipValue != null) Play(); }
        void OnDisable() => Stop();
    }
}
