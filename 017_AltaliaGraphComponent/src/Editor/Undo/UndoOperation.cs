/*
 * Defines the two-way operation contract, where each call returns false when it could not be
 * applied, and a wrapper that swaps Redo and Undo to invert any operation.
 */
namespace Altalia.GraphComponent.Editor.Undo
{
    internal abstract class UndoOperation
    {
        public abstract bool Redo();

        public abstract bool Undo();
    }

    internal class UndoOperationReverter : UndoOperation
    {
        private readonly UndoOperation _operation;

        public UndoOperationReverter(UndoOperation operation) => _operation = operation;

        public override bool Redo() => _operation.Undo();

        public override bool Undo() => _operation.Redo();
    }
}
