/*
 * Undoable command that applies timing and source edits to several items at once. Each
 * ModifiedItem pairs an item with Old and New snapshots. Execute copies seven fields from New onto
 * the item and Undo copies the same seven from Old; both notify the sequence per item and mark the
 * document dirty once. An empty list only logs to the Unity console and changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModifyItems : UndoableCommand
{
	SequenceModel	_sequenceModel;
	List<ModifiedItem>	_itemBeingEditedList = new List<ModifiedItem>();
	
	public ModifyItems(SequenceModel sequenceModel, List<ModifiedItem> itemBeingEditedList)
	{
		_sequenceModel = sequenceModel;
		// Copies the caller's list, so later changes to that list do not alter which items this
		// command touches; the items themselves are shared.
		_itemBeingEditedList = new List<ModifiedItem>(itemBeingEditedList);
	}
	
	public override void Execute()
	{
		if (_itemBeingEditedList.Count > 0)
		{
			string logString = "Update Item edits:";
			foreach (ModifiedItem modifiedItem in _itemBeingEditedList)
			{
				// Builds one log line naming every item, e.g. "Update Item edits:  ~ A  ~ B" for
				// items A and B.
				logString += "  ~ " + modifiedItem.ItemModel.Name;
			}
			
			MessageManager.Instance.New(MessagePriority.Advance, logString);

			foreach (ModifiedItem modifiedItem in _itemBeingEditedList)
			{
				modifiedItem.ItemModel.SourceStartTime = modifiedItem.New.SourceStartTime;
				modifiedItem.ItemModel.EditStartTime = modifiedItem.New.EditStartTime;
				modifiedItem.ItemModel.EditEndTime = modifiedItem.New.EditEndTime;
				modifiedItem.ItemModel.LengthMultiplier = modifiedItem.New.LengthMultiplier;
				modifiedItem.ItemModel.IsReversed = modifiedItem.New.IsReversed;
				modifiedItem.ItemModel.SourceDimension = modifiedItem.New.SourceDimension;
				modifiedItem.ItemModel.RecordingAxis = modifiedItem.New.RecordingAxis;
				_sequenceModel.ItemChanged(modifiedItem.ItemModel);
			}
            // Set once after the loop rather than per item.
            ApplicationManager.Instance.SetDocumentDirtyState(true);
	    }
		else
		{
			Debug.Log("Couldn't Execute as the ItemModelEditList was empty");
		}
	}
	
	public override void Undo ()
	{
	    if (_itemBeingEditedList.Count > 0)
	    {
			string logString = "Reverting Item edits:";
			foreach (ModifiedItem modifiedItem in _itemBeingEditedList)
			{
				logString += "  ~ " + modifiedItem.ItemModel.Name;
			}
			
			MessageManager.Instance.New(MessagePriority.Undo, logString);
	    
			foreach (ModifiedItem modifiedItem in _itemBeingEditedList)
			{
				// The fields match those Execute writes, so Undo writes back every field Execute
				// overwrote.
				modifiedItem.ItemModel.SourceStartTime = modifiedItem.Old.SourceStartTime;
				modifiedItem.ItemModel.EditStartTime = modifiedItem.Old.EditStartTime;
				modifiedItem.ItemModel.EditEndTime = modifiedItem.Old.EditEndTime;
				modifiedItem.ItemModel.LengthMultiplier = modifiedItem.Old.LengthMultiplier;
				modifiedItem.ItemModel.IsReversed = modifiedItem.Old.IsReversed;
				modifiedItem.ItemModel.SourceDimension = modifiedItem.Old.SourceDimension;
				modifiedItem.ItemModel.RecordingAxis = modifiedItem.Old.RecordingAxis;
				_sequenceModel.ItemChanged(modifiedItem.ItemModel);
			}
            ApplicationManager.Instance.SetDocumentDirtyState(true);
	    }
		else
		{
			Debug.Log("Couldn't Undo as the ItemModelEditList was empty");
		}
	}
		
}
