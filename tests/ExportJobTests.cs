/*
 * Checks the HitFilm composite-shot export. A sequence with Circle items on tracks 1 and 2 and the
 * Top camera is exported through the sequence row's context menu. The XML is then read back and
 * compared with the sequence's interpolated positions, the active camera and the export settings.
 * A second export, with parented rigging and animated-only data, checks the per-axis layer layout
 * and the time of the first key.
 */
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>Job 15: a sequence row's "Save as HitFilm Composite Shot..." writes the sequence and the active camera as XML.</summary>
public class ExportJobTests
{
    /// <summary>
    /// Right-clicks the sequence row, picks the first context-menu item and answers its save dialog
    /// with path; an empty path cancels.
    /// </summary>
    static string Export(string path) => Player.Run(
        "click \"" + AssetsContent + "SequenceAsset(Clone)\" right\nframes 2\n" +
        "click \"ContextualMenu/Panel/ContextualMenuItem(Clone)#1\"\n" + path + "\nframes 2");

    /// <summary>
    /// Invariant culture makes the decimal point parse the same on any machine locale.
    /// </summary>
    static float F(XElement e, string attribute) => float.Parse(e.Attribute(attribute).Value, CultureInfo.InvariantCulture);

    [Fact]
    public void CompositeShotHoldsTheSequenceKeysAndTheActiveCameraWithTheExportSettings()
    {
        SequenceModel sequence = OpenNewSequence();
        string folder = Application.persistentDataPath;
        Player.Run("choose \"Canvas/Upper/Asset Panel/Asset Toolbar/New Shape - Dropdown\" Circle\nframes 2\n" +
            "drag \"" + AssetsContent + "RecordingAsset(Clone)\" 1720 1000 \"" + TracksContent + "Track#1\" 300 286\nframes 2\n" +
            "drag \"" + AssetsContent + "RecordingAsset(Clone)\" 1720 1000 \"" + TracksContent + "Track#2\" 300 246\nframes 2\n" +
            "choose \"Canvas/Upper/ViewManager/Camera - Dropdown\" Top\nframes 2");
        DocumentModel document = Document;
        ItemModel item = Assert.Single(sequence.TrackModelList[0].ItemModelList);
        Assert.Single(sequence.TrackModelList[1].ItemModelList);
        // The item starting after zero is what the animated-only check at the end relies on.
        Assert.True(item.EditStartTime > 0);

        ApplicationSettings settings = PreferencesManager.Instance.ApplicationSettings;
        // Export settings are set directly on the preferences object before each export.
        settings.ExportResolution = Resolution.UHD;
        settings.ExportScale = 2;
        settings.DoOnlyExportAnimatedData = false;
        string file = Path.Combine(folder, "shot.hfcs");
        Export("");
        // The cancelled export wrote no file.
        Assert.Empty(Directory.GetFiles(folder, "*.hfcs"));
        Export(file);

        XElement comp = XDocument.Load(file).Root.Element("CompositionAsset");
        Assert.Equal("Sequence 1", comp.Element("Name").Value);
        XElement av = comp.Element("AudioVideoSettings");
        // UHD exports 3840 wide, and 30 is the frame rate expected for this sequence.
        Assert.Equal("3840", av.Element("Width").Value);
        Assert.Equal("30", av.Element("FrameRate").Value);
        XElement[] layers = comp.Element("Layers").Elements().ToArray();
        // One point layer carries the animation and one camera layer follows it.
        Assert.Equal(new[] { "PointLayer", "CameraLayer" }, layers.Select(l => l.Name.LocalName));
        XElement[] keys = layers[0].Descendants("position").Single().Element("Animation").Elements("Key").ToArray();
        Assert.Equal("0", keys[0].Attribute("Time").Value);
        foreach (int i in new[] { 0, 40, 150 })
        {
            // Key times are integer milliseconds, so "1500" becomes 1.5 s.
            float t = int.Parse(keys[i].Attribute("Time").Value) / 1000f;
            Vector3 p = Interpolate.GetSequenceAtTime(sequence, t).Position;
            XElement v = keys[i].Descendants("FXPoint3_32f").Single();
            // Each sampled key's X and Y must equal the sequence position at that key's time times
            // the factor the test expects, within 5 units.
            Assert.Equal(p.x * 2000 * 2.8352f, F(v, "X"), 5.0);
            Assert.Equal(p.y * 2000 * 2.8352f, F(v, "Y"), 5.0);
        }
        // Keys 40 and 150 differ in Y, so the exported path is not flat.
        Assert.NotEqual(F(keys[40].Descendants("FXPoint3_32f").Single(), "Y"), F(keys[150].Descendants("FXPoint3_32f").Single(), "Y"));
        Assert.Equal("Top", layers[1].Descendants("Name").First().Value);
        XElement camera = layers[1].Descendants("position").Single().Element("Static").Element("FXPoint3_32f");
        // The camera is exported as a static position, compared with the document's active camera
        // within 0.5.
        Assert.Equal(document.ActiveCamera.Position.y * 2000 * 2.8352f, F(camera, "Y"), 0.5);

        // Parented rigging and only the animated area: one layer per axis, keys from the first item on.
        settings.ExportHitFilmRigging = Rigging.MultipleParentedObjects;
        settings.DoOnlyExportAnimatedData = true;
        Export(file);
        layers = XDocument.Load(file).Root.Element("CompositionAsset").Element("Layers").Elements().ToArray();
        // MultipleParentedObjects gives one layer per axis, position Z, Y, X then rotation Z, Y,
        // X, followed by the Top camera.
        Assert.Equal(new[] { "Position Z", "Position Y", "Position X", "Rotation Z", "Rotation Y", "Rotation X", "Top" },
            layers.Select(l => l.Descendants("Name").First().Value));
        XElement firstKey = layers[2].Descendants("position").Single().Element("Animation").Elements("Key").First();
        // With animated-only data, the first Position X key lands at the item's start, up to 0.034
        // s late, just over one frame at 30 fps (1/30 ≈ 0.033 s).
        Assert.InRange(int.Parse(firstKey.Attribute("Time").Value) / 1000f, item.EditStartTime - 0.001f, item.EditStartTime + 0.034f);
    }
}
