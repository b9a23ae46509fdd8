using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    using GameLogic = DalmeTia.GameLogic;

    /// <summary>002 tests: a Steam lobby hosted through the online scenes the start builds (Selsarex/OnlineScenes.cs),
    /// by the online menu's host button, and its match started by the host's ready button.</summary>
    static class OnlineHost
    {
        /// <summary>Loads the online menu (scene 1) as the start's first scene leads to it.</summary>
        public static UIMenuOnlineVS Menu()
        {
            Boot.Load();
            Steamworks.SteamBackend.Reset();
            UnityEngine.Random.InitState(10);                                    // the same deal every run
            SceneManager.LoadScene(System.Array.IndexOf(Ops.GetAllSceneNames(), OnlineScenes.OnlineMenu));
            Engine.Frame();
            return Object.FindObjectOfType<UIMenuOnlineVS>();
        }

        /// <summary>Hosts a Steam lobby from the online menu (its host button; the menu is loaded if none is given) and waits until the room has taken the host in.</summary>
        public static UIMenuRoomSetup Room(UIMenuOnlineVS _menu = null)
        {
            OnlineScenes.Get<Button>(_menu ?? Menu(), "lobbyStart").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Room && NetworkManager.Singleton.IsHost, 200));
            var room = Object.FindObjectOfType<UIMenuRoomSetup>();
            Assert.True(Engine.RunUntil(() => StartButton(room).gameObject.activeInHierarchy, 1000));
            return room;
        }

        /// <summary>The host readies up: the countdown runs and the match is dealt; returns when it is the host's turn.</summary>
        public static GameLogic Match()
        {
            StartButton(Room()).onClick.Invoke();
            GameLogic logic = GameLogic.Instance;
            Assert.True(Engine.RunUntil(() => !logic.GameSet && logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0), 3000));
            return logic;
        }

        static Button StartButton(UIMenuRoomSetup _room) => OnlineScenes.Get<Button>(OnlineScenes.Get<object>(_room, "uicfgRSM"), "btnStart");
    }
}
