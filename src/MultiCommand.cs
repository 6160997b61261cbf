/*
 * Groups several commands into one undoable step: Execute runs them in list order, and Undo
 * reverses them from last to first.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class MultiCommand : UndoableCommand
{
	List<Command> _commandStack = new List<Command>();
	
	public MultiCommand(List<Command> commandStack)
	{
		_commandStack = new List<Command>(commandStack);
	}
	
	public override void Execute()
	{
		if (_commandStack.Count > 0)
		{
			for (int i = 0; i < _commandStack.Count; i++)
			{
				_commandStack[i].Execute();
			}
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
	}

	public override void Undo ()
	{
		if (_commandStack.Count > 0)
		{
			for (int i = _commandStack.Count-1; i > -1; i--)
			{
				// Every child must be an UndoableCommand; any other type makes this cast throw.
				UndoableCommand command = (UndoableCommand)_commandStack[i];
				command.Undo();
			}
            ApplicationManager.Instance.SetDocumentDirtyState(true);
		}
	}
}
