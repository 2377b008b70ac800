// Stand-in for Unity's UNet relay ids (UnityEngine.Networking.Types): match, node and source ids.
namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
    }

    public enum NodeID : ushort
    {
    }

    public enum SourceID : ulong
    {
    }
}
