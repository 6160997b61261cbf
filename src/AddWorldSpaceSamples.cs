/*
 * Undoable command that replaces the position, rotation, scale and time lists of a world-space
 * recording together; it matches the camera variant without the field-of-view list. Old lists are
 * captured in the constructor, Execute installs the new ones and Undo reinstates the old. Both
 * directions finish with RecordingSamplesChanged and a dirty flag.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class AddWorldSpaceSamples : UndoableCommand
{
	RecordingWorldSpace _recordingModel;
	List<SerializableQuaternion>	_rotationListOld;
	List<SerializableQuaternion>	_rotationListNew;
	List<float>		_timeListOld;
	List<float>		_timeListNew;

	public AddWorldSpaceSamples(RecordingWorldSpace recordingModel, List<Vector3> positionList, List<SerializableQuaternion> rotationList, List<Vector3> scaleList, List<float> timeList)
	{
		_recordingModel = recordingModel;
		_positionListNew = positionList;
		_rotationListNew = rotationList;
		_scaleNew = scaleList;
		_timeListNew = timeList;

		// Read at construction, so Undo goes back to the recording's state at that moment. A null
		// recording fails here on the first property read.
		_positionListOld = recordingModel.PositionList;
		_rotationListOld = recordingModel.RotationList;
		_scaleOld = recordingModel.ScaleList;
		_timeListOld = recordingModel.TimeList;
	}
	
	public override void Execute()
	{
		if (_recordingModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Samples to " + _recordingModel.Name + " (" + _positionListNew.Count + " samples)");
			
			_recordingModel.PositionList = _positionListNew;
			_recordingModel.RotationList = _rotationListNew;
			_recordingModel.ScaleList = _scaleNew;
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
			_recordingModel.RotationList = _rotationListOld;
			_recordingModel.ScaleList = _scaleOld;
			_recordingModel.TimeList = _timeListOld;
			
			// Notification follows all four assignments, so listeners never see old and new lists
			// mixed.
			_recordingModel.RecordingSamplesChanged();
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
