/*
 * Declares the Vector3 position and scale lists of RecordingWorldSpace.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class RecordingWorldSpace
{
    public List<Vector3> PositionList;
    public List<Vector3> ScaleList;
}
