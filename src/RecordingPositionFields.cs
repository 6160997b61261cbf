/*
 * Declares the Vector2 PositionList of a RecordingPosition.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class RecordingPosition
{
    public List<Vector2> PositionList;
}
