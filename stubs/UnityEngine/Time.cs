// Engine stand-in (not Unity's code): the one simulated clock; a frame is 1/60 s, the fixed step 0.02 s.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;
        internal static bool s_inFixedStep;
        static float s_deltaTime, s_unscaledDeltaTime;
        static float s_timeScale = 1f;

        public static float time { get; internal set; }

        public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } internal set { s_deltaTime = value; } }

        public static float unscaledTime { get; internal set; }

        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } internal set { s_unscaledDeltaTime = value; } }

        public static float fixedTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        /// <summary>
        /// Here realtimeSinceStartup is a stored value that changes only when it is set, unlike
        /// Unity, where it reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }

        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        internal static float levelLoadTime { get; set; }

        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0 ? 0 : value; }
        }

        internal static void Reset()
        {
            time = unscaledTime = fixedTime = realtimeSinceStartup = levelLoadTime = 0f;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            frameCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_inFixedStep = false;
        }
    }
}
