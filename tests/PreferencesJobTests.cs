/*
 * Tests that panel sizes from dragged splitters, and application settings, are kept in and read
 * from JSON files in the data folder. Folder writes both settings files into a fresh temporary
 * folder, then a test boots the Player on it, dumps the UI and compares sizes, durations and the
 * default format. The theory checks that older-version, empty or malformed files fall back to the
 * defaults without logging an exception.
 */
using UnityEngine;
using Xunit;

public class PreferencesJobTests
{
    static string Folder(string applicationSettings, string interfaceSettings)
    {
        // A GUID-named subfolder keeps each boot's settings apart.
        string folder = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "ApplicationSettings.json"), applicationSettings);
        File.WriteAllText(Path.Combine(folder, "InterfaceSettings.json"), interfaceSettings);
        return folder;
    }

    /// <summary>
    /// Ten frames let startup finish before the click, and the final dump takes the whole scene.
    /// </summary>
    const string NewSequence = "frames 10\nclick Canvas/Upper/Asset Panel/Asset Toolbar/New Sequence - Button\nframes 2\ndump";

    const string Sequence = "Canvas/Lower/Timeline/SequenceManager";

    /// <summary>
    /// Reads the rect size of the RectTransform at path.
    /// </summary>
    static Rect Rect(string path) { return Player.Resolve(path).GetComponent<RectTransform>().rect; }

    [Fact]
    public void DraggedSplittersResizeThePanelsAndTheSizesComeBackAfterARestart()
    {
        TestScene.OpenNewSequence();
        // Kept before the restart so the second boot uses the same folder.
        string folder = Application.persistentDataPath;
        Player.Run("choose \"Canvas/Upper/Asset Panel/Asset Toolbar/New Shape - Dropdown\" Circle\n"
            + "drag \"Canvas/Upper/Canvas Asset Splitter\" 1518 700 1418 700\ndrag \"Canvas/Vertical Splitter\" 900 422 900 522\n"
            + "drag \"" + Sequence + "/Sequence Splitter\" 238 200 138 200\nframes 2");

        // Each panel grows by 100 px and its neighbour shrinks by as much.
        Assert.Equal((500f, 776f), (Rect("Canvas/Upper/Asset Panel").width, Rect("Canvas/Upper/ViewManager").width));
        // The vertical splitter moved down 100 px: the sequence panel is 452 high and the upper
        // area is 532.
        Assert.Equal((452f, 532f), (Rect(Sequence).height, Rect("Canvas/Upper").height));
        Assert.Equal((1300f, 136f), (Rect(Sequence + "/Tracks").width, Rect(Sequence + "/Titles").width));
        // The timeline starts at x 140 with 130 px/s: a drop at x 400 lands at 2 s.
        Player.Run("drag \"" + TestScene.AssetsContent + "RecordingAsset(Clone)\" 1700 1000 \"" + TestScene.TracksContent + "Track#1/Content\" 400 286\nquit");
        // A drop at x 400 lands at (400 - 140) / 130 = 2 s.
        Assert.Equal(2f, TestScene.Document.ActiveSequence.TrackModelList[0].ItemModelList.Single().EditStartTime, 3);

        Player.Boot(folder);
        string dump = Player.Run("frames 10\ndump");

        // The stored size is written as a float, 500.0.
        Assert.Contains("\"CanvasAssetSplitterSize\":500.0", File.ReadAllText(Path.Combine(folder, "InterfaceSettings.json")));
        Assert.Contains("Canvas Asset Splitter [size 500]", dump);
        Assert.Contains("Vertical Splitter [size 452]", dump);
        Assert.Contains("Sequence Splitter [size 1300]", dump);
        Assert.Equal((500f, 452f, 1300f), (Rect("Canvas/Upper/Asset Panel").width, Rect(Sequence).height, Rect(Sequence + "/Tracks").width));
        // A further drag starts from the restored size.
        Player.Run("drag \"Canvas/Upper/Canvas Asset Splitter\" 1418 700 1368 700\nframes 1");
        // The restored 500 plus a further 50 px drag gives 550.
        Assert.Equal(550f, Rect("Canvas/Upper/Asset Panel").width);
    }

    [Fact]
    public void ApplicationSettingsAreReadAtStart()
    {
        // Non-default values (20 s, PAL, a 300 px splitter) show whether each file was read.
        Player.Boot(Folder("{\"DefaultDuration\":20,\"DefaultFormat\":\"PAL\",\"Version\":1.0}", "{\"CanvasAssetSplitterSize\":300,\"Version\":1.0}"));
        string dump = Player.Run(NewSequence);

        Assert.Contains("Duration: 20 secs", dump);
        Assert.Contains("Canvas Asset Splitter [size 300]", dump);
        Assert.Equal(Format.PAL, PreferencesManager.Instance.ApplicationSettings.DefaultFormat);
    }

    /// <summary>
    /// The cases are version 0.9 files, empty files and truncated JSON. Each must give the 10 s
    /// duration, the 400 px splitter and version 1.
    /// </summary>
    [Theory]
    [InlineData("{\"DefaultDuration\":20,\"Version\":0.9}", "{\"CanvasAssetSplitterSize\":300,\"Version\":0.9}")]
    [InlineData("", "")]
    [InlineData("{\"DefaultDuration\":20", "{\"CanvasAssetSplitterSize\":")]
    public void OlderEmptyOrMalformedFilesFallBackToTheDefaults(string applicationSettings, string interfaceSettings)
    {
        Player.Boot(Folder(applicationSettings, interfaceSettings));
        string dump = Player.Run(NewSequence);

        Assert.Contains("Duration: 10 secs", dump);
        Assert.Contains("Canvas Asset Splitter [size 400]", dump);
        Assert.Equal(1f, PreferencesManager.Instance.ApplicationSettings.Version);
        Assert.DoesNotContain(Player.Log, l => l.Contains("Exception"));
    }
}
