using System;
using System.Drawing;
using System.Text;
using Altalia.Common;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.Signals;
using Altalia.Themes;

namespace Altalia.GraphComponent.Graph.Plotter
{
	public class Plotter : IPlotter
	{
		private SubPlotterIntf _subPlotter;
		private ThemePen _themePen;
		private bool _disposed;
		
		protected LineStyle _lineStyle = LineStyle.Linear;

		private BrushDescrModif _themePenToBrush = BrushDescrModif.CreateBrushFromPenModif();

		public Plotter(ThemePen themePen)
		{
			if (themePen is null)
			{
				// A null pen falls back to a blue pen without an ID.
				_themePen = new ThemePen(Color.Blue);
			}
			else
				_themePen = themePen;
		}

		public Plotter(Plotter template)
		{
			LineStyle = template.LineStyle;

			// A pen without an ID is cloned, because Color writes into it in place. A theme pen
			// with an ID is shared.
			if(template._themePen.ID is null)
				_themePen = (ThemePen)template._themePen.Clone();
			else
				_themePen = template._themePen;
			if (template.SubPlotterAdaptor == null)
			{
				SubPlotterAdaptor = null;
				return;
			}
			SubPlotterAdaptor = template.SubPlotterAdaptor.Clone();
		}

		private static Plotter _CreateEmptyPlotter()
		{
			return new Plotter(new ThemePen(Color.Blue));
		}
		/// <summary>
		/// Shared placeholder plotter that SimpleGraph uses in place of null.
		/// </summary>
		public static readonly Plotter Empty = _CreateEmptyPlotter();

		#region IPlotter Members

		public SubPlotterIntf SubPlotterAdaptor
		{
			get { return _subPlotter; }
			set { _subPlotter = value; }
		}

		virtual public IPlotter Clone()
		{
			return new Plotter(this);
		}

		/// <summary>
		/// Юзается маркерами
		/// </summary>
		virtual public bool FindNearestPoint(Point ptCur, Axis xAxis,
		GraphWrapper connectedGraph, int spyX, int spyY,
			string yAxisNameOverride,
		out MarkerPosInfo pos, out int dist2)
		{
			pos = null;
			dist2 = int.MaxValue;
			return false;
		}

		virtual public void FillMarkerText(MarkerPosInfo pos, Axis xAxis, string yAxisNameOverride, string comment)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(xAxis.Name);
			sb.Append(" = ");
			// ScaleOffset is taken off, so the label shows the value before the axis offset.
			sb.Append(xAxis.FormatValue(pos.Position.X - xAxis.ScaleOffset, xAxis.ValueFormater));
			if (!string.IsNullOrEmpty(xAxis.Units))
			{
				sb.Append(' ').Append(xAxis.Units);
			}
			sb.AppendLine();

			Axis yAxis = pos.ConnectedGraph.Axis;

			if ((yAxisNameOverride != null) && (yAxisNameOverride.Trim().Length > 0))
			{
				sb.Append(yAxisNameOverride);
			}
			else
			{
				sb.Append(pos.ConnectedGraph.Graph.Name);
			}
			sb.Append(" = ");

			sb.Append(yAxis.FormatValue(pos.Position.Y - yAxis.ScaleOffset, yAxis.ValueFormater));
			if (!string.IsNullOrEmpty(pos.ConnectedGraph.Graph.Units))
			{
				sb.Append(pos.ConnectedGraph.Graph.Units);
			}
			if ((comment != null) && (comment.Length > 0))
			{
				sb.AppendLine().Append(comment);
			}

			pos.Text = sb.ToString();
		}

		/// <param name="full_data_range">Полные пределы для данных. NULL - если эти границы лежат в метках</param>
		/// <param name="full_sensor_range">Полные пределы для данных, либо NULL, если этих границ нет.
		/// Например у нас есть транзакции с кривой нагрузки на интервале от 1 до 2 с и диаграмма с кривой нагрузки на интервале от 0,5 до 3 с.
		/// В данной транзакции это соотв. full_range = [1 с; 2 с] и full_sensor_range = [0,5 с; 3 с]. Эти пределы могут понадобиться при выводе
		/// нескольких графиков/тр.  нагрузки на одной оси - все графики делают отступы друг от друга, однако транзакции с нагрузками лучше
		/// иметь общую временную область, чтобы их можно было сравнить на одном кадре.
		/// Хорошим примером в данном случае будут фазы решения задачи в транзакции, ограниченные одысой
		/// </param>
		virtual public void GetDataRange(out RectD full_data_range, out RectD full_sensor_range)
		{
			if (SubPlotterAdaptor != null)
			{
				SubPlotterAdaptor.Plotter.GetDataRange(out full_data_range, out full_sensor_range);
				return;
			}
			full_data_range = null;
			full_sensor_range = null;
		}

		virtual public void ClearCachePoints()
		{ }
		/// <summary>
		/// Asynchronous data update.
		/// If off-screen cache is not valid DrawGraph() return false,
		/// and new async plotter thread is run.
		/// DrawGraph() can be called after it finishes.
		/// </summary>
		virtual public void UpdateData(Axis xAxis, bool bForceUpdate, DelayedFinalizer fin, AbortFlag asyncAbort)
		{
			// No update is sent on to the sub-plotter once the flag is set.
			if (SubPlotterAdaptor != null && !asyncAbort.Aborted)
				SubPlotterAdaptor.Plotter.UpdateData(xAxis, bForceUpdate, fin, asyncAbort);
		}
		/// <param name="gg"> - Draw on this</param>
		/// <param name="rtWindow"> - clip to this rect + some dots</param>
		/// <returns>true, True - if graph was drawn,
		/// False - if Graph caching asynchronous operation is in progress.</returns>
		virtual public bool DrawGraph(DrawBuffer gg, Axis xAxis, Axis yAxis, Rectangle rtWindow)
		{
			bool result = true;
			if (SubPlotterAdaptor != null)
			{
				// With a sub-plotter, the result is false whenever the sub-plotter reports its
				// asynchronous caching still in progress.
				result &= SubPlotterAdaptor.Plotter.DrawGraph(gg, xAxis, yAxis, rtWindow);
			}
			return result;
		}

		virtual public long PointsCnt { get { return 0; } }

		virtual public LineStyle LineStyle
		{
			get { return _lineStyle; }
			set { _lineStyle = value; }
		}

		public Color Color
		{
			get { return _themePen.Info.Color; }
			set
			{
				var info = _themePen.Info.Clone();
				info.Color = value;
				// A theme pen is shared with the theme, so it is swapped for a local pen with no
				// ID instead of being changed for everyone. UpdateStyleFromTheme then leaves this
				// colour alone.
				if (_themePen.ID != null)
					_themePen = new ThemePen(null, _themePen.Name, info);
				else
					_themePen.Info = info;
			}
		}
		public ThemePen ThemePen
		{
			get { return _themePen; }
			set { _themePen = value; }
		}
		public BrushDescr ThemePenToBrush => _themePenToBrush.GetBrush(_themePen.Info);
		#endregion

		#region IDisposable Members

		virtual public void Dispose()
		{
			_disposed = true;
			if (SubPlotterAdaptor != null)
			{
				SubPlotterAdaptor.Dispose();
			}
			SubPlotterAdaptor = null;
		}
		#endregion
		public enum ClipCode
		{
			None = 0,
			Left = 1,
			Right = 2,
			Bottom = 4,
			BottomLeft = Left | Bottom,
			BottomRight = Right | Bottom,
			Top = 8,
			TopLeft = Left | Top,
			TopRight = Right | Top
		}
		/// <summary>
		/// Bottom is the smaller y and Top the larger, so the rectangle is in world coordinates
		/// with y pointing up.
		/// </summary>
		public static ClipCode GetClipCode(RectD clipRect, double x, double y)
		{
			int code = 0;
			if (x < clipRect.Left)
				code |= (int)ClipCode.Left;
			else if (x > clipRect.Right)
				code |= (int)ClipCode.Right;
			if (y < clipRect.Bottom)
				code |= (int)ClipCode.Bottom;
			else if (y > clipRect.Top)
				code |= (int)ClipCode.Top;
			return (ClipCode)code;
		}

		/// <summary>
		/// Implementation of the cohen-sutherland line clipping algorithm
		/// </summary>
		/// <param name="clipRect">Rectangle to clip the lines with</param>
		public static bool ClipLine(RectD clipRect, ref double x0, ref double y0, ref double x1, ref double y1)
		{
			double dx = x1 - x0;
			double dy = y1 - y0;
			double m, mInv;

			// A line of zero length is kept only if its single point lies inside the rectangle.
			if (dx == 0f && dy == 0f)
				return GetClipCode(clipRect, x0, y0) == ClipCode.None;

			// A slope stays 0 when it is not defined. It is then never used, because a vertical
			// line cannot cross a left or right edge after starting outside it in x alone.
			mInv = m = 0;
			if (dx != 0f)
				m = dy / dx;
			if (dy != 0f)
				mInv = dx / dy;

			int firstCode = (int)GetClipCode(clipRect, x0, y0);
			int secondCode = (int)GetClipCode(clipRect, x1, y1);
			bool swap = false;

			// Four passes are enough, because each pass moves an endpoint onto one more edge.
			for (int colTest = 0; colTest < 4; colTest++)
			{
				if (firstCode == 0 && secondCode == 0) break;	// Both inside clip window
				if ((firstCode & secondCode) != 0) break;		// Both outside clip window
				// At this point, at most 1 pt is inside window
				if (firstCode == 0)
				{
					// Swap the two points
					swap = !swap;
					int temp = firstCode;
					firstCode = secondCode;
					secondCode = temp;
					double xT = x0;
					x0 = x1;
					x1 = xT;
					xT = y0;
					y0 = y1;
					y1 = xT;
				}

				double newY, newX;
				// If P1 outside window, find pt where edge (P1.P2) intersects clipRect
				if ((firstCode & 1) != 0)	//Left
				{
					newY = y0 + (clipRect.Left - x0) * m;
					y0 = newY;
					x0 = clipRect.Left;
				}
				else if ((firstCode & 2) != 0)	//Right
				{
					newY = y0 + (clipRect.Right - x0) * m;
					y0 = newY;
					x0 = clipRect.Right;
				}
				else if ((firstCode & 4) != 0)	//Bottom
				{
					newX = x0 + (clipRect.Bottom - y0) * mInv;
					x0 = newX;
					y0 = clipRect.Bottom;
				}
				else if ((firstCode & 8) != 0)	//Top
				{
					newX = x0 + (clipRect.Top - y0) * mInv;
					x0 = newX;
					y0 = clipRect.Top;
				}

				// Need to re-calculate zone code in 'outcode0'. It is essential to replace the endpoint with the newly
				// calculated point of intersection by using the newly calculated x and y values.
				firstCode = (int)GetClipCode(clipRect, x0, y0);
			}

			// Swap the points back if we performed a swap earlier.
			if (swap)
			{
				double temp = x0;
				x0 = x1;
				x1 = temp;
				temp = y0;
				y0 = y1;
				y1 = temp;
			}

			// True only when both points end up inside. Otherwise the line lies outside the
			// rectangle and the coordinates are partly clipped.
			return (firstCode == 0 && secondCode == 0);
		}
	}
}
