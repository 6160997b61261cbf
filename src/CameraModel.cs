/*
 * Stores one camera view, with a fixed orientation and projection settings. Reset places the
 * camera for that orientation, so the public constructor gives a ready view, while the JSON
 * constructor leaves the fields for the deserializer to fill.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[Serializable]
public partial class CameraModel {
	
	[JsonConverter(typeof(StringEnumConverter))]
	public CameraOrientation CameraOrientation;
	public bool IsOrthographic;
	public float OrthographicSize;
	public float FieldOfView = 60;
	
	float _defaultDistance = 10;
	float _defaultOrthographicSize = 10;
	
	[JsonConstructor]
	CameraModel() {
		
	}
	
	public CameraModel(CameraOrientation cameraOrientation) {
		CameraOrientation = cameraOrientation;
		Reset();
	}
	
	/// <summary>
	/// Each fixed view sits _defaultDistance (10) units out along one axis, is turned to face the
	/// origin, and is orthographic; Free sits at (0, 0.8, -10) in perspective. An orientation with
	/// no case keeps its position, rotation and projection.
	/// </summary>
	public void Reset() {
		OrthographicSize = _defaultOrthographicSize;
		switch (CameraOrientation) {
			case CameraOrientation.Free:
			Position = new Vector3(0, 0.8f, -_defaultDistance);
			Rotation = new Vector3(0, 0, 0);
			IsOrthographic = false;
			break;
			case CameraOrientation.Right:
			Position = new Vector3(_defaultDistance, 0, 0);
			Rotation = new Vector3(0, -90, 0);
			IsOrthographic = true;
			break;
			case CameraOrientation.Top:
			Position = new Vector3(0, _defaultDistance, 0);
			Rotation = new Vector3(90, 0, 0);
			IsOrthographic = true;
			break;
			case CameraOrientation.Front:
			Position = new Vector3(0, 0, -_defaultDistance);
			Rotation = new Vector3(0, 0, 0);
			IsOrthographic = true;
			break;
			case CameraOrientation.Left:
			Position = new Vector3(-_defaultDistance, 0, 0);
			Rotation = new Vector3(0, 90, 0);
			IsOrthographic = true;
			break;
			case CameraOrientation.Bottom:
			Position = new Vector3(0, -_defaultDistance, 0);
			Rotation = new Vector3(-90, 0, 0);
			IsOrthographic = true;
			break;
			case CameraOrientation.Back:
			Position = new Vector3(0, 0, _defaultDistance);
			Rotation = new Vector3(0, 180, 0);
			IsOrthographic = true;
			break;
			default:
			break;
		}
	}
}
