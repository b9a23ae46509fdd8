// Stand-in for Facepunch.Steamworks' Lobby (the package is not available here): a handle on a lobby of
// the in-process back end; its data, members, size and settings are kept there.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Steamworks.Data
{
    public struct Lobby
    {
        public SteamId Id { get; internal set; }
        public Lobby(SteamId id) => Id = id;

        SteamBackend.LobbyState State => SteamBackend.Get(Id.Value);

        public Friend Owner => new Friend(State?.Owner ?? 0);
        public IEnumerable<Friend> Members => (State?.Members ?? new List<ulong>()).Select(m => new Friend(m)).ToList();
        public int MemberCount => State?.Members.Count ?? 0;
        public int MaxMembers
        {
            get => State?.MaxMembers ?? 0;
            set { if (State != null) State.MaxMembers = value; }
        }
        public IEnumerable<KeyValuePair<string, string>> Data => State?.Data.ToList() ?? new List<KeyValuePair<string, string>>();

        public string GetData(string key) => State != null && State.Data.TryGetValue(key, out var value) ? value : string.Empty;
        public bool SetData(string key, string value)
        {
            if (State == null || !IsOwnedByMe) return false;
            State.Data[key] = value;
            SteamMatchmaking.RaiseDataChanged(this);
            return true;
        }

        bool IsOwnedByMe => State != null && State.Owner == SteamClient.SteamId.Value;

        public bool SetPublic() { if (!IsOwnedByMe) return false; State.Listed = true; return true; }
        public bool SetPrivate() { if (!IsOwnedByMe) return false; State.Listed = false; return true; }
        public bool SetInvisible() { if (!IsOwnedByMe) return false; State.Listed = false; return true; }
        public bool SetJoinable(bool b) { if (!IsOwnedByMe) return false; State.Joinable = b; return true; }

        public void SetGameServer(SteamId steamServer)
        {
            if (!IsOwnedByMe) return;
            SteamMatchmaking.RaiseGameCreated(this, 0, 0, steamServer);
        }

        /// <summary>Sends a chat message to the lobby: every member (the sender too) receives it.</summary>
        public bool SendChatString(string message)
        {
            if (State == null || !State.Members.Contains(SteamClient.SteamId.Value)) return false;
            SteamMatchmaking.RaiseChatMessage(this, new Friend(SteamClient.SteamId), message);
            return true;
        }

        /// <summary>Asks for the lobby's data; the in-process back end answers at once.</summary>
        public bool Refresh()
        {
            if (State == null) return false;
            SteamMatchmaking.RaiseDataChanged(this);
            return true;
        }

        public Task<RoomEnter> Join()
        {
            RoomEnter entered = Enter(SteamClient.SteamId.Value);
            if (entered == RoomEnter.Success) SteamMatchmaking.RaiseEntered(this);
            return Task.FromResult(entered);
        }

        public void Leave() => Exit(SteamClient.SteamId.Value);

        /// <summary>The user enters the lobby (the local user, or another user from their own game); the members are told.</summary>
        internal RoomEnter Enter(ulong _user)
        {
            var state = State;
            if (state == null) return RoomEnter.DoesntExist;
            if (!state.Members.Contains(_user))
            {
                if (!state.Joinable) return RoomEnter.NotAllowed;
                if (state.MaxMembers > 0 && state.Members.Count >= state.MaxMembers) return RoomEnter.Full;
                state.Members.Add(_user);
                SteamMatchmaking.RaiseMemberJoined(this, new Friend(_user));
            }
            return RoomEnter.Success;
        }

        /// <summary>The user leaves the lobby; the last one out closes it, the owner's leaving hands it on.</summary>
        internal void Exit(ulong _user)
        {
            var state = State;
            if (state == null || !state.Members.Remove(_user)) return;
            SteamMatchmaking.RaiseMemberLeave(this, new Friend(_user));
            if (state.Members.Count == 0) SteamBackend.Lobbies.Remove(Id.Value);
            else if (state.Owner == _user) state.Owner = state.Members[0];
        }

        public override string ToString() => Id.ToString();
    }
}
