/*
 * Declares three private Vector3 position fields of ViewManager.
 */
using UnityEngine;

public partial class ViewManager
{
	private Vector3 _lastInterpolatedPosition;
	private Vector3 lastMousePosition;
	private Vector3 _pointerDownPosition;
}
