/*
 * Keeps an undo/redo history on two stacks. Running a new command empties the redo stack and
 * either records it for undo or, if it cannot be undone, drops the whole undo history. Undo and
 * redo move one command between the stacks, reversing it or running it again.
 */
using System.Collections;
using System.Collections.Generic;
using VELDERA;

namespace RenveRel {
    public delegate void UndoStateHandler(bool Operable);
    public delegate void ReverseUndoStateHander(bool Operable);
    public class CommandManager : Singleton<CommandManager>, ICommandManager
    {
        private Stack undoStack = new Stack();
        private Stack reverseStack = new Stack();
        public List<IBackableCommand> icomands;
        public event UndoStateHandler UndoStateChanged;
        public event ReverseUndoStateHander ReverseUndoStateChanged;
        public CommandManager()
        {
            icomands = new List<IBackableCommand>();
            // The no-op handler keeps both events non-null, since they are raised without a null
            // check.
            UndoStateChanged += CommandManager_UndoStateChanged;
            ReverseUndoStateChanged += CommandManager_UndoStateChanged;
        }

        public void ExcuteCommand(MICommand command)
        {
            command.Excute();
            reverseStack.Clear();
            if (command is IBackableCommand backcommand)
            {
                undoStack.Push(backcommand);
            }
            else
            {
                // A command without Undo breaks the chain, so nothing before it stays undoable.
                undoStack.Clear();
            }
            UndoStateChanged(undoStack.Count > 0);
            ReverseUndoStateChanged(reverseStack.Count > 0);

        }

        public void Undo()
        {

            var command = undoStack.Count > 0 ? (IBackableCommand)undoStack.Pop() : null;
            if (command == null) return;
            command.Undo();
            reverseStack.Push(command);
            UndoStateChanged(undoStack.Count > 0);
            ReverseUndoStateChanged(reverseStack.Count > 0);
        }

        public void ReverseUndo()
        {
            var command = reverseStack.Count > 0 ? (IBackableCommand)reverseStack.Pop() : null;
            if (command ==null)return;        
            // Redo re-runs Excute, so each backable command must run correctly again after its own
            // Undo.
            command.Excute();
            undoStack.Push(command);
            UndoStateChanged(undoStack.Count > 0);
            ReverseUndoStateChanged(reverseStack.Count > 0);

        }

        public List<IBackableCommand> getIComands()
        {
            return icomands;
        }

        public void CommandManager_UndoStateChanged(bool Operable)
        {

        }
    }
}
