/*
 * Undoable command that appends a recording to the document's asset list and removes it on Undo,
 * raising AssetListChanged and marking the document dirty each time.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddRecording : UndoableCommand
{
	DocumentModel	_documentModel;
	RecordingModel	_recordingModel;
	
	public AddRecording(DocumentModel documentModel, RecordingModel recordingModel)
	{
		_documentModel = documentModel;
		_recordingModel = recordingModel;
	}
	
	public override void Execute()
	{
		// Only the recording is checked for null; the document reference is used as given.
		if (_recordingModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Recording Asset:  + " + _recordingModel.Name);
			
			_documentModel.AssetModelList.Add(_recordingModel);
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
		if (_recordingModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Undo, "Removing Recording Asset:  - " + _recordingModel.Name);
			
			// List removal drops the first equal entry, so Undo takes out this recording even if
			// it is not the last asset.
			_documentModel.AssetModelList.Remove(_recordingModel);
			_documentModel.AssetListChanged();
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
