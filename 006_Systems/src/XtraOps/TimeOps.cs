/*
 * Small time helpers: wall-clock elapsed time with an optional restart, seconds since the start of
 * the year, and conversion of a lerp speed into a frame-rate independent factor 1 - e^(-value * dt
 * * rate).
 */
using System;
using UnityEngine;

namespace XtraOps {
    public static class TimeOps {
        public static readonly TimeSpan Tick60Hz = TimeSpan.FromSeconds(1f/60);

        public static TimeSpan GetTimePassed(DateTime _startTime)
            => DateTime.Now - _startTime;

        public static TimeSpan GetTimePassedReset(ref DateTime _startTime)
        {
            TimeSpan a = DateTime.Now - _startTime;
            _startTime = DateTime.Now;
            return a;
        }

        public static int GetSecondsSinceStartOfYear()
        {
            DateTime startOfYear = new(DateTime.Now.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (int)DateTime.Now.Subtract(startOfYear).TotalSeconds;
        }
        
        /// <summary>
        /// Example: value 0.1, initial rate 60 and new rate 60 give dt 1/60 and a factor of 1 -
        /// e^(-0.1) ≈ 0.095; the next overload uses the current Time.deltaTime as dt.
        /// </summary>
        public static float ConvertLerpSpeed(float _value, int _initialRate, int _newRate) => 1 - Mathf.Exp(-_value * (1f / _newRate) * _initialRate);
        public static float ConvertLerpSpeed(float _value, int _initialRate) => 1 - Mathf.Exp(-_value * Time.deltaTime * _initialRate);
    }
}
