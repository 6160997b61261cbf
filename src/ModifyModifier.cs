/*
 * Undoable command that swaps a modifier's whole property list between a before and an after
 * version, then notifies whatever owns the modifier. Execute installs the new list and Undo the
 * old. Each then calls Modified on the modifier, followed by ItemChanged or TrackChanged on the
 * sequence depending on whether the destination is an item or a track.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ModifyModifier : UndoableCommand
{
	SequenceModel	_sequenceModel;
	object			_destinationObject;
	ModifierModel	_modifierModel;	
	List<ModifierProperty> _modifierPropertyListOld;
	List<ModifierProperty> _modifierPropertyListNew;
	
	public ModifyModifier(SequenceModel sequenceModel, object destinationObject, ModifierModel modifierModel, List<ModifierProperty> modifiedProperties)
	{
		_sequenceModel = sequenceModel;
		_destinationObject = destinationObject;
		_modifierModel = modifierModel;
		// Both snapshots are new lists filled with each property's Clone result, taken at
		// construction. Undo therefore returns to the properties as they were when the command was
		// built.
		_modifierPropertyListOld = _modifierModel.PropertyList.Select(x => x.Clone()).ToList();
		_modifierPropertyListNew = modifiedProperties.Select(x => x.Clone()).ToList();
	}
	
	public override void Execute()
	{
		if (_destinationObject != null)
		{
			// The property list is replaced before the destination's type is checked, so an
			// unrecognised destination type throws only after the modifier has changed.
			_modifierModel.PropertyList = _modifierPropertyListNew;

			_modifierModel.Modified();
			
			if (_destinationObject.GetType() == typeof(ItemModel))
			{
				ItemModel itemModel = (ItemModel)_destinationObject;
				
				_sequenceModel.ItemChanged(itemModel);
                ApplicationManager.Instance.SetDocumentDirtyState(true);
			}
			else if (_destinationObject.GetType() == typeof(TrackModel))
			{
				TrackModel trackModel = (TrackModel)_destinationObject;
				
				_sequenceModel.TrackChanged(trackModel);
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
		if (_destinationObject != null)
		{
			_modifierModel.PropertyList = _modifierPropertyListOld;

			_modifierModel.Modified();

			if (_destinationObject.GetType() == typeof(ItemModel))
			{
				ItemModel itemModel = (ItemModel)_destinationObject;

				_sequenceModel.ItemChanged(itemModel);
                ApplicationManager.Instance.SetDocumentDirtyState(true);
			}
			else if (_destinationObject.GetType() == typeof(TrackModel))
			{
				TrackModel trackModel = (TrackModel)_destinationObject;
				
				_sequenceModel.TrackChanged(trackModel);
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
