/*
 * Draggable bar that resizes a target LayoutElement by writing its preferred width or height from
 * pointer movement. The axis comes from the target, not from _isHorizontal. A flexibleWidth other
 * than 1 selects width; otherwise a flexibleHeight other than 1 selects height; if both equal 1,
 * nothing resizes. Pointer down snapshots the start position and size, and Update applies the
 * change each frame until the left button is released. The enter, exit and up handlers keep the
 * split cursor during the whole drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FXUISplitter : FXUI, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private LayoutElement _resizeLayout;
    /// <summary>
    /// Affects only how the bar itself is drawn and laid out in OnSkinUI.
    /// </summary>
    [SerializeField] private bool _isHorizontal;

    private bool _isDragging = false;
    private bool _isPointerInside = false;

    private float _mouseStart;
    private float _elementStart;

    public FXUISplitter()
    {

    }

    public override void Awake()
    {
        base.Awake();
    }

    protected override void OnSkinUI()
    {
        base.OnSkinUI();

        GameObject lineObj = AddFindGameObject("Line", transform);
        Image lineImg = AddFindImage(lineObj);
        lineImg.color = FXUIStyle.GetColor(FXColor.FillPanelMinus2);
        LayoutElement le = AddFindLayoutElement(lineObj);

        // A non-horizontal splitter is a vertical bar of PaddingSmall thickness that stretches in
        // height. A horizontal one lies across and stretches in width.
        if(!_isHorizontal)
        {
            RemoveVerticalLayoutObject(gameObject);
            AddFindHorizontalLayoutGroup(gameObject);
            le.flexibleHeight = 1f;
            le.preferredWidth = FXUIStyle.GetSize(FXSize.PaddingSmall);
        }
        else
        {
            RemoveHorizontalLayoutObject(gameObject);
            AddFindVerticalLayoutGroup(gameObject);
            le.flexibleWidth = 1f;
            le.preferredHeight = FXUIStyle.GetSize(FXSize.PaddingSmall);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            _isDragging = true;
            // Both values are taken at press time, and every Update frame measures from this
            // snapshot.
            _mouseStart = GetMouseStartSize();
            _elementStart = GetElementStartSize();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            _isDragging = false;
        }

        // Releasing outside the bar restores the arrow here, because OnPointerExit skipped it
        // while dragging.
        if(!_isPointerInside)
        {
            SetDefaultCursor();
        }
    }

    private float GetMouseStartSize()
    {
        if(_resizeLayout != null)
        {
            if (_resizeLayout.flexibleWidth != 1f)
            {
                return Mathf.Round(Input.mousePosition.x);
            }
            else if (_resizeLayout.flexibleHeight != 1f)
            {
                return Mathf.Round(Input.mousePosition.y);
            }
        }

        return 0f;
    }

    private float GetElementStartSize()
    {
        if(_resizeLayout != null)
        {
            if (_resizeLayout.flexibleWidth != 1f)
            {
                if (_resizeLayout.minWidth < 1f)
                {
                    Debug.Log("Splitter requires a minimum width!");
                }
                // Reads the rendered rect rather than preferredWidth, so the drag starts from the
                // size actually on screen. A minWidth under 1 is only logged.
                return _resizeLayout.gameObject.GetComponent<RectTransform>().rect.width;
            }
            else if (_resizeLayout.flexibleHeight != 1f)
            {
                if (_resizeLayout.minHeight < 1f)
                {
                    Debug.Log("Splitter requires a minimum height!");
                }
                return _resizeLayout.gameObject.GetComponent<RectTransform>().rect.height;
            }
        }

        return 0f;
    }

    public override void Update()
    {
        base.Update();

        if(_isDragging)
        {
            float diff = 0;
            if (_resizeLayout != null)
            {
                if (_resizeLayout.flexibleWidth != 1f)
                {
                    // Width grows as the pointer moves left. Example: start x 500, element 300,
                    // pointer at 440, ScaleFactor 2 gives diff 30 and width 330, then it is
                    // floored at minWidth.
                    diff = _mouseStart - Input.mousePosition.x;
                    diff /= retinaScaler.ScaleFactor;
                    float next = Mathf.Round(_elementStart + diff);
                    next = System.Math.Max(next, _resizeLayout.minWidth);
                    _resizeLayout.preferredWidth = next;
                }
                else if (_resizeLayout.flexibleHeight != 1f)
                {
                    // Input.mousePosition counts y upward, so height grows as the pointer rises.
                    // Start y 200, element 150, pointer at 260 and ScaleFactor 1 give diff -60 and
                    // height 210.
                    diff = _mouseStart - Input.mousePosition.y;
                    diff /= retinaScaler.ScaleFactor;
                    float next = Mathf.Round(_elementStart - diff);
                    next = System.Math.Max(next, _resizeLayout.minHeight);
                    _resizeLayout.preferredHeight = next;
                }
            }
        }
    }

    public float GetSize()
    {
        if (_resizeLayout != null)
        {
            if (_resizeLayout.flexibleWidth != 1f)
            {
                return Mathf.Round(_resizeLayout.preferredWidth);
            }
            else if (_resizeLayout.flexibleHeight != 1f)
            {
                return Mathf.Round(_resizeLayout.preferredHeight);
            }
        }

        // -1 means there is no target or no resizable axis.
        return -1f;
    }

    /// <summary>
    /// Uses the same rounding and minimum floor as a drag. It does nothing in the cases where
    /// GetSize returns -1.
    /// </summary>
    public void SetSize(float value)
    {
        if (_resizeLayout != null)
        {
            if (_resizeLayout.flexibleWidth != 1f)
            {
                float nextVal = Mathf.Round(value);
                nextVal = System.Math.Max(nextVal, _resizeLayout.minWidth);
                _resizeLayout.preferredWidth = Mathf.Round(nextVal);
            }
            else if (_resizeLayout.flexibleHeight != 1f)
            {
                float nextVal = Mathf.Round(value);
                nextVal = System.Math.Max(nextVal, _resizeLayout.minHeight);
                _resizeLayout.preferredHeight = Mathf.Round(nextVal);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isPointerInside = true;
        SetSplitterCursor();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isPointerInside = false;
        if (!_isDragging)
        {
            SetDefaultCursor();
        }
    }

    private void SetSplitterCursor()
    {
        if(_resizeLayout != null)
        {
            if (_resizeLayout.flexibleWidth != 1f)
            {
                CursorManagerInstance.SetCursor(CursorShape.SplitVertical);
            }
            else if (_resizeLayout.flexibleHeight != 1f)
            {
                CursorManagerInstance.SetCursor(CursorShape.SplitHorizontal);
            }
        }
    }

    private void SetDefaultCursor()
    {
        CursorManagerInstance.SetCursor(CursorShape.Arrow);
    }
}
