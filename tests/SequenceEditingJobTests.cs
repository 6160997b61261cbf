using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static System.FormattableString;
using static TestScene;

/// <summary>Job 10: sequence editing on the active sequence through the timeline (1200 px from x 240, 10 s: 120 px/s).</summary>
public class SequenceEditingJobTests
{
    const string Tracks = TracksContent + "Track#", Titles = TitlesContent + "Title#";
    const string Tools = "Canvas/Lower/Timeline/SequenceManager/Header/Tools/";
    const string Menu = "ContextualMenu/Panel/ContextualMenuItem(Clone)#";
    static readonly string Csv = Path.Combine(AppContext.BaseDirectory, "Data", "test.csv");

    /// <summary>Boots, makes a new sequence active and imports the CSV files (test.csv: 2 s of 2D positions).</summary>
    static SequenceModel Open(params string[] csvFiles)
    {
        SequenceModel sequence = OpenNewSequence();
        Player.Run(string.Concat(csvFiles.Select(csv => "click \"Canvas/Upper/Asset Panel/Asset Toolbar/Import - Button\"\n" + csv + "\nframes 2\n")));
        return sequence;
    }

    static float X(float seconds) { return 240 + seconds * 120; }

    static string Item(int track, int item) { return Tracks + track + "/Content/Item#" + item; }

    /// <summary>Drags the recording row named name onto track at the time seconds.</summary>
    static string Drop(string name, int track, float seconds)
    {
        int row = 1;
        while (Player.Resolve(AssetsContent + "RecordingAsset(Clone)#" + row).GetComponent<RecordingAsset>().AssetModel.Name != name) row++;
        return Invariant($"drag \"{AssetsContent}RecordingAsset(Clone)#{row}\" 1700 980 \"{Tracks}{track}\" {X(seconds)} 286\n");
    }

    static string Edit(TrackModel track)
    {
        return string.Join(" ", track.ItemModelList.Select(i => Invariant($"{i.EditStartTime:0.###}-{i.EditEndTime:0.###}")));
    }

    /// <summary>Plays script and returns the last drop preview shown during it (it follows the pointer): track, time and icon.</summary>
    static string Preview(string script)
    {
        string seen = null;
        Action look = () =>
        {
            foreach (ModifiedItem m in SequenceManager.Instance.DropItemList)
            {
                string icon = m.SequenceDropItem.transform.Find("Thumbnail").GetComponent<Image>().sprite?.name;
                seen = Invariant($"{m.TrackModel.Name} {m.ItemModel.EditStartTime:0.###} {icon}");
            }
        };
        Host.Tick += look;
        try { Player.Run(script); }
        finally { Host.Tick -= look; }
        return seen;
    }

    /// <summary>Whether the status bar shows text within 60 s (queued messages show in turn).</summary>
    static bool Shows(string text)
    {
        for (int i = 0; i < 120; i++) if (Player.Run("wait 0.5\ndump \"Canvas/Status Bar/Message\"").Contains(text)) return true;
        return false;
    }

    [Fact]
    public void TracksAndItemsAreEditedOnTheTimeline()
    {
        SequenceModel sequence = Open(Csv);
        TrackModel positionX = sequence.TrackModelList[0];

        string dump = Player.Run("choose \"Canvas/Lower/Timeline/SequenceManager/Header/New Track - Dropdown\" Rotation X\nframes 2\ndump Canvas/Lower/Timeline/SequenceManager");
        Assert.Equal(new[] { "Position X", "Position Y", "Rotation X", "Master" }, sequence.TrackModelList.Select(t => t.Name));
        Assert.Contains("Name - Text \"Rotation X\"", dump);
        Assert.DoesNotContain("| Rotation X |", dump);

        // A drop previews the item at the pointer's time, then adds it; over an item the preview shows the overlay icon.
        Assert.Equal("Position X 1 Insert", Preview(Drop("test.csv", 1, 1)));
        Assert.Equal("1-3", Edit(positionX));
        Assert.Equal("Position X 2 Overlay", Preview(Drop("test.csv", 1, 2)));
        Assert.Equal("1-2 2-4", Edit(positionX));
        Assert.Equal((SourceDimension.Position2D, Axis.X), (positionX.ItemModelList[0].SourceDimension, positionX.ItemModelList[0].RecordingAxis));

        // Pointer: the body moves the item (its source with it), the Out handle trims it.
        Player.Run(Invariant($"drag \"{Item(1, 2)}\" 600 286 660 286\ndrag \"{Item(1, 2)}/Out\" {X(4.5f) - 4} 286 {X(4)} 286"));
        Assert.Equal("1-2 2.5-4", Edit(positionX));
        Assert.Equal(2.5f, positionX.ItemModelList[1].SourceStartTime, 4);

        // Stretch: the Out handle scales the item's time (the source stretches with it); Slice cuts at the pointer (the centre).
        Player.Run(Invariant($"click \"{Tools}Stretch - Toggle\"\ndrag \"{Item(1, 2)}/Out\" {X(4) - 4} 286 {X(5)} 286"));
        Assert.Equal("1-2 2.5-5", Edit(positionX));
        Assert.Equal((2.5f, 5 / 3f), (positionX.ItemModelList[1].SourceStartTime, positionX.ItemModelList[1].LengthMultiplier));
        Assert.Contains("Name - Text \"test.csv [166%]\"", Player.Run("dump \"" + Item(1, 2) + "\""));
        Player.Run("click \"" + Tools + "Slice - Toggle\"\nwait 0.6\nclick \"" + Item(1, 2) + "\"");
        Assert.Equal("1-2 2.5-3.75 3.75-5", Edit(positionX));

        // Ctrl adds to the selection; Delete removes the selected items.
        Player.Run("click \"" + Tools + "Pointer - Toggle\"\nwait 0.6\nclick \"" + Item(1, 1) + "\"\nwait 0.6\nhold ctrl\nclick \"" + Item(1, 3) + "\"\nrelease ctrl");
        Assert.Equal(2, SequenceManager.Instance.SelectedItemList.Count);
        Player.Log.Clear();
        Player.Run("key delete\nframes 2");
        Assert.DoesNotContain(Player.Log, l => l.Contains("Exception"));
        Assert.Equal("2.5-3.75", Edit(positionX));
        Assert.Equal(1, Player.Run("dump \"" + Tracks + "1\"").Split("Name - Text").Length - 1);

        // The magnification handles, each dragged 240 px inwards: the right one gives 1200 / 960 = 1.25 times, then the left
        // one (starting where the bar put it) 1200 / 480 = 2.5 times, 300 px/s, the content scrolled to 2 s.
        const string Bar = "Canvas/Lower/Timeline/SequenceManager/Tracks/Magnification - Scrollbar/Sliding Area/Handle";
        Player.Run($"drag \"{Bar}/Right Handle\" 1440 34 1200 34\nframes 1");
        Assert.Equal(150, SequenceManager.Instance.PixelsPerSecond, 3);
        Player.Run($"drag \"{Bar}/Left Handle\" 240 34 480 34\nframes 1");
        Assert.Equal(300, SequenceManager.Instance.PixelsPerSecond, 3);
        Vector3[] corners = new Vector3[4];
        Player.Resolve(Bar).GetComponent<RectTransform>().GetWorldCorners(corners);
        Assert.Equal((480f, 960f), ((float)Math.Round(corners[0].x, 3), (float)Math.Round(corners[2].x, 3)));
        Assert.Equal(375f, Player.Resolve(Item(1, 1)).GetComponent<RectTransform>().rect.width, 3);
        Player.Run(Drop("test.csv", 1, 5)); // x 840: 5 s before, now (840 - 240 + 600) / 300 = 4 s
        Assert.Equal("2.5-3.75 4-6", Edit(positionX));

        // Mistake: the Master track is refused with a warning; another track is deleted.
        Player.Run("click \"" + Titles + "4\"\nkey delete\nframes 2");
        Assert.Equal(4, sequence.TrackModelList.Count);
        Assert.True(Shows("You are not able to delete the Master track"));
        Player.Run("wait 0.6\nclick \"" + Titles + "3\"\nkey delete\nframes 2");
        Assert.Equal(new[] { "Position X", "Position Y", "Master" }, sequence.TrackModelList.Select(t => t.Name));
    }

    [Fact]
    public void SnappingPullsDropsAndMovesOntoNearEdgesOnlyWhenOnAndOverlappingMovesAreRefused()
    {
        TrackModel track = Open(Csv).TrackModelList[0];
        Player.Run(Drop("test.csv", 1, 1) + Drop("test.csv", 1, 6));
        Assert.Equal("1-3 6-8", Edit(track));
        string move = Invariant($"drag \"{Item(1, 2)}\" {X(7)} 286 {X(7) - 351.6f} 286\n");

        // On: a start 0.07 s from the neighbour's end, or a drop 0.05 s from an edge, snaps to it.
        Player.Run(move);
        Assert.Equal("1-3 3-5", Edit(track));
        Player.Run("key ctrl+z\n" + Drop("test.csv", 1, 8.05f));
        Assert.Equal("1-3 6-8 8-10", Edit(track));
        Player.Run("key ctrl+z\nframes 2\nclick Canvas/Lower/Timeline/SequenceManager/Header/Snapping - Toggle");
        Assert.False(SequenceManager.Instance.IsSnapping);

        // Off: the pointer's time is kept.
        Player.Run(move + Drop("test.csv", 1, 5.12f));
        Assert.Equal("1-3 3.07-5.07 5.12-7.12", Edit(track));

        // A move onto another item is refused and the item goes back.
        Player.Run(Invariant($"drag \"{Item(1, 3)}\" {X(6.12f)} 286 {X(5.62f)} 286"));
        Assert.Equal("1-3 3.07-5.07 5.12-7.12", Edit(track));
    }

    [Fact]
    public void DropsAreRefusedOnMasterAndOffTracksAndTakeTheTracksAxisWhenTheRecordingHasIt()
    {
        string value = Path.Combine(Path.GetTempPath(), "value-" + Guid.NewGuid().ToString("N") + ".csv");
        File.WriteAllText(value, "Time,Value\n0,1\n1,2\n2,3\n");
        SequenceModel sequence = Open(Csv, value);
        File.Delete(value);
        Player.Run("choose \"Canvas/Lower/Timeline/SequenceManager/Header/New Track - Dropdown\" Position Z\nframes 2\nchoose \"Canvas/Lower/Timeline/SequenceManager/Header/New Track - Dropdown\" Rotation Y\nframes 2");
        Assert.Equal(new[] { "Position X", "Position Y", "Position Z", "Rotation Y", "Master" }, sequence.TrackModelList.Select(t => t.Name));

        // Master accepts no drop (no preview, no item); a drag released off the tracks adds nothing, nor does a drag
        // that starts on a row's Insert button, which is no recording.
        Assert.Null(Preview(Drop("test.csv", 5, 1)));
        Player.Run(Drop("test.csv", 1, 1).Replace(Tracks + "1\" " + X(1), "Canvas/Upper/Asset Panel\" 1700"));
        Player.Log.Clear();
        Assert.Null(Preview(Drop("test.csv", 1, 1).Replace("\" 1700", "/Insert - Button\" 1700")));
        Assert.DoesNotContain(Player.Log, l => l.Contains("Exception"));
        Assert.All(sequence.TrackModelList, t => Assert.Empty(t.ItemModelList));

        // A 2D position has no Z (first axis X); on a rotation track it keeps the axis; a value has no axis.
        Player.Run(Drop("test.csv", 3, 1) + Drop("test.csv", 4, 1) + Drop(Path.GetFileName(value), 1, 1));
        var dropped = sequence.TrackModelList.Take(4).Select(t => t.ItemModelList.Select(i => (i.SourceDimension, i.RecordingAxis)).SingleOrDefault());
        Assert.Equal(new[] { (SourceDimension.Value, Axis.None), default, (SourceDimension.Position2D, Axis.X), (SourceDimension.Position2D, Axis.Y) }, dropped);
    }

    [Fact]
    public void SliceCutsOnlyInsideAnItemNotOnOrWithinSnapOfAnEdgeAndCtrlCutsEveryTrack()
    {
        SequenceModel sequence = Open(Csv);
        TrackModel x = sequence.TrackModelList[0], y = sequence.TrackModelList[1];
        Player.Run(Drop("test.csv", 1, 3) + Drop("test.csv", 1, 5) + Drop("test.csv", 2, 4) + "click \"" + Tools + "Slice - Toggle\"");

        // The track's centre is 5 s, the edge between the two items; 5.05 s snaps to it.
        Player.Run("wait 0.6\nclick \"" + Tracks + "1\"\nwait 0.6\n" + Invariant($"drag \"{Item(1, 2)}\" {X(5.05f)} 286 {X(5.05f)} 286"));
        Assert.Equal("3-5 5-7", Edit(x));

        Player.Run("click Canvas/Lower/Timeline/SequenceManager/Header/Snapping - Toggle\nwait 0.6\n" + Invariant($"drag \"{Item(1, 2)}\" {X(5.05f)} 286 {X(5.05f)} 286"));
        Assert.Equal("3-5 5-5.05 5.05-7", Edit(x));
        Player.Run("wait 0.6\nhold ctrl\n" + Invariant($"drag \"{Item(1, 1)}\" {X(4.5f)} 286 {X(4.5f)} 286") + "\nrelease ctrl");
        Assert.Equal(("3-4.5 4.5-5 5-5.05 5.05-7", "4-4.5 4.5-6"), (Edit(x), Edit(y)));
    }

    [Fact]
    public void ItemMenuSwitchesTheSourceAxisAndReversedAndUndoRestoresThem()
    {
        string value = Path.Combine(Path.GetTempPath(), "value-" + Guid.NewGuid().ToString("N") + ".csv");
        File.WriteAllText(value, "Time,Value\n0,1\n1,2\n2,3\n");
        TrackModel track = Open(Csv, value).TrackModelList[0];
        File.Delete(value);
        Player.Run(Drop("test.csv", 1, 1) + Drop(Path.GetFileName(value), 1, 5));
        ItemModel item = track.ItemModelList[0];

        string menu = Player.Run("wait 0.6\nclick \"" + Item(1, 1) + "\" right\nframes 2\ndump ContextualMenu");
        Assert.Equal(new[] { "Position X", "Position Y", "Reversed" }, menu.Split('\n').Where(l => l.Contains("Label")).Select(l => l.Split('"')[1]));
        Player.Run("click \"" + Menu + "2\"\nframes 2\nwait 0.6\nclick \"" + Item(1, 1) + "\" right\nframes 2\nclick \"" + Menu + "3\"\nframes 2");
        Assert.Equal((Axis.Y, true), (item.RecordingAxis, item.IsReversed));
        Assert.Contains("Details - Text \"Position Y\"", Player.Run("dump \"" + Item(1, 1) + "\""));

        Player.Run("key ctrl+z\nframes 2");
        Assert.Equal((Axis.Y, false), (item.RecordingAxis, item.IsReversed));
        Player.Run("key ctrl+z\nframes 2");
        Assert.Equal((Axis.X, false), (item.RecordingAxis, item.IsReversed));

        // A value recording has a single source axis: no menu.
        Assert.DoesNotContain("ContextualMenu\n", Player.Run("wait 0.6\nclick \"" + Item(1, 2) + "\" right\nframes 2\ndump"));
    }
}
