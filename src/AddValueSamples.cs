/*
 * Undoable command that replaces a value recording's value and time lists as a pair. It keeps the
 * recording's previous lists from construction so Undo can put them back. Both directions call
 * RecordingSamplesChanged and mark the document dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddValueSamples : UndoableCommand
{
	RecordingValue _recordingModel;
	List<float>		_valueListOld;
	List<float>		_valueListNew;
	List<float>		_timeListOld;
	List<float>		_timeListNew;
	
	public AddValueSamples(RecordingValue recordingModel, List<float> valueList, List<float> timeList)
	{
		_recordingModel = recordingModel;
		_valueListNew = valueList;
		_timeListNew = timeList;
		
		// Captured when the command is built. The recording must be non-null here, since its lists
		// are read at once.
		_valueListOld = recordingModel.ValueList;
		_timeListOld = recordingModel.TimeList;
	}
	
	public override void Execute()
	{
		if (_recordingModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Samples to " + _recordingModel.Name + " (" + _valueListNew.Count + " samples)");
			
			_recordingModel.ValueList = _valueListNew;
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
			// The count shown is that of the new list being taken away, not of the restored one.
			MessageManager.Instance.New(MessagePriority.Undo, "Removing Samples from " + _recordingModel.Name + " (" + _valueListNew.Count + " samples)");

			_recordingModel.ValueList = _valueListOld;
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
