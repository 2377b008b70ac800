// Stand-in for Unity's UNet low-level transport (UnityEngine.Networking.NetworkTransport): hosts and connections over TCP on loopback between the games on this machine; the relay calls reach the match's host straight, at the port its match keeps (Match/Matchmaker.cs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        // Each message travels as one frame: kind, channel, payload size (2 bytes), payload.
        private const byte FrameData = 0;
        private const byte FrameGoodbye = 1;
        private const byte FramePing = 2;
        private const byte FramePong = 3;
        // Milliseconds between the pings that measure the round-trip time.
        private const long PingInterval = 1000;

        private class Connection
        {
            public Socket socket;
            public List<byte> incoming = new List<byte>();
            public int rtt;
            public long lastPing = -PingInterval;
        }

        private class NetEvent
        {
            public NetworkEventType type;
            public int connectionId;
            public int channelId;
            public byte[] data;
            public NetworkError error;
        }

        private class Host
        {
            public TcpListener listener;
            public Dictionary<int, Connection> connections = new Dictionary<int, Connection>();
            // Connection ids start at 1, as Unity's do.
            public int nextConnectionId = 1;
            public Queue<NetEvent> events = new Queue<NetEvent>();
            public Queue<NetworkEventType> relayEvents = new Queue<NetworkEventType>();
            public bool hostsMatch;
            public NetworkID match;
        }

        private static readonly Dictionary<int, Host> hosts = new Dictionary<int, Host>();
        private static int nextHostId;
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        // Nothing to set up: each host opens its own socket.
        public static void Init(GlobalConfig config)
        {
        }

        // A host on a free port.
        public static int AddHost(HostTopology topology)
        {
            // The topology is ignored, so neither a connection cap nor channel settings take
            // effect here; in Unity the topology's connection count limits how many connections
            // the host accepts.
            return AddHost(topology, 0);
        }

        // -1 when the port is taken.
        public static int AddHost(HostTopology topology, int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("AddHost: port " + port + ": " + e.Message);
                return -1;
            }
            hosts[nextHostId] = new Host { listener = listener };
            return nextHostId++;
        }

        // The match's host: the match keeps where it takes connections, and the relay's connect event follows.
        public static void ConnectAsNetworkHost(int hostId, string address, int port, NetworkID network, SourceID source, NodeID node, out byte error)
        {
            Host host;
            if (!FindHost(hostId, out host, out error)) return;
            host.hostsMatch = true;
            host.match = network;
            Matchmaker.SetHost(network, ((IPEndPoint)host.listener.LocalEndpoint).Port);
            host.relayEvents.Enqueue(NetworkEventType.ConnectEvent);
        }

        // Connects to the match's host at the address and port its match gave; a refused connection is a timeout.
        public static int ConnectToNetworkPeer(int hostId, string address, int port, int exceptionConnectionId, int relaySlotId, NetworkID network, SourceID source, NodeID node, out byte error)
        {
            Host host;
            if (!FindHost(hostId, out host, out error)) return 0;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // Connect blocks until the connection is made or refused, and on success the
                // connect event is queued at once; Unity's call returns straight away and a failed
                // connect arrives later as a disconnect event with Timeout. The
                // exception-connection, slot, source and node arguments go unused.
                socket.Connect(IPAddress.Parse(address), port);
            }
            catch (SocketException)
            {
                socket.Close();
                error = (byte)NetworkError.Timeout;
                return 0;
            }
            return AddConnection(host, socket);
        }

        private static int AddConnection(Host host, Socket socket)
        {
            socket.NoDelay = true;
            int connectionId = host.nextConnectionId++;
            host.connections[connectionId] = new Connection { socket = socket };
            host.events.Enqueue(new NetEvent { type = NetworkEventType.ConnectEvent, connectionId = connectionId });
            CountPlayers(host);
            return connectionId;
        }

        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            Host host;
            Connection connection;
            if (!FindConnection(hostId, connectionId, out host, out connection, out error)) return false;
            if (size > ushort.MaxValue)
            {
                error = (byte)NetworkError.MessageToLong;
                return false;
            }
            // The channel id only travels along: it is not checked and its QoS is not applied, so
            // every channel is reliable and ordered on the one TCP stream, and the size limit is
            // the 65535 of the frame's two size bytes rather than the configured packet size.
            Write(connection, FrameData, channelId, buffer, size);
            return true;
        }

        // The next event of any host: a connection made, a message, or a connection gone (error Timeout when the other
        // game went without a goodbye).
        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            hostId = -1;
            connectionId = 0;
            channelId = 0;
            receivedSize = 0;
            error = (byte)NetworkError.Ok;
            foreach (KeyValuePair<int, Host> pair in hosts)
            {
                Poll(pair.Value);
                if (pair.Value.events.Count == 0) continue;
                NetEvent netEvent = pair.Value.events.Dequeue();
                hostId = pair.Key;
                connectionId = netEvent.connectionId;
                channelId = netEvent.channelId;
                error = (byte)netEvent.error;
                if (netEvent.data != null)
                {
                    if (netEvent.data.Length > bufferSize)
                    {
                        error = (byte)NetworkError.MessageToLong;
                    } else
                    {
                        Array.Copy(netEvent.data, buffer, netEvent.data.Length);
                        receivedSize = netEvent.data.Length;
                    }
                }
                return netEvent.type;
            }
            return NetworkEventType.Nothing;
        }

        public static NetworkEventType ReceiveRelayEventFromHost(int hostId, out byte error)
        {
            Host host;
            if (!FindHost(hostId, out host, out error) || host.relayEvents.Count == 0) return NetworkEventType.Nothing;
            return host.relayEvents.Dequeue();
        }

        // Says goodbye to the other game; the disconnect event comes here too.
        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            Host host;
            Connection connection;
            if (!FindConnection(hostId, connectionId, out host, out connection, out error)) return false;
            Write(connection, FrameGoodbye, 0, new byte[0], 0);
            Drop(host, connectionId, NetworkError.Ok);
            return true;
        }

        // The match's host leaves the relay: its connections end (the other games time out), the match goes, and the
        // host's own connection (0) ends with a disconnect event.
        public static void DisconnectNetworkHost(int hostId, out byte error)
        {
            Host host;
            if (!FindHost(hostId, out host, out error)) return;
            foreach (Connection connection in host.connections.Values) Close(connection);
            host.connections.Clear();
            EndMatch(host);
            host.events.Enqueue(new NetEvent { type = NetworkEventType.DisconnectEvent, connectionId = 0 });
        }

        // Closes the host's socket and its connections, without goodbye.
        public static bool RemoveHost(int hostId)
        {
            Host host;
            if (!hosts.TryGetValue(hostId, out host)) return false;
            foreach (Connection connection in host.connections.Values) Close(connection);
            host.listener.Stop();
            EndMatch(host);
            hosts.Remove(hostId);
            return true;
        }

        // Milliseconds, measured by the last ping.
        public static int GetCurrentRTT(int hostId, int connectionId, out byte error)
        {
            Host host;
            Connection connection;
            if (!FindConnection(hostId, connectionId, out host, out connection, out error)) return 0;
            return connection.rtt;
        }

        public static void Shutdown()
        {
            foreach (int hostId in new List<int>(hosts.Keys)) RemoveHost(hostId);
        }

        private static bool FindHost(int hostId, out Host host, out byte error)
        {
            bool found = hosts.TryGetValue(hostId, out host);
            error = (byte)(found ? NetworkError.Ok : NetworkError.WrongHost);
            return found;
        }

        private static bool FindConnection(int hostId, int connectionId, out Host host, out Connection connection, out byte error)
        {
            connection = null;
            if (!FindHost(hostId, out host, out error)) return false;
            if (host.connections.TryGetValue(connectionId, out connection)) return true;
            error = (byte)NetworkError.WrongConnection;
            return false;
        }

        // Takes the new connections, reads what has come in, and pings.
        private static void Poll(Host host)
        {
            while (host.listener.Pending()) AddConnection(host, host.listener.AcceptSocket());
            foreach (int connectionId in new List<int>(host.connections.Keys))
            {
                Connection connection = host.connections[connectionId];
                bool closed = false;
                try
                {
                    if (connection.socket.Poll(0, SelectMode.SelectRead))
                    {
                        byte[] data = new byte[connection.socket.Available];
                        int read = data.Length > 0 ? connection.socket.Receive(data) : 0;
                        closed = read == 0;
                        for (int i = 0; i < read; i++) connection.incoming.Add(data[i]);
                    }
                }
                catch (SocketException)
                {
                    closed = true;
                }
                if (!ReadFrames(host, connectionId, connection)) continue;
                if (closed)
                {
                    // A game gone without goodbye is noticed as soon as its socket reads closed,
                    // with no wait for a DisconnectTimeout, since the connection settings are
                    // never read here.
                    Drop(host, connectionId, NetworkError.Timeout);
                } else if (clock.ElapsedMilliseconds - connection.lastPing >= PingInterval)
                {
                    connection.lastPing = clock.ElapsedMilliseconds;
                    // Pings go out every second whatever PingTimeout is set to, so GetCurrentRTT
                    // gives 0 until the first pong comes back.
                    Write(connection, FramePing, 0, BitConverter.GetBytes(connection.lastPing), 8);
                }
            }
        }

        // False when the other game said goodbye.
        private static bool ReadFrames(Host host, int connectionId, Connection connection)
        {
            List<byte> incoming = connection.incoming;
            while (incoming.Count >= 4)
            {
                int size = incoming[2] | (incoming[3] << 8);
                if (incoming.Count < 4 + size) break;
                byte kind = incoming[0];
                int channelId = incoming[1];
                byte[] payload = incoming.GetRange(4, size).ToArray();
                incoming.RemoveRange(0, 4 + size);
                switch (kind)
                {
                    case FrameData:
                        host.events.Enqueue(new NetEvent { type = NetworkEventType.DataEvent, connectionId = connectionId, channelId = channelId, data = payload });
                        break;
                    case FrameGoodbye:
                        Drop(host, connectionId, NetworkError.Ok);
                        return false;
                    case FramePing:
                        Write(connection, FramePong, 0, payload, size);
                        break;
                    case FramePong:
                        connection.rtt = (int)(clock.ElapsedMilliseconds - BitConverter.ToInt64(payload, 0));
                        break;
                }
            }
            return true;
        }

        private static void Write(Connection connection, byte kind, int channelId, byte[] payload, int size)
        {
            byte[] frame = new byte[4 + size];
            frame[0] = kind;
            frame[1] = (byte)channelId;
            frame[2] = (byte)size;
            frame[3] = (byte)(size >> 8);
            Array.Copy(payload, 0, frame, 4, size);
            try
            {
                connection.socket.Send(frame);
            }
            catch (SocketException)
            {
                // The other game is gone; the next poll finds the connection closed.
            }
        }

        private static void Drop(Host host, int connectionId, NetworkError error)
        {
            Close(host.connections[connectionId]);
            host.connections.Remove(connectionId);
            host.events.Enqueue(new NetEvent { type = NetworkEventType.DisconnectEvent, connectionId = connectionId, error = error });
            CountPlayers(host);
        }

        private static void Close(Connection connection)
        {
            try
            {
                // What is left unread is taken first, so closing sends the goodbye on rather than a reset.
                while (connection.socket.Available > 0) connection.socket.Receive(new byte[connection.socket.Available]);
                connection.socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            connection.socket.Close();
        }

        // The match counts its host and the connected games.
        private static void CountPlayers(Host host)
        {
            if (host.hostsMatch) Matchmaker.SetPlayers(host.match, 1 + host.connections.Count);
        }

        private static void EndMatch(Host host)
        {
            if (host.hostsMatch) Matchmaker.Remove(host.match);
            host.hostsMatch = false;
        }
    }
}
