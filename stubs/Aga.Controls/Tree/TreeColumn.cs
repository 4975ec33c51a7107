// Stand-in for Aga.Controls.Tree.TreeColumn (a TreeViewAdv column, not served here).
using System.ComponentModel;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// A column of a TreeViewAdv with UseColumns: its header text and width. The user can drag its right edge.
    /// </summary>
    public class TreeColumn : Component
    {
        private int _width = 50;
        private string _header = string.Empty;
        internal TreeViewAdv Owner;

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                if (Owner != null)
                    Owner.Invalidate();
            }
        }

        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                if (Owner != null)
                    Owner.Invalidate();
            }
        }

        public SortOrder SortOrder { get; set; }

        public string TooltipText { get; set; }
    }
}
