/*
 * Starts a Unity networking server on the configured port and advertises it on the local network
 * through FXNetworkDiscovery so clients can find it. Message handlers are registered before the
 * server is configured and starts listening. Each handler deserialises its MessageBase type and
 * re-raises it through a static event, so other code subscribes to FXServer rather than the
 * network. Discovery starts a hundredth of a second after the server. A joining client gets a
 * welcome, and all clients are told of the join.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// StartNetworkDiscovery fetches this component, so it must be on the same GameObject.
/// </summary>
[RequireComponent(typeof(FXNetworkDiscovery))]

public class FXServer : MonoBehaviour
{
    private FXNetworkDiscovery _networkDiscovery;

    [SerializeField]
    private int _port = 9999;
    [SerializeField]
    private int _maxConnections = 1;   


    /// <summary>
    /// There is one delegate per message kind; each event passes this server as sender along with
    /// the deserialised message.
    /// </summary>
    public delegate void ScaleChangeEvent(object sender, ScaleChange scaleChange);
    public delegate void RecordingStateChangeEvent(object sender, RecordingStateChange recordingStateChange);
    public delegate void MessageStringEvent(object sender, MessageString messageString);
    public delegate void ValueSampleEvent(object sender, RecordingValueSample valueSample);
    public delegate void PositionSampleEvent(object sender, RecordingPositionSample position2DSample);
    public delegate void WorldSpaceSampleEvent(object sender, RecordingWorldSpaceSample position3DSample);

    void Start()
    {
        // Allow single instance to run in background
        Application.runInBackground = true;
        CreateServer();

        // We don't want to send a broadcast for discovery without an open port to accept connections on (as with the NetworkManager)
        // it creates a bit of a weird location for this action, but when the server is created there is a tiny delay to when the port
        // actually opens and workds, so we wait just a tiny bit and then do this. perhaps more elegant later.
        // NetworkManager : OnStartClient
        Invoke("StartNetworkDiscovery", 0.01f);
    }

    private void StartNetworkDiscovery()
    {
        _networkDiscovery = GetComponent<FXNetworkDiscovery>();
        _networkDiscovery.showGUI = false;
        // The greeting must be set before Initialize, which builds the broadcast payload from
        // broadcastData, and must contain the text checked in OnReceivedBroadcast.
        _networkDiscovery.broadcastData = "Hello, I\'m an Action Pro Server!";

        _networkDiscovery.Initialize();
        _networkDiscovery.StartAsServer();
    }

    private void CreateServer()
    {
        // Handlers go in first so that no message arrives after Listen without a handler.
        RegisterHandlers();
        ConnectionConfig config = new ConnectionConfig();
        // A single reliable sequenced channel, so messages arrive complete and in the order they
        // were sent.
        config.AddChannel(QosType.ReliableSequenced);
        HostTopology topology = new HostTopology(config, _maxConnections);

        // On either failure the server stays down, and the failure is only logged.
        if (NetworkServer.Configure(topology) == false)
        {
            Debug.Log("No server created, error on the configuration definition");
        }
        else
        {
            if (NetworkServer.Listen(_port))
            {
                Debug.Log("Server created, listening on port: " + _port);
            }
            else
            {
                Debug.Log("No server created, could not listen to the port: " + _port);
            }
        }
    }

    void OnApplicationQuit()
    {
        // Closes client connections and stops listening before the application exits.
        NetworkServer.Shutdown();
    }

    private void RegisterHandlers()
    {
        NetworkServer.RegisterHandler(MsgType.Connect, OnClientConnected);
        NetworkServer.RegisterHandler(MsgType.Disconnect, OnClientDisconnected);
        // Custom ids come from MessageID, which offsets each NetworkMessageType by 1000; clients
        // must register the same ids.
        NetworkServer.RegisterHandler(MessageID.GetShort(NetworkMessageType.ScaleChange), ScaleChangeRegisteredHandler);
        NetworkServer.RegisterHandler(MessageID.GetShort(NetworkMessageType.RecordingStateChange), RecordingStateChangeRegisteredHandler);
        NetworkServer.RegisterHandler(MessageID.GetShort(NetworkMessageType.Message), MessageRegisteredHandler);
        NetworkServer.RegisterHandler(MessageID.GetShort(NetworkMessageType.Position), PositionRegisteredHandler);
        NetworkServer.RegisterHandler(MessageID.GetShort(NetworkMessageType.WorldSpace), WorldSpaceRegisteredHandler);
        NetworkServer.RegisterHandler(MessageID.GetShort(NetworkMessageType.Value), ValueRegisteredHandler);
    }

    void RegisterHandler(short t, NetworkMessageDelegate handler)
    {
        NetworkServer.RegisterHandler(t, handler);
    }

    void OnClientConnected(NetworkMessage networkMessage)
    {
        MessageString messageString = new MessageString();
        messageString.Message = "Thanks for joining!";
        // The welcome goes only to the new client, but SendToAll also reaches that client, so the
        // newcomer receives both messages.
        NetworkServer.SendToClient(networkMessage.conn.connectionId, MessageID.GetShort(NetworkMessageType.Message), messageString);

        messageString = new MessageString();
        messageString.Message = "A new user has connected to the server";
        NetworkServer.SendToAll(MessageID.GetShort(NetworkMessageType.Message), messageString);
    }

    void OnClientDisconnected(NetworkMessage networkMessage)
    {
    }

    void ScaleChangeRegisteredHandler(NetworkMessage networkMessage)
    {
        // ReadMessage creates the message with its parameterless constructor and calls
        // Deserialize, so field order must mirror Serialize.
        ScaleChange scaleChange = networkMessage.ReadMessage<ScaleChange>();
        ScaleChangeReceived(scaleChange);
    }

    void RecordingStateChangeRegisteredHandler(NetworkMessage networkMessage)
    {
        RecordingStateChange recordingStateChange = networkMessage.ReadMessage<RecordingStateChange>();
        RecordingStateChangeReceived(recordingStateChange);
    }

    void MessageRegisteredHandler(NetworkMessage networkMessage)
    {
        MessageString messageString = networkMessage.ReadMessage<MessageString>();
        MessageStringReceived(messageString);
    }

    void ValueRegisteredHandler(NetworkMessage networkMessage)
    {
        RecordingValueSample valueSample = networkMessage.ReadMessage<RecordingValueSample>();
        ValueSampleReceived(valueSample);
    }

    void PositionRegisteredHandler(NetworkMessage networkMessage)
    {
        RecordingPositionSample position2DSample = networkMessage.ReadMessage<RecordingPositionSample>();
        PositionSampleReceived(position2DSample);
    }

    void WorldSpaceRegisteredHandler(NetworkMessage networkMessage)
    {
        RecordingWorldSpaceSample position3DSample = networkMessage.ReadMessage<RecordingWorldSpaceSample>();
        WorldSpaceSampleReceived(position3DSample);
    }

    /// <summary>
    /// When no one subscribes, the null check lets received messages of that kind be dropped
    /// without error.
    /// </summary>
    public static event ScaleChangeEvent OnScaleChangeReceived;

    /// <summary>
    /// It is public, so local code can raise the same event as a network message would.
    /// </summary>
    public void ScaleChangeReceived(ScaleChange scaleChange)
    {
        if (OnScaleChangeReceived != null)
        {
            OnScaleChangeReceived (this, scaleChange);
        }
    }

    public static event RecordingStateChangeEvent OnRecordingStateChangeReceived;

    public void RecordingStateChangeReceived(RecordingStateChange recordingStateChange)
    {
        if (OnRecordingStateChangeReceived != null)
        {
            OnRecordingStateChangeReceived (this, recordingStateChange);
        }
    }

    public static event MessageStringEvent OnMessageStringReceived;

    public void MessageStringReceived(MessageString messageString)
    {
        if (OnMessageStringReceived != null)
        {
            OnMessageStringReceived (this, messageString);
        }
    }

    public static event ValueSampleEvent OnValueSampleReceived;

    public void ValueSampleReceived(RecordingValueSample valueSample)
    {
        if (OnValueSampleReceived != null)
        {
            OnValueSampleReceived (this, valueSample);
        }
    }

    public static event PositionSampleEvent OnPositionSampleReceived;

    public void PositionSampleReceived(RecordingPositionSample position2DSample)
    {
        if (OnPositionSampleReceived != null)
        {
            OnPositionSampleReceived (this, position2DSample);
        }
    }

    public static event WorldSpaceSampleEvent OnWorldSpaceSampleReceived;

    public void WorldSpaceSampleReceived(RecordingWorldSpaceSample position3DSample)
    {
        if (OnWorldSpaceSampleReceived != null)
        {
            OnWorldSpaceSampleReceived (this, position3DSample);
        }
    }
}
