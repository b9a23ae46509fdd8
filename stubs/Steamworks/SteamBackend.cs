// The in-process Steam back end of the Steamworks stand-ins (Facepunch.Steamworks is not available
// here): the local stand-in user (named after the OS user) and the lobbies created in this process with
// their data, members and settings. Nothing reaches a Steam server.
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
            public ulong GameServer;
        }

        internal static readonly Dictionary<ulong, LobbyState> Lobbies = new Dictionary<ulong, LobbyState>();

        public static string NameOf(SteamId id) => id.Value == LocalUser ? Environment.UserName : "[unknown]";

        internal static ulong NewLobbyId() => nextLobbyId++;

        internal static LobbyState Get(ulong lobbyId) => Lobbies.TryGetValue(lobbyId, out var state) ? state : null;

        /// <summary>Forgets every lobby (a new session of the stand-in).</summary>
        public static void Reset() => Lobbies.Clear();
    }
}
