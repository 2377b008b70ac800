// Stand-in for Unity's UNet MatchInfoSnapshot (one match in a ListMatches result).
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class MatchInfoSnapshot
    {
        public string name { get; private set; }
        public NetworkID networkId { get; private set; }

        internal MatchInfoSnapshot(string name, NetworkID networkId)
        {
            this.name = name;
            this.networkId = networkId;
        }
    }
}
