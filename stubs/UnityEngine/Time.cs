// Stand-in for UnityEngine.Time (Unity is not available here): each frame advances time by
// StandIn.Engine.FrameStep, so runs are repeatable; realtimeSinceStartup follows the same unscaled clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD, fixedTimeD, levelLoadTimeD;
        static float frameDelta;
        internal static bool inFixedTimeStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float time => inFixedTimeStep ? (float)fixedTimeD : (float)timeD;
        /// <summary>
        /// Unity caps deltaTime at Time.maximumDeltaTime; this stub has no cap and scales whatever
        /// step the engine last advanced by.
        /// </summary>
        public static float deltaTime => inFixedTimeStep ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime => frameDelta;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float fixedTime => (float)fixedTimeD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadTimeD);
        public static float realtimeSinceStartup => (float)unscaledTimeD;

        internal static void Advance(float step)
        {
            frameCount++;
            frameDelta = step;
            unscaledTimeD += step;
            timeD += (double)step * timeScale;
        }
        internal static void LevelLoaded() => levelLoadTimeD = timeD;
        internal static void ResetTime()
        {
            timeD = unscaledTimeD = fixedTimeD = levelLoadTimeD = 0;
            frameDelta = 0f; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
