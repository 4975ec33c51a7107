// Stand-in for Aga.Controls.Tree.NodeControls.NodeValuePicker, a value cell with a "..." button that the TreeViewAdv
// build used here carried (not served here).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// A cell that the owner draws (OnDraw, into ValueRectangle) and a "..." button at its right end. A click on the
    /// cell raises OnShowEditor with the button's rectangle in the tree's client coordinates, where the owner opens
    /// its editor.
    /// </summary>
    public class NodeValuePicker : NodeControl
    {
        public class NodeValuePickerEventArgs : NodeEventArgs
        {
            public NodeValuePickerEventArgs(TreeNodeAdv node, Rectangle buttonRectangle)
                : base(node)
            {
                ButtonRectangle = buttonRectangle;
            }

            public Rectangle ButtonRectangle { get; private set; }
        }

        public class DrawNodeValuePickerEventArgs : NodeEventArgs
        {
            public DrawNodeValuePickerEventArgs(TreeNodeAdv node, DrawContext context, Rectangle valueRectangle)
                : base(node)
            {
                Context = context;
                ValueRectangle = valueRectangle;
            }

            public DrawContext Context { get; private set; }

            public Rectangle ValueRectangle { get; private set; }
        }

        public event EventHandler<NodeValuePickerEventArgs> OnShowEditor;

        public event EventHandler<DrawNodeValuePickerEventArgs> OnDraw;

        internal static Rectangle GetButtonRectangle(Rectangle bounds)
        {
            int width = Math.Min(bounds.Height + 2, bounds.Width);
            return new Rectangle(bounds.Right - width, bounds.Y + 1, width, bounds.Height - 2);
        }

        internal override int MeasureWidth(TreeNodeAdv node, DrawContext context)
        {
            return 2 * Parent.RowHeight;
        }

        internal override void Draw(TreeNodeAdv node, DrawContext context, Rectangle bounds)
        {
            Rectangle button = GetButtonRectangle(bounds);
            Rectangle value = new Rectangle(bounds.X, bounds.Y, button.X - bounds.X - 1, bounds.Height);
            if (OnDraw != null && value.Width > 0)
            {
                GraphicsState state = context.Graphics.Save();
                context.Graphics.SetClip(value, CombineMode.Intersect);
                OnDraw(this, new DrawNodeValuePickerEventArgs(node, context, value));
                context.Graphics.Restore(state);
            }
            ControlPaint.DrawButton(context.Graphics, button, ButtonState.Normal);
            TextRenderer.DrawText(context.Graphics, "...", context.Font, button, SystemColors.ControlText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>Raises OnShowEditor, then redraws the tree, which shows the value the editor may have changed.</summary>
        internal void ShowEditor(TreeNodeAdv node, Rectangle bounds)
        {
            if (OnShowEditor != null)
                OnShowEditor(this, new NodeValuePickerEventArgs(node, GetButtonRectangle(bounds)));
            Invalidate();
        }
    }
}
