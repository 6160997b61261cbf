/*
 * A modifier row that edits one float property, "Banking", which is kept between 0 and 100. The
 * slider commits its value when a drag ends and the text field commits when editing ends. Both
 * values pass through Constrain and then the base SetProperty, which runs a ModifyModifier
 * command. Refresh sets the slider's range and fills both controls from the model, and Reset
 * writes 0. A right click clears the selection, selects this row and opens a Reset/Delete menu;
 * any other click uses the base click handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BankingModifier : Modifier, IPointerClickHandler
{
    #region Inspector

    [SerializeField] private FXUISlider _fxSlider;
    [SerializeField] private InputField _inputField;

    #endregion

    /// <summary>
    /// These bounds set the slider range in Refresh and clamp every value committed from either
    /// control.
    /// </summary>
    private float minValue = 0;
    /// <summary>
    /// This is the value Reset writes.
    /// </summary>
    private float defaultValue = 0;
    private float maxValue = 100;

    #region Unity Functions

    public override void Awake()
    {
        base.Awake();

        _fxSlider.onEndDrag.AddListener(delegate
        {
            FXUISlider_onEndDrag();
        });

        _inputField.onEndEdit.AddListener(delegate
        {
            InputField_onEndEdit();
        });
    }
    #endregion

    #region Listeners

    private void FXUISlider_onEndDrag()
    {
        // Values are clamped as Constrain does it, min after max: 150 becomes 100 and -5 becomes
        // 0.
        float value = Constrain(_fxSlider.Slider.value, minValue, maxValue);
        SetProperty("Banking", value);
    }

    private void InputField_onEndEdit()
    {
        string stringValue = _inputField.text;
        // Empty or non-numeric text leaves the property as it was, and the row shows it again. The
        // current culture's decimal separator is used.
        float value;
        // For example, "abc" or "" fails to parse.
        if (!float.TryParse(stringValue, out value))
        {
            Refresh();
            return;
        }
        // A typed "250" is stored as 100. The command targets the item when one is set and
        // otherwise the track.
        SetProperty("Banking", Constrain(value, minValue, maxValue));
    }

    #endregion

    public override void Refresh()
    {
        base.Refresh();

        _fxSlider.Slider.minValue = minValue;
        _fxSlider.Slider.maxValue = maxValue;
        // Fractional values such as 12.5 are kept.
        _fxSlider.Slider.wholeNumbers = false;

        // Value
        float value = ModifierModel.GetFloatProperty("Banking");
        // ToString uses the current culture, as the TryParse above does, so the displayed text
        // parses back to the same number.
        _inputField.SetSilently(value.ToString());
        _fxSlider.Slider.SetSilently(value);
    }

    public override void Reset()
    {
        base.Reset();

        SetProperty("Banking", defaultValue);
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
            // A right click also passes through the base click timer, so a left click within 0.5 s
            // afterwards counts as a double click.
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
