using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selsarex.Tests
{
    /// <summary>Every test class derives from this: the stand-in engine starts once (data in a temporary folder) and is reset before each test.</summary>
    public abstract class EngineTest : IDisposable
    {
        static readonly object startLock = new object();
        static bool started;

        protected EngineTest()
        {
            // The engine is static and shared, so it starts once per process; tests also run one
            // at a time.
            lock (startLock)
            {
                if (!started)
                {
                    // Set before Start; the process id keeps test processes running at once from
                    // sharing a folder.
                    Environment.SetEnvironmentVariable("SELSAREX_DATA", Path.Combine(Path.GetTempPath(), "selsarex-tests-" + Environment.ProcessId));
                    Engine.Start();
                    started = true;
                }
            }
            Engine.Reset();
        }

        public virtual void Dispose() => Engine.Reset();
    }
}
