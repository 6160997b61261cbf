/*
 * Undoable command that swaps a position recording's sample lists for new ones. The constructor
 * takes the new position and time lists and captures the recording's current lists. Execute
 * installs the new pair and Undo reinstates the captured pair, and each then calls
 * RecordingSamplesChanged and marks the document dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class AddPositionSamples : UndoableCommand
{
	RecordingPosition _recordingModel;
	List<float>			_timeListOld;
	List<float>			_timeListNew;
	
	public AddPositionSamples(RecordingPosition recordingModel, List<Vector2> positionList, List<float> timeList)
	{
		_recordingModel = recordingModel;
		_positionListNew = positionList;
		_timeListNew = timeList;
		
		// Read at construction, so Undo returns to the state the recording had when the command
		// was built, not when it ran. The recording must be non-null here.
		_positionListOld = recordingModel.PositionList;
		_timeListOld = recordingModel.TimeList;
	}
	
	public override void Execute()
	{
		if (_recordingModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Samples to " + _recordingModel.Name + " (" + _positionListNew.Count + " samples)");
			
			_recordingModel.PositionList = _positionListNew;
			_recordingModel.TimeList = _timeListNew;
			
			_recordingModel.RecordingSamplesChanged();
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
			MessageManager.Instance.New(MessagePriority.Undo, "Removing Samples from " + _recordingModel.Name + " (" + _positionListNew.Count + " samples)");

			_recordingModel.PositionList = _positionListOld;
			_recordingModel.TimeList = _timeListOld;
			
			_recordingModel.RecordingSamplesChanged();
			ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
