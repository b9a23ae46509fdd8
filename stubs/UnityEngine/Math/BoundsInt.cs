// Stand-in for UnityEngine.BoundsInt (Unity is not available here): the members this project calls, with Unity's semantics.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoundsInt : IEquatable<BoundsInt>
    {
        Vector3Int m_Position;
        Vector3Int m_Size;

        public BoundsInt(Vector3Int position, Vector3Int size) { m_Position = position; m_Size = size; }
        public BoundsInt(int xMin, int yMin, int zMin, int sizeX, int sizeY, int sizeZ)
            : this(new Vector3Int(xMin, yMin, zMin), new Vector3Int(sizeX, sizeY, sizeZ)) { }

        public Vector3Int position { get => m_Position; set => m_Position = value; }
        public Vector3Int size { get => m_Size; set => m_Size = value; }
        public Vector3Int min => new Vector3Int(Math.Min(m_Position.x, m_Position.x + m_Size.x), Math.Min(m_Position.y, m_Position.y + m_Size.y), Math.Min(m_Position.z, m_Position.z + m_Size.z));
        public Vector3Int max => new Vector3Int(Math.Max(m_Position.x, m_Position.x + m_Size.x), Math.Max(m_Position.y, m_Position.y + m_Size.y), Math.Max(m_Position.z, m_Position.z + m_Size.z));

        public static bool operator ==(BoundsInt lhs, BoundsInt rhs) => lhs.m_Position == rhs.m_Position && lhs.m_Size == rhs.m_Size;
        public static bool operator !=(BoundsInt lhs, BoundsInt rhs) => !(lhs == rhs);

        public bool Equals(BoundsInt other) => m_Position.Equals(other.m_Position) && m_Size.Equals(other.m_Size);
        public override bool Equals(object other) => other is BoundsInt b && Equals(b);
        public override int GetHashCode() => m_Position.GetHashCode() ^ (m_Size.GetHashCode() << 2);
        public override string ToString() => "Position: " + m_Position + ", Size: " + m_Size;
    }
}
