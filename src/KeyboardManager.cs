/*
 * Reads raw keyboard input each frame and turns it into application actions. Escape, delete and
 * enter are raised as static events. Other keys are matched against the inspector-configured
 * KeyboardAction list and invoke the UnityEvent that MappableActionsManager returns for the
 * action. Delete is routed by what the EventSystem has selected, via WhichObjectHasFocus.
 * ReturnModifierList resolves each logical key group to left and right KeyCodes, both for the
 * per-frame matching and for the public select-modifier queries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KeyboardManager : SingletonMonoBehaviour<KeyboardManager>
{
    /// <summary>
    /// Serialized so the inspector can remap which key group triggers enter, delete, grouped
    /// selection and ungrouped selection.
    /// </summary>
    [SerializeField] private ModifierKey _enterModifier = ModifierKey.Enter;
    [SerializeField] private ModifierKey _deleteModifier = ModifierKey.Delete;
    [SerializeField] private ModifierKey _groupedModifier = ModifierKey.Shift;
    /// <summary>
    /// Has no initializer, so unless it is set in the inspector it holds the enum's default value.
    /// </summary>
    [SerializeField] private ModifierKey _ungroupedModifier;
    [SerializeField] private List<KeyboardAction> _keyboardActionList;

    private float _keyRepeatTimePassed = 0;

    // This should be the only part of our project where we use the Input system
    private void Update()
    {
        _keyRepeatTimePassed += Time.deltaTime;

        // Everything below runs only on frames where some key went down. All contextual menus are
        // closed first, even if the key then maps to nothing.
        if (Input.anyKeyDown)
        {
            SingletonMonoBehaviour<ContextualMenuManager>.Instance.DestroyAllContextualMenus();

            // Modifier states are held keys (GetKey), sampled once so every action checked this
            // frame compares against the same state.
            bool controlPressed = IsModifierPressed(ModifierKey.Control);
            bool altPressed = IsModifierPressed(ModifierKey.Alt);
            bool commandPressed = IsModifierPressed(ModifierKey.Command);
            bool shiftPressed = IsModifierPressed(ModifierKey.Shift);

            // Checks run in a fixed order: Escape, delete keys, enter keys, then mapped actions.
            // Each handled key returns, so at most one is handled per frame, and a mapped action
            // on a key already claimed by an earlier check is never reached for that key.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EscapePressed();
                return;
            }

            // Delete fires whatever modifiers are held; where it goes depends on focus, as
            // DeletePressed shows.
            foreach (KeyCode keyCode in ReturnModifierList(_deleteModifier))
            {
                if (Input.GetKeyDown(keyCode))
                {
                    DeletePressed();
                    return;
                }
            }

            foreach (KeyCode keyCode in ReturnModifierList(_enterModifier))
            {
                if (Input.GetKeyDown(keyCode))
                {
                    EnterPressed();
                    return;
                }
            }

            // Entries are tried in list order and the first one that accepts the key ends the
            // search, so when two entries share a key, the earlier valid one wins.
            foreach (KeyboardAction keyboardAction in _keyboardActionList)
            {
                if (Input.GetKeyDown(keyboardAction.Key))
                {
                    bool validInput = false;
                    // Entries with modifiers are compared against the four flags sampled above.
                    // Example: an entry for S with [Control] runs on Ctrl+S, but not on
                    // Ctrl+Shift+S, because Shift is held and not listed.
                    if (keyboardAction.ModifierList.Count > 0)
                    {
                        bool hasControl = false;
                        bool hasAlt = false;
                        bool hasCommand = false;
                        bool hasShift = false;

                        foreach (ModifierKey modifierKey in keyboardAction.ModifierList)
                        {
                            switch (modifierKey)
                            {
                                case ModifierKey.Control:
                                    hasControl = true;
                                    break;
                                case ModifierKey.Alt:
                                    hasAlt = true;
                                    break;
                                case ModifierKey.Command:
                                    hasCommand = true;
                                    break;
                                case ModifierKey.Shift:
                                    hasShift = true;
                                    break;
                                // Enter, Delete and None in a ModifierList are ignored for
                                // matching, so a list holding only these requires that no modifier
                                // is held.
                                case ModifierKey.Enter:
                                    break;
                                case ModifierKey.Delete:
                                    break;
                                case ModifierKey.None:
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Check that the pressed modifiers match exactly the modifiers of the action.
                        if (controlPressed == hasControl)
                        {
                            if (altPressed == hasAlt)
                            {
                                if (commandPressed == hasCommand)
                                {
                                    if (shiftPressed == hasShift)
                                    {
                                        validInput = true;
                                    }
                                }
                            }
                        }

                        if (validInput)
                        {
                            UnityEvent unityEvent = SingletonMonoBehaviour<MappableActionsManager>.Instance.FindMappedAction(keyboardAction.Action);

                            if (unityEvent != null)
                            {
                                unityEvent.Invoke();
                            }
                            // The key is consumed even when no UnityEvent is mapped to the action.
                            return;
                        }
                    }
                    else
                    {
                        // Make sure we don't have an input field selected
                        FocusObject currentFocusObject = WhichObjectHasFocus();
                        // Entries without modifiers skip the modifier comparison, so they also
                        // fire while modifiers are held. They are held back only while an input
                        // field is focused, so typed keys reach the field; entries with modifiers
                        // fire even then.
                        if (currentFocusObject != FocusObject.InputField)
                        {
                            UnityEvent unityEvent = SingletonMonoBehaviour<MappableActionsManager>.Instance.FindMappedAction(keyboardAction.Action);

                            if (unityEvent != null)
                            {
                                unityEvent.Invoke();
                            }
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Classifies the selected object by the first listed component it has. InputField is checked
    /// first, so an object holding both an InputField and an asset counts as an input field.
    /// Returns None when nothing is selected or no listed component is present.
    /// </summary>
    private FocusObject WhichObjectHasFocus()
    {
        GameObject selectedObject = EventSystem.current.currentSelectedGameObject;

        if (selectedObject != null)
        {
            if (selectedObject.GetComponent<InputField>() != null)
            {
                return FocusObject.InputField;
            }
            else if(selectedObject.GetComponent<RecordingAsset>() != null)
            {
                return FocusObject.Asset;
            }
            else if (selectedObject.GetComponent<SequenceAsset>() != null)
            {
                return FocusObject.Asset;
            }
            else if(selectedObject.GetComponent<SequenceTrack>() != null)
            {
                return FocusObject.SequenceTrack;
            }
            else if(selectedObject.GetComponent<SequenceTrackTitle>() != null)
            {
                return FocusObject.SequenceTrack;
            }
            else if(selectedObject.GetComponent<SequenceItem>() != null)
            {
                return FocusObject.SequenceItem;
            }
            else if(selectedObject.GetComponent<BankingModifier>() != null)
            {
                return FocusObject.Modifier;
            }
            else if (selectedObject.GetComponent<ClampModifier>() != null)
            {
                return FocusObject.Modifier;
            }
            else if (selectedObject.GetComponent<InvertModifier>() != null)
            {
                return FocusObject.Modifier;
            }
            else if (selectedObject.GetComponent<MultiplierModifier>() != null)
            {
                return FocusObject.Modifier;
            }
            else if (selectedObject.GetComponent<SmoothModifier>() != null)
            {
                return FocusObject.Modifier;
            }
        }

        return FocusObject.None;
    }

    /// <summary>
    /// Delete does nothing when an input field or nothing is focused, so Delete and Backspace keep
    /// editing text; otherwise it raises the event for the focused kind.
    /// </summary>
    private void DeletePressed()
    {
        FocusObject currentFocusObject = WhichObjectHasFocus();

        switch (currentFocusObject)
        {
            case FocusObject.InputField:
                break;
            case FocusObject.Asset:
                DeleteAssets();
                break;
            case FocusObject.SequenceTrack:
                DeleteSequenceTracks();
                break;
            case FocusObject.SequenceItem:
                DeleteSequenceItems();
                break;
            case FocusObject.Modifier:
                DeleteModifier();
                break;
            case FocusObject.None:
                break;
        }
    }

    /// <summary>
    /// Reports whether any key of the configured group is held right now (GetKey), not just pressed
    /// this frame.
    /// </summary>
    public bool IsGroupedSelectPressed()
    {
        foreach (KeyCode keyCode in ReturnModifierList(_groupedModifier))
        {
            if (Input.GetKey(keyCode))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsUngroupedSelectPressed()
    {
        foreach (KeyCode keyCode in ReturnModifierList(_ungroupedModifier))
        {
            if (Input.GetKey(keyCode))
            {
                return true;
            }
        }

        return false;
    }

    private bool IsModifierPressed(ModifierKey modifierKey)
    {
        foreach (KeyCode keyCode in ReturnModifierList(modifierKey))
        {
            if (Input.GetKey(keyCode))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a new list on each call. Modifiers give their left and right keys, Delete covers
    /// Delete and Backspace, and Enter covers Return and KeypadEnter. Any other value gives an
    /// empty list, which makes every check built on it false.
    /// </summary>
    private List<KeyCode> ReturnModifierList(ModifierKey modifierKey)
    {
        switch (modifierKey)
        {
            case ModifierKey.Control:
                List<KeyCode> controlList = new List<KeyCode>();
                controlList.Add(KeyCode.LeftControl);
                controlList.Add(KeyCode.RightControl);
                return controlList;
            case ModifierKey.Alt:
                List<KeyCode> altList = new List<KeyCode>();
                altList.Add(KeyCode.LeftAlt);
                altList.Add(KeyCode.RightAlt);
                return altList;
            case ModifierKey.Command:
                List<KeyCode> commandList = new List<KeyCode>();
                commandList.Add(KeyCode.LeftCommand);
                commandList.Add(KeyCode.RightCommand);
                return commandList;
            case ModifierKey.Shift:
                List<KeyCode> shiftList = new List<KeyCode>();
                shiftList.Add(KeyCode.LeftShift);
                shiftList.Add(KeyCode.RightShift);
                return shiftList;
            case ModifierKey.Enter:
                List<KeyCode> enterList = new List<KeyCode>();
                enterList.Add(KeyCode.Return);
                enterList.Add(KeyCode.KeypadEnter);
                return enterList;
            case ModifierKey.Delete:
                List<KeyCode> deleteList = new List<KeyCode>();
                deleteList.Add(KeyCode.Delete);
                deleteList.Add(KeyCode.Backspace);
                return deleteList;
            default:
                return new List<KeyCode>();
        }
    }

    /// <summary>
    /// Handlers receive this manager as sender and a new, empty EventArgs.
    /// </summary>
    public delegate void KeyboardEvent(object sender, EventArgs e);

    /// <summary>
    /// The events are static, so subscribers need no reference to the instance; each raiser's null
    /// check skips raising when there are no subscribers.
    /// </summary>
    public static event KeyboardEvent OnAnyKeyDown;
    public void AnyKeyDown()
    {
        if (OnAnyKeyDown != null)
        {
            OnAnyKeyDown(this, new EventArgs());
        }
    }

    public static event KeyboardEvent OnEscapePressed;
    /// <summary>
    /// Public raisers let other code fire the same events the keyboard does.
    /// </summary>
    public void EscapePressed()
    {
        if (OnEscapePressed != null)
        {
            OnEscapePressed(this, new EventArgs());
        }
    }

    public static event KeyboardEvent OnEnterPressed;
    public void EnterPressed()
    {
        if (OnEnterPressed != null)
        {
            OnEnterPressed(this, new EventArgs());
        }
    }

    public static event KeyboardEvent OnDeleteAssets;
    public void DeleteAssets()
    {
        if (OnDeleteAssets != null)
        {
            OnDeleteAssets(this, new EventArgs());
        }
    }

    public static event KeyboardEvent OnDeleteSequenceTracks;
    public void DeleteSequenceTracks()
    {
        if (OnDeleteSequenceTracks != null)
        {
            OnDeleteSequenceTracks(this, new EventArgs());
        }
    }

    public static event KeyboardEvent OnDeleteSequenceItems;
    public void DeleteSequenceItems()
    {
        if (OnDeleteSequenceItems != null)
        {
            OnDeleteSequenceItems(this, new EventArgs());
        }
    }

    public static event KeyboardEvent OnDeleteModifier;
    public void DeleteModifier()
    {
        if (OnDeleteModifier != null)
        {
            OnDeleteModifier(this, new EventArgs());
        }
    }
}
