/*
 * Declares the private pointer-down position field of SequenceTrackTitle.
 */
using UnityEngine;

public partial class SequenceTrackTitle
{
    Vector3 _pointerDownPosition;
}
