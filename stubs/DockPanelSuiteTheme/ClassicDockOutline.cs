// Part of the stand-in DockPanelSuite theme (see ClassicTheme.cs): the translucent shape that shows, while a window
// is dragged, where it will land.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelSuiteTheme
{
    internal class ClassicDockOutline : DockOutlineBase
    {
        private readonly DragForm _dragForm = new DragForm();

        public ClassicDockOutline()
        {
            SetShape(Rectangle.Empty, null);
            _dragForm.BackColor = SystemColors.ActiveCaption;
            _dragForm.Opacity = 0.5;
            _dragForm.Show(false);
        }

        protected override void OnShow()
        {
            if (SameAsOldValue)
                return;

            if (!FloatWindowBounds.IsEmpty)
                SetShape(FloatWindowBounds, null);
            else if (DockTo is DockPanel)
                SetShape(GetPanelTarget((DockPanel)DockTo), null);
            else if (DockTo is DockPane)
                ShowOnPane((DockPane)DockTo);
            else
                SetShape(Rectangle.Empty, null);
        }

        protected override void OnClose()
        {
            _dragForm.Close();
        }

        /// <summary>The screen area a window docked to an edge (or the document area) of the panel takes.</summary>
        private Rectangle GetPanelTarget(DockPanel dockPanel)
        {
            Rectangle rect = dockPanel.RectangleToScreen(FlagFullEdge ? dockPanel.DockArea : dockPanel.DocumentWindowBounds);
            switch (Dock)
            {
                case DockStyle.Top:
                    return new Rectangle(rect.X, rect.Y, rect.Width, dockPanel.GetDockWindowSize(DockState.DockTop));
                case DockStyle.Bottom:
                    int height = dockPanel.GetDockWindowSize(DockState.DockBottom);
                    return new Rectangle(rect.X, rect.Bottom - height, rect.Width, height);
                case DockStyle.Left:
                    return new Rectangle(rect.X, rect.Y, dockPanel.GetDockWindowSize(DockState.DockLeft), rect.Height);
                case DockStyle.Right:
                    int width = dockPanel.GetDockWindowSize(DockState.DockRight);
                    return new Rectangle(rect.Right - width, rect.Y, width, rect.Height);
                case DockStyle.Fill:
                    return dockPanel.RectangleToScreen(dockPanel.DocumentWindowBounds);
                default:
                    return Rectangle.Empty;
            }
        }

        /// <summary>A pane is split in half toward Dock, or, for Fill, taken whole or as the tab at ContentIndex.</summary>
        private void ShowOnPane(DockPane pane)
        {
            Rectangle rect = pane.DisplayingRectangle;
            if (Dock == DockStyle.Fill && ContentIndex != -1)
            {
                using (GraphicsPath path = pane.TabStripControl.GetOutline(ContentIndex))
                {
                    RectangleF bounds = path.GetBounds();
                    Rectangle screen = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
                    using (Matrix matrix = new Matrix())
                    {
                        matrix.Translate(-screen.X, -screen.Y);
                        path.Transform(matrix);
                    }
                    SetShape(screen, new Region(path));
                }
                return;
            }

            if (Dock == DockStyle.Right)
                rect.X += rect.Width / 2;
            if (Dock == DockStyle.Bottom)
                rect.Y += rect.Height / 2;
            if (Dock == DockStyle.Left || Dock == DockStyle.Right)
                rect.Width -= rect.Width / 2;
            if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
                rect.Height -= rect.Height / 2;
            SetShape(pane.RectangleToScreen(rect), null);
        }

        /// <summary>Moves the drag form to bounds; an empty bounds hides it behind an empty region.</summary>
        private void SetShape(Rectangle bounds, Region region)
        {
            _dragForm.Bounds = bounds;
            Region old = _dragForm.Region;
            _dragForm.Region = bounds.IsEmpty ? new Region(Rectangle.Empty) : region;
            if (old != null)
                old.Dispose();
        }
    }
}
