// Stand-in for Unity's UNet HostTopology (default connection config and how many connections a host takes).
namespace UnityEngine.Networking
{
    public class HostTopology
    {
        private ConnectionConfig defaultConfig;
        private int maxDefaultConnections;

        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            this.defaultConfig = defaultConfig;
            this.maxDefaultConnections = maxDefaultConnections;
        }
    }
}
