using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the player's scene in a fresh persistent data folder, as the program starts.</summary>
public static class TestScene
{
    public const string AssetsContent = "Canvas/Upper/Asset Panel/Assets/Viewport/Content/";
    public const string TracksContent = "Canvas/Lower/Timeline/SequenceManager/Tracks/Tracks - ScrollView/Viewport/Content/";
    public const string TitlesContent = "Canvas/Lower/Timeline/SequenceManager/Titles/Titles - ScrollView/Viewport/Content/";

    public static DocumentModel Document => ApplicationManager.Instance.CurrentDocument;

    public static string Boot(bool documentTest = false)
    {
        string folder = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Player.Boot(folder, documentTest);
        return folder;
    }

    /// <summary>Boots and makes a new sequence (10 s NTSC: Position X, Position Y, Master) active through the asset panel.</summary>
    public static SequenceModel OpenNewSequence()
    {
        Boot();
        Player.Run("frames 2\nclick \"Canvas/Upper/Asset Panel/Asset Toolbar/New Sequence - Button\"\nframes 2\nclick \"" + AssetsContent + "SequenceAsset(Clone)\" double\nframes 2");
        return Document.ActiveSequence;
    }
}
