/*
 * Panel row for a smoothing modifier, editing the float property "Smooth" through a slider and a
 * text field bounded to 0.001 through 1. Values are written through Constrain when a drag or text
 * entry ends, and Refresh puts the model's value back into both controls without raising their
 * events. A right-click clears the modifier selection, passes the click on and opens a menu whose
 * Reset stores 1 and whose Delete removes the row's modifier.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SmoothModifier : Modifier, IPointerClickHandler
{
    [SerializeField] private FXUISlider _fxSlider;
    [SerializeField] private InputField _inputField;

    /// <summary>
    /// The lower bound is 0.001 rather than 0, so the slider itself can never reach zero.
    /// </summary>
    private float minValue = 0.001f;
    private float maxValue = 1;
    private float defaultValue = 1;

    public override void Awake()
    {
        base.Awake();

        // Listeners fire only when a gesture ends, so each drag or edit writes one value.
        _fxSlider.onEndDrag.AddListener(() => FXUISlider_onEndDrag());
        _inputField.onEndEdit.AddListener((string text) => InputField_onEndEdit());
    }

    private void FXUISlider_onEndDrag()
    {
        float value = Constrain(_fxSlider.Slider.value, minValue, maxValue);
        SetProperty("Smooth", value);
    }

    private void InputField_onEndEdit()
    {
        string text = _inputField.text;
        // Text that is not a number leaves the property as it was, and the row shows it again.
        float value;
        if (!float.TryParse(text, out value))
        {
            Refresh();
            return;
        }
        SetProperty("Smooth", Constrain(value, minValue, maxValue));
    }

    public override void Refresh()
    {
        base.Refresh();

        // The range is set before the value on every refresh, so the value is placed within 0.001
        // to 1.
        _fxSlider.Slider.minValue = minValue;
        _fxSlider.Slider.maxValue = maxValue;
        _fxSlider.Slider.wholeNumbers = false;

        float value = ModifierModel.GetFloatProperty("Smooth");

        _inputField.SetSilently(value.ToString());
        _fxSlider.Slider.SetSilently(value);
    }

    public override void Reset()
    {
        base.Reset();
        SetProperty("Smooth", defaultValue);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // The selection is cleared before the base handling and the menu, so Reset and Delete
            // then act on this row.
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
