/*
 * Undoable removal of a set of tracks from a sequence, with Undo adding them back. After each
 * single change, the track list is replaced by the result of SortTrackList and the sequence is
 * notified. Both directions post a message and mark the document dirty.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveTracks : UndoableCommand
{
    SequenceModel _sequenceModel;
    List<TrackModel> _trackList;

    public RemoveTracks(SequenceModel sequenceModel, List<TrackModel> trackList)
    {
        _sequenceModel = sequenceModel;
        // The list is copied so that later changes to the caller's list do not affect undo.
        _trackList = new List<TrackModel>(trackList);
    }

    public override void Execute()
    {
        if (_trackList.Count > 0)
        {
            string message = "Removing Sequence Track:";
            foreach (TrackModel track in _trackList)
            {
                message = message + "  - " + track.Name;
            }

            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Advance, message);

            foreach (TrackModel track in _trackList)
            {
                // A track already gone from the sequence is logged and skipped, and the rest are
                // still removed.
                if (_sequenceModel.TrackModelList.Contains(track))
                {
                    _sequenceModel.TrackModelList.Remove(track);
                    // The result of SortTrackList is assigned back and the list is re-sorted after
                    // each removal; with three tracks it is sorted three times.
                    _sequenceModel.TrackModelList = _sequenceModel.SortTrackList(_sequenceModel.TrackModelList);
                    // Removal notifies with null, while Undo passes the restored track.
                    _sequenceModel.TrackChanged(null);
                }
                else
                {
                    Debug.Log("Couldn't Execute as the TrackModel was missing");
                }
            }

            SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
        }
        else
        {    
            Debug.Log("Couldn't Execute as trackList contains nothing");
        }
    }

    public override void Undo()
    {
        if (_trackList.Count > 0)
        {
            string message = "Adding Sequence Track:";
            foreach (TrackModel track in _trackList)
            {
                message = message + "  - " + track.Name;
            }

            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Undo, message);

            foreach (TrackModel track in _trackList)
            {
                // This guard prevents adding a track twice if it is already back in the sequence.
                if (_sequenceModel.TrackModelList.Contains(track) == false)
                {
                    _sequenceModel.TrackModelList.Add(track);
                    _sequenceModel.TrackModelList = _sequenceModel.SortTrackList(_sequenceModel.TrackModelList);
                    _sequenceModel.TrackChanged(track);
                }
                else
                {
                    Debug.Log("Couldn't Undo as the TrackModel already exists");
                }
            }

            SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
        }
        else
        { 
            Debug.Log("Couldn't Undo as trackList contains nothing");
        }
    }
}
