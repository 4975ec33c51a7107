/*
 * Groups the operations of one user edit with the table selection before and after it. Operations
 * are accepted until Close records the after-selection. Redo replays them in order and Undo in
 * reverse, each stopping at the first operation that fails, and only a full pass restores the
 * matching selection.
 */
using System.Collections.Generic;

namespace Altalia.GraphComponent.Editor.Undo
{
    internal class UndoStep
    {
        private readonly TableViewerControl _control;
        private readonly TableViewerControl.Selection _selectionBefore;
        private TableViewerControl.Selection _selectionAfter;

        private readonly List<UndoOperation> _operations = new List<UndoOperation>();

        public UndoStep(TableViewerControl control)
        {
            _control = control;

            //save selection
            _selectionBefore = control.GetSelection();
        }

        public int OperationCount => _operations.Count;

        public void Add(UndoOperation operation)
        {
            // A non-null after-selection means Close has run, so later operations are dropped
            // instead of joining a finished step.
            if (_selectionAfter == null)
            {
                _operations.Add(operation);
            }
        }

        public void Close()
        {
            // save selection
            _selectionAfter = _control.GetSelection();
        }

        public bool Redo()
        {
            for (int i = 0; i < _operations.Count; i++)
            {
                if (!_operations[i].Redo())
                { return false; }
            }

            _control.SetSelection(_selectionAfter);

            return true;
        }

        public bool Undo()
        {
            // Walking backward undoes each operation against the state it left, since later
            // operations were recorded on top of earlier ones.
            for (int i = _operations.Count - 1; i >= 0; i--)
            {
                if (!_operations[i].Undo())
                { return false; }
            }

            _control.SetSelection(_selectionBefore);

            return true;
        }
    }
}
