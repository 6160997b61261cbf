/*
 * Undoable command that adds a track to a sequence and removes it on Undo. Each direction re-sorts
 * the track list with the sequence's SortTrackList and notifies through TrackChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddTrack : UndoableCommand
{
	SequenceModel	_sequenceModel;
	TrackModel		_trackModel;
	
	public AddTrack(SequenceModel sequenceModel, TrackModel trackModel)
	{
		_sequenceModel = sequenceModel;
		_trackModel = trackModel;
	}
	
	public override void Execute()
	{
		if (_sequenceModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Track:  + " + _trackModel.Name);
			
			_sequenceModel.TrackModelList.Add(_trackModel);
			// SortTrackList returns a list that is assigned back, so the property holds the sorted
			// result rather than relying on an in-place sort.
			_sequenceModel.TrackModelList = _sequenceModel.SortTrackList(_sequenceModel.TrackModelList);
			_sequenceModel.TrackChanged(_trackModel);
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
	
	public override void Undo ()
	{
		if (_sequenceModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Undo, "Removing Track:  + " + _trackModel.Name);
			
			_sequenceModel.TrackModelList.Remove(_trackModel);
			_sequenceModel.TrackModelList = _sequenceModel.SortTrackList(_sequenceModel.TrackModelList);
			// Passes null, not the removed track, to TrackChanged.
			_sequenceModel.TrackChanged(null);
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
