/*
 * Tests pencil recording: a drag on the drawing canvas must become a RecordingPosition asset whose
 * samples are the pointer positions converted to canvas units and scaled by the Scale dropdown.
 * Canvas mirrors that conversion, so expected points are computed from the pixel coordinates used
 * in the drag commands. Recording finds assets by name in the current document. The tests also
 * cover the live line and its fade, undo, each scale option, and a stroke with no samples.
 */
using System.Diagnostics;
using UnityEngine;
using Xunit;

/// <summary>Job 5: pencil recording on the drawing canvas.</summary>
public class PencilJobTests
{
    const string Area = "\"Canvas/Upper/Canvas Panel/Drawing Canvas\"";
    const string Scale = "\"Canvas/Upper/Canvas Panel/Canvas Toolbar/Scale - Dropdown\"";

    // The drawing area spans x 0-640, y 424-1024: centre (320, 724), half width 320 px = 1 canvas unit at scale 1.
    static Vector2 Canvas(float x, float y, float scale) { return new Vector2((x - 320) / 320, (y - 724) / 320) * scale; }

    static RecordingPosition Recording(string name)
    {
        // Find returns null when no asset has that name, which the undo check relies on. A found
        // asset is cast to RecordingPosition.
        return (RecordingPosition)ApplicationManager.Instance.CurrentDocument.AssetModelList.Find(a => a.Name == name);
    }

    [Fact]
    public void DragOnCanvasRecordsTheSampledPathScaledByTheDropdownAndTheLineFades()
    {
        TestScene.Boot();
        // The 10 m choice multiplies canvas units by 10.
        Player.Run("frames 2\nchoose " + Scale + " 10 m");
        // The stopwatch gives an upper bound: the recording's duration cannot exceed the real time
        // the drag took.
        Stopwatch clock = Stopwatch.StartNew();
        Player.Run("drag " + Area + " 160 564 480 884");
        double elapsed = clock.Elapsed.TotalSeconds;
        string dump = Player.Run("dump Canvas");

        RecordingPosition recording = Recording("Recording 1");
        Assert.NotNull(recording);
        Assert.Contains("Name [field \"Recording 1\"]", dump);
        // Press frame plus 8 drag steps, each sample the pointer of its frame.
        Assert.Equal(9, recording.PositionList.Count);
        for (int i = 0; i <= 8; i++)
        {
            // The drag moves 40 px per step on both axes, so sample i sits at (160 + 40i, 564 +
            // 40i). Sample 0 gives x = (160 - 320) / 320 × 10 = -5.
            Vector2 expected = Canvas(160 + 40 * i, 564 + 40 * i, 10);
            Assert.Equal(expected.x, recording.PositionList[i].x, 3);
            Assert.Equal(expected.y, recording.PositionList[i].y, 3);
            // Sample times must never go backwards.
            if (i > 0) Assert.True(recording.TimeList[i] >= recording.TimeList[i - 1]);
        }
        Assert.Equal(-5f, recording.PositionList[0].x, 3);
        Assert.True(recording.TimeList[0] >= 0 && recording.TimeList[8] > recording.TimeList[0]);
        Assert.True(recording.Duration <= elapsed, recording.Duration + " s recorded in " + elapsed + " s");

        // The live line holds the stroke in the line's own units (from its top-left corner) and fades after the stop.
        UnityEngine.UI.Extensions.UILineRenderer line = CanvasLineManager.Instance.UiLineRenderer;
        Assert.Contains("Line [line 9 points]", dump);
        // Line points keep pixel x, and y is measured from the top edge at 1024, so y 564 becomes
        // -460.
        Assert.Equal(new Vector2(160, 564 - 1024), line.Points[0]);
        Assert.Equal(new Vector2(480, 884 - 1024), line.Points[8]);
        Assert.True(line.color.a > 0.5f);
        Player.Run("wait 1.1");
        // After 1.1 s the line has faded out completely.
        Assert.Equal(0f, line.color.a);

        Player.Run("key ctrl+z\nframes 2");
        Assert.Null(Recording("Recording 1"));
    }

    [Fact]
    public void EachScaleChoiceMultipliesTheCanvasUnits()
    {
        TestScene.Boot();
        Player.Run("frames 2");
        // The drag used below gives sample 0 x = (480 - 320) / 320 × scale and sample 8 y = (884 -
        // 724) / 320 × scale, which is 0.5 × scale for each case.
        var cases = new (string option, float scale)[] { ("10 cm", 0.1f), ("1 m", 1f), ("100 m", 100f) };
        for (int i = 0; i < cases.Length; i++)
        {
            // Recordings are named in creation order, so the i-th stroke becomes Recording i + 1.
            Player.Run("choose " + Scale + " " + cases[i].option + "\ndrag " + Area + " 480 724 640 884");
            RecordingPosition recording = Recording("Recording " + (i + 1));
            Assert.Equal(cases[i].scale, CanvasManager.Instance.CanvasScale);
            Assert.Equal(Canvas(480, 724, cases[i].scale).x, recording.PositionList[0].x, 4);
            Assert.Equal(Canvas(640, 884, cases[i].scale).y, recording.PositionList[8].y, 4);
        }
    }

    [Fact]
    public void StopWithoutSamplesAddsNoRecordingAndTheNextStrokeStillRecords()
    {
        TestScene.Boot();
        Player.Run("frames 2");
        // Pressed and released within one frame: no Update sampled the pointer.
        CanvasManager.Instance.OnPointerDown(null);
        CanvasManager.Instance.OnPointerUp(null);
        Player.Run("frames 2");
        Assert.Empty(ApplicationManager.Instance.CurrentDocument.AssetModelList);

        Player.Run("drag " + Area + " 320 724 400 724");
        // The following normal drag still records 9 samples and is named Recording 1, so the empty
        // stroke used up no name.
        Assert.Equal(9, Recording("Recording 1").PositionList.Count);
    }
}
