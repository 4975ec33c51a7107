// Part of the stand-in DockPanelSuite theme (see ClassicTheme.cs): the dock windows along the panel's edges and the
// document area, the window that slides out of the auto-hide strip, and the splitters between them.
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelSuiteTheme
{
    internal class ClassicDockWindow : DockWindow
    {
        public ClassicDockWindow(DockPanel dockPanel, DockState dockState)
            : base(dockPanel, dockState)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The document area has a one pixel border, which DockWindow.DisplayingRectangle leaves free.
            if (DockState == DockState.Document)
                e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            base.OnPaint(e);
        }
    }

    internal class ClassicAutoHideWindow : DockPanel.AutoHideWindowControl
    {
        // AutoHideWindowControl keeps this many pixels of border beside its splitter.
        private const int BorderSize = 2;

        public ClassicAutoHideWindow(DockPanel dockPanel)
            : base(dockPanel)
        {
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            DockPadding.All = 0;
            if (DockState == DockState.DockLeftAutoHide)
            {
                DockPadding.Right = BorderSize;
                m_splitter.Dock = DockStyle.Right;
            }
            else if (DockState == DockState.DockRightAutoHide)
            {
                DockPadding.Left = BorderSize;
                m_splitter.Dock = DockStyle.Left;
            }
            else if (DockState == DockState.DockTopAutoHide)
            {
                DockPadding.Bottom = BorderSize;
                m_splitter.Dock = DockStyle.Bottom;
            }
            else if (DockState == DockState.DockBottomAutoHide)
            {
                DockPadding.Top = BorderSize;
                m_splitter.Dock = DockStyle.Top;
            }

            Rectangle rectDisplaying = DisplayingRectangle;
            Rectangle rectHidden = new Rectangle(-rectDisplaying.Width, rectDisplaying.Y, rectDisplaying.Width, rectDisplaying.Height);
            foreach (Control control in Controls)
            {
                DockPane pane = control as DockPane;
                if (pane != null)
                    pane.Bounds = pane == ActivePane ? rectDisplaying : rectHidden;
            }

            base.OnLayout(levent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = ClientRectangle;
            if (DockState == DockState.DockBottomAutoHide)
                g.DrawLine(SystemPens.ControlLightLight, 0, 1, rect.Right, 1);
            else if (DockState == DockState.DockRightAutoHide)
                g.DrawLine(SystemPens.ControlLightLight, 1, 0, 1, rect.Bottom);
            else if (DockState == DockState.DockTopAutoHide)
            {
                g.DrawLine(SystemPens.ControlDark, 0, rect.Height - 2, rect.Right, rect.Height - 2);
                g.DrawLine(SystemPens.ControlDarkDark, 0, rect.Height - 1, rect.Right, rect.Height - 1);
            }
            else if (DockState == DockState.DockLeftAutoHide)
            {
                g.DrawLine(SystemPens.ControlDark, rect.Width - 2, 0, rect.Width - 2, rect.Bottom);
                g.DrawLine(SystemPens.ControlDarkDark, rect.Width - 1, 0, rect.Width - 1, rect.Bottom);
            }
            base.OnPaint(e);
        }
    }

    /// <summary>The splitter between a dock window (or the auto-hide window) and the rest of the panel.</summary>
    internal class ClassicWindowSplitter : SplitterBase
    {
        private readonly ISplitterHost _host;

        public ClassicWindowSplitter(ISplitterHost host)
        {
            _host = host;
        }

        protected override int SplitterSize
        {
            get
            {
                Measures measures = _host.DockPanel.Theme.Measures;
                return _host.IsDockWindow ? measures.SplitterSize : measures.AutoHideSplitterSize;
            }
        }

        protected override void StartDrag()
        {
            _host.DockPanel.BeginDrag(_host, ((Control)_host).RectangleToScreen(Bounds));
        }
    }

    /// <summary>The splitter between two panes nested in one dock window.</summary>
    internal class ClassicPaneSplitter : DockPane.SplitterControlBase
    {
        public ClassicPaneSplitter(DockPane pane)
            : base(pane)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DockPane.DockState != DockState.Document)
                return;

            Rectangle rect = ClientRectangle;
            if (Alignment == DockAlignment.Top || Alignment == DockAlignment.Bottom)
                e.Graphics.DrawLine(SystemPens.ControlDark, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
            else if (Alignment == DockAlignment.Left || Alignment == DockAlignment.Right)
                e.Graphics.DrawLine(SystemPens.ControlDarkDark, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom);
        }
    }
}
