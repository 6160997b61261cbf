/*
 * Checks user feedback through scene dumps and the player log: status-bar messages with their
 * icons, fading, and a critical message that drops queued ones. It also covers a three-button
 * dialog, the test menu opening at the pointer, and cursor shapes. Appending Status to a script
 * dumps the status bar after its other commands.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FeedbackJobTests
{
    /// <summary>
    /// The leading newline lets this be appended to any script as its last command.
    /// </summary>
    const string Status = "\ndump Canvas/Status Bar";
    const string Circle = "choose Canvas/Upper/Asset Panel/Asset Toolbar/New Shape - Dropdown Circle";

    [Fact]
    public void StatusBarShowsQueuedMessagesWithTheirIconAndFadesThem()
    {
        TestScene.Boot();
        Player.Run("wait 4");
        // Adding a Circle queues two messages, and the first one shown is the asset message with
        // the Advance icon.
        string dump = Player.Run(Circle + Status);
        Assert.Contains("Message Icon [icon Advance]", dump);
        Assert.Contains("Message \"Adding Recording Asset:  + Circle\"", dump);

        // After 0.8 s the queued samples message has replaced it, reporting 600 samples for a
        // Circle.
        Assert.Contains("Message \"Adding Samples to Circle (600 samples)\"", Player.Run("wait 0.8" + Status));
        Player.Run("wait 2.5");
        Text text = Player.Resolve("Canvas/Status Bar/Message").GetComponent<Text>();
        // After 2.5 s more the text is partly faded, with alpha strictly between nearly opaque and
        // nearly clear.
        Assert.InRange(text.color.a, 0.05f, 0.95f);

        // One more second leaves no icon and empty text, and undo then posts a message with the
        // Undo icon.
        dump = Player.Run("wait 1" + Status);
        Assert.DoesNotContain("[icon", dump);
        Assert.Equal("", text.text);
        Assert.Contains("Message Icon [icon Undo]", Player.Run("key ctrl+z" + Status));
    }

    [Fact]
    public void ACriticalMessageDropsTheQueuedOnes()
    {
        string csv = Path.Combine(TestScene.Boot(), "bad.csv");
        File.WriteAllText(csv, "A,B\n1,2\n3,4\n");
        Player.Run("wait 4");
        // bad.csv has no Time column, and its import is tried while the Circle message is still
        // showing.
        string dump = Player.Run(Circle + "\nclick Canvas/Upper/Asset Panel/Asset Toolbar/Import - Button\n" + csv + Status);
        Assert.Contains("Message \"Adding Recording Asset:  + Circle\"", dump);

        dump = Player.Run("wait 0.8" + Status);
        // 0.8 s later the critical import error is shown where the queued samples message would
        // have been.
        Assert.Contains("Message Icon [icon Critical]", dump);
        Assert.Contains("Message \"bad.csv could not be imported as there was no 'Time' column.\"", dump);
    }

    [Fact]
    public void DialogShowsThreeButtonsAndEscapeAnswersOnlyOnce()
    {
        // The dialog is reached through SelfCheckJobTests.RunDocumentTest, with 20 frames run
        // before the dump.
        string dump = SelfCheckJobTests.RunDocumentTest("frames 20\ndump Canvas/Dialog");
        Assert.Contains("Title \"This is a test title\"", dump);
        Assert.Contains("Priority Icon [icon Information]", dump);
        // Carriage returns are removed so the button-then-text match holds with either line
        // ending.
        Assert.Contains("Left - Button\n    Text \"Escape\"", dump.Replace("\r", ""));
        Assert.Contains("Middle - Button\n    Text \"None\"", dump.Replace("\r", ""));
        Assert.Contains("Right - Button\n    Text \"Execute\"", dump.Replace("\r", ""));

        // Escape answers the dialog; the Return that follows is ignored, so only Escape reaches
        // the log and the dialog ends hidden.
        dump = Player.Run("key escape\nkey return\ndump Canvas/Dialog");
        Assert.Contains("Escape", Player.Log);
        Assert.DoesNotContain("Execute", Player.Log);
        Assert.Contains("Dialog [hidden]", dump);
    }

    [Fact]
    public void TestMenuOpensAtThePointerAnswersItsOptionsAndClosesOnAnyKey()
    {
        TestScene.Boot();
        const string open = "click Canvas/Menu Bar/Test Menu - Button\nframes 2";
        string dump = Player.Run(open + "\ndump ContextualMenu");
        Assert.Contains("Label \"This isn't checked\"", dump);
        Assert.Contains("Key Combo \"Control+Shift+X\"", dump);
        Assert.Contains("Label \"No modifier or check\"", dump);
        Assert.True(Player.Resolve("ContextualMenu/Panel/ContextualMenuItem(Clone)#2/Indicator").GetComponent<Image>().enabled);
        Vector3[] corners = new Vector3[4];
        Player.Resolve("ContextualMenu/Panel").GetComponent<RectTransform>().GetWorldCorners(corners);
        // corners[1] from GetWorldCorners is the panel's top-left corner, expected at (60, 1068)
        // after the menu button click.
        Assert.Equal(new Vector3(60, 1068, 0), corners[1]);

        // Clicking the second item logs its callback with the checked label and closes the menu.
        Player.Run("click ContextualMenu/Panel/ContextualMenuItem(Clone)#2\nframes 2");
        Assert.Contains("CallbackB This is checked", Player.Log);
        Assert.Null(Player.TryResolve("ContextualMenu"));

        // Any key closes the menu without running an item's callback.
        Player.Run(open + "\nkey a\nframes 1");
        Assert.Null(Player.TryResolve("ContextualMenu"));
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("CallbackA"));
    }

    [Fact]
    public void CursorShapeFollowsCanvasViewAndSplitters()
    {
        TestScene.Boot();
        // Clicks the path and returns the first line of a full dump, which carries the cursor.
        string Cursor(string path) => Player.Run("click " + path + "\ndump").Split('\n')[0];
        Assert.Contains("cursor Cross", Cursor("Canvas/Upper/Canvas Panel/Drawing Canvas"));
        Assert.Contains("cursor Default", Cursor("Canvas/Upper/ViewManager/View"));
        Assert.Contains("cursor SplitHorizontal", Cursor("Canvas/Vertical Splitter"));
        Assert.Contains("cursor SplitVertical", Cursor("Canvas/Upper/Canvas Asset Splitter"));
        // The same view now gives Arrow where it gave Default earlier, so the expected cursor
        // depends on the clicks that came before.
        Assert.Contains("cursor Arrow", Cursor("Canvas/Upper/ViewManager/View"));
    }
}
