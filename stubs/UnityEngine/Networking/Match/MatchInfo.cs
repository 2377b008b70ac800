// Stand-in for Unity's UNet MatchInfo (where to reach a created or joined match: here its host on this machine).
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; private set; }
        public int port { get; private set; }
        public NetworkID networkId { get; private set; }
        public NodeID nodeId { get; private set; }

        internal MatchInfo(string address, int port, NetworkID networkId, NodeID nodeId)
        {
            this.address = address;
            this.port = port;
            this.networkId = networkId;
            this.nodeId = nodeId;
        }
    }
}
