// Members of later UniTask versions that the project calls but the served package (2.2.5) lacks.
// Compiled into the UniTask assembly; each hands on to the package's own Delay/Yield.
using System;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public partial struct UniTask
    {
        static UniTask CancelNow(UniTask task, CancellationToken cancellationToken, bool cancelImmediately) =>
            cancelImmediately && cancellationToken.CanBeCanceled ? task.AttachExternalCancellation(cancellationToken) : task;

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately) =>
            CancelNow(Yield(timing, cancellationToken), cancellationToken, cancelImmediately);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale, PlayerLoopTiming delayTiming, CancellationToken cancellationToken, bool cancelImmediately) =>
            CancelNow(Delay(delayTimeSpan, ignoreTimeScale, delayTiming, cancellationToken), cancellationToken, cancelImmediately);

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask WaitForSeconds(int duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale, delayTiming, cancellationToken, cancelImmediately);

        /// <summary>
        /// The coroutineRunner argument is ignored, and this waits for the LastPostLateUpdate
        /// timing. UniTask instead starts a WaitForEndOfFrame coroutine on that runner.
        /// </summary>
        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            CancelNow(Yield(PlayerLoopTiming.LastPostLateUpdate, cancellationToken), cancellationToken, cancelImmediately);
    }
}
