/*
 * Base for modal popup windows drawn on one canvas: Show and Hide switch the canvas and IsVisible,
 * and buttons are set up with a label, a callback and a role. While the popup is visible, Enter
 * and Escape act as clicks on the buttons given the Execute and Escape roles. Each click hides the
 * window first, dropping the stored callbacks, and then calls the callback with its role. The
 * generic subclass adds a scene instance found on first use and middle and right buttons that are
 * hidden on every reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupWindowManager : MonoBehaviour
{
    [HideInInspector] public bool IsVisible;

    [SerializeField] protected Canvas _canvas;

    protected Action<ButtonRole> _executeAction;
    protected Action<ButtonRole> _escapeAction;

    /// <summary>
    /// Hidden as soon as it is enabled, so the canvas starts off and no callbacks remain from an
    /// earlier showing.
    /// </summary>
    protected void OnEnable()
    {
        Hide();

        KeyboardManager.OnEnterPressed += KeyboardManager_OnEnterPressed;
        KeyboardManager.OnEscapePressed += KeyboardManager_OnEscapePressed;
    }

    protected void KeyboardManager_OnEnterPressed(object sender, EventArgs e)
    {
        // Keys are ignored while hidden; when visible with no Execute button set, Enter only hides
        // the popup.
        if (IsVisible)
        {
            Button_onClick(_executeAction, ButtonRole.Execute);
        }
    }

    protected void KeyboardManager_OnEscapePressed(object sender, EventArgs e)
    {
        Debug.Log("KeyboardManager_OnEscapePressed");
        if (IsVisible)
        {
            Button_onClick(_escapeAction, ButtonRole.Escape);
        }
    }

    protected void OnDisable()
    {
        KeyboardManager.OnEnterPressed -= KeyboardManager_OnEnterPressed;
        KeyboardManager.OnEscapePressed -= KeyboardManager_OnEscapePressed;
    }

    //-----------------------------------------------------
    // Window Methods
    //-----------------------------------------------------

    public virtual void Reset()
    {
        _executeAction = null;
        _escapeAction = null;
    }

    /// <summary>
    /// Buttons are added before Show, since Show keeps whatever callbacks were set after the last
    /// Hide.
    /// </summary>
    public virtual void Show()
    {
        IsVisible = true;
        _canvas.enabled = true;
    }

    public virtual void Hide()
    {
        IsVisible = false;
        _canvas.enabled = false;

        // Every hide drops the callbacks, so each showing needs its buttons added again.
        Reset();
    }

    /// <summary>
    /// Shows the button with its label, the child named "Text", answering through Button_onClick; the
    /// Execute role's callback also answers Enter and the Escape role's answers Escape.
    /// </summary>
    protected void AddButton(Button button, string text, Action<ButtonRole> callback, ButtonRole buttonRole)
    {
        button.transform.Find("Text").GetComponent<Text>().text = text;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => Button_onClick(callback, buttonRole));
        button.gameObject.SetActive(true);
        if (buttonRole == ButtonRole.Execute)
        {
            _executeAction = callback;
        }
        else if (buttonRole == ButtonRole.Escape)
        {
            _escapeAction = callback;
        }
    }

    protected static void HideButton(Button button)
    {
        button.onClick.RemoveAllListeners();
        button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hide runs before the callback, so a callback that sets up and shows this popup again keeps
    /// its new buttons rather than having them cleared.
    /// </summary>
    protected virtual void Button_onClick(Action<ButtonRole> callbackFunction, ButtonRole buttonRole)
    {
        Hide();
        if (callbackFunction != null)
        {
            callbackFunction.Invoke(buttonRole);
        }
    }
}

/// <summary>
/// A popup with middle and right buttons, found in the scene by its type.
/// </summary>
public class PopupWindowManager<T> : PopupWindowManager where T : PopupWindowManager<T>
{
    [SerializeField] private Button _middleButton;
    [SerializeField] private Button _rightButton;

    private static T _instance;

    /// <summary>
    /// Null when the scene holds no active T.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // FindObjectOfType skips inactive objects, and while the result stays null the
                // search runs again on every access.
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    public void AddMiddleButton(string text, Action<ButtonRole> callback, ButtonRole buttonRole)
    {
        AddButton(_middleButton, text, callback, buttonRole);
    }

    public void AddRightButton(string text, Action<ButtonRole> callback, ButtonRole buttonRole)
    {
        AddButton(_rightButton, text, callback, buttonRole);
    }

    public override void Reset()
    {
        // Both buttons are hidden along with the callbacks, and because Hide calls Reset this
        // happens on every hide.
        base.Reset();
        HideButton(_middleButton);
        HideButton(_rightButton);
    }
}
