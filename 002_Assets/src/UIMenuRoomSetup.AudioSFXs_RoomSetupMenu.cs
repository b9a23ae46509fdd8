using System;
using UnityEngine;

public partial class UIMenuRoomSetup
{
    /// <summary>The room menu's sounds: a player readies up (guest and roster), the countdown starts and ticks.</summary>
    [Serializable]
    private class AudioSFXs_RoomSetupMenu
    {
        /// <summary>
        /// The ready sounds are plain AudioSources, but the countdown sounds use the AudioSFX type.
        /// </summary>
        public AudioSource sfxGuestReady;
        public AudioSource sfxPlayerReady;
        public AudioSFX sfxCountdownStart;
        public AudioSFX sfxCountdownTick;
    }
}
