/*
 * Undoable command that renames an asset and keeps the name read at construction so Undo can
 * restore it. Both directions log the change, call Modified and mark the document dirty.
 */
using UnityEngine;

public class ModifyAsset : UndoableCommand
{
	AssetModel	_assetModel;
	string		_nameOld;
	string		_nameNew;
	
	public ModifyAsset(AssetModel assetModel, string newName)
	{
		_assetModel = assetModel;
		_nameNew = newName;
		// Read now, so Undo reverts to the name at construction time; the asset must be non-null
		// here.
		_nameOld = assetModel.Name;
	}
	
	public override void Execute()
	{
		if (_assetModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Advance, "Changing Asset name from \"" + _nameOld + "\" to \"" + _nameNew + "\"");

			_assetModel.Name = _nameNew;
			
			_assetModel.Modified();
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
	
	public override void Undo ()
	{
		if (_assetModel != null)
		{
			MessageManager.Instance.New(MessagePriority.Undo, "Changing Asset name from \"" + _nameNew + "\" to \"" + _nameOld + "\"");

			_assetModel.Name = _nameOld;
			
			_assetModel.Modified();
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}
