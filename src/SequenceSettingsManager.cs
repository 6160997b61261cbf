using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits a sequence's name, duration and format. The Execute answer (Apply, Enter) runs
/// ModifySequenceSettings with the fields' values; the Escape answer changes nothing.
/// </summary>
public class SequenceSettingsManager : PopupWindowManager<SequenceSettingsManager>
{
    [SerializeField] private InputField _nameInputField;
    [SerializeField] private InputField _durationInputField;
    [SerializeField] private FXUIDropdown _formatDropdown;

    private SequenceModel _sequenceModel;
    private Format _format;

    public void SetSequenceModel(SequenceModel sequenceModel)
    {
        _sequenceModel = sequenceModel;
        _format = sequenceModel.Format;

        _nameInputField.text = sequenceModel.Name;
        _durationInputField.text = sequenceModel.Duration.ToString(CultureInfo.InvariantCulture);

        SequenceAsset.AddFormatDropdown(_formatDropdown, sequenceModel.Format);
        _formatDropdown.SetCallback((callbackString) =>
        {
            _format = SequenceAsset.GetFormatFromCallbackString(callbackString);
        });
    }

    /// <summary>
    /// Applies before hiding and calling back, so the callback sees the changed sequence.
    /// </summary>
    protected override void Button_onClick(Action<ButtonRole> callbackFunction, ButtonRole buttonRole)
    {
        if (buttonRole == ButtonRole.Execute && _sequenceModel != null)
        {
            ApplySettings();
        }
        base.Button_onClick(callbackFunction, buttonRole);
    }

    /// <summary>
    /// A duration that is not a number keeps the sequence's duration.
    /// </summary>
    private void ApplySettings()
    {
        SequenceSettings sequenceSettings = new SequenceSettings(_sequenceModel);
        sequenceSettings.Name = _nameInputField.text;

        float duration;
        if (float.TryParse(_durationInputField.text, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            sequenceSettings.Duration = duration;
        }
        else
        {
            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Warning, "\"" + _durationInputField.text + "\" is not a duration");
        }

        if (_format != Format.Unknown)
        {
            sequenceSettings.Format = _format;
        }

        SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new ModifySequenceSettings(_sequenceModel, sequenceSettings));
    }
}
