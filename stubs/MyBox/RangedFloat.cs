// Stand-in for the MyBox package's RangedFloat (the package is not available here): a serializable
// min-max pair of floats.
using System;

namespace MyBox
{
    [Serializable]
    public struct RangedFloat
    {
        public float Min;
        public float Max;

        public RangedFloat(float min, float max) { Min = min; Max = max; }
    }
}
