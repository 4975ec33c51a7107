// Part of the stand-in DockPanelSuite theme (see ClassicTheme.cs): the strips along the panel's edges that hold a
// tab for every auto-hidden window; text runs down the left and right strips.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelSuiteTheme
{
    internal class ClassicAutoHideStrip : AutoHideStripBase
    {
        private const int IconSize = 16;
        private const int IconGap = 3;
        private const int TabGapTop = 3;
        private const int TabGapLeft = 4;
        private const int TabGapBetween = 10;

        private static readonly DockState[] States =
        {
            DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide
        };

        private sealed class ClassicTab : Tab
        {
            public ClassicTab(IDockContent content)
                : base(content)
            {
            }

            public Rectangle Bounds;
        }

        private Control _parent;

        public ClassicAutoHideStrip(DockPanel panel)
            : base(panel)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        // DockPanel lays the strip over its whole client area and cuts it down to the edge strips with a Region.
        // Mono does not clip a child window to its Region, so the strip would hide every dock window added after
        // it; kept behind them, it shows only at the edges the panel leaves free for it.
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (_parent != null)
                _parent.ControlAdded -= Parent_ControlAdded;
            _parent = Parent;
            if (_parent != null)
            {
                _parent.ControlAdded += Parent_ControlAdded;
                SendToBack();
            }
        }

        private void Parent_ControlAdded(object sender, ControlEventArgs e)
        {
            if (e.Control != this)
                SendToBack();
        }

        private AutoHideStripSkin Skin
        {
            get { return DockPanel.Theme.Skin.AutoHideStripSkin; }
        }

        protected override Tab CreateTab(IDockContent content)
        {
            return new ClassicTab(content);
        }

        protected override int MeasureHeight()
        {
            return Math.Max(IconSize + 2 * IconGap, Skin.TextFont.Height + 2) + TabGapTop;
        }

        private static bool IsVertical(DockState state)
        {
            return state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
        }

        private void CalculateTabs()
        {
            foreach (DockState state in States)
            {
                Rectangle strip = GetTabStripRectangle(state);
                bool vertical = IsVertical(state);
                int position = (vertical ? strip.Y : strip.X) + TabGapLeft;
                foreach (Pane pane in GetPanes(state))
                {
                    foreach (ClassicTab tab in pane.AutoHideTabs)
                    {
                        int length = IconSize + 3 * IconGap +
                            TextRenderer.MeasureText(tab.Content.DockHandler.TabText, Skin.TextFont).Width;
                        int thickness = (vertical ? strip.Width : strip.Height) - TabGapTop;
                        // The gap between tab and screen edge stays on the outer side of every strip.
                        if (state == DockState.DockLeftAutoHide)
                            tab.Bounds = new Rectangle(strip.X + TabGapTop, position, thickness, length);
                        else if (state == DockState.DockRightAutoHide)
                            tab.Bounds = new Rectangle(strip.X, position, thickness, length);
                        else if (state == DockState.DockTopAutoHide)
                            tab.Bounds = new Rectangle(position, strip.Y + TabGapTop, length, thickness);
                        else
                            tab.Bounds = new Rectangle(position, strip.Y, length, thickness);
                        position += length;
                    }
                    position += TabGapBetween;
                }
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            CalculateTabs();
            base.OnLayout(levent);
        }

        protected override void OnRefreshChanges()
        {
            CalculateTabs();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Painting.Fill(e.Graphics, ClientRectangle, Skin.DockStripGradient);
            CalculateTabs();

            foreach (DockState state in States)
            {
                foreach (Pane pane in GetPanes(state))
                {
                    foreach (ClassicTab tab in pane.AutoHideTabs)
                        DrawTab(e.Graphics, tab, state);
                }
            }
        }

        private void DrawTab(Graphics g, ClassicTab tab, DockState state)
        {
            Rectangle rect = tab.Bounds;
            if (rect.Width <= 0 || rect.Height <= 0)
                return;

            Painting.Fill(g, rect, Skin.TabGradient);
            g.DrawRectangle(SystemPens.GrayText, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);

            bool vertical = IsVertical(state);
            Icon icon = tab.Content.DockHandler.Icon;
            Rectangle rectIcon = vertical
                ? new Rectangle(rect.X + (rect.Width - IconSize) / 2, rect.Y + IconGap, IconSize, IconSize)
                : new Rectangle(rect.X + IconGap, rect.Y + (rect.Height - IconSize) / 2, IconSize, IconSize);
            if (icon != null)
                g.DrawIcon(icon, rectIcon);

            Rectangle rectText = vertical
                ? new Rectangle(rect.X, rectIcon.Bottom + IconGap, rect.Width, rect.Bottom - rectIcon.Bottom - IconGap)
                : new Rectangle(rectIcon.Right + IconGap, rect.Y, rect.Right - rectIcon.Right - IconGap, rect.Height);
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            using (Brush brush = new SolidBrush(Skin.TabGradient.TextColor))
            {
                format.LineAlignment = StringAlignment.Center;
                if (!vertical)
                {
                    g.DrawString(tab.Content.DockHandler.TabText, Skin.TextFont, brush, rectText, format);
                    return;
                }

                // Turned a quarter clockwise, so the text runs downward.
                GraphicsState saved = g.Save();
                g.TranslateTransform(rectText.Right, rectText.Top);
                g.RotateTransform(90);
                g.DrawString(tab.Content.DockHandler.TabText, Skin.TextFont, brush,
                    new RectangleF(0, 0, rectText.Height, rectText.Width), format);
                g.Restore(saved);
            }
        }

        protected override IDockContent HitTest(Point point)
        {
            CalculateTabs();
            foreach (DockState state in States)
            {
                foreach (Pane pane in GetPanes(state))
                {
                    foreach (ClassicTab tab in pane.AutoHideTabs)
                    {
                        if (tab.Bounds.Contains(point))
                            return tab.Content;
                    }
                }
            }
            return null;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            CalculateTabs();
            return ((ClassicTab)tab).Bounds;
        }
    }
}
