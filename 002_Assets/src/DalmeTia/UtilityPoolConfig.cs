using System;
using System.Linq;
using UnityEngine;
using XtraOps;
using BraleDor;

namespace DalmeTia
{
    /// <summary>
    /// Which utilities a delivery can bring: a pool of 100 entries (a type's share of the pool is its odds)
    /// and, per utility type, how many of it one player may hold at once.
    /// </summary>
    [Serializable]
    public struct UtilityPoolConfig : IEquatable<UtilityPoolConfig>
    {
        public const int PoolSize = 100;

        public UtilityType[] UtilityPool;
        /// <summary>Indexed by <c>(int)UtilityType</c>.</summary>
        public byte[] PerPlayerLimits;

        /// <summary>Even odds for every legal utility, each limited to <paramref name="_perPlayerMax"/> per player.</summary>
        public static UtilityPoolConfig GetDefaults(int _perPlayerMax)
        {
            UtilityType[] legal = Utility.LegalUtilityTypes;
            UtilityPoolConfig result = default;
            // Entry i takes legal[i * n / 100], which spreads the types in even runs: 4 types get
            // 25 each, 3 types get 34, 33, 33. At least one legal type is needed, or legal[0]
            // throws.
            result.UtilityPool = Enumerable.Range(0, PoolSize).Select(i => legal[i * legal.Length / PoolSize]).ToArray();
            // Sized to the highest enum value + 1 so any (int)UtilityType indexes it. Types that
            // are not legal keep limit 0.
            result.PerPlayerLimits = new byte[EnumOps.GetAllValues<UtilityType>().Max(x => (int)x) + 1];
            foreach (UtilityType utilityType in legal)
                result.PerPlayerLimits[(int)utilityType] = (byte)_perPlayerMax;
            return result;
        }

        /// <summary>Makes the limits cover every utility type and the pool hold entries.</summary>
        public void EnforceSize()
        {
            int types = EnumOps.GetAllValues<UtilityType>().Max(x => (int)x) + 1;
            // A short array is grown with Resize, which keeps existing limits and adds 0 for new
            // types.
            if (PerPlayerLimits == null) PerPlayerLimits = new byte[types];
            else if (PerPlayerLimits.Length < types) Array.Resize(ref PerPlayerLimits, types);
            // An empty pool falls back to even odds; limits are left as they are.
            if (UtilityPool == null || UtilityPool.Length == 0) UtilityPool = GetDefaults(1).UtilityPool;
        }

        /// <summary>
        /// Missing limits read as 0.
        /// </summary>
        public byte GetLimit(UtilityType _utilityType) => PerPlayerLimits != null && (int)_utilityType < PerPlayerLimits.Length ? PerPlayerLimits[(int)_utilityType] : (byte)0;

        public void SetLimit(UtilityType _utilityType, byte _limit)
        {
            // Sizes the array first so every enum value indexes it.
            EnforceSize();
            PerPlayerLimits[(int)_utilityType] = _limit;
        }

        /// <summary>The chance in percent (0 - 100, rounded) that a delivery brings this utility.</summary>
        public int GetOdds(UtilityType _utilityType) => UtilityPool == null || UtilityPool.Length == 0 ? 0 : Mathf.RoundToInt(100f * UtilityPool.Count(x => x == _utilityType) / UtilityPool.Length);

        /// <summary>"type:count:limit" for each utility in the pool, joined by commas.</summary>
        public string AsString()
        {
            // Lambdas inside a struct cannot capture this, so a copy is used. Example: 50 entries
            // of type 1 with limit 2 and 50 of type 3 with limit 1 give "1:50:2,3:50:1". Types
            // with a limit but no pool entries are left out.
            UtilityPoolConfig self = this;
            return string.Join(",", (UtilityPool ?? Array.Empty<UtilityType>()).Distinct().OrderBy(x => x)
                .Select(x => $"{(int)x}:{self.UtilityPool.Count(y => y == x)}:{self.GetLimit(x)}"));
        }

        /// <summary>
        /// Reads AsString output. Types absent from the string get limit 0, and the pool length is
        /// not checked against PoolSize. A missing field, a non-number, a negative count or a limit
        /// over 255 throws.
        /// </summary>
        public static UtilityPoolConfig FromString(string _str)
        {
            UtilityPoolConfig result = default;
            result.UtilityPool = Array.Empty<UtilityType>();
            result.PerPlayerLimits = new byte[EnumOps.GetAllValues<UtilityType>().Max(x => (int)x) + 1];
            foreach (string entry in (_str ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = entry.Split(':');
                var utilityType = (UtilityType)int.Parse(values[0]);
                if (!Enum.IsDefined(typeof(UtilityType), utilityType)) throw new FormatException($"Unknown utility type in \"{entry}\"!");
                result.UtilityPool = result.UtilityPool.Concat(Enumerable.Repeat(utilityType, int.Parse(values[1]))).ToArray();
                result.PerPlayerLimits[(int)utilityType] = byte.Parse(values[2]);
            }
            return result;
        }

        /// <summary>Per utility: its card glyph, its per-player limit and its odds.</summary>
        public string AsDecorativeString(Color _glyphColor, Color _valueColor, int spriteSize)
        {
            UtilityPoolConfig self = this;
            return string.Join("\n", (UtilityPool ?? Array.Empty<UtilityType>()).Distinct().OrderBy(x => x)
                .Select(x => $"{SharedUtility.UtilityCardSprite(x, spriteSize)} "
                    + $"{self.GetLimit(x).ToString().Clrd(_valueColor)}, {self.GetOdds(x).ToString().Clrd(_valueColor)}%".Clrd(_glyphColor)));
        }

        /// <summary>
        /// A null array equals an empty one.
        /// </summary>
        public bool Equals(UtilityPoolConfig _other) =>
            (UtilityPool ?? Array.Empty<UtilityType>()).SequenceEqual(_other.UtilityPool ?? Array.Empty<UtilityType>())
            && (PerPlayerLimits ?? Array.Empty<byte>()).SequenceEqual(_other.PerPlayerLimits ?? Array.Empty<byte>());
        public override bool Equals(object _obj) => _obj is UtilityPoolConfig other && Equals(other);
        /// <summary>
        /// Hashes lengths only, with null counted as 0, so configs equal under Equals always hash
        /// alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(UtilityPool?.Length ?? 0, PerPlayerLimits?.Length ?? 0);
        public static bool operator ==(UtilityPoolConfig _a, UtilityPoolConfig _b) => _a.Equals(_b);
        public static bool operator !=(UtilityPoolConfig _a, UtilityPoolConfig _b) => !_a.Equals(_b);
    }
}
