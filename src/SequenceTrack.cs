/*
 * Track row in the sequence view: Setup stores its model and manager and sets which drag types its
 * drop zone accepts, while pointer presses and releases are passed on to the SequenceManager
 * singleton. Selection state lives in _isSelected and decides, on release, whether the row becomes
 * the EventSystem's selected object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SequenceTrack : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    bool _isSelected = false;

    // Serialized
    [SerializeField]
    Image _backgroundImage;

    [SerializeField]
    DropZone _dropZone;

    public GameObject Content;

    // Privates
    TrackModel _trackModel;
    public TrackModel TrackModel { get { return _trackModel; } }

    SequenceManager _sequenceManager;
    public SequenceManager SequenceManager { get { return _sequenceManager; } }

    // Methods
    public void Setup(TrackModel trackModel, SequenceManager sequenceManager)
    {
        this._trackModel = trackModel;
        this._sequenceManager = sequenceManager;

        // Master tracks accept no drops; every other track accepts only recording assets.
        if (this._trackModel.DestinationDimension == DestinationDimension.Master)
        {
            this._dropZone.DropList.Clear();
        }
        else
        {
            this._dropZone.DropList = new List<DragDropObjectType>()
        {
            DragDropObjectType.RecordingAsset
        };
        }
    }

    public void Refresh()
    {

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
        // Deselect only clears the flag, so the background keeps this color until
        // SetBackgroundColor is called.
        this._backgroundImage.color = FXUIStyle.GetColor(FXColor.Selection);
    }

    public void Deselect()
    {
        _isSelected = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Goes through the singleton instance, not the manager passed to Setup.
        SingletonMonoBehaviour<SequenceManager>.Instance.OnSequenceTrackPointerDown(eventData, this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        SingletonMonoBehaviour<SequenceManager>.Instance.OnSequenceTrackPointerUp(eventData, this);

        // Checked after the manager has handled the release, so a selection made there applies
        // here.
        if (_isSelected)
        {
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {

    }
}
