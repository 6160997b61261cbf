/*
 * Shows status messages one at a time, each with an icon chosen by its priority. New appends a
 * message to a pending list. A Critical message first drops the pending non-critical ones. Each
 * frame, Update either ages the current message or, when none is shown, takes the first pending
 * one. An aged message fades its text and icon over the last quarter of its visible time and is
 * cleared once that time is exceeded. The visible time is 3 s when nothing waits and 0.75 s
 * otherwise. It is rechecked every frame, so a newly queued message cuts the current one short.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageManager : SingletonMonoBehaviour<MessageManager>
{
    #region Inspector

    [SerializeField] private Text _messageField;
    [SerializeField] private Image _messageIcon;
    [SerializeField] private Sprite _informationIcon;
    [SerializeField] private Sprite _warningIcon;
    [SerializeField] private Sprite _criticalIcon;
    [SerializeField] private Sprite _undoIcon;
    [SerializeField] private Sprite _advanceIcon;
    [SerializeField] private Sprite _saveIcon;
    [SerializeField] private Sprite _openIcon;

    #endregion

    private MessageItem _currentMessage;
    private List<MessageItem> _messageItemList = new List<MessageItem>();
    /// <summary>
    /// The first Update that has a current message overwrites this starting value.
    /// </summary>
    private float _messageVisibleTime = 1;

    #region Unity Functions

    private void Start()
    {
        _messageField.text = string.Empty;
        _messageIcon.enabled = false;
    }

    private void Update()
    {
        // Increments current message time
        if (_currentMessage != null)
        {
            // Increases the message visible time if is the last message
            if (_messageItemList.Count == 0)
            {
                // Because this is recomputed each frame, a message that has been alone for 2 s
                // ends on the frame a new one is queued, since 2 exceeds 0.75.
                _messageVisibleTime = 3;
            }
            else
            {
                _messageVisibleTime = 0.75f;
            }

            _currentMessage.Time = _currentMessage.Time + Time.deltaTime;

            // Fade out message
            float fadeOutDuration = _messageVisibleTime * 0.25f;
            if (_currentMessage.Time > _messageVisibleTime - fadeOutDuration)
            {
                float fadeOutProgress = (_currentMessage.Time - (_messageVisibleTime - fadeOutDuration)) / fadeOutDuration;

                Color messageColor = _messageField.color;
                messageColor.a = 1 - fadeOutProgress;
                _messageField.color = messageColor;

                Color iconColor = _messageIcon.color;
                iconColor.a = 1 - fadeOutProgress;
                _messageIcon.color = iconColor;
            }

            // After this clear, the next pending message is shown on the following frame through
            // the else branch.
            if (_currentMessage.Time > _messageVisibleTime)
            {
                KillMessage(_currentMessage);
            }
        }
        // If finished, displays next message
        else if (_messageItemList.Count > 0)
        {
            // Messages are shown in the order they were added.
            SetMessage(_messageItemList[0]);
        }
    }

    #endregion

    #region Public Methods

    public void New(MessagePriority messagePriority, string message)
    {
        if (messagePriority == MessagePriority.Critical)
        {
            // A Critical message does not remove the message already on screen or earlier Critical
            // messages still waiting.
            ClearNonCritical();
        }

        MessageItem messageItem = new MessageItem(messagePriority, message);
        _messageItemList.Add(messageItem);
    }

    public void ClearPreviousMessages()
    {
        // Only pending messages are dropped. The one currently shown runs out its time.
        _messageItemList.Clear();
    }

    #endregion

    #region Private Methods

    private void SetMessage(MessageItem messageItem)
    {
        _currentMessage = messageItem;
        // Remove takes out the first occurrence, which is the item at index 0 passed in from
        // Update.
        _messageItemList.Remove(_currentMessage);
        ShowMessage(_currentMessage);
    }

    private void ShowMessage(MessageItem messageItem)
    {
        // Icon
        switch (messageItem.Priority)
        {
            case MessagePriority.Information:
                _messageIcon.sprite = _informationIcon;
                break;
            case MessagePriority.Warning:
                _messageIcon.sprite = _warningIcon;
                break;
            case MessagePriority.Critical:
                _messageIcon.sprite = _criticalIcon;
                break;
            case MessagePriority.Undo:
                _messageIcon.sprite = _undoIcon;
                break;
            case MessagePriority.Advance:
                _messageIcon.sprite = _advanceIcon;
                break;
            case MessagePriority.Save:
                _messageIcon.sprite = _saveIcon;
                break;
            case MessagePriority.Open:
                _messageIcon.sprite = _openIcon;
                break;
            // An unhandled priority keeps whichever sprite was shown last.
            default:
                break;
        }

        _messageIcon.enabled = true;

        // Message
        _messageField.text = messageItem.Message;
        Color messageColor = _messageField.color;
        // Alpha is reset to 1 because the previous message's fade left it near or below 0.
        messageColor.a = 1;
        _messageField.color = messageColor;
        Color iconColor = _messageIcon.color;
        iconColor.a = 1;
        _messageIcon.color = iconColor;
    }

    private void KillMessage(MessageItem messageItem)
    {
        _currentMessage = null;
        // The faded alpha is left as it is, and the next ShowMessage restores it.
        _messageIcon.enabled = false;
        _messageField.text = string.Empty;
    }

    private void ClearNonCritical()
    {
        // Iterating over an array copy lets items be removed from the list during the loop.
        foreach (MessageItem messageItem in _messageItemList.ToArray())
        {
            if (messageItem.Priority != MessagePriority.Critical)
            {
                _messageItemList.Remove(messageItem);
            }
        }
    }

    #endregion
}

/// <summary>
/// Time counts the seconds this message has been on screen. Update advances it only while the
/// message is current.
/// </summary>
public class MessageItem
{
    public MessagePriority Priority;
    public string Message;
    public float Time;

    public MessageItem(MessagePriority messagePriority, string message)
    {
        Priority = messagePriority;
        Message = message;
        Time = 0;
    }
}
