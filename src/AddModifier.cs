/*
 * Undoable command that attaches a modifier to an item or a track and detaches it on Undo; the
 * item or track is held as an untyped destination. Execute and Undo branch on the destination's
 * exact runtime type and change that object's ModifierModelList. They then notify the sequence
 * with ItemChanged or TrackChanged to match, log the change and mark the document dirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddModifier : UndoableCommand
{
	SequenceModel	_sequenceModel;
	object			_destinationObject;
	ModifierModel	_modifierModel;
	
	public AddModifier(SequenceModel sequenceModel, object destinationObject, ModifierModel modifierModel)
	{
		_sequenceModel = sequenceModel;
		_destinationObject = destinationObject;
		_modifierModel = modifierModel;
	}
	
	public override void Execute()
	{
		// A null destination throws. Otherwise the exact runtime type picks the branch, so an
		// object of a type derived from ItemModel or TrackModel matches neither branch and also
		// throws.
		if (_destinationObject != null)
		{
			// Add to itemModel property ModifierModelList
			if (_destinationObject.GetType() == typeof(ItemModel))
			{
				ItemModel itemModel = (ItemModel)_destinationObject;
				
				itemModel.ModifierModelList.Add(_modifierModel);
				_sequenceModel.ItemChanged(itemModel);
				MessageManager.Instance.New(MessagePriority.Advance, "Adding Modifier to item " + itemModel.Name);
                ApplicationManager.Instance.SetDocumentDirtyState(true);
			}
			// Add to trackModel property ModifierModelList
			else if (_destinationObject.GetType() == typeof(TrackModel))
			{
				TrackModel trackModel = (TrackModel)_destinationObject;

				trackModel.ModifierModelList.Add(_modifierModel);
				_sequenceModel.TrackChanged(trackModel);
				MessageManager.Instance.New(MessagePriority.Advance, "Adding Modifier to track " + trackModel.Name);
                ApplicationManager.Instance.SetDocumentDirtyState(true);
			}
			// Nope!
			else
			{
				throw new System.NotImplementedException();
			}
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
	
	public override void Undo ()
	{
		// Uses the same exact-type dispatch as Execute, so Undo takes the same item or track
		// branch that added the modifier.
		if (_destinationObject != null)
		{
			// Remove from itemModel property ModifierModelList
			if (_destinationObject.GetType() == typeof(ItemModel))
			{
				ItemModel itemModel = (ItemModel)_destinationObject;
				
				// List removal drops only the first equal entry, and leaves the list unchanged if
				// the modifier is no longer there.
				itemModel.ModifierModelList.Remove(_modifierModel);
				_sequenceModel.ItemChanged(itemModel);
				MessageManager.Instance.New(MessagePriority.Undo, "Removing Modifier from item " + itemModel.Name);
                ApplicationManager.Instance.SetDocumentDirtyState(true);
			}
			// Remove from trackModel property ModifierModelList
			else if (_destinationObject.GetType() == typeof(TrackModel))
			{
				TrackModel trackModel = (TrackModel)_destinationObject;
				
				trackModel.ModifierModelList.Remove(_modifierModel);
				_sequenceModel.TrackChanged(trackModel);
				MessageManager.Instance.New(MessagePriority.Undo, "Removing Modifier from track " + trackModel.Name);
                ApplicationManager.Instance.SetDocumentDirtyState(true);
			}
			// Nope!
			else
			{
				throw new System.NotImplementedException();
			}
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
