/*
 * A 3D transform recording. Each AddTransform call appends a position, a rotation, a scale and a
 * time together, so the four lists stay index-aligned. The GameObject overload samples world
 * position and rotation but local scale. Duration returns a nonzero value that was set explicitly.
 * Otherwise it gives 0 if any transform list is empty, and else the last time minus the first. The
 * static constructor fixes the dimensions to Position3D, Rotation3D and Scale3D, in one list
 * shared by all instances.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable]
public partial class RecordingWorldSpace : RecordingModel
{
    public List<SerializableQuaternion> RotationList;

    private static readonly List<SourceDimension> _sourceDimensionList;

    [JsonConstructor]
    RecordingWorldSpace()
    {
        PositionList = new List<Vector3>();
        RotationList = new List<SerializableQuaternion>();
        ScaleList = new List<Vector3>();
    }

    /// <summary>
    /// Does not chain to the private constructor, so it sets up the same three lists itself.
    /// </summary>
    public RecordingWorldSpace(string name)
    {
        PositionList = new List<Vector3>();
        RotationList = new List<SerializableQuaternion>();
        ScaleList = new List<Vector3>();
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

            // If any of the transform lists is empty, the result is 0, even when TimeList has
            // entries.
            if (PositionList.Count <= 0 || RotationList.Count <= 0 || ScaleList.Count <= 0)
            {
                return 0.0f;
            }

            float firstTime = TimeList[0];
            // The last time is taken at PositionList's last index. For example, times 1.0, 2.0 and
            // 4.5 over three samples give 3.5.
            float lastTime = TimeList[PositionList.Count - 1];
            return lastTime - firstTime;
        }
        set { _duration = value; }
    }

    public override List<SourceDimension> GetSourceDimensionList()
    {
        return _sourceDimensionList;
    }

    public void AddTransform(Vector3 position, SerializableQuaternion rotation, Vector3 scale, float time)
    {
        PositionList.Add(position);
        RotationList.Add(rotation);
        ScaleList.Add(scale);
        TimeList.Add(time);
    }

    /// <summary>
    /// Samples the object's transform at the given time, using the same ordering as the explicit
    /// overload.
    /// </summary>
    public void AddTransform(GameObject go, float time)
    {
        Transform trans = go.transform;
        PositionList.Add(trans.position);
        // trans.rotation is a Unity Quaternion and is added to the SerializableQuaternion list
        // through an implicit conversion.
        RotationList.Add(trans.rotation);
        // Local scale is recorded, while position and rotation are in world space.
        ScaleList.Add(trans.localScale);
        TimeList.Add(time);
    }

    static RecordingWorldSpace()
    {
        List<SourceDimension> tempSourceRequirements = new List<SourceDimension>();
        tempSourceRequirements.Add(SourceDimension.Position3D);
        tempSourceRequirements.Add(SourceDimension.Rotation3D);
        tempSourceRequirements.Add(SourceDimension.Scale3D);

        _sourceDimensionList = tempSourceRequirements;
    }
}
