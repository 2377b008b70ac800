// Stand-in for Unity's UNet Utility (this game's source id for the relay: its process).
using System.Diagnostics;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public static class Utility
    {
        public static SourceID GetSourceID()
        {
            return (SourceID)Process.GetCurrentProcess().Id;
        }
    }
}
