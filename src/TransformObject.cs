/*
 * Holds position, rotation, scale and field of view; the parameterless constructor zeroes the
 * three vectors and leaves FieldOfView at 0.
 */
using UnityEngine;

public partial class TransformObject
{
    public float FieldOfView;

    public TransformObject()
    {
        Position = Vector3.zero;
        Rotation = Vector3.zero;
        Scale = Vector3.zero;
    }

    public TransformObject(Vector3 position, Vector3 rotation, Vector3 scale, float fieldOfView)
    {
        Position = position;
        Rotation = rotation;
        Scale = scale;
        FieldOfView = fieldOfView;
    }
}
