// Stand-in for Unity's Screen, QualitySettings and AudioListener: a fixed 1920x1080 screen and settings kept as data.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static bool fullScreen = true;
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
        public static int vSyncCount;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}
