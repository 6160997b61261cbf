using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the player's scene in a fresh persistent data folder, as the program starts.</summary>
public static class TestScene
{
    public static string Boot(bool documentTest = false)
    {
        string folder = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Player.Boot(folder, documentTest);
        return folder;
    }
}
