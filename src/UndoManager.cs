using MonsterLove.Data;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Manages undo and redo stacks.  Singleton.
/// </summary>
public class UndoManager : MonoBehaviour {
    //True if the undo stack has any items. Binding to this prop will be suppresed for this frame.
    public PropertyStore<bool> undoAvailable = new PropertyStore<bool>(false);
    //True if the redo stack has any items.  Binding to this prop will be suppresed for this frame.
    public PropertyStore<bool> redoAvailable = new PropertyStore<bool>(false);

    System.Collections.Generic.Stack<ICommand> undoStack = new System.Collections.Generic.Stack<ICommand>();
    System.Collections.Generic.Stack<ICommand> redoStack = new System.Collections.Generic.Stack<ICommand>();

	/// <summary>
	/// Only a new level clears history; leaving a preview keeps the stacks.
	/// </summary>
	private void OnLevelLoad(LevelManager.LevelLoadKind kind) {
		switch(kind) {
			case LevelManager.LevelLoadKind.LoadLevel:
				Clear();
				break;
			case LevelManager.LevelLoadKind.PreviewLevelExit:
				break;
		}
	}
    
    void Update() {
        // Ctrl+Shift+Z is checked first, because the undo check alone would also match it.
        if (InputManager.GetKey(KeyCodeSpecial.Ctrl) && InputManager.GetKey(KeyCodeSpecial.Shift) && InputManager.GetModifiedKeyDown(KeyCode.Z)) {
            Redo();
        } else if (InputManager.GetKey(KeyCodeSpecial.Ctrl) && InputManager.GetModifiedKeyDown(KeyCode.Z)) {
            Undo();
        }
    }

    /// <summary>
    /// Executes a command and adds it to the undo stack.  Clears out th redo stack.
    /// </summary>
    /// <param name="command">Command to execute.</param>
    public ICommand Execute(ICommand command) {
        command.Execute();
        // A new command invalidates redo history, so the redo stack is emptied.
        redoStack.Clear();
        undoStack.Push(command);

        Refresh();
        return command;
    }

    /// <summary>
    /// Undoes the last executed command.  Ignores the command if no undo is available.
    /// </summary>
    public void Undo() {
        if (undoStack.Count > 0) {
            ICommand command = undoStack.Pop();
            // A reverted command moves to the redo stack, so Redo runs the same instance again.
            command.Revert();
            redoStack.Push(command);

            Refresh();
        }
    }

    /// <summary>
    /// Redoes the last undone command.  Ignores the command if no redo is available.
    /// </summary>
    public void Redo() {
        if (redoStack.Count > 0) {
            ICommand command = redoStack.Pop();
            command.Execute();
            undoStack.Push(command);

            Refresh();
        }
    }

    public void Clear() {
        undoStack.Clear();
        redoStack.Clear();
        Refresh();
    }

    /// <summary>
    /// Must run after every stack change so the bound availability flags match the stack counts.
    /// </summary>
    void Refresh() {
        undoAvailable.Value = undoStack.Count > 0;
        redoAvailable.Value = redoStack.Count > 0;
    }

}
