// Stands in for UNET's NetworkDiscovery: UDP datagrams to NETWORK_ADDRESS (loopback by default), never a broadcast address.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkDiscovery : MonoBehaviour
    {
        [SerializeField] int m_BroadcastPort = 47777;
        [SerializeField] string m_BroadcastData = "";
        /// <summary>
        /// Nothing is drawn here, whatever this holds; UNET's component shows its start buttons in
        /// OnGUI when it is true.
        /// </summary>
        [SerializeField] bool m_ShowGUI = true;

        IPAddress _address;
        Socket _socket;
        long _nextSend;

        public string broadcastData { get { return m_BroadcastData; } set { m_BroadcastData = value; } }
        public bool showGUI { get { return m_ShowGUI; } set { m_ShowGUI = value; } }
        public bool running { get; private set; }
        public bool isServer { get; private set; }

        public bool Initialize()
        {
            _address = NetworkServer.Address();
            return _address != null;
        }

        // Sends broadcastData as UTF-8 to NETWORK_ADDRESS:m_BroadcastPort once a second, from Host.Tick.
        public bool StartAsServer()
        {
            if (!Open(0)) return false;
            isServer = true;
            _nextSend = Environment.TickCount64;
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
        }

        public void StopBroadcast()
        {
            Host.Tick -= Tick;
            if (_socket != null) _socket.Close();
            _socket = null;
            running = isServer = false;
        }

        /// <summary>
        /// Nothing here receives datagrams or calls this; in UNET, a client started with
        /// StartAsClient gets it for each broadcast it hears.
        /// </summary>
        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }
    }
}
