// Part of the stand-in DockPanelSuite theme (see ClassicTheme.cs): the caption of a tool window pane, a gradient bar
// with the window's text and the close, auto-hide and options buttons.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelSuiteTheme
{
    internal class ClassicDockPaneCaption : DockPaneCaptionBase
    {
        private const int TextGapLeft = 3;
        private const int ButtonGapTop = 2;
        private const int ButtonGapBottom = 1;
        private const int ButtonGapRight = 2;
        private const int ButtonSize = 15;

        private readonly IContainer _components = new Container();
        private readonly ToolTip _toolTip;
        private readonly GlyphButton _buttonClose = new GlyphButton(Glyph.Close);
        private readonly GlyphButton _buttonAutoHide = new GlyphButton(Glyph.Dock);
        private readonly GlyphButton _buttonOptions = new GlyphButton(Glyph.Options);
        // What SetButtons decided: Control.Visible reads false while the pane itself is hidden.
        private bool _closeVisible;
        private bool _autoHideVisible;
        private bool _optionsVisible;

        public ClassicDockPaneCaption(DockPane pane)
            : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            SuspendLayout();
            _toolTip = new ToolTip(_components);
            _toolTip.SetToolTip(_buttonClose, "Close");
            _toolTip.SetToolTip(_buttonAutoHide, "Auto Hide");
            _toolTip.SetToolTip(_buttonOptions, "Options");
            _buttonClose.Click += Close_Click;
            _buttonAutoHide.Click += AutoHide_Click;
            _buttonOptions.Click += Options_Click;
            Controls.Add(_buttonClose);
            Controls.Add(_buttonAutoHide);
            Controls.Add(_buttonOptions);
            ResumeLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _components.Dispose();
            base.Dispose(disposing);
        }

        private TabGradient Gradient
        {
            get
            {
                DockPaneStripToolWindowGradient gradient = DockPane.DockPanel.Theme.Skin.DockPaneStripSkin.ToolWindowGradient;
                return DockPane.IsActivated ? gradient.ActiveCaptionGradient : gradient.InactiveCaptionGradient;
            }
        }

        private Font TextFont
        {
            get { return DockPane.DockPanel.Theme.Skin.DockPaneStripSkin.TextFont; }
        }

        private bool ShouldShowAutoHideButton
        {
            get { return !DockPane.IsFloat; }
        }

        protected override int MeasureHeight()
        {
            return Math.Max(TextFont.Height + 2, ButtonSize + ButtonGapTop + ButtonGapBottom);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;

            TabGradient gradient = Gradient;
            Painting.Fill(e.Graphics, ClientRectangle, gradient);
            SetButtonsColor();

            int right = Width - ButtonGapRight;
            if (_closeVisible)
                right = Math.Min(right, _buttonClose.Left);
            if (_autoHideVisible)
                right = Math.Min(right, _buttonAutoHide.Left);
            if (_optionsVisible)
                right = Math.Min(right, _buttonOptions.Left);
            Rectangle rectText = new Rectangle(TextGapLeft, 0, Math.Max(0, right - 2 * TextGapLeft), Height);
            TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, TextFont, rectText, gradient.TextColor,
                TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter |
                TextFormatFlags.NoPrefix);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            SetButtonsPosition();
            base.OnLayout(levent);
        }

        protected override void OnRefreshChanges()
        {
            SetButtons();
            Invalidate();
        }

        private void SetButtons()
        {
            IDockContent active = DockPane.ActiveContent;
            _closeVisible = active != null && active.DockHandler.CloseButtonVisible;
            _autoHideVisible = ShouldShowAutoHideButton;
            _optionsVisible = HasTabPageContextMenu;
            _buttonClose.Enabled = active != null && active.DockHandler.CloseButton;
            _buttonClose.Visible = _closeVisible;
            _buttonAutoHide.Visible = _autoHideVisible;
            _buttonAutoHide.Glyph = DockPane.IsAutoHide ? Glyph.AutoHide : Glyph.Dock;
            _buttonOptions.Visible = _optionsVisible;
            SetButtonsColor();
            SetButtonsPosition();
        }

        // Also called on every paint, since a new Skin only brings a repaint.
        private void SetButtonsColor()
        {
            Color color = Gradient.TextColor;
            _buttonClose.ForeColor = color;
            _buttonAutoHide.ForeColor = color;
            _buttonOptions.ForeColor = color;
        }

        private void SetButtonsPosition()
        {
            int size = Math.Max(ButtonSize, Height - ButtonGapTop - ButtonGapBottom);
            Point point = new Point(Width - ButtonGapRight - size, ButtonGapTop);
            _buttonClose.Bounds = new Rectangle(point, new Size(size, size));
            if (_closeVisible)
                point.Offset(-size - 1, 0);
            _buttonAutoHide.Bounds = new Rectangle(point, new Size(size, size));
            if (_autoHideVisible)
                point.Offset(-size - 1, 0);
            _buttonOptions.Bounds = new Rectangle(point, new Size(size, size));
        }

        private void Close_Click(object sender, EventArgs e)
        {
            DockPane.CloseActiveContent();
        }

        private void AutoHide_Click(object sender, EventArgs e)
        {
            DockPane.DockState = DockHelper.ToggleAutoHideState(DockPane.DockState);
            if (DockHelper.IsDockStateAutoHide(DockPane.DockState))
            {
                DockPane.DockPanel.ActiveAutoHideContent = null;
                DockPane.NestedDockingStatus.NestedPanes.SwitchPaneWithFirstChild(DockPane);
            }
        }

        private void Options_Click(object sender, EventArgs e)
        {
            ShowTabPageContextMenu(PointToClient(MousePosition));
        }
    }
}
