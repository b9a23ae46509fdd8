/*
 * Serializable sound cue data: each entry pairs a frame number with an audio clip, mixer group,
 * local position and playback settings, and keyed pairs group entries.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Animations;

namespace DalmeTia
{
    [System.Serializable]
    public struct AnimationClipSfxQueue
    {
        public int queueFrame;
        public AudioClip sfx;
        public AudioMixerGroup audioMixerGroup;
        public Vector3 localPosition;
        public float volume;
        public float pitch;
        public float spatialBlend;
    }

    [System.Serializable]
    public struct AnimationClipSfxQueue_KVP
    {
        public string key;
        public AnimationClipSfxQueue[] value;
    }
}
