using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class UIMenuRoomSetup
{
    /// <summary>The utility pool editor: its modal, the per-utility limit and odds texts, and the highest per-player limit.</summary>
    [Serializable]
    private class UIConfig_EditUtilityPool
    {
        public GameObject modal;
        public GameObject panel;
        public GameObject flickerObjects;
        /// <summary>
        /// Made non-interactable while the utility pool resets.
        /// </summary>
        public Selectable[] selectables;
        public Button uiEditUtilityPool;
        /// <summary>
        /// These limit and odds texts pulse red during a reset and take their own colours back
        /// afterwards.
        /// </summary>
        public TextMeshProUGUI tmp_hatchetMax;
        public TextMeshProUGUI tmp_hatchetOdds;
        public TextMeshProUGUI tmp_spyglassMax;
        public TextMeshProUGUI tmp_spyglassOdds;
        public TextMeshProUGUI tmp_waterMax;
        public TextMeshProUGUI tmp_waterOdds;
        public TextMeshProUGUI tmp_crowbarMax;
        public TextMeshProUGUI tmp_crowbarOdds;
        public TextMeshProUGUI tmp_arsonMax;
        public TextMeshProUGUI tmp_arsonOdds;
        public TextMeshProUGUI tmp_payoutWarning;
        /// <summary>
        /// Passed to UtilityPoolConfig.GetDefaults to build the reset target.
        /// </summary>
        public int perPlayerMax = 3;
        /// <summary>Set when an edit was refused at a limit, cleared by the next edit that goes through.</summary>
        public bool hitLimit;
        /// <summary>A limit was hit while this editor is open.</summary>
        public bool HitActiveLimit => hitLimit && modal != null && modal.activeInHierarchy;
    }
}
