/*
 * Localized text keys for the room menu, each a Lowk naming the OnlineVs table and one entry key.
 * The class is Serializable, so the initializers are only defaults: a serialized instance keeps
 * the table and key values it was saved with.
 */
using System;
using LocalizationManagerRuntime;

public partial class UIMenuRoomSetup
{
    /// <summary>The room menu's localized texts (table "OnlineVs"): header, roster, lobby visibility, confirm modal, payout warnings and setup info.</summary>
    [Serializable]
    private class RoomSetupMenu_Lowks
    {
        /// <summary>
        /// Headers for the room's states: awaiting the host, counting down, locked, and the room's
        /// name.
        /// </summary>
        public Lowk LK_Header_AwaitingHost = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Header.AwaitingHost" };
        public Lowk LK_Header_CountDown = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Header.CountDown" };
        public Lowk LK_Header_RoomLocked = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Header.RoomLocked" };
        /// <summary>
        /// This key has the OnlineVS.UI prefix, unlike the RoomMenu keys around it.
        /// </summary>
        public Lowk LK_Header_RoomName = new Lowk { TableName = "OnlineVs", EntryKeyName = "OnlineVS.UI.RoomName" };

        /// <summary>
        /// One text for each lobby visibility: public, unlisted and invite only.
        /// </summary>
        public Lowk LK_LobbyVisibility_Public = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.LobbyVisibility.Public" };
        public Lowk LK_LobbyVisibility_Unlisted = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.LobbyVisibility.Unlisted" };
        public Lowk LK_LobbyVisibility_InviteOnly = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.LobbyVisibility.InviteOnly" };

        /// <summary>
        /// Body text of the kick confirmation.
        /// </summary>
        public Lowk LK_OnlineVs_RoomMenuKickConfirmBody = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.KickConfirmBody" };

        /// <summary>
        /// Texts of the confirm modal: caution, yes, no and not enough seats.
        /// </summary>
        public Lowk LK_RoomMenu_Confirm_Caution = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Confirm.Caution" };
        public Lowk LK_RoomMenu_Confirm_No = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Confirm.No" };
        public Lowk LK_RoomMenu_Confirm_NotEnoughSeats = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Confirm.NotEnoughSeats" };
        public Lowk LK_RoomMenu_Confirm_Yes = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Confirm.Yes" };
        /// <summary>
        /// Warnings that a payout is voided by the match settings or by the player count.
        /// </summary>
        public Lowk LK_RoomMenu_MatchSettings_PayoutVoided = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.MatchSettings.PayoutVoided" };
        public Lowk LK_RoomMenu_PayoutVoided_PlayerCount = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.PayoutVoided.PlayerCount" };

        /// <summary>
        /// Roster marks for the host and for a ready player.
        /// </summary>
        public Lowk LK_Roster_Host = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Roster.Host" };
        public Lowk LK_Roster_Ready = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Roster.Ready" };

        /// <summary>
        /// Labels of the setup info readout; these keys spell Setupinfo with a lowercase i.
        /// </summary>
        public Lowk LK_SetupInfo_CPU = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.CPU" };
        public Lowk LK_SetupInfo_Cards = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.Cards" };
        public Lowk LK_SetupInfo_RoomCode = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.RoomCode" };
        public Lowk LK_SetupInfo_Seats = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.Seats" };
        public Lowk LK_SetupInfo_Table = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.Table" };
        public Lowk LK_SetupInfo_Timer = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.Timer" };
        /// <summary>
        /// Shown in place of a turn time when there is no timer.
        /// </summary>
        public Lowk LK_SetupInfo_Timer_None = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.Timer.None" };
    }
}
