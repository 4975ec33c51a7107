// Stand-in for Aga.Controls.Tree.NodeControls.NodeTextBox (TreeViewAdv's text cell with in-place editing, not served
// here).
using System;
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// Shows the text that DataPropertyName names and, with EditEnabled, edits it in place: BeginEdit or F2 opens a
    /// text box on the selected node, Enter or leaving it writes the property back, Esc cancels.
    /// DrawText lets the owner change the text colour per node.
    /// </summary>
    public class NodeTextBox : BindableControl
    {
        private StringTrimming _trimming = StringTrimming.None;

        public bool EditEnabled { get; set; }

        /// <summary>Typing in the tree selects the next node whose text starts with the typed letters.</summary>
        public bool IncrementalSearchEnabled { get; set; }

        public StringTrimming Trimming
        {
            get { return _trimming; }
            set
            {
                _trimming = value;
                Invalidate();
            }
        }

        public event EventHandler<DrawEventArgs> DrawText;

        public event EventHandler<NodeControlValueEventArgs> IsEditEnabledValueNeeded;

        internal string GetLabel(TreeNodeAdv node)
        {
            object value = GetValue(node);
            return value != null ? value.ToString() : string.Empty;
        }

        internal bool IsEditEnabled(TreeNodeAdv node)
        {
            if (!EditEnabled)
                return false;
            var args = new NodeControlValueEventArgs(node) { Value = true };
            if (IsEditEnabledValueNeeded != null)
                IsEditEnabledValueNeeded(this, args);
            return Convert.ToBoolean(args.Value);
        }

        /// <summary>Starts editing the selected node, where the node allows it.</summary>
        public void BeginEdit()
        {
            if (Parent != null && Parent.SelectedNode != null && IsEditEnabled(Parent.SelectedNode))
                Parent.BeginEdit(this, Parent.SelectedNode);
        }

        private StringFormat CreateFormat()
        {
            return new StringFormat(StringFormatFlags.NoWrap) { Trimming = _trimming, LineAlignment = StringAlignment.Center };
        }

        internal override int MeasureWidth(TreeNodeAdv node, DrawContext context)
        {
            using (StringFormat format = CreateFormat())
                return (int)Math.Ceiling(context.Graphics.MeasureString(GetLabel(node), context.Font, new PointF(), format).Width) + 2;
        }

        internal override void Draw(TreeNodeAdv node, DrawContext context, Rectangle bounds)
        {
            string label = GetLabel(node);
            bool selected = node.IsSelected && context.DrawSelection != DrawSelectionMode.None;
            bool active = selected && context.DrawSelection == DrawSelectionMode.Active;
            var args = new DrawEventArgs(node, context, active ? SystemColors.HighlightText : Parent.ForeColor);
            if (DrawText != null)
                DrawText(this, args);

            Rectangle textRect = bounds;
            textRect.Width = Math.Min(bounds.Width, MeasureWidth(node, context));
            if (selected)
                context.Graphics.FillRectangle(active ? SystemBrushes.Highlight : SystemBrushes.InactiveBorder, textRect);
            using (StringFormat format = CreateFormat())
            using (var brush = new SolidBrush(args.TextColor))
                context.Graphics.DrawString(label, context.Font, brush, textRect, format);
        }
    }
}
