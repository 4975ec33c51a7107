/*
 * Records showing or hiding one table column. Redo applies the recorded visibility and Undo
 * applies the opposite, both returning the control's ShowHideColumn result.
 */
using System;
using Altalia.GraphComponent.Table;

namespace Altalia.GraphComponent.Editor.Undo
{
    internal class UndoOperation_VisibilityChange : UndoOperation
    {
        private readonly TableViewerControl _control;
        private readonly ColumnConfig _column;
        private readonly bool _visible;

        public UndoOperation_VisibilityChange(TableViewerControl control, ColumnConfig column, bool visible)
        {
            // The control is required because both directions call it.
            if (control == null) { throw new ArgumentNullException(nameof(control));  }
            _control = control;
            _column = column;
            _visible = visible;
        }

        public override bool Redo()
        {
            return _control.ShowHideColumn(_column, _visible);
        }

        public override bool Undo()
        {
            return _control.ShowHideColumn(_column, !_visible);
        }
    }
}
