/*
 * Undoable command that appends a sequence to the document's asset list and removes it on Undo,
 * raising AssetListChanged and marking the document dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddSequence : UndoableCommand
{
	DocumentModel	_documentModel;
	SequenceModel	_sequenceModel;
	
	public AddSequence(DocumentModel documentModel, SequenceModel sequenceModel)
	{
		_documentModel = documentModel;
		_sequenceModel = sequenceModel;
	}
	
	public override void Execute()
	{
		// Here the document is the checked reference; a null sequence fails only when its Name is
		// read for the message.
		if (_documentModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Sequence Asset:  + " + _sequenceModel.Name);
			
			_documentModel.AssetModelList.Add(_sequenceModel);
			_documentModel.AssetListChanged();
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
	
	public override void Undo ()
	{
		if (_documentModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Undo, "Removing Sequence Asset:  - " + _sequenceModel.Name);
			
			// Removes by equality, so the sequence can sit at any position in the asset list.
			_documentModel.AssetModelList.Remove(_sequenceModel);
			_documentModel.AssetListChanged();
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
