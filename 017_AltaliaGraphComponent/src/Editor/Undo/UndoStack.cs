/*
 * Keeps undo and redo stacks of steps for one table control and registers itself on that control.
 * Edits are grouped by StartStep/EndStep pairs that may nest. Only the outermost pair opens a
 * step, which clears the redo stack, and closes it, pushing it only if it collected operations.
 * Undo and Redo move a step between the stacks; while one runs, new operations and steps are
 * ignored, and a failed step empties both stacks. Changed fires after each move and after each
 * outermost EndStep that closes a step.
 */
using System;
using System.Collections.Generic;

namespace Altalia.GraphComponent.Editor.Undo
{
    internal class UndoStack
    {
        public event EventHandler Changed;

        private readonly TableViewerControl _control;
        private readonly Stack<UndoStep> _undoStack = new Stack<UndoStep>();
        private readonly Stack<UndoStep> _redoStack = new Stack<UndoStep>();
        private bool _isUndoRedoInProgress;
        private UndoStep _activeUndoStep;
        /// <summary>
        /// Holds the nesting depth of StartStep calls. For example, Start, Start, End, End opens
        /// one step on the first call and closes it on the last.
        /// </summary>
        private int _startStepCount;

        public UndoStack(TableViewerControl control)
        {
            _control = control;
            _control.UndoStack = this;
        }

        public int UndoCount => _undoStack.Count;

        public int RedoCount => _redoStack.Count;

        public bool Undo()
        {
            return MakeStep(true);
        }

        public bool Redo()
        {
            return MakeStep(false);
        }

        private bool MakeStep(bool undo)
        {
            var sourceStack = undo ? _undoStack : _redoStack;
            var targetStack = undo ? _redoStack : _undoStack;
            if (sourceStack.Count == 0)
            {
                return false;
            }

            _isUndoRedoInProgress = true;

            var step = sourceStack.Pop();
            // Set before popping so that operations the step triggers on the control are not
            // recorded into a new step.
            var redone = undo ? step.Undo() : step.Redo();
            if (redone)
            {
                targetStack.Push(step);
            }
            else
            {
                // A failing step can stop partway through its operations, so the remaining history
                // is dropped rather than replayed against a state it does not match.
                targetStack.Clear();
                sourceStack.Clear();
            }

            _isUndoRedoInProgress = false;

            Changed?.Invoke(this, EventArgs.Empty);

            return redone;
        }

        public void StartStep()
        {
            _startStepCount++;
            if (_startStepCount > 1)
            { return; }

            if (_isUndoRedoInProgress)
            { return; }
            
            _activeUndoStep = new UndoStep(_control);
            _redoStack.Clear();
        }

        public void EndStep()
        {
            // An EndStep without a matching StartStep is ignored, which keeps the depth at zero.
            if (_startStepCount <= 0) { return; }
            _startStepCount--;
            if (_startStepCount > 0)
            { return; }

            if (_isUndoRedoInProgress)
            { return; }
            if (_activeUndoStep == null)
            { return; }

            _activeUndoStep.Close();

            // Steps that recorded nothing are discarded, so the undo stack holds only steps that
            // change something.
            if ((_activeUndoStep.OperationCount) > 0)
            {
                _undoStack.Push(_activeUndoStep);
            }
            _activeUndoStep = null;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Add(UndoOperation operation)
        {
            if (_isUndoRedoInProgress)
            { return; }

            _activeUndoStep?.Add(operation);
        }
    }
}
