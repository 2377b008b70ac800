// Stand-in for UnityEngine.UIVertex: one corner of a laid-out character quad.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
    }
}
