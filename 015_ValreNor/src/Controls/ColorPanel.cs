/*
 * Draws a colour swatch inside a two-pixel margin and, when ProcessMouseEvents is set, outlines it
 * in the highlight colour while the mouse is over it and raises OnColorSelected on a left click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.Controls
{
    /// <summary>
    /// A colour swatch. With ProcessMouseEvents a click raises OnColorSelected; with
    /// DoRedrawOnColorChange a new Color shows at once.
    /// </summary>
    public class ColorPanel : Control
    {
        private Color _color = Color.Black;
        private bool _hover;

        public ColorPanel()
        {
            // Double buffering stops flicker on each Invalidate, and ResizeRedraw repaints the
            // whole swatch when the size changes.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public event EventHandler OnColorSelected;

        public bool DoRedrawOnColorChange { get; set; } = true;
        public bool ProcessMouseEvents { get; set; }

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                // BackColor, which shows in the margin around the swatch, follows only when
                // DoRedrawOnColorChange is set; the repaint below is requested either way.
                if (DoRedrawOnColorChange)
                    BackColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // For a 22 by 22 control the rectangle starts at 2 with width 17; the one-pixel
            // outline covers 2 to 19, leaving two pixels of margin on each side.
            Rectangle rect = new Rectangle(2, 2, Width - 5, Height - 5);
            using (Brush brush = new SolidBrush(_color))
                e.Graphics.FillRectangle(brush, rect);
            e.Graphics.DrawRectangle(_hover ? SystemPens.Highlight : SystemPens.ControlDark, rect);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (!ProcessMouseEvents) return;
            _hover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hover = false;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (ProcessMouseEvents && e.Button == MouseButtons.Left && OnColorSelected != null)
                OnColorSelected(this, EventArgs.Empty);
        }
    }
}
