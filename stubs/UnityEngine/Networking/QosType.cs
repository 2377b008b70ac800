// Stand-in for Unity's UNet QosType (delivery kind of a channel); numbers as in Unity.
namespace UnityEngine.Networking
{
    public enum QosType
    {
        UnreliableFragmented = 1,
        ReliableSequenced = 5,
    }
}
