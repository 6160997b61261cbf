/*
 * Tests the built-in document self-check that runs when the Player boots with DocumentTest on. The
 * check saves, reopens and compares a test document, shows a dialog and imports test.csv, and it
 * reports through log lines. RunDocumentTest runs the script in a fresh temporary folder and
 * deletes the documents afterwards; each test then inspects the log, the dump and the current
 * document.
 */
using Xunit;

public class SelfCheckJobTests
{
    /// <summary>Boots with DocumentTest and plays the script with the current directory in the temp folder: DocumentTest writes
    /// Desktop + "\TestDocument.act", a relative name when there is no Desktop folder.</summary>
    internal static string RunDocumentTest(string script, string dataPath = null)
    {
        string cwd = Directory.GetCurrentDirectory(), folder = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        // True turns DocumentTest on, and dataPath, when given, supplies the folder holding
        // test.csv.
        Player.Boot(folder, true, dataPath);
        // Set after booting so that a relative document name resolves inside the temporary folder.
        Directory.SetCurrentDirectory(folder);
        try { return Player.Run(script); }
        finally
        {
            // The finally block runs even when the script throws. It deletes the three documents
            // at the path built the same way as DocumentTest's, and File.Delete ignores files that
            // do not exist.
            foreach (string name in new[] { "TestDocument", "seralized1", "seralized2" })
                File.Delete(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + name + ".act"));
            Directory.SetCurrentDirectory(cwd);
        }
    }

    [Fact]
    public void SelfCheckSavesReopensComparesShowsItsDialogAndImportsTestCsv()
    {
        string dump = RunDocumentTest("frames 20\ndump");

        Assert.Contains(Player.Log, l => l.StartsWith("UnitTestManager: TestDocument was opened from "));
        Assert.Contains("UnitTestManager: SUCCESS! Reloaded document is the same as document in memory", Player.Log);
        Assert.Contains("RecordingModel was created from CSV successfully", Player.Log);
        Assert.Contains("Title \"This is a test title\"", dump);
        Assert.Contains("Priority Icon [icon Information]", dump);

        DocumentModel document = ApplicationManager.Instance.CurrentDocument;
        Assert.EndsWith("TestDocument", document.Name);
        Assert.NotNull(document.ActiveSequence);
        RecordingPosition csv = document.AssetModelList.OfType<RecordingPosition>().Single(r => r.Name == "test.csv");
        Assert.Equal(5, csv.PositionList.Count);
        // The imported CSV holds five positions, and the last has x 4.
        Assert.Equal(4f, csv.PositionList[4].x);
        Assert.Contains("Name [field \"test.csv\"]", dump);
    }

    [Fact]
    public void AnUnreadableTestCsvIsOnlyLogged()
    {
        string data = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        // The file has only a Value column; the import must fail and only log it, while the rest
        // of the self-check still succeeds.
        File.WriteAllText(Path.Combine(data, "test.csv"), "Value\n1\n2\n");
        string dump = RunDocumentTest("frames 20\ndump", data);

        Assert.Contains("Could not create RecordingModel from CSV", Player.Log);
        Assert.Contains("UnitTestManager: SUCCESS! Reloaded document is the same as document in memory", Player.Log);
        Assert.DoesNotContain(ApplicationManager.Instance.CurrentDocument.AssetModelList, a => a.Name == "test.csv");
        Assert.Contains("Title \"This is a test title\"", dump);
    }
}
