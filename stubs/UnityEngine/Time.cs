// Stand-in for UnityEngine.Time (engine): a fixed frame step of 1/60 s, scaled by timeScale.
namespace UnityEngine
{
    /// <summary>Frame and fixed-step clocks; each frame lasts <see cref="FrameStep"/> real seconds.</summary>
    public static class Time
    {
        /// <summary>Host setting: real seconds per frame.</summary>
        public const float FrameStep = 1f / 60f;
        static float s_Time, s_Unscaled, s_FixedTime, s_DeltaTime;
        internal static bool s_InFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
        public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            s_DeltaTime = FrameStep * timeScale;
            s_Time += s_DeltaTime;
            s_Unscaled += FrameStep;
        }

        /// <summary>True while fixed time lags game time by a whole step; advances fixed time by it.</summary>
        internal static bool TakeFixedStep()
        {
            if (s_FixedTime + fixedDeltaTime > s_Time + 1e-5f) return false;
            s_FixedTime += fixedDeltaTime;
            return true;
        }
    }
}
