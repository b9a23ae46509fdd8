/*
 * Spawns a pooled audio effect at a configured point and can keep the spawned source attached to
 * this object. Playback asks SFXSourcePool for a source, stores the returned AudioSource, and when
 * following is on uses TryGetAudioSource to confirm it before adding a parent constraint. Playback
 * runs from OnEnable when playOnAwake is set, so it plays on every enable, not only the first. The
 * IForceInitialize hook only preloads the effect and spawns nothing.
 */
using BraleDor;
using UnityEngine;
using VInspector;
using XtraOps;

public class AudioSFXSource : MonoBehaviour, IForceInitialize
{
    #region IForceInitialize
    [Foldout("IForceInitialize")]
    [SerializeField]
    private bool forceInitialize = true;
    bool IForceInitialize.ForceInitialize => forceInitialize;

    bool IForceInitialize.Initialized { get; set; }
    void IForceInitialize.Init()
    {
        audioSFX.TryPreload();
    }
    #endregion

    [SerializeField]
    private Vector3 position;
    public Vector3 Position => position;

    [SerializeField]
    private bool useLocalPosition = true;
    public bool UseLocalPosition => useLocalPosition;

    [SerializeField]
    private AudioSFX audioSFX;
    public AudioSFX AudioSFX => audioSFX;

    [SerializeField]
    private bool playOnAwake;
    public bool PlayOnAwake => playOnAwake;

    [SerializeField]
    private bool followGameObject;
    public bool FollowGameObject => followGameObject;

    [SerializeField]
    private AudioSource audioSource;

    [UnityEventCallback]
    public void SpawnAudioSFX()
    {
        // The source returned by the pool is discarded here and audioSource is not updated, so
        // TryGetAudioSource and following never see sounds started this way.
        DebugOps.Warning("[WARNING] SpawnAudioSFX(): This function is depricated! Use Playback() instead!", null);

        Vector3 _spawnPosition = position;

        if (SFXSourcePool.Instance == null)
        {
            Debug.LogError("ERROR: SFXSourcePool.Instance is null! Unable to spawn AudioSFX.", gameObject);
            return;
        }

        // With the local option on, position is an offset in this object's space, including
        // rotation and scale: an offset (0,1,0) on an unrotated, unscaled object at (5,0,0) spawns
        // at (5,1,0).
        if (useLocalPosition)
        {
            _spawnPosition = transform.TransformPoint(_spawnPosition);
        }

        SFXSourcePool.Instance.SpawnSFX(_spawnPosition, audioSFX, false, false, false, false, false, 128, 0f, 0.3333333f, 0f, AudioRolloffMode.Logarithmic, 1f, 500f);
    }

    private AudioSource SpawnAudioSFX_New()
    {
        Vector3 _spawnPosition = position;

        if (SFXSourcePool.Instance == null)
        {
            Debug.LogError("ERROR: SFXSourcePool.Instance is null! Unable to spawn AudioSFX.", gameObject);
            return null;
        }

        if (useLocalPosition)
        {
            _spawnPosition = transform.TransformPoint(_spawnPosition);
        }

        // Uses the same fixed spawn arguments as the deprecated path, but hands back the pool's
        // source, or null when no pool exists.
        return SFXSourcePool.Instance.SpawnSFX(_spawnPosition, audioSFX, false, false, false, false, false, 128, 0f, 0.3333333f, 0f, AudioRolloffMode.Logarithmic, 1f, 500f);
    }

    public void Playback()
    {
        // Each call replaces the previous reference, so only the latest spawned source is tracked;
        // a null result makes TryGetAudioSource return false and skips following.
        audioSource = SpawnAudioSFX_New();

        if (followGameObject && TryGetAudioSource(out AudioSource _spawnedSource))
        {
            // The offset passed is the spawned source's current position expressed in this
            // object's local space.
            AnimatorOps.AddParentConstraint(_spawnedSource.gameObject, gameObject, transform.InverseTransformPoint(_spawnedSource.gameObject.transform.position), Vector3.zero);
        }
    }

    /// <summary>
    /// Succeeds only when a source exists, is active in the hierarchy and still holds this effect's
    /// clip; a pooled source whose clip no longer matches is treated as no longer belonging to this
    /// component.
    /// </summary>
    public bool TryGetAudioSource(out AudioSource _audioSource)
    {
        _audioSource = null;

        if (audioSource == null)
            return false;

        if (!audioSource.gameObject.activeInHierarchy)
            return false;

        if (audioSource.clip != audioSFX.audioClip)
            return false;

        _audioSource = audioSource;
        return true;
    }

    private void OnEnable()
    {
        if (playOnAwake)
        {
            Playback();
        }
    }

    [SerializeField]
    private bool debugLog = true;

    [Header("DEBUG OPTIONS:")]
    [ShowInInspector]
    public static bool s_debugLog = true;

    private void Log(string _message, GameObject _context = null)
    {
    }
    private void LogError(string _message, GameObject _context = null)
    {
    }
}
