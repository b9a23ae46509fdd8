// Stand-in for Facepunch.Steamworks' SteamMatchmaking and SteamFriends (the package is not available
// here): lobbies are created, listed and joined in the in-process back end, and its events are raised
// as Steam would (a new lobby's created/entered callbacks come from the callback pump in a later frame).
// There are no friends, invites or overlay; the local stand-in user's avatar is a blank placeholder image
// of Steam's sizes (32, 64 and 184 pixels square), other users have none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        public static event Action<Result, Lobby> OnLobbyCreated;
        public static event Action<Lobby> OnLobbyEntered;
        public static event Action<Lobby, Friend> OnLobbyMemberJoined;
        public static event Action<Lobby, Friend> OnLobbyMemberLeave;
        public static event Action<Lobby, Friend, Friend> OnLobbyMemberKicked;
        public static event Action<Lobby, uint, ushort, SteamId> OnLobbyGameCreated;
        public static event Action<Lobby> OnLobbyDataChanged;
        public static event Action<Lobby, Friend, string> OnChatMessage;

        public static Task<Lobby?> CreateLobbyAsync(int maxMembers = 100)
        {
            ulong id = SteamBackend.NewLobbyId();
            var state = new SteamBackend.LobbyState { Owner = SteamClient.SteamId.Value, MaxMembers = maxMembers };
            state.Members.Add(SteamClient.SteamId.Value);
            SteamBackend.Lobbies[id] = state;
            var lobby = new Lobby(id);
            SteamClient.Dispatch(() =>
            {
                OnLobbyCreated?.Invoke(Result.OK, lobby);
                OnLobbyEntered?.Invoke(lobby);
            });
            return Task.FromResult<Lobby?>(lobby);
        }

        public static LobbyQuery LobbyList => new LobbyQuery();

        internal static void RaiseEntered(Lobby lobby) => OnLobbyEntered?.Invoke(lobby);
        internal static void RaiseMemberJoined(Lobby lobby, Friend friend) => OnLobbyMemberJoined?.Invoke(lobby, friend);
        internal static void RaiseMemberLeave(Lobby lobby, Friend friend) => OnLobbyMemberLeave?.Invoke(lobby, friend);
        internal static void RaiseGameCreated(Lobby lobby, uint ip, ushort port, SteamId server) => OnLobbyGameCreated?.Invoke(lobby, ip, port, server);
        internal static void RaiseDataChanged(Lobby lobby) => OnLobbyDataChanged?.Invoke(lobby);
        internal static void RaiseChatMessage(Lobby lobby, Friend friend, string message) => OnChatMessage?.Invoke(lobby, friend, message);
    }

    /// <summary>A search over the listed lobbies of the back end.</summary>
    public struct LobbyQuery
    {
        List<KeyValuePair<string, string>> keyValues;

        public LobbyQuery WithKeyValue(string key, string value)
        {
            keyValues = new List<KeyValuePair<string, string>>(keyValues ?? new List<KeyValuePair<string, string>>()) { new KeyValuePair<string, string>(key, value) };
            return this;
        }

        /// <summary>The matching lobbies, or null when there are none (as Steam answers).</summary>
        public Task<Lobby[]> RequestAsync()
        {
            var filters = keyValues ?? new List<KeyValuePair<string, string>>();
            Lobby[] found = SteamBackend.Lobbies.Where(l => l.Value.Listed && filters.All(f => l.Value.Data.TryGetValue(f.Key, out var v) && v == f.Value))
                .Select(l => new Lobby(l.Key)).ToArray();
            return Task.FromResult(found.Length > 0 ? found : null);
        }
    }

    public static class SteamFriends
    {
        public static event Action<Lobby, SteamId> OnGameLobbyJoinRequested;

        /// <summary>There is no Steam overlay here: no invite can be sent.</summary>
        public static void OpenGameInviteOverlay(SteamId lobbyId) { }

        public static Task<Image?> GetSmallAvatarAsync(SteamId steamid) => Avatar(steamid, 32);
        public static Task<Image?> GetMediumAvatarAsync(SteamId steamid) => Avatar(steamid, 64);
        public static Task<Image?> GetLargeAvatarAsync(SteamId steamid) => Avatar(steamid, 184);

        static Task<Image?> Avatar(SteamId steamid, uint size) => Task.FromResult(steamid.Value == SteamBackend.LocalUser
            ? new Image { Width = size, Height = size, Data = new byte[size * size * 4] } : (Image?)null);
    }
}
