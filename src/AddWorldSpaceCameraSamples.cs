/*
 * Undoable command that replaces all five sample lists of a world-space camera recording in one
 * step: position, rotation, scale, field of view and time. The constructor stores the incoming
 * lists and captures the recording's current ones. Execute installs the new set and Undo the
 * captured set, and each then calls RecordingSamplesChanged and marks the document dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class AddWorldSpaceCameraSamples : UndoableCommand
{
	RecordingWorldSpaceCamera _recordingModel;
	List<SerializableQuaternion>	_rotationListOld;
	List<SerializableQuaternion>	_rotationListNew;
	List<float>					_fieldOfViewListOld;
	List<float>					_fieldOfViewListNew;
	List<float>					_timeListOld;
	List<float>					_timeListNew;

	public AddWorldSpaceCameraSamples(RecordingWorldSpaceCamera recordingModel, List<Vector3> positionList, List<SerializableQuaternion> rotationList, List<Vector3> scaleList, List<float> fieldOfViewList, List<float> timeList)
	{
		_recordingModel = recordingModel;
		_positionListNew = positionList;
		_rotationListNew = rotationList;
		_scaleNew = scaleList;
		_fieldOfViewListNew = fieldOfViewList;
		_timeListNew = timeList;

		// Captured at construction, so Undo restores the lists present when the command was
		// created. The recording must be non-null here.
		_positionListOld = recordingModel.PositionList;
		_rotationListOld = recordingModel.RotationList;
		_scaleOld = recordingModel.ScaleList;
		_fieldOfViewListOld = recordingModel.FieldOfViewList;
		_timeListOld = recordingModel.TimeList;
	}
	
	public override void Execute()
	{
		if (_recordingModel != null)
		{
			// The sample count in the message comes from the position list only.
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Samples to " + _recordingModel.Name + " (" + _positionListNew.Count + " samples)");
			
			_recordingModel.PositionList = _positionListNew;
			_recordingModel.RotationList = _rotationListNew;
			_recordingModel.ScaleList = _scaleNew;
			_recordingModel.FieldOfViewList = _fieldOfViewListNew;
			_recordingModel.TimeList = _timeListNew;
			
			// Fired only after all five lists are assigned, so listeners see a complete set.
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
			_recordingModel.RotationList = _rotationListOld;
			_recordingModel.ScaleList = _scaleOld;
			_recordingModel.FieldOfViewList = _fieldOfViewListOld;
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
