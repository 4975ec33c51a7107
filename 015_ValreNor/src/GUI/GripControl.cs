/*
 * Drag handle control: paints a centred column of 2x2 dots, each with a light twin one pixel
 * down-right, and repaints whole on resize.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.GUI
{
    /// <summary>
    /// Drag handle of a floating box: a strip of grip dots.
    /// </summary>
    public class GripControl : Control
    {
        public GripControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = Width / 2 - 1;
            // Dots every 4 px from y=3 while one fits 2 px above the bottom; Height 20 gives y 3,
            // 7, 11, 15.
            for (int y = 3; y + 2 <= Height - 2; y += 4)
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, x + 1, y + 1, 2, 2);
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, x, y, 2, 2);
            }
        }
    }
}
