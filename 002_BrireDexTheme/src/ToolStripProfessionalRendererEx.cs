using System.Windows.Forms;

namespace BrireDex.Theme
{
    /// <summary>
    /// Makes the professional ToolStrip renderer draw arrows and item text in colours from the
    /// given ToolStripTheme.
    /// </summary>
    public class ToolStripProfessionalRendererEx : ToolStripProfessionalRenderer
    {
        private ToolStripTheme _ColorTable;                

        public ToolStripProfessionalRendererEx(ToolStripTheme colorTable) : base(colorTable)
        {
            this._ColorTable = colorTable;                        
        }

        /// <summary>
        /// Overrides the arrow colour with the theme colour, then lets the base class draw the
        /// arrow.
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            e.ArrowColor = _ColorTable.CustomArrayColor;
            base.OnRenderArrow(e);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            e.TextColor = _ColorTable.CustomForeColor;
            base.OnRenderItemText(e);
        }
    }
}
