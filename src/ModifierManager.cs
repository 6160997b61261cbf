/*
 * Keeps the modifier panel in step with the sequence selection, showing the modifiers of a lone
 * selected item, or else of a lone selected track, and offering a dropdown to add new ones.
 * Selection, deletion and model events set the current sequence, track and item, point
 * ModifierModelList at the owner's own list, and then call BuildModifierMenu before Rebuild to
 * redraw. Rows come from one object pool per ModifierType, built in Awake, so rows are handed back
 * to pools and taken out again instead of being destroyed. Adding and removing modifiers goes
 * through CommandManager commands, while SelectedModifierModelList only drives row highlighting
 * through InPlaceRefresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModifierManager : SingletonMonoBehaviour<ModifierManager>
{
    /// <summary>
    /// Dropdown for adding a modifier to the current owner; BuildModifierMenu hides it whenever no
    /// track is current.
    /// </summary>
    [SerializeField] private FXUIDropdown _newModifierDropdown;
    /// <summary>
    /// Parent of the modifier rows; child order follows ModifierModelList, and both AddUI and
    /// InPlaceRefresh stripe rows by that position.
    /// </summary>
    [SerializeField] private GameObject _content;
    /// <summary>
    /// Pairs each ModifierType with its row prefab; CreateModifierPools uses the first entry whose
    /// type matches a pool, and a type with no entry keeps whatever Prefab the pool prefab already
    /// had.
    /// </summary>
    [SerializeField] private List<ModifierPrefab> _modifierPrefabList;
    /// <summary>
    /// Instantiated once per ModifierType name to hold that type's ObjectPool.
    /// </summary>
    [SerializeField] private GameObject _modifierPoolPrefab;

    /// <summary>
    /// Types offered by the dropdown: this list when an item is current, the master list for a
    /// track whose DestinationDimension is Master, and the track list for any other track.
    /// </summary>
    [SerializeField] private List<ModifierType> _itemModifiers = new List<ModifierType>();
    [SerializeField] private List<ModifierType> _trackModifiers = new List<ModifierType>();
    [SerializeField] private List<ModifierType> _masterModifiers = new List<ModifierType>();

    /// <summary>
    /// One entry per ModifierType whose pool object has an ObjectPool component; RemoveUI and AddUI
    /// look rows up here by type.
    /// </summary>
    private List<ModifierPool> _modifierPoolList = new List<ModifierPool>();
    /// <summary>
    /// When a lone track or item is selected this is that owner's own list, not a copy, so commands
    /// that change the owner's modifiers show up on the next Rebuild; otherwise it is a new empty
    /// list.
    /// </summary>
    public List<ModifierModel> ModifierModelList;

    private DocumentModel _currentDocument;
    private SequenceModel _currentSequence;
    private TrackModel _currentTrack;
    private ItemModel _currentItem;

    /// <summary>
    /// Matched by reference through Contains; it is not cleared when the shown owner changes, so
    /// entries for models of another owner can remain.
    /// </summary>
    public List<ModifierModel> SelectedModifierModelList = new List<ModifierModel>();

    //-----------------------------------------------------
    // Events Handling
    //-----------------------------------------------------

    private void OnEnable()
    {
        // Every handler added here is removed in OnDisable; the events are reached through their
        // types, so a handler left subscribed would keep running after this manager is disabled.
        DocumentModel.OnDocumentOpened += DocumentModel_OnDocumentOpened;
        KeyboardManager.OnDeleteModifier += KeyboardManager_OnDeleteModifier;
        ModifierModel.OnModified += ModifierModel_OnModified;
        KeyboardManager.OnDeleteSequenceTracks += KeyboardManager_OnDeleteSequenceTracks;
        SequenceManager.OnTrackSelected += SequenceManager_OnTrackSelected;
        KeyboardManager.OnDeleteSequenceItems += KeyboardManager_OnDeleteSequenceItems;
        SequenceManager.OnItemSelected += SequenceManager_OnItemSelected;
        SequenceModel.OnTrackChanged += SequenceModel_OnTrackChanged;
        SequenceModel.OnItemChanged += SequenceModel_OnItemChanged;
    }

    private void DocumentModel_OnDocumentOpened(object sender, EventArgs e)
    {
        // The document is read from ApplicationManager rather than from the sender; when it is
        // null the panel keeps its earlier state.
        _currentDocument = ApplicationManager.Instance.CurrentDocument;
        if (_currentDocument != null)
        {
            // A fresh document starts with an empty list and no track or item of the previous
            // document.
            _currentTrack = null;
            _currentItem = null;
            ModifierModelList = new List<ModifierModel>();
            // With _currentTrack null, BuildModifierMenu hides the dropdown and Rebuild leaves
            // _content empty.
            BuildModifierMenu();
            Rebuild();
        }
    }

    private void KeyboardManager_OnDeleteModifier(object sender, EventArgs e)
    {
        DeleteSelectedModifier();
    }

    /// <summary>
    /// Removes selected models from the shown owner, the item taking precedence over its track;
    /// with no document, or with neither an item nor a track current, nothing is removed.
    /// </summary>
    public void DeleteSelectedModifier()
    {
        if (_currentDocument == null)
        {
            return;
        }

        // Each removal runs as its own command; the selected list itself is not cleared here, so
        // selected models no longer shown, removed or on another owner, are skipped.
        foreach (ModifierModel modifierModel in SelectedModifierModelList)
        {
            if (!ModifierModelList.Contains(modifierModel))
            {
                continue;
            }

            // The item is tested first because while an item is shown _currentTrack is set to that
            // item's track as well.
            if (_currentItem != null)
            {
                CommandManager.Instance.ExecuteCommand(new RemoveModifier(_currentSequence, _currentItem, modifierModel));
            }
            else if (_currentTrack != null)
            {
                CommandManager.Instance.ExecuteCommand(new RemoveModifier(_currentSequence, _currentTrack, modifierModel));
            }
        }
    }

    /// <summary>
    /// Any modifier change redraws the existing rows in place, since the shown list and its row
    /// count stay the same.
    /// </summary>
    private void ModifierModel_OnModified(object sender, EventArgs e)
    {
        InPlaceRefresh();
    }

    private void KeyboardManager_OnDeleteSequenceTracks(object sender, EventArgs e)
    {
        // When the shown track is no longer in the sequence the panel is emptied; with no track
        // shown _currentTrack is null, so the test also passes and the empty panel is rebuilt.
        if (!_currentSequence.TrackModelList.Contains(_currentTrack))
        {
            _currentTrack = null;
            _currentItem = null;
            ModifierModelList = new List<ModifierModel>();

            BuildModifierMenu();
            Rebuild();
        }
    }

    private void SequenceManager_OnTrackSelected(object sender, SequenceEventArgs e)
    {
        // More than one selected item or track shows no modifiers at all, so only a lone selection
        // can be edited.
        bool isMultitracking = false;
        if (SequenceManager.Instance.SelectedItemList.Count > 1 || SequenceManager.Instance.SelectedTrackList.Count > 1)
        {
            isMultitracking = true;
        }

        if (e.TrackModel != null && isMultitracking == false)
        {
            _currentSequence = e.SequenceModel;
            _currentTrack = e.TrackModel;
            _currentItem = null;

            // The track's own list is assigned, so Rebuild shows exactly the modifiers the track
            // holds.
            ModifierModelList = e.TrackModel.ModifierModelList;
        }
        else
        {
            // _currentSequence is kept, but with no track BuildModifierMenu hides the dropdown and
            // the panel shows nothing.
            _currentTrack = null;
            _currentItem = null;

            ModifierModelList = new List<ModifierModel>();
        }

        BuildModifierMenu();
        Rebuild();
    }

    private void KeyboardManager_OnDeleteSequenceItems(object sender, EventArgs e)
    {
        // If an item is shown and was deleted from its track, the panel is emptied.
        if (_currentItem != null && !_currentTrack.ItemModelList.Contains(_currentItem))
        {
            _currentTrack = null;
            _currentItem = null;

            ModifierModelList = new List<ModifierModel>();

            BuildModifierMenu();
            Rebuild();
        }
    }

    private void SequenceManager_OnItemSelected(object sender, SequenceEventArgs e)
    {
        bool isMultitracking = false;
        if (SequenceManager.Instance.SelectedItemList.Count > 1 || SequenceManager.Instance.SelectedTrackList.Count > 1)
        {
            isMultitracking = true;
        }

        if (e.ItemModel != null && isMultitracking == false)
        {
            _currentSequence = e.SequenceModel;
            _currentTrack = e.TrackModel;
            // The item's track is kept too, so BuildModifierMenu's track check passes and the
            // item's rows are set up with their track.
            _currentItem = e.ItemModel;

            ModifierModelList = e.ItemModel.ModifierModelList;
        }
        else
        {
            _currentTrack = null;
            _currentItem = null;

            ModifierModelList = new List<ModifierModel>();
        }

        BuildModifierMenu();
        Rebuild();
    }

    private void SequenceModel_OnTrackChanged(object sender, EventArgs e)
    {

        // Track changes are ignored while an item is shown, since the panel then lists the item's
        // modifiers.
        if (_currentItem == null)
        {
            // The cast throws InvalidCastException if the event carries any EventArgs type other
            // than SequenceEventArgs.
            SequenceEventArgs sequenceEventArgs = (SequenceEventArgs)e;
            // Identity decides whether the changed track is the shown one; reassigning the list
            // picks up a list the track may have replaced before redrawing.
            if (ReferenceEquals(sequenceEventArgs.TrackModel, _currentTrack) && _currentTrack != null)
            {
                ModifierModelList = _currentTrack.ModifierModelList;

                BuildModifierMenu();
                Rebuild();
            }
        }
    }

    private void SequenceModel_OnItemChanged(object sender, EventArgs e)
    {
        SequenceEventArgs sequenceEventArgs = (SequenceEventArgs)e;
        // Same rule as for tracks, matched against the shown item by reference; the cast has the
        // same SequenceEventArgs requirement.
        if (ReferenceEquals(sequenceEventArgs.ItemModel, _currentItem) && _currentItem != null)
        {
            ModifierModelList = _currentItem.ModifierModelList;

            BuildModifierMenu();
            Rebuild();
        }
    }

    private void OnDisable()
    {
        DocumentModel.OnDocumentOpened -= DocumentModel_OnDocumentOpened;
        KeyboardManager.OnDeleteModifier -= KeyboardManager_OnDeleteModifier;
        ModifierModel.OnModified -= ModifierModel_OnModified;
        KeyboardManager.OnDeleteSequenceTracks -= KeyboardManager_OnDeleteSequenceTracks;
        SequenceManager.OnTrackSelected -= SequenceManager_OnTrackSelected;
        KeyboardManager.OnDeleteSequenceItems -= KeyboardManager_OnDeleteSequenceItems;
        SequenceManager.OnItemSelected -= SequenceManager_OnItemSelected;
        SequenceModel.OnTrackChanged -= SequenceModel_OnTrackChanged;
        SequenceModel.OnItemChanged -= SequenceModel_OnItemChanged;
    }


    //-----------------------------------------------------
    // Dropdown
    //-----------------------------------------------------

    public void BuildModifierMenu()
    {
        // Without a track there is no owner to add to, so the dropdown is hidden; an item is shown
        // only together with its track, set by the item handler.
        if (_currentSequence == null || _currentTrack == null)
        {
            _newModifierDropdown.gameObject.SetActive(false);
            return;
        }

        _newModifierDropdown.Reset();

        List<ModifierType> modifierList = new List<ModifierType>();

        if (_currentItem != null)
        {
            modifierList = _itemModifiers;
        }
        else if (_currentTrack != null)
        {
            if (_currentTrack.DestinationDimension == DestinationDimension.Master)
            {
                modifierList = _masterModifiers;
            }
            else
            {
                modifierList = _trackModifiers;
            }
        }

        foreach (ModifierType modifierType in modifierList)
        {
            // The option's callback string is the enum member name, for example "Clamp" for
            // ModifierType.Clamp, which NewModifierDropdownCallback matches by substring, while
            // its label comes from GetModifierName.
            string callbackString = Enum.GetName(typeof(ModifierType), modifierType);
            string modifierName = GetModifierName(modifierType);
            _newModifierDropdown.AddDropdownOption(modifierName, callbackString);
        }

        _newModifierDropdown.gameObject.SetActive(true);
        _newModifierDropdown.SetCallback(NewModifierDropdownCallback);
        _newModifierDropdown.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds a model with starting constructor values for the chosen type, found by substring
    /// tests that all run so a later match wins, and adds it through a command.
    /// </summary>
    public void NewModifierDropdownCallback(string callbackString)
    {
        ModifierModel modifierModel = null;

        if (callbackString.Contains("Invert"))
        {
            modifierModel = new InvertModifierModel(0);
        }

        if (callbackString.Contains("Clamp"))
        {
            modifierModel = new ClampModifierModel(true, -1, true, 1);
        }

        if (callbackString.Contains("Banking"))
        {
            modifierModel = new BankingModifierModel(1);
        }

        if (callbackString.Contains("Multiplier"))
        {
            modifierModel = new MultiplierModifierModel(1);
        }

		if (callbackString.Contains("Smooth"))
        {
            modifierModel = new SmoothModifierModel(1);
        } 

        // As in DeleteSelectedModifier, the item wins over its track, so a modifier chosen while
        // an item is shown goes on the item.
        if (_currentItem != null)
        {
            CommandManager.Instance.ExecuteCommand(new AddModifier(_currentSequence, _currentItem, modifierModel));
        }
        else if (_currentTrack != null)
        {
            CommandManager.Instance.ExecuteCommand(new AddModifier(_currentSequence, _currentTrack, modifierModel));
        }
    }

    /// <summary>
    /// Label shown in the dropdown; a type not listed in the switch gets an empty label.
    /// </summary>
    private string GetModifierName(ModifierType modifierType)
    {
        switch (modifierType)
        {
            case ModifierType.Invert:
                return "Invert";
            case ModifierType.Clamp:
                return "Clamp";
            case ModifierType.Banking:
                return "Banking";
            case ModifierType.Multiplier:
                return "Multiplier";
            case ModifierType.Smooth:
                return "Smooth";
            default:
                return string.Empty;
        }
    }



    //-----------------------------------------------------
    // UI
    //-----------------------------------------------------

    public override void Awake()
    {
        // Unity runs Awake before OnEnable, so the pools exist before any subscribed event can
        // call Rebuild.
        CreateModifierPools();
    }

    private void CreateModifierPools()
    {
        // Without a pool prefab no pools are made, and AddUI then finds no pool and shows no rows.
        if (_modifierPoolPrefab != null)
        {
            string[] modifierNameArray = Enum.GetNames(typeof(ModifierType));

            // Index i stands for both the name at position i and the value (ModifierType)i;
            // Enum.GetNames lists names in value order, so these agree only when the values run 0,
            // 1, 2 and so on.
            for (int i = 0; i < modifierNameArray.Length; i++)
            {
                GameObject modifierObjectPool = Instantiate(_modifierPoolPrefab);
                modifierObjectPool.name = modifierNameArray[i] + "Modifier - ObjectPool";
                // A pool object without an ObjectPool component gets no entry, so rows of that
                // type are never shown.
                ObjectPool modifierObjectPoolScript = modifierObjectPool.GetComponent<ObjectPool>();
                if (modifierObjectPoolScript != null)
                {
                    foreach(ModifierPrefab modifierPrefab in _modifierPrefabList)
                    {
                        // Only the first prefab entry for a type is used; later duplicates are
                        // ignored.
                        if((int)modifierPrefab.ModifierType == i)
                        {
                            modifierObjectPoolScript.Prefab = modifierPrefab.Prefab;
                            break;
                        }
                    }

                    _modifierPoolList.Add(new ModifierPool((ModifierType)i, modifierObjectPoolScript));
                }
            }
        }
    }

    /// <summary>
    /// Updates the existing rows without setting them up again: stripe, selected state and shown
    /// values.
    /// </summary>
    public void InPlaceRefresh()
    {
        for (int i = 0; i < _content.transform.childCount; i++)
        {
            GameObject modifierObject = _content.transform.GetChild(i).gameObject;
            Modifier modifier = modifierObject.GetComponent<Modifier>();

            // Odd positions are darkened and even ones left clear, for example rows 0 and 2 clear
            // and 1 and 3 darkened; AddUI uses the same rule, so a refresh keeps the stripes.
            if (FXUI.IsOdd(i))
            {
                modifier.SetBackgroundColor(FXColor.FillDarken);
            }
            else
            {
                modifier.SetBackgroundColor(FXColor.Transparent);
            }

            if (SelectedModifierModelList.Contains(modifier.ModifierModel))
            {
                modifier.Select();
            }
            else
            {
                modifier.Deselect();
            }

            // Each row reloads its values, so a change made by a command shows without a full
            // rebuild.
            modifier.Refresh();
        }
    }

    /// <summary>
    /// Hands every row back to its pool and takes fresh ones for ModifierModelList, so the rows
    /// match the list in count and order.
    /// </summary>
    public void Rebuild()
    {
        RemoveUI();
        AddUI();
    }

    private void RemoveUI()
    {
        // Child 0 is taken on each pass, so the loop ends only when ReturnObject moves that row
        // out of _content, which requires a pool for every row's type.
        while (_content.transform.childCount > 0)
        {
            GameObject modifierObject = _content.transform.GetChild(0).gameObject;
            Modifier modifier = modifierObject.GetComponent<Modifier>();

            ModifierType modifierType = modifier.GetModifierType();

            foreach (ModifierPool modifierPool in _modifierPoolList)
            {
                if (modifierPool.ModifierType == modifierType)
                {
                    ObjectPool objectPool = modifierPool.ObjectPool;
                    objectPool.ReturnObject(modifierObject);

                    break;
                }
            }
        }
    }

    private void AddUI()
    {
        List<ModifierModel> modifierModelList = ModifierModelList;
        // i counts positions in the model list, and that position decides each row's stripe.
        for (int i = 0; i < modifierModelList.Count; i++)
        {
            ModifierModel modifierModel = modifierModelList[i];

            ModifierType modifierType = modifierModel.ModifierType;
            foreach (ModifierPool modifierPool in _modifierPoolList)
            {
                if (modifierPool.ModifierType == modifierType)
                {
                    ObjectPool objectPool = modifierPool.ObjectPool;
                    GameObject modifierObject = objectPool.GetObject();
                    // Passing false keeps the row's local layout values instead of its world
                    // position when it is reparented under _content.
                    modifierObject.transform.SetParent(_content.transform, false);

                    Modifier modifier = modifierObject.GetComponent<Modifier>();
                    // The current sequence, track, item, model and this manager are handed to the
                    // row before its stripe, selection and values are set.
                    modifier.Setup(_currentSequence, _currentTrack, _currentItem, modifierModel, this);
                    if (FXUI.IsOdd(i))
                    {
                        modifier.SetBackgroundColor(FXColor.FillDarken);
                    }
                    else
                    {
                        modifier.SetBackgroundColor(FXColor.Transparent);
                    }

                    if (SelectedModifierModelList.Contains(modifier.ModifierModel))
                    {
                        modifier.Select();
                    }
                    else
                    {
                        modifier.Deselect();
                    }

                    modifier.Refresh();
                    break;
                }
            }
        }
    }



    //-----------------------------------------------------
    // Clicking
    //-----------------------------------------------------

    public void ResetSelection()
    {
        // Clears every selection and redraws the rows; the Multiplier and Smooth rows call this on
        // a right-click before their own click handling.
        SelectedModifierModelList.Clear();
        InPlaceRefresh();
    }

    /// <summary>
    /// Toggles one model: clicking A once selects it and clicking A again deselects it; Add runs
    /// only when the model is absent, so the list never holds duplicates.
    /// </summary>
    public void AddRemoveSelection(ModifierModel modifierModel)
    {
        if (!SelectedModifierModelList.Contains(modifierModel))
        {
            SelectedModifierModelList.Add(modifierModel);
        }
        else
        {
            SelectedModifierModelList.Remove(modifierModel);
        }
        InPlaceRefresh();
    }

    /// <summary>
    /// Double-clicking a modifier does nothing.
    /// </summary>
    public void DoubleClickModifier(ModifierModel modifierModel)
    {

    }

}


/// <summary>
/// Pairs a ModifierType with the pool holding its rows; RemoveUI and AddUI use the first pair whose
/// type matches.
/// </summary>
public class ModifierPool
{
    public ModifierType ModifierType;
    public ObjectPool ObjectPool;

    public ModifierPool(ModifierType modifierType, ObjectPool objectPool)
    {
        ModifierType = modifierType;
        ObjectPool = objectPool;
    }
}

/// <summary>
/// Inspector entry that CreateModifierPools reads to give a type's pool its row prefab.
/// </summary>
[Serializable]
public class ModifierPrefab
{
    public ModifierType ModifierType;
    public GameObject Prefab;
}
