using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal message with a title, a priority icon and up to three buttons. The buttons are hidden and
/// their listeners cleared every time the dialog hides.
/// </summary>
public class DialogManager : PopupWindowManager<DialogManager>
{
    [SerializeField] private Text _titleText;
    [SerializeField] private Text _messageText;
    [SerializeField] private Image _priorityImage;
    [SerializeField] private List<DialogPriorityIcon> _dialogPriorityIconList;

    [SerializeField] private Button _leftButton;

    public void SetTitle(string title)
    {
        _titleText.text = title;
    }

    public void SetMessage(string message)
    {
        _messageText.text = message;
    }

    /// <summary>
    /// A priority without an icon in the list, NoIcon included, hides the icon.
    /// </summary>
    public void SetPriority(DialogPriority dialogPriority)
    {
        _priorityImage.enabled = false;
        foreach (DialogPriorityIcon dialogPriorityIcon in _dialogPriorityIconList)
        {
            if (dialogPriorityIcon.DialogPriority == dialogPriority && dialogPriorityIcon.PrioritySprite != null)
            {
                _priorityImage.sprite = dialogPriorityIcon.PrioritySprite;
                _priorityImage.enabled = true;
                break;
            }
        }
    }

    public void AddLeftButton(string text, Action<ButtonRole> callback, ButtonRole buttonRole)
    {
        AddButton(_leftButton, text, callback, buttonRole);
    }

    public override void Reset()
    {
        base.Reset();
        HideButton(_leftButton);
    }
}
