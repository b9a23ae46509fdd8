/*
 * Cancellation and waiting helpers for UniTask code in Unity. One lazily created god
 * CancellationTokenSource is shared by everything here: CheckCancellation treats its cancellation
 * as cancelling every token, ReplaceCTS links each new source to it, and StopAllUniTasks cancels,
 * disposes and clears it, so the next GodToken read starts a fresh one. The Yield helpers suppress
 * cancellation exceptions and return true when the caller should stop, and they also count a
 * destroyed or disabled MonoBehaviour as cancelled. Fixed-rate loops, tick-based waits and a
 * condition wait with a timeout build on UniTask.Yield.
 */
#region

using System;
using System.Diagnostics;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable MemberHidesStaticFromOuterClass
// ReSharper disable PossiblyMistakenUseOfCancellationToken

namespace XtraOps
{
    public static class UniTaskOps
    {
        /// <summary>
        /// Null until GodToken is first read, and null again after StopAllUniTasks.
        /// </summary>
        private static CancellationTokenSource god_cts;


        public static CancellationToken GodToken
        {
            get
            {
                god_cts ??= new CancellationTokenSource();

                return god_cts.Token;
            }
        }
        
        public static void StopAllUniTasks()
        {
            god_cts?.Cancel();
            god_cts?.Dispose();
            god_cts = null;
        }
        
        public static void ReplaceGodCTS()
        {
            // Throws when an existing source is not yet cancelled, so the old one must be
            // cancelled before it is replaced; a null source, as after StopAllUniTasks, is simply
            // recreated.
            if (god_cts != null)
            {
                CancellationToken _ = god_cts.Token;
                if (!god_cts.Token.IsCancellationRequested)
                {
                    throw new Exception
                    ("Cannot replace current God CancellationTokenSource " +
                     "without cancelling and disposing of it first " +
                     "as this will cause memory leaks!");
                }
            }

            god_cts = new CancellationTokenSource();
        }
        
        
        public static bool AnyCanceled(this CancellationToken[] _tokens)
        {
            // An empty array returns false here and true from AllCanceled, because neither loop
            // runs.
            for (int i = 0; i <_tokens.Length; i++)
            {
                if (CheckCancellation(_tokens[i])) return true;
            }
            
            return false;
        }
        
        public static bool AnyCanceled(this CancellationToken[] _tokens, MonoBehaviour _mb)
        {
            for (int i = 0; i < _tokens.Length; i++)
            {
                if (CheckCancellation(_tokens[i], _mb)) return true;
            }
            
            return false;
        }
        
        public static bool AllCanceled(this CancellationToken[] _tokens)
        {
            for (int i = 0; i < _tokens.Length; i++)
            {
                if (CheckCancellation(_tokens[i]) == false) return false;
            }
            
            return true;
        }
        
        public static bool AllCanceled(this CancellationToken[] _tokens, MonoBehaviour _mb)
        {
            for (int i = 0; i < _tokens.Length; i++)
            {
                if (CheckCancellation(_tokens[i], _mb) == false) return false;
            }
            
            return true;
        }

        [Unused]
        public static CancellationToken[] WrapTokens(params CancellationToken[] _additionalTokens) => _additionalTokens;
        
        public static void ReplaceCTS(ref CancellationTokenSource _cts)
        {
            // The old source is cancelled before disposal so anything still awaiting its token
            // stops; the new source is cancelled whenever GodToken is.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(GodToken);
        }
        
        public static void ReplaceCTS(ref CancellationTokenSource _cts, params CancellationToken[] _additionalTokens)
        {
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(_additionalTokens.Appended(GodToken));
        }
        
        public static void ReplaceCTS(ref CancellationTokenSource _cts, Component _component)
        {
            ReplaceCTS(ref _cts);
            // UniTask's RegisterRaiseCancelOnDestroy cancels the new source when the component's
            // GameObject is destroyed.
            _cts.RegisterRaiseCancelOnDestroy(_component);
        }
        
        public static void ReplaceCTS(ref CancellationTokenSource _cts, Component _component, params CancellationToken[] _additionalTokens)
        {
            ReplaceCTS(ref _cts, _additionalTokens);
            _cts.RegisterRaiseCancelOnDestroy(_component);
        }

        public static async UniTask<bool> Yield_SCT
            (this CancellationToken _token,
             PlayerLoopTiming       _plt               = PlayerLoopTiming.Update,
             bool                   _cancelImmediately = false)
        {
            // SuppressCancellationThrow turns a cancelled yield into a normal result, so
            // cancellation comes back as true instead of an exception.
            _ = await UniTask.Yield(_plt, _token, _cancelImmediately).SuppressCancellationThrow();
            return CheckCancellation(_token);
        }
        
        public static async UniTask<bool> Yield_SCT
            (this CancellationToken _token,
             PlayerLoopTiming       _plt, int           _ticks
             , bool                 _cancelImmediately = false)
        {
            // With _ticks of 0 nothing is yielded and the token is checked at once; otherwise it
            // returns true at the first tick after which cancellation is seen.
            for (int i = 0; i < _ticks; i++)
            {
                _ = await UniTask.Yield(_plt, _token, _cancelImmediately).SuppressCancellationThrow();
                if (CheckCancellation(_token)) return true;
            }

            return CheckCancellation(_token);
        }
        
        public static async UniTask<bool> Yield_WhileAlive
            (this CancellationToken _token, MonoBehaviour _mb,
             PlayerLoopTiming       _plt               = PlayerLoopTiming.Update,
             bool                   _cancelImmediately = false)
        {
            _ = await UniTask.Yield(_plt, _token, _cancelImmediately).SuppressCancellationThrow();
            return CheckCancellation(_token, _mb);
        }
        
        public static async UniTask<bool> Yield_WhileAlive
            (this CancellationToken _token, MonoBehaviour _mb,
             int                    _ticks, PlayerLoopTiming _plt = PlayerLoopTiming.Update
             , bool                 _cancelImmediately      = false)
        {
            for (int i = 0; i < _ticks; i++)
            {
                _ = await UniTask.Yield(_plt, _token, _cancelImmediately).SuppressCancellationThrow();
                if (CheckCancellation(_token, _mb)) return true;
            }
            
            return CheckCancellation(_token);
        }

        /// <summary>Simple-name form (`using static XtraOps.UniTaskOps`); a params twin, so UniTaskOps.X(..) keeps binding to the extension.</summary>
        public static UniTask<bool> Yield_WhileAlive(CancellationToken _token, MonoBehaviour _mb, PlayerLoopTiming _plt, bool _cancelImmediately = false, params bool[] _simpleName) =>
            _token.Yield_WhileAlive(_mb, _plt, _cancelImmediately);

        public static async UniTask<bool> YieldAny_WhileAlive
            (this CancellationToken[] _tokens, MonoBehaviour           _mb,
             PlayerLoopTiming         _plt           = PlayerLoopTiming.Update,
             int                      _ticks = 1)
        {
            for (int i = 0; i < _ticks; i++)
            {
                // The yield takes no token, so cancellation of any token is noticed only after the
                // current tick ends.
                await UniTask.Yield(_plt);
                if (AnyCanceled(_tokens, _mb)) return true;
            }

            return AnyCanceled(_tokens, _mb);
        }


        // The main OPS framework way to check, since its null safe
        // (yes it can still return true if you pass in a null mb meaning actually is good)
        public static bool CheckCancellation(this CancellationToken _token, MonoBehaviour _mb)
        {
            // A destroyed Unity object compares equal to null, so a destroyed owner also counts as
            // cancelled.
            if (_mb == null) return true; //saftey and most important check

            if (!_mb.isActiveAndEnabled) return true; //this would be like setting a player transform, we can return early

            return CheckCancellation(_token);
        }

        public static bool CheckCancellation(this CancellationToken _token)
        {
            if (GodToken.IsCancellationRequested) return true;
            if (_token.IsCancellationRequested) return true;

            return false;
        }

        public static async UniTask RunFixedRate(float _rateHz, CancellationToken _ct, Func<bool> _tickFunc)
        {
            // Example: 20 Hz gives an interval of 0.05 s. nextTime starts at the current time, so
            // the first tick runs on the first pass; a rate of 0 gives an infinite interval and no
            // tick after the first.
            float interval = 1f / _rateHz;
            float nextTime = Time.realtimeSinceStartup;


            while (_ct.IsCancellationRequested == false)
            {
                if (Time.realtimeSinceStartup >= nextTime)
                {
                    // Catch-up: after a 0.16 s stall at 20 Hz, the tick runs about three times in
                    // a row until nextTime passes the current time again. Returning true from
                    // _tickFunc ends the whole loop.
                    do
                    {
                        if (_tickFunc.Invoke()) return;
                        nextTime += interval;
                    }
                    while (nextTime <= Time.realtimeSinceStartup); //run catchup if we missed ticks
                }


                // Yielding with _ct throws OperationCanceledException on cancellation, so a
                // cancelled loop usually ends by that exception rather than by the while check.
                if (Time.deltaTime < Time.fixedDeltaTime)
                {
                    //we are faster than fixed time so we should run faster also, just in case.
                    await UniTask.Yield(PlayerLoopTiming.Update, _ct);
                }
                else
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate, _ct);
                }
            }
        }

        public static async UniTask RunForRealSeconds
            (float           _rateHz, float            _seconds
             , CancellationToken _ct, Func<bool> _tickFunc)
        {
            float end = Time.realtimeSinceStartup + _seconds;

            // The end check runs before _tickFunc, so once time is up the loop stops without
            // another tick.
            await RunFixedRate(_rateHz, _ct, () => Time.realtimeSinceStartup >= end || _tickFunc());
        }

        public static async UniTask RunForFixedSeconds
            (float           _rateHz, float            _seconds
             , CancellationToken _ct, Func<bool> _tickFunc)
        {
            // Time.fixedTime is scaled game time, so while Time.timeScale is 0 this period does
            // not advance.
            float end = Time.fixedTime + _seconds;

            await RunFixedRate(_rateHz, _ct, () => Time.fixedTime >= end || _tickFunc());
        }


        public static async UniTask TrackedYieldForTicks(int _ticks = 10000)
        {
            // The total grows before the limit check, so a rejected request is still counted.
            YieldFor_Ticks += _ticks;

            if (_ticks > 160000)
            {
                Console.WriteLine($"UniTaskOps.YieldFor({_ticks.ToString()})");
                throw new Exception("BUILD THE GUN!");
            }

            // ElapsedTicks counts in Stopwatch.Frequency units, not TimeSpan ticks; at a frequency
            // of 10,000,000 the default 10000 ticks is 1 ms. Each later check follows a frame
            // yield, so any positive wait lasts at least one frame.
            Stopwatch sw = Stopwatch.StartNew();

            while (sw.ElapsedTicks < _ticks) await UniTask.Yield();
        }

        public static async UniTask UntrackedYieldForTicks(int _ticks)
        {
            Stopwatch sw = Stopwatch.StartNew();

            while (sw.ElapsedTicks < _ticks) await UniTask.Yield();
        }

        /// <summary>
        /// The completion source is never completed, so the task stays pending forever;
        /// WaitUntilThenDo uses it as a timeout that never fires.
        /// </summary>
        public static UniTask Never() => new UniTaskCompletionSource().Task;


        [Unused]
        public static async UniTask<bool> Yield(this CancellationToken _ct, float _timeSec)
        {
            // Uses the wall clock from DateTime.Now, so it ignores Time.timeScale; it returns true
            // as soon as a check after a frame sees cancellation.
            DateTime endTime = DateTime.Now.AddSeconds(_timeSec);

            while (DateTime.Now < endTime)
            {
                await UniTask.Yield();
                if (_ct.CheckCancellation()) return true;
            }

            return _ct.CheckCancellation();
        }

        [Unused]
        public static async UniTask<bool> Yield(this CancellationToken _ct, float _timeSec, MonoBehaviour _mb)
        {
            DateTime endTime = DateTime.Now.AddSeconds(_timeSec);

            while (DateTime.Now < endTime)
            {
                await UniTask.Yield();
                if (_ct.CheckCancellation(_mb)) return true;
            }

            return _ct.CheckCancellation(_mb);
        }


        public static async UniTask<bool> WaitUntilThenDo(Func<bool> _condition, Action _action, float _timeoutSec = float.PositiveInfinity, PlayerLoopTiming _timing = PlayerLoopTiming.Update)
        {
            try
            {
                // The timeout delay follows scaled time, since ignoreTimeScale is false. Both
                // tasks are polled once per frame at _timing, so the action runs on a later frame
                // than the one where the condition first holds.
                UniTask timeoutTask = float.IsPositiveInfinity(_timeoutSec) ? Never() : UniTask.Delay(TimeSpan.FromSeconds(_timeoutSec), false);
                UniTask waitTask    = UniTask.WaitUntil(_condition, _timing);
            
                while (!waitTask.Status.IsCompleted() && !timeoutTask.Status.IsCompleted())
                {
                    await UniTask.Yield(_timing);
                }

                if (waitTask.Status.IsCompleted())
                {
                    _action?.Invoke();
                    return true;
                }
            
                return false;
            }
            catch (OperationCanceledException)
            {
                // Cancellation of the awaited work is reported as false, the same as a timeout.
                return false;
            }
        }
        
        /// <summary>
        /// Running total of ticks requested through TrackedYieldForTicks; nothing in this class
        /// resets it.
        /// </summary>
        public static int YieldFor_Ticks;
    }
}
