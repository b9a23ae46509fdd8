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
    using AcreCard = DalmeTia.AcreCard;
    using GameLogic = DalmeTia.GameLogic;

    using DalmeTia;

    /// <summary>002_Assets: a second player, in their own game, joins the room the host opened through the online scenes:
    /// the player joins the host's Steam lobby and their client connects to the host (Netcode's RemoteClient).</summary>
    public class OnlineGuestTests : EngineTest
    {
        /// <summary>A Steam user joins the host's lobby from their game and their client connects with its payload (their Steam id).</summary>
        static RemoteClient JoinRoom(string _name, out SteamId _steamId)
        {
            // Registers a new Steam user under the given name and returns its id.
            _steamId = SteamBackend.AddUser(_name);
            Assert.Equal(RoomEnter.Success, SteamBackend.JoinLobby(SteamLobby.Instance.currentLobby.Value, _steamId));
            // The payload carries the guest's Steam id and this build's version.
            var guest = RemoteClient.Connect(NetworkManager.Singleton, new RequestPayloadInfo(0, _steamId, GameConfig.BuildVersion).ToBytes());
            // On failure the disconnect reason is the assertion's message.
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
            var roster = Serialized.Get<UIScrollViewList>(room, "uiClientList");
            RemoteClient guest = JoinRoom("Guest", out SteamId steamId);
            Assert.True(Engine.RunUntil(() => roster.ListButtons.Count == 2, 100));                  // the roster lists the guest
            // The first guest takes seat 2.
            Assert.Equal(2, NetworkCustomUtilities.Instance.GetClientIdPlayerNumber(guest.ClientId));
            Assert.Equal("Guest", NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(2));
            Assert.False(RosterKickButton(roster, 0).interactable);                                  // the host's own line: no kick

            string chat = null;
            // The handler goes on a static event, so the finally block removes it even if an
            // assertion inside fails.
            void OnChat(Steamworks.Data.Lobby _lobby, Friend _from, string _message) => chat = _message;
            SteamMatchmaking.OnChatMessage += OnChat;
            try
            {
                OnlineSceneTests.Press(RosterKickButton(roster, 1));                                        // the confirmation opens
                GameObject modal = Serialized.Get<GameObject>(room, "kickPlayerModal");
                Assert.True(modal.activeSelf);
                Assert.Contains("Guest", Serialized.Get<TMPro.TextMeshProUGUI>(room, "kickPlayerText").text);
                // Confirming sends the kick.
                OnlineSceneTests.Press(modal.transform.Find("(Button) Yes").GetComponent<Button>());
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

        [Fact]
        public void Kick_InATeamRoster_TheSeatsOwnPlayerIsKicked_AfterAnEarlierSeatLeft()
        {
            UIMenuRoomSetup room = OnlineSceneTests.HostRoom();
            // In team mode the roster lists all four seats, CPU seats included.
            OnlineSceneTests.MatchSettings(room, "Players", "Team Mode");                             // 2v2: the roster lists every seat
            var roster = Serialized.Get<UIScrollViewList>(room, "uiClientList");
            RemoteClient first = JoinRoom("First", out _), second = JoinRoom("Second", out _);
            first.Shutdown();                                                                         // seat 2 is a CPU's again, not the roster's 2nd client
            // Seat 2 is back to the CPU, so its line shows no kick button.
            Assert.True(Engine.RunUntil(() => roster.ListButtons.Count == 4 && !RosterKickButton(roster, 1).gameObject.activeSelf, 100));
            OnlineSceneTests.Press(RosterKickButton(roster, 2));
            Assert.Contains("Second", Serialized.Get<TMPro.TextMeshProUGUI>(room, "kickPlayerText").text);
            OnlineSceneTests.Press(Serialized.Get<GameObject>(room, "kickPlayerModal").transform.Find("(Button) Yes").GetComponent<Button>());
            Assert.False(second.IsConnectedClient);
        }
    
        /// <summary>The guest's game: ready whenever the server waits for it; on its turn, with input allowed, it stands on a
        /// double-down prompt or flips a card it may flip, its own tower last until half the field is burnt, then first (it gives
        /// up). A delivery it leaves to the turn timer, which hands it to the CPU.</summary>
        static void PlayGuestTurn(GameLogic _logic, RemoteClient _guest)
        {
            // A disconnected guest sends nothing.
            if (!_guest.IsConnectedClient) return;
            // Readiness is sent on every call while the server lists the guest unready, since the
            // server may ask again between phases.
            if (NetworkCustomUtilities.Instance.UnreadyClients.Contains(_guest.ClientId)) _guest.SendServerRpc(NetworkCustomUtilities.Instance, "ClientIsReady_ServerRpc");
            // A request goes out only when the server could grant it: seat 2's turn, played by the
            // guest, input allowed, no request pending and no delivery running.
            if (!_logic.IsPlayersTurn(2) || _logic.IsCurrentPlayerAIPlayer() || !_logic.IsClientInputAllowed(_guest.ClientId)
                || NetworkCustomUtilities.Instance.IsClientRequestPending(_guest.ClientId) || _logic.OngoingDelivery) return;
            // Integer halving: with 49 cards, 49 / 2 = 24, so the guest gives up once 24 or fewer
            // remain.
            bool givesUp = _logic.GetCountOfRemainingFieldCards() <= _logic.FieldCards.Length / 2;
            // The prompt concerns the card just flipped: a guest giving up doubles down, otherwise
            // it stands.
            if (_logic.OngoingDoubleDownPrompt)
                _guest.SendServerRpc(_logic, givesUp ? "DoubleDownCard_ActionRequest_ServerRpc" : "StandCard_ActionRequest_ServerRpc", _logic.MatrixCoordsOfAcreCard(_logic.MostRecentCardFlipped));
            else if (_logic.FieldCards.Cast<AcreCard>().Where(c => c.ValidateRequest_Use(2)).OrderBy(c => c.IsTowerCard != givesUp).FirstOrDefault() is AcreCard card)
                _guest.SendServerRpc(_logic, "FlipCard_ActionRequest_ServerRpc", _logic.MatrixCoordsOfAcreCard(card));
        }

        [Fact]
        public void Match_TwoPlayersToGameSet_TheWinnerIsPaidAndCountsTheGame()
        {
            string savePath = System.IO.Path.Combine(Application.persistentDataPath, "SaveData.json");
            // With no save file, SaveData loads as a new player's.
            if (System.IO.File.Exists(savePath)) System.IO.File.Delete(savePath);  // a new player's save
            // Clearing the private static instance makes SaveData.Instance load again, from the
            // deleted file.
            typeof(SaveData).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            UIMenuRoomSetup room = OnlineSceneTests.HostRoom();
            RemoteClient guest = JoinRoom("Guest", out _);
            OnlineSceneTests.MatchSettings(room, "Turn Timer");                   // a turn timer: what the guest leaves undone, the CPU plays
            guest.SendServerRpc(room, "ClientIsReady_ServerRpc");                 // the guest readies up, then the host
            OnlineSceneTests.Press(Serialized.Get<Button>(Serialized.Get<object>(room, "uicfgRSM"), "btnStart"));
            GameLogic logic = GameLogic.Instance;
            int frames = 0;
            // Until the deal, GameSet is still set or the field is empty; the guest keeps readying
            // meanwhile.
            while ((logic.GameSet || logic.FieldCards.Length == 0) && frames++ < 3000) { PlayGuestTurn(logic, guest); Engine.Frame(); }
            // frames carries over from the loop above, so 20000 caps the whole match, deal
            // included.
            while (!logic.GameSet && frames++ < 20000) { OnlineSceneTests.PlayHostTurn(logic); PlayGuestTurn(logic, guest); Engine.Frame(); }
            Assert.True(logic.GameSet);
            Assert.True(logic.IsLocalClientTeamAlive);                            // the host won
            Assert.True(guest.IsConnectedClient);                                 // two players connected at half-time and to the end

            Assert.True(Engine.RunUntil(() => SaveData.Instance.UtilityCredits > 0, 500));   // the game set cinematic pays
            SaveData saved = null;                                                // the save as the next start reads it (written on the thread pool)
            // SpinUntil times out after 10000 ms; a read during a partial write throws or parses
            // without credits, which counts as not yet.
            Assert.True(System.Threading.SpinWait.SpinUntil(() =>
            {
                try { saved = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveData>(System.IO.File.ReadAllText(savePath)); return saved?.UtilityCredits > 0; }
                catch (System.Exception) { return false; }
            }, 10000));
            Assert.Equal(1, saved.OnlineVS_GamesTaken);                           // the connected players less the winner's side
        }

        /// <summary>The guest leaves the match during the host's turn: as their turn begins every client sees the player become
        /// CPU (their name tag then reads the CPU's); the CPU waits for the cinematic, then plays the seat.</summary>
        [Fact]
        public void Match_TheGuestLeaves_OnTheirTurnThePlayerBecomesCPUAndTheMatchGoesOn()
        {
            UIMenuRoomSetup room = OnlineSceneTests.HostRoom();
            RemoteClient guest = JoinRoom("Guest", out _);
            Engine.Frames(50);
            guest.SendServerRpc(room, "ClientIsReady_ServerRpc");
            OnlineSceneTests.Press(Serialized.Get<Button>(Serialized.Get<object>(room, "uicfgRSM"), "btnStart"));
            GameLogic logic = GameLogic.Instance;
            int frames = 0;
            // Waits for the dealt field and the host's turn with input allowed, readying the guest
            // meanwhile.
            while (!(logic.FieldCards.Length > 0 && logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0)) && frames++ < 3000) { PlayGuestTurn(logic, guest); Engine.Frame(); }
            Assert.True(guest.IsConnectedClient && logic.IsPlayersTurn(1));      // after the intro, the host's turn
            guest.Shutdown();                                                     // the guest leaves the match

            // Only the host plays now; the loop ends as seat 2's turn begins.
            while (!logic.IsPlayersTurn(2) && frames++ < 5000) { OnlineSceneTests.PlayHostTurn(logic); Engine.Frame(); }
            Assert.True(logic.IsCurrentPlayerAIPlayer());
            AcreCard lastFlipped = logic.MostRecentCardFlipped;
            // The takeover sequence must start within 50 frames of that turn.
            Assert.True(Engine.RunUntil(() => logic.OngoingSequence == "PlayerBecomeCPUSequence_Async", 50));   // every client sees the seat taken over
            Assert.True(Engine.RunUntil(() => !logic.AnyOngoingSequence, 1000));
            Assert.Same(lastFlipped, logic.MostRecentCardFlipped);                // the CPU waited for it
            var tag = TurnIndicator.Instance.GetPlayerNumberNameTag(2);
            Assert.Equal("CPU2", tag.transform.Find("NameTag Front").GetComponent<TMPro.TextMeshPro>().text);

            while (logic.IsPlayersTurn(2) && frames++ < 8000) Engine.Frame();      // the CPU plays the seat
            Assert.NotSame(lastFlipped, logic.MostRecentCardFlipped);
            Assert.False(logic.GameSet);
            Assert.True(logic.IsPlayersTurn(1));                                  // and the match goes on
        }

        /// <summary>Runs frames (the guest readying up whenever the server waits for it) until the condition holds.</summary>
        static bool RunUntil(RemoteClient _guest, System.Func<bool> _condition, int _maxFrames) => Engine.RunUntil(() =>
        {
            if (NetworkCustomUtilities.Instance.UnreadyClients.Contains(_guest.ClientId)) _guest.SendServerRpc(NetworkCustomUtilities.Instance, "ClientIsReady_ServerRpc");
            return _condition();
        }, _maxFrames);

        [Fact]
        public void Match_TheCpuFinishesAnAfkGuestsDeliveryOfTwoUtilitiesAndPassesTheTurn()
        {
            UIMenuRoomSetup room = OnlineSceneTests.HostRoom();
            RemoteClient guest = JoinRoom("Guest", out _);
            guest.SendServerRpc(room, "ClientIsReady_ServerRpc");
            OnlineSceneTests.Press(Serialized.Get<Button>(Serialized.Get<object>(room, "uicfgRSM"), "btnStart"));
            GameLogic logic = GameLogic.Instance;
            // The guest readies through the intro until the host may act.
            Assert.True(RunUntil(guest, () => !logic.GameSet && logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0), 3000));
            AcreCard blank = logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1));
            blank.SetAcreEvent(AcreCard.AcreEvents.Nothing);                     // the host's move: the guest's turn
            OnlineSceneTests.Click(blank);

            // Waits until the guest may act with no request pending, then sends the request for
            // the chosen card.
            AcreCard GuestFlips(string _request, AcreCard.AcreEvents _event, System.Func<AcreCard, bool> _which)   // as the guest's cursor would
            {
                Assert.True(RunUntil(guest, () => logic.IsPlayersTurn(2) && logic.IsClientInputAllowed(guest.ClientId) && !NetworkCustomUtilities.Instance.IsClientRequestPending(guest.ClientId), 1000));
                AcreCard card = logic.FieldCards.Cast<AcreCard>().First(_which);
                card.SetAcreEvent(_event);                                        // forced, whatever the deal laid there
                guest.SendServerRpc(logic, _request, logic.MatrixCoordsOfAcreCard(card));
                return card;
            }
            const string flip = "FlipCard_ActionRequest_ServerRpc";
            // A card that allows a double down, forced to redraw so the prompt opens.
            AcreCard first = GuestFlips(flip, AcreCard.AcreEvents.Redraw, c => c.ValidateRequest_Use(2) && c.IsDoubleDownAllowed());
            Assert.True(RunUntil(guest, () => logic.OngoingDoubleDownPrompt, 500));
            // Doubling down on that same card, again as a redraw.
            GuestFlips("DoubleDownCard_ActionRequest_ServerRpc", AcreCard.AcreEvents.Redraw, c => c == first);
            Assert.True(RunUntil(guest, () => logic.IsDoublingDown, 500));
            GuestFlips(flip, AcreCard.AcreEvents.FoundUtility, c => c.ValidateRequest_Use(2));   // redraw + utility: two utilities
            UtilityShelf shelf = logic.GetPlayerNumberUtilityShelf(2);
            // The lift has brought seat 2 a utility.
            Assert.True(RunUntil(guest, () => shelf.UtilityLiftRef.ShelfSlot.StoredUtility != null, 1000));

            Boot.Type("mp_afk");                                                  // the guest leaves the lift alone: the CPU takes over
            Assert.True(RunUntil(guest, () => logic.IsPlayersTurn(1) && !logic.OngoingDelivery, 3000));
            // After the CPU finishes, seat 2's lockers hold two different utilities.
            Assert.Equal(2, shelf.Lockers.Cast<Locker>().Select(l => l.StoredUtility).Where(u => u != null).Distinct().Count());
            Assert.DoesNotContain(Object.FindObjectsOfType<Utility>(), u => u.GetOwnerPlayerNumber() == -1);   // none left on the lift
        }
    }
}
