/*
 * Single-instance undo/redo manager. ExecuteCommand runs a command and, if it is undoable, records
 * it on a bounded undo stack and empties the redo stack. Undo and Redo move commands between the
 * two stacks. Both stacks are recreated on Awake and whenever a document is opened.
 */
using UnityEngine;

public class CommandManager : SingletonMonoBehaviour<CommandManager>
{
    LimitedSizeStack<Command> _undoStack;
    LimitedSizeStack<Command> _redoStack;

    public void ResizeHistory(int maxSize)
	{
        _undoStack.ResizeStack(maxSize);
        _redoStack.ResizeStack(maxSize);
    }

    void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        _undoStack = new LimitedSizeStack<Command>();
        _redoStack = new LimitedSizeStack<Command>();
    }

    public void ExecuteCommand(Command command)
	{
    	command.Execute();
		
		if (command is UndoableCommand)
		{
	        _undoStack.Push(command);
	        _redoStack.Clear();
		}
	}
	
	public void Undo()
	{
	    if (_undoStack.Count > 0)
	    {
	        // The cast holds because only UndoableCommand instances reach the undo stack, either
	        // through ExecuteCommand or back from the redo stack.
	        UndoableCommand command = (UndoableCommand)_undoStack.Pop();
	        command.Undo();
	        _redoStack.Push(command);
	    }
	}
	
	public void Redo()
	{
	    if (_redoStack.Count > 0)
	    {
	        Command command = _redoStack.Pop();
	        command.Execute();
	        _undoStack.Push(command);
	    }
	}

    void OnEnable()
    {
        DocumentModel.OnDocumentOpened += DocumentModel_OnDocumentOpened;
    }

    void DocumentModel_OnDocumentOpened(object sender, System.EventArgs e)
    {
        Reset();
    }

    void OnDisable()
    {
        DocumentModel.OnDocumentOpened -= DocumentModel_OnDocumentOpened;
    }
}
