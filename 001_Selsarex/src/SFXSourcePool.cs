/*
 * Keeps one persistent pool of AudioSource objects and drives the AudioMixer volume and lowpass
 * parameters for the master, music and effect tracks. SpawnSFX takes a free source through
 * PopFromPool, configures and plays it, and starts AwaitReclaim_RT. That coroutine waits for
 * playback to end, then deactivates the object and parents it back under the pool, and that
 * inactive state is what PopFromPool treats as free. A source with a ParentConstraint is also
 * watched by TryAwaitMissingParent_Async, which can stop it early so the reclaim finishes. The
 * mixer helpers are reached through the static Instance set in Awake, and LoadAudioSettings
 * restores the saved master volume on Start.
 */
using BraleDor;
using Cysharp.Threading.Tasks;
using MyBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Audio;
using UnityEngine.UI;
using XtraOps;

public class SFXSourcePool : MonoBehaviour
{

    /// //// ///
    /// METHOD CODE BREAK LINE: SINGLETON:
    /// //// ///

    public static SFXSourcePool Instance;
    /// <summary>
    /// Called from Awake. The first instance claims Instance and survives scene loads, and any
    /// later copy destroys its own GameObject, so a scene can carry one without duplicating the
    /// pool.
    /// </summary>
    public void TrySetSingleton()
    {
        // A repeat call on the registered instance does nothing, so the instance is not destroyed
        // by its own check.
        if (Instance == this) return;

        if (Instance == null)
        { Instance = this; DontDestroyOnLoad(gameObject); }
        else
        { Destroy(gameObject); }
    }
    

    /// //// ///
    /// METHOD CODE BREAK LINE: OBJECT POOLING:
    /// //// ///

    [SerializeField]
    private int size                               = 32;
    /// <summary>
    /// Prefab copied for every pool entry and for the overflow case in PopFromPool. It must carry
    /// an AudioSource, because SpawnSFX calls GetComponent&lt;AudioSource&gt; on each popped
    /// object.
    /// </summary>
    [SerializeField]
    private GameObject entSfxSource                = null;
    /// <summary>
    /// Null until built. Once built it holds every source created, including overflow copies, with
    /// the least recently handed-out entry at the front.
    /// </summary>
    [SerializeField]
    private Queue<GameObject> entSFXSourcePool     = null;

    /// <summary>
    /// Fills the queue with size inactive copies parented under this object. Start runs it through
    /// a deferred Invoke, unless a first PopFromPool has already built it.
    /// </summary>
    private void LoadObjectPool()
    {
        // This guard makes the later of the two callers a no-op, so the pool is never built twice.
        if (entSFXSourcePool != null) return;

        entSFXSourcePool = new Queue<GameObject>();

        for (int x = 0; x < size; x++)
        {
            GameObject temp = entSfxSource.Instantiate();
            temp.transform.SetParent(this.transform);
            // Inactive marks the entry as free for PopFromPool.
            temp.SetActive(false);
            entSFXSourcePool.Enqueue(temp);
        }
    }

    /// <summary>
    /// Round-robin search. It checks up to size entries from the front, re-queues any still active,
    /// and takes the first inactive one. For example, with size 32 and all 32 playing, each of the
    /// 32 dequeued entries goes back, a new copy is made and queued, and the queue grows to 33.
    /// Only size entries are checked even after such growth.
    /// </summary>
    public GameObject PopFromPool(Vector3 position)
    {
        if (entSFXSourcePool == null)
        {
            LoadObjectPool();
        }

        GameObject instance = null;
        for (int attempt = 0; attempt < size; attempt++)
        {
            instance = entSFXSourcePool.Dequeue();
            if (instance == null)
            {
                Log("WHAAT!!!??!?!??", instance);
            }
            if (!instance.activeInHierarchy)
            { break; }
            else
            {
                Log("AudioSource is still in use! Skipping...");
                // Pushed to the back so the next attempt looks at a different entry.
                entSFXSourcePool.Enqueue(instance);
                instance = null;
            }
        }
        if (instance == null)
        {
            Log("WARNING: SFX pool ran out!!!! Instantiating.");
            // This copy joins the queue below. AwaitReclaim_RT parents it under the pool when it
            // finishes, like every other entry.
            instance = entSfxSource.Instantiate();
        }

        // Detached from the pool object so the sound sits at the given world position.
        instance.transform.SetParent(null);
        instance.transform.position = position;
        instance.SetActive(true);
        // Every returned object goes to the back of the queue, so the source just handed out is
        // the last one checked next time.
        entSFXSourcePool.Enqueue(instance);
        return instance;
    }

    [SerializeField]
    [Header("DEBUG OPTIONS:")]
    private bool debugLog = true;
    /// <summary>
    /// Returns a source to the pool after it stops. StartCoroutine runs up to the first yield at
    /// once, and SpawnSFX starts this before assigning the clip. The first yield therefore lets
    /// those settings land before the clip is inspected.
    /// </summary>
    private IEnumerator AwaitReclaim_RT(AudioSource _audioSource, bool _unloadAudioClip = false)
    {
        yield return YieldOps.FixedUpdate;

        // Waits each frame while clip data loads, so a clip still loading in the background, and
        // so not yet playing, isn't taken as finished.
        while (_audioSource.clip.loadState != AudioDataLoadState.Loaded)
        {
            yield return null;
        }

        // Polled 15 times a second. If it stops the source, the isPlaying loop below ends.
        TryAwaitMissingParent_Async(_audioSource, 15).Forget();

        // Checked each fixed step. A looping source keeps its object out of the pool until
        // something stops it, such as StopAllSFX.
        while (_audioSource.isPlaying)
        {
            yield return YieldOps.FixedUpdate;
        }

        // Only the AudioSFX overload of SpawnSFX passes true, from its UnloadOnceFinished memory
        // option.
        if (_unloadAudioClip)
        {
            _audioSource.clip.UnloadAudioData();
        }

        // Clears the constraint sources so a reused object does not keep following its previous
        // parent.
        _audioSource.gameObject.ClearParentConstraintSources();

        // Deactivating marks the entry free for PopFromPool. Reparenting puts it back under the
        // pool object, overflow copies included.
        _audioSource.gameObject.SetActive(false);
        _audioSource.gameObject.transform.SetParent(transform);
    }

    /// <summary>
    /// Polls the source's ParentConstraint and stops the source once
    /// HasMissingParentConstraintSource reports true. A source without a ParentConstraint returns
    /// at once. The delay is computed as 1_000 / _clockFreq in integer division before rounding, so
    /// 15 gives 66 ms, and _clockFreq must not be zero.
    /// </summary>
    public async UniTask TryAwaitMissingParent_Async(AudioSource _audioSource, int _clockFreq)
    {
        ParentConstraint parentConstraint = _audioSource.gameObject.GetComponent<ParentConstraint>();
        if (parentConstraint == null) return;

        while (true)
        {
            // Unity's null check also catches a destroyed source. That case, or playback already
            // ending, exits without calling Stop.
            if (_audioSource == null) return;
            if (!_audioSource.isPlaying) return;

            if (parentConstraint.HasMissingParentConstraintSource()) break;

            // With CancellationToken.None, the loop ends only through the checks above.
            await UniTask.Delay(
                Mathf.RoundToInt(1_000 / _clockFreq),
                cancellationToken: CancellationToken.None
                );
        }

        // Stopping ends the isPlaying wait in AwaitReclaim_RT, which then reclaims the object.
        _audioSource.Stop();
    }

    /// //// ///
    /// METHOD CODE BREAK LINE: AUDIOMIXER MANAGEMENT:
    /// //// ///

    [VInspector.Foldout("Audio Mixer Groups:")]
    [SerializeField]
    private AudioMixerGroup masterAudioMixerGroup;
    [SerializeField]
    private AudioMixerGroup amg_Music;
    [SerializeField]
    private AudioMixerGroup amg_sfxDiegetic;
    [SerializeField]
    private AudioMixerGroup amg_sfxDiegeticBoosted;
    [SerializeField]
    private AudioMixerGroup amg_sfxNondiegetic;
    [SerializeField]
    private AudioMixerGroup amg_sfxIsolated;

    /// <summary>
    /// Every volume and lowpass accessor below goes through this group's audioMixer, so it must be
    /// assigned.
    /// </summary>
    public AudioMixerGroup MasterAudioMixerGroup { get { return masterAudioMixerGroup; } }
    [XtraOps.UnityEventCallback]
    public void SetMasterVolume(float _volume)
    {
        // Maps onto -80..+5 dB rather than -80..0, giving the master track 5 dB of headroom. For
        // example, 0.25 gives t = log10(0.25)/log10(0.00001) ≈ 0.12, which is about -5.2 dB.
        MasterAudioMixerGroup.audioMixer.SetFloat("master.Volume", LinearToDecibel(
            _volume,
            audiomixerUnityEditorMinDb,
            audiomixerMasterMaxDb
            ));
    }

    /// <summary>
    /// Reads the mixer's current master dB and stores it as a linear value over the same -80..+5
    /// range as SetMasterVolume, so -5.2 dB saves as about 0.25.
    /// </summary>
    public void SaveMasterVolume()
    {
        float db = 0.25f;
        _ = MasterAudioMixerGroup.audioMixer.GetFloat("master.Volume", out db);
        PlayerPrefs.SetFloat("master.Volume",
            DecibelToLinear
            (
                db,
                audiomixerUnityEditorMinDb,
                audiomixerMasterMaxDb
            ));
    }

    /// <summary>
    /// Restores the saved master level (0.25 when nothing is saved) and optionally moves the slider
    /// to match. It then writes fixed defaults to the other tracks, so in this method only the
    /// master volume comes from saved settings.
    /// </summary>
    public void LoadAudioSettings(Slider _sliderObject = null)
    {
        float value = PlayerPrefs.GetFloat("master.Volume", 0.25f);

        DebugConsole.Log<SFXSourcePool>($"loadedMasterVolume: { value.Colored("%") } " +
                         $"({ (value * 2f).Colored("f") }; " +
                         $"{ LinearToDecibel(value, audiomixerUnityEditorMinDb, audiomixerMasterMaxDb).Colored("dB") })"
            );

        SetMasterVolume(value);
        if (_sliderObject != null)
        {
            _sliderObject.value = value;
        }



        // Guarantee initial values at 0 dB:
        Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume",              audiomixerInitialVol);
        // 0 dB is unity gain on these tracks, leaving overall level to the master track.
        Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfx.Volume",                audiomixerInitialVol);
        Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume",        audiomixerInitialVol);
        // A linear 5 maps through LinearToDecibelUnclamped to about +11.2 dB.
        Instance.SetAmgSfxDiegeticBoostedVolume_Linear(audiomixerInitialDiegeticBoostLinearVol);
        // Writes the same parameter again, so the serialized default (20 dB unless changed in the
        // Inspector) is the value left after this method.
        Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegeticBoosted.Volume", amgSfxDiegeticBoostedVolumeDbDefault);
        Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume",     audiomixerInitialVol);
        Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxIsolated.Volume",        audiomixerInitialVol);
        // Requests 48 kHz, then reads the value back. If the mixer reports below 21 kHz, 22 kHz is
        // set. A failed read returns 22 kHz and skips that reset.
        SetAmgMusicLowpass(audioMixerMusicOriginalLowpassFreq);

        if (GetAmgMusicLowpass() < 21_000f)
        {
            SetAmgMusicLowpass(22_000);
        }
    }


    public AudioMixerGroup AMG_Music { get { return amg_Music; } }
    [SerializeField]
    private string amgMusicVolumeParameterName = "music.Volume";
    /// <summary>
    /// Returns false when the mixer has no exposed parameter by that name.
    /// </summary>
    public bool TryGetAmgMusicVolume_dB(out float _volumeDb)
    {
        return MasterAudioMixerGroup.audioMixer.GetFloat(amgMusicVolumeParameterName, out _volumeDb);
    }
    /// <summary>
    /// Converts with the 20·log10 relation of DbToLinear, so -20 dB reads as 0.1.
    /// </summary>
    public bool TryGetAmgMusicVolume_Linear(out float _volumeLinear)
    {
        float db;
        bool success = TryGetAmgMusicVolume_dB(out db);

        // _volumeLinear is filled even when the read fails, so check the returned flag.
        _volumeLinear = DbToLinear(db);
        return success;
    }
    public void SetAmgMusicVolume_dB(float _dB)
    {
        MasterAudioMixerGroup.audioMixer.SetFloat(amgMusicVolumeParameterName, _dB);
    }
    /// <summary>
    /// Uses the -80..0 dB log mapping, so 0.1 writes -16 dB.
    /// </summary>
    public void SetAmgMusicVolume_Linear(float _linearVolume)
    {
        SetAmgMusicVolume_dB(
            LinearToDecibel(_linearVolume, audiomixerUnityEditorMinDb, audiomixerUnityEditorMaxDb)
            );
    }

    /// <summary>
    /// Frequency in Hz, written straight to the music lowpass parameter.
    /// </summary>
    public void SetAmgMusicLowpass(float _freq)
    {
        MasterAudioMixerGroup.audioMixer.SetFloat(audioMixerMusicLowpassParameterName, _freq);
    }
    /// <summary>
    /// Falls back to 22 kHz when the parameter cannot be read.
    /// </summary>
    public float GetAmgMusicLowpass()
    {
        bool success = MasterAudioMixerGroup.audioMixer.GetFloat(audioMixerMusicLowpassParameterName, out float lowpass);

        if (success) return lowpass;
        else return 22_000f;
    }

    public AudioMixerGroup AMG_SFXDiegetic { get { return amg_sfxDiegetic; } }
    [SerializeField]
    private string amgSfxDiegeticParameter = "sfxDiegetic.Volume";
    public bool TryGetAmgSfxDiegeticVolume_dB(out float _dB)
    {
        return MasterAudioMixerGroup.audioMixer.GetFloat(amgSfxDiegeticParameter, out _dB);
    }
    public bool TryGetAmgSfxDiegeticVolume_Linear(out float _volumeLinear)
    {
        float db;
        bool success = TryGetAmgSfxDiegeticVolume_dB(out db);

        _volumeLinear = DbToLinear(db);
        return success;
    }
    public void SetAmgSfxDiegeticVolume_dB(float _dB)
    {
        MasterAudioMixerGroup.audioMixer.SetFloat(amgSfxDiegeticParameter, _dB);
    }
    /// <summary>
    /// Same mapping as the music setter: 0.1 writes -16 dB, and 1 or more writes 0 dB.
    /// </summary>
    public void SetAmgSfxDiegeticVolume_Linear(float _linearVolume)
    {
        SetAmgSfxDiegeticVolume_dB(
            LinearToDecibel(_linearVolume, audiomixerUnityEditorMinDb, audiomixerUnityEditorMaxDb)
            );
    }


    public AudioMixerGroup AMG_SFXDiegeticBoosted { get { return amg_sfxDiegeticBoosted; } }
    [SerializeField]
    private string amgSfxDiegeticBoostedParameter = "sfxDiegeticBoosted.Volume";
    [SerializeField]
    private float amgSfxDiegeticBoostedVolumeDbDefault = 20f;
    public bool TryGetAmgSfxDiegeticBoostedVolume_dB(out float _dB)
    {
        return MasterAudioMixerGroup.audioMixer.GetFloat(amgSfxDiegeticBoostedParameter, out _dB);
    }
    /// <summary>
    /// Reads through Instance's mixer over a -80..+20 dB range, so 20 dB reads as 1.0 and 0 dB
    /// reads as 0.1.
    /// </summary>
    public bool TryGetAmgSfxDiegeticBoostedVolume_Linear(out float _volumeLinear)
    {
        bool success = Instance.AMG_SFXDiegeticBoosted.audioMixer.GetFloat(amgSfxDiegeticBoostedParameter, out float volumeDb);

        _volumeLinear = DecibelToLinear(volumeDb, audiomixerUnityEditorMinDb, 20f);

        return success;
    }
    /// <summary>
    /// The linear value is allowed to go beyond 1.0f.
    /// </summary>
    public void SetAmgSfxDiegeticBoostedVolume_Linear(float _linearVolume)
    {
        // Unclamped mapping at 16 dB per decade: 5 gives about +11.2 dB and 10 gives +16 dB.
        SetAmgSfxDiegeticBoostedVolume_dB(
            LinearToDecibelUnclamped(_linearVolume)
            );
    }
    public void SetAmgSfxDiegeticBoostedVolume_dB(float _dB)
    {
        MasterAudioMixerGroup.audioMixer.SetFloat(amgSfxDiegeticBoostedParameter, _dB);
    }
    /// <summary>
    /// Moves a source to the boosted track while keeping its audible level, by scaling volume by
    /// the diegetic track's gain over the boosted track's gain. For example, diegetic at 0 dB (gain
    /// 1) and boosted at 20 dB (gain 10) turn volume 0.8 into 0.08, and 0.08 × 10 equals 0.8 × 1.
    /// </summary>
    public void BoostSFXAudioSourceMaxVolume(ref AudioSource _audioSource)
    {
        AudioMixerGroup currMixerGroup = _audioSource.outputAudioMixerGroup;
        AudioMixerGroup boostedMixerGroup = Instance.AMG_SFXDiegeticBoosted;

        // Already boosted
        if (currMixerGroup == boostedMixerGroup) return;

        // Get current (normal) track volume in dB
        float currTrackDb = 0f;
        // After these reads currTrackDb and boostedTrackDb hold linear gains. A failed read leaves
        // its value at 0. A zero boosted gain skips the scaling, while a zero diegetic gain with a
        // readable boosted gain sets the volume to 0.
        if (boostedMixerGroup.audioMixer.GetFloat(amgSfxDiegeticParameter, out float tmpCurrTrackVol))
        {
            currTrackDb = Mathf.Pow(10f, tmpCurrTrackVol / 20f); // convert dB → linear
        }

        // Get boosted track volume in dB
        float boostedTrackDb = 0f;
        if (boostedMixerGroup.audioMixer.GetFloat(amgSfxDiegeticBoostedParameter, out float tmpBoostedTrackVol))
        {
            boostedTrackDb = Mathf.Pow(10f, tmpBoostedTrackVol / 20f); // convert dB → linear
        }

        // Scale the AudioSource's volume

        if (boostedTrackDb > 0f)
        {
            _audioSource.volume *= (currTrackDb / boostedTrackDb);
        }

        // Now switch the output to the boosted group
        _audioSource.outputAudioMixerGroup = Instance.AMG_SFXDiegeticBoosted;
    }
    /// <summary>
    /// Lets callers ask for volumes above 1 by routing the source to the boosted track and dividing
    /// by that track's gain. For example, with boosted at 20 dB (gain 10), 3.0 becomes volume 0.3,
    /// while 15 would need 1.5 and is clamped to 1. The boosted track's gain is therefore the
    /// ceiling.
    /// </summary>
    public void SetSFXAudioSourceVolume_Unlocked(AudioSource _audioSource, float _linearVolume)
    {
        if (_linearVolume > 1.0f)
        {
            BoostSFXAudioSourceMaxVolume(ref _audioSource);
        }

        // A source already on the boosted track is divided even for values up to 1, so 0.5 becomes
        // 0.05.
        if (_audioSource.outputAudioMixerGroup == Instance.AMG_SFXDiegeticBoosted)
        {
            float currTrackDb = 0f;

            Instance.AMG_SFXDiegeticBoosted.audioMixer.GetFloat(amgSfxDiegeticBoostedParameter, out float tmpCurrBoostedTrackVol);

            // currTrackDb stays 0, so currTrackLin is 1 and currBoostedTrackLin is simply the
            // boosted track's gain.
            float currTrackLin = Mathf.Pow(10f, currTrackDb / 20f); // convert dB → linear
            float currBoostedTrackLin = Mathf.Pow(10f, tmpCurrBoostedTrackVol / 20f) / currTrackLin; // convert dB → linear

            _audioSource.volume = Mathf.Clamp01(_linearVolume / currBoostedTrackLin);
        }
        else
        {
            // Sources on other tracks take the value directly.
            _audioSource.volume = _linearVolume;
        }
    }


    public AudioMixerGroup AMG_SFXNondiegetic { get { return amg_sfxNondiegetic; } }
    [SerializeField]
    private string amgSfxNondiegeticParameter = "sfxNondiegetic.Volume";
    /// <summary>
    /// Inverse of SetAmgSfxNondiegeticVolume_Linear over -80..0 dB, so -16 dB reads back as 0.1.
    /// </summary>
    public bool TryGetAmgSfxNondiegeticVolume_Linear(out float _volumeLinear)
    {
        bool success = MasterAudioMixerGroup.audioMixer.GetFloat(amgSfxNondiegeticParameter, out float volumeDb);

        _volumeLinear = DecibelToLinear(volumeDb, audiomixerUnityEditorMinDb, audiomixerUnityEditorMaxDb);
        return success;
    }
    public void SetAmgSfxNondiegeticVolume_dB(float _dB)
    {
        MasterAudioMixerGroup.audioMixer.SetFloat(amgSfxNondiegeticParameter, _dB);
    }
    public void SetAmgSfxNondiegeticVolume_Linear(float _linearVolume)
    {
        SetAmgSfxNondiegeticVolume_dB(
            LinearToDecibel(_linearVolume, audiomixerUnityEditorMinDb, audiomixerUnityEditorMaxDb)
            );
    }

    public AudioMixerGroup AMG_SFXIsolated { get { return amg_sfxIsolated; } }
    [SerializeField]
    private string amgSfxIsolatedParameter = "sfxIsolated.Volume";
    /// <summary>
    /// Reads back in the same -80..0 dB mapping that SetAmgSfxIsolatedVolume writes.
    /// </summary>
    public bool TryGetAmgSfxIsolatedVolume(out float _volumeLinear)
    {
        bool success = MasterAudioMixerGroup.audioMixer.GetFloat(amgSfxIsolatedParameter, out float volumeDb);

        _volumeLinear = DecibelToLinear(volumeDb, audiomixerUnityEditorMinDb, audiomixerUnityEditorMaxDb);
        return success;
    }
    public void SetAmgSfxIsolatedVolume(float _linearVolume)
    {
        MasterAudioMixerGroup.audioMixer.SetFloat(
            amgSfxIsolatedParameter,
            LinearToDecibel(_linearVolume, audiomixerUnityEditorMinDb, audiomixerUnityEditorMaxDb)
            );
    }





    /// // /// # ### ##
    /// AUDIOMIXER HELPER METHODS

    /// <summary>
    /// _minDb = Set to Minimum Volume in AudioMixer.
    /// _maxDb = Set to Maximum Volume in AudioMixer.
    /// </summary>
    /// <param name="_linearValue"></param>
    /// <param name="_minDb"></param>
    /// <param name="_maxDb"></param>
    /// <returns></returns>
    public static float LinearToDecibel(float _linearValue,
                                        float _minDb = audiomixerUnityEditorMinDb,
                                        float _maxDb = audiomixerUnityEditorMaxDb)
    {
        // Clamping caps input at 1, so _maxDb is the highest result.
        _linearValue = MathOps.Clamp01(_linearValue);
        // Spreads five decades of gain, from 1 down to 0.00001, across _maxDb.._minDb. With -80..0
        // each decade is 16 dB: 0.1 gives t = 0.2, which is -16 dB.
        return MathOps.Lerp(_maxDb, _minDb, Mathf.Log10(_linearValue) / Mathf.Log10(MinLinearValue));
    }
    /// <summary>
    /// Useful for normalization / boost systems mainly!!!!
    /// </summary>
    public static float LinearToDecibelUnclamped(float _linearValue)
    {
        // Values above 1 extrapolate past 0 dB. The Max keeps Log10 away from zero and negatives,
        // so 0 is treated as 0.00001, which is -80 dB.
        return MathOps.LerpUnclamped(audiomixerUnityEditorMaxDb,
                                     audiomixerUnityEditorMinDb,
                                     MathOps.Log10(Mathf.Max(_linearValue, MinLinearValue)) / MathOps.Log10(MinLinearValue));
    }
    public static float DecibelToLinear(float _db,
                                 float _minDb = audiomixerUnityEditorMinDb,
                                 float _maxDb = audiomixerUnityEditorMaxDb)
    {
        // Inverse of LinearToDecibel for the same range. For example, -16 dB in -80..0 gives t =
        // 0.8, exponent -1 and result 0.1. Mathf.Lerp clamps t, so results stay within 0.00001..1.
        return Mathf.Pow(10f, Mathf.Lerp(Mathf.Log10(MinLinearValue), Mathf.Log10(1f), (_db - _minDb) / (_maxDb - _minDb)));
    }

    public static float DbToLinear(float _dB)
    {
        // Standard amplitude conversion: -20 dB gives 0.1 and +20 dB gives 10. This differs from
        // the 16 dB-per-decade mapping above.
        return Mathf.Pow(10f, _dB / 20f);
    }
    public static float LinearToDb(float _linearValue)
    {
        // An input of 0 gives negative infinity.
        return 20f * Mathf.Log10(_linearValue);
    }

    /// <summary>
    /// Smallest gain the log mappings represent, which fixes their span at five decades.
    /// </summary>
    private const float MinLinearValue = 0.00001f;

    [SerializeField]
    private string[] excludeKeywords;
    [SerializeField]
    [ReadOnly]
    private string[] mixerExposedParams = { };
    public string[] ExposedParameters
    {
        // Returns the field's array itself, not a copy.
        get { return mixerExposedParams; }
    }

    /// <summary>
    /// One bit per AudioSource boolean, values 1 to 32 in bits 0–5, so a full set fits in one byte.
    /// </summary>
    [Flags]
    public enum ByteFlags : byte
    {
        None                   = 0,
        Mute                   = 1 << 0,
        BypassEffects          = 1 << 1,
        BypassListenerEffects  = 1 << 2,
        BypassReverbZones      = 1 << 3,
        PlayOnAwake            = 1 << 4,
        Loop                   = 1 << 5,
    }



    /// //// ///
    /// METHOD CODE BREAK LINE: PLAYING AUDIOBITS:
    /// //// ///

    /// <summary>
    /// Instantiates a GO in the game world, with the AudioSource as a component on it.
    /// Careful with using method that exists in the Monobehaviour that calls it!!!
    /// Particularily "gameObject." and "this."!!!!
    /// </summary>
    public AudioSource SpawnSFX(Vector3 position,
                                AudioClip clip,
                                AudioMixerGroup outputAudioMixerGroup = null,
                                bool mute = false,
                                bool bypassEffects = false,
                                bool bypassListenerEffects = false,
                                bool bypassReverbZones = false,
                                bool playOnAwake = true,
                                bool loop = false,
                                int priority = 128,
                                float volume = 1f,
                                float pitch = 1f,
                                float panStereo = 0f,
                                float spatialBlend = 1f,
                                float reverbZoneMix = 1f,
                                float dopplerLevel = 1f / 3f,
                                float spread = 0f,
                                AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic,
                                float minDistance = 1f,
                                float maxDistance = 500f)
    {
        // The reclaim coroutine starts before the clip is assigned. Its first yield lets the
        // settings below land before it inspects the source.
        AudioSource source = PopFromPool(position).GetComponent<AudioSource>();

        // Raw clips are never unloaded when they finish.
        StartCoroutine(AwaitReclaim_RT(source, false));

        source.clip = clip;
        source.outputAudioMixerGroup = outputAudioMixerGroup;
        source.mute = mute;
        source.bypassEffects = bypassEffects;
        source.bypassListenerEffects = bypassListenerEffects;
        source.bypassReverbZones = bypassReverbZones;
        // Takes the caller's playOnAwake, which defaults to true, unlike the AudioSFX overload.
        source.playOnAwake = playOnAwake;
        source.loop = loop;
        source.priority = priority;
        source.volume = volume;
        source.pitch = pitch;
        source.panStereo = panStereo;
        source.spatialBlend = spatialBlend;
        source.reverbZoneMix = reverbZoneMix;
        source.dopplerLevel = dopplerLevel;
        source.spread = spread;
        source.rolloffMode = rolloffMode;
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;

        source.Playback(-1f);

        return source;
    }

    public AudioSource SpawnSFX(Vector3 position,
                                AudioSFX _audioSFX,
                                bool mute = false,
                                bool bypassEffects = false,
                                bool bypassListenerEffects = false,
                                bool bypassReverbZones = false,
                                bool playOnAwake = false,
                                int priority = 128,
                                float panStereo = 0f,
                                float dopplerLevel = 1f / 3f,
                                float spread = 0f,
                                AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic,
                                float minDistance = 1f,
                                float maxDistance = 500f,
                                bool useSpatialBlend = true)
    {
        AudioSource source = PopFromPool(position).GetComponent<AudioSource>();

        // Whether the clip's data is unloaded on finish follows the AudioSFX memory options.
        StartCoroutine(AwaitReclaim_RT(source, _audioSFX.memoryOptions.IsFlagSet<AudioSFXMemoryOptions>(AudioSFXMemoryOptions.UnloadOnceFinished)));

        // A null clip logs an error and returns the popped source without configuring or playing
        // it.
        if (_audioSFX.audioClip == null)
        {
            DebugConsole.LogError<SFXSourcePool>("AudioSFX.clip was null!", gameObject);
            return source;
        }
        // Warns only when Preload is set and the clip is neither initialized through AudioSFX nor
        // already loaded.
        if (_audioSFX.memoryOptions.IsFlagSet<AudioSFXMemoryOptions>(AudioSFXMemoryOptions.Preload) && (!_audioSFX.Initialized && _audioSFX.audioClip.loadState != AudioDataLoadState.Loaded))
        {
            LogWarning($"AudioSFX ({ _audioSFX.audioClip}) was set to preload, but was never initialized!\n" +
                       "AudioClip will be loaded on the spot!\n" +
                       "*Did the script referencing AudioSFX properly ForceInitialize?\n" +
                       "*Was the AudioClip itself already Preloaded into memory?\n\n",
                       gameObject);
        }

        source.clip = _audioSFX.audioClip;
        source.outputAudioMixerGroup = _audioSFX.audioMixerGroup;
        source.mute = mute;
        source.bypassEffects = bypassEffects;
        source.bypassListenerEffects = bypassListenerEffects;
        source.bypassReverbZones = bypassReverbZones;
        // The playOnAwake parameter is ignored here. PopFromPool reactivates reused objects, so a
        // true flag left on a pooled source could start its old clip on activation.
        source.playOnAwake = false; // CRUCIAL TO MAKE SURE playOnAwake = false !!!!
        source.loop = _audioSFX.loop;
        source.priority = priority;
        source.volume = _audioSFX.volume;
        source.pitch = _audioSFX.pitch;
        source.panStereo = panStereo;
        // When useSpatialBlend is false, the blend is forced to 0 (fully 2D), ignoring the
        // AudioSFX value.
        source.spatialBlend = useSpatialBlend ? _audioSFX.spatialBlend : 0f;
        source.reverbZoneMix = _audioSFX.reverbZoneMix;
        source.dopplerLevel = dopplerLevel;
        source.spread = spread;
        source.rolloffMode = rolloffMode;
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;

        // LoadInBackground plays through the async path without awaiting it. AwaitReclaim_RT waits
        // for the clip to load before judging playback finished.
        if (!_audioSFX.memoryOptions.IsFlagSet<AudioSFXMemoryOptions>(AudioSFXMemoryOptions.LoadInBackground))
        {
            source.Playback(_audioSFX.startTime);
        }
        else
        {
            source.PlaybackAsync(_audioSFX.startTime).Forget();
        }

        Log($"SpawnSFX(): { source.clip.name }", gameObject);
        return source;
    }
    /// <summary>
    /// Plays at the world origin through the AudioSFX overload, with the AudioSFX's spatialBlend
    /// still applied.
    /// </summary>
    public AudioSource SpawnSFX(AudioSFX _audioSFX,
                                bool mute = false,
                                bool bypassEffects = false,
                                bool bypassListenerEffects = false,
                                bool bypassReverbZones = false,
                                bool playOnAwake = false,
                                int priority = 128,
                                float panStereo = 0f,
                                float dopplerLevel = 1f / 3f,
                                float spread = 0f,
                                AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic,
                                float minDistance = 1f,
                                float maxDistance = 500f)
    {
        return SpawnSFX(
            Vector3.zero,
            _audioSFX,
            mute,
            bypassEffects,
            bypassListenerEffects,
            bypassReverbZones,
            playOnAwake,
            priority,
            panStereo,
            dopplerLevel,
            spread,
            rolloffMode,
            minDistance,
            maxDistance);
    }

    /// <summary>
    /// Stops every source created, overflow copies included, because PopFromPool queues those too.
    /// AwaitReclaim_RT then reclaims them at the next fixed step. The queue must exist first, since
    /// a null entSFXSourcePool makes the foreach throw.
    /// </summary>
    public void StopAllSFX()
    {
        foreach (GameObject aep in entSFXSourcePool)
        {
            aep.GetComponent<AudioSource>().Stop();
        }
    }
    /// <summary>
    /// //// ///
    /// METHOD CODE BREAK LINE: MONOBEHA:
    /// //// ///
    /// </summary>
    void Awake()
    {
        // Awake runs before any Start in the same scene load, so Instance is set before other
        // objects' Start methods can reach it.
        TrySetSingleton();
    }

    // Start is called before the first frame update
    void Start()
    {
        // A zero-delay Invoke defers the pool build. An earlier SpawnSFX builds it through
        // PopFromPool instead, and the null guard prevents a second build.
        Invoke(nameof(LoadObjectPool), 0f);
        LoadAudioSettings();
    }

    /// /// ///
    /// METHOD BREAK LINE
    ///
    /// HELPER METHODS:
    /// /// ///

    private const float audiomixerInitialVol                     = 0f;
    /// <summary>
    /// Linear gain for the boosted track, about +11.2 dB through LinearToDecibelUnclamped.
    /// </summary>
    private const float audiomixerInitialDiegeticBoostLinearVol  = 5f;
    /// <summary>
    /// Bottom of the default dB mapping. Tracks other than master top out at 0 dB, while master
    /// uses the 5 dB below.
    /// </summary>
    private const float audiomixerUnityEditorMinDb               = -80f;
    private const float audiomixerUnityEditorMaxDb               = 0f;
    private const float audiomixerMasterMaxDb                    = 5f;
    /// <summary>
    /// First value LoadAudioSettings requests. If the mixer reports less than 21 kHz, it is
    /// replaced with 22 kHz.
    /// </summary>
    private const float audioMixerMusicOriginalLowpassFreq       = 48_000f;
    private const string audioMixerMusicLowpassParameterName     = "music.Lowpass";

    public void Log(string _message,
                    GameObject _context = null)
    {
    }

    private void LogWarning(string _message,
                            GameObject _context = null)
    {
    }

    private void LogError(string _message,
                          GameObject _context = null)
    {
    }
}
