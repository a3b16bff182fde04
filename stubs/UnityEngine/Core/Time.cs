// Stand-in for UnityEngine.Time (Unity engine): frame time advanced by Host.Frame with the step the host gives.
namespace UnityEngine
{
    public static class Time
    {
        static float s_Time;
        static float s_DeltaTime;
        static float s_Unscaled;
        static float s_LevelStart;
        static float s_FixedAccum;
        internal static bool s_InFixedStep;

        /// <summary>
        /// In Unity, Time.time read inside FixedUpdate returns Time.fixedTime. This stub returns
        /// the frame's time there too, because s_InFixedStep changes only deltaTime.
        /// </summary>
        public static float time
        {
            get { return s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        // The host's time (the sum of its unscaled steps), so runs repeat exactly.
        public static float realtimeSinceStartup
        {
            get { return s_Unscaled; }
        }

        public static float timeSinceLevelLoad
        {
            get { return s_Time - s_LevelStart; }
        }

        public static int frameCount { get; private set; }

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            s_Unscaled += unscaledDelta;
            s_DeltaTime = unscaledDelta * timeScale;
            s_Time += s_DeltaTime;
            s_FixedAccum += System.Math.Min(s_DeltaTime, 0.3333f);
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || s_FixedAccum < fixedDeltaTime)
            {
                return false;
            }
            s_FixedAccum -= fixedDeltaTime;
            return true;
        }

        internal static void LevelLoaded()
        {
            s_LevelStart = s_Time;
        }
    }
}
