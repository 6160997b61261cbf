/*
 * Plays the part of a network device against the running scene. Boot picks a free TCP port and
 * writes it onto FXServer from a one-shot Host.Tick handler. That handler can also set a discovery
 * port, so the values are in place before the server's Start listens. Device connects over TCP and
 * sends length-prefixed frames of state changes and float samples. Until advances the player one
 * frame at a time so the scene can handle what arrived. Results are read from the document's asset
 * list, scene dumps, the status bar, and a UDP socket the test binds for discovery.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>Job 6: devices record over the network (README "Devices over the network").</summary>
public class DeviceRecordingTests
{
    /// <summary>
    /// Status-bar text expected when a second device starts recording while another one is
    /// recording.
    /// </summary>
    const string Busy = "More than one device is trying to record at the same time.";

    /// <summary>The address the server binds and discovery sends to: NETWORK_ADDRESS, loopback when unset.</summary>
    static readonly IPAddress Address = IPAddress.Parse(Environment.GetEnvironmentVariable("NETWORK_ADDRESS") is { Length: > 0 } text ? text : "127.0.0.1");

    [Fact]
    public void DeviceIsGreetedEveryDeviceHearsOfItAndDiscoveryAnnouncesTheServer()
    {
        using UdpClient udp = new UdpClient(new IPEndPoint(Address, 0));
        // The UDP client binds port 0 so the system chooses a free port, and that port becomes the
        // discovery broadcast port so the announcement reaches this socket.
        int port = Boot(((IPEndPoint)udp.Client.LocalEndPoint).Port);
        using Device a = new Device(port);
        // A joining device first reads the greeting, then the connection notice about its own
        // arrival.
        Assert.Equal("Thanks for joining!", a.ReadMessage());
        Assert.Equal("A new user has connected to the server", a.ReadMessage());
        using Device b = new Device(port);
        Assert.Equal("Thanks for joining!", b.ReadMessage());
        Assert.Equal("A new user has connected to the server", b.ReadMessage());
        // Device a also hears of b joining, so the notice goes to every connected device, not only
        // the newcomer.
        Assert.Equal("A new user has connected to the server", a.ReadMessage());

        // Discovery arrives asynchronously, so frames are run until a datagram is waiting instead
        // of blocking in Receive.
        Until(() => udp.Available > 0);
        IPEndPoint from = null;
        Assert.Equal("Hello, I'm an Action Pro Server!", Encoding.UTF8.GetString(udp.Receive(ref from)));
    }

    [Fact]
    public void DevicePositionSamplesBecomeANewPositionRecording()
    {
        using Device d = new Device(Boot());
        // A type-1000 frame carrying 10 must show up in the canvas panel dump as "10 m" before any
        // recording is started.
        d.Send(1000, 10f);
        Until(() => Player.Run("dump Canvas/Upper/Canvas Panel").Contains("*10 m*"));
        // State 0 starts recording; each 1004 frame carries x, y and time, so (0.1, 0.2, 0) and
        // (-0.3, 0.4, 0.5) become two Vector2 positions with TimeList {0, 0.5}.
        d.State(0);
        d.Send(1004, 0.1f, 0.2f, 0f);
        d.Send(1004, -0.3f, 0.4f, 0.5f);
        // Waiting for the two-point line ensures both samples were handled before the stop frame
        // is sent.
        Until(() => Player.Run("dump Canvas/Upper/Canvas Panel").Contains("Line [line 2 points]"));
        // State 1 stops recording and adds one asset, which the asset panel names "Recording 1".
        d.State(1);
        Until(() => Assets().Count > 0);

        RecordingPosition recording = Assert.IsType<RecordingPosition>(Assert.Single(Assets()));
        Assert.Equal(new[] { new Vector2(0.1f, 0.2f), new Vector2(-0.3f, 0.4f) }, recording.PositionList);
        Assert.Equal(new[] { 0f, 0.5f }, recording.TimeList);
        Assert.Contains("Name [field \"Recording 1\"]", Player.Run("dump Canvas/Upper/Asset Panel"));
    }

    [Fact]
    public void DeviceWorldSpaceSamplesBecomeANewWorldSpaceRecording()
    {
        using Device d = new Device(Boot());
        d.State(0);
        // A 1005 frame holds eleven floats: position xyz, rotation quaternion xyzw, scale xyz,
        // then time, matching the four lists checked below.
        d.Send(1005, 1, 2, 3, 0, 0, 0, 1, 1, 1, 1, 0);
        d.Send(1005, 4, 5, 6, 0, 0.6f, 0, 0.8f, 2, 2, 2, 0.25f);
        d.State(1);
        Until(() => Assets().Count > 0);

        RecordingWorldSpace recording = Assert.IsType<RecordingWorldSpace>(Assert.Single(Assets()));
        Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) }, recording.PositionList);
        Assert.Equal(new[] { new SerializableQuaternion(0, 0, 0, 1), new SerializableQuaternion(0, 0.6f, 0, 0.8f) }, recording.RotationList);
        Assert.Equal(new[] { Vector3.one, new Vector3(2, 2, 2) }, recording.ScaleList);
        Assert.Equal(new[] { 0f, 0.25f }, recording.TimeList);
    }

    [Fact]
    public void CancelDropsTheSamplesAndAStopWithoutSamplesAddsNothing()
    {
        using Device d = new Device(Boot());
        d.State(0);
        d.Send(1004, 0.5f, 0.5f, 0f);
        // State 2 cancels and drops the first sample; the following 0 then 1 with no samples in
        // between adds nothing, so the only asset holds (0.7, 0.1).
        d.State(2);
        d.State(0);
        d.State(1);
        d.State(0);
        d.Send(1004, 0.7f, 0.1f, 1f);
        d.State(1);
        Until(() => Assets().Count > 0);

        RecordingPosition recording = Assert.IsType<RecordingPosition>(Assert.Single(Assets()));
        Assert.Equal(new[] { new Vector2(0.7f, 0.1f) }, recording.PositionList);
    }

    [Fact]
    public void SecondDeviceStartingWhileTheFirstRecordsBringsTheWarning()
    {
        int port = Boot();
        using Device a = new Device(port), b = new Device(port);
        a.State(0);
        a.Send(1004, 0.1f, 0.1f, 0f);
        // Device b starting while a records is refused with the Busy warning, and a keeps
        // recording.
        b.State(0);
        // Ten frames run on each pass, giving the warning time to reach the status bar dump.
        Until(() => Player.Run("frames 10\ndump Canvas/Status Bar").Contains(Busy));
        // A pencil stroke meanwhile is refused too, and its stop leaves the device's recording running.
        Player.Run("drag \"Canvas/Upper/Canvas Panel/Drawing Canvas\" 320 724 400 724");
        // Neither the refused start nor the pencil drag has added an asset.
        Assert.Empty(Assets());
        a.Send(1004, 0.2f, 0.2f, 0.5f);
        a.State(1);
        Until(() => Assets().Count > 0);
        // The recording holds a's samples from both before and after b's refused start.
        Assert.Equal(new[] { new Vector2(0.1f, 0.1f), new Vector2(0.2f, 0.2f) }, ((RecordingPosition)Assert.Single(Assets())).PositionList);
    }

    static List<AssetModel> Assets() { return TestScene.Document.AssetModelList; }

    /// <summary>Boots the scene with FXServer on a free port (and discovery on udpPort), set before its Start listens.</summary>
    static int Boot(int udpPort = 0)
    {
        TcpListener probe = new TcpListener(Address, 0);
        // Starting a listener on port 0 makes the system assign a free port, which is read and
        // then released so the server can bind it.
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The handler is declared null first so the lambda can unsubscribe itself, which makes it
        // run on the first tick only.
        Action set = null;
        set = () =>
        {
            Host.Tick -= set;
            FXServer server = UnityEngine.Object.FindObjectOfType<FXServer>();
            UI.Set(server, "_port", port);
            // A udpPort of 0 leaves the discovery component's broadcast port unchanged.
            if (udpPort > 0) UI.Set(server.GetComponent<FXNetworkDiscovery>(), "m_BroadcastPort", udpPort);
        };
        Host.Tick += set;
        TestScene.Boot();
        // The log line proves the server listens on the chosen port.
        Assert.Contains("Server created, listening on port: " + port, Player.Log);
        return port;
    }

    /// <summary>Runs frames until done, for at most 5 seconds.</summary>
    static void Until(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            // The test fails once 5 seconds have passed without done returning true.
            Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
            Player.Run("frames 1");
            // Each pass advances one frame and sleeps 1 ms so socket work on other threads can
            // progress.
            Thread.Sleep(1);
        }
    }

    /// <summary>A device speaking the README's wire format.</summary>
    sealed class Device : IDisposable
    {
        /// <summary>
        /// NoDelay disables Nagle's algorithm, so each small frame goes out at once instead of
        /// being held back to coalesce.
        /// </summary>
        readonly TcpClient _client = new TcpClient { NoDelay = true };
        readonly BinaryReader _reader;

        public Device(int port)
        {
            _client.Connect(Address, port);
            // A read on a stalled connection throws after 5 seconds instead of hanging the test.
            _client.ReceiveTimeout = 5000;
            _reader = new BinaryReader(_client.GetStream());
        }

        /// <summary>
        /// State frames are type 1001 with a single 32-bit int payload.
        /// </summary>
        public void State(int state) { Send(1001, w => w.Write(state)); }

        public void Send(short type, params float[] values) { Send(type, w => { foreach (float v in values) w.Write(v); }); }

        /// <summary>
        /// A frame is a ushort payload length, a short type, then the payload, all little-endian as
        /// BinaryWriter writes them; State(0) is length 4, type 1001 and four zero bytes, 8 bytes
        /// in all.
        /// </summary>
        void Send(short type, Action<BinaryWriter> write)
        {
            // The payload is built in its own stream first so its length is known before the
            // header is written.
            MemoryStream payload = new MemoryStream(), frame = new MemoryStream();
            write(new BinaryWriter(payload));
            BinaryWriter w = new BinaryWriter(frame);
            w.Write((ushort)payload.Length);
            w.Write(type);
            w.Write(payload.ToArray());
            _client.GetStream().Write(frame.ToArray());
        }

        /// <summary>Runs frames until a frame arrives, which must be a MessageString, and returns its text.</summary>
        public string ReadMessage()
        {
            // This waits only for the first byte; the reads below may still block for the rest,
            // bounded by ReceiveTimeout.
            Until(() => _client.Available > 0);
            int length = _reader.ReadUInt16();
            Assert.Equal(1002, _reader.ReadInt16());
            // A MessageString payload starts with its own ushort text length, two less than the
            // frame length; "Thanks for joining!" is 19 bytes, so the frame length is 21.
            Assert.Equal(length, 2 + _reader.ReadUInt16());
            return Encoding.UTF8.GetString(_reader.ReadBytes(length - 2));
        }

        public void Dispose() { _client.Dispose(); }
    }
}
