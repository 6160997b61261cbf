/*
 * Builds a pop-up menu at runtime: callers add options and dividers, which are instantiated from
 * prefabs under the panel, then set a screen position and call Show. The canvas stays disabled
 * until Update sees IsVisible set, so the menu appears on the first frame after Show. Start
 * records whether a mouse button was held when the menu was created. If none was, items act on
 * click at once. Otherwise, for up to half a second, Update chooses between release and click
 * behaviour based on pointer movement. Choosing an item or clicking the blocker destroys the whole
 * menu object.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class ContextualMenu : MonoBehaviour
{
    /// <summary>
    /// Show divides the stored position by ScaleFactor to get canvas units, and Update multiplies
    /// the drag threshold by it, so it must be nonzero.
    /// </summary>
    public RetinaScaler RetinaScaler;

    [HideInInspector]
    public bool IsVisible = false;

    [SerializeField]
    Canvas _canvas;

    [SerializeField]
    GameObject _panel;

    [SerializeField]
    GameObject _menuItemPrefab;

    [SerializeField]
    GameObject _menuDividerPrefab;

    float _startTime;
    bool _doMouseCheckOnUpdate;
    /// <summary>
    /// Seconds after Start during which Update may still switch the items between click and release
    /// behaviour; after that the last choice stays.
    /// </summary>
    float _maximumClickReleaseLenght = 0.5f;
    /// <summary>
    /// True when a mouse button was already down in Start, meaning the press that opened the menu
    /// may still be held.
    /// </summary>
    bool _wasMouseDownToStart;
    /// <summary>
    /// Holds only the option items, so their trigger mode can be switched together; dividers are
    /// not tracked here.
    /// </summary>
    List<ContextualMenuItem> _contextualMenuItemList = new List<ContextualMenuItem>();


    void Awake()
    {
        IsVisible = false;
        // Hidden so options can be added and positioned first; the canvas is enabled by Update
        // only after Show sets IsVisible.
        _canvas.enabled = false;
    }
    
    public void AddOption(object sender, string label, Action<ContextualMenuOption> callback)
    {
        AddOption(sender, false, label, null, 0, callback);
    }

    public void AddOption(object sender, bool isChecked, string label, Action<ContextualMenuOption> callback)
    {
        AddOption(sender, isChecked, label, null, 0, callback);
    }

    public void AddOption(object sender, string label, List<ModifierKey> modifierList, KeyCode key, Action<ContextualMenuOption> callback)
    {
        AddOption(sender, false, label, modifierList, key, callback);
    }

    /// <summary>
    /// All overloads end here; the shorter ones pass a null modifier list and key 0 when the option
    /// has no shortcut.
    /// </summary>
    public void AddOption(object sender, bool isChecked, string label, List<ModifierKey> modifierList, KeyCode key, Action<ContextualMenuOption> callback)
    {
        ContextualMenuOption contextualMenuOption = new ContextualMenuOption();
        contextualMenuOption.Sender = sender;
        contextualMenuOption.IsChecked = isChecked;
        contextualMenuOption.Label = label;
        contextualMenuOption.ModifierList = modifierList;
        contextualMenuOption.Key = key;
        contextualMenuOption.Callback = callback;

        GameObject newGo = Instantiate(_menuItemPrefab);
        // SetParent appends the new item as the panel's last child, so sibling order follows the
        // order of AddOption calls.
        newGo.transform.SetParent(_panel.transform);
        ContextualMenuItem contextualMenuItem = newGo.GetComponent<ContextualMenuItem>();
        _contextualMenuItemList.Add(contextualMenuItem);
        contextualMenuItem.SetOption(contextualMenuOption);
        // Every item gets the menu's destroy method, so choosing any option removes the whole
        // menu, not just that item.
        contextualMenuItem.SetDestroyAction(DestroyContextualMenu);
    }

    public void AddDivider()
    {
        GameObject newGo = Instantiate(_menuDividerPrefab);
        newGo.transform.SetParent(_panel.transform);
    }

    public void SetPosition(Vector3 position)
    {
        _displayPosition = position;
    }

    public void OnBlockerClick(BaseEventData eventData)
    {
        DestroyContextualMenu();
    }

    public void DestroyContextualMenu()
    {
        // Destroying the menu's own GameObject also removes its canvas, panel and every item
        // beneath it.
        Destroy(gameObject);
    }

    public void Show()
    {
        // Screen y counts up from the bottom, so the top offset is the negated distance to the top
        // edge. Example: ScaleFactor 2, Screen.height 1600, position (400, 1200) gives tweaked
        // (200, 600), offsetMin.x 200 and offsetMax.y -(800 - 600) = -200.
        RectTransform rt = _panel.gameObject.transform as RectTransform;
        Vector3 tweakedPosition = _displayPosition / RetinaScaler.ScaleFactor;
        Vector2 newOffsetMin = rt.offsetMin;
        Vector2 newOffsetMax = rt.offsetMax;
        newOffsetMin.x = tweakedPosition.x;
        newOffsetMax.y = -((Screen.height / RetinaScaler.ScaleFactor) - tweakedPosition.y);
        rt.offsetMin = newOffsetMin;
        rt.offsetMax = newOffsetMax;

        // Only flags visibility; the canvas turns on at the next Update.
        IsVisible = true;
    }

    void SetMouseClickResultsInCallback()
    {
        foreach (ContextualMenuItem contextualMenuItem in _contextualMenuItemList)
        {
            contextualMenuItem.SetMouseClickResultsInCallback();
        }
    }

    void SetMouseReleaseResultsInCallback()
    {
        foreach (ContextualMenuItem contextualMenuItem in _contextualMenuItemList)
        {
            contextualMenuItem.SetMouseReleaseResultsInCallback();
        }
    }

    void Start()
    {
        // Start time and pointer position are the reference points for the half-second window and
        // the drag distance checked in Update.
        _startTime = Time.time;

        _pointerStartPosition = Input.mousePosition;

        // A held left or right button means the opening press may end as a drag-and-release, so
        // the decision is deferred to Update; with no button down, items respond to clicks
        // straight away.
        if ((Input.GetMouseButton(0) || Input.GetMouseButton(1)))
        {
            _wasMouseDownToStart = true;
            _doMouseCheckOnUpdate = true;
        }
        else
        {
            _wasMouseDownToStart = false;
            _doMouseCheckOnUpdate = false;
            SetMouseClickResultsInCallback();
        }
    }

    void Update()
    {
        // if not visible, await visibilty and enable
        if (_canvas.enabled == false)
        {
            if (IsVisible == true)
            {
                _canvas.enabled = true;
            }
            return;
        }

        // if I clicked on this menu, check what type of actions it should produce
        if (_doMouseCheckOnUpdate && IsVisible)
        {
            // make sure all of this is within the time limit
            if ((Time.time - _startTime) < _maximumClickReleaseLenght)
            {
                // and under the distance limit
                float distance = Vector3.Distance(_pointerStartPosition, Input.mousePosition);
                // The threshold scales with the display: with ScaleFactor 2, moving more than 4
                // pixels from the start position counts as a drag.
                if (distance > (2 * RetinaScaler.ScaleFactor))
                {
                    // user dragged away, so release results in callback
                    SetMouseReleaseResultsInCallback();
                    _doMouseCheckOnUpdate = false;
                    return;
                }

                // also make sure that the mouse is not held down
                if (_wasMouseDownToStart) 
                {
                    // While the button stays down, release mode is reapplied every frame; letting
                    // go inside the window switches the items to click mode and ends the check.
                    if ((Input.GetMouseButton(0) || Input.GetMouseButton(1)))
                    {
                        SetMouseReleaseResultsInCallback();
                    }
                    else
                    {
                        // user did not drag, so click results in callback
                        _doMouseCheckOnUpdate = false;
                        SetMouseClickResultsInCallback();
                    }
                }
            }
            else
            {
                // we are out of time, set must be dragging, turn off the need to check for this
                _doMouseCheckOnUpdate = false;
            }
        }
    }
}

/// <summary>
/// Built by AddOption and passed back to Callback, so a handler can read the sender, label, check
/// state and shortcut of the chosen option.
/// </summary>
public class ContextualMenuOption
{
    public object Sender;
    public bool IsChecked;
    public string Label;
    public List<ModifierKey> ModifierList;
    public KeyCode Key;
    public Action<ContextualMenuOption> Callback;
}
