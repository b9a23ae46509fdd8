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
            UnityEngine.Random.InitState(10);                                    // the same deal every run
            SceneManager.LoadScene(System.Array.IndexOf(Ops.GetAllSceneNames(), OnlineScenes.OnlineMenu));
            Engine.Frame();
            return Object.FindObjectOfType<UIMenuOnlineVS>();
        }

        /// <summary>Hosts a Steam lobby from the online menu (its host button) and waits until the room has taken the host in.</summary>
        static UIMenuRoomSetup HostRoom()
        {
            UIMenuOnlineVS menu = OnlineMenu();
            OnlineScenes.Get<Button>(menu, "lobbyStart").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Room && NetworkManager.Singleton.IsHost, 200));
            var room = Object.FindObjectOfType<UIMenuRoomSetup>();
            Assert.True(Engine.RunUntil(() => OnlineScenes.Get<Button>(OnlineScenes.Get<object>(room, "uicfgRSM"), "btnStart").gameObject.activeInHierarchy, 1000));
            return room;
        }

        /// <summary>The host readies up: the countdown runs and the match is dealt; returns when it is the host's turn.</summary>
        static GameLogic StartMatch(UIMenuRoomSetup _room)
        {
            OnlineScenes.Get<Button>(OnlineScenes.Get<object>(_room, "uicfgRSM"), "btnStart").onClick.Invoke();
            GameLogic logic = GameLogic.Instance;
            Assert.True(Engine.RunUntil(() => !logic.GameSet && logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0), 3000));
            return logic;
        }

        /// <summary>The host's move when it may act: a utility the lift brought goes into the first empty locker, else a card is flipped.</summary>
        static void PlayHostTurn(GameLogic _logic)
        {
            if (!_logic.IsPlayersTurn(1) || !_logic.IsClientInputAllowed(0)) return;
            UtilityShelf shelf = _logic.GetPlayerNumberUtilityShelf(1);
            Utility delivered = shelf.UtilityLiftRef.ShelfSlot.StoredUtility;
            if (_logic.OngoingDoubleDownPrompt) _logic.MostRecentCardFlipped.ActionRequest_TryStand();
            else if (Utility.HeldUtility != null) shelf.Lockers.Cast<Locker>().FirstOrDefault(l => l.StoredUtility == null)?.Use();
            else if (delivered != null) delivered.Use();
            else _logic.FieldCards.Cast<AcreCard>().FirstOrDefault(c => c.ValidateRequest_Use(1))?.Use();
        }

        [Fact]
        public void HostSteamLobby_TheRoomOpensWithTheHostSeated()
        {
            UIMenuRoomSetup room = HostRoom();
            Assert.True(SteamLobby.IsInLobby());
        }

        [Fact]
        public void Match_PlayedToGameSet()
        {
            GameLogic logic = StartMatch(HostRoom());
            int frames = 0;
            while (!logic.GameSet && frames++ < 5000)
            {
                PlayHostTurn(logic);
                Engine.Frame();
            }
            var lift2 = logic.GetPlayerNumberUtilityShelf(2).UtilityLiftRef;
            Assert.True(logic.GameSet, $"turn P{logic.CurrentTurnPlayerNumber} delivery {logic.OngoingDelivery} lift2 present {lift2.IsPresent} stored {lift2.ShelfSlot.StoredUtility} input {logic.IsClientInputAllowed(0)} valid {logic.FieldCards.Cast<AcreCard>().Count(c => c.ValidateRequest_Use(1))} held {Utility.HeldUtility} pending {NetworkCustomUtilities.Instance.IsClientRequestPending(0)} afk {logic.AfkPlayerNumber}");
        }
    }
}
