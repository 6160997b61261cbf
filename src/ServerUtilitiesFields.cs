/*
 * Declares Vector2 and Vector3 position fields, plus a Vector3 scale.
 */
using UnityEngine;

public partial class RecordingPositionSample
{
    public Vector2 Position;
}

public partial class RecordingWorldSpaceSample
{
    public Vector3 Position;
    public Vector3 Scale;
}
