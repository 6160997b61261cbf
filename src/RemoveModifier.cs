/*
 * Undoable removal of one modifier from either an item or a track, with Undo adding it back. The
 * target is chosen by the destination's exact runtime type. That type determines which list is
 * changed and whether ItemChanged or TrackChanged notifies the sequence. Each successful path
 * posts a message and marks the document dirty; any other destination throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveModifier : UndoableCommand
{
    SequenceModel _sequenceModel;
    object _destinationObject;
    ModifierModel _modifierModel;

    /// <summary>
    /// The destination must be exactly an ItemModel or TrackModel; this is checked only when
    /// Execute or Undo runs, not here.
    /// </summary>
    public RemoveModifier(SequenceModel sequenceModel, object destinationObject, ModifierModel modifierModel)
    {
        _sequenceModel = sequenceModel;
        _destinationObject = destinationObject;

        _modifierModel = modifierModel;
    }

    public override void Execute()
    {
        if (_destinationObject != null)
        {
            // The comparison uses exact type equality, so an instance of a subclass of ItemModel
            // or TrackModel falls through to the exception.
            if (_destinationObject.GetType() == typeof(ItemModel))
            {
                ItemModel itemModel = (ItemModel) _destinationObject;
                // List.Remove drops the first matching entry; if the modifier is absent, the list
                // is unchanged but the notification, message and dirty flag still follow.
                itemModel.ModifierModelList.Remove(_modifierModel);
                _sequenceModel.ItemChanged(itemModel);
                SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Advance, "Removing Modifier from item " + itemModel.Name);
                SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
            }
            else if (_destinationObject.GetType() == typeof(TrackModel))
            {
                TrackModel trackModel = (TrackModel) _destinationObject;
                trackModel.ModifierModelList.Remove(_modifierModel);
                _sequenceModel.TrackChanged(trackModel);
                SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Advance, "Removing Modifier from track " + trackModel.Name);
                SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
            }
            else
            {
                // Any other destination type throws before anything is changed.
                throw new System.NotImplementedException();
            }
        }
        else
        {
            throw new System.NotImplementedException();
        }
    }

    public override void Undo()
    {
        if (_destinationObject != null)
        { 
            // Item
            if (_destinationObject.GetType() == typeof(ItemModel))
            {
                ItemModel itemModel = (ItemModel) _destinationObject;
                // Add appends, so the modifier returns at the end of the list rather than at its
                // former index.
                itemModel.ModifierModelList.Add(_modifierModel);
                _sequenceModel.ItemChanged(itemModel);
                SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Undo, "Adding Modifier to item " + itemModel.Name);
                SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
            }
            // Track
            else if (_destinationObject.GetType() == typeof(TrackModel))
            {
                TrackModel trackModel = (TrackModel) _destinationObject;
                // This mirrors the item branch, but TrackChanged takes the track for the
                // notification.
                trackModel.ModifierModelList.Add(_modifierModel);
                _sequenceModel.TrackChanged(trackModel);
                SingletonMonoBehaviour<MessageManager>.Instance.New(MessagePriority.Undo, "Adding Modifier to track " + trackModel.Name);
                SingletonMonoBehaviour<ApplicationManager>.Instance.SetDocumentDirtyState(true);
            }
             else
            {
                throw new System.NotImplementedException();
            }
        }
        else
        {
            // A null destination throws in Undo as in Execute.
            throw new System.NotImplementedException();
        }
    }
}
