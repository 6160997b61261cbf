/*
 * Title cell of a track: Setup stores the track model and manager, Refresh shows the track name,
 * and a press and release with little pointer movement counts as a click. Clicks feed a small
 * state machine of _oneClick and _timerForDoubleClick that tells single from double clicks; a
 * single click updates the manager's track selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class SequenceTrackTitle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    bool _isSelected = false;

    // Serialized
    [SerializeField]
    Image _backgroundImage;

    [SerializeField]
    Text _nameText;

    // Privates
    TrackModel _trackModel;
    public TrackModel TrackModel { get { return _trackModel; } }

    SequenceManager _sequenceManager;
    public SequenceManager SequenceManager { get { return _sequenceManager; } }


    /// <summary>
    /// True after a single click while waiting for a possible second one.
    /// </summary>
    bool _oneClick = false;
    bool _isTimerRunning;
    float _timerForDoubleClick;
    float _doubleClickSpeed = 0.5f;
    // Methods
    public void Setup(TrackModel trackModel, SequenceManager sequenceManager)
    {
        this._trackModel = trackModel;
        this._sequenceManager = sequenceManager;
    }

    public void Refresh()
    {
        if (this.SequenceManager != null && this.TrackModel != null)
        {
            this._nameText.text = this.TrackModel.Name;
        }
    }

    public void SetBackgroundColor(FXColor fXColor)
    {
        if (_backgroundImage != null)
        {
            _backgroundImage.color = FXUIStyle.GetColor(fXColor);
        }
    }

    public void Select()
    {
        _isSelected = true;
        this._backgroundImage.color = FXUIStyle.GetColor(FXColor.Selection);
    }

    public void Deselect()
    {
        _isSelected = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pointerDownPosition = Input.mousePosition;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        float distance = Vector3.Distance(_pointerDownPosition, Input.mousePosition);
        // Releases two or more scaled pixels away from the press are treated as drags and ignored;
        // the threshold grows with the display's scale factor.
        if (distance < 2 * _sequenceManager.RetinaScaler.ScaleFactor)
        {
            if (_oneClick == false)
            {
                _oneClick = true;
                _timerForDoubleClick = Time.time;
                SingleClick(eventData);

            }
            else
            {
                // Worked case: a first click at 1.0 s runs SingleClick; a second at 1.3 s gives
                // 0.3 < 0.5 and runs DoubleClick, so a double click always follows a single click.
                _oneClick = false;
                // A second click after more than 0.5 s becomes a new single click and starts a
                // fresh pair, so the next click can complete a double click.
                if (Time.time - _timerForDoubleClick < _doubleClickSpeed)
                {
                    DoubleClick(eventData);
                }
                else
                {
                    _oneClick = true;
                    _timerForDoubleClick = Time.time;
                    SingleClick(eventData);
                }
            }
        }

    }

    public virtual void SingleClick(PointerEventData eventData)
    {
        // Unless the ungrouped-select key is held, the selection is reset before this track is
        // passed to AddRemoveTrackSelection; holding the key keeps the other selections.
        if (SingletonMonoBehaviour<KeyboardManager>.Instance.IsUngroupedSelectPressed() == false)
        {
            this.SequenceManager.ResetSelection();
        }

        this.SequenceManager.AddRemoveTrackSelection(this._trackModel);
        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }

    public virtual void DoubleClick(PointerEventData eventData)
    {

    }
}
