/*
 * Exercises the online layer without a scene: each test builds only the objects it needs, drives
 * frames through Engine and asserts what approval, payload parsing, seating, lobbies, room setup
 * data, the error screen and payouts return. Session puts a transport, a NetworkManager, the
 * approval handler and an optional extra component on one GameObject, adds a separate session
 * object, runs one frame and sets the host's own connection data. Tests that start a host call
 * Session first. Ask feeds a hand-built request straight into the manager's approval callback, and
 * Reason decodes the reply, so approval rules are checked with no real client connecting.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using BraleDor;
using Cysharp.Threading.Tasks;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Image = UnityEngine.UI.Image;
using TMPro;
using XtraOps.Types;
using UnityEngine.StandIn;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    // 003's global classes of the same names would hide the online ones.
    using AcreCard = DalmeTia.AcreCard;
    using GameLogic = DalmeTia.GameLogic;
    using Utility = DalmeTia.Utility;

    // Inside the namespace, so that DalmeTia's classes win over ZaltaTix's global ones of the same name.
    using DalmeTia;
    using CRR = DalmeTia.ConnectionApprovalHandler.ConnectionResponseReason;

    /// <summary>002_Assets without a scene: connection approval, request payloads, the session's seats, Steam lobbies and the room's setup data.</summary>
    public class OnlineTests : EngineTest
    {
        /// <summary>
        /// Set by Session together with approval and session; tests that never call Session leave
        /// all three null.
        /// </summary>
        NetworkManager manager;
        ConnectionApprovalHandler approval;
        NetworkCustomUtilities session;

        /// <summary>The online process: a NetworkManager with the approval handler, and the session on a scene network object.</summary>
        void Session(bool _steam = false, System.Action<GameObject> _addToManager = null)
        {
            // Runs before any component is added, so every test that calls Session starts from a
            // loaded game and a reset Steam backend.
            Boot.Load();
            SteamBackend.Reset();
            var go = new GameObject("NetworkManager");
            // _steam picks the Facepunch transport, which the Steam lobby tests need; otherwise
            // the Unity transport is used.
            if (_steam) go.AddComponent<FacepunchTransport>(); else go.AddComponent<UnityTransport>();
            manager = go.AddComponent<NetworkManager>();
            approval = go.AddComponent<ConnectionApprovalHandler>();
            // Lets a test add a component such as SteamLobby to the manager's object and keep a
            // reference to it, before the single frame runs.
            _addToManager?.Invoke(go);
            var sessionObject = new GameObject("Session");
            sessionObject.AddComponent<NetworkObject>();
            session = sessionObject.AddComponent<NetworkCustomUtilities>();
            // One frame lets the new components run their startup before the connection data is
            // set and a host is started.
            Engine.Frame();
            // The host's own payload carries ticket 0, the local Steam id and the current build
            // version, so it passes the version check.
            manager.NetworkConfig.ConnectionData = new RequestPayloadInfo(0, SteamClient.SteamId, GameConfig.BuildVersion).ToBytes();
        }

        /// <summary>
        /// Builds the payload a client would send and calls the approval callback directly; the
        /// callback fills in the response, which is returned for the test to inspect. A _steamId of
        /// 0 is used where Steam plays no part.
        /// </summary>
        NetworkManager.ConnectionApprovalResponse Ask(ulong _clientId, int _ticket, string _version, ulong _steamId = 0)
        {
            var response = new NetworkManager.ConnectionApprovalResponse();
            manager.ConnectionApprovalCallback(new NetworkManager.ConnectionApprovalRequest { ClientNetworkId = _clientId, Payload = new RequestPayloadInfo(_ticket, _steamId, _version).ToBytes() }, response);
            return response;
        }

        /// <summary>
        /// ParseCRR turns the response's Reason text back into the enum and hands out any text
        /// after it in _info, such as the server version or a ticket string.
        /// </summary>
        static CRR Reason(NetworkManager.ConnectionApprovalResponse _response, out string _info) => ConnectionApprovalHandler.ParseCRR(_response.Reason, out _info);

        [Fact]
        public void ConnectionApproval_LockVersionTicketsAndRoomSize()
        {
            Session();
            Assert.True(manager.StartHost());
            string version = GameConfig.BuildVersion;

            // While the room is locked, even a request with the right version is refused with
            // CRR_RoomLocked, so unlocking must come before the other rules can be seen.
            Assert.Equal(CRR.CRR_RoomLocked, Reason(Ask(5, 0, version), out _));
            approval.IsUnlocked = true;
            // A wrong version is refused, and the info part carries the server's own version.
            Assert.Equal(CRR.CRR_IncorrectGameVersion, Reason(Ask(5, 0, "0.0.1-old"), out string serverVersion));
            Assert.Equal(version, serverVersion);

            var first = Ask(5, 0, version);                                       // a stranger gets a ticket to come back with
            Assert.False(first.Approved);
            // The first request is not approved yet reports CRR_Success, with a ticket string as
            // its info; the client parses that number and asks again with it.
            Assert.Equal(CRR.CRR_Success, Reason(first, out string ticketString));
            int ticket = RequestPayloadInfo.ParseTicketString(ticketString);
            var second = Ask(5, ticket, version);
            Assert.True(second.Approved && second.CreatePlayerObject);
            // The approved request's payload is stored under its client id, 5.
            Assert.Equal(ticket, approval.ClientIdRequestPayloads[5].Ticket);
            Assert.False(Ask(6, ticket, version).Approved);                       // a ticket is used once

            // Boot.Type runs a console command; with mp_maxplayers at 1 the room is already full,
            // so client 7 gets CRR_RoomFull rather than a ticket refusal.
            Assert.Contains("mp_maxplayers set to", Boot.Type("mp_maxplayers 1"));
            Assert.Equal(1, approval.PlayerLimit);
            Assert.Equal(CRR.CRR_RoomFull, Reason(Ask(7, ticket, version), out _));
            // Reason text that names no known value falls back to CRR_GeneralError.
            Assert.Equal(CRR.CRR_GeneralError, ConnectionApprovalHandler.ParseCRR("nonsense", out _));
        }

        [Fact]
        public void RequestPayload_RoundTripsAndParsesTickets()
        {
            // The unchecked cast gives a negative int, so a ticket with the high bit set must
            // survive the round trip too; the second argument comes back as ULongTicket.
            var payload = new RequestPayloadInfo(unchecked((int)0xBEEF0001), SteamBackend.LocalUser, "1.2.3");
            Assert.True(RequestPayloadInfo.TryParsePayloadBytes(payload.ToBytes(), out RequestPayloadInfo parsed));
            Assert.Equal((payload.Ticket, payload.ULongTicket, payload.GameVersion), (parsed.Ticket, parsed.ULongTicket, parsed.GameVersion));
            // Bytes that are not hex text are rejected by returning false.
            Assert.False(RequestPayloadInfo.TryParsePayloadBytes(Encoding.UTF8.GetBytes("not hex"), out _));
            // A ticket string is a prefix followed by hex digits: TICKET_00001A2B gives 0x1A2B,
            // and the long form LT_FF gives 255.
            Assert.Equal(0x1A2B, RequestPayloadInfo.ParseTicketString("TICKET_00001A2B"));
            Assert.Equal(255UL, RequestPayloadInfo.ParseLongTicketString("LT_FF"));
        }

        [Fact]
        public void Session_SeatsClientsAsPlayersAndWaitsForReadyClients()
        {
            Session();
            Assert.True(manager.StartHost());

            // Starting the host fills the seats at once; an empty seat such as 2 belongs to a CPU
            // whose client id is CPUClientIdBase plus the seat number, and that id maps back to
            // seat 2.
            Assert.True(session.PlayerNumbersInitialized);
            Assert.Equal(1, session.LocalClientPlayerNumber);                     // the host sits first
            Assert.Equal(NetworkCustomUtilities.CPUClientIdBase + 2, session.GetPlayerNumberClientId(2));
            Assert.Equal(2, session.GetClientIdPlayerNumber(NetworkCustomUtilities.CPUClientIdBase + 2));
            // An id that is neither a connected client nor a CPU id gives -1.
            Assert.Equal(-1, session.GetClientIdPlayerNumber(55));
            Assert.True(session.IsPlayerConnected(1));
            Assert.False(session.IsPlayerConnected(2));
            // The host's seat is named Player 1 and seat 2 CPU2; a second argument of 2 gives CP
            // for the same seat.
            Assert.Equal(("Player 1", "CPU2", "CP"), (session.GetPlayerNumberPlayerName(1), session.GetPlayerNumberPlayerName(2), session.GetPlayerNumberPlayerName(2, 2)));

            // The pending flag is kept per client id; the RPC method that clears it is called here
            // directly on the host.
            session.SetClientPendingRequest(0);
            Assert.True(session.IsClientRequestPending(0));
            session.ClearClientPendingRequest_ServerToClientRpg(0);
            Assert.False(session.IsClientRequestPending(0));

            // Before any wait, the host's client 0 is the only client not yet ready.
            Assert.Equal(new ulong[] { 0 }, session.UnreadyClients);
            // Preserve lets the test poll Status repeatedly; the wait must not end on its own
            // within three frames while client 0 is still unready.
            UniTask barrier = NetworkCustomUtilities.AwaitClientsReady_Async(1f, 2f).Preserve();
            Engine.Frames(3);
            Assert.False(barrier.Status.IsCompleted());
            // The host's ready call marks client 0 ready, after which the wait ends within 5
            // frames.
            session.ClientIsReady_NTSRpg();
            Assert.True(Engine.RunUntil(() => barrier.Status.IsCompleted(), 5));
            Assert.Single(session.UnreadyClients);                                // the barrier opens for the next wait

            // With short time arguments and no ready call, the wait still ends within 30 frames,
            // so it doesn't depend on the client ever becoming ready.
            UniTask timedOut = NetworkCustomUtilities.AwaitClientsReady_Async(0.1f, 0.2f).Preserve();
            Assert.True(Engine.RunUntil(() => timedOut.Status.IsCompleted(), 30));
        }

        [Fact]
        public void SteamLobby_HostsARoomFoundByItsCodeAndApprovesOnlyMembers()
        {
            SteamLobby lobby = null;
            // The lobby component goes on the manager's object through the callback, with
            // Facepunch as transport, which IsUsingSteamTransport later confirms.
            Session(true, go => lobby = go.AddComponent<SteamLobby>());
            approval.IsUnlocked = true;
            lobby.RoomName = "Den";
            // StartHost is asynchronous; the test pumps up to 50 frames, then expects Result.OK
            // and a host running inside a lobby.
            UniTask<Result> hosting = lobby.StartHost(4).Preserve();
            Assert.True(Engine.RunUntil(() => hosting.Status.IsCompleted(), 50));
            Assert.Equal(Result.OK, hosting.GetAwaiter().GetResult());
            Assert.True(manager.IsHost && SteamLobby.IsInLobby());
            Assert.True(session.IsUsingSteamTransport);

            // The DodoCode is the lobby id cast to uint, which keeps its low 32 bits, written in
            // base 33; parsing it back gives that number.
            Assert.True(StrOps.TryParseBase33(lobby.DodoCode, out uint code));
            Assert.Equal((uint)lobby.currentLobby.Value.Id.Value, code);
            // A lobby search on the DodoCode metadata key finds exactly this lobby, and its
            // RoomName metadata holds the name set before hosting.
            Lobby[] found = SteamMatchmaking.LobbyList.WithKeyValue($"{SteamLobby.LobbyMetaDataKeys.DodoCode}", lobby.DodoCode).RequestAsync().Result;
            Assert.Equal("Den", Assert.Single(found).GetData($"{SteamLobby.LobbyMetaDataKeys.RoomName}"));

            Engine.Frames(2);                                                     // the host's Steam user is mapped to client 0
            Assert.True(lobby.TryGetSteamIdClientId(SteamBackend.LocalUser, out ulong hostClient));
            Assert.Equal(0UL, hostClient);
            // A Steam id that is not a lobby member gets CRR_Steam_NotInLobby; the host's own id,
            // already mapped to client 0, gets CRR_Steam_AlreadyPresent, so one Steam user cannot
            // take two clients.
            Assert.Equal(CRR.CRR_Steam_NotInLobby, Reason(Ask(3, 0, GameConfig.BuildVersion, 12345), out _));
            Assert.Equal(CRR.CRR_Steam_AlreadyPresent, Reason(Ask(3, 0, GameConfig.BuildVersion, SteamBackend.LocalUser), out _));
        }

        [Fact]
        public void RoomSetup_DataRoundTripsAndTeamRules()
        {
            // Defaults for 49 cards and 2 players give 26 blanks, 13 redraws, 13 utilities and 5
            // graveyard, and the string form round-trips to an equal value.
            CardSuitCount suits = CardSuitCount.GetDefaults(49, 2);
            Assert.Equal((26, 13, 13, 5), (suits.Blanks, suits.Redraws, suits.Utilities, suits.Graveyard));
            Assert.Equal(suits, CardSuitCount.FromString(suits.AsString()));
            // SetCount and CountOf address the same count by card event, here Redraw.
            suits.SetCount(AcreCard.AcreEvents.Redraw, 1);
            Assert.Equal(1, suits.CountOf(AcreCard.AcreEvents.Redraw));

            // The default pool for 2 has PoolSize entries, and the odds of all legal utility types
            // add up to 100.
            UtilityPoolConfig pool = UtilityPoolConfig.GetDefaults(2);
            Assert.Equal(UtilityPoolConfig.PoolSize, pool.UtilityPool.Length);
            Assert.Equal(100, Utility.LegalUtilityTypes.Sum(pool.GetOdds));
            // A per-type limit survives the string round trip, and the copy writes out the same
            // text.
            pool.SetLimit(UtilityType.Hatchet, 7);
            UtilityPoolConfig copy = UtilityPoolConfig.FromString(pool.AsString());
            Assert.Equal(pool.AsString(), copy.AsString());
            Assert.Equal(7, copy.GetLimit(UtilityType.Hatchet));

            // With 4 players, 2 teams read as 2v2 and 4 teams as FFA; for 2 teams GetTeamNumbers
            // deals 1, 2, 1, 2 round the four seats.
            Assert.Equal("2v2", UIMenuRoomSetup.SetupInfo.GetTeamMode(false, 4, 2));
            Assert.Equal("FFA", UIMenuRoomSetup.SetupInfo.GetTeamMode(false, 4, 4));
            Assert.Equal(new byte[] { 1, 2, 1, 2 }, GameLogic.GetTeamNumbers(2, new byte[4]));
            // Base 33 covers the whole uint range: uint.MaxValue round-trips.
            Assert.True(StrOps.TryParseBase33(StrOps.ToBase33(uint.MaxValue), out uint max) && max == uint.MaxValue);
        }

        [Fact]
        public void RoomSetup_WritesTheLobbyMetadataTheBrowserReadsBack()
        {
            SteamLobby lobby = null;
            // Hosted for 8 seats; writing the setup data narrows the lobby to the 4 players in the
            // settings.
            Session(true, go => lobby = go.AddComponent<SteamLobby>());
            UniTask<Result> hosting = lobby.StartHost(8).Preserve();
            Assert.True(Engine.RunUntil(() => hosting.Status.IsCompleted(), 50));

            var menuObject = new GameObject("Room Setup Menu");
            menuObject.SetActive(false);                                          // not shown: only its data is used
            var menu = menuObject.AddComponent<UIMenuRoomSetup>();
            var settings = new UIMenuRoomSetup.SetupInfo
            {
                Init = true, Players = 4, TeamCount = 2, CPULevel = AIPlayer.AIDifficultyPreset.PITY, TableSize = new MatrixSize(5, 7),
                cardSuitCount = CardSuitCount.GetDefaults(35, 4), UtilityPoolConfig = UtilityPoolConfig.GetDefaults(3), TurnTimeLimit = 30,
            };
            // Set writes the private matchSettings field; the private metadata writer is then
            // invoked by reflection with a default previous SetupInfo, the new settings and true.
            menu.Set("matchSettings", settings);
            typeof(UIMenuRoomSetup).GetMethod("SetupInfo_UpdateSteamMetaData", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(menu, new object[] { default(UIMenuRoomSetup.SetupInfo), settings, true });

            // The browser finds the room by the code the player pastes (any case) and reads its setup info.
            Assert.True(StrOps.TryParseBase33(lobby.DodoCode.ToLowerInvariant(), out ulong code, logSuffixes: false));
            // Parsing accepts lower case, and writing the number back gives the upper-case code
            // the lobby holds.
            Assert.Equal(StrOps.ToBase33((uint)code), lobby.DodoCode);
            Assert.False(StrOps.TryParseBase33("1O", out ulong _, logSuffixes: false));  // O, I and Z are no digits
            // The same search the room browser makes must find exactly one room; Data reads a
            // value by the key's enum name, which is what $"{_key}" yields.
            Lobby room = Assert.Single(SteamMatchmaking.LobbyList.WithKeyValue($"{SteamLobby.LobbyMetaDataKeys.DodoCode}", lobby.DodoCode).RequestAsync().Result);
            string Data(SteamLobby.LobbyMetaDataKeys _key) => room.GetData($"{_key}");

            Assert.Equal(4, room.GetMaxMembers());                                // the seats follow the match settings
            Assert.Equal("2v2", UIMenuRoomSetup.SetupInfo.GetTeamMode(false, room.GetMaxMembers(), int.Parse(Data(SteamLobby.LobbyMetaDataKeys.SI_TeamCount))));
            Assert.Equal("7x5", Data(SteamLobby.LobbyMetaDataKeys.SI_TableSize)); // columns by rows
            MatrixSize table = default;
            // TryParse reads the columns-by-rows text back into a size equal to the settings'
            // TableSize, and rejects other forms such as "7 by 5".
            Assert.True(MatrixSize.TryParse(Data(SteamLobby.LobbyMetaDataKeys.SI_TableSize), ref table));
            Assert.Equal(settings.TableSize, table);
            Assert.False(MatrixSize.TryParse("7 by 5", ref table));
            // Card counts and the utility pool are stored in their AsString form, so FromString on
            // the metadata gives values equal to the settings.
            Assert.Equal(settings.cardSuitCount, CardSuitCount.FromString(Data(SteamLobby.LobbyMetaDataKeys.SI_CardSuitCounts)));
            Assert.Equal(settings.UtilityPoolConfig, UtilityPoolConfig.FromString(Data(SteamLobby.LobbyMetaDataKeys.SI_UtilityPoolConfig)));
            // The turn timer is stored as plain seconds and the CPU level as the preset's byte
            // value.
            Assert.Equal(("30", $"{(byte)AIPlayer.AIDifficultyPreset.PITY}"), (Data(SteamLobby.LobbyMetaDataKeys.SI_TurnTimer), Data(SteamLobby.LobbyMetaDataKeys.SI_CPULv)));
        }

        [Fact]
        public void MatchSettings_EasierSettingsVoidTheCreditPayout()
        {
            CardSuitCount fair = CardSuitCount.GetDefaults(25, 2);
            UtilityPoolConfig pool = UtilityPoolConfig.GetDefaults(8);
            // The result holds two flags: the first reacts to card counts, the second to the
            // utility pool; matching defaults raise neither.
            Assert.Equal(new[] { false, false }, CinematicManager.CheckUCS_MatchSettings(fair, fair, pool));

            CardSuitCount moreUtilities = fair;
            moreUtilities.Utilities++;
            // One utility card more than the baseline raises the first flag; one fewer makes the
            // match harder and raises nothing.
            Assert.Equal(new[] { true, false }, CinematicManager.CheckUCS_MatchSettings(moreUtilities, fair, pool));
            CardSuitCount fewerUtilities = fair;
            fewerUtilities.Utilities--;
            Assert.Equal(new[] { false, false }, CinematicManager.CheckUCS_MatchSettings(fewerUtilities, fair, pool));   // harder is fine

            // The pool is edited through its text form: Hatchet's entry goes from 20 to 21 and
            // Water's from 20 to 19, and that shift alone raises the pool flag.
            UtilityPoolConfig moreHatchets = UtilityPoolConfig.FromString(pool.AsString().Replace($"{(int)UtilityType.Hatchet}:20:", $"{(int)UtilityType.Hatchet}:21:").Replace($"{(int)UtilityType.Water}:20:", $"{(int)UtilityType.Water}:19:"));
            Assert.Equal(new[] { false, true }, CinematicManager.CheckUCS_MatchSettings(fair, fair, moreHatchets, true));
            UtilityPoolConfig higherLimit = pool;
            // PerPlayerLimits is replaced by a copy first, so that raising Spyglass's limit to 9
            // is compared against an unchanged pool.
            higherLimit.PerPlayerLimits = pool.PerPlayerLimits.CreateCopy();
            higherLimit.SetLimit(UtilityType.Spyglass, 9);
            Assert.Equal(new[] { false, true }, CinematicManager.CheckUCS_MatchSettings(fair, fair, higherLimit));
            // Dropping Arson's entry from the text form also raises the pool flag.
            UtilityPoolConfig noArson = UtilityPoolConfig.FromString(string.Join(",", pool.AsString().Split(',').Where(x => !x.StartsWith($"{(int)UtilityType.Arson}:"))));
            Assert.Equal(new[] { false, true }, CinematicManager.CheckUCS_MatchSettings(fair, fair, noArson));    // every utility keeps at least 1 %
        }

        [Fact]
        public void DisconnectReason_TheErrorScreenShowsItOnceInThePlayersLanguage()
        {
            Boot.Load();
            UIMenuError Screen()
            {
                // Each call builds a new inactive screen, fills its private images, text and
                // sounds through Set, then activates it and runs one frame before the message is
                // read.
                var go = new GameObject("UIMenuError");
                go.SetActive(false);                                              // wired as the scene would be, then shown
                var screen = go.AddComponent<UIMenuError>();
                foreach (string image in new[] { "bgNotice", "bgError", "blackOut", "messageBox" })
                    screen.Set(image, new GameObject(image).AddComponent<Image>());
                screen.Set("messageText", new GameObject("Message").AddComponent<TextMeshProUGUI>());
                screen.Set("sfxCrtNoise", new GameObject("CRT").AddComponent<AudioSFXSource>());
                screen.Set("sfxTapeDeckFeed", new GameObject("Tape").AddComponent<AudioSFXSource>());
                go.SetActive(true);
                Engine.Frame();
                return screen;
            }
            // Message and Part read the screen's private fields back by reflection.
            string Message(UIMenuError _screen) => ((TextMeshProUGUI)typeof(UIMenuError).GetField("messageText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_screen)).text;
            Image Part(UIMenuError _screen, string _name) => (Image)typeof(UIMenuError).GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_screen);

            // The reason is static and set before the screen is built, so the new screen shows it.
            UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.Kicked);
            UIMenuError kicked = Screen();
            Assert.Equal("Disconnected:\nThe Host has kicked you from the room.", Message(kicked));
            // A kick shows the notice background, not the error one.
            Assert.True(Part(kicked, "bgNotice").gameObject.activeSelf && !Part(kicked, "bgError").gameObject.activeSelf);
            Assert.Equal(UIMenuError.DCReasons.ErrorGeneral, UIMenuError.DisconnectReason);   // told once: an unexplained drop is an error

            // With the locale switched to Russian, the next screen's message comes from that
            // language; a desync shows the error background and a red message box.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier("ru"));
            UIMenuError.SetDisconnectReason(UIMenuError.DCReasons.ErrorDesync);
            UIMenuError desync = Screen();
            Assert.StartsWith("Произошла ошибка связи.", Message(desync));
            Assert.True(Part(desync, "bgError").gameObject.activeSelf);
            Assert.Equal(Color.red, Part(desync, "messageBox").color);
        }

        [Fact]
        public void DoubleDown_PaysOnlyWhenTheSecondCardIsAUtility()
        {
            // Short names for the three card events; each call passes the first card and a flag,
            // then the second card and a flag.
            var (Blank, Redraw, Found) = (AcreCard.AcreEvents.Nothing, AcreCard.AcreEvents.Redraw, AcreCard.AcreEvents.FoundUtility);
            // A utility as the second card pays 3 after a utility, 2 after a redraw and 5 after a
            // blank when both flags are set; a blank or a redraw as the second card pays 0.
            Assert.Equal(3, GameLogic.GetDoubleDownPayout(Found, false, Found, false));
            Assert.Equal(2, GameLogic.GetDoubleDownPayout(Redraw, false, Found, false));
            Assert.Equal(5, GameLogic.GetDoubleDownPayout(Blank, true, Found, true));
            Assert.Equal(0, GameLogic.GetDoubleDownPayout(Found, true, Blank, false));
            Assert.Equal(0, GameLogic.GetDoubleDownPayout(Found, false, Redraw, false));
        }
    }
}
