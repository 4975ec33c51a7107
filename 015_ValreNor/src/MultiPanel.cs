/*
 * A panel that shows one child page at a time. Setting SelectedPage makes that control visible and
 * hides every other child, while null leaves visibility as it was. Painting fills the client area
 * with BackColor, and the control collection is created as a MultiPanelPagesCollection bound to
 * this panel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using ValreNor.Design;
using System.Drawing.Drawing2D;

namespace ValreNor
{
    [ToolboxBitmap( typeof( MultiPanel ), "multipanel" )]
    [Designer( typeof( MultiPanelDesigner ) )]
    public class MultiPanel : Panel
    {
        MultiPanelPage _selectedPage;
        public MultiPanelPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                _selectedPage = value;
                if (_selectedPage != null)
                    foreach (Control c in Controls)
                        if (c == _selectedPage)
                            c.Visible = true;
                        else
                            c.Visible = false;
            }
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            using (SolidBrush obTextBrush = new SolidBrush(BackColor))
            {
                g.FillRectangle(obTextBrush, ClientRectangle);
            }
        }

        protected override ControlCollection CreateControlsInstance()
        {
            return new MultiPanelPagesCollection(this);
        }
    }
}
