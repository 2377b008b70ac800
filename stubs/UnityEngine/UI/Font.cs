// Stand-in for UnityEngine.Font: a font asset, held by Text and TextMesh; no glyphs are loaded.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
