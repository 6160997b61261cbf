/*
 * A scalar value recording. AddValue appends a value and its time together, so ValueList and
 * TimeList share indices. Duration is always computed from TimeList. The reported source dimension
 * list holds only Value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable]
public class RecordingValue : RecordingModel
{
    public List<float> ValueList = new List<float>();

    private static readonly List<SourceDimension> _sourceDimensionList;

    /// <summary>
    /// Private and marked for Json.NET; the public named constructor chains to it.
    /// </summary>
    [JsonConstructor]
    RecordingValue()
    {
    }

    public RecordingValue(string name) : this()
    {
        Name = name;
    }

    /// <summary>
    /// The span of recorded times, e.g. times 1.5 to 4.0 give 2.5, as for the other recording kinds.
    /// </summary>
    public override float Duration
    {
        get
        {
            // No samples gives 0, and a single sample also gives 0, since its first and last times
            // are the same.
            if (TimeList.Count <= 0)
            {
                return 0.0f;
            }

            return TimeList[TimeList.Count - 1] - TimeList[0];
        }
    }

    public override List<SourceDimension> GetSourceDimensionList()
    {
        return _sourceDimensionList;
    }

    public void AddValue(float value, float time)
    {
        ValueList.Add(value);
        TimeList.Add(time);
    }

    static RecordingValue()
    {
        // Built once and shared by every instance through GetSourceDimensionList.
        List<SourceDimension> tempSourceRequirements = new List<SourceDimension>();
        tempSourceRequirements.Add(SourceDimension.Value);
        _sourceDimensionList = tempSourceRequirements;
    }
}
