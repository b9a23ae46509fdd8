using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class UIMenuRoomSetup
{
    /// <summary>The card suit editor (a tape deck): its modal, counters, flicker lengths, auto-repeat delay and tape deck sounds.</summary>
    [Serializable]
    private class UIConfig_EditCardSuits
    {
        public GameObject modal;
        public GameObject panel;
        /// <summary>
        /// Made non-interactable while a card suit reset winds.
        /// </summary>
        public Button[] buttons;
        public Button uiEditCardSuits;
        public TextMeshProUGUI utilityCount;
        public TextMeshProUGUI redrawCount;
        public TextMeshProUGUI blankCount;
        public TextMeshProUGUI tmp_payoutWarning;
        /// <summary>Fixed updates the panel flickers for as it opens or closes; flickerTime2 when a limit is hit.</summary>
        public int flickerTime = 8;
        public int flickerTime2 = 4;
        /// <summary>
        /// In seconds. Also the pause between the rewind sound starting and the first reset step.
        /// </summary>
        public float autoPressDelay = 0.5f;
        /// <summary>Set when an edit was refused at a limit, cleared by the next edit that goes through.</summary>
        public bool hitLimit;
        /// <summary>A limit was hit while this editor is open.</summary>
        public bool HitActiveLimit => hitLimit && modal != null && modal.activeInHierarchy;

        public AudioSFX sfxTapeDeckStart;
        public AudioSFX sfxTapeDeckInsert;
        public AudioSFX sfxTapeDeckEject;
        public AudioSFX sfxTapeDeckClose;
        public AudioSFX sfxTapeDeckWindStop;
        public AudioSFX sfxTapeDeckReWind1;
        public AudioSFX sfxTapeDeckReWind2;
        public AudioSFX sfxTapeDeckFeed;
        public AudioSFX sfxTapeDeckPowerOn;
        /// <summary>
        /// Source for the feed sound. It may be null, and IsAudioPlaying then reports false.
        /// </summary>
        public AudioSource sfxTapeDeckFeed_as;
    }
}
