/*
 * Drives the sequence settings window through scripted Player commands and checks the active
 * sequence after each action. It opens the window, saves, applies a new name, duration and format,
 * undoes them, cancels twice, and finally applies a bad duration. Each step starts from the state
 * the previous one left, so their order matters.
 */
using Xunit;

/// <summary>Job 11: sequence settings (name, duration, format) through the settings window.</summary>
public class SequenceSettingsJobTests
{
    const string Row = TestScene.AssetsContent + "SequenceAsset(Clone)";
    const string Window = "Canvas/Sequence Settings/";
    /// <summary>
    /// Right-clicks the sequence row and picks menu item #3, which later steps expect to reopen the
    /// settings window.
    /// </summary>
    const string Properties = "click \"" + Row + "\" right\nframes 2\nclick \"ContextualMenu/Panel/ContextualMenuItem(Clone)#3\"\nframes 2\n";

    [Fact]
    public void ApplyChangesNameDurationAndFormatUndoRestoresCancelAndEscapeChangeNothing()
    {
        SequenceModel sequence = TestScene.OpenNewSequence();
        Assert.NotNull(sequence);

        string dump = Player.Run("click Canvas/Lower/Timeline/SequenceManager/Header/Settings - Button\nframes 2\ndump " + Window.TrimEnd('/'));
        Assert.Contains("Name - InputField [field \"Sequence 1\"]", dump);
        Assert.Contains("Duration - InputField [field \"10\"]", dump);
        Assert.Contains("*NTSC (30fps)*", dump);
        // At 30 fps the cache samples are 1/30 s apart, so the second entry sits near 0.0333.
        Assert.Equal(1 / 30f, sequence.Cache[1].Time);
        // Saving clears the dirty flag, so the later IsDirty check shows that applying the
        // settings marks the document dirty.
        Player.Run("key ctrl+s\n" + Path.Combine(UnityEngine.Application.persistentDataPath, "settings.act"));
        Assert.False(TestScene.Document.IsDirty);
        dump = Player.Run("type " + Window + "Name - InputField Flight\ntype " + Window + "Duration - InputField 4.5\n" +
            "choose " + Window + "Format - Dropdown PAL (25fps)\nclick " + Window + "Right - Button\nframes 2\ndump Canvas");
        Assert.Equal(("Flight", 4.5f, Format.PAL), (sequence.Name, sequence.Duration, sequence.Format));
        // PAL at 25 fps gives a step of 1/25 = 0.04 s, and the last sample lands within one step
        // below 4.5.
        Assert.Equal(0.04f, sequence.CacheResolution, 5);
        Assert.Equal(0.04f, sequence.Cache[1].Time);
        Assert.InRange(sequence.Cache.Last().Time, 4.45f, 4.5f);
        Assert.True(TestScene.Document.IsDirty);
        Assert.Contains("Sequence Settings [hidden]", dump);
        Assert.Contains("Name [field \"Flight\"]", dump);
        Assert.Contains("Format \"PAL\"", dump);

        // A single undo reverts the name, duration and format together, along with the cache
        // timing.
        Player.Run("key ctrl+z\nframes 2");
        Assert.Equal(("Sequence 1", 10f, Format.NTSC), (sequence.Name, sequence.Duration, sequence.Format));
        Assert.Equal(1 / 30f, sequence.CacheResolution, 5);
        Assert.Equal(1 / 30f, sequence.Cache[1].Time);
        Assert.InRange(sequence.Cache.Last().Time, 9.96f, 10f);

        // The middle button closes the window and discards the typed name.
        Player.Run(Properties + "type " + Window + "Name - InputField Nope\nclick " + Window + "Middle - Button\nframes 2");
        Player.Run(Properties + "type " + Window + "Duration - InputField 2\nkey escape\nframes 2");
        Assert.Equal(("Sequence 1", 10f), (sequence.Name, sequence.Duration));
        Assert.Contains("Sequence Settings [hidden]", Player.Run("dump Canvas"));

        // Mistake: a duration that is not a number keeps the duration; Enter applies the rest.
        Player.Run(Properties + "type " + Window + "Name - InputField Named\ntype " + Window + "Duration - InputField abc\nkey return\nframes 2");
        // "abc" does not parse, so the duration stays 10 while the name still applies.
        Assert.Equal(("Named", 10f), (sequence.Name, sequence.Duration));
    }
}
