/*
 * Defines the messages exchanged with FXServer. Each is a MessageBase subclass whose Deserialize
 * must read the same fields, in the same order and types, that Serialize writes. MessageID turns a
 * NetworkMessageType into the short id the handlers are registered under.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ScaleChange : MessageBase
{
    public float Scale;

    /// <summary>
    /// The empty constructor lets ReadMessage create an instance before calling Deserialize.
    /// </summary>
    public ScaleChange()
    {
    }

    public ScaleChange(float scale)
    {
        Scale = scale;
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Scale);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Scale = reader.ReadSingle();
    }
}

public class RecordingStateChange : MessageBase
{
    public RecordingState RecordingState;

    public RecordingStateChange()
    {
    }

    public RecordingStateChange(RecordingState recordingState)
    {
        RecordingState = recordingState;
    }

    public override void Serialize(NetworkWriter writer)
    {
        // The enum is sent as an Int32 and cast back; an unknown number becomes an unnamed enum
        // value without error.
        writer.Write((int)RecordingState);
    }

    public override void Deserialize(NetworkReader reader)
    {
        RecordingState = (RecordingState) reader.ReadInt32();
    }
}

public class MessageString : MessageBase
{
    public string Message;

    public MessageString()
    {
    }

    public MessageString(string message)
    {
        Message = message;
    }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Message);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Message = reader.ReadString();
    }
}

public class RecordingValueSample : MessageBase
{
    public float Value;
    public float Time;

    public RecordingValueSample()
    {
    }

    public RecordingValueSample(float value, float time)
    {
        Value = value;
        Time = time;
    }

    public override void Serialize(NetworkWriter writer)
    {
        // Value is written before Time, and Deserialize reads them in that same order.
        writer.Write(Value);
        writer.Write(Time);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Value = reader.ReadSingle();
        Time = reader.ReadSingle();
    }
}

public partial class RecordingPositionSample : MessageBase
{
    public float Time;

    public RecordingPositionSample()
    {
    }

    public RecordingPositionSample(Vector2 position, float time)
    {
        Position = position;
        Time = time;
    }

    public override void Serialize(NetworkWriter writer)
    {
        // A Vector2 followed by a float; Deserialize reads them back with ReadVector2 and
        // ReadSingle.
        writer.Write(Position);
        writer.Write(Time);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Position = reader.ReadVector2();
        Time = reader.ReadSingle();
    }
}

public partial class RecordingWorldSpaceSample : MessageBase
{
    public SerializableQuaternion Rotation;
    public float Time;

    public RecordingWorldSpaceSample()
    {
    }

    public RecordingWorldSpaceSample(Vector3 position, SerializableQuaternion rotation, Vector3 scale, float time)
    {
        Position = position;
        Rotation = rotation;
        Scale = scale;
        Time = time;
    }

    /// <summary>
    /// The order is position, rotation, scale, time; any change here must be mirrored in
    /// Deserialize.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Position);
        writer.Write(Rotation);
        writer.Write(Scale);
        writer.Write(Time);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Position = reader.ReadVector3();
        Rotation = reader.ReadSerializableQuaternion();
        Scale = reader.ReadVector3();
        Time = reader.ReadSingle();
    }
}

public class MessageID
{
    /// <summary>
    /// Adds 1000 to the enum's number, so an enum value of 3 becomes message id 1003, keeping
    /// custom ids clear of Unity's low built-in MsgType ids.
    /// </summary>
    public static short GetShort(NetworkMessageType messageType)
    {
        int offset = 1000;
        return (short)(offset + (int)messageType);
    }
}
