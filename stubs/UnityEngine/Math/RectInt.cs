// Stand-in for UnityEngine.RectInt (Unity is not available here): the members this project calls, with Unity's semantics.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct RectInt : IEquatable<RectInt>
    {
        /// <summary>
        /// No member here sets these fields; Unity's RectInt also has a constructor and setters.
        /// </summary>
        int m_XMin, m_YMin, m_Width, m_Height;

        public int x => m_XMin;
        public int y => m_YMin;
        public int width => m_Width;
        public int height => m_Height;

        public bool Equals(RectInt other) => m_XMin == other.m_XMin && m_YMin == other.m_YMin && m_Width == other.m_Width && m_Height == other.m_Height;
        public override bool Equals(object other) => other is RectInt r && Equals(r);
        public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height);
    }
}
