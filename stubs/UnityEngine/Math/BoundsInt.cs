// Stand-in for UnityEngine.BoundsInt (Unity is not available here): the members this project calls, with Unity's semantics.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoundsInt : IEquatable<BoundsInt>
    {
        Vector3Int m_Position;
        Vector3Int m_Size;

        public Vector3Int position => m_Position;
        public Vector3Int size => m_Size;

        public bool Equals(BoundsInt other) => m_Position.Equals(other.m_Position) && m_Size.Equals(other.m_Size);
        public override bool Equals(object other) => other is BoundsInt b && Equals(b);
        public override int GetHashCode() => m_Position.GetHashCode() ^ (m_Size.GetHashCode() << 2);
        public override string ToString() => "Position: " + m_Position + ", Size: " + m_Size;
    }
}
