// Stands in for UNET's messages: MessageBase, NetworkWriter, NetworkReader, NetworkMessage, MsgType.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>
    /// UNET numbers Connect and Disconnect 32 and 33, not 1 and 2. Frames of any type are queued,
    /// so a peer that sends type 1 or 2 reaches the Connect or Disconnect handler here.
    /// </summary>
    public class MsgType
    {
        // Raised locally by NetworkServer, never sent on the wire.
        public const short Connect = 1;
        public const short Disconnect = 2;
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    // Little-endian; a string is a ushort byte count then its UTF-8 bytes (null is written as "").
    public class NetworkWriter
    {
        readonly MemoryStream _stream = new MemoryStream();
        readonly BinaryWriter _writer;

        public NetworkWriter() { _writer = new BinaryWriter(_stream); }

        public void Write(float value) { _writer.Write(value); }
        public void Write(int value) { _writer.Write(value); }
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            // UNET throws from 32768 bytes up; this stub throws only above 65535.
            if (bytes.Length > ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter: string too long (" + bytes.Length + " bytes)");
            _writer.Write((ushort)bytes.Length);
            _writer.Write(bytes);
        }
        public void Write(Vector2 value) { Write(value.x); Write(value.y); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }

        internal byte[] ToArray() { _writer.Flush(); return _stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader _reader;

        internal NetworkReader(byte[] buffer) { _reader = new BinaryReader(new MemoryStream(buffer)); }

        public int ReadInt32() { return _reader.ReadInt32(); }
        public float ReadSingle() { return _reader.ReadSingle(); }
        public string ReadString()
        {
            int count = _reader.ReadUInt16();
            byte[] bytes = _reader.ReadBytes(count);
            if (bytes.Length < count) throw new EndOfStreamException("NetworkReader: string past the end of the message");
            return Encoding.UTF8.GetString(bytes);
        }
        public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }
}
