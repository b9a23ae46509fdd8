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

        public Friend Owner
        {
            get => new Friend(State?.Owner ?? 0);
            set { if (State != null) State.Owner = value.Id; }
        }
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
        public bool DeleteData(string key) => State != null && IsOwnedByMe && State.Data.Remove(key);

        bool IsOwnedByMe => State != null && State.Owner == SteamClient.SteamId.Value;
        public bool IsOwnedBy(SteamId k) => State != null && State.Owner == k.Value;

        public bool SetPublic() { if (!IsOwnedByMe) return false; State.Listed = true; return true; }
        public bool SetPrivate() { if (!IsOwnedByMe) return false; State.Listed = false; return true; }
        public bool SetInvisible() { if (!IsOwnedByMe) return false; State.Listed = false; return true; }
        public bool SetFriendsOnly() { if (!IsOwnedByMe) return false; State.Listed = false; return true; }
        public bool SetJoinable(bool b) { if (!IsOwnedByMe) return false; State.Joinable = b; return true; }

        public void SetGameServer(SteamId steamServer)
        {
            if (!IsOwnedByMe) return;
            State.GameServer = steamServer.Value;
            SteamMatchmaking.RaiseGameCreated(this, 0, 0, steamServer);
        }

        public bool SendChatString(string message) => State != null && State.Members.Contains(SteamClient.SteamId.Value);

        /// <summary>Asks for the lobby's data; the in-process back end answers at once.</summary>
        public bool Refresh()
        {
            if (State == null) return false;
            SteamMatchmaking.RaiseDataChanged(this);
            return true;
        }

        public Task<RoomEnter> Join()
        {
            var state = State;
            if (state == null) return Task.FromResult(RoomEnter.DoesntExist);
            ulong me = SteamClient.SteamId.Value;
            if (!state.Members.Contains(me))
            {
                if (!state.Joinable) return Task.FromResult(RoomEnter.NotAllowed);
                if (state.MaxMembers > 0 && state.Members.Count >= state.MaxMembers) return Task.FromResult(RoomEnter.Full);
                state.Members.Add(me);
                SteamMatchmaking.RaiseMemberJoined(this, new Friend(me));
            }
            SteamMatchmaking.RaiseEntered(this);
            return Task.FromResult(RoomEnter.Success);
        }

        public void Leave()
        {
            var state = State;
            if (state == null || !state.Members.Remove(SteamClient.SteamId.Value)) return;
            SteamMatchmaking.RaiseMemberLeave(this, new Friend(SteamClient.SteamId));
            if (state.Members.Count == 0) SteamBackend.Lobbies.Remove(Id.Value);
            else if (state.Owner == SteamClient.SteamId.Value) state.Owner = state.Members[0];
        }

        public override string ToString() => Id.ToString();
    }
}
