// Stand-in for Unity's UNet low-level transport (UnityEngine.Networking.NetworkTransport).
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        public static void Init(GlobalConfig config)
        {
            throw new System.NotImplementedException();
        }

        public static int AddHost(HostTopology topology)
        {
            throw new System.NotImplementedException();
        }

        public static int AddHost(HostTopology topology, int port)
        {
            throw new System.NotImplementedException();
        }

        public static void ConnectAsNetworkHost(int hostId, string address, int port, NetworkID network, SourceID source, NodeID node, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static int ConnectToNetworkPeer(int hostId, string address, int port, int exceptionConnectionId, int relaySlotId, NetworkID network, SourceID source, NodeID node, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static NetworkEventType ReceiveRelayEventFromHost(int hostId, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static void DisconnectNetworkHost(int hostId, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static bool RemoveHost(int hostId)
        {
            throw new System.NotImplementedException();
        }

        public static int GetCurrentRTT(int hostId, int connectionId, out byte error)
        {
            throw new System.NotImplementedException();
        }

        public static void Shutdown()
        {
            throw new System.NotImplementedException();
        }
    }
}
