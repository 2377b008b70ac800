// Stand-in for Unity's UNet MatchInfo (where to reach a created or joined match through the relay).
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; private set; }
        public int port { get; private set; }
        public NetworkID networkId { get; private set; }
        public NodeID nodeId { get; private set; }
    }
}
