using BraleDor;
using Cysharp.Threading.Tasks;
using MyBox;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using XtraOps;
using static XtraOps.AudioSourceOps;
using static XtraOps.DebugOps;
using static XtraOps.EnumOps;
using static XtraOps.MathOps;
using static XtraOps.StrOps;
using static XtraOps.UniTaskOps;
using Debug = UnityEngine.Debug;

public class MusicManager : MonoBehaviour
{
    #region PUBLIC VARIABLES

    public static MusicManager Instance { get; private set; }

    void TrySetSingleton()
    {
        if (Instance == this) return;
        if (Instance == null)
            Instance = this;
        else
        {
            try { Destroy(gameObject.transform.root.gameObject); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public AudioSource MusicAudioSource
    {
        get { return musicAudioSource; }
        set { musicAudioSource = value; }
    }

    public void ForceLoop()
    {
        MusicAudioSource.loop = true;
    }

    public TrackQueueEntry CurrentTrackInfo
    {
        get { return currentTrackInfo; }
    }

    public AudioSFX CurrentTrackAudioSFX
    {
        get { return tracks[currentTrackInfo.TrackName]; }
    }
    #endregion

    [ReadOnly("matchPitchToTimescale")]
    [SerializeField]
    private float timeScalePitchInfluece = 0.5f;

    #region PRIVATE VARIABLES
    [SerializeField]
    private UDictionary<string, AudioSFX> tracks = new();
    private AudioSource[] audioSources = new AudioSource[0];

    [SerializeField]
    private List<TrackQueueEntry> trackQueue = new(); // queue of entries
    private AudioSource[] GetAudioSources()
    {
        if (audioSources.Length < 2)
            audioSources = gameObject.GetComponents<AudioSource>().ToArray();
        return audioSources;
    }

    [MustBeAssigned]
    [SerializeField]
    private AudioSource musicAudioSource; // audiosource that each track is played on

    [SerializeField]
    private bool matchPitchToTimescale;

    [Serializable]
    public struct TrackQueueEntry
    {
        public string TrackName;
        public float QueueInTimeSec;
        public bool OverlapCurrentTrack;
        public float StartAtSec;
        public float EndAtSec;
        public bool Loop;
        public bool LoopOverlap;
        public int BPM;
    }

    [SerializeField]
    private TrackQueueEntry currentTrackInfo;

    CancellationTokenSource queuedTrack_cts;

    [SerializeField]
    private bool snitch;
    #endregion

    #region METHODS
    #region PUBLIC METHODS
    public void EnqueueTrack(string name, float nextTrackStartTimeSec, bool skipSameTrack, float nudgeTimeOnSkip, float clipDuration, bool loop, bool uninterruptable = false, int priority = 140)
    {
        if (!tracks.ContainsKey(name))
        {
            DebugConsole.LogError<MusicManager>($"[ERROR] Track {name.Qt()} not found!", gameObject, true, false, true);
            return;
        }
        var current = new TrackQueueEntry()
        {
            TrackName = name,
            QueueInTimeSec = nextTrackStartTimeSec,
            OverlapCurrentTrack = skipSameTrack,
            StartAtSec = nudgeTimeOnSkip,
            EndAtSec = clipDuration,
            Loop = loop,
            LoopOverlap = uninterruptable,
            BPM = priority
        };
        trackQueue.Add(current);
        tracks[name].LoadAudioClip_Async(30f).Forget();
    }
    public void LoadTrackAudioData(string _trackName)
    {
        if (!tracks.ContainsKey(_trackName))
        {
            DebugConsole.LogError<MusicManager>($"[ERROR] Track {_trackName.Qt()} not found!", gameObject, true, false, true);
            return;
        }
        tracks[_trackName].LoadAudioClip();
    }
    public void LoadTrackAudioData_Sync(string _trackName)
    {
        if (!tracks.ContainsKey(_trackName))
        {
            DebugConsole.LogError<MusicManager>($"[ERROR] Track {_trackName.Qt()} not found!", gameObject, true, false, true);
            return;
        }
        tracks[_trackName].LoadAudioClip_Sync(1f);
    }
    public void ClearQueue()
    {
        Snitch($"ClearQueue(): CALLED!");
        trackQueue.Clear();
        trackQueue = new List<TrackQueueEntry>();
    }
    public int GetQueueLength() => trackQueue.Count;

    /// <summary>
    /// returned as stopwatch/timecode
    /// </summary>
    /// <returns></returns>
    public string GetCurrentTrackTimeStamp() => SecondsToTimestamp(musicAudioSource.time);

    public string GetCurrentTrackLengthTimeStamp() => musicAudioSource.clip == null ? "NA" : SecondsToTimestamp(musicAudioSource.clip.length);

    static string SecondsToTimestamp(float _sec)
    {
        TimeSpan ts = TimeSpan.FromSeconds(_sec);
        return string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
    }

    /// <summary>
    /// Returns how many beats have been played since the current track was played. 1 is returned at the very beginning of the track.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentTrackBeat()
    {
        return (int)(musicAudioSource.time / (60f / currentTrackInfo.BPM)) + 1;
    }

    /// <summary>
    /// Returns how many 4/4 beat measures have been played since the current track was played. 1 is returned at the very beginning of the track.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentTrackMeasure(int _beatsPerMeasure = 4)
    {
        return (GetCurrentTrackBeat() - 1) / _beatsPerMeasure + 1;
    }

    public float GetCurrentTrackNextBeatTimeSec()
    {
        return GetCurrentTrackBeat() * (60f / currentTrackInfo.BPM);
    }
    public float GetCurrentTrackNextMeasureTimeSec(int _beatsPerMeasure)
    {
        return (GetCurrentTrackMeasure(_beatsPerMeasure) + 1) * _beatsPerMeasure * (60f / currentTrackInfo.BPM);
    }
    public float GetCurrentTrackNextEvenMeasureTimeSec(int _beatsPerMeasure)
    {
        var num = GetCurrentTrackMeasure(_beatsPerMeasure);
        if (!MathOps.IsEven(num))
            num += 1;
        return (num + 1) * _beatsPerMeasure * (60f / currentTrackInfo.BPM);
    }
    public float GetCurrentTrackNextOddMeasureTimeSec(int _beatsPerMeasure)
    {
        var num = GetCurrentTrackMeasure(_beatsPerMeasure);
        if (MathOps.IsEven(num))
            num += 1;
        return (num + 1) * _beatsPerMeasure * (60f / currentTrackInfo.BPM);
    }
    public float GetTrackLength(string _trackName)
    {
        if (!tracks.ContainsKey(_trackName))
        {
            LogError($"Track \"{_trackName}\" not found!", gameObject);
            return -1f;
        }

        return tracks[_trackName].audioClip.length;
    }
    #endregion
    #region PRIVATE METHODS
    private void QueuedTrackAsync_Start()
    {
        var _token = this.GetCancellationTokenOnDestroy();
        ReplaceCTS(ref queuedTrack_cts, _token);
        QueuedTrackAsync(queuedTrack_cts.Token).Forget();
    }
    async UniTaskVoid QueuedTrackAsync(CancellationToken _token)
    {
        try
        {
            while (true)
            {
                #region WAIT FOR QUEUED TRACK
                if (trackQueue.Count < 1)
                {
                    if (!musicAudioSource.isPlaying && !currentTrackInfo.Loop)
                    {
                        if (await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.Update)) return;
                        continue;
                    }
                    #region HANDLE TRACK LOOP
                    HandleTrackLoop();
                    if ((currentTrackInfo.EndAtSec - musicAudioSource.time) > 2)
                        await UniTask.WaitForSeconds(0.25f);
                    await UniTask.WaitForSeconds(0.00001f);
                    if (dq()) return;
                    #endregion
                    continue;
                }

                HandleNextTrackPlay(trackQueue[0]);

                await UniTask.WaitForSeconds(0.00001f);

                if (dq()) break;
                #endregion
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"{e}");
        }

        bool dq()
        {
            if (_token.IsCancellationRequested)
                return true;
            if (GodToken.IsCancellationRequested)
                return true;
            else if (this == null)
                return true;
            else if (!isActiveAndEnabled)
                return true;
            return false;
        }
    }

    private void PlayTrack(TrackQueueEntry _trackQueueEntry)
    {
        AudioSFX a = tracks[_trackQueueEntry.TrackName];
        musicAudioSource.clip = a.audioClip;
        musicAudioSource.outputAudioMixerGroup = a.audioMixerGroup;
        musicAudioSource.loop = a.loop;
        musicAudioSource.volume = a.volume;
        musicAudioSource.spatialBlend = a.spatialBlend;
        musicAudioSource.reverbZoneMix = a.reverbZoneMix;
        musicAudioSource.Playback();
        currentTrackInfo = _trackQueueEntry;
        musicAudioSource.time = _trackQueueEntry.StartAtSec;
    }
    private void HandleTrackLoop()
    {
        if (!musicAudioSource.isPlaying && !currentTrackInfo.Loop) return;
        if (currentTrackInfo.EndAtSec < 0) return;
        if (!musicAudioSource.isPlaying || musicAudioSource.time >= currentTrackInfo.EndAtSec)
        {
            if (currentTrackInfo.LoopOverlap)
            {
                #region DEV_TOOLS
                if (GameConfig.IsDevConsoleEnabled())
                {
                    string _str = JsonConvert.SerializeObject(currentTrackInfo, Formatting.Indented);
                    DebugConsole.Log<MusicManager>($"currentTrackInfo: {_str}".Clrd("#FF5A5A"), null, true, false, true);
                }
                #endregion
                OverlayAudioSource();
                PlayTrack(currentTrackInfo);
                musicAudioSource.Pause();
            }
            else
            {
                StopAltAudioSource();
            }
            if (!musicAudioSource.isPlaying)
                musicAudioSource.Playback();

            var startSample = (int)(currentTrackInfo.StartAtSec * musicAudioSource.clip.frequency);
            var time = (int)(currentTrackInfo.EndAtSec * musicAudioSource.clip.frequency) - startSample;
            if (!currentTrackInfo.LoopOverlap)
                musicAudioSource.timeSamples = Math.Max(musicAudioSource.timeSamples - time, 0);
        }
    }
    private void HandleNextTrackPlay(TrackQueueEntry _trackQueueEntry)
    {
        #region IF MUSIC NOT PLAYING
        if (!musicAudioSource.isPlaying)
        {
            PlayTrack(_trackQueueEntry);
            trackQueue.Remove(_trackQueueEntry);
        }
        #endregion
        #region ELSE IF MUSIC IS PLAYING
        else
        {
            if (musicAudioSource.time >= _trackQueueEntry.QueueInTimeSec)
            {
                #region UNLOAD AUDIO
                try
                {
                    if (musicAudioSource.clip != null && !string.IsNullOrEmpty(CurrentTrackInfo.TrackName) && CurrentTrackAudioSFX.memoryOptions.IsFlagSet(AudioSFXMemoryOptions.UnloadOnceFinished) && _trackQueueEntry.TrackName != CurrentTrackInfo.TrackName)
                    {
                        musicAudioSource.clip.UnloadAudioData();
                        Snitch($"UnloadAudioData(): " + $"{musicAudioSource.clip.name}".QtClrd("#FF5A5A"));
                    }
                }
                catch (Exception e)
                {
                    DebugConsole.LogError<MusicManager>($"[ERROR] {e}", gameObject, true, false, true);
                }
                #endregion

                #region PLAY TRACK
                PlayTrack(_trackQueueEntry);
                trackQueue.Remove(_trackQueueEntry);
                #endregion
            }

        }
        #endregion
    }
    /// <summary>
    /// Switches musicAudioSource to another audiosource on this object, leaving the current one playing.
    /// </summary>
    private void OverlayAudioSource()
    {
        if (!musicAudioSource.isPlaying) return;
        AudioSource _new = GetAudioSources().Where(x => x != musicAudioSource).First();
        musicAudioSource = _new;
    }
    public void StopAltAudioSource()
    {
        foreach (AudioSource _as in GetAudioSources())
        {
            if (_as != musicAudioSource)
                _as.Stop();
        }
    }
    public void ActuallyStopHolyShit()
    {
        Snitch($"ActuallyStopHolyShit(): CALLED!");
        ClearQueue();
        currentTrackInfo.Loop = false;
        foreach (AudioSource _as in GetAudioSources())
        {
            _as.Stop();
        }
    }

    void TryPreloadTracks()
    {
        foreach (var KVP in tracks)
        {
            KVP.Value.TryPreload();
        }
    }
    #endregion
    private void Awake()
    {
        TrySetSingleton();
        TryPreloadTracks();
    }
    private void Start()
    {
        QueuedTrackAsync_Start();
    }
    private void Update()
    {
        if (matchPitchToTimescale)
        {
            if (musicAudioSource != null)
                musicAudioSource.pitch = Mathf.Lerp(1, Time.timeScale, timeScalePitchInfluece);
        }
    }

    void Snitch(string _log)
    {
        if (snitch)
        {
#if UNITY_EDITOR
            DebugConsole.Log<MusicManager>(_log, null, true, false, true);
#endif
        }
    }
    #endregion
}
