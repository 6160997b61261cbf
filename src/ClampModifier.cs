/*
 * A modifier row that edits four properties: a min bound and a max bound, each with a toggle that
 * turns it on or off. Each control commits through a base SetProperty overload. Toggles send a
 * bool. Input fields are parsed by their characterValidation: Decimal gives a float, Integer gives
 * an int, and any other setting throws NotImplementedException. Text that does not parse makes the
 * row call Refresh and show the stored value again. Refresh reads all four properties back into
 * the controls. Reset turns both bounds on at -10 and 10. Right-click handling matches the other
 * modifier rows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClampModifier : Modifier, IPointerClickHandler
{
    #region Inspector

    [SerializeField] private Toggle _isMinClampToggle;
    [SerializeField] private InputField _minClampInputField;
    [SerializeField] private Toggle _isMaxClampToggle;
    [SerializeField] private InputField _maxClampInputField;

    #endregion

    /// <summary>
    /// Reset uses this value for a symmetric range: MinClamp becomes -10 and MaxClamp becomes 10.
    /// </summary>
    private float defaultValue = 10f;

    #region Unity Functions

    public override void Awake()
    {
        base.Awake();

        // Each toggle change runs its own ModifyModifier command.
        _isMinClampToggle.onValueChanged.AddListener(delegate
        {
            SetProperty(_isMinClampToggle, "IsMinClamp");
        });

        // The inspector must set this field's characterValidation to Decimal or Integer, or the
        // base SetProperty throws.
        _minClampInputField.onEndEdit.AddListener(delegate
        {
            SetProperty(_minClampInputField, "MinClamp");
        });

        _isMaxClampToggle.onValueChanged.AddListener(delegate
        {
            SetProperty(_isMaxClampToggle, "IsMaxClamp");
        });

        _maxClampInputField.onEndEdit.AddListener(delegate
        {
            SetProperty(_maxClampInputField, "MaxClamp");
        });
    }

    #endregion

    public override void Refresh()
    {
        base.Refresh();

        // base.Refresh has already set the enabled toggle. This reads the four clamp properties.
        bool isMinClamp = ModifierModel.GetBoolProperty("IsMinClamp");
        float minClamp = ModifierModel.GetFloatProperty("MinClamp");
        bool isMaxClamp = ModifierModel.GetBoolProperty("IsMaxClamp");
        float maxClamp = ModifierModel.GetFloatProperty("MaxClamp");

        _isMinClampToggle.SetSilently(isMinClamp);
        _minClampInputField.SetSilently(minClamp.ToString());
        _isMaxClampToggle.SetSilently(isMaxClamp);
        _maxClampInputField.SetSilently(maxClamp.ToString());
    }

    public override void Reset()
    {
        base.Reset();

        // These are four separate SetProperty calls, so four separate commands run, one per
        // property.
        SetProperty("IsMinClamp", true);
        SetProperty("MinClamp", defaultValue * -1);
        SetProperty("IsMaxClamp", true);
        SetProperty("MaxClamp", defaultValue);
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
            // The menu's Delete option lists the Delete key, and both options act on this row.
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
