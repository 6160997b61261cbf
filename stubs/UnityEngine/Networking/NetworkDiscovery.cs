// Stands in for UNET's NetworkDiscovery: UDP datagrams to NETWORK_ADDRESS (loopback by default), never a broadcast address.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkDiscovery : MonoBehaviour
    {
        [SerializeField] int m_BroadcastPort = 47777;
        [SerializeField] string m_BroadcastData = "";
        [SerializeField] bool m_ShowGUI = true;

        IPAddress _address;
        Socket _socket;
        long _nextSend;
        readonly ConcurrentQueue<string[]> _received = new ConcurrentQueue<string[]>();

        public int broadcastPort { get { return m_BroadcastPort; } set { m_BroadcastPort = value; } }
        public string broadcastData { get { return m_BroadcastData; } set { m_BroadcastData = value; } }
        public bool showGUI { get { return m_ShowGUI; } set { m_ShowGUI = value; } }
        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }

        public bool Initialize()
        {
            _address = NetworkServer.Address();
            return _address != null;
        }

        // Sends broadcastData as UTF-8 to NETWORK_ADDRESS:broadcastPort once a second, from Host.Tick.
        public bool StartAsServer()
        {
            if (!Open(0)) return false;
            isServer = true;
            _nextSend = Environment.TickCount64;
            return true;
        }

        // Receives on NETWORK_ADDRESS:broadcastPort (address reuse); OnReceivedBroadcast runs in Host.Tick.
        public bool StartAsClient()
        {
            if (!Open(m_BroadcastPort)) return false;
            isClient = true;
            Socket socket = _socket;
            new Thread(() => Receive(socket)) { IsBackground = true, Name = "NetworkDiscovery receive" }.Start();
            return true;
        }

        bool Open(int port)
        {
            if (_address == null)
            {
                Debug.LogError("NetworkDiscovery is not initialized");
                return false;
            }
            if (running)
            {
                Debug.LogError("NetworkDiscovery is already running");
                return false;
            }
            try
            {
                _socket = new Socket(_address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _socket.Bind(new IPEndPoint(_address, port));
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkDiscovery could not open " + _address + ":" + port + ": " + e.Message);
                _socket.Close();
                _socket = null;
                return false;
            }
            running = true;
            Host.Tick += Tick;
            return true;
        }

        void Receive(Socket socket)
        {
            byte[] buffer = new byte[65536];
            EndPoint from = new IPEndPoint(_address.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
            while (true)
            {
                int count;
                try { count = socket.ReceiveFrom(buffer, ref from); }
                catch (Exception) { return; }
                _received.Enqueue(new[] { ((IPEndPoint)from).Address.ToString(), Encoding.UTF8.GetString(buffer, 0, count) });
            }
        }

        void Tick()
        {
            if (this == null)
            {
                StopBroadcast();
                return;
            }
            if (isServer && Environment.TickCount64 >= _nextSend)
            {
                _nextSend = Environment.TickCount64 + 1000;
                try { _socket.SendTo(Encoding.UTF8.GetBytes(m_BroadcastData ?? ""), new IPEndPoint(_address, m_BroadcastPort)); }
                catch (SocketException e) { Debug.LogError("NetworkDiscovery send failed: " + e.Message); }
            }
            string[] datagram;
            while (isClient && _received.TryDequeue(out datagram))
            {
                try { OnReceivedBroadcast(datagram[0], datagram[1]); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void StopBroadcast()
        {
            Host.Tick -= Tick;
            if (_socket != null) _socket.Close();
            _socket = null;
            running = isServer = isClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }
    }
}
