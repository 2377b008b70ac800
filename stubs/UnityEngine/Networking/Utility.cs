// Stand-in for Unity's UNet Utility (this machine's source id for the relay).
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public static class Utility
    {
        public static SourceID GetSourceID()
        {
            throw new System.NotImplementedException();
        }
    }
}
