// Stand-in for UnityEngine.HorizontalWrapMode: whether text wraps at its rect's width (values as Unity numbers them).
namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }
}
