// Stand-in for Unity's UNet ConnectionConfig (per-connection settings and the channel list).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class ConnectionConfig
    {
        private List<QosType> channels = new List<QosType>();

        public ushort PacketSize { get; set; }
        public byte NetworkDropThreshold { get; set; }
        public byte OverflowDropThreshold { get; set; }
        public uint PingTimeout { get; set; }
        public uint DisconnectTimeout { get; set; }
        public uint MinUpdateTimeout { get; set; }

        // Adds a channel and returns its id: channels are numbered 0, 1, 2... in the order added.
        public byte AddChannel(QosType value)
        {
            channels.Add(value);
            return (byte)(channels.Count - 1);
        }
    }
}
