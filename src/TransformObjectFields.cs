/*
 * Declares public position, rotation and scale vectors of TransformObject.
 */
using UnityEngine;

public partial class TransformObject
{
    public Vector3 Position;
    public Vector3 Rotation;
    public Vector3 Scale;
}
