/*
 * Holds a sequence's tracks, timing and format, and samples them into a list of transforms over
 * time. The Cache getter builds on first use: BuildCache steps from 0 to Duration at
 * CacheResolution, asks Interpolate for the transform at each step, then runs the Master track's
 * modifiers over the result. Caches run downward through tracks and items, and the change
 * notifiers clear the affected levels before raising their static events, so the next read
 * rebuilds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

[Serializable]
public class SequenceModel : AssetModel {
	
	public List<TrackModel> TrackModelList { get; set; }
	[JsonIgnore]
	public List<TransformTime> Cache {
		get {
			if (_cache.Count == 0) {
				BuildCache();
			}
			return _cache;
		}
	}
	[JsonIgnore]
	public float CacheResolution {
		get {
			return _cacheResolution;
		}
		// A new resolution clears the sequence, track and item caches; setting the same value does
		// nothing.
		set {
			if (value != _cacheResolution) {
				_cacheResolution = value;
				ClearDownCaches();
			}
		}
	}
	[JsonConverter(typeof(StringEnumConverter))]
	public Format Format {
		get {
			return _format;
		}
		set {
			if (_format != value) {
				// A new format triggers FormatChanged, which derives CacheResolution from the
				// format's frame rate.
				_format = value;
				FormatChanged();
			}
		}
	}
	public override float Duration {
		get {
			return _duration;
		}
		// Setting Duration clears no cache, so a cache built earlier keeps its old length until
		// something else clears it.
		set {
			_duration = value;
		}
	}
	public float CurrentTimeIndex {
		get {
			return _currentTimeIndex;
		}
		set {
			// Only a real change raises OnCurrentTimeIndexChanged.
			if (_currentTimeIndex != value) {
				_currentTimeIndex = value;
				CurrentTimeIndexChanged();
			}
		}
	}
	public bool IsLooping { get; set; }
	public bool IsGridVisible { get; set; }
	
	float _cacheResolution;
	Format _format;
	float _duration;
	float _currentTimeIndex;
	List<TransformTime> _cache = new List<TransformTime>();
	
	[JsonConstructor]
	SequenceModel() {
		AssetType = AssetType.Sequence;
		// Seeds the resolution from the format field's default value before any settings are
		// applied.
		_cacheResolution = 1 / FramerateFromFormat(_format);
	}
	
	public SequenceModel(string name) : this() {
		Name = name;
		
		// The track list must exist before Format is set, because a format change can clear down
		// caches, and that walks TrackModelList.
		TrackModelList = new List<TrackModel>();
		
		Duration = PreferencesManager.Instance.ApplicationSettings.DefaultDuration;
		Format = PreferencesManager.Instance.ApplicationSettings.DefaultFormat;
		CacheResolution = 1 / FramerateFromFormat(Format);
		CurrentTimeIndex = 0f;
		IsLooping =  true;
		IsGridVisible = true;
		// Each new sequence starts with Position X, Position Y and Master tracks, added through
		// the command manager.
		AddTrack(DestinationDimension.Position, Axis.X);
		AddTrack(DestinationDimension.Position, Axis.Y);
		AddTrack(DestinationDimension.Master, Axis.None);
	}
	
	/// <summary>
	/// Clears every cache level, so any later read rebuilds from the recordings up.
	/// </summary>
	public void ClearDownCaches() {
		ClearCache();
		foreach (TrackModel trackModel in TrackModelList) {
			trackModel.ClearCache();
			foreach (ItemModel itemModel in trackModel.ItemModelList) {
				itemModel.ClearCache();
			}
		}
	}
	
	public TrackModel AddTrack(DestinationDimension destinationDimension, Axis axis) {
		TrackModel found = null;
		// The search keeps the last match, and a match is returned instead of adding a duplicate.
		foreach (TrackModel trackModel in TrackModelList) {
			if (trackModel.DestinationDimension == destinationDimension &&
				trackModel.DestinationAxis == axis) {
					found = trackModel;
				}
		}
		if (found == null) {
			string name = string.Empty;
			switch (destinationDimension) {
				case DestinationDimension.Position:
				name += "Position";
				break;
				case DestinationDimension.Rotation:
				name += "Rotation";
				break;
				case DestinationDimension.Scale:
				name += "Scale";
				break;
				case DestinationDimension.FieldOfView:
				name += "Field Of View";
				break;
				case DestinationDimension.Master:
				name += "Master";
				break;
				default:
				break;
			}
			// Field of view and Master tracks carry no axis suffix, so Rotation with Axis.Z is
			// named "Rotation Z" and Master is named just "Master".
			if (destinationDimension != DestinationDimension.FieldOfView &&
				destinationDimension != DestinationDimension.Master) {
					if (name != string.Empty) {
						name += " ";
					}
					switch (axis) {
						case Axis.X:
						name += "X";
						break;
						case Axis.Y:
						name += "Y";
						break;
						case Axis.Z:
						name += "Z";
						break;
						default:
						break;
					}
				}
				TrackModel newTrackModel = new TrackModel(name, destinationDimension, axis);
				
				CommandManager.Instance.ExecuteCommand(new AddTrack(this, newTrackModel));
				
				return newTrackModel;
			}
				return found;
			}
			
			/// <summary>
			/// Returns the tracks in a fixed order: position, rotation and scale, each as X, Y, Z,
			/// then field of view and Master. Only the first track for each pair is kept, and
			/// tracks with any other dimension and axis pairing, such as Position with Axis.None,
			/// are left out.
			/// </summary>
			public List<TrackModel> SortTrackList(List<TrackModel> unsortedTrackList) {
				List<TrackModel> orderedTrackList = new List<TrackModel>();
				
				TrackModel positionXTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Position, Axis.X);
				if (positionXTrackModel != null) {
					orderedTrackList.Add(positionXTrackModel);
				}
				
				TrackModel positionYTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Position, Axis.Y);
				if (positionYTrackModel != null) {
					orderedTrackList.Add(positionYTrackModel);
				}
				
				TrackModel positionZTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Position, Axis.Z);
				if (positionZTrackModel != null) {
					orderedTrackList.Add(positionZTrackModel);
				}
				
				TrackModel rotationXTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Rotation, Axis.X);
				if (rotationXTrackModel != null) {
					orderedTrackList.Add(rotationXTrackModel);
				}
				
				TrackModel rotationYTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Rotation, Axis.Y);
				if (rotationYTrackModel != null) {
					orderedTrackList.Add(rotationYTrackModel);
				}
				
				TrackModel rotationZTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Rotation, Axis.Z);
				if (rotationZTrackModel != null) {
					orderedTrackList.Add(rotationZTrackModel);
				}
				
				TrackModel scaleXTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Scale, Axis.X);
				if (scaleXTrackModel != null) {
					orderedTrackList.Add(scaleXTrackModel);
				}
				
				TrackModel scaleYTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Scale, Axis.Y);
				if (scaleYTrackModel != null) {
					orderedTrackList.Add(scaleYTrackModel);
				}
				
				TrackModel scaleZTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Scale, Axis.Z);
				if (scaleZTrackModel != null) {
					orderedTrackList.Add(scaleZTrackModel);
				}
				
				TrackModel fieldOfViewTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.FieldOfView, Axis.None);
				if (fieldOfViewTrackModel != null) {
					orderedTrackList.Add(fieldOfViewTrackModel);
				}
				
				TrackModel masterTrackModel = FindTrackModel(unsortedTrackList, DestinationDimension.Master, Axis.None);
				if (masterTrackModel != null) {
					orderedTrackList.Add(masterTrackModel);
				}
				
				return orderedTrackList;
			}
			
			TrackModel FindTrackModel(List<TrackModel> searchTrackList, DestinationDimension destinationDimension, Axis axis) {
				foreach (TrackModel trackModel in searchTrackList) {
					if (trackModel.DestinationDimension == destinationDimension &&
						trackModel.DestinationAxis == axis) {
							return trackModel;
						}
				}
				return null;
			}
			
			/// <summary>
			/// Compares by reference and returns null when no track holds the item.
			/// </summary>
			public TrackModel FindTrackModelOfItemModel(ItemModel itemModel) {
				foreach (TrackModel trackModel in TrackModelList) {
					foreach (ItemModel tryItemModel in trackModel.ItemModelList) {
						if (tryItemModel == itemModel) {
							return trackModel;
						}
					}
				}
				return null;
			}
			
			public void BuildCache() {
				_cache.Clear();
				
				// With no tracks the cache stays empty, so each read of Cache builds again.
				if (TrackModelList.Count > 0) {	
					float time = 0f;
					// Samples start at 0 and stop before Duration: Duration 1 with resolution 0.5
					// gives samples at 0 and 0.5. The resolution must be positive, or time never
					// reaches Duration.
					while (time < Duration) {
						TransformObject transformObject = Interpolate.GetTransformAtTime(this, time);
						_cache.Add(new TransformTime(transformObject, time));
						time += _cacheResolution;
					}
					
					TrackModel found = null;
					// If several Master tracks exist, the last one's modifiers are used.
					foreach (TrackModel trackModel in TrackModelList) {
						if (trackModel.DestinationDimension == DestinationDimension.Master) {
							found = trackModel;
						}
					}
					
					if (found != null) {
						List<ModifierModel> modifierModelList = found.ModifierModelList;
						
						if (modifierModelList.Count > 0) {
							
							for (int i = 0; i < modifierModelList.Count; i++) {
								ModifierModel modifierModel = modifierModelList[i];
								// Each modifier works on the previous one's output, so the order
								// of modifiers changes the result.
								_cache = modifierModel.Modify(_cache);
							}
						}
					}
				}
			}
			
			public void ClearCache() {
				_cache.Clear();
			}
	
	
	/// <summary>
	/// Gives frames per second for each format; the resolution is its reciprocal, so PAL gives 1/25
	/// = 0.04 between samples. Unknown and any unlisted format throw.
	/// </summary>
	static public float FramerateFromFormat(Format format) {
		switch (format) {
			case Format.PAL:
			return 25f;
			case Format.PALF:
			return 50f;
			case Format.NTSC:
			return 30f;
			case Format.NTSCF:
			return 60f;
			case Format.Film:
			return 24f;
			case Format.Show:
			return 48f;
			case Format.Unknown:
				default:
				throw new System.NotImplementedException();
			}
		}
		
		public delegate void SequenceModelEvent(object sender, EventArgs e);
		static public event SequenceModelEvent OnCurrentTimeIndexChanged;
		public void CurrentTimeIndexChanged() {
			if (OnCurrentTimeIndexChanged != null) {
				OnCurrentTimeIndexChanged(this, new EventArgs());
			}
		}
		static public event SequenceModelEvent OnTrackChanged;
		public void TrackChanged(TrackModel trackModel) {
			// Clears this sequence's cache and, when a track is given, that track's cache, then
			// tells listeners; a null ItemModel in the event marks a track-level change.
			ClearCache();
			
			if (trackModel != null) {
				trackModel.ClearCache();
			}
			
			if (OnTrackChanged != null) {
				SequenceEventArgs sequenceEventArgs = new SequenceEventArgs();
				sequenceEventArgs.SequenceModel = this;
				sequenceEventArgs.TrackModel = trackModel;
				sequenceEventArgs.ItemModel = null;
				OnTrackChanged(this, sequenceEventArgs);
			}
		}
		static public event SequenceModelEvent OnItemChanged;
		public void ItemChanged(ItemModel itemModel) {
			// The item must belong to one of this sequence's tracks, since a null track here makes
			// the ClearCache call below throw.
			TrackModel trackModel = FindTrackModelOfItemModel(itemModel);
			
			ClearCache();
			itemModel.ClearCache();
			trackModel.ClearCache();
			
			if (OnItemChanged != null) {
				SequenceEventArgs sequenceEventArgs = new SequenceEventArgs();
				sequenceEventArgs.SequenceModel = this;
				sequenceEventArgs.TrackModel = FindTrackModelOfItemModel(itemModel);
				sequenceEventArgs.ItemModel = itemModel;
				OnItemChanged(this, sequenceEventArgs);
			}
			
			// Listeners get OnItemChanged first, then OnTrackChanged for the item's track.
			TrackChanged(trackModel);
		}
		
		static public event SequenceModelEvent OnFormatChanged;
		public void FormatChanged() {
			// Goes through the CacheResolution setter, so caches clear only when the frame rate
			// actually changes.
			CacheResolution = 1 / FramerateFromFormat(_format);
			if (OnFormatChanged != null) {
				OnFormatChanged(this, new EventArgs());
			}
		}
	}
	
	/// <summary>
	/// Names what changed; any field a notifier does not concern is null.
	/// </summary>
	public class SequenceEventArgs : EventArgs {
		public SequenceModel SequenceModel;
		public TrackModel TrackModel;
		public ItemModel ItemModel;
	}
