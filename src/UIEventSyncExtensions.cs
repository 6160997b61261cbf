/*
 * Sets the value of a Slider, Toggle, InputField or Dropdown without notifying its listeners, and
 * can destroy a Dropdown's child list object.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIEventSyncExtensions{

    /// <summary>
    /// Every call for a given control type shares one empty event; because it holds no listeners,
    /// swapping it in mutes the change.
    /// </summary>
    private static Slider.SliderEvent emptySliderEvent = new Slider.SliderEvent();
    public static void SetSilently(this Slider instance, float value) {
        var originalSliderValueChanged = instance.onValueChanged;
        instance.onValueChanged = emptySliderEvent;
        instance.value = value;
        // Putting the original event back after the assignment lets later changes notify the
        // listeners again.
        instance.onValueChanged = originalSliderValueChanged;
    }

    private static Toggle.ToggleEvent emptyToggleEvent = new Toggle.ToggleEvent();
    public static void SetSilently(this Toggle instance, bool value) {
        var originalToggleValueChanged = instance.onValueChanged;
        instance.onValueChanged = emptyToggleEvent;
        instance.isOn = value;
        instance.onValueChanged = originalToggleValueChanged;
    }

    private static InputField.OnChangeEvent emptyInputFieldEvent = new InputField.OnChangeEvent();
    public static void SetSilently(this InputField instance, string value) {
        var originalInputEventValueChanged = instance.onValueChanged;
        instance.onValueChanged = emptyInputFieldEvent;
        instance.text = value;
        instance.onValueChanged = originalInputEventValueChanged;
    }

    private static Dropdown.DropdownEvent emptyDropdownEvent = new Dropdown.DropdownEvent();
    public static void SetSilently(this Dropdown instance, int value) {
        var originalDropdownValueChanged = instance.onValueChanged;
        instance.onValueChanged = emptyDropdownEvent;
        instance.value = value;
        instance.onValueChanged = originalDropdownValueChanged;
    }
        
    public static void Cleanup(this Dropdown instance) {
        // Destroys a child named Dropdown List if one exists; Destroy is deferred to the end of
        // the frame, so the object still exists for the rest of this one.
        if (instance.gameObject.transform.Find("Dropdown List") != null) {
            GameObject destroyThis = instance.gameObject.transform.Find("Dropdown List").gameObject;
            GameObject.Destroy(destroyThis);
        }
    }
}
