/*
 * Demonstrates the menu API: it asks the ContextualMenuManager singleton for a new menu, adds two
 * shortcut options, a divider and a plain option, then shows it. Each callback logs the label of
 * the option that was chosen.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContextualMenuButton : MonoBehaviour
{
    public void TestContextualMenu()
    {
        ContextualMenu contextualMenu = SingletonMonoBehaviour<ContextualMenuManager>.Instance.CreateContextualMenu();
        // Options and the divider become panel children in the order added, so the divider sits
        // between the second and third options.
        contextualMenu.AddOption(this, "This isn't checked", new List<ModifierKey>(){ModifierKey.Command}, KeyCode.A, CallbackA);
        contextualMenu.AddOption(this, true, "This is checked", new List<ModifierKey>(){ModifierKey.Control, ModifierKey.Shift}, KeyCode.X, CallbackB);
        contextualMenu.AddDivider();
        contextualMenu.AddOption(this, "No modifier or check", CallbackC);
        contextualMenu.Show();
    }

    public void CallbackA(ContextualMenuOption contextualMenuOption)
    {
        // Receives the same option object built by AddOption, so Label is the text passed there.
        Debug.Log("CallbackA: " + contextualMenuOption.Label);
    }

    public void CallbackB(ContextualMenuOption contextualMenuOption)
    {
        Debug.Log("CallbackB " + contextualMenuOption.Label);
    }

    public void CallbackC(ContextualMenuOption contextualMenuOption)
    {
        Debug.Log("CallbackC " + contextualMenuOption.Label);
    }
}
