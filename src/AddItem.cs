/*
 * Undoable command that inserts one item into a track's item list and removes it again on Undo.
 * Both directions re-sort the list by EditStartTime, notify the sequence through TrackChanged and
 * mark the document dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddItem : UndoableCommand
{
	SequenceModel	_sequenceModel;
	TrackModel		_trackModel;
	ItemModel		m_ItemModel;
	
	public AddItem(SequenceModel sequenceModel, TrackModel trackModel, ItemModel itemModel)
	{
		_sequenceModel = sequenceModel;
		_trackModel = trackModel;
		m_ItemModel = itemModel;
	}
	
	public override void Execute()
	{
		if (_trackModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Adding Track Item:  + " + m_ItemModel.Name);
			
			_trackModel.ItemModelList.Add(m_ItemModel);
			// Keeps the list ordered by edit start time after the append. For items starting at 0,
			// 5 and 10, adding one at 3 gives 0, 3, 5, 10.
			_trackModel.ItemModelList.Sort(delegate(ItemModel x, ItemModel y)
			{
				return x.EditStartTime.CompareTo(y.EditStartTime);
			});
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
		if (_trackModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Undo, "Removing Track Item:  + " + m_ItemModel.Name);
			
			_trackModel.ItemModelList.Remove(m_ItemModel);
			_trackModel.ItemModelList.Sort(delegate(ItemModel x, ItemModel y)
			{
				return x.EditStartTime.CompareTo(y.EditStartTime);
			});
			_sequenceModel.TrackChanged(_trackModel);
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
