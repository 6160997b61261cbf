using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// One destination dimension and axis of a sequence, holding items placed in time and the
/// modifiers applied to their combined samples.
/// </summary>
[Serializable]
public class TrackModel {
	
	public string Name { get; set; }
	[JsonConverter(typeof(StringEnumConverter))]
	public DestinationDimension DestinationDimension { get; set; }
	[JsonConverter(typeof(StringEnumConverter))]
	public Axis DestinationAxis { get; set; }
	public List<ItemModel> ItemModelList { get; set; }
	public List<ModifierModel> ModifierModelList { get; set; }
	[JsonIgnore]
	public List<ValueTime> Cache {
		get {
			if (_cache.Count == 0) {
				BuildCache();
			}
			return _cache;
		}
	}
	
	List<ValueTime> _cache = new List<ValueTime>();
	
	[JsonConstructor]
	TrackModel() {
		
	}
	
	public TrackModel(string name, DestinationDimension destinationDimension, Axis destinationAxis) {
		Name = name;
		DestinationDimension = destinationDimension;
		DestinationAxis = destinationAxis;
		ItemModelList = new List<ItemModel>();
		ModifierModelList = new List<ModifierModel>();
	}
	
	/// <summary>
	/// Places the samples of each enabled item, in start order, at SourceStartTime plus their
	/// offset into the item's cache, keeping those between EditStartTime and EditEndTime; then the
	/// track's modifiers run in list order.
	/// </summary>
	public void BuildCache() {
		_cache.Clear();
		
		foreach (ItemModel itemModel in ItemModelList.Where(x => x.IsEnabled).OrderBy(x => x.EditStartTime)) {
			List<ValueTime> itemCache = itemModel.Cache;
			for (int i = 0; i < itemCache.Count; i++) {
				float time = itemModel.SourceStartTime + (itemCache[i].Time - itemCache[0].Time);
				if (time >= itemModel.EditStartTime && time <= itemModel.EditEndTime) {
					// Read by index so a reversed item plays backwards.
					_cache.Add(new ValueTime(Interpolate.GetSampleValueByIndex(itemModel, i), time));
				}
			}
		}
		
		for (int i = 0; i < ModifierModelList.Count; i++) {
			_cache = ModifierModelList[i].Modify(_cache);
		}
	}
	
	public void ClearCache() {
		_cache.Clear();
	}
	
	/// <summary>
	/// A track takes the modifiers an item takes.
	/// </summary>
	public bool IsModifierModelSupported(Type type) {
		List<Type> supportedModifierModelTypes = new List<Type> {
			typeof(ClampModifierModel),
			typeof(InvertModifierModel),
			typeof(MultiplierModifierModel),
			typeof(SmoothModifierModel)
		};
		return supportedModifierModelTypes.Contains(type);
	}
	
	public ItemModel AddItem(SequenceModel sequenceModel, RecordingModel recordingModel, SourceDimension sourceDimension, Axis axis) {
		ItemModel itemModel = new ItemModel(recordingModel, sourceDimension, axis);
		CommandManager.Instance.ExecuteCommand(new AddItem(sequenceModel, this, itemModel));
		return itemModel;
	}
	
	public ItemModel AddItem(SequenceModel sequenceModel, RecordingModel recordingModel, SourceDimension sourceDimension, Axis axis, float sourceStartTime, float editStartTime, float editEndTime) {
		ItemModel itemModel = new ItemModel(recordingModel, sourceDimension, axis, sourceStartTime, editStartTime, editEndTime);
		CommandManager.Instance.ExecuteCommand(new AddItem(sequenceModel, this, itemModel));
		return itemModel;
	}
	
	/// <summary>
	/// Drops a new item over the track in one undoable step: items whose start it covers now start
	/// at its end, items whose end it covers end at its start, items it covers are removed and an
	/// item it lies inside is split around it.
	/// </summary>
	public void OverlayItem(SequenceModel sequenceModel, RecordingModel recordingModel, SourceDimension sourceDimension, Axis axis, float sourceStartTime, float editStartTime, float editEndTime) {
		ItemModel newItemModel = new ItemModel(recordingModel, sourceDimension, axis, sourceStartTime, editStartTime, editEndTime);
		
		List<Command> commandList = new List<Command>();
		List<ModifiedItem> modifiedItemList = new List<ModifiedItem>();
		List<ItemModel> removedItemList = new List<ItemModel>();
		
		foreach (ItemModel itemModel in ItemModelList) {
			ModifiedItem modifiedItem = new ModifiedItem(this, itemModel);
			switch (SequenceManager.Instance.CheckForOverlay(newItemModel, itemModel)) {
				case OverlayType.Start:
				modifiedItem.New.EditStartTime = editEndTime;
				modifiedItemList.Add(modifiedItem);
				break;
				case OverlayType.End:
				modifiedItem.New.EditEndTime = editStartTime;
				modifiedItemList.Add(modifiedItem);
				break;
				case OverlayType.Cover:
				removedItemList.Add(itemModel);
				break;
				case OverlayType.Split:
				ItemModel secondItemModel = itemModel.Clone();
				secondItemModel.EditStartTime = editEndTime;
				modifiedItem.New.EditEndTime = editStartTime;
				modifiedItemList.Add(modifiedItem);
				commandList.Add(new AddItem(sequenceModel, this, secondItemModel));
				break;
				default:
				break;
			}
		}
		
		if (modifiedItemList.Count > 0) {
			commandList.Insert(0, new ModifyItems(sequenceModel, modifiedItemList));
		}
		if (removedItemList.Count > 0) {
			commandList.Add(new RemoveItems(sequenceModel, removedItemList));
		}
		commandList.Add(new AddItem(sequenceModel, this, newItemModel));
		
		CommandManager.Instance.ExecuteCommand(new MultiCommand(commandList));
	}
}
