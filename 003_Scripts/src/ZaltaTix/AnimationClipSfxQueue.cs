using System;
using System.Diagnostics.CodeAnalysis;
using BraleDor;
using MyBox;
using UnityEngine;
using UnityEngine.Audio;

namespace ZaltaTix
{
    /// <summary>
    /// Serializable struct that holds automated SFX data sent to SFXSourcePool.SpawnSFX
    /// </summary>
    [Serializable]
    public struct AnimationClipSfxQueue
    {
        /// <summary>
        /// The frame to play the SFX.
        /// </summary>
        public int queueFrame;

        /// <summary>
        /// SFX to play
        /// </summary>
        public AudioClip sfx;

        /// <summary>
        /// The AudioMixer to route this SFX to
        /// </summary>
        public AudioMixerGroup audioMixerGroup;

        /// <summary>
        /// Position local to the parent's coordinate frame
        /// </summary>
        public Vector3 localPosition;

        /// <summary>
        /// Struct fields cannot carry initializers, so an entry built in code starts with this at 0
        /// unless set explicitly.
        /// </summary>
        public float volume;

        /// <summary>
        /// Also starts at 0 for entries built in code, so set it for each one.
        /// </summary>
        public float pitch;

        /// <summary>
        /// In Unity's AudioSource convention 0 is fully 2D and 1 fully 3D; the struct default is 0.
        /// </summary>
        public float spatialBlend;
    }

    /// <summary>
    /// Stores information for a Map that uses the SFX Name in AnimationClipSfxQueueController's SFXQueue as the key<br></br>
    /// The queueFrame index of that sfx in the List
    /// </summary>
    [Serializable]
    public struct AnimationClipSfxQueue_KVP
    {
        /// <summary>
        /// The name of the AnimationClip
        /// </summary>
        public string key;

        /// <summary>
        /// Should be: AnimationClipSfxQueue[]
        /// </summary>
        public AnimationClipSfxQueue[] value;
    }

    /// <summary>
    /// Stores information for a dictionary<br></br>
    /// The dictionary's key needs to be defined by you. I use the name of an associated AnimationClip.<br></br>
    /// I created this for AnimationClipSfxQueueController.cs
    /// </summary>
    [Serializable]
    public struct AnimationClipMetaData_KVP
    {
        /// <summary>
        /// Should be for AnimationClip.name
        /// </summary>
        public string key;

        /// <summary>
        /// Metadata key/value pairs to be passed for various things.<br></br>
        /// Example: "AmmoToSpawn" , "3"
        /// </summary>
        public string value;
    }
}
