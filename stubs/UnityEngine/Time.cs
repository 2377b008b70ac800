// Stand-in for Unity's Time: a fixed frame of 1/30 s; deltaTime is scaled by timeScale, unscaledDeltaTime is not.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 30f;

        private static float m_Time;
        private static float m_UnscaledTime;
        private static int m_FrameCount;

        public static float timeScale = 1f;

        public static float deltaTime { get { return FrameLength * timeScale; } }
        public static float unscaledDeltaTime { get { return FrameLength; } }
        public static float time { get { return m_Time; } }
        public static float unscaledTime { get { return m_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return m_UnscaledTime; } }
        public static int frameCount { get { return m_FrameCount; } }

        internal static void BeginFrame()
        {
            m_FrameCount++;
            m_Time += deltaTime;
            m_UnscaledTime += FrameLength;
        }

        // A fresh start (tests): clock at zero and normal speed.
        public static void ResetClock()
        {
            m_Time = 0f;
            m_UnscaledTime = 0f;
            m_FrameCount = 0;
            timeScale = 1f;
        }
    }
}
