// Stands in for UNET's NetworkServer, NetworkConnection, ConnectionConfig, HostTopology and QosType, over TCP.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public enum QosType { ReliableSequenced }

    /// <summary>
    /// Channels are only counted here and every message travels on one TCP stream, where UNET opens
    /// a UDP channel per QosType.
    /// </summary>
    public class ConnectionConfig
    {
        byte _channels;

        public byte AddChannel(QosType value) => _channels++;
    }

    public class HostTopology
    {
        /// <summary>
        /// Both arguments are ignored, so no cap on connections is kept; UNET refuses connections
        /// beyond maxDefaultConnections.
        /// </summary>
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections) { }
    }

    public class NetworkConnection
    {
        public int connectionId;
        internal TcpClient Client;
        internal readonly object SendLock = new object();
    }

    // Frames, both ways: [ushort payload length][short msgType][payload], little-endian.
    public static class NetworkServer
    {
        static TcpListener _listener;
        static int _lastId;
        static readonly Dictionary<short, NetworkMessageDelegate> _handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly Dictionary<int, NetworkConnection> _connections = new Dictionary<int, NetworkConnection>();
        static readonly ConcurrentQueue<NetworkMessage> _received = new ConcurrentQueue<NetworkMessage>();

        // The one setting: NETWORK_ADDRESS, loopback when unset.
        internal static IPAddress Address()
        {
            string text = Environment.GetEnvironmentVariable("NETWORK_ADDRESS");
            if (string.IsNullOrEmpty(text)) text = "127.0.0.1";
            IPAddress address;
            if (IPAddress.TryParse(text, out address)) return address;
            Debug.LogError("NETWORK_ADDRESS is not an IP address: " + text);
            return null;
        }

        /// <summary>
        /// This only checks for null; UNET's Configure sets up its transport host from the
        /// topology.
        /// </summary>
        public static bool Configure(HostTopology topology) => topology != null;

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            _handlers[msgType] = handler;
        }

        public static bool Listen(int serverPort)
        {
            // This binds only to NETWORK_ADDRESS, loopback when unset, where UNET's Listen(port)
            // accepts on every address.
            IPAddress address = Address();
            if (address == null) return false;
            TcpListener listener = new TcpListener(address, serverPort);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("Listen on " + address + ":" + serverPort + " failed: " + e.Message);
                return false;
            }
            if (_listener != null) _listener.Stop();
            _listener = listener;
            Host.Tick -= Pump;
            Host.Tick += Pump;
            new Thread(() => Accept(listener)) { IsBackground = true, Name = "NetworkServer accept" }.Start();
            return true;
        }

        static void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                client.NoDelay = true;
                NetworkConnection conn = new NetworkConnection();
                conn.connectionId = Interlocked.Increment(ref _lastId);
                conn.Client = client;
                lock (_connections) _connections[conn.connectionId] = conn;
                _received.Enqueue(new NetworkMessage { msgType = MsgType.Connect, conn = conn, reader = new NetworkReader(new byte[0]) });
                new Thread(() => Read(conn)) { IsBackground = true, Name = "NetworkServer read " + conn.connectionId }.Start();
            }
        }

        static void Read(NetworkConnection conn)
        {
            try
            {
                BinaryReader reader = new BinaryReader(conn.Client.GetStream());
                while (true)
                {
                    int length = reader.ReadUInt16();
                    short msgType = reader.ReadInt16();
                    byte[] payload = reader.ReadBytes(length);
                    if (payload.Length < length) break;
                    _received.Enqueue(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(payload) });
                }
            }
            catch (Exception) { }
            conn.Client.Close();
            bool removed;
            lock (_connections) removed = _connections.Remove(conn.connectionId);
            if (removed) _received.Enqueue(new NetworkMessage { msgType = MsgType.Disconnect, conn = conn, reader = new NetworkReader(new byte[0]) });
        }

        // Runs the received messages' handlers on the main thread, once a frame (Host.Tick).
        static void Pump()
        {
            NetworkMessage msg;
            while (_received.TryDequeue(out msg))
            {
                NetworkMessageDelegate handler;
                if (!_handlers.TryGetValue(msg.msgType, out handler))
                {
                    Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
                    continue;
                }
                try { handler(msg); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn;
            lock (_connections) _connections.TryGetValue(connectionId, out conn);
            if (conn == null)
            {
                Debug.LogError("Failed to send message to connection ID '" + connectionId + "', not found in connection list");
                return;
            }
            Send(conn, msgType, msg);
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            List<NetworkConnection> all;
            lock (_connections) all = new List<NetworkConnection>(_connections.Values);
            bool result = true;
            foreach (NetworkConnection conn in all) result &= Send(conn, msgType, msg);
            return result;
        }

        static bool Send(NetworkConnection conn, short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] payload = writer.ToArray();
            if (payload.Length > ushort.MaxValue)
            {
                Debug.LogError("Message " + msgType + " is too long: " + payload.Length + " bytes");
                return false;
            }
            byte[] frame = new byte[4 + payload.Length];
            BinaryPrimitives.WriteUInt16LittleEndian(new Span<byte>(frame, 0, 2), (ushort)payload.Length);
            BinaryPrimitives.WriteInt16LittleEndian(new Span<byte>(frame, 2, 2), msgType);
            payload.CopyTo(frame, 4);
            try
            {
                lock (conn.SendLock) conn.Client.GetStream().Write(frame, 0, frame.Length);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Send to connection " + conn.connectionId + " failed: " + e.Message);
                return false;
            }
        }

        public static void Shutdown()
        {
            if (_listener != null) _listener.Stop();
            _listener = null;
            List<NetworkConnection> all;
            lock (_connections)
            {
                all = new List<NetworkConnection>(_connections.Values);
                _connections.Clear();
            }
            foreach (NetworkConnection conn in all) conn.Client.Close();
            _received.Clear();
            _handlers.Clear();
            Host.Tick -= Pump;
        }
    }
}
