using System.Linq;
using Steamworks;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    using DalmeTia;

    /// <summary>002_Assets through the online scenes the start builds (Selsarex/OnlineScenes.cs): the online menu,
    /// the room (room setup and the match table) and the error screen, loaded by build index as the game loads them.</summary>
    public class OnlineSceneTests : EngineTest
    {
        static readonly int MenuIndex = System.Array.IndexOf(Ops.GetAllSceneNames(), OnlineScenes.OnlineMenu);

        static UIMenuOnlineVS OnlineMenu()
        {
            Boot.Load();
            SteamBackend.Reset();
            SceneManager.LoadScene(System.Array.IndexOf(Ops.GetAllSceneNames(), OnlineScenes.OnlineMenu));
            Engine.Frame();
            return Object.FindObjectOfType<UIMenuOnlineVS>();
        }

        [Fact]
        public void HostSteamLobby_TheRoomOpensWithTheHostSeated()
        {
            UIMenuOnlineVS menu = OnlineMenu();
            OnlineScenes.Get<Button>(menu, "lobbyStart").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Room && NetworkManager.Singleton.IsHost, 200));
            Engine.Frames(300);
            Assert.True(SteamLobby.IsInLobby());
            var room = Object.FindObjectOfType<UIMenuRoomSetup>();
            room.ClientIsReadyToStart();
            Engine.Frames(1500);
            Assert.False(GameLogic.Instance.GameSet);
        }
    }
}
