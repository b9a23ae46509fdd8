// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup (Unity is not available here): no
// sound is mixed. A mixer keeps the values of its exposed parameters: SetFloat and GetFloat succeed only
// for a parameter the mixer exposes. Unity builds mixers in the editor; here code makes them.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>Stand-in: a mixer asset exposing the named parameters (each starting at 0).</summary>
        public AudioMixer(string name, params string[] exposedParameters)
        {
            this.name = name;
            foreach (var p in exposedParameters) exposed[p] = 0f;
        }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        /// <summary>Stand-in: a group of the mixer.</summary>
        public AudioMixerGroup(AudioMixer audioMixer, string name) { this.audioMixer = audioMixer; this.name = name; }
        public AudioMixer audioMixer { get; }
    }
}
