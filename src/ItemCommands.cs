/*
 * Undoable removal of a set of items from the tracks of a sequence. The constructor records which
 * track holds each matching item. Execute removes each item from its recorded track and Undo adds
 * it back. After each change, the track's items are re-sorted by EditStartTime and the sequence is
 * told the track changed. Both directions post a message and mark the document dirty.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveItems : UndoableCommand
{
    SequenceModel _sequenceModel;
    List<TrackAndItem> _trackAndItemList = new List<TrackAndItem>();

    /// <summary>
    /// Items found on no track of this sequence are dropped without notice. If none match, the list
    /// stays empty and Execute and Undo only log. An item listed on two tracks yields two pairs.
    /// </summary>
    public RemoveItems(SequenceModel sequenceModel, List<ItemModel> itemModelList)
    {
        _sequenceModel = sequenceModel;

        foreach (TrackModel track in sequenceModel.TrackModelList)
        {
            foreach (ItemModel item in track.ItemModelList)
            {
                if (itemModelList.Contains(item))
                {
                    TrackAndItem trackAndItem = new TrackAndItem(track, item);
                    _trackAndItemList.Add(trackAndItem);
                }
            }
        }
    }

    public override void Execute()
    {
        if (_trackAndItemList.Count > 0)
        {
            string message = "Removing Sequence Item:";
            foreach (TrackAndItem trackAndItem in _trackAndItemList)
            {
                // For items named A and B this produces "Removing Sequence Item:  - A  - B".
                message = message + "  - " + trackAndItem.Item.Name;
            }

            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Advance, message);

            foreach (TrackAndItem trackAndItem in _trackAndItemList)
            {
                // A recorded track that is no longer in the sequence is skipped with a log, while
                // the other pairs are still processed.
                if (_sequenceModel.TrackModelList.Contains(trackAndItem.Track))
                {
                    trackAndItem.Track.ItemModelList.Remove(trackAndItem.Item);
                    // Sorting here and after Undo's Add leaves the track's item list in start-time
                    // order both ways.
                    trackAndItem.Track.ItemModelList.Sort(delegate(ItemModel x, ItemModel y) { return x.EditStartTime.CompareTo(y.EditStartTime); });
                    _sequenceModel.TrackChanged(trackAndItem.Track);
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
            Debug.Log("Couldn't Execute as trackAndItemList contains nothing");
        }
    }

    public override void Undo()
    {
        if (_trackAndItemList.Count > 0)
        {
            string message = "Adding Sequence Item:";
            foreach (TrackAndItem trackAndItem in _trackAndItemList)
            {
                message = message + "  - " + trackAndItem.Item.Name;
            }

            SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Undo, message);

            foreach (TrackAndItem trackAndItem in _trackAndItemList)
            {
                if (_sequenceModel.TrackModelList.Contains(trackAndItem.Track))
                {
                    // Add appends the item at the end, and the sort below moves it back to its
                    // start-time position.
                    trackAndItem.Track.ItemModelList.Add(trackAndItem.Item);
                    trackAndItem.Track.ItemModelList.Sort(delegate(ItemModel x, ItemModel y) { return x.EditStartTime.CompareTo(y.EditStartTime); });
                    _sequenceModel.TrackChanged(trackAndItem.Track);
                }
                else
                {
                    Debug.Log("Couldn't Undo as the TrackModel was missing");
                }
            }
        
            SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
        }
        else
        {    
            Debug.Log("Couldn't Undo as trackAndItemList contains nothing");
        }
    }
}

/// <summary>
/// Pairs an item with the track that held it when the command was built, which is the track Undo
/// restores it to.
/// </summary>
public class TrackAndItem
{
    public TrackModel Track;
    public ItemModel Item;

    public TrackAndItem(TrackModel trackModel, ItemModel itemModel)
    {
        Track = trackModel;
        Item = itemModel;
    }
}
