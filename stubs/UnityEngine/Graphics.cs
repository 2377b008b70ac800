// Stand-in for Unity's Graphics and GL drawing calls: nothing is drawn here, so they change no pixels.
namespace UnityEngine
{
    public static class Graphics
    {
        // Copies a texture into a render texture on the graphics card.
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public static class GL
    {
        // Clears the active render target.
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
