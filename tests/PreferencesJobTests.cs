using UnityEngine.UI;
using Xunit;

public class PreferencesJobTests
{
    static string Folder(string applicationSettings, string interfaceSettings)
    {
        string folder = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "ApplicationSettings.json"), applicationSettings);
        File.WriteAllText(Path.Combine(folder, "InterfaceSettings.json"), interfaceSettings);
        return folder;
    }

    const string NewSequence = "frames 10\nclick Canvas/Asset Panel/Asset Toolbar/New Sequence - Button\nframes 2\ndump";

    [Fact]
    public void DraggedSplitterSizesComeBackAfterARestart()
    {
        string folder = TestScene.Boot();
        Player.Run("frames 10\ndrag Canvas/Canvas Asset Splitter 1518 700 1418 700\ndrag Canvas/Vertical Splitter 900 422 900 522\nquit");

        Player.Boot(folder);
        string dump = Player.Run("frames 10\ndump");

        Assert.Contains("\"CanvasAssetSplitterSize\":500.0", File.ReadAllText(Path.Combine(folder, "InterfaceSettings.json")));
        Assert.Contains("Canvas Asset Splitter [size 500]", dump);
        Assert.Contains("Vertical Splitter [size 452]", dump);
        Assert.Contains("Sequence Splitter [size 1200]", dump);
        Assert.Equal(500f, Player.Resolve("Canvas/Asset Panel").GetComponent<LayoutElement>().preferredWidth);
        Assert.Equal(452f, Player.Resolve("Canvas/SequenceManager").GetComponent<LayoutElement>().preferredHeight);
    }

    [Fact]
    public void ApplicationSettingsAreReadAtStart()
    {
        Player.Boot(Folder("{\"DefaultDuration\":20,\"DefaultFormat\":\"PAL\",\"Version\":1.0}", "{\"CanvasAssetSplitterSize\":300,\"Version\":1.0}"));
        string dump = Player.Run(NewSequence);

        Assert.Contains("Duration: 20 secs", dump);
        Assert.Contains("Canvas Asset Splitter [size 300]", dump);
        Assert.Equal(Format.PAL, PreferencesManager.Instance.ApplicationSettings.DefaultFormat);
    }

    [Theory]
    [InlineData("{\"DefaultDuration\":20,\"Version\":0.9}", "{\"CanvasAssetSplitterSize\":300,\"Version\":0.9}")]
    [InlineData("", "")]
    public void OlderOrEmptyFilesFallBackToTheDefaults(string applicationSettings, string interfaceSettings)
    {
        Player.Boot(Folder(applicationSettings, interfaceSettings));
        string dump = Player.Run(NewSequence);

        Assert.Contains("Duration: 10 secs", dump);
        Assert.Contains("Canvas Asset Splitter [size 400]", dump);
    }
}
