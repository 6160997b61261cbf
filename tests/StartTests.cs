/*
 * Boots the player in a fresh data folder and checks that it starts with an empty document and no
 * active sequence, showing the new-document message and the import button.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensAnEmptyDocumentWithDefaultPreferences()
    {
        TestScene.Boot();
        string dump = Player.Run("frames 2\ndump");

        DocumentModel document = ApplicationManager.Instance.CurrentDocument;
        Assert.NotNull(document);
        Assert.Empty(document.AssetModelList);
        Assert.Null(document.ActiveSequence);
        Assert.Contains("Message \"New document\"", dump);
        Assert.Contains("Import - Button", dump);
    }
}
