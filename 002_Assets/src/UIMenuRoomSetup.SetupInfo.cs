/*
 * Match settings held as one value: Init marks whether they are set, and the other fields hold the
 * players, teams, table, card suits, utility pool and turn timer. Equality compares every field,
 * with arrays compared element by element. GetTeamMode turns players and teams into a label.
 */
using System;
using System.Linq;
using DalmeTia;
using LocalizationManagerRuntime;
using XtraOps.Types;

public partial class UIMenuRoomSetup
{
    /// <summary>The room's match settings as the room menu edits them, shows them and writes them into the lobby data.</summary>
    [Serializable]
    public struct SetupInfo : IEquatable<SetupInfo>
    {
        public bool Init;
        public byte Players;
        public AIPlayer.AIDifficultyPreset CPULevel;
        public byte TeamCount;
        public byte[] TeamNumbers;
        public MatrixSize TableSize;
        public CardSuitCount cardSuitCount;
        public UtilityPoolConfig UtilityPoolConfig;
        public ushort TurnTimeLimit;

        /// <summary>
        /// Static, so all instances share it and Unity does not serialize it.
        /// </summary>
        static readonly Lowk LK_SetupInfo_FFA = new Lowk { TableName = "OnlineVs", EntryKeyName = "RoomMenu.Setupinfo.FFA" };

        public string GetTeamMode(bool _isLocal) => GetTeamMode(_isLocal, Players, TeamCount);

        /// <summary>"FREE FOR ALL" (localized when shown to the local player) or the team sizes, as "2v2" or "2v2v2".</summary>
        public static string GetTeamMode(bool isLocal, int maxPlayers, int maxTeams)
        {
            // 6 players in 3 teams gives "2v2v2"; 1 team, or as many teams as players, gives FFA;
            // 8 players in 3 teams also gives "2v2v2", since the remainder of the division is
            // dropped.
            if (maxTeams < 2 || maxTeams >= maxPlayers)
                return isLocal ? LK_SetupInfo_FFA.GetLocalizedString("FREE FOR ALL") : "FFA";
            return string.Join("v", Enumerable.Repeat(maxPlayers / maxTeams, maxTeams));
        }

        /// <summary>
        /// A null TeamNumbers equals an empty one.
        /// </summary>
        public bool Equals(SetupInfo _other) =>
            Init == _other.Init && Players == _other.Players && CPULevel == _other.CPULevel && TeamCount == _other.TeamCount
            && (TeamNumbers ?? Array.Empty<byte>()).SequenceEqual(_other.TeamNumbers ?? Array.Empty<byte>())
            && TableSize.Equals(_other.TableSize) && cardSuitCount == _other.cardSuitCount
            && UtilityPoolConfig == _other.UtilityPoolConfig && TurnTimeLimit == _other.TurnTimeLimit;
        public override bool Equals(object _obj) => _obj is SetupInfo other && Equals(other);
        /// <summary>
        /// Only four fields are hashed; values that are equal by Equals still hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Players, CPULevel, TeamCount, TurnTimeLimit);
        public static bool operator ==(SetupInfo _a, SetupInfo _b) => _a.Equals(_b);
        public static bool operator !=(SetupInfo _a, SetupInfo _b) => !_a.Equals(_b);
    }
}
