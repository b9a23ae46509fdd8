// Stand-in for Facepunch.Steamworks' small value types (the package is not available here): Steam ids,
// users (Friend), avatar images, and the result codes of lobby calls.
using System;

namespace Steamworks
{
    public struct SteamId : IEquatable<SteamId>
    {
        public ulong Value;
        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public static implicit operator ulong(SteamId value) => value.Value;
        public bool Equals(SteamId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is SteamId other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    /// <summary>A Steam user as seen by the local user.</summary>
    public struct Friend : IEquatable<Friend>
    {
        public SteamId Id;
        public Friend(SteamId steamid) => Id = steamid;
        /// <summary>
        /// Unlike Facepunch, which asks Steam for the persona name, this stub asks the in-process
        /// back end: the OS user name for the local user, else the name given to AddUser, else
        /// "[unknown]".
        /// </summary>
        public string Name => SteamBackend.NameOf(Id);
        public bool IsMe => Id == SteamClient.SteamId;
        public bool Equals(Friend other) => Id.Value == other.Id.Value;
        public override bool Equals(object obj) => obj is Friend other && Equals(other);
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => $"{Name} ({Id})";
    }

    public enum Result { None = 0, OK = 1, Fail = 2, NoConnection = 3, InvalidParam = 8, AccessDenied = 15, Timeout = 16, LimitExceeded = 25 }

    public enum RoomEnter { Success = 1, DoesntExist = 2, NotAllowed = 3, Full = 4, Error = 5, Banned = 6, Limited = 7, ClanDisabled = 8, CommunityBan = 9, MemberBlockedYou = 10, YouBlockedMember = 11, RatelimitExceeded = 15 }
}

namespace Steamworks.Data
{
    public struct Image
    {
        public uint Width;
        public uint Height;
        public byte[] Data;
    }
}
