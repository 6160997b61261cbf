/*
 * Displays one asset as a row in the asset list and turns pointer clicks and name edits into
 * selection changes and commands. AssetManager takes a pooled row, calls Setup to bind the model
 * and itself, then colours the row and calls Refresh, which each subclass implements to fill its
 * fields. Clicks are split into single and double clicks here and passed to the manager, which
 * owns the selection list. Finishing a name edit runs a ModifyAsset command.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class Asset : MonoBehaviour, IPointerClickHandler
{
    protected bool _isSelected;

    [SerializeField]
    protected Image _backgroundImage;
    [SerializeField]
    protected Image _thumbnailImage;

    [SerializeField]
    protected InputField _nameInputField;
    [SerializeField]
    protected Text _detailsText;

    protected AssetModel assetModel;
    protected AssetManager assetManager;

    public AssetModel AssetModel
    {
        get { return assetModel; }
    }

    public AssetManager AssetManager
    {
        get { return assetManager; }
    }

    public void Awake()
    {
        // Unity raises onEndEdit when the field loses focus or input is submitted, and the command
        // carries the field text as the new name.
        _nameInputField.onEndEdit.AddListener(delegate { NameInputField_onEndEdit(); });
    }

    private void NameInputField_onEndEdit()
    {
        SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new ModifyAsset(assetModel, _nameInputField.text));
    }

    /// <summary>
    /// Clicks, name edits and Refresh all read these fields, so Setup must run first. Pooled rows
    /// are rebound on every rebuild.
    /// </summary>
    public void Setup(AssetModel assetModel, AssetManager assetManager)
    {
        this.assetModel = assetModel;
        this.assetManager = assetManager;
    }

    public AssetType GetAssetType()
    {
        return assetModel.AssetType;
    }

    public abstract void Refresh();

    public void Select()
    {
        _isSelected = true;
        _backgroundImage.color = FXUIStyle.GetColor(FXColor.Selection);
    }

    public void Deselect()
    {
        // The background is left as it is. The manager sets the stripe colour just before calling
        // this, so the row shows its stripe.
        _isSelected = false;
    }

    public void SetBackgroundColor(FXColor fxColor)
    {
        _backgroundImage.color = FXUIStyle.GetColor(fxColor);
    }

    /// <summary>
    /// Clicks alternate between arming and consuming the double-click timer: a second click within
    /// doubleClickSpeed counts as a double click, and a later one is treated as a fresh single
    /// click and arms the timer again.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (!oneClick)
        {
            oneClick = true;
            timerForDoubleClick = Time.time;
            SingleClick(eventData);
        }
        else
        {
            oneClick = false;
            // Example: a click at 10.0 s followed by one at 10.3 s is a double click, because 0.3
            // is less than 0.5. The first of the two clicks has already run SingleClick.
            if ((Time.time - timerForDoubleClick) < doubleClickSpeed)
            {
                DoubleClick(eventData);
            }
            else
            {
                oneClick = true;
                timerForDoubleClick = Time.time;
                SingleClick(eventData);
            }
        }
    }

    public virtual void SingleClick(PointerEventData eventData)
    {
        // Without the ungrouped-select key, clicking B while A is selected leaves only B selected.
        // With the key held, B is toggled and A stays.
        if (!SingletonMonoBehaviour<KeyboardManager>.Instance.IsUngroupedSelectPressed())
        {
            AssetManager.ResetSelection();     
        }
        AssetManager.AddRemoveSelection(assetModel);

        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }

    public virtual void DoubleClick(PointerEventData eventData)
    {
        AssetManager.DoubleClickAsset(assetModel);
    }

    bool oneClick = false;
    bool isTimerRunning;
    float timerForDoubleClick;
    private float doubleClickSpeed = 0.5f;
}
