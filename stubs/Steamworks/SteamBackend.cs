// The in-process Steam back end of the Steamworks stand-ins (Facepunch.Steamworks is not available
// here): the local stand-in user (named after the OS user), other users (players in their own game, who
// join lobbies from there) and the lobbies created in this process with their data, members and
// settings. Nothing reaches a Steam server.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamBackend
    {
        public const ulong LocalUser = 76561190000000001UL;
        static ulong nextLobbyId = 109775240000000001UL;

        internal class LobbyState
        {
            public ulong Owner;
            public readonly List<ulong> Members = new List<ulong>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            public int MaxMembers;
            public bool Joinable = true;
            public bool Listed = true;
        }

        internal static readonly Dictionary<ulong, LobbyState> Lobbies = new Dictionary<ulong, LobbyState>();

        static ulong nextUser = LocalUser + 1;
        static readonly Dictionary<ulong, string> users = new Dictionary<ulong, string>();

        public static string NameOf(SteamId id) => id.Value == LocalUser ? Environment.UserName : users.TryGetValue(id.Value, out var name) ? name : "[unknown]";

        /// <summary>Another Steam user, playing in their own game: a new id under that persona name.</summary>
        public static SteamId AddUser(string name)
        {
            users[nextUser] = name;
            return nextUser++;
        }

        /// <summary>Another user joins the lobby from their game (as Lobby.Join does for the local user).</summary>
        public static RoomEnter JoinLobby(Data.Lobby lobby, SteamId user) => lobby.Enter(user.Value);

        internal static ulong NewLobbyId() => nextLobbyId++;

        internal static LobbyState Get(ulong lobbyId) => Lobbies.TryGetValue(lobbyId, out var state) ? state : null;

        /// <summary>Forgets every lobby (a new session of the stand-in).</summary>
        public static void Reset()
        {
            Lobbies.Clear();
            users.Clear();
        }
    }
}
