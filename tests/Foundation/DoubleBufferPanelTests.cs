/*
 * Checks that drawing into a DoubleBufferPanel's DrawBuffer shows up when the panel is rendered to
 * a bitmap. It draws a white fill and a 3-pixel red line at y = 30, then samples one pixel on the
 * line and one 20 pixels above it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Altalia.DoubleBufferPanel;
using Altalia.Themes;
using Xunit;

namespace MeterFramework.Tests.Foundation
{
	public class DoubleBufferPanelTests
	{
		[Fact]
		public void PanelDrawsALineThroughItsDrawBuffer()
		{
			using (var form = new Form { ClientSize = new Size(60, 60) })
			using (var panel = new DoubleBufferPanel { Dock = DockStyle.Fill })
			{
				form.Controls.Add(panel);
				form.Show();
				panel.DrawBuffer.FillRectangle(new BrushDescr(Color.White), 0, 0, 60, 60);
				panel.DrawBuffer.DrawLine(new PenDescr(Color.Red, 3, DashStyle.Solid), 0, 30, 59, 30);

				using (var shot = new Bitmap(60, 60))
				{
					using (var g = Graphics.FromImage(shot))
						panel.DrawTo(g, new Rectangle(0, 0, 60, 60));
					Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(30, 30).ToArgb());
					Assert.Equal(Color.White.ToArgb(), shot.GetPixel(30, 10).ToArgb());
				}
			}
		}
	}
}
