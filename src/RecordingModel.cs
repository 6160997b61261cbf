/*
 * Abstract base for recordings. It sets AssetType to Recording, keeps a source device written by
 * enum name and the TimeList of sample times, and makes each subclass report its SourceDimension
 * list. RecordingSamplesChanged raises a static event shared by every recording.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

[System.Serializable]
public abstract class RecordingModel : AssetModel
{
    [JsonConverter(typeof(StringEnumConverter))]
    public SourceDevice Device;

    /// <summary>
    /// Holds one time per sample; subclasses append to it together with their sample lists.
    /// </summary>
    public List<float> TimeList = new List<float>();

    public RecordingModel()
    {
        AssetType = AssetType.Recording;
    }

    public abstract List<SourceDimension> GetSourceDimensionList();

    public delegate void RecordingEvent(object sender, EventArgs e);
    public static event RecordingEvent OnRecordingSamplesChanged;
    public void RecordingSamplesChanged()
    {
        if (OnRecordingSamplesChanged != null)
        {
            OnRecordingSamplesChanged(this, new EventArgs());
        }
    }
}
