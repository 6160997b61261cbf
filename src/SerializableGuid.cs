/*
 * Stores a Guid as its text in a public string field so Unity can serialize it, and converts to
 * and from Guid implicitly; comparison, equality and hashing all work on that string.
 */
using System;
using UnityEngine;

[Serializable]
public struct SerializableGuid : IComparable, IComparable<SerializableGuid>, IEquatable<SerializableGuid> {
    public string Value;

    private SerializableGuid(string value) {
        Value = value;
    }

    public static implicit operator SerializableGuid(Guid guid) {
        return new SerializableGuid(guid.ToString());
    }

    public static implicit operator Guid(SerializableGuid serializableGuid) {
        // Parsing the text throws on a null or malformed Value, for example in a
        // default-constructed struct.
        return new Guid(serializableGuid.Value);
    }

    public int CompareTo(object value) {
        if (value == null) return 1;
        if (!(value is SerializableGuid)) throw new ArgumentException("Must be SerializableGuid");
        // Orders by the GUID text, ordinally.
        return String.CompareOrdinal(Value, ((SerializableGuid)value).Value);
    }

    public int CompareTo(SerializableGuid other) {
        // In an ordinal comparison, two null Values compare equal and a null sorts before any
        // text.
        return String.CompareOrdinal(Value, other.Value);
    }


    public bool Equals(SerializableGuid other) {
        return Value == other.Value;
    }

    public override bool Equals(object obj) {
        return base.Equals(obj);
    }

    public override int GetHashCode() {
        return Value != null ? Value.GetHashCode() : 0;
    }

    public override string ToString() {
        return Value != null ? new Guid(Value).ToString() : String.Empty;
    }
}
