/*
 * A camera transform recording with field of view. AddTransform appends position, rotation, local
 * scale and time on every call, but adds a field of view only when the object has a Camera
 * component. In that case FieldOfViewList is shorter than the others and its indices no longer
 * match TimeList. Duration returns a nonzero value that was set explicitly, otherwise 0 if any of
 * the four lists is empty, and else the last time minus the first. The reported dimensions add
 * FieldOfView to the three transform ones.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable]
public partial class RecordingWorldSpaceCamera : RecordingModel
{
    public List<SerializableQuaternion> RotationList;

    /// <summary>
    /// Filled only for objects that carry a Camera component.
    /// </summary>
    public List<float> FieldOfViewList; 

    private static readonly List<SourceDimension> _sourceDimensionList;

    [JsonConstructor]
    RecordingWorldSpaceCamera()
    {
        PositionList = new List<Vector3>();
        RotationList = new List<SerializableQuaternion>();
        ScaleList = new List<Vector3>();
        FieldOfViewList = new List<float>();
    }

    /// <summary>
    /// Chains to the private constructor, so all four lists exist before Name is set.
    /// </summary>
    public RecordingWorldSpaceCamera(string name) : this()
    {
        Name = name;
    }

    private float _duration;

    public override float Duration
    {
        get
        {
            if (_duration != 0)
            {
                return _duration;
            }

            // Unlike RecordingWorldSpace, this also returns 0 when no field of view was recorded.
            if (PositionList.Count <= 0 || RotationList.Count <= 0 || ScaleList.Count <= 0 || FieldOfViewList.Count <= 0)
            {
                return 0.0f;
            }

            float firstTime = TimeList[0];
            // Uses PositionList's length, so a shorter FieldOfViewList does not change the result.
            // For example, times 0 and 2.5 give 2.5.
            float lastTime = TimeList[PositionList.Count - 1];
            return lastTime - firstTime;
        }
        set { _duration = value; }
    }

    public override List<SourceDimension> GetSourceDimensionList()
    {
        return _sourceDimensionList;
    }

    public void AddTransform(GameObject go, float time)
    {
        Transform trans = go.transform;
        PositionList.Add(trans.position);
        RotationList.Add(trans.rotation);
        ScaleList.Add(trans.localScale);
        TimeList.Add(time);

        // GetComponent gives null when the object has no Camera, and the field of view is then
        // skipped for this sample.
        Camera camera = go.GetComponent<Camera>();
        if (camera != null)
        {
            FieldOfViewList.Add(camera.fieldOfView);
        }
    }

    static RecordingWorldSpaceCamera()
    {
        // Built once and shared by every instance. It lists the three transform dimensions
        // followed by FieldOfView.
        List<SourceDimension> tempSourceRequirements = new List<SourceDimension>();
        tempSourceRequirements.Add(SourceDimension.Position3D);
        tempSourceRequirements.Add(SourceDimension.Rotation3D);
        tempSourceRequirements.Add(SourceDimension.Scale3D);
        tempSourceRequirements.Add(SourceDimension.FieldOfView);

        _sourceDimensionList = tempSourceRequirements;
    }
}
