/// <summary>
/// Pairs a Vector3 value with an integer time, and ValueTimeMs does the same for a float; the
/// exporter fills times with milliseconds.
/// </summary>
public class Vector3TimeMs
{
    public UnityEngine.Vector3 Value;
    public int Time;

    public Vector3TimeMs(UnityEngine.Vector3 value, int time)
    {
        Value = value;
        Time = time;
    }
}

public class ValueTimeMs
{
    public float Value;
    public int Time;

    public ValueTimeMs(float value, int time)
    {
        Value = value;
        Time = time;
    }
}
