/*
 * A 2D position recording. AddPosition appends a position and its time together, so PositionList
 * and TimeList share indices. Duration returns a nonzero value that was set explicitly, and
 * otherwise the span from the first to the last recorded time. The reported source dimension list
 * holds only Position2D.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable]
public partial class RecordingPosition : RecordingModel
{
    private static readonly List<SourceDimension> _sourceDimensionList;

    /// <summary>
    /// Private and marked for Json.NET, so deserialization can create instances; the public
    /// constructor chains to it to set up the list.
    /// </summary>
    [JsonConstructor]
    RecordingPosition()
    {
        PositionList = new List<Vector2>();
    }

    public RecordingPosition(string name) : this()
    {
        Name = name;
    }

    private float _duration;

    public override float Duration
    {
        get
        {
            // Setting Duration to 0 switches back to the computed span.
            if (_duration != 0)
            {
                return _duration;
            }

            if (PositionList.Count <= 0)
            {
                return 0.0f;
            }

            float firstTime = TimeList[0];
            // Indexed by PositionList.Count, which relies on both lists having the same length.
            // For example, times 0.5, 1.0 and 3.0 give 2.5.
            float lastTime = TimeList[PositionList.Count - 1];
            return lastTime - firstTime;
        }
        set { _duration = value; }
    }

    public override List<SourceDimension> GetSourceDimensionList()
    {
        return _sourceDimensionList;
    }

    public void AddPosition(Vector2 vector, float time)
    {
        PositionList.Add(vector);
        TimeList.Add(time);
    }

    /// <summary>
    /// Runs once; every instance returns this same list object from GetSourceDimensionList.
    /// </summary>
    static RecordingPosition()
    {
        List<SourceDimension> tempSourceRequirements = new List<SourceDimension>();
        tempSourceRequirements.Add(SourceDimension.Position2D);
        _sourceDimensionList = tempSourceRequirements;
    }
}
