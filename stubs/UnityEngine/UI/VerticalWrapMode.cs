// Stand-in for UnityEngine.VerticalWrapMode: whether text may run past its rect's height (values as Unity numbers them).
namespace UnityEngine
{
    public enum VerticalWrapMode
    {
        Overflow = 1
    }
}
