/*
 * Undoable command that applies a new name, duration and format to a sequence and can restore the
 * settings it held at construction. Format is written, and FormatChanged raised, only when the
 * format differs from the current value. Modified and the dirty flag follow every change.
 */
using UnityEngine;
	
public class ModifySequenceSettings : UndoableCommand
{
	SequenceModel	_sequenceModel;
	SequenceSettings _sequenceSettingsOld;
	SequenceSettings _sequenceSettingsNew;
	
	public ModifySequenceSettings(SequenceModel sequenceModel, SequenceSettings sequenceSettings)
	{
		_sequenceModel = sequenceModel;
		// Snapshot of the sequence's current settings, built from the model before any change; the
		// sequence must be non-null here.
		_sequenceSettingsOld = new SequenceSettings(_sequenceModel);
		_sequenceSettingsNew = sequenceSettings;
	}
	
	public override void Execute()
	{
		if (_sequenceModel != null)
		{
			SequenceSettings sequenceSettings = _sequenceSettingsNew;
			_sequenceModel.Name = sequenceSettings.Name;
			_sequenceModel.Duration = sequenceSettings.Duration;
			// Comparing first keeps FormatChanged from firing on a rename or a duration change
			// alone.
			if (_sequenceModel.Format != sequenceSettings.Format)
			{
				_sequenceModel.Format = sequenceSettings.Format;
				_sequenceModel.FormatChanged();
			}
			
			// Logged after the name is set, so the message shows the new name.
			MessageManager.Instance.New(MessagePriority.Advance, "Changed sequence settings:  + " + _sequenceModel.Name);
			
			_sequenceModel.Modified();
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
			SequenceSettings sequenceSettings = _sequenceSettingsOld;
			_sequenceModel.Name = sequenceSettings.Name;
			_sequenceModel.Duration = sequenceSettings.Duration;
			if (_sequenceModel.Format != sequenceSettings.Format)
			{
				_sequenceModel.Format = sequenceSettings.Format;
				_sequenceModel.FormatChanged();
			}
			
			MessageManager.Instance.New(MessagePriority.Undo, "Reverted sequence settings:  + " + _sequenceModel.Name);
			
			_sequenceModel.Modified();
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
		else
		{
			throw new System.NotImplementedException();
		}
	}
}	
