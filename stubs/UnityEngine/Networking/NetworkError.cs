// Stand-in for Unity's UNet NetworkError (the error byte of transport calls); numbers as in Unity.
namespace UnityEngine.Networking
{
    public enum NetworkError
    {
        Ok = 0,
        WrongHost = 1,
        WrongConnection = 2,
        Timeout = 6,
        MessageToLong = 7,
    }
}
