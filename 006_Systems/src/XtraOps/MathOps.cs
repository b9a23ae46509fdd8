/*
 * Static numeric helpers, many of them extension methods on int and float, built on System.Math
 * plus a few UnityEngine.Mathf calls. Clamp01, Lerp, LerpAngle, Repeat, GetProgress01 and
 * RandomFloat all rest on Clamp. The int wrap helpers work through WrapFloatValue, and both random
 * helpers draw from the one shared static Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Assertions;
using XtraOps;

namespace XtraOps
{
    public static class MathOps
    {
        public static Random Random = new Random();

        /// <summary>
        /// The inner Min runs first, so if _min is greater than _max the result is always _min.
        /// </summary>
        public static int Clamp(this int _value, int _min, int _max)
        {
            return Math.Max(_min, Math.Min(_max, _value));
        }

        public static float Clamp(float _value, float _min, float _max)
        {
            return Math.Max(_min, Math.Min(_max, _value));
        }

        public static double Clamp(double _value, double _min, double _max)
        {
            return Math.Max(_min, Math.Min(_max, _value));
        }

        public static float Clamp01(this float _value)
        {
            return Clamp(_value, 0f, 1f);
        }

        public static double Clamp01(double _value)
        {
            return Clamp(_value, 0f, 1f);
        }

        [Unused]
        public static float InverseLerp(float min, float max, float value)
        {
            // A zero-width range returns 0 instead of dividing by zero; otherwise InverseLerp(10,
            // 20, 15) gives 0.5.
            if (Math.Abs(max - min) < float.Epsilon)
            {
                return 0f;
            }

            return Math.Clamp((value - min) / (max - min), 0f, 1f);
        }

        /// <summary>
        /// A zero _denominator makes the int % operator throw DivideByZeroException.
        /// </summary>
        public static bool IsDivisibleBy(this int _numerator, int _denominator)
        {
            return _numerator % _denominator == 0;
        }

        public static bool IsEven(this int _number)
        {
            return _number % 2 == 0;
        }

        public static int RoundToInt(this float _value)
        {
            // Midpoints go away from zero, so 2.5 becomes 3 and -2.5 becomes -3, not the even
            // neighbour.
            return (int)Math.Round(_value, 0, MidpointRounding.AwayFromZero);
        }

        public static float Round(this float _value, int _places)
        {
            return (float)Math.Round(_value, _places, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Maps _value into the range from _min up to but excluding _max, and returns _min after a
        /// console warning when _max is not above _min.
        /// </summary>
        [NonDef]
        public static float WrapFloatValue(this float _value, float _min, float _max)
        {
            float range = _max - _min;

            if (range <= 0)
            {
                Console.WriteLine("[WARNING] XtraOps.MathOps.WrapFloatValue():  Invalid range. The ceiling must be greater than the floor.\n" + $"range: {range}\n" + $"ceiling: {_max}\n" + $"floor: {_min}");
                return _min;
            }

            // C# % keeps the sign of the dividend, so for -1 in 0..10 this gives -1, and the
            // correction below turns it into 9.
            float output = (_value - _min) % range;

            if (output < 0)
            {
                output += range;
            }

            return output + _min;
        }

        /// <summary>
        /// Passing _max + 1 makes _max reachable: WrapIntValue_(11, 0, 10) gives 0, while 10 stays
        /// 10.
        /// </summary>
        [NonDef]
        public static int WrapIntValue_(this int _value, int _min, int _max)
        {
            return (int)WrapFloatValue(_value, _min, _max + 1);
        }

        /// <summary>
        /// Here _max itself wraps, so WrapIntValue(10, 0, 10) gives 0.
        /// </summary>
        [NonDef]
        public static int WrapIntValue(int _value, int _min, int _max)
        {
            return (int)WrapFloatValue(_value, _min, _max);
        }

        /// <summary>
        /// Bounds are ordered first, so RandomInt(5, 2) calls Next(2, 6) and returns 2 to 5.
        /// </summary>
        [NonDef]
        public static int RandomInt(int _minInclusive, int _maxInclusive)
        {
            int minInclusive = Math.Min(_minInclusive, _maxInclusive);
            int maxInclusive = Math.Max(_minInclusive, _maxInclusive);

            // In case the maxValue minus One beforehand but this created
            //    an integer wrap-around failure when the value was zero,
            //    so maths instead.
            maxInclusive = Clamp(maxInclusive, int.MinValue, int.MaxValue - 1);

            return Random.Next(minInclusive, maxInclusive + 1); // maxValue not inclusive, so minusOne from the clamp.
        }

        /// <summary>
        /// Bounds are ordered as in RandomInt, and the final Clamp keeps the result between them.
        /// </summary>
        [NonDef]
        public static float RandomFloat(float _minInclusive, float _maxInclusive)
        {
            float minInclusive = Math.Min(_minInclusive, _maxInclusive);
            float maxInclusive = Math.Max(_minInclusive, _maxInclusive);
            _minInclusive = minInclusive;
            _maxInclusive = maxInclusive;
            return Clamp((float)(Random.NextDouble() * 0.999999999f * (_maxInclusive - _minInclusive) + _minInclusive), _minInclusive, _maxInclusive);
        }

        /// <summary>
        /// Nothing limits the subtraction: a supply of 3 minus 5 becomes -2, and 5 is returned.
        /// </summary>
        public static int TakeAway(this ref int _supply, int _amount)
        {
            _supply -= _amount;

            return _amount;
        }

        [NonDef]
        public static float TakeAway(this ref float _supply, float _amount)
        {
            // At most the current supply is removed, so 3 minus 5 leaves 0, yet the requested 5 is
            // still returned.
            _supply -= Math.Min(_amount, _supply);

            return _amount;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float LerpUnclamped(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static float LerpAngle(float a, float b, float t)
        {
            // Taking the short way round, 350 to 10 gives b - a = -340, which Repeat turns into
            // 20. The result at t = 1 is therefore 370, with no wrap back into 0..360.
            float delta = Repeat(b - a, 360);
            if (delta > 180)
                delta -= 360;

            return a + delta * Clamp01(t);
        }

        static float Repeat(float t, float length)
        {
            // Wraps t into 0..length: Repeat(-340, 360) is -340 - (-1 * 360) = 20. The Clamp
            // bounds float error at the edges.
            return Clamp(t - FloorF(t / length) * length, 0.0f, length);
        }

        public static float FloorF(float f)
        {
            return (float)Math.Floor(f);
        }

        public static float Log10(float f)
        {
            return (float)Math.Log10(f);
        }

        [NonDef]
        public static List<int> GetFactors(int _number)
        {
            List<int> factors = new List<int>();

            // Testing only up to the square root finds each pair at once: for 12 the list is 1,
            // 12, 2, 6, 3, 4. The check below adds a square root such as 4 for 16 only once. Zero
            // or a negative number gives an empty list.
            for (int i = 1; i <= Math.Sqrt(_number); i++)
            {
                if (_number % i == 0)
                {
                    factors.Add(i);
                    if (i != _number / i)
                        factors.Add(_number / i);
                }
            }

            return factors;
        }

        [NonDef]
        public static int[] GetFactorsSorted(int _number)
        {
            // For 12 this returns 1, 2, 3, 4, 6, 12.
            return GetFactors(_number).OrderBy(x => x).ToArray();
        }

        [NonDef]
        public static int RoundToNearestMultipleOf(float _value, int _factor)
        {
            // Example: 7.5 with factor 5 gives 1.5, which rounds away from zero to 2, so the
            // result is 10.
            return (int)Math.Round((double)_value / _factor, MidpointRounding.AwayFromZero) * _factor;
        }

        [NonDef]
        public static float GetProgress01(float a, float b, float t)
        {
            // Inverse of Lerp: a = 2, b = 6, t = 3 gives 0.25. Values outside a..b clamp to 0 or
            // 1.
            return Clamp01((t - a) / (b - a));
        }

        [NonDef]
        public static float Pow(this float f, float pow)
        {
            return (float)Math.Pow(f, pow);
        }

        [NonDef]
        public static int Pow(this int f, int pow)
        {
            // The power is computed in double and the cast truncates toward zero.
            return (int)Math.Pow(f, pow);
        }

        [NonDef]
        public static float Exp(float power)
        {
            return (float)Math.Exp(power);
        }

        /// <summary>
        /// Calculate the sine curve value at a given time.
        /// </summary>
        /// <param name="amplitude">The amplitude of the sine curve (height).</param>
        /// <param name="frequency">The frequency of the sine curve (number of cycles per second).</param>
        /// <param name="time">The current time.</param>
        /// <returns>The sine curve value at the given time.</returns>
        [NonDef]
        public static float SineCurve(float amplitude, float frequency, float time)
        {
            // Ensure the time is non-negative
            time = UnityEngine.Mathf.Max(0f, time);

            // Calculate the angular frequency (convert frequency from Hz to radians per second)
            float angularFrequency = 2f * UnityEngine.Mathf.PI * frequency;

            // Calculate the sine curve value
            float value = amplitude * UnityEngine.Mathf.Sin(angularFrequency * time);

            // With frequency 1 and time 0.25 the angle is pi/2, so the value equals amplitude.
            return value;
        }
    }
}
