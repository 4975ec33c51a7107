/*
 * Checks the graph control while it is docked in a shown 640×400 form: the bitmap it exports, the
 * X range after fitting and zooming, and graphs added from another thread. It also checks marker
 * styling and plotter cloning. The control tests all plot the same red sine built by Sine. They
 * find the curve in the exported image by its colour and read the axis limits after FitToWindow
 * and ApplyXZoom.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Altalia.GraphComponent;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.Signals;
using Altalia.Themes;
using Xunit;

namespace MeterFramework.Tests.Graph
{
	public class GraphControlTests
	{
		/// <summary>
		/// Builds 500 samples of sin(i·0.05), about four periods of amplitude 1. With XFactor 0.01
		/// the X values run from 0 to 4.99 (499 × 0.01), which is the span the fit test expects.
		/// The pen is red so the image test can tell the curve apart by colour.
		/// </summary>
		static SimpleGraph Sine()
		{
			var y = new float[500];
			for (int i = 0; i < y.Length; i++)
				y[i] = (float)Math.Sin(i * 0.05);
			var source = new Array1DWrapper { Array = y, XFactor = 0.01 };
			return new SimpleGraph("sine", "V") { Plotter = new PlotterY_t(source, new ThemePen(Color.Red)) };
		}

		[Fact]
		public void SineIsDrawnIntoTheExportedImage()
		{
			using (var form = new Form { ClientSize = new Size(640, 400) })
			using (var graph = new GraphControl { Dock = DockStyle.Fill })
			{
				form.Controls.Add(graph);
				graph.AddGraph(Sine());
				form.Show();
				graph.FitToWindow();

				// The export is made at the form's own client size, so the pixel limits below are
				// measured against 640×400.
				using (Bitmap image = graph.GetGraphAsImage(new Size(640, 400), graph.Theme))
				{
					// The right half holds only the plot: there the curve reaches its peaks,
					// its troughs and the right end.
					int top = image.Height, bottom = -1, right = -1;
					// Columns are scanned left to right, so right ends as the last column that
					// holds a curve pixel.
					for (int x = image.Width / 2; x < image.Width; x++)
						for (int y = 0; y < image.Height; y++)
						{
							Color c = image.GetPixel(x, y);
							// The threshold accepts shades near the pen's red as well as pure red,
							// while rejecting grey or black axis pixels.
							if (c.R > 200 && c.G < 80 && c.B < 80)
							{
								top = Math.Min(top, y);
								bottom = Math.Max(bottom, y);
								right = x;
							}
						}
					// More than 200 of the 400 rows means the fit stretched the ±1 swing over more
					// than half the height. Ending within 60 pixels of the edge means the data
					// reaches the right side.
					Assert.True(bottom - top > 200, "curve height " + (bottom - top));
					Assert.True(right > image.Width - 60, "curve ends at " + right);
				}
			}
		}

		[Fact]
		public void FitShowsAllDataAndZoomHalvesTheXRange()
		{
			using (var form = new Form { ClientSize = new Size(640, 400) })
			using (var graph = new GraphControl { Dock = DockStyle.Fill })
			{
				form.Controls.Add(graph);
				graph.AddGraph(Sine());
				form.Show();

				graph.FitToWindow();
				double min = graph.XAxis.MinValue, max = graph.XAxis.MaxValue;
				// The ranges allow margins around the data but require the whole 0..4.99 span to
				// be visible.
				Assert.InRange(min, -0.5, 0);
				Assert.InRange(max, 4.99, 5.5);

				graph.ApplyXZoom(2);
				// A zoom factor of 2 must halve the visible width, compared to six decimals; for
				// example, a fitted 0..5 becomes 2.5 wide.
				Assert.Equal((max - min) / 2, graph.XAxis.MaxValue - graph.XAxis.MinValue, 6);
			}
		}

		[Fact]
		public void GraphAddedFromAWorkerThreadArrivesOnTheUIThread()
		{
			using (var form = new Form { ClientSize = new Size(640, 400) })
			using (var graph = new GraphControl { Dock = DockStyle.Fill })
			{
				form.Controls.Add(graph);
				form.Show();

				GraphWrapper added = null;
				// AddGraph runs on a worker thread here. The assertions show that it returns null
				// and posts the addition to the thread that owns the control.
				var worker = new Thread(() => added = graph.AddGraph(Sine()));
				worker.Start();
				worker.Join();
				Assert.Null(added);
				Assert.Equal(0, graph.VisibleGraphsCount);
				// The posted addition runs only when this thread pumps its messages, so the count
				// goes from 0 to 1 only after this call.
				Application.DoEvents();
				Assert.Equal(1, graph.VisibleGraphsCount);
			}
		}

		[Fact]
		public void MarkerBeyondTheLastGroupTakesItsStyleAndACopyKeepsFollowingTheTheme()
		{
			// Group 5 is expected to lie past the last group and to be clamped to it. The brush,
			// pen and font then come from that group's style in the light theme.
			var marker = new Marker(1, 2, "m", AnchorXY.CenterTop, 5, GraphControlTheme.CreateDefaultLightTheme());
			Assert.Equal(Marker.GroupsCount - 1, marker.Group);
			Assert.NotNull(marker.BackBrush);
			Assert.NotNull(marker.ForePen);
			Assert.NotNull(marker.ThemeFont);

			// The clone shares the same ThemeFont instance, so a copy still follows later theme
			// changes.
			Assert.Same(marker.ThemeFont, ((Marker)marker.Clone()).ThemeFont);
		}

		[Fact]
		public void CopiedPlotterGetsItsOwnSubPlotter()
		{
			var source = new Array1DWrapper { Array = new float[10] };
			// Both adaptor kinds wrap a beige plotter, so the loop checks that each one is
			// deep-copied by Clone.
			var adaptors = new SubPlotterIntf[]
			{
				new SubPlotterMarkersAsParent(new PlotterY_t(source, new ThemePen(Color.Beige))),
				new SubPlotterMarkersIgnore(new PlotterY_t(source, new ThemePen(Color.Beige)))
			};
			foreach (var adaptor in adaptors)
			{
				var plotter = new PlotterY_t(source, new ThemePen(Color.Red)) { SubPlotterAdaptor = adaptor };
				var copy = (Plotter)plotter.Clone();

				// Only the copy's sub-plotter is recoloured. The original must stay beige, so
				// Clone cannot share the adaptor's plotter. Colours are compared by ToArgb because
				// Color equality also compares whether a colour is named.
				copy.SubPlotterAdaptor.Plotter.Color = Color.Green;
				Assert.Equal(Color.Beige.ToArgb(), plotter.SubPlotterAdaptor.Plotter.Color.ToArgb());
			}
		}
	}
}
