/*
 * Shows a sequence in the asset list and supplies static helpers for the sequence settings
 * dropdowns. Refresh fills in the name, a duration line and a short format label from the
 * SequenceModel. A right click resets the selection, lets the base class handle the click and
 * opens a contextual menu with export, delete and properties actions. The helpers convert between
 * the Format, Resolution and Rigging enums and dropdown options. Each option's callback string is
 * the enum member name and its display text is a readable label, and the FromCallbackString
 * methods turn that name back into a value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SequenceAsset : Asset, IPointerClickHandler
{
	[SerializeField]
	private Button _settingsButton;

	[SerializeField]
	private Text _formatText;

    #region Initialization
    
    #endregion

    #region Events

    /// <summary>
    /// The model is cast to SequenceModel, so calling this with a model of any other type throws an
    /// InvalidCastException.
    /// </summary>
    public override void Refresh()
	{
		// Refresh the name asset
		_nameInputField.text = assetModel.Name;

		// Refresh the details
		string detailsText = string.Empty;
		// Builds text such as "Duration: 12 secs" from the model's duration.
		detailsText += "Duration: ";
		detailsText += assetModel.Duration;
		detailsText += " secs";
		_detailsText.text = detailsText;

		// Refresh the format text
		SequenceModel sequenceModel = (SequenceModel)assetModel;
		// A format with no short label, such as Unknown, leaves the label empty.
		_formatText.text = GetShortFormat(sequenceModel.Format);
	}

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Right (aka, secondary) click
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // Reset any selections
            AssetManager.ResetSelection();

            // The selection is reset before the base class handles the click, so that handling
            // starts from an empty selection.
            base.OnPointerClick(eventData);

            // Create a contextual menu and add it with options to the root view manager
            ContextualMenu contextualMenu = ContextualMenuManager.Instance.CreateContextualMenu();

            // Exports
            contextualMenu.AddOption(this, "Save as HitFilm Composite Shot...", ContextualMenu_exportHitFilmComp);
            contextualMenu.AddDivider();
            // The null is cast to List<ModifierKey> to pick the overload that takes modifier keys
            // and a shortcut key; Delete is given with no modifiers.
            contextualMenu.AddOption(this, "Delete Sequence", (List<ModifierKey>)null, KeyCode.Delete, ContextualMenu_deleteSequence);

            // Properties
            contextualMenu.AddDivider();

            // Add the show details contextual menu option
            contextualMenu.AddOption(this, "Properties", ContextualMenu_sequenceProperties);

            // Show the contextual menu
            contextualMenu.Show();
        }
        else
        {
            // Clicks with any other button get only the base class's handling.
            base.OnPointerClick(eventData);
        }
    }

    private void ContextualMenu_exportHitFilmComp(ContextualMenuOption contextualMenuOption)
    {
        // Compares exact types, so a model of a type derived from SequenceModel is not exported.
        if (AssetModel.GetType() == typeof(SequenceModel))
        {
            ApplicationManager.Instance.SaveAsHitFilmCompositeShot((SequenceModel)AssetModel);
        }
    }

    private void ContextualMenu_deleteSequence(ContextualMenuOption contextualMenuOption)
    {
        // Deletes every selected asset, not only this one.
        SingletonMonoBehaviour<AssetManager>.Instance.DeleteSelectedAssets();
    }

    private void ContextualMenu_sequenceProperties(ContextualMenuOption contextualMenuOption)
    {
        SequenceSettingsManager sequenceSettingsManager = SequenceSettingsManager.Instance;

        // Nothing opens when no settings manager instance exists.
        if (sequenceSettingsManager != null)
        {
            sequenceSettingsManager.SetSequenceModel((SequenceModel)AssetModel);

            // The buttons are added before Show, so they are already in place when the panel
            // appears.
            sequenceSettingsManager.AddMiddleButton("Cancel", null, ButtonRole.Escape);
            sequenceSettingsManager.AddRightButton("Apply", null, ButtonRole.Execute);

            sequenceSettingsManager.Show();
        }
    }

    #endregion

    #region Helpers

    public static void AddFormatDropdown(FXUIDropdown dropdown, Format currentFormat)
    {
        dropdown.Reset();

        // Enum.GetValues returns members in order of their underlying values, which sets the
        // option order; Unknown is skipped so it is never offered.
        foreach (Format format in Enum.GetValues(typeof(Format)))
        {
            if (format == Format.Unknown)
            {
                continue;
            }

            // The enum name is the callback string that GetFormatFromCallbackString maps back; for
            // example, PALF is stored as "PALF" and shown as "PAL-50 (50fps)".
            string callbackString = Enum.GetName(typeof(Format), format);
            string displayString = callbackString;

            if (format != Format.Unknown)
            {
                displayString = GetLongFormat(format);
            }

            dropdown.AddDropdownOption(displayString, callbackString);

            // Selects the current format once its option exists; if currentFormat is Unknown, no
            // option is selected here.
            if (format == currentFormat)
            {
                dropdown.SilentlySetByCallbackString(callbackString);
            }
        }
    }

    public static string GetShortFormat(Format format)
    {
        // Members without a case, including Unknown, return an empty string.
        string shortFormat = string.Empty;

        switch (format)
        {
            case Format.PAL:
                {
                    shortFormat = "PAL";
                    break;
                }

            case Format.PALF:
                {
                    shortFormat = "PAL-50";
                    break;
                }

            case Format.NTSC:
                {
                    shortFormat = "NTSC";
                    break;
                }

            case Format.NTSCF:
                {
                    shortFormat = "NTSC-60";
                    break;
                }

            case Format.Film:
                {
                    shortFormat = "Film";
                    break;
                }

            case Format.Show:
                {
                    shortFormat = "Show";
                    break;
                }
        }

        return shortFormat;
    }

    /// <summary>
    /// Covers the same members as GetShortFormat with the frame rate added; members without a case
    /// return an empty string.
    /// </summary>
    public static string GetLongFormat(Format format)
    {
        string longFormat = string.Empty;

        switch (format)
        {
            case Format.PAL:
                {
                    longFormat = "PAL (25fps)";
                    break;
                }

            case Format.PALF:
                {
                    longFormat = "PAL-50 (50fps)";
                    break;
                }

            case Format.NTSC:
                {
                    longFormat = "NTSC (30fps)";
                    break;
                }

            case Format.NTSCF:
                {
                    longFormat = "NTSC-60 (60fps)";
                    break;
                }

            case Format.Film:
                {
                    longFormat = "Film (24fps)";
                    break;
                }

            case Format.Show:
                {
                    longFormat = "Show (48fps)";
                    break;
                }
        }

        return longFormat;
    }

    /// <summary>
    /// Compares the string with each member's name, case-sensitively; null or an unmatched string
    /// gives Format.Unknown.
    /// </summary>
    public static Format GetFormatFromCallbackString(string callbackString)
    {
        foreach (Format format in Enum.GetValues(typeof(Format)))
        {
            if (callbackString == Enum.GetName(typeof(Format), format))
            {
                return format;
            }
        }

        return Format.Unknown;
    }

    /// <summary>
    /// Follows the same pattern as AddFormatDropdown: Unknown is skipped and each label includes
    /// the pixel size.
    /// </summary>
    public static void AddResolutionDropdown(FXUIDropdown dropdown, Resolution currentResolution)
    {
        dropdown.Reset();

        foreach (Resolution resolution in Enum.GetValues(typeof(Resolution)))
        {
            if (resolution == Resolution.Unknown)
            {
                continue;
            }

            string callbackString = Enum.GetName(typeof(Resolution), resolution);
            string displayString = callbackString;

            if (resolution != Resolution.Unknown)
            {
                displayString = GetLongResolution(resolution);
            }

            dropdown.AddDropdownOption(displayString, callbackString);

            if (resolution == currentResolution)
            {
                dropdown.SilentlySetByCallbackString(callbackString);
            }
        }
    }

    /// <summary>
    /// Members without a case, including Unknown, return an empty string.
    /// </summary>
    public static string GetShortResolution(Resolution resolution)
    {
        string shortResolution = string.Empty;

        switch (resolution)
        {
            case Resolution.HD720:
                {
                    shortResolution = "HDTV 720p";
                    break;
                }

            case Resolution.HD:
                {
                    shortResolution = "HD 1080p";
                    break;
                }

            case Resolution.UHD:
                {
                    shortResolution = "UHD 2160p";
                    break;
                }
        }

        return shortResolution;
    }

    public static string GetLongResolution(Resolution resolution)
    {
        string longResolution = string.Empty;

        switch (resolution)
        {
            case Resolution.HD720:
                {
                    longResolution = "HDTV 720p (1280 x 720 px)";
                    break;
                }

            case Resolution.HD:
                {
                    longResolution = "HD 1080p (1920 x 1080 px)";
                    break;
                }

            case Resolution.UHD:
                {
                    longResolution = "UHD 2160p (3840 x 2160 px)";
                    break;
                }
        }

        return longResolution;
    }

    /// <summary>
    /// Unmatched or null strings give Resolution.Unknown.
    /// </summary>
    public static Resolution GetResolutionFromCallbackString(string callbackString)
    {
        foreach (Resolution resolution in Enum.GetValues(typeof(Resolution)))
        {
            if (callbackString == Enum.GetName(typeof(Resolution), resolution))
            {
                return resolution;
            }
        }

        return Resolution.Unknown;
    }

    public static void AddHitFilmRiggingDropdown(FXUIDropdown dropdown, Rigging currentRigging)
    {
        dropdown.Reset();

        // Every Rigging member is listed because none is skipped, and a member without a case
        // below is shown by its enum name.
        foreach (Rigging rigging in Enum.GetValues(typeof(Rigging)))
        {
            string callbackString = Enum.GetName(typeof(Rigging), rigging);
            string displayString = callbackString;

            switch (rigging)
            {
                case Rigging.MultipleParentedObjects:
                    displayString = "Multiple Parented Objects";
                    break;

                case Rigging.SingleObject:
                    displayString = "Single Object";
                    break;
            }

            dropdown.AddDropdownOption(displayString, callbackString);

            if (rigging == currentRigging)
            {
                dropdown.SilentlySetByCallbackString(callbackString);
            }
        }
    }

    public static Rigging GetHitFilmRiggingFromCallbackString(string callbackString)
    {
        foreach (Rigging rigging in Enum.GetValues(typeof(Rigging)))
        {
            if (callbackString == Enum.GetName(typeof(Rigging), rigging))
            {
                return rigging;
            }
        }

        // Unmatched strings fall back to SingleObject rather than to an unknown value.
        return Rigging.SingleObject;
    }

    #endregion
}
