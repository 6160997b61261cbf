/// <summary>
/// Records one item on one track together with two snapshots of its timing and source settings, Old
/// and New, each built from the same ItemModel so they start equal. The two-argument constructor
/// does this work; the other two chain to it and then also set either SequenceItem or
/// SequenceDropItem, leaving the other null.
/// </summary>
public class ModifiedItem
{
    public TrackModel TrackModel;
    public ItemModel ItemModel;
    public SequenceItem SequenceItem;
    public SequenceDropItem SequenceDropItem;

    public ModifiedItemProperties Old;
    public ModifiedItemProperties New;

    public ModifiedItem(TrackModel trackModel, ItemModel itemModel)
    {
        TrackModel = trackModel;
        ItemModel = itemModel;

        // Two separate objects, so assigning to a field of New leaves Old holding the values read
        // here.
        this.Old = new ModifiedItemProperties(itemModel);
        this.New = new ModifiedItemProperties(itemModel);
    }

    public ModifiedItem(TrackModel trackModel, ItemModel itemModel, SequenceItem sequenceItem) : this(trackModel, itemModel)
    {
        SequenceItem = sequenceItem;
    }

    public ModifiedItem(TrackModel trackModel, ItemModel itemModel, SequenceDropItem sequenceDropItem) : this(trackModel, itemModel)
    {
        SequenceDropItem = sequenceDropItem;
    }
}

public class ModifiedItemProperties
{
    public float SourceStartTime;
    public float SourceEndTime;
    public float EditStartTime;
    public float EditEndTime;
    public float LengthMultiplier;
    public bool IsReversed;
    public SourceDimension SourceDimension;
    public Axis RecordingAxis;

    public ModifiedItemProperties(ItemModel itemModel)
    {
        SourceStartTime = itemModel.SourceStartTime;
        SourceEndTime = itemModel.SourceEndTime;
        EditStartTime = itemModel.EditStartTime;
        EditEndTime = itemModel.EditEndTime;
        LengthMultiplier = itemModel.LengthMultiplier;
        IsReversed = itemModel.IsReversed;
        SourceDimension = itemModel.SourceDimension;
        RecordingAxis = itemModel.RecordingAxis;
    }
}
