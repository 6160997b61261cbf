/*
 * Declares two private Vector3 fields of SequenceManager.
 */
using UnityEngine;

public partial class SequenceManager
{
	private Vector3							_pointerDownPosition;
	private Vector3							_dragOffset;
}
