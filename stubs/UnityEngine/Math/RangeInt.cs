// Stand-in for UnityEngine.RangeInt (Unity is not available here): the members this project calls, with Unity's semantics.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RangeInt : IEquatable<RangeInt>
    {
        public int start;
        public int length;

        public bool Equals(RangeInt other) => start == other.start && length == other.length;
        public override bool Equals(object other) => other is RangeInt r && Equals(r);
        public override int GetHashCode() => start.GetHashCode() ^ (length.GetHashCode() << 2);
    }
}
