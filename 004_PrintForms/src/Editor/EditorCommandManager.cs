/*
 * Runs editor commands and keeps undo and redo stacks: Undo reverses the latest command and moves
 * it to the redo stack, and Redo replays it and moves it back.
 */
using System.Collections.Generic;

namespace PrintForms.Editor;

internal class EditorCommandManager
{
    public void Execute(EditorCommand command)
    {
        command.Forwards();
        if (command.Undoable)
            undoStack.Push(command);
        // Any new command, even a non-undoable one, discards the redo history.
        redoStack.Clear();
    }

    public void Undo()
    {
        if (undoStack.Count == 0)
            return;
        var cmd = undoStack.Pop();
        cmd.Reverse( );
        redoStack.Push(cmd);
    }

    public void Redo()
    {
        if (redoStack.Count == 0)
            return;
        var cmd = redoStack.Pop();
        cmd.Forwards();
        undoStack.Push(cmd);
    }

    protected Stack<EditorCommand> undoStack = new Stack<EditorCommand>();
    protected Stack<EditorCommand> redoStack = new Stack<EditorCommand>();
}
