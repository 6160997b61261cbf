/*
 * Declares Position and Rotation vectors as fields of CameraModel.
 */
using UnityEngine;

public partial class CameraModel {
	public Vector3 Position;
	public Vector3 Rotation;
}
