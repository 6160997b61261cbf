/*
 * Runs the app's asset jobs end to end. Each test starts a scene with TestScene.Boot or
 * OpenNewSequence and drives it with Player.Run scripts of clicks, key presses, dropdown choices,
 * typing and drags. It then checks Document's asset list, undo by ctrl+z, and the dump text of
 * panels, dialogs and the status bar. CSV tests use Csv to write their input into the folder Boot
 * returns, then import it with the Import click followed by the path on the next script line.
 * Exports take the first context-menu item and then a path in the same way, and float and rotation
 * results are compared with the Near and Same tolerances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>Jobs 4 (import CSV), 7 (shapes), 8 (asset panel) and 9 (export recording), and the rules they rest on.</summary>
public class AssetJobTests
{
    /// <summary>
    /// The path holds spaces, so it is wrapped in quotes for the script; a choose command follows
    /// it with the shape name, which is quoted again when the name has a space, as in "Sin Curve".
    /// </summary>
    const string Shapes = "\"Canvas/Upper/Asset Panel/Asset Toolbar/New Shape - Dropdown\"";
    /// <summary>
    /// Ends in a newline so the file path can follow as the next script line; every import here is
    /// built as Import plus a path.
    /// </summary>
    const string Import = "click Canvas/Upper/Asset Panel/Asset Toolbar/Import - Button\n";
    /// <summary>
    /// Ten columns shared by the world-space CSVs, and the camera CSV appends Field Of View. The
    /// rotation columns hold Euler degrees, since row values 10,20,30 are checked against
    /// Quaternion.Euler(10, 20, 30).
    /// </summary>
    const string Transform = "Time,Position X,Position Y,Position Z,Rotation X,Rotation Y,Rotation Z,Scale X,Scale Y,Scale Z";
    /// <summary>
    /// Target of the drag onto the first track; drag scripts put two numbers after both the source
    /// row and this target.
    /// </summary>
    const string Track1 = "\"" + TracksContent + "Track#1/Content\" 400 286";

    /// <summary>
    /// Document's list is kept in name order: ShapesJob chooses Circle, Sin Curve, Archimedean
    /// Spiral and expects the spiral first.
    /// </summary>
    static List<string> Names => Document.AssetModelList.ConvertAll(a => a.Name);

    static string Csv(string folder, string name, string text)
    {
        string path = Path.Combine(folder, name);
        // '|' stands for a line break so a whole file fits one literal, e.g. "Time,Value|0,1.5"
        // writes two lines; the full path is returned so it can be pasted after Import.
        File.WriteAllText(path, text.Replace("|", "\n"));
        return path;
    }

    /// <summary>
    /// Accepts actual within ±0.001 of expected.
    /// </summary>
    static void Near(float expected, float actual) { Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f); }
    /// <summary>
    /// q and -q are the same rotation, so the absolute dot product of the two quaternions is
    /// compared with 1 instead of their components; a rotation rebuilt from Euler degrees may come
    /// back negated or with float noise.
    /// </summary>
    static void Same(Quaternion a, Quaternion b) { Assert.InRange(Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w), 0.99999f, 1.00001f); }

    [Fact]
    public void ImportCsvJob_AddsARecordingAsOneUndoableStep()
    {
        string folder = TestScene.Boot();
        // Times 0, 0.5 and 1 with values 1.5, 2 and -3 under a Time,Value header give a
        // RecordingValue spanning 1 second.
        string csv = Csv(folder, "values.csv", "Time,Value|0,1.5|0.5,2|1,-3");
        // Import, path and dump run as one script; the Assets panel dump is then checked for the
        // name field and the duration.
        string dump = Player.Run($"{Import}{csv}\ndump Canvas/Upper/Asset Panel/Assets");

        RecordingValue recording = Assert.IsType<RecordingValue>(Assert.Single(Document.AssetModelList));
        Assert.Equal("values.csv", recording.Name);
        Assert.Equal(new List<float> { 1.5f, 2, -3 }, recording.ValueList);
        Assert.Equal(new List<float> { 0, 0.5f, 1 }, recording.TimeList);
        Assert.Contains("Name [field \"values.csv\"]", dump);
        Assert.Contains("Duration: 1 secs", dump);

        // One undo removes the whole import, so adding the recording with its three rows is a
        // single step.
        Player.Run("key ctrl+z");
        Assert.Empty(Document.AssetModelList);
    }

    [Fact]
    public void ImportCsvKinds_PositionWorldSpaceCameraByHeaders()
    {
        string folder = TestScene.Boot();
        // Value and Position X/Y are both present yet the asset comes out as a RecordingPosition,
        // and the lowercase "time" header is still accepted.
        string position = Csv(folder, "a.csv", "time,Value,Position X,Position Y|0,9,1,2|1,9,3,4");
        string world = Csv(folder, "b.csv", Transform + "|0,1,2,3,0,90,0,1,1,1|1,4,5,6,10,20,30,2,2,2");
        // Appending Field Of View to the transform header turns a world-space recording into a
        // camera recording.
        string camera = Csv(folder, "c.csv", Transform + ",Field Of View|0,1,2,3,0,90,0,1,1,1,60|1,4,5,6,10,20,30,2,2,2,45");
        Player.Run($"{Import}{position}\n{Import}{world}\n{Import}{camera}");

        // The import order a, b, c is also name order, so indexes 0 to 2 match the three files.
        Assert.Equal(new[] { "a.csv", "b.csv", "c.csv" }, Names);
        RecordingPosition p = Assert.IsType<RecordingPosition>(Document.AssetModelList[0]);
        Assert.Equal(new List<Vector2> { new Vector2(1, 2), new Vector2(3, 4) }, p.PositionList);
        RecordingWorldSpace w = Assert.IsType<RecordingWorldSpace>(Document.AssetModelList[1]);
        Assert.Equal(new Vector3(4, 5, 6), w.PositionList[1]);
        Assert.Equal(new Vector3(2, 2, 2), w.ScaleList[1]);
        // The rotation from Euler 10,20,30 is compared with Same, not Equal, because the rebuilt
        // quaternion may differ in sign or rounding.
        Same(Quaternion.Euler(10, 20, 30), w.RotationList[1]);
        RecordingWorldSpaceCamera c = Assert.IsType<RecordingWorldSpaceCamera>(Document.AssetModelList[2]);
        Assert.Equal(new List<float> { 60, 45 }, c.FieldOfViewList);
        Assert.Equal(new List<float> { 0, 1 }, c.TimeList);
    }

    [Fact]
    public void ImportCsvMistakes_NoTimeOneRowNoHeaderSetAreRefused()
    {
        string folder = TestScene.Boot();
        // Each case pairs a file with the tail of its status message: no Time column, a header
        // with no rows, and Position X without Position Y beside an unknown Speed column.
        var refused = new[] {
            (Csv(folder, "notime.csv", "Stamp,Value|0,1|1,2"), "there was no 'Time' column"),
            (Csv(folder, "onerow.csv", "Time,Value"), "there were no rows to parse"),
            (Csv(folder, "noheaders.csv", "Time,Position X,Speed|0,1,2|1,2,3"), "there was not a valid set of header values") };
        foreach (var (csv, message) in refused)
        {
            // Each refusal shows the Critical icon in the status bar and names the file and the
            // reason.
            string status = Player.Run($"{Import}{csv}\nwait 1\ndump Canvas/Status Bar");
            Assert.Contains("[icon Critical]", status);
            Assert.Contains(Path.GetFileName(csv) + " could not be imported as " + message, status);
        }
        // After all three refusals the list is still empty and the document is not marked dirty.
        Assert.Empty(Document.AssetModelList);
        Assert.False(Document.IsDirty);
    }

    [Fact]
    public void ShapesJob_CircleSinCurveSpiralEachOneUndoableStep()
    {
        TestScene.Boot();
        Player.Run($"choose {Shapes} Circle\nchoose {Shapes} \"Sin Curve\"\nchoose {Shapes} \"Archimedean Spiral\"");
        Assert.Equal(new[] { "Archimedean Spiral", "Circle", "Sin Curve" }, Names);
        var shapes = Document.AssetModelList.Cast<RecordingPosition>().ToList();
        // Every shape has about 600 points (599 to 601 are accepted), 1/60 s apart, matching in
        // count between positions and times.
        Assert.All(shapes, s => { Assert.InRange(s.PositionList.Count, 599, 601); Assert.Equal(s.PositionList.Count, s.TimeList.Count); Near(1 / 60f, s.TimeList[1]); });

        // Indexes follow name order, so the spiral comes first and the sine curve last.
        List<Vector2> spiral = shapes[0].PositionList, circle = shapes[1].PositionList, sin = shapes[2].PositionList;
        // Every circle point lies at radius 2, starting from (2, 0).
        Assert.All(circle, v => Near(2, ((Vector3)v).magnitude));
        Assert.Equal(new Vector2(2, 0), circle[0]);
        // The sine curve starts at x -4 and reaches x -3 at point 75, where y is a crest of 0.5; y
        // never leaves ±0.5.
        Near(-4, sin[0].x);
        Near(-3, sin[75].x);
        Near(0.5f, sin[75].y);
        Assert.All(sin, v => Assert.InRange(v.y, -0.5001f, 0.5001f));
        // Angle of the last point when three turns are spread over 600 points: 2π·3/600·599 ≈
        // 18.82 rad, so the expected radius 0.1 + 0.2·θ is about 3.86, against 0.1 at the start.
        float theta = Mathf.PI * 2 * 3 / 600 * 599;
        Near(0.1f, spiral[0].x);
        Near(0.1f + 0.2f * theta, ((Vector3)spiral[599]).magnitude);

        // Undo removes the newest shape first, and the spiral was chosen last.
        Player.Run("key ctrl+z");
        Assert.Equal(new[] { "Circle", "Sin Curve" }, Names);
        // Two more undos remove Sin Curve and then Circle, emptying the list.
        Player.Run("key ctrl+z\nkey ctrl+z");
        Assert.Empty(Document.AssetModelList);
    }

    [Fact]
    public void AssetPanelJob_SortSelectRenameSequenceActivateDelete()
    {
        TestScene.Boot();
        // Creates Sin Curve, Circle, and then Sequence 1 from the New Sequence button.
        Player.Run($"choose {Shapes} \"Sin Curve\"\nchoose {Shapes} Circle\nclick Canvas/Upper/Asset Panel/Asset Toolbar/New Sequence - Button");
        // The Sort Inverted toggle is clicked twice: after the first click the three names must
        // appear in the dump in descending order, after the second in ascending order, judged by
        // where each name appears in the dump text.
        foreach (bool inverted in new[] { true, false })
        {
            string dump = Player.Run("click Canvas/Upper/Asset Panel/Asset Toolbar/Sort Inverted - Toggle\ndump Canvas/Upper/Asset Panel/Assets");
            int[] at = { dump.IndexOf("\"Circle\""), dump.IndexOf("\"Sequence 1\""), dump.IndexOf("\"Sin Curve\"") };
            Assert.Equal(inverted ? at.OrderByDescending(i => i) : at.OrderBy(i => i), at);
        }

        // A click, then a ctrl-click, selects two rows; in ascending order row #1 is Circle and
        // row #2 is Sin Curve.
        Player.Run($"click {AssetsContent}RecordingAsset(Clone)#1\nhold ctrl\nclick {AssetsContent}RecordingAsset(Clone)#2\nrelease ctrl");
        Assert.Equal(new[] { "Circle", "Sin Curve" }, AssetManager.Instance.SelectedAssetList.ConvertAll(a => a.Name));
        // A plain click on the sequence row replaces the two-row selection.
        Player.Run($"click {AssetsContent}SequenceAsset(Clone)");
        Assert.Equal("Sequence 1", Assert.Single(AssetManager.Instance.SelectedAssetList).Name);

        // Typing into row #1's Name field renames Circle to Arc, and a double click on the
        // sequence row makes it the active sequence shown in the timeline.
        Player.Run($"type {AssetsContent}RecordingAsset(Clone)#1/Name Arc\nwait 1\nclick {AssetsContent}SequenceAsset(Clone) double");
        Assert.Equal(new[] { "Arc", "Sequence 1", "Sin Curve" }, Names);
        Assert.Equal("Sequence 1", Document.ActiveSequence.Name);
        Assert.Contains("Name - Text \"Sequence 1\"", Player.Run("dump Canvas/Lower/Timeline/SequenceManager"));

        // Row #2 is now Sin Curve, which the delete key removes.
        Player.Run($"wait 1\nclick {AssetsContent}RecordingAsset(Clone)#2\nkey delete");
        Assert.Equal(new[] { "Arc", "Sequence 1" }, Names);
        // The only recording row left is Arc; context item #2 deletes it, while item #1 exports in
        // the export tests.
        Player.Run($"wait 1\nclick {AssetsContent}RecordingAsset(Clone) right\nclick ContextualMenu/Panel/ContextualMenuItem(Clone)#2");
        Assert.Equal(new[] { "Sequence 1" }, Names);
        // Three undos bring back Arc, then Sin Curve, then the name Circle, in reverse order of
        // the steps.
        Player.Run("key ctrl+z\nkey ctrl+z\nkey ctrl+z");
        Assert.Equal(new[] { "Circle", "Sequence 1", "Sin Curve" }, Names);
    }

    [Fact]
    public void AssetPanelMistake_DeletingAUsedRecordingOrTheActiveSequenceIsRefused()
    {
        OpenNewSequence();
        // Dragging the Circle row onto the first track makes it that track's only item, so the
        // recording is now in use.
        Player.Run($"choose {Shapes} Circle\ndrag {AssetsContent}RecordingAsset(Clone) 1700 1000 {Track1}");
        Assert.Single(Document.ActiveSequence.TrackModelList[0].ItemModelList);

        // Both the used recording and the active sequence are refused the same way: a dialog
        // titled "Unable to delete assets" with only a right-hand OK button, and the list
        // unchanged.
        foreach (string row in new[] { "RecordingAsset(Clone)", "SequenceAsset(Clone)" })
        {
            string dialog = Player.Run($"wait 1\nclick {AssetsContent}{row}\nkey delete\ndump Canvas/Dialog");
            Assert.Contains("Title \"Unable to delete assets\"", dialog);
            Assert.Contains("Right - Button\n    Text \"OK\"", dialog.Replace("\r", ""));
            Assert.DoesNotContain("Left - Button", dialog);
            Assert.DoesNotContain("Middle - Button", dialog);
            Assert.Equal(new[] { "Circle", "Sequence 1" }, Names);
            // Return dismisses the dialog before the next row is tried.
            Assert.Contains("Dialog [hidden]", Player.Run("key return\ndump Canvas/Dialog"));
        }
        // Deleting the active sequence from the context menu is refused too, leaving both assets.
        Player.Run($"wait 1\nclick {AssetsContent}SequenceAsset(Clone) right\nclick ContextualMenu/Panel/ContextualMenuItem(Clone)#2");
        Assert.Equal(2, Document.AssetModelList.Count);
    }

    [Fact]
    public void ExportRecordingJob_WritesACsvTheImporterReadsBack()
    {
        string folder = TestScene.Boot();
        string csv = Path.Combine(folder, "circle.csv");
        // Right-click, then the first context item exports the recording, and the path line names
        // the file to write.
        Player.Run($"choose {Shapes} Circle\nclick {AssetsContent}RecordingAsset(Clone) right\nclick ContextualMenu/Panel/ContextualMenuItem(Clone)#1\n{csv}");
        // A position recording exports with the same Time,Position X,Position Y header the
        // importer recognises.
        Assert.StartsWith("Time,Position X,Position Y", File.ReadAllText(csv));

        Player.Run($"{Import}{csv}");
        RecordingPosition original = (RecordingPosition)Document.AssetModelList[0], imported = (RecordingPosition)Document.AssetModelList[1];
        Assert.Equal("circle.csv", imported.Name);
        // Exact equality means the round trip through text loses nothing for the circle's values.
        Assert.Equal(original.PositionList, imported.PositionList);
        Assert.Equal(original.TimeList, imported.TimeList);
    }

    [Fact]
    public void ExportedRecordingsImportBackAsTheSameKind()
    {
        string folder = TestScene.Boot();
        // One value, one world-space and one camera recording; the camera rows use negative and
        // large angles such as -120 and 170, whose Euler form may change, which is why rotations
        // are compared with Same below.
        Player.Run($"{Import}{Csv(folder, "a.csv", "Time,Value|0,0.1|0.25,-7.3")}\n"
            + $"{Import}{Csv(folder, "b.csv", Transform + "|0,1.5,2,3,0,90,0,1,1,1|1,4,5,6,10,20,30,2,0.5,2")}\n"
            + $"{Import}{Csv(folder, "c.csv", Transform + ",Field Of View|0,1,2,3,-30,45,170,1,1,1,60|1,4,5,6,80,-120,30,2,2,2,45.5")}");
        // In name order these are a.csv, b.csv and c.csv, i.e. value, world-space and camera.
        List<RecordingModel> originals = Document.AssetModelList.Cast<RecordingModel>().ToList();
        // Rows #1 to #3 are exported to out1.csv to out3.csv.
        for (int i = 1; i <= 3; i++)
            Player.Run($"wait 1\nclick {AssetsContent}RecordingAsset(Clone)#{i} right\nclick ContextualMenu/Panel/ContextualMenuItem(Clone)#1\n{Path.Combine(folder, "out" + i + ".csv")}");
        Player.Run($"{Import}{Path.Combine(folder, "out1.csv")}\n{Import}{Path.Combine(folder, "out2.csv")}\n{Import}{Path.Combine(folder, "out3.csv")}");

        for (int i = 0; i < 3; i++)
        {
            // The exports are looked up by name because the imported out files join the sorted
            // list.
            RecordingModel o = originals[i], back = (RecordingModel)Document.AssetModelList.Find(a => a.Name == "out" + (i + 1) + ".csv");
            Assert.Equal(o.GetType(), back.GetType());
            Assert.Equal(o.TimeList, back.TimeList);
            switch (o)
            {
                case RecordingValue v: Assert.Equal(v.ValueList, ((RecordingValue)back).ValueList); break;
                case RecordingWorldSpaceCamera c:
                    var cb = (RecordingWorldSpaceCamera)back;
                    Assert.Equal(c.FieldOfViewList, cb.FieldOfViewList);
                    Assert.Equal(c.ScaleList, cb.ScaleList);
                    // Each of these recordings has two rows; positions must match exactly and
                    // rotations up to sign and rounding.
                    for (int k = 0; k < 2; k++) { Assert.Equal(c.PositionList[k], cb.PositionList[k]); Same(c.RotationList[k], cb.RotationList[k]); }
                    break;
                case RecordingWorldSpace w:
                    var wb = (RecordingWorldSpace)back;
                    Assert.Equal(w.ScaleList, wb.ScaleList);
                    for (int k = 0; k < 2; k++) { Assert.Equal(w.PositionList[k], wb.PositionList[k]); Same(w.RotationList[k], wb.RotationList[k]); }
                    break;
            }
        }
    }
}
