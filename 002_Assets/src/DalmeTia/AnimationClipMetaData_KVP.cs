/*
 * Serializable pairs linking a string key to a string value, and a clip name to its animation clip
 * playables.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Animations;

namespace DalmeTia
{
    [System.Serializable]
    public struct AnimationClipMetaData_KVP
	{
		public string key;
		public string value;
	}

	[System.Serializable]
	public struct AnimationClipPlayables_KVP
	{
		public string ClipName;
		public AnimationClipPlayable[] Playables;
    }
}
