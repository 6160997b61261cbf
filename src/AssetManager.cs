/*
 * Keeps the asset list panel in step with the open document by holding the document's asset list
 * and the current selection and building one pooled row per asset. Document, keyboard, asset and
 * recording notifications arrive through static events that are subscribed only while enabled.
 * They lead either to a full Rebuild, which returns every row to its type's pool and refills from
 * the sorted list, or to an InPlaceRefresh, which recolours and refreshes the existing rows. Rows
 * call back into the selection methods and DoubleClickAsset. Before running a RemoveAssets
 * command, deletion checks that no selected recording is used by a sequence item and that the
 * active sequence is not selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssetManager : SingletonMonoBehaviour<AssetManager>
{
    [SerializeField]
    private Toggle _invertedAlphabetical;
    private bool _isInvertedAlphabetical = false;
    [SerializeField]
    private GameObject _content;
    [SerializeField]
    private List<AssetPrefab> _assetPrefabList;
    /// <summary>
    /// Holds one pool per AssetType, filled by CreateAssetPools in Awake. Adding rows and returning
    /// them both look up the pool by type.
    /// </summary>
    private List<AssetPool> _assetPoolList = new List<AssetPool>();
    [SerializeField]
    private GameObject _assetPoolPrefab;

    [SerializeField]
    private Button _newSequenceButton;
    [SerializeField]
    private Button _importButton;

    private DocumentModel _currentDocument;
    /// <summary>
    /// After a document opens, this is the document's own list object rather than a copy, so
    /// sorting it in AddUI also reorders the document's list.
    /// </summary>
    public List<AssetModel> AssetList = new List<AssetModel>();
    /// <summary>
    /// Models are matched by List.Contains, and the list is kept across rebuilds so that new rows
    /// show the same selection again.
    /// </summary>
    public List<AssetModel> SelectedAssetList = new List<AssetModel>();

    private void OnEnable()
    {
        // Static events outlive this object, so each subscription here is undone in OnDisable.
        DocumentModel.OnDocumentOpened += new DocumentModel.DocumentModelEvent(DocumentModel_OnDocumentOpened);
        DocumentModel.OnAssetListChanged += new DocumentModel.DocumentModelEvent(DocumentModel_OnAssetListChanged);
        KeyboardManager.OnDeleteAssets += new KeyboardManager.KeyboardEvent(KeyboardManager_OnDeleteAssets);
        AssetModel.OnModified += new AssetModel.AssetModelEvent(AssetModel_OnModified);
        RecordingModel.OnRecordingSamplesChanged += new RecordingModel.RecordingEvent(RecordingModel_OnRecordingSamplesChanged);
    }
            
    private void DocumentModel_OnDocumentOpened(object sender, EventArgs e)
    {
        // The document is read from ApplicationManager, not from the event sender.
        _currentDocument = SingletonMonoBehaviour<ApplicationManager>.Instance.CurrentDocument;
        if(_currentDocument != null)
        {
            AssetList = _currentDocument.AssetModelList;
            Rebuild();
        }
        else
        {
            throw new System.NotImplementedException();
        }

    }

    private void DocumentModel_OnAssetListChanged(object sender, EventArgs e)
    {
        Rebuild();
        // This runs after Rebuild. If the active sequence is no longer among the document's
        // assets, it is set to null.
        if (!_currentDocument.AssetModelList.Contains(_currentDocument.ActiveSequence))
        {
            _currentDocument.ActiveSequence = null;
        }
    }

    private void RecordingModel_OnRecordingSamplesChanged(object sender, EventArgs e)
    {
        // Sample changes alter a recording's details text, so they take the same rebuild path as a
        // change to the list.
        DocumentModel_OnAssetListChanged(sender, e);
    }

    private void KeyboardManager_OnDeleteAssets(object sender, EventArgs e)
    {
        DeleteSelectedAssets();
    }

    public void DeleteSelectedAssets()
    {
        if(_currentDocument == null) return;

        // Becomes false if any item in any sequence takes its source from a selected recording.
        bool isRemovalOk = true;
        // All sequences in the document are searched, not only the selected ones, because a
        // recording can be used by any of them.
        List<SequenceModel> sequenceModelList = FindSequenceModels();
        List<RecordingModel> recordingModelList = FindRecordingModels(SelectedAssetList);
        List<SequenceModel> selectedSequenceModelList = FindSequenceModels(SelectedAssetList);

        foreach (SequenceModel sequenceModel in sequenceModelList)
        {
            foreach (TrackModel trackModel in sequenceModel.TrackModelList)
            {
                foreach (ItemModel itemModel in trackModel.ItemModelList)
                {
                    // Example: if recording R is selected and sequence S has an item whose
                    // SourceRecording is R, deletion is refused even when S is also selected.
                    if (recordingModelList.Contains(itemModel.SourceRecording))
                    {
                        isRemovalOk = false;
                    }
                }
            }
        }

        if (!isRemovalOk)
        {
            DialogManager dialogManager = DialogManager.Instance;
            if (dialogManager != null)
            {
                dialogManager.SetTitle("Unable to delete assets");
                dialogManager.SetMessage(
                    "Some of the assets you selected to delete are currently being used and therefore can not be deleted."
                );
                dialogManager.SetPriority(DialogPriority.Information);
                dialogManager.AddRightButton("OK", null, ButtonRole.Execute);
                dialogManager.Show();
            }
        }
        else if (selectedSequenceModelList.Contains(_currentDocument.ActiveSequence))
        {
            DialogManager dialogManager = DialogManager.Instance;
            if (dialogManager != null)
            {
                dialogManager.SetTitle("Unable to delete assets");
                dialogManager.SetMessage(
                    "Some of the assets you selected to delete are currently being used and therefore can not be deleted."
                );
                dialogManager.SetPriority(DialogPriority.Information);
                dialogManager.AddRightButton("OK", null, ButtonRole.Execute);
                dialogManager.Show();
            }
        }
        else
        {
            SingletonMonoBehaviour<CommandManager>.Instance.ExecuteCommand(new RemoveAssets(_currentDocument, SelectedAssetList));
            // Clearing the selection after the command is issued leaves no removed asset selected.
            SelectedAssetList.Clear();
        }
    }

    public List<SequenceModel> FindSequenceModels()
    {
        List<SequenceModel> sequenceModelList = new List<SequenceModel>();
        foreach (AssetModel assetModel in AssetList)
        {
            // The test compares exact types, so a subclass of SequenceModel does not count as a
            // sequence here.
            if (assetModel.GetType() == typeof(SequenceModel))
            {
                sequenceModelList.Add((SequenceModel)assetModel);
            }
        }
        return sequenceModelList;
    }

    public List<SequenceModel> FindSequenceModels(List<AssetModel> assetModelList)
    {
        List<SequenceModel> sequenceModelList = new List<SequenceModel>();
        foreach (AssetModel assetModel in assetModelList)
        {
            if (assetModel.GetType() == typeof(SequenceModel))
            {
                sequenceModelList.Add((SequenceModel)assetModel);
            }
        }
        return sequenceModelList;
    }

    public List<RecordingModel> FindRecordingModels()
    {
        List<RecordingModel> recordingModelList = new List<RecordingModel>();
        foreach (AssetModel assetModel in AssetList)
        {
            // Any asset whose exact type is not SequenceModel is cast to RecordingModel, so the
            // list is expected to hold only these two kinds.
            if (assetModel.GetType() != typeof(SequenceModel))
            {
                recordingModelList.Add((RecordingModel)assetModel);
            }
        }
        return recordingModelList;
    }

    public List<RecordingModel> FindRecordingModels(List<AssetModel> assetModelList)
    {
        List<RecordingModel> recordingModelList = new List<RecordingModel>();
        foreach (AssetModel assetModel in assetModelList)
        {
            if (assetModel.GetType() != typeof(SequenceModel))
            {
                recordingModelList.Add((RecordingModel)assetModel);
            }
        }
        return recordingModelList;
    }

    private void AssetModel_OnModified(object sender, AssetEventArgs e)
    {
        // Edits to a single asset only refresh the existing rows. Row order is not recomputed
        // until the next Rebuild.
        InPlaceRefresh();
    }

    private void OnDisable()
    {
        // A new delegate wrapping the same method and target compares equal, so this removes the
        // delegate added in OnEnable.
        DocumentModel.OnDocumentOpened -= new DocumentModel.DocumentModelEvent(DocumentModel_OnDocumentOpened);
        DocumentModel.OnAssetListChanged -= new DocumentModel.DocumentModelEvent(DocumentModel_OnAssetListChanged);
        KeyboardManager.OnDeleteAssets -= new KeyboardManager.KeyboardEvent(KeyboardManager_OnDeleteAssets);
        AssetModel.OnModified -= new AssetModel.AssetModelEvent(AssetModel_OnModified);
        RecordingModel.OnRecordingSamplesChanged -= new RecordingModel.RecordingEvent(RecordingModel_OnRecordingSamplesChanged);
    }

    public override void Awake()
    {
        // The pools are created before anything can call Rebuild, which needs them to place rows.
        CreateAssetPools();
        _invertedAlphabetical.onValueChanged.AddListener(delegate { InvertedAlphabetical_onValueChanged(_invertedAlphabetical); });
        _newSequenceButton.onClick.AddListener(delegate { NewSequenceButton_onClick(); });
        _importButton.onClick.AddListener(delegate { ImportButton_onClick(); });
    }

    private void NewSequenceButton_onClick()
    {
        if (_currentDocument != null)
        {
            _currentDocument.AddSequenceAsset();
        }
    }

    private void ImportButton_onClick()
    {
        SingletonMonoBehaviour<ApplicationManager>.Instance.Import();
    }

    private void CreateAssetPools()
    {
        if (_assetPoolPrefab != null)
        {
            // Index i stands for both an enum name and its value, so this relies on AssetType
            // values running 0, 1, 2 in declaration order. With two names, pools are made for the
            // values 0 and 1.
            string[] assetTypeNameList = Enum.GetNames(typeof(AssetType));
            for (int i = 0; i < assetTypeNameList.Length; i++)
            {
                GameObject assetPoolGameObject = Instantiate(_assetPoolPrefab);
                assetPoolGameObject.name = assetTypeNameList[i] + "Asset - ObjectPool";
                ObjectPool objectPool = assetPoolGameObject.GetComponent<ObjectPool>();
                if (objectPool != null)
                {
                    foreach (AssetPrefab assetprefab in _assetPrefabList)
                    {
                        // The first AssetPrefab entry of a matching type supplies the pool's
                        // prefab. If none matches, the pool's Prefab is left as it was.
                        if ((int)assetprefab.AssetType == i)
                        {
                            objectPool.Prefab = assetprefab.Prefab;
                            break;
                        }
                    }
                    _assetPoolList.Add(new AssetPool((AssetType)i, objectPool));
                }
                else
                {
                    throw new System.NotImplementedException();
                }
            }
        }
        else
        {
            throw new System.NotImplementedException();
        }
    }

    public void InPlaceRefresh()
    {
        // Rows are coloured by child position: an index for which FXUI.IsOdd returns true gets
        // FillDarken, and every other index gets Transparent.
        for (int i = 0; i < _content.transform.childCount; i++)
        {
            GameObject gameObject = _content.transform.GetChild(i).gameObject;
            Asset asset = gameObject.GetComponent<Asset>();

            if (FXUI.IsOdd(i))
            {
                asset.SetBackgroundColor(FXColor.FillDarken);
            }
            else
            {
                asset.SetBackgroundColor(FXColor.Transparent);
            }

            // The background is set before Select, so the selection colour replaces the stripe,
            // while Deselect keeps the stripe.
            if (SelectedAssetList.Contains(asset.AssetModel))
            {
                asset.Select();
            }
            else
            {
                asset.Deselect();
            }
            asset.Refresh();
        }
    }
    
    public void Rebuild()
    {
        RemoveUI();
        AddUI();
    }

    private void RemoveUI()
    {
        // Child 0 is read on every pass, so the loop ends only when ReturnObject takes the row out
        // of _content.
        while (_content.transform.childCount > 0)
        {
            GameObject gameObject = _content.transform.GetChild(0).gameObject;
            Asset asset = gameObject.GetComponent<Asset>();
            AssetType assetType = asset.GetAssetType();
            foreach (AssetPool assetPool in _assetPoolList)
            {
                if (assetPool.AssetType == assetType)
                {
                    ObjectPool objectPool = assetPool.ObjectPool;
                    objectPool.ReturnObject(gameObject);
                    break;
                }
            }
        }
    }

    private void AddUI()
    {
        // No copy is made, so the sort below works on AssetList itself.
        List<AssetModel> filteredAssetList = AssetList;

        if (!_isInvertedAlphabetical)
        {
            // string.Compare without options compares names culture-sensitively. Names b, a, c
            // sort to a, b, c, and the inverted branch reverses that to c, b, a.
            filteredAssetList.Sort(delegate (AssetModel x, AssetModel y) { return string.Compare(x.Name, y.Name); });
        }
        else
        {
            filteredAssetList.Sort(delegate (AssetModel x, AssetModel y) { return string.Compare(x.Name, y.Name); });
            filteredAssetList.Reverse();
        }

        for (int i = 0; i < filteredAssetList.Count; i++)
        {
            AssetModel assetModel = filteredAssetList[i];
            AssetType assetType = assetModel.AssetType;
            foreach (AssetPool assetPool in _assetPoolList)
            {
                if (assetPool.AssetType == assetType)
                {
                    ObjectPool objectPool = assetPool.ObjectPool;

                    GameObject gameObject = objectPool.GetObject();
                    // Passing false keeps the row's local layout instead of preserving its world
                    // position under the new parent.
                    gameObject.transform.SetParent(_content.transform, false);

                    Asset asset = gameObject.GetComponent<Asset>();
                    // The row is bound before colouring and Refresh, because both read the model
                    // through the row.
                    asset.Setup(assetModel, this);

                    // Uses the same striping rule as InPlaceRefresh, based on the position in the
                    // sorted list.
                    if(FXUI.IsOdd(i))
                    {
                        asset.SetBackgroundColor(FXColor.FillDarken);
                    }
                    else
                    {
                        asset.SetBackgroundColor(FXColor.Transparent);
                    }

                    if (SelectedAssetList.Contains(asset.AssetModel))
                    {
                        asset.Select();
                    }
                    else
                    {
                        asset.Deselect();
                    }

                    asset.Refresh();
                    // Only the first pool of the matching type is used, and an asset whose type
                    // has no pool gets no row.
                    break;
                }
            }
        }        
    }

    /// <summary>
    /// Clears the selection and recolours the existing rows without rebuilding them.
    /// </summary>
    public void ResetSelection()
    {
        SelectedAssetList.Clear();
        InPlaceRefresh();
    }

    /// <summary>
    /// Toggles membership, so a second call with the same model removes it. The set of rows does
    /// not change, so an in-place refresh is enough.
    /// </summary>
    public void AddRemoveSelection(AssetModel assetModel)
    {
        if(!SelectedAssetList.Contains(assetModel))
        {
            SelectedAssetList.Add(assetModel);
        }
        else
        {
            SelectedAssetList.Remove(assetModel);
        }
        InPlaceRefresh();      
    }

    public void DoubleClickAsset(AssetModel assetModel)
    {
        // Only sequences can become active, so double-clicking a recording does nothing.
        if (assetModel.AssetType == AssetType.Sequence)
        {
            _currentDocument.ActiveSequence = (SequenceModel)assetModel;
        }
    }

    public void InvertedAlphabetical_onValueChanged(Toggle toggle)
    {
        // Every change triggers a rebuild, because row order is decided only in AddUI.
        if (toggle.isOn)
        {
            _isInvertedAlphabetical = true;
        }
        else
        {
            _isInvertedAlphabetical = false;
        }
        Rebuild();
    }
}
