using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base UI for one modifier on either a track or an item. Property edits and deletes go through
/// CommandManager commands.
/// </summary>
public abstract class Modifier : MonoBehaviour, IPointerClickHandler
{
    #region Inspector

    [SerializeField] private Image _backgroundImage;
    [SerializeField] private Toggle _isEnabledToggle;
    [SerializeField] private Button _resetButton;

    #endregion

    protected ModifierModel modifierModel;
    public ModifierModel ModifierModel => modifierModel;
    protected ModifierManager modifierManager;
    public ModifierManager ModifierManager => modifierManager;
    protected SequenceModel sequenceModel;
    protected TrackModel trackModel;
    protected ItemModel itemModel;
    private bool _isSelected;

    private bool oneClick = false;
    private bool isTimerRunning = false;
    private float timerForDoubleClick;
    private float doubleClickSpeed = 0.5f;

    #region Unity Functions

    public virtual void Awake()
    {
        // Every subclass gets the "IsEnabled" toggle and a reset button from this method, so
        // overrides must call base.Awake.
        _isEnabledToggle.onValueChanged.AddListener(delegate
        {
            SetProperty(_isEnabledToggle, "IsEnabled");
        });

        _resetButton.onClick.AddListener(delegate
        {
            ResetButton_onClick();
        });
    }
    #endregion

    #region Listeners

    private void ResetButton_onClick()
    {
        Reset();
    }

    #endregion

    #region Reset / Delete

    /// <summary>
    /// Does nothing here. Subclasses write their own defaults.
    /// </summary>
    public virtual void Reset()
    {

    }

    public void Delete()
    {
        if (itemModel != null)
        {
            // An item takes precedence over its track, which an item row is also set up with.
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new RemoveModifier(sequenceModel, itemModel, modifierModel));
        }
        else if (trackModel != null)
        {
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new RemoveModifier(sequenceModel, trackModel, modifierModel));
        }
    }

    #endregion

    #region Shared UI Events

    /// <summary>
    /// Sets a modifier property on UI changed
    /// </summary>
    protected void SetProperty(Toggle toggle, string name)
    {
        SetProperty(name, toggle.isOn);
    }

    /// <summary>
    /// Sets a modifier property on UI changed
    /// </summary>
    protected void SetProperty(Slider slider, string name)
    {
        // Float
        if (!slider.wholeNumbers)
        {
            float value = slider.value;
            // The wholeNumbers setting decides the stored type. An int property fed through a
            // float path would be stored under a different type.
            SetProperty<float>(name, value);
        }
        // Int
        else
        {
            int value = (int)slider.value;
            SetProperty<int>(name, value);

        }
    }

    /// <summary>
    /// Sets a modifier property on UI changed
    /// </summary>
    protected void SetProperty(InputField inputField, string name)
    {
        // Float. Text that is no number leaves the property as it was, and the row shows it again.
        if (inputField.characterValidation == InputField.CharacterValidation.Decimal)
        {
            string stringValue = inputField.text;
            float value;
            if (!float.TryParse(stringValue, out value))
            {
                Refresh();
                return;
            }
            SetProperty<float>(name, value);
        }
        // Int
        else if (inputField.characterValidation == InputField.CharacterValidation.Integer)
        {
            string stringValue = inputField.text;
            int value;
            if (!int.TryParse(stringValue, out value))
            {
                Refresh();
                return;
            }
            SetProperty<int>(name, value);
        }
        // Not implemented
        else
        {
            // Any validation other than Decimal or Integer has no mapping to a property type.
            throw new System.NotImplementedException();
        }

    }


    #endregion

    /// <summary>
    /// The model is left as it is; the returned copy of its property list is what the command
    /// applies. Item takes precedence over track, as in Delete.
    /// </summary>
    protected void SetProperty<T>(string name, T value)
    {
        // Copy of the properties with this one set, applied by the command
        System.Collections.Generic.List<ModifierProperty> modifierProperties = ModifierModel.SetProperty<T>(name, value);
        if (itemModel != null)
        {
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new ModifyModifier(sequenceModel, itemModel, modifierModel, modifierProperties));
        }
        else if (trackModel != null)
        {
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new ModifyModifier(sequenceModel, trackModel, modifierModel, modifierProperties));
        }
        else
        {
            // Calling this before Setup has supplied a track or item throws.
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Must be called before any click or edit, because every handler depends on these references.
    /// </summary>
    public void Setup(SequenceModel sequenceModel, TrackModel trackModel, ItemModel itemModel, ModifierModel modifierModel, ModifierManager modifierManager)
    {
        this.sequenceModel = sequenceModel;
        this.trackModel = trackModel;
        this.itemModel = itemModel;
        this.modifierModel = modifierModel;
        this.modifierManager = modifierManager;
    }

    public virtual void Refresh()
    {
        // Is Enabled
        bool isEnabled = ModifierModel.GetBoolProperty("IsEnabled");
        _isEnabledToggle.SetSilently(isEnabled);
    }

    public ModifierType GetModifierType()
    {
        return modifierModel.ModifierType;
    }

    /// <summary>
    /// Selects the asset and highlights it with the selection color
    /// </summary>
    public void Select()
    {
        _isSelected = true;
        _backgroundImage.color = FXUIStyle.GetColor(FXColor.Selection);
    }

    /// <summary>
    /// Deselects the asset
    /// </summary>
    public void Deselect()
    {
        // The background keeps the selection color. Callers are expected to restore it through
        // SetBackgroundColor.
        _isSelected = false;
    }

    public void SetBackgroundColor(FXColor fXColor)
    {
        _backgroundImage.color = FXUIStyle.GetColor(fXColor);
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // Clicks alternate between arming and resolving. A second click within 0.5 seconds counts
        // as a double click, and a later one counts as a new single click and disarms.
        if (!oneClick)
        {
            // Single click setup
            oneClick = true;
            timerForDoubleClick = Time.time;

            // The first click of a double click still selects, so DoubleClick always follows a
            // SingleClick.
            SingleClick(eventData);
        }
        else
        {
            // Doule click setup
            oneClick = false;

            // Double clicked
            if ((Time.time - timerForDoubleClick) < doubleClickSpeed)
            {
                DoubleClick(eventData);
            }
            // Single clicked
            else
            {
                SingleClick(eventData);
            }
        }
    }

    /// <summary>
    /// Handles a single click by selecting this modifier
    /// </summary>
    public virtual void SingleClick(PointerEventData eventData)
    {
        // Non-ctrl click
        if (!SingletonMonoBehaviour<KeyboardManager>.Instance.IsUngroupedSelectPressed())
        {
            // Select, but not allow mulitselection
            ModifierManager.ResetSelection();
        }

        // Select
        ModifierManager.AddRemoveSelection(modifierModel);

        // EventSystem for modifier context menu navigation and shortcuts
        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }

    public virtual void DoubleClick(PointerEventData eventData)
    {
        ModifierManager.DoubleClickModifier(modifierModel);
    }

    /// <summary>
    /// Clamps a value between two values
    /// </summary>
    protected float Constrain(float value, float min, float max)
    {
        // If min is greater than max, the result is always min. For example, Constrain(150, 0,
        // 100) gives 100.
        value = System.Math.Min(max, value);
        value = System.Math.Max(min, value);

        return value;
    }
}
