/*
 * Caches Unity coroutine yield instructions so that repeated waits reuse instances instead of
 * allocating new ones. Wait lengths are keyed by whole milliseconds in two dictionaries, one for
 * scaled waits and one for realtime waits, and Clear empties both.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable MemberHidesStaticFromOuterClass

namespace XtraOps
{
    public static class YieldOps
    {
        public static readonly WaitForFixedUpdate FixedUpdate  = new();
        public static readonly WaitForSeconds     Tick60Hz     = new(1f / 60);
        public static readonly WaitForEndOfFrame  EndOfFrame   = new();
        private static readonly Dictionary<int, WaitForSeconds>         _seconds         = new(64);
        private static readonly Dictionary<int, WaitForSecondsRealtime> _realtimeSeconds = new(64);

        public static WaitForSeconds Seconds(float seconds)
        {
            // Rounds to milliseconds and clamps negative values to 0: 0.0166 s becomes key 17 and
            // a WaitForSeconds of 0.017 s, so lengths that round alike share one instance.
            int ms = Mathf.Max(0, Mathf.RoundToInt(seconds * 1000f));
            if (!_seconds.TryGetValue(ms, out WaitForSeconds w))
            {
                _seconds[ms] = w = new WaitForSeconds(ms / 1000f);
            }

            return w;
        }

        public static WaitForSecondsRealtime SecondsRealtime(float seconds)
        {
            int ms = Mathf.Max(0, Mathf.RoundToInt(seconds * 1000f));
            if (!_realtimeSeconds.TryGetValue(ms, out WaitForSecondsRealtime w))
            {
                _realtimeSeconds[ms] = w = new WaitForSecondsRealtime(ms / 1000f);
            }

            return w;
        }

        public static void Clear()
        {
            _seconds.Clear();
            _realtimeSeconds.Clear();
        }
    }
}
