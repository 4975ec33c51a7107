// Stand-in for Aga.Controls.Tree.NodeControls.NodeControl and BindableControl (the parts of a TreeViewAdv row, not
// served here).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// One part of a row (icon, text, value picker). It sits in ParentColumn when the tree uses columns, else
    /// after the previous control; LeftMargin is left free before it. IsVisibleValueNeeded may hide it per node.
    /// </summary>
    public abstract class NodeControl : Component
    {
        private TreeColumn _parentColumn;
        private int _leftMargin;

        public TreeViewAdv Parent { get; internal set; }

        public TreeColumn ParentColumn
        {
            get { return _parentColumn; }
            set
            {
                _parentColumn = value;
                Invalidate();
            }
        }

        public int LeftMargin
        {
            get { return _leftMargin; }
            set
            {
                _leftMargin = value;
                Invalidate();
            }
        }

        public event EventHandler<NodeControlValueEventArgs> IsVisibleValueNeeded;

        internal bool IsVisible(TreeNodeAdv node)
        {
            var args = new NodeControlValueEventArgs(node) { Value = true };
            if (IsVisibleValueNeeded != null)
                IsVisibleValueNeeded(this, args);
            return Convert.ToBoolean(args.Value);
        }

        protected void Invalidate()
        {
            if (Parent != null)
                Parent.Invalidate();
        }

        /// <summary>The width the control wants for the node, LeftMargin not included.</summary>
        internal abstract int MeasureWidth(TreeNodeAdv node, DrawContext context);

        internal abstract void Draw(TreeNodeAdv node, DrawContext context, Rectangle bounds);
    }

    /// <summary>
    /// A node control that shows the property named DataPropertyName of the model node (TreeNodeAdv.Tag).
    /// </summary>
    public abstract class BindableControl : NodeControl
    {
        public string DataPropertyName { get; set; }

        internal object GetValue(TreeNodeAdv node)
        {
            PropertyInfo property = GetProperty(node);
            return property != null ? property.GetValue(node.Tag, null) : null;
        }

        /// <summary>
        /// Writes the property. A refusal by the node (its setter throws) or a property without setter comes out
        /// as ArgumentException, which the editor reports to the user.
        /// </summary>
        internal void SetValue(TreeNodeAdv node, object value)
        {
            PropertyInfo property = GetProperty(node);
            if (property == null || !property.CanWrite)
                throw new ArgumentException("Property " + DataPropertyName + " can not be changed");
            try
            {
                property.SetValue(node.Tag, value, null);
            }
            catch (TargetInvocationException ex)
            {
                throw new ArgumentException(ex.InnerException.Message, ex.InnerException);
            }
        }

        private PropertyInfo GetProperty(TreeNodeAdv node)
        {
            if (node.Tag == null || string.IsNullOrEmpty(DataPropertyName))
                return null;
            return node.Tag.GetType().GetProperty(DataPropertyName);
        }
    }
}
