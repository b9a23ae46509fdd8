using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class UIMenuRoomSetup
{
    /// <summary>The yes/no modal; <c>reponse</c> is "PENDING" while it is open, then "YES" or "NO".</summary>
    [Serializable]
    private class Config_ConfirmActionModal
    {
        public GameObject modal;
        public TextMeshProUGUI tmpTitle;
        public TextMeshProUGUI tmpContext;
        public TextMeshProUGUI tmpYes;
        public TextMeshProUGUI tmpNo;
        public Button btnYes;
        public Button btnNo;
        /// <summary>
        /// Empty until the modal first opens, so only "YES" or "NO" should be read as an answer.
        /// </summary>
        public string reponse = string.Empty;
    }
}
