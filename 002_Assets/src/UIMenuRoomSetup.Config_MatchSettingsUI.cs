using System;
using LocalizationManagerRuntime;
using TMPro;
using UnityEngine;

public partial class UIMenuRoomSetup
{
    /// <summary>The match settings menu: its button labels, the player counts it cycles through and the CPU level names.</summary>
    [Serializable]
    private class Config_MatchSettingsUI
    {
        public GameObject Menu;
        public TextMeshProUGUI uiPlayersButtonText;
        public TextMeshProUGUI uiCpuLevelButtonText;
        public TextMeshProUGUI uiTeamModeButtonText;
        public TextMeshProUGUI uiTurnTimerButtonText;
        public TextMeshProUGUI uiTableSizeText;
        /// <summary>
        /// Serialized, so an inspector value replaces these defaults; the menu cycles through this
        /// array's entries in order.
        /// </summary>
        public byte[] allPlayerCounts = { 2, 4, 6, 8 };
        /// <summary>
        /// TableName and EntryKeyName must match a real localization entry, or no string is found.
        /// </summary>
        public Lowk LK_UIText_Fair = new Lowk { TableName = "UI Text", EntryKeyName = "FAIR" };
        public Lowk LK_UIText_Normal = new Lowk { TableName = "UI Text", EntryKeyName = "NORMAL" };
        public Lowk LK_UIText_Pity = new Lowk { TableName = "UI Text", EntryKeyName = "PITY" };
    }
}
