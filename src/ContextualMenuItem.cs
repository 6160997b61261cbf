/*
 * Runs one row of a contextual menu. SetOption fills the check indicator, the label and the
 * key-combination text from a ContextualMenuOption. PerformCallback runs that option's callback
 * and then the destroy action given through SetDestroyAction. A mode flag picks the trigger: in
 * click mode the pointer-down event fires it at once, and in release mode Update fires it when a
 * mouse button comes up over the row. SetOption and SetDestroyAction must both be called before
 * the row can be triggered.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ContextualMenuItem : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Image _indicatorImage;

    [SerializeField]
    private Text _labelText;

    [SerializeField]
    private Text _keyComboText;

    private ContextualMenuOption _contextualMenuOption;

    private Action _destroyAction;

    /// <summary>
    /// True means click mode, where OnPointerDown triggers the row. False, the default, means
    /// release mode, where Update triggers it.
    /// </summary>
    private bool _doesMouseClickResultInCallback;

    /// <summary>
    /// Kept by pointer enter and exit, so Update only reacts to releases over this row.
    /// </summary>
    private bool _isMouseInside;


    public void OnPointerDown(PointerEventData eventData)
    {
        if (_doesMouseClickResultInCallback)
        {
            PerformCallback();
        }
    }

    private void Update()
    {
        if (_isMouseInside && !_doesMouseClickResultInCallback)
        {
            // Button 0 is left and 1 is right. Because only the release is checked, a press that
            // began outside the row still selects this row when it is released here.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                PerformCallback();
            }
        }
    }


    public void SetDestroyAction(Action action)
    {
        _destroyAction = action;
    }

    public void PerformCallback()
    {
        if (_contextualMenuOption.Callback != null)
        {
            _contextualMenuOption.Callback(_contextualMenuOption);
        }
        // This runs even when the option has no callback, so the menu is torn down either way.
        _destroyAction();
    }


    public void SetOption(ContextualMenuOption contextualMenuOption)
    {
        _contextualMenuOption = contextualMenuOption;

        if (_contextualMenuOption.IsChecked)
        {
            _indicatorImage.enabled = true;
        }
        else
        {
            _indicatorImage.enabled = false;
        }

        _labelText.text = _contextualMenuOption.Label;

        string keyCombotext = string.Empty;

        // Modifiers are shown only together with a key. With modifiers A and B and key S the text
        // is "A+B+S". With no key the text stays empty even if modifiers are listed.
        if (_contextualMenuOption.Key != KeyCode.None && _contextualMenuOption.ModifierList != null)
        {
            for (int i = 0; i < _contextualMenuOption.ModifierList.Count; i++)
            {
                ModifierKey modifierKey = _contextualMenuOption.ModifierList[i];
                keyCombotext += Enum.GetName(typeof(ModifierKey), modifierKey);
                keyCombotext += "+";
            }
        }

        if (_contextualMenuOption.Key != KeyCode.None)
        {
            keyCombotext += Enum.GetName(typeof(KeyCode), _contextualMenuOption.Key);
        }

        _keyComboText.text = keyCombotext;
    }

    public void SetMouseClickResultsInCallback()
    {
        _doesMouseClickResultInCallback = true;
    }
    public void SetMouseReleaseResultsInCallback()
    {
        _doesMouseClickResultInCallback = false;
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        _isMouseInside = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isMouseInside = false;
    }
}
