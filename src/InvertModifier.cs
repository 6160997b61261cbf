/*
 * A modifier row that edits one property, "Pivot", through a single input field. The value is
 * parsed by the base SetProperty according to the field's characterValidation. Refresh shows the
 * stored value, and Reset writes 0. Right-click handling matches the other modifier rows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvertModifier : Modifier, IPointerClickHandler
{
    #region Inspector

    [SerializeField] private InputField _pivotInputField;

    #endregion

    /// <summary>
    /// Reset writes this value to "Pivot".
    /// </summary>
    private float defaultValue = 0;

    #region Unity Functions

    public override void Awake()
    {
        base.Awake();

        _pivotInputField.onEndEdit.AddListener(delegate
        {
            // Text that does not parse calls Refresh, so the stored pivot is shown again.
            SetProperty(_pivotInputField, "Pivot");
        });
    }
    #endregion

    public override void Refresh()
    {
        base.Refresh();

        float pivot = ModifierModel.GetFloatProperty("Pivot");
        // The text uses current-culture formatting, which the base parser reads back.
        _pivotInputField.SetSilently(pivot.ToString());
    }

    public override void Reset()
    {
        base.Reset();

        SetProperty("Pivot", defaultValue);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Check for right-click contextual menu
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // Select, but not allow mulitselection
            ModifierManager.ResetSelection();

            // Select this modifier
            base.OnPointerClick(eventData);

            // Contextual menu items
            ContextualMenu contextualMenu = SingletonMonoBehaviour<ContextualMenuManager>.Instance.CreateContextualMenu();
            // The reset and delete handlers ignore the option argument.
            contextualMenu.AddOption(this, "Reset", ContextualMenu_reset);
            contextualMenu.AddDivider();
            contextualMenu.AddOption(this, "Delete", null, KeyCode.Delete, ContextualMenu_delete);
            contextualMenu.Show();
        }
        else
        {
            // Select this modifier
            base.OnPointerClick(eventData);
        }
    }

    #region Contextual Menu

    private void ContextualMenu_reset(ContextualMenuOption contextualMenuOption)
    {
        Reset();
    }

    private void ContextualMenu_delete(ContextualMenuOption contextualMenuOption)
    {
        Delete();
    }

    #endregion
}
