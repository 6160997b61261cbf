using UnityEngine.Networking;

public static class NetworkReaderExtensions
{
    /// <summary>
    /// Reads x, y, z and w in the order NetworkWriter.Write(Quaternion) writes them.
    /// </summary>
    public static SerializableQuaternion ReadSerializableQuaternion(this NetworkReader reader)
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float z = reader.ReadSingle();
        float w = reader.ReadSingle();
        return new SerializableQuaternion(x, y, z, w);
    }
}
