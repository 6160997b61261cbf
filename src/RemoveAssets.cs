/*
 * Undoable removal of recording and sequence assets from a document's asset list. Undo adds them
 * back. Both directions post a message listing the names, notify the document once, and mark it
 * dirty.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveAssets : UndoableCommand
{
    DocumentModel _documentModel;
    List<AssetModel> _assetModelList;

    public RemoveAssets(DocumentModel documentModel, List<AssetModel> assetModelList)
    {
        _documentModel = documentModel;
        // The list is copied so that later changes to the caller's list do not alter what Execute
        // and Undo act on.
        _assetModelList = new List<AssetModel>(assetModelList);
    }

    public override void Execute()
    {
        string message = "Removing Asset:";
        foreach (AssetModel assetModel in _assetModelList)
        {
            message = message + "  - " + assetModel.Name;
        }

        SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Advance, message);

        foreach (AssetModel assetModel in _assetModelList)
        {
            // Only Recording and Sequence assets are handled; other asset types are named in the
            // message but left untouched.
            switch (assetModel.AssetType)
            {
                case AssetType.Recording:
                    _documentModel.AssetModelList.Remove((RecordingModel) assetModel);
                    break;
                case AssetType.Sequence:
                    _documentModel.AssetModelList.Remove((SequenceModel) assetModel);
                    break;
            }
        }

        // Called once after all removals, rather than once per asset.
        _documentModel.AssetListChanged();

        SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
    }

    public override void Undo()
    {
        string message = "Adding Asset:";
        foreach (AssetModel assetModel in _assetModelList)
        {
            // Undo lists names with "  + " where Execute uses "  - ".
            message = message + "  + " + assetModel.Name;
        }

        SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Undo, message);

        foreach (AssetModel assetModel in _assetModelList)
        {
            switch (assetModel.AssetType)
            {
                case AssetType.Recording:
                    // Add appends, so restored assets end up at the end of the list, not at their
                    // former positions.
                    _documentModel.AssetModelList.Add((RecordingModel) assetModel);
                    break;
                case AssetType.Sequence:
                    _documentModel.AssetModelList.Add((SequenceModel) assetModel);
                    break;
            }
        }
        
        _documentModel.AssetListChanged();

        SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
    }
}
