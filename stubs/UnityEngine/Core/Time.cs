// Stand-in for UnityEngine.Time (Unity engine, not available here): simulated clock advanced by the Host loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD, fixedTimeD;
        internal static bool inFixedStep;
        static float scale = 1f, delta;

        internal static double Now => inFixedStep ? fixedTimeD : timeD;
        public static float time => (float)Now;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : delta;
        public static float unscaledTime => (float)unscaledD;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity reads the real clock here, but this stub advances it only in BeginFrame, so it
        /// always equals unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float fixedTime => (float)fixedTimeD;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }

        internal static void Reset()
        {
            timeD = unscaledD = fixedTimeD = 0;
            inFixedStep = false;
            scale = 1f;
            delta = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledD += dt;
            delta = dt * scale;
            timeD += delta;
        }
    }
}
