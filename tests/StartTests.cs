using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void StartOpensAnEmptyDocumentWithDefaultPreferences()
    {
        string data = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Player.Boot(data);
        string dump = Player.Run("frames 2\ndump");

        DocumentModel document = ApplicationManager.Instance.CurrentDocument;
        Assert.NotNull(document);
        Assert.Empty(document.AssetModelList);
        Assert.Null(document.ActiveSequence);
        Assert.True(PreferencesManager.Instance.ApplicationSettings.Version >= 1.0f);
        Assert.Contains("Message \"New document\"", dump);
        Assert.Contains("Import - Button", dump);
    }
}
