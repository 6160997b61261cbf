/*
 * Panel row for a multiplier modifier, editing the float property "Multiplier" through a slider
 * and a text field, both bounded to -10 through 10. Edits are written only when a drag or text
 * entry ends, after passing through Constrain, while Refresh copies the model's value back into
 * both controls silently. A right-click clears the modifier selection, passes the click on and
 * opens a menu with Reset and Delete.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiplierModifier : Modifier, IPointerClickHandler
{
    [SerializeField] private FXUISlider _fxSlider;
    [SerializeField] private InputField _inputField;

    /// <summary>
    /// Reset puts the multiplier back to 1, the value a newly added modifier gets.
    /// </summary>
    private float defaultValue = 1;
    /// <summary>
    /// Range set on the slider in Refresh and passed to Constrain on both edit paths.
    /// </summary>
    private float minValue = -10;
    private float maxValue = 10;

    public override void Awake()
    {
        base.Awake();

        // These listeners fire only when a gesture ends, so one value is written per drag or edit
        // rather than one per slider step.
        _fxSlider.onEndDrag.AddListener(() => FXUISlider_onEndDrag());
        _inputField.onEndEdit.AddListener((string text) => InputField_onEndEdit());
    }

    private void FXUISlider_onEndDrag()
    {
        float value = Constrain(_fxSlider.Slider.value, minValue, maxValue);
        SetProperty("Multiplier", value);
    }

    private void InputField_onEndEdit()
    {
        string text = _inputField.text;
        // Empty or non-numeric text leaves the property as it was, and the row shows it again.
        float value;
        if (!float.TryParse(text, out value))
        {
            Refresh();
            return;
        }
        SetProperty("Multiplier", Constrain(value, minValue, maxValue));
    }

    public override void Refresh()
    {
        base.Refresh();

        // The range is set on every refresh, before the value, so the value is placed within -10
        // to 10 rather than the slider's earlier range.
        _fxSlider.Slider.minValue = minValue;
        _fxSlider.Slider.maxValue = maxValue;
        _fxSlider.Slider.wholeNumbers = false;

        float value = ModifierModel.GetFloatProperty("Multiplier");

        _inputField.SetSilently(value.ToString());
        _fxSlider.Slider.SetSilently(value);
    }

    public override void Reset()
    {
        base.Reset();
        SetProperty("Multiplier", defaultValue);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // The whole selection is cleared before the base click handling and before the menu
            // opens, whose Reset and Delete then act on this row.
            ModifierManager.ResetSelection();
            base.OnPointerClick(eventData);

            ContextualMenu contextualMenu = ContextualMenuManager.Instance.CreateContextualMenu();
            contextualMenu.AddOption(this, "Reset", ContextualMenu_reset);
            contextualMenu.AddDivider();
            contextualMenu.AddOption(this, "Delete", null, KeyCode.Delete, ContextualMenu_delete);
            contextualMenu.Show();
        }
        else
        {
            base.OnPointerClick(eventData);
        }
    }

    private void ContextualMenu_reset(ContextualMenuOption contextualMenuOption)
    {
        Reset();
    }

    private void ContextualMenu_delete(ContextualMenuOption contextualMenuOption)
    {
        Delete();
    }
}
