/*
 * Shows an item's name on a horizontal time strip, with a thumbnail sprite, a background tint and
 * two snap indicators. Setup stores the model and manager and hides both indicators. Refresh
 * writes the name and then calls TransformRefresh, which turns edit start and end times into
 * horizontal pixel offsets using the manager's PixelsPerSecond. The other methods only swap the
 * thumbnail sprite, recolour the background or toggle an indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SequenceDropItem : MonoBehaviour {

    #pragma warning disable 0649 // disable unused variable warnings

    [SerializeField] private Image _backgroundImage;
    [SerializeField] private Image _thumbnailImage;
    [SerializeField] private Text _nameText;
    [SerializeField] private Sprite _insertIcon;
    [SerializeField] private Sprite _overlayIcon;

    [SerializeField] private GameObject _snapLeftIndicator;
    [SerializeField] private GameObject _snapRightIndicator;
	
	#pragma warning restore 0649

    private ItemModel _itemModel;

    private SequenceManager _sequenceManager;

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
    /// Setup must have run first: if the manager or the model is null this throws
    /// NotImplementedException instead of drawing.
    /// </summary>
    public void Refresh () {
        if (this.SequenceManager != null && this.ItemModel != null) {
            _nameText.text = this.ItemModel.Name;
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

    /// <summary>
    /// Lays the block out from the given times instead of the model's EditStartTime and
    /// EditEndTime, and leaves the model unchanged.
    /// </summary>
    public void TransformRefresh (float editStartTime, float editEndTime) {
        float startPixels = editStartTime * this.SequenceManager.PixelsPerSecond;
        float endPixels = editEndTime * this.SequenceManager.PixelsPerSecond;
        UpdateRectTransform(this.gameObject, startPixels, endPixels);
    }

    /// <summary>
    /// The left offset becomes startPixels and the right offset becomes endPixels: 2 s to 5 s at
    /// 100 pixels per second gives x from 200 to 500, width 300. Height is read before either
    /// offset is written. The top offset is then pinned to 0 and the bottom offset set to the old
    /// bottom minus the old top, so a block whose top offset was already 0 keeps its bottom edge.
    /// </summary>
    private void UpdateRectTransform (GameObject go, float startPixels, float endPixels) {
        float width = endPixels - startPixels;
        RectTransform rectTransform = (go.transform as RectTransform);
        float height = rectTransform.offsetMin.y - rectTransform.offsetMax.y;
        rectTransform.offsetMax = new Vector2(startPixels + width, 0f);
        rectTransform.offsetMin = new Vector2(startPixels, height);
    }

    public void SetBackgroundColor (FXColor fXColor) {
        _backgroundImage.color = FXUIStyle.GetColor(fXColor);
    }

    public void ShowInsertIcon () {
        _thumbnailImage.sprite = _insertIcon;
    }

    public void ShowOverlayIcon () {
        _thumbnailImage.sprite = _overlayIcon;
    }

    public void LeftIndicatorVisible (bool visible) {
        _snapLeftIndicator.SetActive(visible);
    }

    public void RightIndicatorVisible (bool visible) {
        _snapRightIndicator.SetActive(visible);
    }
}
