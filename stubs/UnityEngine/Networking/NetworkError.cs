// Stand-in for Unity's UNet NetworkError (the error byte of transport calls); numbers as in Unity.
namespace UnityEngine.Networking
{
    public enum NetworkError
    {
        Ok = 0,
        Timeout = 6,
    }
}
