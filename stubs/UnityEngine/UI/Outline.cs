// Stand-in for UnityEngine.UI.Outline: a text outline effect; nothing is drawn, so it holds nothing.
namespace UnityEngine.UI
{
    // Unity's Outline : Shadow : BaseMeshEffect chain collapses to MonoBehaviour.
    public class Outline : MonoBehaviour
    {
    }
}
