/*
 * Calls the program's model classes directly to check track caches, rotation unwrapping, overlay
 * edits, modifiers and banking on the master track. Sequence boots the scene and adds a new
 * sequence through CommandManager, so later edits are undoable. Values builds a recording with one
 * sample per second. Cache and Modify flatten results to plain values for comparison. Edits either
 * go through commands or change the model directly and call TrackChanged.
 */
using UnityEngine;
using Xunit;

/// <summary>The model rules of tracks, overlays, modifiers and banking, through the program's own code.</summary>
public class ModelRuleTests
{
    static CommandManager Commands => CommandManager.Instance;

    /// <summary>
    /// The AddSequence command places the sequence in the current document, and Track looks up that
    /// sequence's tracks.
    /// </summary>
    static SequenceModel Sequence()
    {
        TestScene.Boot();
        SequenceModel sequence = new SequenceModel("Rules");
        Commands.ExecuteCommand(new AddSequence(ApplicationManager.Instance.CurrentDocument, sequence));
        return sequence;
    }

    static RecordingValue Values(params float[] values)
    {
        RecordingValue recording = new RecordingValue("Values");
        // Sample i is recorded at time i, so Values(0, 1, 2) holds value v at time v.
        for (int i = 0; i < values.Length; i++) recording.AddValue(values[i], i);
        return recording;
    }

    /// <summary>
    /// Single throws unless exactly one track has this dimension and axis.
    /// </summary>
    static TrackModel Track(SequenceModel sequence, DestinationDimension dimension, Axis axis) =>
        sequence.TrackModelList.Single(t => t.DestinationDimension == dimension && t.DestinationAxis == axis);

    /// <summary>
    /// The recording's first sample sits at start and the item is cut to [start, end]; for Add(...,
    /// 5, 9), the value at time t is t - 5, so 3 at 8.
    /// </summary>
    static ItemModel Add(SequenceModel sequence, TrackModel track, float start, float end) =>
        track.AddItem(sequence, Values(0, 1, 2, 3, 4, 5, 6, 7, 8, 9), SourceDimension.Value, Axis.None, start, start, end);

    static (float, float)[] Cache(TrackModel track) => track.Cache.Select(v => (v.Time, v.Value)).ToArray();

    /// <summary>
    /// Input value i gets time i, and only the modified values are returned.
    /// </summary>
    static float[] Modify(ModifierModel modifier, params float[] values) =>
        modifier.Modify(values.Select((v, i) => new ValueTime(v, i)).ToList()).Select(v => v.Value).ToArray();

    [Fact]
    public void TrackCachePlacesItemSamplesWithinTheirEditBoundsReversedBackwardsThenTheTrackModifiers()
    {
        SequenceModel sequence = Sequence();
        TrackModel track = Track(sequence, DestinationDimension.Position, Axis.X);
        // The recording starts at 1 but the item keeps only 2 to 4, so sample 0 at time 1 is cut
        // off and the cache begins at (2, 1).
        ItemModel first = track.AddItem(sequence, Values(0, 1, 2, 3), SourceDimension.Value, Axis.None, 1, 2, 4);
        ItemModel second = track.AddItem(sequence, Values(10, 20, 30), SourceDimension.Value, Axis.None, 5, 5, 7);
        // The track cache joins both items' samples in time order.
        Assert.Equal(new[] { (2f, 1f), (3f, 2f), (4f, 3f), (5f, 10f), (6f, 20f), (7f, 30f) }, Cache(track));

        ModifiedItem reversed = new ModifiedItem(track, second);
        // Reversing plays the item's samples backwards within its bounds (30, 20, 10 at 5, 6, 7),
        // and the multiplier of 2 then doubles the whole track to 60, 40, 20.
        reversed.New.IsReversed = true;
        Commands.ExecuteCommand(new ModifyItems(sequence, new List<ModifiedItem> { reversed }));
        Commands.ExecuteCommand(new AddModifier(sequence, track, new MultiplierModifierModel(2)));
        Assert.Equal(new[] { (2f, 2f), (3f, 4f), (4f, 6f), (5f, 60f), (6f, 40f), (7f, 20f) }, Cache(track));
        // Linear interpolation halfway between 60 and 40 gives 50, and the sequence position x
        // follows the track.
        Assert.Equal(50f, Interpolate.GetTrackAtTime(track, 5.5f));
        Assert.Equal(50f, Interpolate.GetPositionAtTime(sequence, 5.5f).x);
        // The item's own cache keeps its original order and values; reversal and track modifiers
        // show only in the track cache.
        Assert.Equal(new[] { 10f, 20f, 30f }, second.Cache.Select(v => v.Value));

        first.IsEnabled = false;
        sequence.TrackChanged(track);
        // After the first item is disabled and TrackChanged is called, the cache holds only the
        // second item's times.
        Assert.Equal(new[] { 5f, 6f, 7f }, track.Cache.Select(v => v.Time));
    }

    [Fact]
    public void RotationItemsOfWorldSpaceAndCameraRecordingsTurnOnPastTheZeroAngle()
    {
        RecordingWorldSpace body = new RecordingWorldSpace("Body");
        RecordingWorldSpaceCamera camera = new RecordingWorldSpaceCamera("Camera");
        // The angles cross zero between 350 and 10, and the unwrapped Y angle keeps climbing by 20
        // (350, 370, 390, 410) instead of jumping back.
        float[] angles = { 350, 10, 30, 50 };
        for (int i = 0; i < angles.Length; i++)
        {
            SerializableQuaternion rotation = Quaternion.Euler(0, angles[i], 0);
            body.AddTransform(Vector3.zero, rotation, Vector3.one, i);
            // The camera recording's lists are filled directly while the body uses AddTransform,
            // and both must give the same angles.
            camera.RotationList.Add(rotation);
            camera.TimeList.Add(i);
        }
        foreach (RecordingModel recording in new RecordingModel[] { body, camera })
        {
            ItemModel item = new ItemModel(recording, SourceDimension.Rotation3D, Axis.Y);
            // Rounding to two decimals absorbs the error of converting quaternions back to angles.
            Assert.Equal(new[] { 350f, 370f, 390f, 410f }, item.Cache.Select(v => MathF.Round(v.Value, 2)));
        }
    }

    [Fact]
    public void OverlayItemTrimsRemovesAndSplitsWhatItMeetsAsOneUndoableStep()
    {
        SequenceModel sequence = Sequence();
        TrackModel track = Track(sequence, DestinationDimension.Position, Axis.X);
        ItemModel a = Add(sequence, track, 0, 2), b = Add(sequence, track, 3, 4), c = Add(sequence, track, 5, 9);
        RecordingValue dropped = Values(0, 1, 2, 3, 4);

        // A window of 1.5 to 5.5 trims a to end at 1.5, removes b (3 to 4) entirely and trims c to
        // start at 5.5.
        track.OverlayItem(sequence, dropped, SourceDimension.Value, Axis.None, 1.5f, 1.5f, 5.5f);
        Assert.Equal(new[] { (0f, 1.5f), (1.5f, 5.5f), (5.5f, 9f) }, track.ItemModelList.Select(i => (i.EditStartTime, i.EditEndTime)));
        Assert.Same(a, track.ItemModelList[0]);
        Assert.Same(dropped, track.ItemModelList[1].SourceRecording);
        Assert.Same(c, track.ItemModelList[2]);

        // One Undo restores the original three item objects and their bounds, so the overlay is a
        // single history step.
        Commands.Undo();
        Assert.Equal(new[] { a, b, c }, track.ItemModelList);
        Assert.Equal(new[] { (0f, 2f), (3f, 4f), (5f, 9f) }, track.ItemModelList.Select(i => (i.EditStartTime, i.EditEndTime)));

        // A window of 6 to 7 inside c splits it into c itself (5 to 6), the dropped item (6 to 7)
        // and a new item (7 to 9).
        track.OverlayItem(sequence, dropped, SourceDimension.Value, Axis.None, 6, 6, 7);
        Assert.Equal(new[] { (0f, 2f), (3f, 4f), (5f, 6f), (6f, 7f), (7f, 9f) }, track.ItemModelList.Select(i => (i.EditStartTime, i.EditEndTime)));
        ItemModel secondPart = track.ItemModelList[4];
        Assert.NotSame(c, secondPart);
        Assert.Same(c.SourceRecording, secondPart.SourceRecording);
        Assert.Equal(c.SourceStartTime, secondPart.SourceStartTime);
        // At 6.5 the dropped item, placed at 6, gives 0.5; at 8 the second part keeps c's source
        // start, so it gives 8 - 5 = 3.
        Assert.Equal((0.5f, 3f), (Interpolate.GetTrackAtTime(track, 6.5f), Interpolate.GetTrackAtTime(track, 8f)));
        Commands.Undo();
        Assert.Equal(new[] { a, b, c }, track.ItemModelList);
        // Undo removes the split pieces and restores c's end at 9.
        Assert.Equal(9f, c.EditEndTime);
    }

    [Fact]
    public void ModifiersChangeValuesOnlyWhenEnabledAndAPropertyChangeApplies()
    {
        // Invert mirrors each value around the pivot as 2·pivot - v, so with pivot 1, 0 becomes 2
        // and 3 becomes -1.
        Assert.Equal(new[] { 2f, -1f }, Modify(new InvertModifierModel(1), 0, 3));
        Assert.Equal(new[] { -1f, 0f, 1f }, Modify(new ClampModifierModel(true, -1, true, 1), -2, 0, 2));
        // Each flag enables one bound, so with the minimum off, -2 passes through.
        Assert.Equal(new[] { -2f, 0f, 1f }, Modify(new ClampModifierModel(false, -1, true, 1), -2, 0, 2));
        Assert.Equal(new[] { -1f, 0f, 2f }, Modify(new ClampModifierModel(true, -1, false, 1), -2, 0, 2));
        Assert.Equal(new[] { -6f, 3f }, Modify(new MultiplierModifierModel(3), -2, 1));
        // Inputs 0, 4, 4 give 0, 2, 3: each output is halfway between the previous output and the
        // input (0 + 0.5·4 = 2, then 2 + 0.5·2 = 3).
        Assert.Equal(new[] { 0f, 2f, 3f }, Modify(new SmoothModifierModel(0.5f), 0, 4, 4));
        ModifierModel off = new MultiplierModifierModel(3);
        // SetProperty returns the changed list and the assignment applies it; a disabled modifier
        // returns the very same input list.
        off.PropertyList = off.SetProperty("IsEnabled", false);
        List<ValueTime> input = new List<ValueTime> { new ValueTime(1, 0) };
        Assert.Same(input, off.Modify(input));

        SequenceModel sequence = Sequence();
        TrackModel track = Track(sequence, DestinationDimension.Position, Axis.Y);
        ItemModel item = Add(sequence, track, 0, 9);
        InvertModifierModel invert = new InvertModifierModel(1);
        Commands.ExecuteCommand(new AddModifier(sequence, item, invert));
        Assert.Equal(-1f, Interpolate.GetTrackAtTime(track, 3));

        // SetProperty alone leaves Pivot at 1; the new value takes effect only when the
        // ModifyModifier command runs.
        List<ModifierProperty> changed = invert.SetProperty("Pivot", 5f);
        Assert.Equal(1f, invert.GetFloatProperty("Pivot"));
        Commands.ExecuteCommand(new ModifyModifier(sequence, item, invert, changed));
        Assert.Equal(5f, invert.GetFloatProperty("Pivot"));
        // With pivot 5 the value 3 becomes 2·5 - 3 = 7, where pivot 1 gave 2 - 3 = -1.
        Assert.Equal(7f, Interpolate.GetTrackAtTime(track, 3));
        Assert.Equal(7f, Interpolate.GetSequenceAtTime(sequence, 3).Position.y, 4);
    }

    [Fact]
    public void BankingOnTheMasterTrackRollsATurningPathByBankingOverAHundred()
    {
        SequenceModel sequence = Sequence();
        TrackModel master = Track(sequence, DestinationDimension.Master, Axis.None);
        TrackModel x = Track(sequence, DestinationDimension.Position, Axis.X);
        // Banking is refused on a position track, while smoothing is accepted there.
        Assert.True(x.IsModifierModelSupported(typeof(SmoothModifierModel)));
        Assert.False(x.IsModifierModelSupported(typeof(BankingModifierModel)));

        // A left (anticlockwise) half circle in 2 s, then a straight line.
        RecordingPosition path = new RecordingPosition("Path");
        // 121 points on the unit circle from angle 0 to π at 60 samples per second take 2 s, then
        // a straight line heads left along x from -1 for another 2 s.
        for (int i = 0; i <= 120; i++)
            path.AddPosition(new Vector2(MathF.Cos(i * MathF.PI / 120), MathF.Sin(i * MathF.PI / 120)), i / 60f);
        for (int i = 1; i <= 120; i++) path.AddPosition(new Vector2(-1 - i / 60f, 0), 2 + i / 60f);
        x.AddItem(sequence, path, SourceDimension.Position2D, Axis.X);
        Track(sequence, DestinationDimension.Position, Axis.Y).AddItem(sequence, path, SourceDimension.Position2D, Axis.Y);
        // Before banking is added, every cached transform has zero roll.
        Assert.All(sequence.Cache, t => Assert.Equal(0f, t.Transform.Rotation.z));

        BankingModifierModel banking = new BankingModifierModel(50);
        Commands.ExecuteCommand(new AddModifier(sequence, master, banking));
        float Roll(float time) => Interpolate.GetSequenceAtTime(sequence, time).Rotation.z;
        float half = Roll(1);
        // One second into the left turn the roll is positive, and at 3 s on the straight line it
        // is about zero.
        Assert.True(half > 1, "turning left rolls left: " + half);
        Assert.Equal(0f, Roll(3), 2);

        Commands.ExecuteCommand(new ModifyModifier(sequence, master, banking, banking.SetProperty("Banking", 100f)));
        // Banking 100 doubles the roll that Banking 50 gave at 1 s, and Banking 0 removes it.
        Assert.Equal(2 * half, Roll(1), 3);
        Commands.ExecuteCommand(new ModifyModifier(sequence, master, banking, banking.SetProperty("Banking", 0f)));
        Assert.Equal(0f, Roll(1));
    }
}
