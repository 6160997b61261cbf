/*
 * Places a source recording on a track and turns one channel of it into a list of value-and-time
 * samples. The Cache getter builds that list on first use. BuildCache reads the chosen dimension
 * and axis from the recording at each of its sample times, scales the times by LengthMultiplier,
 * and passes the list through each modifier in order. ClearCache empties the list so the next read
 * rebuilds it, which is how changes to the item or its recording take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[Serializable]
public class ItemModel : ICloneable<ItemModel> {
  /// <summary>
  /// Empty means not built. A build that produces nothing, such as for an empty or unsupported
  /// recording, leaves it empty, so each read of Cache builds again.
  /// </summary>
  private List<ValueTime> _cache = new List<ValueTime>();
  
  public List<ModifierModel> ModifierModelList;
  
  [JsonConstructor]
  ItemModel() {
    
  }
  
  /// <summary>
  /// Spans the whole recording: source and edit start at 0, and edit end is the recording's
  /// Duration.
  /// </summary>
  public ItemModel(RecordingModel recordingModel, SourceDimension dimension, Axis axis) : this(recordingModel, dimension, axis, 0f, 0f, recordingModel.Duration)  {
	
  }
  
  public ItemModel(RecordingModel recordingModel, SourceDimension dimension, Axis axis, float sourceStartTime, float editStartTime, float editEndTime) {
    IsEnabled = true;
    SourceRecording = recordingModel;
    SourceDimension = dimension;
    RecordingAxis = axis;
    SourceStartTime = sourceStartTime;
    EditStartTime = editStartTime;
    EditEndTime = editEndTime;
    IsReversed = false;
    LengthMultiplier = 1f;
    
    // Starts with no modifiers, so the cache holds the raw channel.
    ModifierModelList = new List<ModifierModel>();
  }
  
  public string Name {
    get {
      // Reads through SourceRecording, so it throws when no recording is set.
      return SourceRecording.Name;
    }
  }
  public bool IsEnabled { get; set; }
  public RecordingModel SourceRecording { get; set; }
  
  [JsonIgnore]
  public List<ValueTime> Cache {
    get {
      if (_cache.Count == 0) {
        BuildCache();
      }
      return _cache;
    }
  }
  
  [JsonConverter(typeof(StringEnumConverter))]
  public SourceDimension SourceDimension { get; set; }
  [JsonConverter(typeof(StringEnumConverter))]
  public Axis RecordingAxis { get; set; }
  public float SourceStartTime { get; set; }
  public float SourceEndTime {
    get {
      if (SourceRecording != null) {
        // The source span is scaled by LengthMultiplier: start 2, Duration 4 and multiplier 0.5
        // give an end of 4. A null recording throws NotImplementedException.
        return SourceStartTime + SourceRecording.Duration * LengthMultiplier;
      }
      throw new System.NotImplementedException();
    }
  }
  public bool IsReversed { get; set; }
  public float LengthMultiplier { get; set; }
  
  public float EditStartTime { get; set; }
  public float EditEndTime { get; set; }
  
  // Interface
  public ItemModel Clone() {
    // The copy shares the same SourceRecording but gets its own clone of each modifier, and its
    // cache starts empty.
    return new ItemModel {
      IsEnabled = IsEnabled,
      SourceRecording = SourceRecording,
      ModifierModelList = ModifierModelList.Select(x => x.Clone()).ToList(),
      SourceDimension = SourceDimension,
      RecordingAxis = RecordingAxis,
      SourceStartTime = SourceStartTime,
      IsReversed = IsReversed,
      LengthMultiplier = LengthMultiplier,
      
      EditStartTime = EditStartTime,
      EditEndTime = EditEndTime
    };
  }
  
  public void BuildCache() {
    _cache.Clear();
    
    // A recording with no times yields an empty cache.
    if (SourceRecording.TimeList.Count > 0) {
      List<SourceDimension> sourceDimensionList = SourceRecording.GetSourceDimensionList();
      Vector3 previousVector = Vector3.zero;
      
      // Only dimensions the recording reports in its source dimension list are read; otherwise
      // nothing is built and a message is logged.
      if (sourceDimensionList.Contains(SourceDimension)) {
        
        for (int i = 0; i < SourceRecording.TimeList.Count; i++) {
          ValueTime valueTime = new ValueTime();

          // Exact type checks pick the branch, so a subclass of these recording types matches none
          // and adds zero-valued samples at time zero.
          if (SourceRecording.GetType() == typeof(RecordingPosition)) {
            RecordingPosition recordingPosition = (RecordingPosition)SourceRecording;
            Vector2 value = recordingPosition.PositionList[i];
            switch (RecordingAxis) {
              case Axis.X:
              valueTime.Value = value.x;
              break;
              case Axis.Y:
              valueTime.Value = value.y;
              break;
              case Axis.Z:
              // Position recordings are two-dimensional, so only X and Y are read; Axis.None
              // leaves the value at 0.
              throw new System.NotImplementedException();
              default:
              break;
            }
            // Times stretch with LengthMultiplier: samples at 0, 1 and 2 with multiplier 2 land at
            // 0, 2 and 4.
            valueTime.Time = recordingPosition.TimeList[i] * LengthMultiplier;
            
          } else if (SourceRecording.GetType() == typeof(RecordingValue)) {
            RecordingValue recordingValue = (RecordingValue)SourceRecording;
            valueTime.Value = recordingValue.ValueList[i];
            valueTime.Time = recordingValue.TimeList[i] * LengthMultiplier;
            
          } else if (SourceRecording.GetType() == typeof(RecordingWorldSpace)) {
            RecordingWorldSpace recordingWorldSpace = (RecordingWorldSpace)SourceRecording;
            Vector3 dimensionV3 = Vector3.zero;
            switch (SourceDimension) {
              case SourceDimension.Value:
              throw new System.NotImplementedException();
              case SourceDimension.Position2D:
              throw new System.NotImplementedException();
              case SourceDimension.Position3D:
              dimensionV3 = recordingWorldSpace.PositionList[i];
              break;
              case SourceDimension.Rotation3D:
              Quaternion quaternion = recordingWorldSpace.RotationList[i];
              Vector3 eulerAngles = quaternion.eulerAngles;
              // A zero previousVector counts as unset, so the first sample seeds it with its own
              // Euler angles and adds no change.
              if (previousVector == Vector3.zero) {
                previousVector = eulerAngles;
              }
              // This starts from the previous output, so unwrapping accumulates over many turns.
              dimensionV3 = previousVector;
              // DeltaAngle takes the short way round, which keeps the channel continuous: previous
              // 350 and raw 10 give 350 + 20 = 370 instead of a jump back to 10.
              dimensionV3.x += Mathf.DeltaAngle(previousVector.x, eulerAngles.x);
              dimensionV3.y += Mathf.DeltaAngle(previousVector.y, eulerAngles.y);
              dimensionV3.z += Mathf.DeltaAngle(previousVector.z, eulerAngles.z);
              previousVector = dimensionV3;
              break;
              case SourceDimension.Scale3D:
              dimensionV3 = recordingWorldSpace.ScaleList[i];
              break;
              case SourceDimension.FieldOfView:
              throw new System.NotImplementedException();
            }
            switch (RecordingAxis) {
              case Axis.X:
              valueTime.Value = dimensionV3.x;
              break;
              case Axis.Y:
              valueTime.Value = dimensionV3.y;
              break;
              case Axis.Z:
              valueTime.Value = dimensionV3.z;
              break;
            }
            valueTime.Time = recordingWorldSpace.TimeList[i] * LengthMultiplier;
          } else if (SourceRecording.GetType() == typeof(RecordingWorldSpaceCamera)) {
            RecordingWorldSpaceCamera recordingWorldSpaceCamera = (RecordingWorldSpaceCamera)SourceRecording;
            Vector3 dimensionV3 = Vector3.zero;
            // Field of view is a single value, so it skips the dimension and axis steps.
            if (SourceDimension == SourceDimension.FieldOfView) {
              valueTime.Value = recordingWorldSpaceCamera.FieldOfViewList[i];
            } else {
              switch (SourceDimension) {
                case SourceDimension.Value:
                throw new System.NotImplementedException();
                case SourceDimension.Position2D:
                throw new System.NotImplementedException();
                case SourceDimension.Position3D:
                dimensionV3 = recordingWorldSpaceCamera.PositionList[i];
                break;
                case SourceDimension.Rotation3D:
                Quaternion quaternion = recordingWorldSpaceCamera.RotationList[i];
                Vector3 eulerAngles = quaternion.eulerAngles;
                if (previousVector == Vector3.zero) {
                  previousVector = eulerAngles;
                }
                // Uses the same unwrapping as world-space recordings, with previousVector carried
                // from sample to sample.
                dimensionV3 = previousVector;
                dimensionV3.x += Mathf.DeltaAngle(previousVector.x, eulerAngles.x);
                dimensionV3.y += Mathf.DeltaAngle(previousVector.y, eulerAngles.y);
                dimensionV3.z += Mathf.DeltaAngle(previousVector.z, eulerAngles.z);
                previousVector = dimensionV3;
                break;
                case SourceDimension.Scale3D:
                dimensionV3 = recordingWorldSpaceCamera.ScaleList[i];
                break;
                case SourceDimension.FieldOfView:
                throw new System.NotImplementedException();
              }
              switch (RecordingAxis) {
                case Axis.X:
                valueTime.Value = dimensionV3.x;
                break;
                case Axis.Y:
                valueTime.Value = dimensionV3.y;
                break;
                case Axis.Z:
                valueTime.Value = dimensionV3.z;
                break;
              }
            }
            valueTime.Time = recordingWorldSpaceCamera.TimeList[i] * LengthMultiplier;
          }
          _cache.Add(valueTime);
        }
        
        if (ModifierModelList.Count > 0) {

          for (int i = 0; i < ModifierModelList.Count; i++) {
            ModifierModel modifierModel = ModifierModelList[i];
            // Each modifier gets the previous one's output and may return a new list or the one it
            // was given, so _cache is reassigned each time.
            _cache = modifierModel.Modify(_cache);
          }
        }
      } else {
        Debug.Log("Invalid Build Cache: " + SourceRecording.GetType() + " | " + SourceDimension + " | " + SourceRecording.Name);
      }
    }
  }
  
  public void ClearCache() {
    _cache.Clear();
  }
  
  public float GetDuration() {
    // Gives the item's span on the track, independent of SourceStartTime and LengthMultiplier.
    return EditEndTime - EditStartTime;
  }
  
  public bool IsModifierModelSupported(Type type) {
    List<Type> supportedModifierModelTypes = new List<Type> {
      typeof(ClampModifierModel),
      typeof(InvertModifierModel),
      typeof(MultiplierModifierModel),
      typeof(SmoothModifierModel)
    };
    // Matches exact types only: the four listed kinds are accepted, and any other, including a
    // subclass, is refused.
    if (supportedModifierModelTypes.Contains(type)) {
      return true;
    }
    return false;
  }
}
