using Cysharp.Threading.Tasks;
using UnityEngine;

namespace XtraOps
{
    public static class AudioSourceOps
    {
        /// <summary>Plays the source's clip, from _startTime seconds when it is 0 or more.</summary>
        public static void Playback(this AudioSource _source, float _startTime = -1f)
        {
            _source.Play();
            // A negative _startTime keeps the position Play starts from.
            if (_startTime >= 0f) _source.time = _startTime;
        }

        /// <summary>Stops a source that SFXSourcePool spawned and puts it back in the pool at once.</summary>
        public static void Return_SFXSourceToPool(this AudioSource _source)
        {
            _source.Stop();
            _source.gameObject.SetActive(false);
            // Deactivating the source and reparenting it under the pool's object is what returns
            // it to the pool.
            _source.transform.SetParent(SFXSourcePool.Instance.transform);
        }

        /// <summary>Plays the clip again from its start (a typewriter's tick).</summary>
        public static void Replay(this AudioSource _source)
        {
            // Stop comes first so that Play restarts from the beginning even while the clip is
            // still sounding.
            _source.Stop();
            _source.Play();
        }

        /// <summary>Loads the clip's audio data in the background, then plays it (see Playback).</summary>
        public static async UniTask PlaybackAsync(this AudioSource _source, float _startTime = -1f)
        {
            AudioClip clip = _source.clip;
            if (clip != null && clip.loadState != AudioDataLoadState.Loaded)
            {
                clip.LoadAudioData();
                // Only the Loading state is waited out, so a failed load also ends the wait.
                await UniTask.WaitUntil(() => clip.loadState != AudioDataLoadState.Loading);
            }

            // The source may be destroyed or given another clip during the await; in either case
            // nothing plays.
            if (_source == null || _source.clip != clip) return;
            _source.Playback(_startTime);
        }
    }
}
