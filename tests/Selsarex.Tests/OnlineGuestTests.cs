using System.Linq;
using BraleDor;
using Steamworks;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    using DalmeTia;

    /// <summary>002_Assets: a second player, in their own game, joins the room the host opened through the online scenes:
    /// the player joins the host's Steam lobby and their client connects to the host (Netcode's RemoteClient).</summary>
    public class OnlineGuestTests : EngineTest
    {
        /// <summary>A Steam user joins the host's lobby from their game and their client connects with its payload (their Steam id).</summary>
        static RemoteClient JoinRoom(string _name, out SteamId _steamId)
        {
            _steamId = SteamBackend.AddUser(_name);
            Assert.Equal(RoomEnter.Success, SteamBackend.JoinLobby(SteamLobby.Instance.currentLobby.Value, _steamId));
            var guest = RemoteClient.Connect(NetworkManager.Singleton, new RequestPayloadInfo(0, _steamId, GameConfig.BuildVersion).ToBytes());
            Assert.True(guest.IsConnectedClient, guest.DisconnectReason);
            return guest;
        }

        static Button RosterKickButton(UIScrollViewList _roster, int _line)
        {
            GameObject kick = null;
            Assert.True(Ops.TryFindObjectByNameRecursive(_roster.ListButtons[_line].gameObject, "(Button) Kick", ref kick));
            return kick.GetComponent<Button>();
        }

        [Fact]
        public void Kick_TheHostKicksTheSecondPlayerFromTheRoster()
        {
            UIMenuRoomSetup room = OnlineSceneTests.HostRoom();
            var roster = OnlineScenes.Get<UIScrollViewList>(room, "uiClientList");
            RemoteClient guest = JoinRoom("Guest", out SteamId steamId);
            Assert.True(Engine.RunUntil(() => roster.ListButtons.Count == 2, 100));                  // the roster lists the guest
            Assert.Equal(2, NetworkCustomUtilities.Instance.GetClientIdPlayerNumber(guest.ClientId));
            Assert.Equal("Guest", NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(2));
            Assert.False(RosterKickButton(roster, 0).interactable);                                  // the host's own line: no kick

            string chat = null;
            void OnChat(Steamworks.Data.Lobby _lobby, Friend _from, string _message) => chat = _message;
            SteamMatchmaking.OnChatMessage += OnChat;
            try
            {
                RosterKickButton(roster, 1).onClick.Invoke();                                        // the confirmation opens
                GameObject modal = OnlineScenes.Get<GameObject>(room, "kickPlayerModal");
                Assert.True(modal.activeSelf);
                Assert.Contains("Guest", OnlineScenes.Get<TMPro.TextMeshProUGUI>(room, "kickPlayerText").text);
                modal.transform.Find("(Button) Yes").GetComponent<Button>().onClick.Invoke();
                Assert.False(modal.activeSelf);
            }
            finally { SteamMatchmaking.OnChatMessage -= OnChat; }

            Assert.False(guest.IsConnectedClient);
            Assert.Equal($"{UIMenuError.DCReasons.Kicked}", guest.DisconnectReason);                 // what the guest's error screen shows
            Assert.Equal($"kick {steamId.Value}", chat);                                              // the lobby is told
            Assert.False(NetworkCustomUtilities.Instance.IsPlayerConnected(2));                       // the seat is free again: the CPU's
            Assert.Equal("CPU2", NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(2));
            Assert.True(Engine.RunUntil(() => roster.ListButtons.Count == 1, 100));
        }
    }
}
