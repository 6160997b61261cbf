/*
 * Base types for the command pattern: every command can execute, and undoable ones can also be
 * reversed.
 */
using UnityEngine;

public abstract class Command
{
	public abstract void Execute();
}

public abstract class UndoableCommand : Command
{
	public abstract void Undo();
}
