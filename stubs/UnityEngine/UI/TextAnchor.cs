// Stand-in for UnityEngine.TextAnchor: where text sits in its rect (values as Unity numbers them).
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleLeft = 3,
        MiddleCenter = 4
    }
}
