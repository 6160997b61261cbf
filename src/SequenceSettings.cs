/*
 * Holds a sequence's name, duration and format as JSON-serializable settings that can be copied
 * out of a SequenceModel and cloned.
 */
using System;

[Serializable]
public class SequenceSettings : ICloneable<SequenceSettings>
{
    public string Name;
    public float Duration;
    /// <summary>
    /// Written to JSON as the enum member's name, not its number.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public Format Format;

    [Newtonsoft.Json.JsonConstructor]
    public SequenceSettings() { }

    public SequenceSettings(SequenceModel sequenceModel)
    {
        // A null model leaves all three fields at their defaults.
        if (sequenceModel != null)
        {
            Name = sequenceModel.Name;
            Duration = sequenceModel.Duration;
            Format = sequenceModel.Format;
        }
    }

    public SequenceSettings Clone()
    {
        return new SequenceSettings()
        {
            Name = this.Name,
            Duration = this.Duration,
            Format = this.Format
        };
    }
}
