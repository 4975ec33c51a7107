// Part of the stand-in DockPanelSuite theme (see ClassicTheme.cs): the tab strip of a pane. Documents get slanted
// tabs along the top with a window list and a close button; tool windows get flat tabs along the bottom, shown
// once the pane holds more than one window.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelSuiteTheme
{
    internal class ClassicDockPaneStrip : DockPaneStripBase
    {
        private const int DocumentTabGapTop = 3;
        private const int DocumentTabGapLeft = 3;
        private const int DocumentTabMaxWidth = 200;
        private const int DocumentTextGap = 4;
        private const int DocumentButtonGapRight = 3;
        private const int ToolWindowTabGap = 3;
        private const int IconSize = 16;

        private readonly IContainer _components = new Container();
        private readonly ToolTip _toolTip;
        private readonly ContextMenuStrip _selectMenu;
        private readonly GlyphButton _buttonClose = new GlyphButton(Glyph.Close);
        private readonly GlyphButton _buttonWindowList = new GlyphButton(Glyph.WindowList);
        private Font _boldFont;
        private Font _boldFontBase;
        private int _firstTab;
        // What SetButtons decided: Control.Visible reads false while the pane itself is hidden.
        private bool _closeVisible;
        private bool _windowListVisible;

        public ClassicDockPaneStrip(DockPane pane)
            : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            SuspendLayout();
            _toolTip = new ToolTip(_components);
            _selectMenu = new ContextMenuStrip(_components);
            _toolTip.SetToolTip(_buttonClose, "Close");
            _toolTip.SetToolTip(_buttonWindowList, "Window List");
            _buttonClose.Click += Close_Click;
            _buttonWindowList.Click += WindowList_Click;
            Controls.Add(_buttonClose);
            Controls.Add(_buttonWindowList);
            ResumeLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _components.Dispose();
                if (_boldFont != null)
                    _boldFont.Dispose();
                _boldFont = null;
            }
            base.Dispose(disposing);
        }

        private DockPanelSkin Skin
        {
            get { return DockPane.DockPanel.Theme.Skin; }
        }

        private Font TextFont
        {
            get { return Skin.DockPaneStripSkin.TextFont; }
        }

        private Font BoldFont
        {
            get
            {
                if (_boldFont == null || _boldFontBase != TextFont)
                {
                    if (_boldFont != null)
                        _boldFont.Dispose();
                    _boldFontBase = TextFont;
                    _boldFont = new Font(TextFont, FontStyle.Bold);
                }
                return _boldFont;
            }
        }

        private bool IsDocument
        {
            get { return Appearance == DockPane.AppearanceStyle.Document; }
        }

        private int DocumentTabHeight
        {
            get { return Height - DocumentTabGapTop; }
        }

        /// <summary>The part of the document strip the tabs may take: all but the buttons at the right.</summary>
        private Rectangle DocumentTabsRectangle
        {
            get
            {
                int right = _windowListVisible ? _buttonWindowList.Left : Width - DocumentButtonGapRight;
                return new Rectangle(DocumentTabGapLeft, DocumentTabGapTop,
                    Math.Max(0, right - 2 - DocumentTabGapLeft), DocumentTabHeight);
            }
        }

        protected override int MeasureHeight()
        {
            if (!IsDocument)
            {
                if (DockPane.IsAutoHide || Tabs.Count <= 1)
                    return 0;
                return Math.Max(TextFont.Height, IconSize) + 2 * ToolWindowTabGap + 1;
            }

            ClassicTheme theme = DockPane.DockPanel.Theme as ClassicTheme;
            if (theme != null && theme.DockingSdi && Tabs.Count <= 1)
                return 0;
            return Math.Max(TextFont.Height + 6, _buttonClose.Height + 6) + DocumentTabGapTop;
        }

        protected override void OnRefreshChanges()
        {
            SetButtons();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            SetButtons();
            base.OnLayout(levent);
        }

        private void SetButtons()
        {
            IDockContent active = DockPane.ActiveContent;
            _closeVisible = IsDocument && (active == null || active.DockHandler.CloseButtonVisible);
            _windowListVisible = IsDocument;
            _buttonClose.Visible = _closeVisible;
            _buttonWindowList.Visible = _windowListVisible;
            if (!IsDocument)
                return;

            _buttonClose.Enabled = active == null || active.DockHandler.CloseButton;
            SetButtonsColor();

            int y = DocumentTabGapTop + (DocumentTabHeight - _buttonClose.Height) / 2;
            int x = Width - DocumentButtonGapRight - _buttonClose.Width;
            _buttonClose.Location = new Point(x, y);
            if (_closeVisible)
                x -= _buttonWindowList.Width;
            _buttonWindowList.Location = new Point(x, y);
        }

        // Also called on every paint, since a new Skin only brings a repaint.
        private void SetButtonsColor()
        {
            _buttonClose.ForeColor = Skin.DockPaneStripSkin.DocumentGradient.InactiveTabGradient.TextColor;
            _buttonWindowList.ForeColor = _buttonClose.ForeColor;
        }

        #region Tab layout

        private void CalculateTabs()
        {
            if (IsDocument)
                CalculateDocumentTabs();
            else
                CalculateToolWindowTabs();
        }

        private int GetDocumentTabWidth(IDockContent content)
        {
            int width = TextRenderer.MeasureText(content.DockHandler.TabText, BoldFont).Width
                + DocumentTabHeight / 2 + 2 * DocumentTextGap + 4;
            if (DockPane.DockPanel.ShowDocumentIcon)
                width += IconSize + DocumentTextGap;
            return Math.Min(width, DocumentTabMaxWidth);
        }

        private static int Sum(int[] widths, int from, int to)
        {
            int sum = 0;
            for (int i = from; i <= to; i++)
                sum += widths[i];
            return sum;
        }

        /// <summary>
        /// Shows the tabs from _firstTab on, as many as fit. The active tab is always among them, with as many tabs
        /// before it as there is room for.
        /// </summary>
        private void CalculateDocumentTabs()
        {
            int count = Tabs.Count;
            Rectangle area = DocumentTabsRectangle;
            int[] widths = new int[count];
            for (int i = 0; i < count; i++)
                widths[i] = GetDocumentTabWidth(Tabs[i].Content);

            if (_firstTab >= count)
                _firstTab = 0;
            int active = DockPane.ActiveContent == null ? -1 : Tabs.IndexOf(DockPane.ActiveContent);
            if (active >= 0)
            {
                if (active < _firstTab)
                    _firstTab = active;
                while (_firstTab < active && Sum(widths, _firstTab, active) > area.Width)
                    _firstTab++;
                while (_firstTab > 0 && Sum(widths, _firstTab - 1, active) <= area.Width)
                    _firstTab--;
            }

            bool overflow = _firstTab > 0;
            int x = area.X;
            for (int i = 0; i < count; i++)
            {
                if (i < _firstTab || (i > _firstTab && x + widths[i] > area.Right))
                {
                    Tabs[i].Rectangle = null;
                    overflow |= i >= _firstTab;
                    continue;
                }
                Tabs[i].Rectangle = new Rectangle(x, area.Y, Math.Min(widths[i], area.Right - x), area.Height);
                x += widths[i];
            }
            _buttonWindowList.Glyph = overflow ? Glyph.WindowListOverflow : Glyph.WindowList;
        }

        private void CalculateToolWindowTabs()
        {
            int count = Tabs.Count;
            if (count == 0)
                return;

            int[] widths = new int[count];
            for (int i = 0; i < count; i++)
                widths[i] = IconSize + 3 * ToolWindowTabGap + TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText, TextFont).Width;
            if (Sum(widths, 0, count - 1) > Width)
            {
                for (int i = 0; i < count; i++)
                    widths[i] = Width / count + (i < Width % count ? 1 : 0);
            }

            int x = 0;
            for (int i = 0; i < count; i++)
            {
                Tabs[i].Rectangle = new Rectangle(x, 0, widths[i], Height - 2);
                x += widths[i];
            }
        }

        /// <summary>A document tab: slanted on the left, open at the bottom where it meets its page.</summary>
        private static GraphicsPath GetDocumentTabPath(Rectangle r)
        {
            int slant = r.Height / 2;
            GraphicsPath path = new GraphicsPath();
            path.AddLine(r.Left, r.Bottom, r.Left + slant, r.Top + 2);
            path.AddLine(r.Left + slant, r.Top + 2, r.Left + slant + 2, r.Top);
            path.AddLine(r.Left + slant + 2, r.Top, r.Right - 3, r.Top);
            path.AddLine(r.Right - 3, r.Top, r.Right - 1, r.Top + 2);
            path.AddLine(r.Right - 1, r.Top + 2, r.Right - 1, r.Bottom);
            return path;
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            DockPaneStripGradient gradient = IsDocument
                ? Skin.DockPaneStripSkin.DocumentGradient
                : (DockPaneStripGradient)Skin.DockPaneStripSkin.ToolWindowGradient;
            Painting.Fill(e.Graphics, ClientRectangle, gradient.DockStripGradient);
            base.OnPaint(e);

            if (Tabs.Count == 0 || Height == 0)
                return;
            CalculateTabs();
            if (IsDocument)
            {
                SetButtonsColor();
                DrawDocumentTabs(e.Graphics);
            }
            else
                DrawToolWindowTabs(e.Graphics);
        }

        private void DrawDocumentTabs(Graphics g)
        {
            DockPaneStripGradient gradient = Skin.DockPaneStripSkin.DocumentGradient;
            Rectangle area = DocumentTabsRectangle;
            Tab activeTab = null;

            g.SetClip(new Rectangle(area.X, 0, area.Width, Height));
            foreach (Tab tab in Tabs)
            {
                if (tab.Rectangle == null)
                    continue;
                if (tab.Content == DockPane.ActiveContent)
                {
                    activeTab = tab;
                    continue;
                }
                DrawDocumentTab(g, tab, gradient.InactiveTabGradient, SystemPens.GrayText, TextFont);
            }
            g.ResetClip();

            g.DrawLine(SystemPens.ControlDarkDark, 0, Height - 1, Width, Height - 1);

            if (activeTab != null)
            {
                g.SetClip(new Rectangle(area.X, 0, area.Width, Height));
                Font font = DockPane.IsActiveDocumentPane ? BoldFont : TextFont;
                DrawDocumentTab(g, activeTab, gradient.ActiveTabGradient, SystemPens.ControlDarkDark, font);
                g.ResetClip();
            }
        }

        private void DrawDocumentTab(Graphics g, Tab tab, TabGradient gradient, Pen border, Font font)
        {
            Rectangle rect = tab.Rectangle.Value;
            using (GraphicsPath path = GetDocumentTabPath(rect))
            {
                Painting.Fill(g, rect, gradient, path);
                SmoothingMode smoothing = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawPath(border, path);
                g.SmoothingMode = smoothing;
            }

            Rectangle rectText = new Rectangle(rect.X + rect.Height / 2 + DocumentTextGap, rect.Y,
                rect.Width - rect.Height / 2 - 2 * DocumentTextGap, rect.Height);
            if (DockPane.DockPanel.ShowDocumentIcon)
            {
                Icon icon = tab.Content.DockHandler.Icon;
                if (icon != null)
                    g.DrawIcon(icon, new Rectangle(rectText.X, rect.Y + (rect.Height - IconSize) / 2, IconSize, IconSize));
                rectText.X += IconSize + DocumentTextGap;
                rectText.Width -= IconSize + DocumentTextGap;
            }
            TextRenderer.DrawText(g, tab.Content.DockHandler.TabText, font, rectText, gradient.TextColor,
                TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter |
                TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
        }

        private void DrawToolWindowTabs(Graphics g)
        {
            DockPaneStripToolWindowGradient gradient = Skin.DockPaneStripSkin.ToolWindowGradient;
            g.DrawLine(SystemPens.GrayText, 0, 0, Width, 0);

            int activeIndex = Tabs.IndexOf(DockPane.ActiveContent);
            for (int i = 0; i < Tabs.Count; i++)
            {
                Tab tab = Tabs[i];
                Rectangle rect = tab.Rectangle.Value;
                TabGradient tabGradient;
                if (i == activeIndex)
                {
                    tabGradient = gradient.ActiveTabGradient;
                    Painting.Fill(g, rect, tabGradient);
                    g.DrawLines(SystemPens.GrayText, new[]
                    {
                        new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Bottom),
                        new Point(rect.Right - 1, rect.Bottom), new Point(rect.Right - 1, rect.Top)
                    });
                }
                else
                {
                    tabGradient = gradient.InactiveTabGradient;
                    Painting.Fill(g, new Rectangle(rect.X, rect.Y + 1, rect.Width, rect.Height - 1), tabGradient);
                    if (i + 1 != activeIndex && i + 1 < Tabs.Count)
                        g.DrawLine(SystemPens.GrayText, rect.Right - 1, rect.Top + 3, rect.Right - 1, rect.Bottom - 3);
                }

                Rectangle rectIcon = new Rectangle(rect.X + ToolWindowTabGap, rect.Y + (rect.Height - IconSize) / 2, IconSize, IconSize);
                Icon icon = tab.Content.DockHandler.Icon;
                if (icon != null && rect.Width > IconSize + 2 * ToolWindowTabGap)
                    g.DrawIcon(icon, rectIcon);
                Rectangle rectText = new Rectangle(rectIcon.Right + ToolWindowTabGap, rect.Y,
                    rect.Right - rectIcon.Right - 2 * ToolWindowTabGap, rect.Height);
                TextRenderer.DrawText(g, tab.Content.DockHandler.TabText, TextFont, rectText, tabGradient.TextColor,
                    TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter |
                    TextFormatFlags.NoPrefix);
            }
        }

        #endregion

        #region Hit testing, outline, tool tips

        protected override int HitTest(Point point)
        {
            if (Tabs.Count == 0)
                return -1;
            CalculateTabs();
            if (IsDocument && !DocumentTabsRectangle.Contains(point))
                return -1;

            for (int i = 0; i < Tabs.Count; i++)
            {
                Rectangle? rect = Tabs[i].Rectangle;
                if (rect != null && rect.Value.Contains(point))
                    return i;
            }
            return -1;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            CalculateTabs();
            return tab.Rectangle ?? Rectangle.Empty;
        }

        protected override void EnsureTabVisible(IDockContent content)
        {
            int index = Tabs.IndexOf(content);
            if (!IsDocument || index < 0)
                return;
            if (index < _firstTab)
                _firstTab = index;
            Invalidate();
        }

        /// <summary>The outline, in screen coordinates, of a window dropped as the tab at index: its tab and the page.</summary>
        public override GraphicsPath GetOutline(int index)
        {
            CalculateTabs();
            Rectangle pane = DockPane.RectangleToScreen(DockPane.ClientRectangle);
            Rectangle? tabRect = index >= 0 && index < Tabs.Count ? Tabs[index].Rectangle : null;
            GraphicsPath path = new GraphicsPath();
            if (tabRect == null)
            {
                path.AddRectangle(pane);
                return path;
            }

            Rectangle tab = RectangleToScreen(tabRect.Value);
            if (IsDocument)
            {
                path.AddLines(new[]
                {
                    new Point(tab.Left, tab.Bottom), new Point(tab.Left, tab.Top), new Point(tab.Right, tab.Top),
                    new Point(tab.Right, tab.Bottom), new Point(pane.Right, tab.Bottom), new Point(pane.Right, pane.Bottom),
                    new Point(pane.Left, pane.Bottom), new Point(pane.Left, tab.Bottom)
                });
            }
            else
            {
                path.AddLines(new[]
                {
                    new Point(pane.Left, pane.Top), new Point(pane.Right, pane.Top), new Point(pane.Right, tab.Top),
                    new Point(tab.Right, tab.Top), new Point(tab.Right, tab.Bottom), new Point(tab.Left, tab.Bottom),
                    new Point(tab.Left, tab.Top), new Point(pane.Left, tab.Top)
                });
            }
            path.CloseFigure();
            return path;
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            int index = HitTest(PointToClient(MousePosition));
            string toolTip = string.Empty;
            if (index >= 0)
            {
                DockContentHandler handler = Tabs[index].Content.DockHandler;
                toolTip = string.IsNullOrEmpty(handler.ToolTipText) ? handler.TabText : handler.ToolTipText;
            }
            if (_toolTip.GetToolTip(this) != toolTip)
                _toolTip.SetToolTip(this, toolTip);
            ResetMouseEventArgs();
        }

        #endregion

        private void Close_Click(object sender, EventArgs e)
        {
            DockPane.CloseActiveContent();
            if (PatchController.EnableMemoryLeakFix == true)
                ContentClosed();
        }

        private void WindowList_Click(object sender, EventArgs e)
        {
            _selectMenu.Items.Clear();
            foreach (Tab tab in Tabs)
            {
                IDockContent content = tab.Content;
                ToolStripItem item = _selectMenu.Items.Add(content.DockHandler.TabText);
                item.Tag = content;
                item.Click += SelectMenuItem_Click;
            }
            _selectMenu.Show(_buttonWindowList, new Point(0, _buttonWindowList.Height));
        }

        private void SelectMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem item = (ToolStripItem)sender;
            DockPane.ActiveContent = (IDockContent)item.Tag;
        }
    }
}
