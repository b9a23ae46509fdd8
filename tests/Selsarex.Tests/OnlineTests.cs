using System.Linq;
using System.Text;
using BraleDor;
using Cysharp.Threading.Tasks;
using Netcode.Transports.Facepunch;
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.StandIn;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    // Inside the namespace, so that DalmeTia's classes win over ZaltaTix's global ones of the same name.
    using DalmeTia;
    using CRR = DalmeTia.ConnectionApprovalHandler.ConnectionResponseReason;

    /// <summary>002_Assets without a scene: connection approval, request payloads, the session's seats, Steam lobbies and the room's setup data.</summary>
    public class OnlineTests : EngineTest
    {
        NetworkManager manager;
        ConnectionApprovalHandler approval;
        NetworkCustomUtilities session;

        /// <summary>The online process: a NetworkManager with the approval handler, and the session on a scene network object.</summary>
        void Session(bool _steam = false, System.Action<GameObject> _addToManager = null)
        {
            Boot.Load();
            SteamBackend.Reset();
            var go = new GameObject("NetworkManager");
            if (_steam) go.AddComponent<FacepunchTransport>(); else go.AddComponent<UnityTransport>();
            manager = go.AddComponent<NetworkManager>();
            approval = go.AddComponent<ConnectionApprovalHandler>();
            _addToManager?.Invoke(go);
            var sessionObject = new GameObject("Session");
            sessionObject.AddComponent<NetworkObject>();
            session = sessionObject.AddComponent<NetworkCustomUtilities>();
            Engine.Frame();
            manager.NetworkConfig.ConnectionData = new RequestPayloadInfo(0, SteamClient.SteamId, GameConfig.BuildVersion).ToBytes();
        }

        NetworkManager.ConnectionApprovalResponse Ask(ulong _clientId, int _ticket, string _version, ulong _steamId = 0)
        {
            var response = new NetworkManager.ConnectionApprovalResponse();
            manager.ConnectionApprovalCallback(new NetworkManager.ConnectionApprovalRequest { ClientNetworkId = _clientId, Payload = new RequestPayloadInfo(_ticket, _steamId, _version).ToBytes() }, response);
            return response;
        }

        static CRR Reason(NetworkManager.ConnectionApprovalResponse _response, out string _info) => ConnectionApprovalHandler.ParseCRR(_response.Reason, out _info);

        [Fact]
        public void ConnectionApproval_LockVersionTicketsAndRoomSize()
        {
            Session();
            Assert.True(manager.StartHost());
            string version = GameConfig.BuildVersion;

            Assert.Equal(CRR.CRR_RoomLocked, Reason(Ask(5, 0, version), out _));
            approval.IsUnlocked = true;
            Assert.Equal(CRR.CRR_IncorrectGameVersion, Reason(Ask(5, 0, "0.0.1-old"), out string serverVersion));
            Assert.Equal(version, serverVersion);

            var first = Ask(5, 0, version);                                       // a stranger gets a ticket to come back with
            Assert.False(first.Approved);
            Assert.Equal(CRR.CRR_Success, Reason(first, out string ticketString));
            int ticket = RequestPayloadInfo.ParseTicketString(ticketString);
            var second = Ask(5, ticket, version);
            Assert.True(second.Approved && second.CreatePlayerObject);
            Assert.Equal(ticket, approval.ClientIdRequestPayloads[5].Ticket);
            Assert.False(Ask(6, ticket, version).Approved);                       // a ticket is used once

            Assert.Contains("mp_maxplayers set to", Boot.Type("mp_maxplayers 1"));
            Assert.Equal(1, approval.PlayerLimit);
            Assert.Equal(CRR.CRR_RoomFull, Reason(Ask(7, ticket, version), out _));
            Assert.Equal(CRR.CRR_GeneralError, ConnectionApprovalHandler.ParseCRR("nonsense", out _));
        }

        [Fact]
        public void RequestPayload_RoundTripsAndParsesTickets()
        {
            var payload = new RequestPayloadInfo(unchecked((int)0xBEEF0001), SteamBackend.LocalUser, "1.2.3");
            Assert.True(RequestPayloadInfo.TryParsePayloadBytes(payload.ToBytes(), out RequestPayloadInfo parsed));
            Assert.Equal((payload.Ticket, payload.ULongTicket, payload.GameVersion), (parsed.Ticket, parsed.ULongTicket, parsed.GameVersion));
            Assert.False(RequestPayloadInfo.TryParsePayloadBytes(Encoding.UTF8.GetBytes("not hex"), out _));
            Assert.Equal(0x1A2B, RequestPayloadInfo.ParseTicketString("TICKET_00001A2B"));
            Assert.Equal(255UL, RequestPayloadInfo.ParseLongTicketString("LT_FF"));
        }

        [Fact]
        public void Session_SeatsClientsAsPlayersAndWaitsForReadyClients()
        {
            Session();
            Assert.True(manager.StartHost());

            Assert.True(session.PlayerNumbersInitialized);
            Assert.Equal(1, session.LocalClientPlayerNumber);                     // the host sits first
            Assert.Equal(NetworkCustomUtilities.CPUClientIdBase + 2, session.GetPlayerNumberClientId(2));
            Assert.Equal(2, session.GetClientIdPlayerNumber(NetworkCustomUtilities.CPUClientIdBase + 2));
            Assert.Equal(-1, session.GetClientIdPlayerNumber(55));
            Assert.True(session.IsPlayerConnected(1));
            Assert.False(session.IsPlayerConnected(2));
            Assert.Equal(("Player 1", "CPU2", "CP"), (session.GetPlayerNumberPlayerName(1), session.GetPlayerNumberPlayerName(2), session.GetPlayerNumberPlayerName(2, 2)));

            session.SetClientPendingRequest(0);
            Assert.True(session.IsClientRequestPending(0));
            session.ClearClientPendingRequest_ServerToClientRpg(0);
            Assert.False(session.IsClientRequestPending(0));

            Assert.Equal(new ulong[] { 0 }, session.UnreadyClients);
            UniTask barrier = NetworkCustomUtilities.AwaitClientsReady_Async(1f, 2f).Preserve();
            Engine.Frames(3);
            Assert.False(barrier.Status.IsCompleted());
            session.ClientIsReady_NTSRpg();
            Assert.True(Engine.RunUntil(() => barrier.Status.IsCompleted(), 5));
            Assert.Single(session.UnreadyClients);                                // the barrier opens for the next wait

            UniTask timedOut = NetworkCustomUtilities.AwaitClientsReady_Async(0.1f, 0.2f).Preserve();
            Assert.True(Engine.RunUntil(() => timedOut.Status.IsCompleted(), 30));
        }

        [Fact]
        public void SteamLobby_HostsARoomFoundByItsCodeAndApprovesOnlyMembers()
        {
            SteamLobby lobby = null;
            Session(true, go => lobby = go.AddComponent<SteamLobby>());
            approval.IsUnlocked = true;
            lobby.RoomName = "Den";
            UniTask<Result> hosting = lobby.StartHost(4).Preserve();
            Assert.True(Engine.RunUntil(() => hosting.Status.IsCompleted(), 50));
            Assert.Equal(Result.OK, hosting.GetAwaiter().GetResult());
            Assert.True(manager.IsHost && SteamLobby.IsInLobby());
            Assert.True(session.IsUsingSteamTransport);

            Assert.True(StrOps.TryParseBase33(lobby.DodoCode, out uint code));
            Assert.Equal((uint)lobby.currentLobby.Value.Id.Value, code);
            Lobby[] found = SteamMatchmaking.LobbyList.WithKeyValue($"{SteamLobby.LobbyMetaDataKeys.DodoCode}", lobby.DodoCode).RequestAsync().Result;
            Assert.Equal("Den", Assert.Single(found).GetData($"{SteamLobby.LobbyMetaDataKeys.RoomName}"));

            Engine.Frames(2);                                                     // the host's Steam user is mapped to client 0
            Assert.True(lobby.TryGetSteamIdClientId(SteamBackend.LocalUser, out ulong hostClient));
            Assert.Equal(0UL, hostClient);
            Assert.Equal(CRR.CRR_Steam_NotInLobby, Reason(Ask(3, 0, GameConfig.BuildVersion, 12345), out _));
            Assert.Equal(CRR.CRR_Steam_AlreadyPresent, Reason(Ask(3, 0, GameConfig.BuildVersion, SteamBackend.LocalUser), out _));
        }

        [Fact]
        public void RoomSetup_DataRoundTripsAndTeamRules()
        {
            CardSuitCount suits = CardSuitCount.GetDefaults(49, 2);
            Assert.Equal((26, 13, 13, 5), (suits.Blanks, suits.Redraws, suits.Utilities, suits.Graveyard));
            Assert.Equal(suits, CardSuitCount.FromString(suits.AsString()));
            suits.SetCount(AcreCard.AcreEvents.Redraw, 1);
            Assert.Equal(1, suits.CountOf(AcreCard.AcreEvents.Redraw));

            UtilityPoolConfig pool = UtilityPoolConfig.GetDefaults(2);
            Assert.Equal(UtilityPoolConfig.PoolSize, pool.UtilityPool.Length);
            Assert.Equal(1f, Utility.LegalUtilityTypes.Sum(pool.GetOdds), 3);
            pool.SetLimit(UtilityType.Hatchet, 7);
            UtilityPoolConfig copy = UtilityPoolConfig.FromString(pool.AsString());
            Assert.Equal(pool.AsString(), copy.AsString());
            Assert.Equal(7, copy.GetLimit(UtilityType.Hatchet));

            Assert.Equal("2v2", UIMenuRoomSetup.SetupInfo.GetTeamMode(false, 4, 2));
            Assert.Equal("FFA", UIMenuRoomSetup.SetupInfo.GetTeamMode(false, 4, 4));
            Assert.Equal(new byte[] { 1, 2, 1, 2 }, GameLogic.GetTeamNumbers(2, new byte[4]));
            Assert.True(StrOps.TryParseBase33(StrOps.ToBase33(uint.MaxValue), out uint max) && max == uint.MaxValue);
        }

        [Fact]
        public void DoubleDown_PaysOnlyWhenTheSecondCardIsAUtility()
        {
            var (Blank, Redraw, Found) = (AcreCard.AcreEvents.Nothing, AcreCard.AcreEvents.Redraw, AcreCard.AcreEvents.FoundUtility);
            Assert.Equal(3, GameLogic.GetDoubleDownPayout(Found, false, Found, false));
            Assert.Equal(2, GameLogic.GetDoubleDownPayout(Redraw, false, Found, false));
            Assert.Equal(5, GameLogic.GetDoubleDownPayout(Blank, true, Found, true));
            Assert.Equal(0, GameLogic.GetDoubleDownPayout(Found, true, Blank, false));
            Assert.Equal(0, GameLogic.GetDoubleDownPayout(Found, false, Redraw, false));
        }
    }
}
