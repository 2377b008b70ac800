// Stand-in for Unity's UNet NetworkEventType (what NetworkTransport.Receive got); numbers as in Unity.
namespace UnityEngine.Networking
{
    public enum NetworkEventType
    {
        DataEvent = 0,
        ConnectEvent = 1,
        DisconnectEvent = 2,
        Nothing = 3,
        BroadcastEvent = 4,
    }
}
