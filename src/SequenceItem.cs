/*
 * Draws one recorded item as a block on a horizontal timeline and passes its pointer and drag
 * events to the SequenceManager given to Setup. Setup must run before Refresh or any handler,
 * because they all read the stored model and manager. Refresh builds the name and details labels
 * and then sizes the block from the model's edit times. The drag entry points record a MoveType
 * (Translate, In or Out) at drag start, and the manager receives that same value on every later
 * Drag and EndDrag call. GetDimensionAxisList expands the recording's dimensions into per-axis
 * choices.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SequenceItem : MonoBehaviour, 
                            IPointerDownHandler, 
                            IPointerUpHandler,
                            IPointerEnterHandler, 
                            IPointerExitHandler, 
                            IDragHandler,
                            IBeginDragHandler,
                            IEndDragHandler {
    
    /// <summary>
    /// Set by Select and cleared by Deselect. BeginDrag reads it to decide whether to replace the
    /// selection, and OnPointerUp reads it to decide whether to focus this object.
    /// </summary>
    private bool _isSelected;
    
    #pragma warning disable 0649 // disable unused variable warnings

    [SerializeField] private Image _backgroundImage;
    [SerializeField] private Text _nameText;
    [SerializeField] private Text _detailsText;

    [SerializeField] private GameObject _snapLeftIndicator;
    [SerializeField] private GameObject _snapRightIndicator;
	
	#pragma warning restore 0649

    private ItemModel _itemModel;
    private SequenceManager _sequenceManager;

    /// <summary>
    /// Written only by the three begin-drag entry points. Drag and EndDrag reuse it, so one drag
    /// keeps the mode it started with.
    /// </summary>
    private MoveType moveType;

    public ItemModel ItemModel {
        get { return _itemModel; }
    }
    
    public SequenceManager SequenceManager {
        get { return _sequenceManager; }
    }
    
    public void Setup (ItemModel itemModel, SequenceManager sequenceManager) {
        _snapLeftIndicator.SetActive(false);
        _snapRightIndicator.SetActive(false);
        _itemModel = itemModel;
        _sequenceManager = sequenceManager;
    }
    
    /// <summary>
    /// Returns one entry per axis of every dimension the source recording offers. When
    /// doesExcludeCurrent is true, the entry matching the model's current dimension and axis is
    /// removed.
    /// </summary>
    public List<SourceDimensionAxis> GetDimensionAxisList (bool doesExcludeCurrent) {
        var dimensionAxisList = new List<SourceDimensionAxis>();
        foreach (SourceDimension sourceDimension in this.ItemModel.SourceRecording.GetSourceDimensionList()) {
            // Value and FieldOfView give one entry with Axis.None, Position2D gives X and Y, and
            // each 3D kind gives X, Y and Z. A dimension not named in the switch adds nothing.
            switch (sourceDimension) {
                case SourceDimension.Value:
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Value, Axis.None));
                    break;
                case SourceDimension.Position2D:
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Position2D, Axis.X));
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Position2D, Axis.Y));
                    break;
                case SourceDimension.Position3D:
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Position3D, Axis.X));
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Position3D, Axis.Y));
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Position3D, Axis.Z));
                    break;
                case SourceDimension.Rotation3D:
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Rotation3D, Axis.X));
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Rotation3D, Axis.Y));
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Rotation3D, Axis.Z));
                    break;
                case SourceDimension.Scale3D:
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Scale3D, Axis.X));
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Scale3D, Axis.Y));
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.Scale3D, Axis.Z));
                    break;
                case SourceDimension.FieldOfView:
                    dimensionAxisList.Add(new SourceDimensionAxis(SourceDimension.FieldOfView, Axis.None));
                    break;
            }
        }
        
        // The loop keeps the last matching entry, and at most one entry is removed. For example,
        // Position3D with current axis Y returns X and Z. Remove finds the exact instance stored
        // here, since SourceDimensionAxis does not override Equals.
        if (doesExcludeCurrent) {
            SourceDimensionAxis currentAxis = null;
            foreach (SourceDimensionAxis dimensionAxis in dimensionAxisList) {
                if ((dimensionAxis.SourceDimension == this.ItemModel.SourceDimension) && 
                    (dimensionAxis.Axis == this.ItemModel.RecordingAxis)) {
                    currentAxis = dimensionAxis;
                }
            }
            if (currentAxis != null) {
                dimensionAxisList.Remove(currentAxis);
            }
        }
        
        return dimensionAxisList;
    }

    public void Refresh () {
        if (this.SequenceManager != null && this.ItemModel != null) {
            string nameText = string.Empty;
            nameText += this.ItemModel.Name;
            
            // The suffix appears only when the multiplier is not exactly 1, and the cast
            // truncates: 1.5 shows " [150%]" and 0.333 shows " [33%]".
            if (this.ItemModel.LengthMultiplier != 1f) {
                nameText += " [" + ((int)(this.ItemModel.LengthMultiplier * 100f)).ToString() + "%]";
            }
            
            _nameText.text = nameText;
            
            // The details label names the model's current dimension and axis.
            string detailsText = SequenceManager.GetStringFromDimensionAxis(new SourceDimensionAxis(
                this.ItemModel.SourceDimension, this.ItemModel.RecordingAxis));
            
            _detailsText.text = detailsText;
            TransformRefresh();
        }
        else {
            throw new NotImplementedException();
        }
    }
    
    public void TransformRefresh () {
        float startTime = _itemModel.EditStartTime;
        float endTime = _itemModel.EditEndTime;
        float startPixels = startTime * this.SequenceManager.PixelsPerSecond;
        float endPixels = endTime * this.SequenceManager.PixelsPerSecond;
        UpdateRectTransform(this.gameObject, startPixels, endPixels);
    }
    
    public void TransformRefresh (float editStartTime, float editEndTime) {
        float startPixels = editStartTime * this.SequenceManager.PixelsPerSecond;
        float endPixels = editEndTime * this.SequenceManager.PixelsPerSecond;
        UpdateRectTransform(this.gameObject, startPixels, endPixels);
    }

    /// <summary>
    /// Same arithmetic as SequenceDropItem.UpdateRectTransform. Horizontal offsets become
    /// startPixels and endPixels, the top offset is set to 0, and the bottom offset becomes the old
    /// bottom minus the old top, read before either is written.
    /// </summary>
    private void UpdateRectTransform (GameObject go, float startPixels, float endPixels) {
        float width = endPixels - startPixels;
        RectTransform rectTransform = (go.transform as RectTransform);
        float height = rectTransform.offsetMin.y - rectTransform.offsetMax.y;
        rectTransform.offsetMax = new Vector2(startPixels + width, 0f);
        rectTransform.offsetMin = new Vector2(startPixels, height);
    }

    /// <summary>
    /// Select sets the flag and paints the selection colour.
    /// </summary>
    public void Select () {
        _isSelected = true;
        _backgroundImage.color = FXUIStyle.GetColor(FXColor.Selection);
    }

    /// <summary>
    /// Only the flag is cleared. The background colour stays until SetBackgroundColor is called.
    /// </summary>
    public void Deselect () {
        _isSelected = false;
    }

    public void SetBackgroundColor (FXColor fXColor) {
        _backgroundImage.color = FXUIStyle.GetColor(fXColor);
    }

    public void LeftIndicatorVisible (bool visible) {
        _snapLeftIndicator.SetActive(visible);
    }

    public void RightIndicatorVisible (bool visible) {
        _snapRightIndicator.SetActive(visible);
    }

    // IPointerHandler

    public void OnPointerDown (PointerEventData eventData) {
        this.SequenceManager.OnSequenceItemPointerDown(eventData, this);
    }

    /// <summary>
    /// _isSelected is checked after the manager call, so any Select or Deselect made during that
    /// call decides whether the EventSystem focuses this object.
    /// </summary>
    public void OnPointerUp (PointerEventData eventData) {
        this.SequenceManager.OnSequenceItemPointerUp(eventData, this);

        if (_isSelected) {
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }

    public void OnPointerEnter (PointerEventData eventData) {
    }
	
	/// <summary>
	/// The BaseEventData handlers have the signature EventTrigger callbacks use. The enter and exit
	/// ones here do nothing.
	/// </summary>
	public void OnPointerEnterIn (BaseEventData eventData) {
    }
	
	public void OnPointerEnterOut (BaseEventData eventData) {
    }

    public void OnPointerExit (PointerEventData eventData) {
    }
	
	public void OnPointerExitInOut (BaseEventData eventData) {
    }

    public void OnDrag (PointerEventData eventData) {
        SequenceManager.Drag(this, moveType);
    }
	
	public void OnDragInOut (BaseEventData eventData) {
		// The cast throws InvalidCastException if the event data is not PointerEventData.
		OnDrag((PointerEventData)eventData);
	}

    /// <summary>
    /// A plain drag is Translate. OnBeginDragIn and OnBeginDragOut set In and Out before the shared
    /// BeginDrag runs.
    /// </summary>
    public void OnBeginDrag (PointerEventData eventData) {
        moveType = MoveType.Translate;
        BeginDrag();
    }
	
	public void OnBeginDragIn (BaseEventData eventData) {
        moveType = MoveType.In;
        BeginDrag();
    }
	
	public void OnBeginDragOut (BaseEventData eventData) {
        moveType = MoveType.Out;
        BeginDrag();
    }
	
	/// <summary>
	/// Dragging an unselected item first replaces the selection with this item alone. Dragging a
	/// selected item keeps the current selection, so the manager's BeginDrag receives the whole
	/// group.
	/// </summary>
	public void BeginDrag () {
		if (!_isSelected) {
            this.SequenceManager.ResetSelection();
            this.SequenceManager.AddRemoveItemSelection(_itemModel);
        }
        
        this.SequenceManager.BeginDrag(this, moveType);
	}

    public void OnEndDrag (PointerEventData eventData) {
        this.SequenceManager.EndDrag(this, moveType);
    }
	
	/// <summary>
	/// Ends the drag with the mode stored at its start, like OnEndDrag.
	/// </summary>
	public void OnEndDragInOut (BaseEventData eventData) {
		this.SequenceManager.EndDrag(this, moveType);
	}
}

/// <summary>
/// Pairs a dimension with one axis; Axis.None marks single-value dimensions. It has no Equals
/// override, so two instances with equal fields still compare as different.
/// </summary>
public class SourceDimensionAxis
{
    public SourceDimension SourceDimension;
    public Axis Axis;

    public SourceDimensionAxis(SourceDimension sourceDimension, Axis axis)
    {
        SourceDimension = sourceDimension;
        Axis = axis;
    }
}
