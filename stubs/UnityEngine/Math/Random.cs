// Stand-in for UnityEngine.Random (Unity is not available here): the members this project calls, with Unity's semantics.
// value and the float Range include both ends, the int Range excludes its max. The generator is xorshift128, seeded by
// InitState; before any InitState it starts from seed 0, so a run is repeatable.
namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() => InitState(0);

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value, r = minInclusive * (1f - t) + maxInclusive * t;
            float lo = Mathf.Min(minInclusive, maxInclusive), hi = Mathf.Max(minInclusive, maxInclusive);
            return r < lo ? lo : r > hi ? hi : r;
        }

        // min < max: [min, max); min > max: (max, min]; equal: min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(NextUInt() % (uint)((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive) return (int)(minInclusive - (long)(NextUInt() % (uint)((long)minInclusive - maxExclusive)));
            return minInclusive;
        }
    }
}
