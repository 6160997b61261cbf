/*
 * Declares the position and scale lists of a RecordingWorldSpaceCamera.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class RecordingWorldSpaceCamera
{
    public List<Vector3> PositionList;
    public List<Vector3> ScaleList;
}
