/*
 * Tests the XtraOps helper library inside a simulated engine loop. Each test drives frames or time
 * through Engine, inherited from EngineTest, and checks math, enum, timing, coroutine, UniTask,
 * file, logging and UI helpers against worked values. Waiter serves both as a coroutine host and
 * as the owner object whose destruction ends a UniTask yield. Tests that change static state (the
 * god cancellation source, the log callback, Console output) put it back before returning.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using XtraOps;
using Xunit;

namespace Selsarex.Tests
{
    public class XtraOpsTests : EngineTest
    {
        /// <summary>
        /// Only 0, 1, 2 and 4 are declared, so a combined value such as 3 is not a named member;
        /// the TryParse check relies on this.
        /// </summary>
        [Flags] enum Opt { None = 0, A = 1, B = 2, C = 4 }

        [Fact]
        public void MathOps_WrapsClampsAndRounds()
        {
            // The range is inclusive at both ends: 4 is one past 3 and wraps to 1, and 0 is one
            // below 1 and wraps to 3.
            Assert.Equal(1, 4.WrapIntValue_(1, 3));
            Assert.Equal(3, 0.WrapIntValue_(1, 3));
            // The float range is treated as a span of length 2, so 2.5 wraps to 0.5; a zero-width
            // range must yield its bound rather than fail.
            Assert.Equal(0.5f, 2.5f.WrapFloatValue(0f, 2f), 4);
            Assert.Equal(0f, MathOps.WrapFloatValue(5f, 0f, 0f));
            Assert.Equal(10, 12.Clamp(0, 10));
            // A tie at 2.5 is expected to round up to 3, not to the even 2.
            Assert.Equal(3, 2.5f.RoundToInt());
            // Every divisor of 12 is expected in ascending order, including 1 and 12 itself.
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 12 }, MathOps.GetFactorsSorted(12));
            Assert.Equal(15, MathOps.RoundToNearestMultipleOf(14f, 5));
        }

        [Fact]
        public void EnumOps_NextValueWrapsAndFlagsToggle()
        {
            // The values run in declared order, so the value after None is A and the value after
            // the last one, C, wraps back to None.
            Assert.Equal(Opt.A, Opt.None.GetNextValue());
            Assert.Equal(Opt.None, Opt.C.GetNextValue());
            Assert.True(EnumOps.TryParse(2, out Opt parsed));
            Assert.Equal(Opt.B, parsed);
            Assert.False(EnumOps.TryParse(3, out Opt _));
            var flags = Opt.None;
            // The steps go None, then A, then A|C, and toggling A clears it again, which leaves
            // only C.
            flags.SetFlag(Opt.A); flags.SetFlagState(Opt.C, true); flags.ToggleFlag(Opt.A);
            Assert.Equal(Opt.C, flags);
            Assert.True(flags.IsFlagSet(Opt.C));
        }

        [Fact]
        public void TimeOps_LerpSpeedFollowsTheFrameTime()
        {
            Engine.Frame();
            // With no explicit delta the frame's own delta time is used. Passing 1/30 gives 1 -
            // e^(-20), which is essentially 1.
            Assert.Equal(1f - Mathf.Exp(-10f * Time.deltaTime * 60), TimeOps.ConvertLerpSpeed(10f, 60), 5);
            Assert.Equal(1f - Mathf.Exp(-10f / 30f * 60), TimeOps.ConvertLerpSpeed(10f, 60, 30), 5);
            // The range tolerates scheduling delay between building the timestamp and measuring
            // it.
            Assert.InRange(TimeOps.GetTimePassed(DateTime.Now.AddSeconds(-2)).TotalSeconds, 1.9, 3);
        }

        /// <summary>
        /// resumedAt stays -1 until the coroutine resumes, so the test can tell whether the wait
        /// has ended.
        /// </summary>
        class Waiter : MonoBehaviour
        {
            public float resumedAt = -1f;
            public IEnumerator Wait() { yield return YieldOps.Seconds(0.1f); resumedAt = Time.time; }
        }

        [Fact]
        public void YieldOps_CachesPerMillisecondAndWaits()
        {
            // Durations are cached per millisecond: 0.1004 falls in the same bucket as 0.1 and
            // gets the same instance, while 0.2 does not.
            Assert.Same(YieldOps.Seconds(0.1f), YieldOps.Seconds(0.1004f));
            Assert.NotSame(YieldOps.Seconds(0.1f), YieldOps.Seconds(0.2f));
            var w = new GameObject("w").AddComponent<Waiter>();
            w.StartCoroutine(w.Wait());
            Engine.Frames(4);
            // After four frames the 0.1 second wait must still be pending. Two more frames must
            // end it, and the range allows for frame granularity.
            Assert.Equal(-1f, w.resumedAt);
            Engine.Frames(2);
            Assert.InRange(w.resumedAt, 0.099f, 0.121f);
        }

        [Fact]
        public void UniTaskOps_YieldsEndWhenTheOwnerDiesOrTheTokenIsCancelled()
        {
            var mb = new GameObject("owner").AddComponent<Waiter>();
            var cts = new CancellationTokenSource();
            // Preserve lets the task's result be read after it completes. A false result means the
            // full count of yields ran while the owner lived.
            var alive = cts.Token.Yield_WhileAlive(mb, 3).Preserve();
            Engine.Frames(4);
            Assert.False(alive.GetAwaiter().GetResult());

            var dying = cts.Token.Yield_WhileAlive(mb, 1000).Preserve();
            Engine.Frame();
            UnityEngine.Object.Destroy(mb.gameObject);
            Engine.Frames(3);
            // Destroying the owner cuts the long yield short, and true reports that early end.
            Assert.True(dying.Status.IsCompleted());
            Assert.True(dying.GetAwaiter().GetResult());

            var sct = cts.Token.Yield_SCT(PlayerLoopTiming.Update, 1000).Preserve();
            Engine.Frame();
            // Cancelling the shared source ends the token-bound yield early in the same way.
            cts.Cancel();
            Engine.Frames(2);
            Assert.True(sct.GetAwaiter().GetResult());
        }

        [Fact]
        public void UniTaskOps_StoppingAllCancelsTheGodTokenAndANewGodSourceTakesItsPlace()
        {
            // The token is captured before stopping so its cancelled state can be checked
            // afterward. ReplaceGodCTS then installs a fresh, live source for later code.
            CancellationToken god = UniTaskOps.GodToken;
            UniTaskOps.StopAllUniTasks();
            Assert.True(god.IsCancellationRequested);
            UniTaskOps.ReplaceGodCTS();
            Assert.False(UniTaskOps.GodToken.IsCancellationRequested);
        }

        [Fact]
        public void UniTaskOps_FixedRateLoopTicksAtItsRate()
        {
            int ticks = 0;
            // At 10 ticks per second for 1 second, about 10 ticks are expected. Returning false on
            // each tick does not end the loop early, and the range allows for frame timing.
            var run = UniTaskOps.RunForFixedSeconds(10f, 1f, CancellationToken.None, () => { ticks++; return false; }).Preserve();
            Engine.RunFor(1.2f);
            Assert.True(run.Status.IsCompleted());
            Assert.InRange(ticks, 10, 12);
        }

        [Fact]
        public void UniTaskOps_WaitUntilThenDoActsOrTimesOut()
        {
            bool ready = false, acted = false;
            // The condition is false for five frames and becomes true later, so the result is true
            // and the action runs.
            var first = UniTaskOps.WaitUntilThenDo(() => ready, () => acted = true, 1f).Preserve();
            Engine.Frames(5);
            ready = true;
            Engine.Frames(3);
            Assert.True(first.GetAwaiter().GetResult());
            Assert.True(acted);

            // When the condition never holds, the 0.2 second timeout ends the wait with false.
            // acted staying true shows the action was skipped.
            var never = UniTaskOps.WaitUntilThenDo(() => false, () => acted = false, 0.2f).Preserve();
            Engine.RunFor(0.4f);
            Assert.False(never.GetAwaiter().GetResult());
            Assert.True(acted);

            bool noTimeout = false;
            // With no timeout given, a condition that is already true completes within a few
            // frames.
            var untimed = UniTaskOps.WaitUntilThenDo(() => ready, () => noTimeout = true).Preserve();
            Engine.Frames(3);
            Assert.True(untimed.GetAwaiter().GetResult());
            Assert.True(noTimeout);
        }

        [Fact]
        public void FileOps_LongPathsGetThePrefixAndLoseIt()
        {
            string longPath = "/" + new string('a', 300);
            // A 301-character path gets the \\?\ prefix. A UNC path drops its leading \\ in favour
            // of \\?\UNC\, and a short path is left unchanged.
            Assert.Equal(@"\\?\" + longPath, longPath.AsLongPath());
            Assert.Equal(longPath, longPath.AsLongPath().AsShortPath());
            Assert.Equal(@"\\?\UNC\" + new string('b', 300), (@"\\" + new string('b', 300)).AsLongPath());
            Assert.Equal("short", "short".AsLongPath());

            string dir = Path.Combine(Application.persistentDataPath, "fileops");
            FileOps.EnsureDirectoryExists_UNC(dir);
            File.WriteAllText(Path.Combine(dir, "x.txt"), "x");
            Assert.Equal(FileOps.PathType.DirectoryPath, FileOps.IsFilePathOrDirectory(dir));
            Assert.Equal(FileOps.PathType.FilePath, FileOps.IsFilePathOrDirectory(Path.Combine(dir, "x.txt")));
            // A path that names neither an existing file nor a directory is reported as Invalid.
            Assert.Equal(FileOps.PathType.Invalid, FileOps.IsFilePathOrDirectory(Path.Combine(dir, "none")));
            Assert.Single(FileOps.GetFiles(dir, "*.txt"));
        }

        [Fact]
        public void DebugOps_LogsWithTypePrefixAndColours()
        {
            string last = null;
            Application.LogCallback grab = (text, stack, type) => last = text;
            Application.logMessageReceived += grab;
            try
            {
                DebugOps.Warning<Waiter>("careful");
                // The generic type's name is wrapped in a colour tag and bracketed before the
                // message. LogError colours each line separately so that the tags do not span line
                // breaks.
                Assert.Equal("[<color=#4EC9B0>Waiter</color>] careful", last);
                DebugOps.LogError("one\ntwo");
                Assert.Equal("<color=#FF0000>one</color>\n<color=#FF0000>two</color>", last);
            }
            finally { Application.logMessageReceived -= grab; }
            Assert.Equal("a<b><color=#B5CEA8>7</color></b>", "a7".ColoredNumbers());
            // Carriage returns are stripped so the expected layout matches on any newline
            // convention.
            Assert.Equal("[ERROR] bad\n  -INFO:\n    i1\n  -DETAILS: st\n", DebugOps.FormattedError("ERROR", "bad", new[] { "i1" }, "st").Replace("\r", ""));
        }

        [Fact]
        public void LogFileReader_ShowsTheEndOfThePlayerLog()
        {
            Debug.Log("line for the reader");
            var go = new GameObject("reader");
            // The object stays inactive so that consoleText is assigned before activation.
            // Activating it then fills the field with the tail of the player log, cut to the
            // 40-character limit.
            go.SetActive(false);
            var field = go.AddComponent<TMP_InputField>();
            field.characterLimit = 40;
            go.AddComponent<LogFileReader>().Set("consoleText", field);
            go.SetActive(true);
            Assert.Equal(40, field.text.Length);
            Assert.Contains("line for the reader", field.text);
        }

        [Fact]
        public void URLOpener_HandsTheAddressToTheApplication()
        {
            var output = new StringWriter();
            var old = Console.Out;
            // Console output is redirected and restored in finally, so the address handed to the
            // application can be read back from the captured text.
            Console.SetOut(output);
            try { URLOpener.OpenURL("https://example.invalid/help"); }
            finally { Console.SetOut(old); }
            Assert.Contains("https://example.invalid/help", output.ToString());
        }
    }
}
