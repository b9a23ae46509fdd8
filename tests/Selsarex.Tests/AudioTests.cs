using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using Xunit;

namespace Selsarex.Tests
{
    /// <summary>001_Selsarex: the SFX pool and its mixer, the SFX emitter and the music queue, as the boot scene holds them.</summary>
    public class AudioTests : EngineTest
    {
        /// <summary>
        /// The clip has 44100 × seconds samples at 44100 Hz, so it lasts exactly the given seconds:
        /// 0.5 gives 22050 samples.
        /// </summary>
        static AudioSFX Sfx(string name, float seconds, AudioSFXMemoryOptions options = 0) =>
            new AudioSFX { audioClip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false), memoryOptions = options, volume = 0.8f };

        [Fact]
        public void SFXPool_PlaysReclaimsAndKeepsTheMasterVolume()
        {
            // Saved before Boot.Load so the pool reads it when it starts, which the mixer check
            // below relies on.
            PlayerPrefs.SetFloat("master.Volume", 0.5f);
            Boot.Load();
            Engine.Frame();
            var pool = SFXSourcePool.Instance;
            AudioMixer mixer = pool.MasterAudioMixerGroup.audioMixer;
            Assert.Equal(32, pool.transform.childCount);
            mixer.GetFloat("master.Volume", out float db);
            Assert.Equal(SFXSourcePool.LinearToDecibel(0.5f, -80f, 5f), db);   // the saved master volume, applied at start

            var click = Sfx("click", 0.5f, AudioSFXMemoryOptions.UnloadOnceFinished);
            AudioSource source = pool.SpawnSFX(new Vector3(1, 2, 3), click);
            Assert.True(source.isPlaying);
            Assert.Equal(0.8f, source.volume);
            Assert.Equal(new Vector3(1, 2, 3), source.transform.position);
            // A spawned source leaves the pool's hierarchy while it plays and is parented back
            // under the pool once reclaimed.
            Assert.Null(source.transform.parent);
            // 0.6 s of frames runs past the 0.5 s clip; with UnloadOnceFinished the clip's data is
            // also unloaded.
            Engine.RunFor(0.6f);
            Assert.False(source.gameObject.activeSelf);                          // reclaimed once the clip ended
            Assert.Same(pool.transform, source.transform.parent);
            Assert.Equal(AudioDataLoadState.Unloaded, click.audioClip.loadState);

            var emitter = new GameObject("emitter").AddComponent<AudioSFXSource>().Set("audioSFX", Sfx("hum", 1f)).Set("position", Vector3.up);
            emitter.transform.position = new Vector3(5, 0, 0);
            emitter.Playback();
            Assert.True(emitter.TryGetAudioSource(out var hum));
            Assert.Equal(new Vector3(5, 1, 0), hum.transform.position);

            // +20 dB is a tenfold amplitude gain, so the requested 2 is stored on the source as 2
            // / 10 = 0.2.
            pool.SetSFXAudioSourceVolume_Unlocked(hum, 2f);                    // past 1: moved to the boosted group (+20 dB)
            Assert.Same(pool.AMG_SFXDiegeticBoosted, hum.outputAudioMixerGroup);
            Assert.Equal(0.2f, hum.volume, 4);
            pool.StopAllSFX();
            Assert.False(hum.isPlaying);

            pool.SetMasterVolume(0.25f);
            pool.SaveMasterVolume();
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("master.Volume"), 4);
            pool.SetAmgMusicVolume_Linear(0.5f);
            Assert.True(pool.TryGetAmgMusicVolume_Linear(out float music));
            // The expected value is the same linear-to-decibel-to-linear round trip, not 0.5
            // itself, compared to four places.
            Assert.Equal(SFXSourcePool.DbToLinear(SFXSourcePool.LinearToDecibel(0.5f)), music, 4);
        }

        [Fact]
        public void Music_QueuesLoopsAndKeepsTheBeat()
        {
            Boot.Load();
            var music = MusicManager.Instance;
            var logs = new List<string>();
            // The handler is attached only around the bad enqueue, so logs holds just that call's
            // messages.
            Application.LogCallback onLog = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            music.EnqueueTrack("nope", 0f, false, 0f, 1f, false, false, 120);
            Application.logMessageReceived -= onLog;
            Assert.Contains(logs, l => l.Contains("Track \"nope\" not found!"));
            Assert.Equal(0, music.GetQueueLength());

            music.EnqueueTrack("intro", 3f, false, 0f, 120f, false, false, 120);  // nothing plays: starts at once
            music.EnqueueTrack("main", 3f, false, 10f, 20f, true, false, 120);    // in at intro's 3 s, looping 10..20 s
            Engine.RunFor(2.1f);
            Assert.Equal("intro", music.MusicAudioSource.clip.name);
            Assert.InRange(music.MusicAudioSource.time, 2f, 2.1f);                 // played on, not restarted
            // At about 2.1 s, 120 bpm has passed 4.2 beats; the next beat boundary after that is 5
            // × 0.5 = 2.5 s.
            Assert.Equal(5, music.GetCurrentTrackBeat());                          // 120 bpm: a beat every 0.5 s
            Assert.Equal(2, music.GetCurrentTrackMeasure());
            Assert.Equal(2.5f, music.GetCurrentTrackNextBeatTimeSec());
            Assert.Equal(1, music.GetQueueLength());

            // About 3.1 s in, past intro's 3 s switch point, so main has taken the source and the
            // queue is empty.
            Engine.RunFor(1f);
            Assert.Equal("main", music.MusicAudioSource.clip.name);
            Assert.Equal(0, music.GetQueueLength());
            Engine.RunFor(12f);
            Assert.InRange(music.MusicAudioSource.time, 10f, 20f);                 // looped back into 10..20 s
            Assert.True(music.MusicAudioSource.isPlaying);

            Time.timeScale = 2f;
            Engine.Frame();
            Assert.Equal(1.5f, music.MusicAudioSource.pitch);                      // pitch follows the time scale halfway
            music.ActuallyStopHolyShit();
            Engine.RunFor(1f);
            Assert.False(music.MusicAudioSource.isPlaying);
        }
    }
}
