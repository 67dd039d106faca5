// Stand-in for Unity: Time advances only with the frames run by EngineHost (deltaTime = 1/60 s x timeScale, one
// fixed step of fixedDeltaTime per frame), so runs repeat exactly; realtimeSinceStartup is the unscaled frame time.
namespace UnityEngine
{
    public partial class Time
    {
        internal const float FrameSeconds = 1f / 60f;
        static float s_TimeScale = 1f;
        static bool s_InFixed;

        static double s_Time, s_UnscaledTime;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = FrameSeconds;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// This is only stored: frames stay 1/60 s here, while Unity makes deltaTime
        /// 1/captureFramerate whenever this is above zero.
        /// </summary>
        public static float captureFramerate { get; set; }

        static float s_DeltaTime;
        public static float deltaTime => s_InFixed ? fixedDeltaTime * s_TimeScale : s_DeltaTime;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void AdvanceFrame()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            s_UnscaledTime += FrameSeconds;
            s_DeltaTime = FrameSeconds * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void BeginFixedStep()
        {
            s_InFixed = true;
        }

        internal static void EndFixedStep() { s_InFixed = false; }

        internal static void Reset()
        {
            s_Time = 0; s_UnscaledTime = 0; frameCount = 0; unscaledDeltaTime = 0f; s_DeltaTime = 0f;
            s_TimeScale = 1f; s_InFixed = false;
            fixedDeltaTime = FrameSeconds; maximumDeltaTime = 1f / 3f; captureFramerate = 0f;
        }
    }
}
