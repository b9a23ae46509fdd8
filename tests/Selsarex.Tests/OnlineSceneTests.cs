using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraleDor;
using Steamworks;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    // 003's global classes of the same names would hide the online ones.
    using AcreCard = DalmeTia.AcreCard;
    using GameLogic = DalmeTia.GameLogic;
    using Utility = DalmeTia.Utility;
    using UtilityShelf = DalmeTia.UtilityShelf;

    using DalmeTia;

    /// <summary>002_Assets through the online scenes the start builds (Selsarex/OnlineScenes.cs): the online menu,
    /// the room (room setup and the match table) and the error screen, loaded by build index as the game loads them.</summary>
    public class OnlineSceneTests : EngineTest
    {
        static readonly int MenuIndex = System.Array.IndexOf(Ops.GetAllSceneNames(), OnlineScenes.OnlineMenu);

        internal static UIMenuOnlineVS OnlineMenu()
        {
            Boot.Load();
            SteamBackend.Reset();
            UnityEngine.Random.InitState(10);                                    // the same deal every run
            // Array.IndexOf gives -1 for a scene name not in the list, and loading -1 fails.
            SceneManager.LoadScene(System.Array.IndexOf(Ops.GetAllSceneNames(), OnlineScenes.OnlineMenu));
            // SceneManager.LoadScene finishes in the next frame, so one frame passes before the
            // menu can be found.
            Engine.Frame();
            return Object.FindObjectOfType<UIMenuOnlineVS>();
        }

        /// <summary>A control of the online menu by its name (one its code does not hold in a field).</summary>
        internal static T Control<T>(UIMenuOnlineVS _menu, string _name) => _menu.transform.Find(_name).GetComponent<T>();

        /// <summary>The player clicks a text field (selected and activated), types over its text (TMP selects it on focus) and presses Enter.</summary>
        internal static void TypeInto(TMP_InputField _field, string _text)
        {
            EventSystem.current.SetSelectedGameObject(_field.gameObject);
            _field.ActivateInputField();
            // The whole text is selected by hand as well, so the typed characters replace it even
            // if focus has not selected it yet.
            _field.selectionAnchorPosition = 0;
            _field.selectionFocusPosition = _field.text.Length;
            foreach (char c in _text) InputSystem.QueueTextEvent(Keyboard.current, c);
            // The queued characters are processed in this frame, before Enter is sent.
            Engine.Frame();
            // Enter goes down in one frame and up in the next, so the field sees a full press.
            // With an empty _text only Enter is sent, which submits what the field holds.
            InputSystem.QueueDeltaStateEvent(Keyboard.current.enterKey, 1f);
            Engine.Frame();
            InputSystem.QueueDeltaStateEvent(Keyboard.current.enterKey, 0f);
            Engine.Frame();
        }

        /// <summary>Hosts a Steam lobby from the online menu (its host button; the menu is loaded if none is given) and waits until the room has taken the host in.</summary>
        internal static UIMenuRoomSetup HostRoom(UIMenuOnlineVS _menu = null)
        {
            UIMenuOnlineVS menu = _menu ?? OnlineMenu();
            Press(Serialized.Get<Button>(menu, "lobbyStart"));
            // A host in the room scene is not enough. The room menu's start button appears only
            // once the room has taken the host in.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Room && NetworkManager.Singleton.IsHost, 200));
            var room = Object.FindObjectOfType<UIMenuRoomSetup>();
            Assert.True(Engine.RunUntil(() => Serialized.Get<Button>(Serialized.Get<object>(room, "uicfgRSM"), "btnStart").gameObject.activeInHierarchy, 1000));
            return room;
        }

        /// <summary>The host readies up: the countdown runs and the match is dealt; returns when it is the host's turn.</summary>
        internal static GameLogic StartMatch(UIMenuRoomSetup _room)
        {
            Press(Serialized.Get<Button>(Serialized.Get<object>(_room, "uicfgRSM"), "btnStart"));
            GameLogic logic = GameLogic.Instance;
            // The match counts as started only when it is not over, it is the host's turn, and the
            // local client may act.
            Assert.True(Engine.RunUntil(() => !logic.GameSet && logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0), 3000));
            return logic;
        }

        /// <summary>The host's move when it may act, by clicks: it stands when a double down is offered; a utility the lift brought goes,
        /// with the view turned to the shelf, into the first empty locker; else a card the game offers is flipped (its tower only when nothing else is left).</summary>
        internal static void PlayHostTurn(GameLogic _logic)
        {
            if (!_logic.IsPlayersTurn(1) || !_logic.IsClientInputAllowed(0)) return;
            UtilityShelf shelf = _logic.GetPlayerNumberUtilityShelf(1);
            // The conditional operator binds looser than ??, so the last branch reads "the utility
            // on the lift's slot, else a card": the order is stand at a prompt, then put back a
            // held utility, then take a lifted one, then flip a card. OrderBy on a bool sorts
            // false before true, so a tower card is picked only when no other card is offered. If
            // every locker is full, FirstOrDefault gives null and the move is skipped.
            Component target = _logic.OngoingDoubleDownPrompt ? Serialized.Get<GenericInteractable>(_logic.MostRecentCardFlipped, "giStand")
                : Utility.HeldUtility != null ? shelf.Lockers.Cast<Locker>().FirstOrDefault(l => l.StoredUtility == null)
                : (Component)shelf.UtilityLiftRef.ShelfSlot.StoredUtility
                ?? _logic.FieldCards.Cast<AcreCard>().Where(c => c.State == UseState.Ready && c.ValidateRequest_Use(1)).OrderBy(c => c.IsTowerCard).FirstOrDefault();   // a card offered, its own tower last
            if (target == null) return;
            // The prompt's buttons sit over the card just flipped, so the view is left where it
            // is. Otherwise it turns to the field for a card and to the shelf for a locker or the
            // lift.
            if (!_logic.OngoingDoubleDownPrompt) Turn(target is AcreCard ? "fieldCamera" : "utilityShelfCamera");
            Click(target);
        }

        /// <summary>Once the host may act and the view has stopped moving, the host points the mouse at _target (its point on the screen
        /// of the player's camera) and clicks: the room's Use action raycasts from the camera (a ready interactable, or a held utility's target).</summary>
        internal static void Click(Component _target)
        {
            CameraController camera = CameraController.Instance;
            Vector3 last = default;
            Engine.RunUntil(() =>
            {
                Vector3 now = camera.transform.position;
                // The view counts as still once it moves less than 1e-4 units in a frame (squared:
                // 1e-8). last starts at zero, so the first check only sets it, unless the camera
                // sits at the origin.
                bool still = (now - last).sqrMagnitude < 1e-8f;
                last = now;
                // While a utility is held, the target is that utility's target (a card, a locker)
                // and need not be Ready. Without a held utility, an interactable must be Ready
                // before the click can use it.
                return still && camera.InputAllowed && (Utility.HeldUtility != null || !(_target.GetComponent<IInteractable>() is IInteractable i) || i.State == UseState.Ready);
            }, 500);
            // WorldToScreenPoint also returns the depth in z; the cast to Vector2 drops it and
            // keeps the pixel position.
            InputSystem.QueueDeltaStateEvent(Mouse.current.position, (Vector2)camera.CursorCamera.WorldToScreenPoint(_target.transform.position));
            // Down and up in separate frames, so the Use action sees a press and a release.
            InputSystem.QueueDeltaStateEvent(Mouse.current.leftButton, 1f);
            Engine.Frame();
            InputSystem.QueueDeltaStateEvent(Mouse.current.leftButton, 0f);
            Engine.Frame();
        }

        /// <summary>The host turns the view with the left arrow (field, shelf, exit, field ...) until the player's camera looks from the
        /// named station of CameraController ("fieldCamera", "utilityShelfCamera").</summary>
        internal static void Turn(string _station)
        {
            CameraController camera = CameraController.Instance;
            Camera station = Serialized.Get<Camera>(camera, _station);
            GameObject navigation = Serialized.Get<Canvas>(camera, "NavigationUI").gameObject;
            // The stations come round in a cycle of three, so three presses reach any of them. The
            // fourth is only a bound if the named camera never comes up.
            for (int i = 0; i < 4 && camera.CurrentRefCamera != station; i++)
            {
                // Input is blocked while the view moves, so each press waits for the navigation to
                // come back.
                Engine.RunUntil(() => camera.InputAllowed && navigation.activeInHierarchy, 500);
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.LeftArrow], 1f);
                Engine.Frame();
                InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.LeftArrow], 0f);
                Engine.Frame();
            }
        }

        /// <summary>The host clicks a UI button (a pointer click through the EventSystem: a shown, interactable button calls its onClick).</summary>
        internal static void Press(Button _button)
        {
            // Only visibility is checked. A Button that is not interactable ignores the click
            // event, and nothing fires.
            Assert.True(_button.gameObject.activeInHierarchy, $"{_button.name} is hidden");
            ExecuteEvents.Execute(_button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>The button of that name ("Players", "Done" ...) in a menu or an editor.</summary>
        internal static Button MenuButton(GameObject _menu, string _name) => _menu.GetComponentsInChildren<Button>(true).First(b => b.name == $"(Button) {_name}");

        /// <summary>The host opens the match settings with the room menu's button and presses the named settings' buttons; the menu.</summary>
        static GameObject MatchSettingsMenu(UIMenuRoomSetup _room, params string[] _buttons)
        {
            Press(Serialized.Get<Button>(Serialized.Get<object>(_room, "uicfgRSM"), "btnMatchSettings"));
            GameObject menu = Serialized.Get<GameObject>(Serialized.Get<object>(_room, "cfgMSUI"), "Menu");
            foreach (string name in _buttons) Press(MenuButton(menu, name));
            return menu;
        }

        /// <summary>The match settings as above, closed with Done, which applies the settings.</summary>
        internal static void MatchSettings(UIMenuRoomSetup _room, params string[] _buttons)
        {
            Press(MenuButton(MatchSettingsMenu(_room, _buttons), "Done"));
            // Done closes the settings, and the start button comes back when the room menu does.
            Assert.True(Engine.RunUntil(() => Serialized.Get<Button>(Serialized.Get<object>(_room, "uicfgRSM"), "btnStart").gameObject.activeInHierarchy, 100));
        }

        [Fact]
        public void HostSteamLobby_TheRoomOpensWithTheHostSeatedAndTheLobbyListed()
        {
            UIMenuRoomSetup room = HostRoom();
            Assert.True(SteamLobby.IsInLobby() && NetworkCustomUtilities.Instance.IsUsingSteamTransport);
            Assert.Equal(1, NetworkCustomUtilities.Instance.LocalClientPlayerNumber);
            var lobby = SteamLobby.Instance.currentLobby.Value;
            Assert.Equal(GameConfig.BuildVersion, lobby.GetData($"{SteamLobby.LobbyMetaDataKeys.GameVersion}"));
            Assert.Equal(SteamLobby.Instance.DodoCode, lobby.GetData($"{SteamLobby.LobbyMetaDataKeys.DodoCode}"));
            // Exactly one lobby carries this code, so the code alone finds the room. Result blocks
            // until the request completes.
            Assert.Single(SteamMatchmaking.LobbyList.WithKeyValue($"{SteamLobby.LobbyMetaDataKeys.DodoCode}", SteamLobby.Instance.DodoCode).RequestAsync().Result);
            Assert.Equal(lobby.Id, Assert.Single(SteamMatchmaking.LobbyList.WithKeyValue($"{SteamLobby.LobbyMetaDataKeys.Hidden}", $"{false}")   // the browser's list without a code
                .WithKeyValue($"{SteamLobby.LobbyMetaDataKeys.GameVersion}", GameConfig.BuildVersion).RequestAsync().Result).Id);
            Assert.True(Engine.RunUntil(() => MusicManager.Instance.MusicAudioSource.clip?.name == "lobby", 300));   // the room's music
            var buttons = Serialized.Get<object>(room, "uicfgRSM");
            Press(Serialized.Get<Button>(buttons, "btnLobbyCode"));
            Assert.Equal(SteamLobby.Instance.DodoCode, GUIUtility.systemCopyBuffer);   // the room code, copied to share
            Engine.RunFor(2.5f);                                                  // the lobby's data follows the room's visibility every 2 s once the lobby is up
            Press(Serialized.Get<Button>(buttons, "btnVisibility"));  // public -> unlisted: the browser no longer lists it
            Assert.True(Engine.RunUntil(() => lobby.GetData($"{SteamLobby.LobbyMetaDataKeys.Hidden}") == $"{true}", 150));

            var request = new NetworkManager.ConnectionApprovalRequest { ClientNetworkId = 5, Payload = new RequestPayloadInfo(0, 12345, GameConfig.BuildVersion).ToBytes() };
            var response = new NetworkManager.ConnectionApprovalResponse();
            // The callback is called directly, with no transport, so it tests only the host's rule
            // for a client outside the Steam lobby.
            NetworkManager.Singleton.ConnectionApprovalCallback(request, response);  // a stranger who is not in the Steam lobby
            Assert.False(response.Approved);
            Assert.Equal(ConnectionApprovalHandler.ConnectionResponseReason.CRR_Steam_NotInLobby, ConnectionApprovalHandler.ParseCRR(response.Reason, out _));
        }

        [Fact]
        public void LobbyBrowser_FindsARoomByItsCodeAndTellsWhyItCannotBeJoined()
        {
            UIMenuOnlineVS menu = OnlineMenu();
            Steamworks.Data.Lobby room = SteamMatchmaking.CreateLobbyAsync(4).Result.Value;   // a room in the lobby list
            Engine.Frame();                                                       // its created callback (the menu's SteamLobby fills in its data) comes in the next frame
            // The uint cast keeps the low 32 bits of the lobby id.
            string code = StrOps.ToBase33((uint)room.Id.Value);
            room.SetData($"{SteamLobby.LobbyMetaDataKeys.RoomName}", "Den");
            room.SetData($"{SteamLobby.LobbyMetaDataKeys.DodoCode}", code);
            room.SetData($"{SteamLobby.LobbyMetaDataKeys.GameVersion}", GameConfig.BuildVersion);
            var info = Serialized.Get<TMPro.TextMeshProUGUI>(menu, "lobbyInfoOut");
            var browser = Serialized.Get<UIScrollViewList>(menu, "lobbyBrowser");
            var field = Serialized.Get<TMP_InputField>(menu, "tmpDodoCode");
            string[] Listed() => browser.ListButtons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
            void Search(string _typed)                                           // the clear button, then the code typed into its field
            {
                Press(Control<Button>(menu, "(Button) Clear Code"));
                Engine.Frames(5);
                TypeInto(field, _typed);
                Engine.Frames(5);
            }
            // The code field fills itself from the clipboard when it is clicked, so the clipboard
            // is emptied first. Otherwise a leftover value would land in the field during the
            // searches.
            GUIUtility.systemCopyBuffer = "";

            // The player finds the room by its code (typed in any case) and picks it; the room changes; the player joins.
            string Join(System.Action _roomChanges)
            {
                // Each Join first restores what the previous call broke (joinable, four members,
                // the current version). The four calls below therefore test one refusal each, in
                // any order.
                room.SetJoinable_meta(true);
                room.SetMaxMembers(4);
                room.SetData($"{SteamLobby.LobbyMetaDataKeys.GameVersion}", GameConfig.BuildVersion);
                Search(code.ToLowerInvariant());
                // The search is expected to list the coded room first.
                Press(browser.ListButtons[0]);
                _roomChanges();
                Press(Serialized.Get<Button>(menu, "joinLobby_Start"));
                Engine.Frames(20);
                // Upper-cased so the checks below do not depend on the message's case.
                return info.text.ToUpperInvariant();
            }
            Assert.Contains("VERSION", Join(() => room.SetData($"{SteamLobby.LobbyMetaDataKeys.GameVersion}", "0.0.1-old")));
            Assert.Contains("LOCKED", Join(() => room.SetJoinable_meta(false)));
            Assert.Contains("FULL", Join(() => room.SetMaxMembers(1)));
            Assert.Contains("ALREADY", Join(() => { }));                          // the stand-in's user made this room
            Assert.Contains("Den", Serialized.Get<TMPro.TextMeshProUGUI>(menu, "tmpRoomName").text);   // the picked room's name

            Search("1O");                                                         // no such code
            Assert.Equal(new[] { "NOTHING HERE." }, Listed());

            GUIUtility.systemCopyBuffer = $" {code}\n";                           // a code copied from a message: the field fills itself in when clicked
            var clear = Control<Button>(menu, "(Button) Clear Code");
            // The clear button is selected first, so selecting the field afterwards is a new click
            // on it.
            EventSystem.current.SetSelectedGameObject(clear.gameObject);        // the player clicks the clear button, then the field
            Press(clear);
            Engine.Frames(5);
            // Clearing leaves the field empty even with a code on the clipboard.
            Assert.Equal("", field.text);
            EventSystem.current.SetSelectedGameObject(field.gameObject);
            // The copied text was " {code}\n", so the field holds it trimmed of the space and the
            // line break. The fill happens when the field is selected, not when it is cleared (see
            // above).
            Assert.Equal(code, field.text);
            TypeInto(field, "");
            Engine.Frames(5);
            Assert.Contains("Den", Assert.Single(Listed()));
        }

        [Fact]
        public void HostLan_TheRoomOpensOnTheUnityTransportAtThePortTypedAndStaysOpen()
        {
            UIMenuOnlineVS menu = OnlineMenu();
            TypeInto(Control<TMP_InputField>(menu, "(TMP) Host Port"), "27016");
            Press(Control<Button>(menu, "(Button) LAN"));
            Press(Control<Button>(menu, "(Button) Host LAN"));
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Room && NetworkManager.Singleton.IsHost, 200));
            Assert.True(NetworkCustomUtilities.Instance.IsUsingUnityTransport);
            Assert.Equal(27016, NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Port);
            Assert.Equal(1, NetworkCustomUtilities.Instance.LocalClientPlayerNumber);
            Engine.RunFor(5f);                                                    // past the room's setup timeout (4 s), which waits for a Steam lobby
            Assert.Equal(OnlineScenes.Room, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LanBrowser_FindsTheRoomAnotherRunOfTheProgramHosts()
        {
            // A fresh data folder per run, so the other process's files never meet this process's
            // files or a later run's.
            string data = Path.Combine(Path.GetTempPath(), "selsarex-start-" + System.Guid.NewGuid().ToString("N"));
            // DOTNET_HOST_PATH, when set, names the dotnet host running these tests; otherwise
            // dotnet is looked up on the PATH.
            var start = new ProcessStartInfo(System.Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            // The game assembly itself runs in its own process, with its own data folder. The
            // commands written to its input go to its dev console.
            foreach (string a in new[] { typeof(Scenes).Assembly.Location, "-datapath", data, "-devconsole", "1" }) start.ArgumentList.Add(a);
            using Process other = Process.Start(start);
            other.StandardInput.Write("map 1\nclick (Button) Host LAN\n");       // the other run hosts on LAN from its menu, then waits for more input
            // ReadLine blocks, so the other run's output is read on a task that the Wait below can
            // bound. ReadLine returns null once the other process has closed its output, and then
            // the task gives false.
            Task<bool> hosting = Task.Run(() =>
            {
                for (string line; (line = other.StandardOutput.ReadLine()) != null;)
                    if (line.Contains("Answering LAN discovery requests")) return true;
                return false;
            });
            // && short-circuits, so Result is read only when Wait finished in time.
            Assert.True(hosting.Wait(60000) && hosting.Result);

            UIMenuOnlineVS menu = OnlineMenu();
            Press(Control<Button>(menu, "(Button) Refresh LAN"));
            var rooms = Serialized.Get<UIScrollViewList>(menu, "_UIScrollViewList_LAN");
            // The other run hosts on 27015, the default port.
            Button Found() => rooms.ListButtons.FirstOrDefault(b => b.GetComponentInChildren<TextMeshProUGUI>().text.EndsWith(":27015"));   // its name: its address and port
            // The frames are slowed to wall-clock pace because the other process answers in real
            // time. 200 fast frames could end before its reply arrives.
            Assert.True(Engine.RunUntil(() => { Thread.Sleep(5); return Found() != null; }, 200));   // frames at a player's pace while the answer comes
            Press(Found());
            Assert.Equal("127.0.0.1\n27015", Serialized.Get<TextMeshProUGUI>(menu, "tmpServerRoomSetupInfo").text);   // where it answered from, its port

            // The output is drained before WaitForExit so that a child writing to a full pipe can
            // still finish. The data folder is deleted only after the process has exited.
            other.StandardInput.Close();
            other.StandardOutput.ReadToEnd();
            other.WaitForExit();
            Directory.Delete(data, true);
        }

        [Fact]
        public void JoinByAddress_TheFieldsCheckWhatIsTypedAndTheClientFindsNoServer()
        {
            UIMenuOnlineVS menu = OnlineMenu();
            var address = Control<TMP_InputField>(menu, "(TMP) Server IP");
            var port = Control<TMP_InputField>(menu, "(TMP) Server Port");
            TypeInto(address, "my house");
            // An address that does not parse is replaced by the message, and the focus stays on
            // the field.
            Assert.Equal("INVALID!", address.text);
            Assert.NotSame(port.gameObject, EventSystem.current.currentSelectedGameObject);
            TypeInto(address, "127.0.0.1");
            Assert.Same(port.gameObject, EventSystem.current.currentSelectedGameObject);   // a valid address moves on to the port
            TypeInto(port, "99999");
            Assert.Equal("27015", port.text);                                     // no such port: the default
            var join = Control<Button>(menu, "(Button) Join Address");
            // A valid port moves the focus on to the join button.
            Assert.Same(join.gameObject, EventSystem.current.currentSelectedGameObject);
            Press(join);
            Assert.Equal(27015, NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Port);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Error, 200));   // no server in this process: the error screen
        }

        [Fact]
        public void HostSteamLobby_AnUnlistedLobbyIsLeftOutOfTheBrowsersList()
        {
            UIMenuOnlineVS menu = OnlineMenu();
            Press(Control<Button>(menu, "(Button) Unlisted"));
            HostRoom(menu);
            var lobby = SteamLobby.Instance.currentLobby.Value;
            Assert.True(Engine.RunUntil(() => lobby.GetData($"{SteamLobby.LobbyMetaDataKeys.Hidden}") == $"{true}", 150));
        }

        [Fact]
        public void RoomSetup_TheHostsSettingsAreTheMatchsAndTheLobbysSettings()
        {
            UIMenuRoomSetup room = HostRoom();
            object roomMenu = Serialized.Get<object>(room, "uicfgRSM");
            GameObject menu = Serialized.Get<GameObject>(Serialized.Get<object>(room, "cfgMSUI"), "Menu");
            Press(Serialized.Get<Button>(roomMenu, "btnMatchSettings"));
            Assert.True(menu.activeInHierarchy && !Serialized.Get<Button>(roomMenu, "btnStart").gameObject.activeInHierarchy);   // in the room menu's place
            foreach (string setting in new[] { "Players", "CPU Level", "Team Mode", "Rows -", "Columns -", "Turn Timer" })
                Press(MenuButton(menu, setting));                                 // 4 seats, the next CPU level, 2v2, a smaller table, 15 s turns

            GameObject suits = Serialized.Get<GameObject>(Serialized.Get<object>(room, "uicfg_ecs"), "modal");
            int Utilities() => Serialized.Get<UIMenuRoomSetup.SetupInfo>(room, "matchSettings").cardSuitCount.Utilities;
            Press(MenuButton(menu, "Card Suits"));
            Button more = MenuButton(suits, "Utilities +");
            Assert.True(Engine.RunUntil(() => more.interactable, 100));          // the tape deck has flickered in
            int utilities = Utilities();
            // The mouse button is held in the input system as well, so the button's hold repeat
            // sees it pressed through the second that follows.
            InputSystem.QueueDeltaStateEvent(Mouse.current.leftButton, 1f);      // pressed on the button and held: it repeats
            Engine.Frame();
            ExecuteEvents.Execute(more.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Engine.RunFor(1f);
            InputSystem.QueueDeltaStateEvent(Mouse.current.leftButton, 0f);
            Press(more);
            // At least three more allows for the repeat rate; the message shows both counts when
            // it falls short.
            Assert.True(Utilities() >= utilities + 3, $"{utilities} -> {Utilities()}");
            Press(MenuButton(suits, "Close"));
            Assert.True(Engine.RunUntil(() => !suits.activeSelf, 300));

            GameObject pool = Serialized.Get<GameObject>(Serialized.Get<object>(room, "uicfg_eup"), "modal");
            Press(MenuButton(menu, "Utility Pool"));
            Button hatchets = MenuButton(pool, "Hatchet odds up");
            Assert.True(Engine.RunUntil(() => hatchets.interactable, 100));
            Press(hatchets);
            Press(MenuButton(pool, "Close"));
            Assert.True(Engine.RunUntil(() => !pool.activeSelf, 300));
            Press(MenuButton(menu, "Done"));                                      // applies them
            Engine.RunFor(1.5f);                                                  // the lobby's data follows within a second
            GameLogic.MatchSettings settings = GameLogic.Instance.GetSetupValues;
            Assert.Equal(4, settings.PlayerCount);
            var lobby = SteamLobby.Instance.currentLobby.Value;
            string Data(SteamLobby.LobbyMetaDataKeys _key) => lobby.GetData($"{_key}");   // what the lobby browser shows of the room
            // All six values are compared as one tuple, so a failure shows every one of them. "2"
            // is the team count of 2v2.
            Assert.Equal(("2", $"{settings.fieldSize:XY}", "15", $"{(byte)settings.CPULevel}", settings.cardSuitCount.AsString(), settings.utilityPoolConfig.AsString()),
                (Data(SteamLobby.LobbyMetaDataKeys.SI_TeamCount), Data(SteamLobby.LobbyMetaDataKeys.SI_TableSize), Data(SteamLobby.LobbyMetaDataKeys.SI_TurnTimer),
                Data(SteamLobby.LobbyMetaDataKeys.SI_CPULv), Data(SteamLobby.LobbyMetaDataKeys.SI_CardSuitCounts), Data(SteamLobby.LobbyMetaDataKeys.SI_UtilityPoolConfig)));
            GameLogic logic = StartMatch(room);
            Assert.Equal(4, logic.PlayerCount);
            Assert.Equal(settings.fieldSize.Rows * settings.fieldSize.Columns, logic.FieldCards.Length);
            Assert.Equal(settings.CPULevel, logic.GetSetupValues.CPULevel);
            Assert.NotEqual(0, logic.GetSetupValues.TurnTimeLimit);
            Assert.Equal(4, ConnectionApprovalHandler.Instance.PlayerLimit);
            Assert.True(ConnectionApprovalHandler.Instance.IsLocked);             // the match has started: nobody joins
        }

        [Fact]
        public void RoomSetup_TheCardSuitsFollowTheTableSize()
        {
            UIMenuRoomSetup room = HostRoom();
            // "Players" once, "Rows -" once and "Columns -" five times.
            GameObject menu = MatchSettingsMenu(room, "Players", "Rows -", "Columns -", "Columns -", "Columns -", "Columns -", "Columns -");   // 4 seats on their smallest table
            GameObject suits = Serialized.Get<GameObject>(Serialized.Get<object>(room, "uicfg_ecs"), "modal");
            Press(MenuButton(menu, "Card Suits"));
            Button fewer = MenuButton(suits, "Utilities -");
            Assert.True(Engine.RunUntil(() => fewer.interactable, 100));
            Press(fewer);
            Press(MenuButton(suits, "Close"));                                    // applies the suits
            GameLogic.MatchSettings settings = GameLogic.Instance.GetSetupValues;
            Assert.True(settings.cardSuitCount.Blanks >= 0, settings.cardSuitCount.AsString());
            Assert.Equal(new[] { false, false }, CinematicManager.CheckUCS_MatchSettings(settings.cardSuitCount,   // the win pays
                CardSuitCount.GetDefaults(settings.fieldSize.Length, settings.PlayerCount, 5), settings.utilityPoolConfig));
        }

        [Fact]
        public void RoomSetup_AUtilityPoolEditRefusedAtItsLimitLeavesTheEditorUsable()
        {
            UIMenuRoomSetup room = HostRoom();
            GameObject menu = MatchSettingsMenu(room);
            object editor = Serialized.Get<object>(room, "uicfg_eup");
            GameObject pool = Serialized.Get<GameObject>(editor, "modal"), flash = Serialized.Get<GameObject>(editor, "panel");
            Press(MenuButton(menu, "Utility Pool"));
            Button more = MenuButton(pool, "Hatchet player up");
            Assert.True(Engine.RunUntil(() => more.interactable, 100));
            // The flash panel shows when an edit is refused; it must be gone before the editor is
            // used again.
            for (int i = 0; i < 4; i++) Press(more);                              // up to the per-player maximum, then refused: the flash
            Assert.True(Engine.RunUntil(() => !flash.activeSelf, 100));
            Press(MenuButton(pool, "Hatchet player down"));
            Press(MenuButton(pool, "Close"));
            Assert.True(Engine.RunUntil(() => !pool.activeSelf, 300));
            Press(MenuButton(menu, "Utility Pool"));                              // opened again: its controls are there
            Assert.True(Engine.RunUntil(() => more.interactable, 100));
            Press(MenuButton(pool, "Close"));
        }

        /// <summary>The host opens on a shared card (a redraw: no bet, the host goes again), then flips a redraw that may be
        /// doubled down on; the card, its prompt shown.</summary>
        static AcreCard DoubleDownPrompt(GameLogic _logic)
        {
            AcreCard opener = _logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1));
            // The card's outcome is set before it is flipped, so the turn does not depend on the
            // deal.
            opener.SetAcreEvent(AcreCard.AcreEvents.Redraw);
            Click(opener);
            Assert.True(Engine.RunUntil(() => opener.IsOnFire && _logic.IsPlayersTurn(1) && _logic.IsClientInputAllowed(0), 500));
            // The second card must both be offered and allow a double down.
            AcreCard card = _logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1) && c.IsDoubleDownAllowed());
            card.SetAcreEvent(AcreCard.AcreEvents.Redraw);                       // the deal's cards, as the seed laid them
            Click(card);
            Assert.True(Engine.RunUntil(() => _logic.OngoingDoubleDownPrompt && _logic.IsClientInputAllowed(0), 500));
            return card;
        }

        [Fact]
        public void Match_TheHostStandsAndTheViewGoesBackToTheField()
        {
            AcreCard card = DoubleDownPrompt(StartMatch(HostRoom()));
            Click(Serialized.Get<GenericInteractable>(card, "giStand"));
            Transform view = CameraController.Instance.transform, field = CameraController.Instance.FieldCamera.transform;
            // Within 0.01 units of the field station (squared: 1e-4).
            Assert.True(Engine.RunUntil(() => (view.position - field.position).sqrMagnitude < 1e-4f, 500), $"{view.position} {field.position}");
        }

        [Fact]
        public void Match_TheHostFlipsThroughTheServerAndTheCpuAnswers()
        {
            GameLogic logic = StartMatch(HostRoom());
            Assert.Equal(49, logic.FieldCards.Length);
            var banner = Serialized.Get<TMPro.TextMeshPro>(TurnIndicator.Instance, "turnIndicatorText");
            Assert.True(Engine.RunUntil(() => banner.text.ToUpperInvariant().Contains("YOUR TURN"), 200), banner.text);   // the turn indicator
            AcreCard card = logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1));
            Click(card);
            Assert.True(Engine.RunUntil(() => card.IsOnFire, 300));
            int frames = 0;
            // Bounded at 3000 frames; the host keeps playing until P2's turn comes.
            while (!logic.IsPlayersTurn(2) && frames++ < 3000) { PlayHostTurn(logic); Engine.Frame(); }
            Assert.True(logic.IsCurrentPlayerAIPlayer());
            Assert.True(Engine.RunUntil(() => banner.text.Contains(NetworkCustomUtilities.Instance.GetPlayerNumberPlayerName(2)), 200), banner.text);
            Assert.True(Engine.RunUntil(() => logic.FieldCards.Cast<AcreCard>().Any(c => c.IsOnFire && c.IsOwnedByPlayerNumber(2)), 3000));
        }

        [Fact]
        public void Match_TheHostDoublesDownOnARedrawAndIsPaidInUtilities()
        {
            GameLogic logic = StartMatch(HostRoom());
            AcreCard first = DoubleDownPrompt(logic);
            Click(Serialized.Get<GenericInteractable>(first, "giDoubleDown"));  // the prompt over the card
            Assert.True(Engine.RunUntil(() => logic.IsDoublingDown && logic.IsClientInputAllowed(0), 500));
            AcreCard second = logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1));
            second.SetAcreEvent(AcreCard.AcreEvents.FoundUtility);
            Click(second);                                                        // redraw + utility: the bet pays two utilities
            UtilityLift lift = logic.GetPlayerNumberUtilityShelf(1).UtilityLiftRef;
            Assert.True(Engine.RunUntil(() => lift.ShelfSlot.StoredUtility != null, 1000));
            Assert.True(logic.OngoingDelivery && !logic.IsDoublingDown);
        }

        [Fact]
        public void Match_AGivenHatchetIsFetchedFromItsLockerAndStrikesACard()
        {
            GameLogic logic = StartMatch(HostRoom());
            Assert.Contains("", Boot.Type("mp_give 1 Hatchet"));
            // The given utility goes into the first locker, [0, 0], of the host's empty shelf.
            Locker locker = logic.GetPlayerNumberUtilityShelf(1).Lockers[0, 0];
            Assert.True(Engine.RunUntil(() => locker.StoredUtility != null, 300));
            Utility hatchet = locker.StoredUtility;
            Turn("utilityShelfCamera");                                           // the host turns to the shelf, opens the locker and takes the hatchet
            Click(locker);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility == hatchet, 500));
            AcreCard target = logic.FieldCards.Cast<AcreCard>().First(c => !c.IsOnFire && !c.IsTowerCard && c.IsOwnedByPlayerNumber(2));
            Turn("fieldCamera");                                                  // and back to the field, where it strikes a card
            Click(target);
            // Struck or burning: either counts as the hatchet having hit.
            Assert.True(Engine.RunUntil(() => target.StruckByHatchet || target.IsOnFire, 1500));
            Assert.True(Engine.RunUntil(() => hatchet == null, 1500));            // used up
        }

        /// <summary>A utility given to the host (mp_give) that the host fetches from its locker into its hand (turned to the shelf), then
        /// turned back to the field.</summary>
        static Utility HoldGiven(GameLogic _logic, string _utility)
        {
            Boot.Type($"mp_give 1 {_utility}");
            Locker locker = _logic.GetPlayerNumberUtilityShelf(1).Lockers[0, 0];
            // The given utility must be in the locker and the host able to act before the locker
            // is clicked.
            Assert.True(Engine.RunUntil(() => locker.StoredUtility != null && _logic.IsClientInputAllowed(0), 500));
            Utility utility = locker.StoredUtility;
            Turn("utilityShelfCamera");
            Click(locker);
            Assert.True(Engine.RunUntil(() => Utility.HeldUtility == utility && _logic.IsClientInputAllowed(0), 500));
            Turn("fieldCamera");
            return utility;
        }

        /// <summary>
        /// First throws when P2 has no unburnt card left other than its tower.
        /// </summary>
        static AcreCard Unburnt(GameLogic _logic) => _logic.FieldCards.Cast<AcreCard>().First(c => !c.IsOnFire && !c.IsTowerCard && c.IsOwnedByPlayerNumber(2));

        [Fact]
        public void Match_TheHostsSpyglassPeeksAtACardAndIsUsedUp()
        {
            GameLogic logic = StartMatch(HostRoom());
            Utility spyglass = HoldGiven(logic, "Spyglass");
            AcreCard target = Unburnt(logic);
            Click(target);
            Assert.True(Engine.RunUntil(() => spyglass == null, 1500));
            Assert.False(target.IsOnFire);
            Assert.True(Engine.RunUntil(() => logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0), 1500));   // the peek is no move: the host still plays
        }

        [Fact]
        public void Match_TheHostsArsonSetsACardOnFire()
        {
            GameLogic logic = StartMatch(HostRoom());
            Utility arson = HoldGiven(logic, "Arson");
            AcreCard target = Unburnt(logic);
            Click(target);
            Assert.True(Engine.RunUntil(() => target.IsOnFire && arson == null, 3000));
        }

        [Fact]
        public void Match_TheHostsWaterPutsOutABurningCard()
        {
            GameLogic logic = StartMatch(HostRoom());
            AcreCard burnt = null;
            for (int i = 0; i < 2; i++)                                           // the opening card, then one water may put out
            {
                burnt = logic.FieldCards.Cast<AcreCard>().First(c => c.ValidateRequest_Use(1));
                burnt.SetAcreEvent(AcreCard.AcreEvents.Redraw);                  // the host goes again
                Click(burnt);
                Assert.True(Engine.RunUntil(() => burnt.IsOnFire && logic.IsClientInputAllowed(0), 500));
                // A redraw may offer a double down; standing ends that prompt so the host can go
                // again.
                if (logic.OngoingDoubleDownPrompt) Click(Serialized.Get<GenericInteractable>(burnt, "giStand"));
                Assert.True(Engine.RunUntil(() => !logic.OngoingDoubleDownPrompt && logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0), 500));
            }
            Utility water = HoldGiven(logic, "Water");
            Click(burnt);
            Assert.True(Engine.RunUntil(() => !burnt.IsOnFire && water == null, 1500));
        }

        [Fact]
        public void Match_TheHostsCrowbarStealsFromTheCpusLocker()
        {
            GameLogic logic = StartMatch(HostRoom());
            Boot.Type("mp_give 2 Water");
            Locker theirs = logic.GetPlayerNumberUtilityShelf(2).Lockers[0, 0];
            Assert.True(Engine.RunUntil(() => theirs.StoredUtility != null, 500));
            Utility loot = theirs.StoredUtility;
            Utility crowbar = HoldGiven(logic, "Crowbar");
            Click(theirs);                                                        // across the table, behind the CPU's seat
            Assert.True(Engine.RunUntil(() => crowbar == null && theirs.StoredUtility == null, 1500));
            // The stolen utility may end up in one of the host's lockers or straight in the host's
            // hand.
            Assert.True(Engine.RunUntil(() => logic.GetPlayerNumberUtilityShelf(1).Lockers.Cast<Locker>().Any(l => l.StoredUtility == loot) || Utility.HeldUtility == loot, 1500));
        }

        [Fact]
        public void Match_TheHostLosesToGameSet_TheCinematicTheRoomMenuAgainAndTheSaveData()
        {
            string savePath = System.IO.Path.Combine(Application.persistentDataPath, "SaveData.json");
            if (System.IO.File.Exists(savePath)) System.IO.File.Delete(savePath);  // a new player's save
            // The save is a cached singleton: clearing its private static field after deleting the
            // file makes the next SaveData.Instance start as a new player's save.
            typeof(SaveData).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            UIMenuRoomSetup room = HostRoom();
            GameLogic logic = StartMatch(room);
            // State != Ready leaves the cards offered now standing.
            foreach (AcreCard c in logic.FieldCards.Cast<AcreCard>().Where(c => c.IsOwnedByPlayerNumber(1) && !c.IsTowerCard && c.State != UseState.Ready))
                c.IsOnFire = true;                                                // the host's side burned down to its tower and the cards offered now: the host flips its tower at last and loses
            int frames = 0;
            while (!logic.GameSet && frames++ < 5000) { PlayHostTurn(logic); Engine.Frame(); }
            // The match is over and the host's side lost.
            Assert.True(logic.GameSet && !logic.IsLocalClientTeamAlive);
            var banner = Serialized.Get<TMPro.TextMeshPro>(TurnIndicator.Instance, "turnIndicatorText");
            Assert.True(Engine.RunUntil(() => banner.text.ToUpperInvariant().Contains("GAME SET"), 3000), banner.text);   // the game set cinematic
            var message = CameraController.Instance.UIBlackout.transform.parent.Find("(TMP) Message").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.True(Engine.RunUntil(() => message.text.Contains("YOU LOST"), 3000), message.text);   // the defeat's message on the blackout
            Assert.True(Engine.RunUntil(() => Serialized.Get<Button>(Serialized.Get<object>(room, "uicfgRSM"), "btnStart").gameObject.activeInHierarchy, 3000));   // then the room menu again
            // A lone host (fewer than two players connected at half-time) earns no credits and takes no games, win or lose.
            Assert.False(CinematicManager.TryGetUCSPayout(out _, false));
            // Cleared again so the values below are read back from the file the match wrote, not
            // from the copy in memory.
            typeof(SaveData).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Assert.Equal((0, (ushort)0), (SaveData.Instance.UtilityCredits, SaveData.Instance.OnlineVS_GamesTaken));   // the save as the next start reads it
        }

        [Fact]
        public void Match_AfkHostIsPlayedByTheCpu()
        {
            GameLogic logic = StartMatch(HostRoom());
            Assert.Contains("", Boot.Type("mp_afk"));
            Assert.True(Engine.RunUntil(() => logic.IsPlayerNumberAFK(1), 100));
            Assert.True(Engine.RunUntil(() => logic.FieldCards.Cast<AcreCard>().Any(c => c.IsOnFire && c.IsOwnedByPlayerNumber(1)), 3000));
        }

        [Fact]
        public void PauseMenu_HoldingEscapeFillsTheQuit_TheExitButtonLeavesTheMatchForTheErrorScreenThenTheTitle()
        {
            GameLogic logic = StartMatch(HostRoom());
            var pause = Object.FindObjectOfType<DalmeTia.UIPauseMenu>(true);
            Assert.True(pause.AllowPauseMenu);                                    // the match intro allowed it once the cards were dealt
            var slider = Serialized.Get<Slider>(pause, "exitGameSlider");
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Escape], 1f);   // Start held: the quit fills over three seconds
            Engine.RunFor(1f);
            Assert.True(slider.gameObject.activeInHierarchy && slider.value > 0.2f, $"{slider.value}");
            InputSystem.QueueDeltaStateEvent(Keyboard.current[Key.Escape], 0f);   // let go before it is full: the match goes on
            Engine.RunFor(3f);
            Assert.Equal((0f, OnlineScenes.Room), (slider.value, SceneManager.GetActiveScene().name));
            var exit = Serialized.Get<Button>(pause, "restartGameButton");
            // Screen positions start at the bottom left, so a large y is near the top of the
            // screen.
            InputSystem.QueueDeltaStateEvent(Mouse.current.position, new Vector2(100f, 1000f));   // the mouse in the top left corner shows the exit button
            Assert.True(Engine.RunUntil(() => exit.gameObject.activeInHierarchy, 100));
            Press(exit);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Error, 400));
            // NetworkManager.Singleton may already be gone, so it is checked for null before
            // IsListening.
            Assert.False(NetworkManager.Singleton != null && NetworkManager.Singleton.IsListening);
            // Build index 0 is the first scene in the build, which the test takes to be the title.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 0, 3000));
        }

        [Fact]
        public void Disconnect_TheErrorScreenTellsWhy()
        {
            HostRoom();
            // The host's network shuts down from outside the room's own menus, and the room shows
            // the error screen.
            NetworkManager.Singleton.Shutdown();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == OnlineScenes.Error, 100));
        }

        /// <summary>A match of four seats, the host and three CPUs, set in the room's match settings; returns at the host's first turn.</summary>
        static GameLogic FourSeatMatch()
        {
            UIMenuRoomSetup room = HostRoom();
            MatchSettings(room, "Players");                                       // 2 -> 4 seats: the host and three CPUs
            return StartMatch(room);
        }

        [Fact]
        public void Match_FourSeats_TheCpusCrowbarSpyglassAndArsonKeepTheTurnsGoing()
        {
            GameLogic logic = FourSeatMatch();
            string[] kinds = { "Crowbar", "Spyglass", "Arson" };
            for (int p = 2; p <= 4; p++)                                          // each CPU holds one and gets only that kind
            {
                // The kind is enforced before the utility is given, so each CPU only ever holds
                // that one kind.
                Boot.Type($"mp_enforceutility {p} {kinds[p - 2]}");
                Boot.Type($"mp_give {p} {kinds[p - 2]}");
            }
            // Players 2, 3 and 4: three numbers from 2.
            Locker[] lockers = Enumerable.Range(2, 3).Select(p => logic.GetPlayerNumberUtilityShelf(p).Lockers[0, 0]).ToArray();
            Assert.True(Engine.RunUntil(() => lockers.All(l => l.StoredUtility != null), 500));
            Utility[] given = lockers.Select(l => l.StoredUtility).ToArray();
            var playedAfter = new System.Collections.Generic.HashSet<int>();     // CPUs whose turn ended once the given utilities were used
            int frames = 0, last = logic.CurrentTurnPlayerNumber;
            // Bounded at 20000 frames, in case the CPUs never use their utilities.
            while (!logic.GameSet && playedAfter.Count < 3 && frames++ < 20000)
            {
                PlayHostTurn(logic);
                Engine.Frame();
                // Destroyed Unity objects compare equal to null, so given.All(u => u == null)
                // means all three were used. A turn change counts only for a CPU (last > 1) and
                // only after that point.
                if (logic.CurrentTurnPlayerNumber != last && given.All(u => u == null) && last > 1) playedAfter.Add(last);
                last = logic.CurrentTurnPlayerNumber;
            }
            Assert.True(given.All(u => u == null));                               // all used
            Assert.Equal(3, playedAfter.Count);                                   // and every CPU played a turn after
        }
    
        [Fact]
        public void Match_TheIntroPlaysAtTheStartAndLiftsTheCountdownsBlackout()
        {
            UIMenuRoomSetup room = HostRoom();
            Press(Serialized.Get<Button>(Serialized.Get<object>(room, "uicfgRSM"), "btnStart"));
            GameLogic logic = GameLogic.Instance;
            GameObject blackout = CameraController.Instance.UIBlackout.transform.parent.gameObject;
            // The sequence is named by a string; "INTRO" is the one that follows the countdown.
            Assert.True(Engine.RunUntil(() => logic.OngoingSequence == "INTRO", 1000));   // the countdown ends on black, the intro begins
            Assert.True(blackout.activeInHierarchy);
            Assert.False(logic.IsClientInputAllowed(0) || CameraController.Instance.AllowPauseMenu);
            Assert.True(Engine.RunUntil(() => !logic.AnyOngoingSequence, 3000));
            Assert.False(blackout.activeInHierarchy);                             // lifted
            Assert.True(CameraController.Instance.AllowPauseMenu);
            Assert.All(logic.FieldCards.Cast<AcreCard>(), c => Assert.True(c.gameObject.activeSelf));   // the dealer dealt the field
            // Each of the host's cards projects onto the screen of the host's camera.
            Assert.All(logic.FieldCards.Cast<AcreCard>().Where(c => c.IsOwnedByPlayerNumber(1)), c => Assert.True(CameraController.Instance.CursorCamera.TryGetWorldToScreenPoint(c.transform.position, out Vector3 _)));   // the host sees their cards from their seat
            Assert.True(Engine.RunUntil(() => logic.IsPlayersTurn(1) && logic.IsClientInputAllowed(0), 100));   // then the first turn
        }

        [Fact]
        public void Match_FourSeats_ACpuFlipsItsTowerItsModelBurnsAwayAndTheOthersPlayOn()
        {
            GameLogic logic = FourSeatMatch();
            foreach (AcreCard c in logic.FieldCards.Cast<AcreCard>().Where(c => c.IsOwnedByPlayerNumber(2) && !c.IsTowerCard))
                c.IsOnFire = true;                                                // P2's side burned down to its tower: the CPU has only its tower left to flip
            Renderer model = logic.GetPlayerNumberAIPlayer(2).GetComponentInChildren<Renderer>();
            // The model is shown before the defeat, so its hiding below is the defeat's doing.
            Assert.True(model.enabled);                                           // the intro burned the CPU's model in
            int frames = 0;
            while (logic.OngoingSequence != "PlayerDefeatSequence_RT" && frames++ < 3000) { PlayHostTurn(logic); Engine.Frame(); }
            // The defeat plays on P2's own turn, once it flips its tower.
            Assert.Equal(2, logic.CurrentTurnPlayerNumber);                       // the defeat cinematic plays on P2's turn
            // Player numbers start at 1 and player indexes at 0, so IsPlayerIndexAlive(1) asks
            // about P2, while IsPlayersTurn(1) asks about the host.
            Assert.False(logic.IsPlayerIndexAlive(1) || logic.GameSet);
            Assert.True(Engine.RunUntil(() => !logic.AnyOngoingSequence, 2000));
            Assert.False(model.enabled);                                          // the CPU's model burned away
            Assert.Contains("RETIRED", TurnIndicator.Instance.GetPlayerNumberNameTag(2).GetComponentInChildren<TMPro.TextMeshPro>().text);
            Assert.True(Engine.RunUntil(() => logic.CurrentTurnPlayerNumber == 3, 200));   // the match goes on with the others
            var seen = new System.Collections.Generic.SortedSet<int>();
            // The number is added before the check, so the set ends with the host's 1. It starts
            // from P3's turn, so a missing 2 means the turns passed P2 by. A SortedSet makes the
            // compared order ascending.
            Assert.True(Engine.RunUntil(() => { seen.Add(logic.CurrentTurnPlayerNumber); return logic.IsPlayersTurn(1); }, 5000));
            Assert.Equal(new[] { 1, 3, 4 }, seen);                                // round to the host again: the turns pass P2 by
        }

        [Fact]
        public void RoomSetup_TheTeamsSetInTheRosterPlayTheMatch_TeammatesShareTheWin()
        {
            UIMenuRoomSetup room = HostRoom();
            MatchSettings(room, "Players", "Team Mode", "Rows -", "Columns -", "Columns -", "Columns -", "Columns -", "Columns -");   // 4 seats, 2v2 (teams 1, 2, 1, 2 by turns), the smallest table: a short match
            Assert.Equal("2v2", Serialized.Get<TMPro.TextMeshProUGUI>(Serialized.Get<object>(room, "cfgMSUI"), "uiTeamModeButtonText").text);
            var roster = Serialized.Get<UIScrollViewList>(room, "uiClientList");
            Assert.True(Engine.RunUntil(() => roster.ListButtons.Count == 4, 100));   // a team battle lists every seat
            Button TeamButton(int _playerNumber) => roster.ListButtons[_playerNumber - 1].transform.Find("(Button) Team").GetComponent<Button>();
            Press(TeamButton(1));                                       // the host's own team: 1 -> 2
            Press(TeamButton(2));                                       // a CPU seat's, as the host may: 2 -> random -> 1
            Press(TeamButton(2));
            Color Flag(int _playerNumber) => TeamButton(_playerNumber).transform.GetChild(0).GetComponent<Image>().color;
            Assert.True(Engine.RunUntil(() => Flag(1) == Flag(4) && Flag(2) == Flag(3) && Flag(1) != Flag(2), 50));   // the roster's flags show the teams
            GameLogic logic = StartMatch(room);
            // Worked from the roster: the host went 1 -> 2, P2 went 2 -> random -> 1, and P3 and
            // P4 kept 1 and 2. That gives { 2, 1, 1, 2 }.
            Assert.Equal(new[] { 2, 1, 1, 2 }, Enumerable.Range(1, 4).Select(logic.GetPlayerTeamNumber));   // the seats play in the teams set
            Assert.True(logic.IsTeamBattle);
            int frames = 0;
            while (!logic.GameSet && frames++ < 30000) { PlayHostTurn(logic); Engine.Frame(); }
            Assert.True(logic.GameSet);                                           // set once a whole team's towers burned
            int[] winners = Enumerable.Range(1, 4).Where(p => logic.GetPlayerNumberRank(p) == 1).ToArray();
            Assert.Equal(2, winners.Length);                                      // both of the team left win, a fallen teammate too
            Assert.Equal(logic.GetPlayerTeamNumber(winners[0]), logic.GetPlayerTeamNumber(winners[1]));
        }
    }
}
