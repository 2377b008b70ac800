// Stand-in for UnityEngine.TextGenerationSettings: the settings TextGenerator lays text out with.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
        public HorizontalWrapMode horizontalOverflow;
    }
}
