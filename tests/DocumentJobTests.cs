/*
 * Checks saving, new, opening, save-as, quitting and undo/redo by driving the player with scripted
 * clicks, keys and typed paths. Each run is then checked against TestScene.Document, the files on
 * disk and scene dumps. After a key that opens a file dialog, the next script line answers it with
 * a path, and an empty line cancels it. The last test calls CommandManager directly to check that
 * a MultiCommand is undone and redone as a whole.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>Jobs 2 (documents) and 3 (undo and redo), and the rules they rest on.</summary>
public class DocumentJobTests
{
    /// <summary>
    /// Quoted because the path contains spaces; choose selects an option of this dropdown by its
    /// label.
    /// </summary>
    const string Shapes = "\"Canvas/Upper/Asset Panel/Asset Toolbar/New Shape - Dropdown\"";

    [Fact]
    public void DocumentsJob_SaveNewOpenSaveAsQuit()
    {
        OpenNewSequence();
        string folder = Application.persistentDataPath;
        string path = Path.Combine(folder, "first.act"), path2 = Path.Combine(folder, "second.act");
        // A PAL sequence (the format enum's first value) with a recording on a track.
        Player.Run($"click \"Canvas/Lower/Timeline/SequenceManager/Header/Settings - Button\"\nframes 2\nchoose \"Canvas/Sequence Settings/Format - Dropdown\" PAL (25fps)\n"
            + $"click \"Canvas/Sequence Settings/Right - Button\"\nchoose {Shapes} Circle\n"
            + $"drag \"{AssetsContent}RecordingAsset(Clone)\" 1700 1000 \"{TracksContent}Track#1/Content\" 400 286");
        // Changing the format, adding a Circle and dragging it onto a track leave the document
        // dirty.
        Assert.True(Document.IsDirty);

        // The path answers the save dialog; saving sets FilePath, takes Name from the file name
        // without ".act", and clears the dirty flag.
        Player.Run($"key ctrl+s\n{path}");
        Assert.True(File.Exists(path));
        Assert.Equal(path, Document.FilePath);
        Assert.Equal("first", Document.Name);
        Assert.False(Document.IsDirty);

        // Ctrl+N gives an empty document whose dump shows neither the Circle row nor the sequence
        // name.
        string dump = Player.Run("key ctrl+n\ndump");
        Assert.Empty(Document.AssetModelList);
        Assert.DoesNotContain("Name [field \"Circle\"]", dump);
        Assert.DoesNotContain("Name - Text \"Sequence 1\"", dump);

        dump = Player.Run($"key ctrl+o\n{path}\ndump");
        Assert.Equal(path, Document.FilePath);
        // Opening restores the assets in their saved order, with the sequence still in PAL.
        Assert.Equal(new[] { "Circle", "Sequence 1" }, Document.AssetModelList.ConvertAll(a => a.Name));
        Assert.Contains("Name [field \"Circle\"]", dump);
        Assert.Contains("Name - Text \"Sequence 1\"", dump);
        Assert.False(Document.IsDirty);
        Assert.Equal(Format.PAL, Document.ActiveSequence.Format);
        // After 30 frames the line renderer path must have at least 100 vertices, so the opened
        // circle is drawn again.
        Assert.Matches(@"\[path \d{3,} vertices\]", Player.Run("frames 30\ndump SolidLineRenderer"));

        Player.Run($"choose {Shapes} \"Sin Curve\"");
        Assert.True(Document.IsDirty);
        // Save As writes to path2 and takes its name, while the first file keeps its contents
        // without "Sin Curve".
        Player.Run($"key ctrl+shift+s\n{path2}");
        Assert.Equal("second", Document.Name);
        Assert.False(Document.IsDirty);
        Assert.Contains("\"Sin Curve\"", File.ReadAllText(path2));
        Assert.DoesNotContain("\"Sin Curve\"", File.ReadAllText(path));

        Player.Run("key ctrl+q");
        Assert.True(Player.Ended);
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void DocumentsMistake_CancelledDialogOrMissingPathKeepsTheDocument()
    {
        string folder = TestScene.Boot();
        Player.Run($"choose {Shapes} Circle");
        DocumentModel document = Document;

        // The empty lines cancel the open, save and save-as dialogs; the final open names a file
        // that does not exist, then waits a second for the status bar.
        Player.Run($"key ctrl+o\n\nkey ctrl+s\n\nkey ctrl+shift+s\n\nkey ctrl+o\n{Path.Combine(folder, "missing.act")}\nwait 1");
        string status = Player.Run("dump Canvas/Status Bar");

        // The same document object survives, unsaved and dirty, no .act file was written, and the
        // failed open shows a critical status.
        Assert.Same(document, Document);
        Assert.Single(Document.AssetModelList);
        Assert.Equal(string.Empty, Document.FilePath);
        Assert.True(Document.IsDirty);
        Assert.Empty(Directory.GetFiles(folder, "*.act"));
        Assert.Contains("[icon Critical]", status);
        Assert.Contains("Could not open document", status);
    }

    [Fact]
    public void UndoRedoJob_KeysAndOpeningClearsHistory()
    {
        string folder = TestScene.Boot();
        string path = Path.Combine(folder, "document.act");
        // Undo removes the last shape added, leaving only Circle; Ctrl+Shift+Z then redoes it.
        Player.Run($"choose {Shapes} Circle\nchoose {Shapes} \"Sin Curve\"\nkey ctrl+z");
        Assert.Equal(new[] { "Circle" }, Document.AssetModelList.ConvertAll(a => a.Name));
        string dump = Player.Run("key ctrl+shift+z\ndump Canvas/Upper/Asset Panel/Assets");
        Assert.Contains("Name [field \"Sin Curve\"]", dump);
        Assert.Equal(2, Document.AssetModelList.Count);

        // Undo still works after saving, removing Sin Curve from the document that is open before
        // the next Ctrl+O.
        Player.Run($"key ctrl+s\n{path}\nkey ctrl+z");
        DocumentModel before = Document;
        Assert.Single(before.AssetModelList);
        // Opening clears the history: the undos and redo that follow leave the previous document
        // untouched and the opened one holding both saved assets.
        Player.Run($"key ctrl+o\n{path}\nkey ctrl+z\nkey ctrl+z\nkey ctrl+shift+z");
        Assert.Single(before.AssetModelList);
        Assert.Equal(2, Document.AssetModelList.Count);
    }

    [Fact]
    public void UndoMistake_EmptyHistoryDoesNothing()
    {
        TestScene.Boot();
        // Undo and redo on an empty history change nothing and log no exception or error.
        Player.Run("key ctrl+z\nkey ctrl+shift+z\nkey ctrl+z");
        Assert.Empty(Document.AssetModelList);
        Assert.False(Document.IsDirty);
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
    }

    [Fact]
    public void UndoAndRedoOfAMultiCommand()
    {
        TestScene.Boot();
        RecordingValue recording = new RecordingValue("Value");
        List<float> values = new List<float> { 1, 2 }, times = new List<float> { 0, 1 };
        // The three commands run as one history entry: add the recording, fill its samples, rename
        // it.
        CommandManager.Instance.ExecuteCommand(new MultiCommand(new List<Command> {
            new AddRecording(Document, recording), new AddValueSamples(recording, values, times), new ModifyAsset(recording, "Renamed") }));
        Assert.Equal("Renamed", recording.Name);

        // One Undo reverts all three parts: the asset is removed, the values are cleared and the
        // old name is back.
        CommandManager.Instance.Undo();
        Assert.Empty(Document.AssetModelList);
        Assert.Empty(recording.ValueList);
        Assert.Equal("Value", recording.Name);

        // Redo reapplies every part to the same recording object, and the asset panel shows the
        // new name after one frame.
        CommandManager.Instance.Redo();
        Assert.Same(recording, Assert.Single(Document.AssetModelList));
        Assert.Equal(values, recording.ValueList);
        Assert.Equal("Renamed", recording.Name);
        Assert.Contains("Name [field \"Renamed\"]", Player.Run("frames 1\ndump Canvas/Upper/Asset Panel/Assets"));
    }
}
