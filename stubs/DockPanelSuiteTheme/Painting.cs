// Part of the stand-in DockPanelSuite theme (see ClassicTheme.cs): fills, glyphs and the small buttons on captions
// and document strips.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelSuiteTheme
{
    internal enum Glyph
    {
        Close,
        Dock,
        AutoHide,
        Options,
        WindowList,
        WindowListOverflow,
    }

    internal static class Painting
    {
        public static void Fill(Graphics g, Rectangle rect, DockPanelGradient gradient)
        {
            Fill(g, rect, gradient, null);
        }

        public static void Fill(Graphics g, Rectangle rect, DockPanelGradient gradient, GraphicsPath path)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;

            using (Brush brush = CreateBrush(rect, gradient))
            {
                if (path == null)
                    g.FillRectangle(brush, rect);
                else
                    g.FillPath(brush, path);
            }
        }

        private static Brush CreateBrush(Rectangle rect, DockPanelGradient gradient)
        {
            if (gradient.StartColor == gradient.EndColor)
                return new SolidBrush(gradient.StartColor);

            return new LinearGradientBrush(rect, gradient.StartColor, gradient.EndColor, gradient.LinearGradientMode);
        }

        /// <summary>Draws a glyph of about 9 by 9 pixels centred in rect.</summary>
        public static void DrawGlyph(Graphics g, Glyph glyph, Rectangle rect, Color color)
        {
            int x = rect.X + (rect.Width - 9) / 2;
            int y = rect.Y + (rect.Height - 9) / 2;
            SmoothingMode smoothing = g.SmoothingMode;
            using (Pen pen = new Pen(color, 1))
            using (Brush brush = new SolidBrush(color))
            {
                switch (glyph)
                {
                    case Glyph.Close:
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        pen.Width = 2;
                        g.DrawLine(pen, x + 1, y + 1, x + 8, y + 8);
                        g.DrawLine(pen, x + 8, y + 1, x + 1, y + 8);
                        break;
                    case Glyph.Dock:
                        // An upright pin: the window stays docked.
                        g.DrawRectangle(pen, x + 2, y, 4, 5);
                        g.DrawLine(pen, x + 5, y + 1, x + 5, y + 5);
                        g.DrawLine(pen, x, y + 5, x + 8, y + 5);
                        g.DrawLine(pen, x + 4, y + 6, x + 4, y + 9);
                        break;
                    case Glyph.AutoHide:
                        // A pin lying down: the window slides out from the auto-hide strip.
                        g.DrawRectangle(pen, x + 3, y + 2, 5, 4);
                        g.DrawLine(pen, x + 4, y + 5, x + 8, y + 5);
                        g.DrawLine(pen, x + 3, y, x + 3, y + 8);
                        g.DrawLine(pen, x, y + 4, x + 2, y + 4);
                        break;
                    case Glyph.Options:
                    case Glyph.WindowList:
                        g.FillPolygon(brush, new[] { new Point(x, y + 3), new Point(x + 9, y + 3), new Point(x + 4, y + 8) });
                        break;
                    case Glyph.WindowListOverflow:
                        g.FillRectangle(brush, x, y, 9, 2);
                        g.FillPolygon(brush, new[] { new Point(x, y + 4), new Point(x + 9, y + 4), new Point(x + 4, y + 9) });
                        break;
                }
            }
            g.SmoothingMode = smoothing;
        }
    }

    /// <summary>A flat button that draws a glyph in its ForeColor and a frame while the mouse is over it.</summary>
    internal sealed class GlyphButton : Control
    {
        private Glyph _glyph;
        private bool _mouseOver;

        public GlyphButton(Glyph glyph)
        {
            _glyph = glyph;
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            BackColor = Color.Transparent;
            Size = new Size(15, 15);
        }

        public Glyph Glyph
        {
            get { return _glyph; }
            set
            {
                if (_glyph == value)
                    return;
                _glyph = value;
                Invalidate();
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _mouseOver = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _mouseOver = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color color = Enabled ? ForeColor : SystemColors.GrayText;
            if (_mouseOver && Enabled)
            {
                using (Pen pen = new Pen(color))
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
            Painting.DrawGlyph(e.Graphics, _glyph, ClientRectangle, color);
            base.OnPaint(e);
        }
    }
}
