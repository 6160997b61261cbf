/*
 * Drives the app through Player scripts to add, edit, disable, delete, undo and reset modifiers on
 * an item, a track and the Master track. Each test boots a fresh sequence through Boot, keeps
 * references to the model objects it will watch, then runs UI commands and reads both row dumps
 * and model values. A modifier's effect is checked by sampling the item, track and sequence before
 * any modifier exists. Those baselines are then transformed, for example scaled with Times or
 * clamped, and compared with fresh samples through Near.
 */
using Xunit;
using static TestScene;

/// <summary>Job 12: modifiers on items and tracks, added from the new-modifier dropdown and edited through their rows.</summary>
public class ModifierJobTests
{
    /// <summary>
    /// RowList is the scroll view content holding one row per modifier. Rows adds the trailing
    /// slash so a row's child path can be appended, as in Rows + "MultiplierModifier(Clone)/Value -
    /// InputField".
    /// </summary>
    const string RowList = "Canvas/Lower/ModifierManager/List/Modifiers - ScrollView/Viewport/Content", Rows = RowList + "/";
    /// <summary>
    /// The trailing space lets the option name follow directly, so NewModifier + "Clamp" chooses
    /// Clamp from the dropdown.
    /// </summary>
    const string NewModifier = "choose \"Canvas/Lower/ModifierManager/New Modifier - Dropdown\" ";

    /// <summary>An active new sequence (Position X, Position Y, Master) with a Circle recording at 0 s on Position X and Y.</summary>
    static SequenceModel Boot()
    {
        SequenceModel sequence = OpenNewSequence();
        // The dropdown makes a circle recording asset, and the two drags drop it onto the first
        // and second tracks at the same x, the track's 0 s point.
        Player.Run("choose \"Canvas/Upper/Asset Panel/Asset Toolbar/New Shape - Dropdown\" Circle\n"
            + "drag \"" + AssetsContent + "RecordingAsset(Clone)\" 1700 900 \"" + TracksContent + "Track#1\" 240 286\n"
            + "drag \"" + AssetsContent + "RecordingAsset(Clone)\" 1700 900 \"" + TracksContent + "Track#2\" 240 246");
        return sequence;
    }

    /// <summary>
    /// Takes the item's first 40 samples by index, so arrays from before and after an edit always
    /// have the same length and line up in Near.
    /// </summary>
    static float[] ItemValues(ItemModel item) { return Enumerable.Range(0, 40).Select(i => Interpolate.GetSampleValueByIndex(item, i)).ToArray(); }
    /// <summary>
    /// Samples the track every 0.5 s for 20 points, from 0 to 9.5 s.
    /// </summary>
    static float[] TrackValues(TrackModel track) { return Enumerable.Range(0, 20).Select(i => Interpolate.GetTrackAtTime(track, i * 0.5f)).ToArray(); }
    /// <summary>
    /// Uses the same 0.5 s grid as TrackValues but keeps only Position.x of the whole sequence's
    /// result, so an item modifier is seen through every level.
    /// </summary>
    static float[] SequenceX(SequenceModel seq) { return Enumerable.Range(0, 20).Select(i => Interpolate.GetSequenceAtTime(seq, i * 0.5f).Position.x).ToArray(); }
    /// <summary>
    /// Builds the expected samples for a multiplier: Times({1, -0.5}, -3) gives {-3, 1.5}.
    /// </summary>
    static float[] Times(float[] values, float factor) { return values.Select(v => v * factor).ToArray(); }

    static void Near(float[] expected, float[] actual)
    {
        // The length check comes first, so a shorter array fails here instead of being compared
        // only over its own length.
        Assert.Equal(expected.Length, actual.Length);
        // Uses an absolute tolerance of 1e-4 per sample, and the message names the index and both
        // values of the first sample that differs.
        for (int i = 0; i < expected.Length; i++) Assert.True(Math.Abs(expected[i] - actual[i]) < 1e-4, i + ": " + expected[i] + " vs " + actual[i]);
    }

    [Fact]
    public void ModifierAddedToAnItemIsEditedThroughItsRowAndDeleted()
    {
        SequenceModel seq = Boot();
        TrackModel track = seq.TrackModelList[0];
        ItemModel item = track.ItemModelList[0];
        // Baselines taken before any modifier exists; every later expectation is derived from
        // these arrays.
        float[] item0 = ItemValues(item), track0 = TrackValues(track), seq0 = SequenceX(seq);

        // Clicking the item selects it, so the new modifier goes to the item. The first dump is
        // taken before anything is added, so it shows the dropdown's options for an item.
        string dump = Player.Run("click \"" + TracksContent + "Track#1/Content/Item\"\ndump Canvas/Lower/ModifierManager\n" + NewModifier + "Multiplier\n"
            + "type \"" + Rows + "MultiplierModifier(Clone)/Value - InputField\" 2\ndump " + RowList);
        Assert.Contains("New Modifier - Dropdown [dropdown *Invert* | Clamp | Multiplier | Smooth]", dump);
        // Typing 2 into the field also moves the row's slider, whose range is -10 to 10.
        Assert.Contains("Value - Slider [slider 2 of -10..10]", dump);
        ModifierModel multiplier = Assert.Single(item.ModifierModelList);
        // The modifier belongs only to the item; the track's own list stays empty.
        Assert.Empty(track.ModifierModelList);
        Assert.Equal(2f, multiplier.GetFloatProperty("Multiplier"));
        // A multiplier of 2 doubles the item's samples, and the same doubling shows up on the
        // track and on the sequence's x.
        Near(Times(item0, 2), ItemValues(item));
        Near(Times(track0, 2), TrackValues(track));
        Near(Times(seq0, 2), SequenceX(seq));

        // The slider writes when it is released; the field follows.
        dump = Player.Run("slide \"" + Rows + "MultiplierModifier(Clone)/Value - Slider\" -3\ndump " + RowList);
        Assert.Contains("Value - InputField [field \"-3\"]", dump);
        // The sequence follows the slider's value: each baseline sample multiplied by -3.
        Near(Times(seq0, -3), SequenceX(seq));

        Player.Run("click \"" + Rows + "MultiplierModifier(Clone)/Enabled - Toggle\"");
        // Disabling keeps the -3 in the model but removes its effect, so the sequence equals the
        // baseline. Toggling again brings the -3 scaling back.
        Assert.False(multiplier.GetBoolProperty("IsEnabled"));
        Near(seq0, SequenceX(seq));
        Player.Run("click \"" + Rows + "MultiplierModifier(Clone)/Enabled - Toggle\"");
        Near(Times(seq0, -3), SequenceX(seq));

        dump = Player.Run("click \"" + Rows + "MultiplierModifier(Clone)/Delete - Button\"\ndump " + RowList);
        // After Delete the row is gone from the list and the samples return to the baseline.
        Assert.DoesNotContain("MultiplierModifier", dump);
        Assert.Empty(item.ModifierModelList);
        Near(item0, ItemValues(item));
        Near(seq0, SequenceX(seq));

        // Undoing the delete puts the modifier back on the item, not on its track.
        Player.Run("key ctrl+z");
        // Assert.Same requires undo to restore the very same ModifierModel instance, so the held
        // reference still sees later edits such as the reset below.
        Assert.Same(multiplier, Assert.Single(item.ModifierModelList));
        Assert.Empty(track.ModifierModelList);
        Near(Times(seq0, -3), SequenceX(seq));

        // Reset from the row's menu puts back the neutral 1.
        Player.Run("click \"" + Rows + "MultiplierModifier(Clone)\" right\nclick \"ContextualMenu/Panel/ContextualMenuItem(Clone)#1\"");
        // The first context menu entry is checked as Reset by its result: the value returns to the
        // neutral 1 and the sequence returns to the baseline.
        Assert.Equal(1f, multiplier.GetFloatProperty("Multiplier"));
        Near(seq0, SequenceX(seq));
    }

    [Fact]
    public void TracksOfferTheItemTypesAndTheMasterTrackOffersBankingOnly()
    {
        SequenceModel seq = Boot();
        TrackModel track = seq.TrackModelList[0];
        float[] track0 = TrackValues(track);

        // Selecting a track title targets the track itself. Max is set to 0.5 and the Min toggle
        // is switched off, leaving only an upper limit.
        string dump = Player.Run("click \"" + TitlesContent + "Title#1\"\ndump Canvas/Lower/ModifierManager\n" + NewModifier + "Clamp\n"
            + "type \"" + Rows + "ClampModifier(Clone)/Max - InputField\" 0.5\nclick \"" + Rows + "ClampModifier(Clone)/Min - Toggle\"\ndump " + RowList);
        Assert.Contains("New Modifier - Dropdown [dropdown *Invert* | Clamp | Multiplier | Smooth]", dump);
        Assert.Contains("Min - Toggle [off]", dump);
        Assert.Contains("Max - InputField [field \"0.5\"]", dump);
        // With only Max on, each sample becomes min(baseline, 0.5). The following check confirms
        // that values below -1 pass through unclamped.
        Near(track0.Select(v => Math.Min(v, 0.5f)).ToArray(), TrackValues(track));
        Assert.Contains(TrackValues(track), v => v < -1);

        // Reset: both limits on at -10 and 10.
        dump = Player.Run("click \"" + Rows + "ClampModifier(Clone)/Reset - Button\"\ndump " + RowList);
        Assert.Contains("Min - Toggle [on]", dump);
        Assert.Contains("Min - InputField [field \"-10\"]", dump);
        Assert.Contains("Max - InputField [field \"10\"]", dump);
        // The reset limits of -10 and 10 lie outside the sampled values, so the track equals its
        // baseline again.
        Near(track0, TrackValues(track));

        // A new click on another title more than a double-click time later selects the Master track.
        float[] roll0 = Enumerable.Range(0, 20).Select(i => Interpolate.GetSequenceAtTime(seq, i * 0.5f).Rotation.z).ToArray();
        dump = Player.Run("wait 0.6\nclick \"" + TitlesContent + "Title#3\"\ndump Canvas/Lower/ModifierManager\n" + NewModifier + "Banking\n"
            + "type \"" + Rows + "BankingModifier(Clone)/Value - InputField\" 50");
        // The Master track's dropdown offers a single option, Banking.
        Assert.Contains("New Modifier - Dropdown [dropdown *Banking*]", dump);
        TrackModel master = seq.TrackModelList.Single(t => t.DestinationDimension == DestinationDimension.Master);
        Assert.Equal(50f, Assert.Single(master.ModifierModelList).GetFloatProperty("Banking"));
        Player.Log.Clear();
        // Typing an empty string leaves the field showing 50 and the model keeping 50, without
        // logging an exception.
        Assert.Contains("Value - InputField [field \"50\"]", Player.Run("type \"" + Rows + "BankingModifier(Clone)/Value - InputField\" \"\"\ndump " + RowList));
        Assert.Equal(50f, master.ModifierModelList[0].GetFloatProperty("Banking"));
        Assert.DoesNotContain(Player.Log, l => l.Contains("Exception"));
        // Before banking, every sampled roll is zero, which makes the bank angle measurable from
        // the later samples.
        Assert.All(roll0, r => Assert.Equal(0f, r));
        // The circle turns left all the way, so it banks into the turn.
        Assert.All(Enumerable.Range(1, 18).Select(i => Interpolate.GetSequenceAtTime(seq, i * 0.5f).Rotation.z), r => Assert.InRange(r, 1f, 10f));

        // A new document shows no track of the old one, so nothing is offered to add to.
        Assert.DoesNotContain("New Modifier - Dropdown", Player.Run("key ctrl+n\nframes 2\ndump Canvas/Lower/ModifierManager"));
    }

    [Fact]
    public void EmptyOrNonNumericFieldKeepsTheValueAndUndoRestoresARowEdit()
    {
        SequenceModel seq = Boot();
        ItemModel item = seq.TrackModelList[0].ItemModelList[0];
        Player.Run("click \"" + TracksContent + "Track#1/Content/Item\"\n" + NewModifier + "Multiplier\n" + NewModifier + "Clamp\n"
            + "type \"" + Rows + "MultiplierModifier(Clone)/Value - InputField\" 2");
        ModifierModel multiplier = item.ModifierModelList[0], clamp = item.ModifierModelList[1];
        Player.Log.Clear();

        string dump = Player.Run("type \"" + Rows + "MultiplierModifier(Clone)/Value - InputField\" \"\"\n"
            + "type \"" + Rows + "MultiplierModifier(Clone)/Value - InputField\" abc\n"
            + "type \"" + Rows + "ClampModifier(Clone)/Min - InputField\" \"\"\ndump " + RowList);
        Assert.Equal(2f, multiplier.GetFloatProperty("Multiplier"));
        Assert.Equal(-1f, clamp.GetFloatProperty("MinClamp"));
        // The rows show the kept values again.
        Assert.Contains("Value - Slider [slider 2 of -10..10]", dump);
        Assert.Contains("Value - InputField [field \"2\"]", dump);
        Assert.Contains("Min - InputField [field \"-1\"]", dump);
        Assert.DoesNotContain(Player.Log, l => l.Contains("Exception") || l.StartsWith("Error: input"));

        // The failed edits made no command: undo takes back the last real edit, redo makes it again.
        dump = Player.Run("key ctrl+z\ndump " + RowList);
        Assert.Equal(1f, multiplier.GetFloatProperty("Multiplier"));
        Assert.Contains("Value - InputField [field \"1\"]", dump);
        Player.Run("key ctrl+shift+z");
        Assert.Equal(2f, multiplier.GetFloatProperty("Multiplier"));
    }
}
