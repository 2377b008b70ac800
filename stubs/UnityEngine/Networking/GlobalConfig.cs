// Stand-in for Unity's UNet GlobalConfig (settings handed to NetworkTransport.Init).
namespace UnityEngine.Networking
{
    public class GlobalConfig
    {
        public ushort MaxPacketSize { get; set; }
    }
}
