/*
 * Draws a series whose samples are tied to screen x positions (ScreenPosX), each carrying a
 * MinPoint and MaxPoint, and finds the nearest min or max for markers. UpdateData fetches new
 * samples but publishes them into _Data only through the DelayedFinalizer callbacks. DrawGraph,
 * FindNearestPoint, ClearCachePoints and those callbacks all touch _Data under lock(this), so no
 * swap happens during a draw or search. Source changes and ClearCachePoints raise _needUpdate,
 * which the next UpdateData turns into a fetch.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Altalia.DoubleBufferPanel;
using Altalia.Themes;
using Altalia.Common;
using Altalia.Signals;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Graph.Axes;

namespace Altalia.GraphComponent.Graph.Plotter
{
	public class PlotterY_t : Plotter
	{
		public PlotterY_t(IDataSource dataSource, ThemePen themePen, LineStyle lineStyle)
			: base(themePen)
		{
			this.DataSource = dataSource;
			_lineStyle = lineStyle;
		}
		
		public PlotterY_t(IDataSource dataSource, Color color, LineStyle lineStyle)
			: base(new ThemePen(color))
		{
			this.DataSource = dataSource;
			_lineStyle = lineStyle;
		}
		
		public PlotterY_t(IDataSource dataSource, ThemePen themePen)
			: this(dataSource, themePen, LineStyle.Linear)
		{
		}

		public PlotterY_t(IDataSource dataSource, Color color)
			: this(dataSource, color, LineStyle.Linear)
		{
		}

		public PlotterY_t(PlotterY_t template)
			: base(template)
		{
			this.DataSource = template._dataSource;
		}

		public override IPlotter Clone()
		{
			return new PlotterY_t(this);
		}

		private IDataSource _dataSource;
		public IDataSource DataSource
		{
			get
			{
				return _dataSource;
			}
			// Null is replaced by a DataSourceEmpty, so _dataSource is non-null until Dispose.
			// GetDataRange, PointsCnt and FindNearestPoint therefore call it without checks.
			set
			{
				if (value == null)
					value = new DataSourceEmpty();
				if (value != _dataSource)
				{
					if (_dataSource != null)
						_dataSource.OnDataChanged -= new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
					value.OnDataChanged += new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
					_dataSource = value;
					_needUpdate = true;
				}
			}
		}

		void _dataSource_OnDataChanged()
		{
			_needUpdate = true;
		}

		public override bool FindNearestPoint(
			Point ptCur, 
			Axis xAxis,
			GraphWrapper connectedGraph,
			int spyX, 
			int spyY,
			string yAxisNameOverride,
			out MarkerPosInfo pos, 
			out int dist2)
		{
			if (spyX < 0)
				spyX = -spyX;
			if (spyY < 0)
				spyY = -spyY;
			PointD wp=new PointD(double.NaN,double.NaN);
			dist2=int.MaxValue;
			AnchorXY anchor=AnchorXY.LeftTop;
			string addstr;
			long index;
			lock (this)
			{
				if (_Data == null || _Data.Length == 0)
				{
					pos = null;
					return false;
				}

				// Only ScreenPosX is set in the key. The scan starts at the first sample at or
				// after ptCur.X - spyX and stops at the first one past ptCur.X + spyX, which
				// relies on _Data ascending in screen x.
				GraphSample sample = default(GraphSample);
				sample.ScreenPosX = ptCur.X - spyX;
				int index1;
				{
					int i = Array.BinarySearch(_Data, sample, new GraphSampleComparer());
					if (i < 0)
						i = ~i;
					index1 = i;
				}

				for (int i = index1; i < _Data.Length; i++)
				{
					if (_Data[i].IsDiscontinuity)
						continue;
					int psx = _Data[i].ScreenPosX - ptCur.X;
					if (psx < -spyX)
						continue;
					if (psx > spyX)
						break;
					// Each sample is measured to whichever of its min and max is vertically
					// closer. E.g. psx 2, psy 5 and psy1 1 give d = 4 + 1 = 5, and since the max
					// is closer, the max point with a LeftBottom anchor is taken. Equal distances
					// keep the earlier sample.
					int psy = Math.Abs((int)Math.Floor(connectedGraph.Axis.ValueToScreenSaturated(_Data[i].MinPoint.Y)) - ptCur.Y);
					int psy1 = Math.Abs((int)Math.Floor(connectedGraph.Axis.ValueToScreenSaturated(_Data[i].MaxPoint.Y)) - ptCur.Y);
					int psy2 = Math.Min(psy1, psy);
					if (psy2 > spyY)
						continue;
					int d = psx*psx + psy2*psy2;
					if (dist2 <= d)
						continue;
					dist2=d;
					if (psy < psy1)
					{
						wp=_Data[i].MinPoint;
						anchor = AnchorXY.LeftTop;
					}
					else
					{
						wp=_Data[i].MaxPoint;
						anchor = AnchorXY.LeftBottom;
					}
				}
			}
			if (dist2 == int.MaxValue)
			{
				pos = null;
				return false;
			}
			addstr = "";
			// The marker's table index is looked up in the source by the chosen point's x.
			index=_dataSource.FindPointByX(wp.X);
			addstr = _dataSource.GetPointAdditionalInfo(index);

			pos=new MarkerPosInfo(wp, connectedGraph, index);
			pos.MarkerBrushOverride = ThemePenToBrush;
			pos.Anchor=anchor;
			FillMarkerText(pos, xAxis, yAxisNameOverride, addstr);
			return true;
		}
		public override void GetDataRange(out RectD full_data_range, out RectD full_sensor_range)
		{
			_dataSource.GetDataRange(out full_data_range, out full_sensor_range);
			if ((SubPlotterAdaptor != null) && (SubPlotterAdaptor.Plotter.PointsCnt > 0))
			{
				RectD subplotter_rect, subplotter_sensor_rect;
				SubPlotterAdaptor.Plotter.GetDataRange(out subplotter_rect, out subplotter_sensor_rect);
				if (full_data_range == null)
					full_data_range = subplotter_rect;
				else if (subplotter_rect != null)
					full_data_range.Union(subplotter_rect);
				if (full_sensor_range == null)
					full_sensor_range = subplotter_sensor_rect;
				else if (subplotter_sensor_rect != null)
					full_sensor_range.Union(subplotter_sensor_rect);
			}
		}
		bool _needUpdate = true;
		GraphSample[] _Data = new GraphSample[0];
		/// <summary>
		/// Empties the cached samples at once and forces the next UpdateData to refetch.
		/// </summary>
		public override void ClearCachePoints()
		{
			lock(this)
			{
				_needUpdate=true;
				Array.Resize<GraphSample>(ref _Data, 0);
			}
		}

		public override void UpdateData(Axis xAxis, bool bForceUpdate, DelayedFinalizer fin, AbortFlag asyncAbort)
		{
			// A pending _needUpdate turns any call into a forced one, and the combined flag is
			// passed on to the base.
			bForceUpdate|=_needUpdate;
			if(bForceUpdate)
			{
				// Cleared before fetching, so a change signalled during the fetch schedules
				// another.
				_needUpdate=false;
				GraphSample[] data=null;
				bool res=_dataSource.GetGraphData(xAxis, ref data, asyncAbort);
				// The fetched array is installed only when the finalizer fires. On finalize it is
				// always installed; on abort only if no newer invalidation raised _needUpdate
				// meanwhile. If the abort flag is already set, no abort handler is added and
				// _needUpdate is raised so the next call fetches again.
				fin.OnFinalize+=delegate()
				{
					lock(this)
					{
						_Data=data;
						_dataUnavailable = !res;
					}
				};
				if(!asyncAbort.Aborted)
					fin.OnAbort += delegate()
					{
						lock (this)
						{
							if (!_needUpdate)
							{
								_Data = data;
								_dataUnavailable = !res;
							}
						}
					};
				else
					_needUpdate=true;
			}
			base.UpdateData(xAxis, bForceUpdate, fin, asyncAbort);
		}
		private bool _dataUnavailable=false;
		public override bool DrawGraph(DrawBuffer gg, Axis xAxis, Axis yAxis, Rectangle rtWindow)
		{
			RectD drawBounds = new RectD(-5.0, rtWindow.Width + 5, -5.0, rtWindow.Height + 5);
			PointF wp1 = new PointF(), wp0 = new PointF(), wp2 = new PointF(), wp3 = new PointF();
			GraphSample pre = GraphSample.Discontinuity(0);
			// Doubles as the return value: false when data is unavailable or the base drawing
			// fails.
			bool readyForErasePoint=true;
			lock (this)
			{
				if (_dataUnavailable)
					readyForErasePoint=false;
				else
				{
					// specialDraw adds 3x3 squares at each sample's min and max ends.
					bool specialDraw = (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Stepwise
					|| _lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.LinearDotted
					|| _lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.None);
					// LinearAutoDotted turns squares on when two neighbours inside any run of
					// plain samples are 10 or more pixels apart; e.g. x = 100, 105, 118 qualifies
					// at 118. Setting i to the length ends both loops.
					if (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.LinearAutoDotted)
					{
						for (int i = 0; i < (_Data == null ? 0 : _Data.Length); i++)
						{
							if (_Data[i].IsRange)
								continue;
							if (_Data[i].IsDiscontinuity)
								continue;
							i++;
							for (; i < _Data.Length; i++)
							{
								if (_Data[i].IsRange)
									break;
								if (_Data[i].IsDiscontinuity)
									break;
								if (Math.Abs(_Data[i].ScreenPosX - _Data[i - 1].ScreenPosX) < 10)
									continue;
								specialDraw = true;
								i = _Data.Length;
								break;
							}
						}
					}
					PenDescr pen = ThemePen.Info;
					BrushDescr brush = ThemePenToBrush;
					for (int i = 0; i < (_Data == null ? 0 : _Data.Length); i++)
					{
						// Despite the names, pre is the sample being drawn and cur the one before
						// it. Likewise wpx is the previous screen x, wpy the current one, and
						// ys..ye the current vertical span with ys the smaller.
						GraphSample cur = pre;
						pre = _Data[i];
						if (pre.IsDiscontinuity)
							continue;
						double dys = Math.Floor(yAxis.ValueToScreen(pre.MinPoint.Y)), dye = Math.Floor(yAxis.ValueToScreen(pre.MaxPoint.Y));
						double ys = Math.Min(dys, dye), ye = Math.Max(dys, dye);
						int prex = cur.ScreenPosX, x = pre.ScreenPosX;
						double wpx = (double)prex, wpy = (double)x;
						if (specialDraw)
						{
							wpy = (double)x;
							if (GetClipCode(drawBounds, wpy, ys) == 0)
								gg.FillRectangle(brush, x - 1, (int)ys - 1, 3, 3);
							if (GetClipCode(drawBounds, wpy, ye) == 0 && ys != ye)
								gg.FillRectangle(brush, x - 1, (int)ye - 1, 3, 3);
						}
						if (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.None)
							continue;
						// A segment start draws only its own span. At the table end, or before a
						// sample with an invalid minimum, a span covering at most two pixels
						// becomes a 3x3 square. Otherwise it draws a pixel or a vertical line.
						if (cur.IsDiscontinuity)
						{
							wpy = (double)x;
							if (ClipLine(drawBounds, ref wpy, ref ys, ref wpy, ref ye))
							{
								if ((i == _Data.Length - 1 || !Altalia.Common.Check.Valid(_Data[i + 1].MinPoint.Y)) && Math.Abs(ys - ye) + 1 < 3)
									gg.FillRectangle(brush, (float)wpy - 1, (float)ye - 1, 3f, 3f);
								else if (ys == ye)
									gg.FillRectangle(brush, (float)wpy, (float)ys, 1f, 1f);
								else
									gg.DrawLine(pen, (float)wpy, (float)ye, (float)wpy, (float)ys);
							}
							continue;
						}
						dys = Math.Floor(yAxis.ValueToScreen(cur.MinPoint.Y));
						dye = Math.Floor(yAxis.ValueToScreen(cur.MaxPoint.Y));
						double py = Math.Min(dys, dye), py1 = Math.Max(dys, dye);
						// A previous sample at the same or an adjacent column is bridged by one
						// vertical line at x. E.g. previous 10..12 and current 20..25 give ys =
						// min(20, 12) = 12 and ye = max(25, 10) = 25.
						if (prex >= x - 1)
						{
							ys = Math.Min(ys, py1);
							ye = Math.Max(ye, py);
							if (ClipLine(drawBounds, ref wpy, ref ys, ref wpy, ref ye))
							{
								if (ys == ye)
									gg.FillRectangle(brush, (float)wpy, (float)ys, 1f, 1f);
								else
									gg.DrawLine(pen, (float)wpy, (float)ys, (float)wpy, (float)ye);
							}
						}
						else if ((py == py1) && (ys == ye))
						{
							// Both spans are single pixels. Stepwise with a rightward move draws a
							// horizontal leg at the previous y, then a vertical leg at x; other
							// styles join the two pixels with one line.
							if (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Stepwise && x > prex)
							{
								if (ClipLine(drawBounds, ref wpx, ref py, ref wpy, ref py))
									gg.DrawLine(pen, (float)wpx, (float)py, (float)wpy, (float)py);
								if (ClipLine(drawBounds, ref wpy, ref py, ref wpy, ref ys))
									gg.DrawLine(pen, (float)wpy, (float)py, (float)wpy, (float)ys);
							}
							else
							{
								if (ClipLine(drawBounds, ref wpx, ref py, ref wpy, ref ys))
								{
									if ((wpx == wpy) && (py == ys))
										gg.FillRectangle(brush, (float)wpy, (float)ys, 1, 1);
									else
									{
										// When both ends share an integer row, flooring them keeps
										// the clipped line exactly horizontal.
										if ((int)py == (int)ys)
										{
											py = Math.Floor(py);
											ys = Math.Floor(ys);
										}
										gg.DrawLine(pen, (float)wpy, (float)ys, (float)wpx, (float)py);
									}
								}
							}
						}
						else
						{
							// Otherwise the gap becomes a band. wp0/wp1 are the previous column's
							// larger-y and smaller-y ends and wp2/wp3 the current column's, with
							// single-pixel ends widened one pixel each way. Both edges are
							// stroked, then the polygon is filled one pixel wider on the current
							// side. Corners of an edge that misses drawBounds are pinned to its
							// Top or Bottom.
							wp0.X = wp1.X = (float)prex;
							wp2.X = wp3.X = (float)x;
							wp0.Y = (float)(py == py1 ? py1 + 1 : py1);
							wp1.Y = (float)(py == py1 ? py - 1 : py);
							wp2.Y = (float)(ys == ye ? ye + 1 : ye);
							wp3.Y = (float)(ys == ye ? ys - 1 : ys);
							if ((wp0.Y >= drawBounds.Bottom && wp1.Y <= drawBounds.Top) || (wp2.Y >= drawBounds.Bottom && wp3.Y <= drawBounds.Top))
							{
								double wpb, wpd;
								wpx = wp0.X;
								wpy = wp0.Y;
								wpb = wp2.X;
								wpd = wp2.Y;
								if (ClipLine(drawBounds, ref wpx, ref wpy, ref wpb, ref wpd))
									gg.DrawLine(pen, (float)wpx, (float)wpy, (float)wpb, (float)wpd);
								wpx = wp3.X;
								wpy = wp3.Y;
								wpb = wp1.X;
								wpd = wp1.Y;
								if (ClipLine(drawBounds, ref wpx, ref wpy, ref wpb, ref wpd))
									gg.DrawLine(pen, (float)wpx, (float)wpy, (float)wpb, (float)wpd);
								wp2.X = wp3.X = (float)(x + 1);
								wpx = wp0.X;
								wpy = wp0.Y;
								wpb = wp2.X;
								wpd = wp2.Y;
								if (!ClipLine(drawBounds, ref wpx, ref wpy, ref wpb, ref wpd) && wp0.Y > drawBounds.Top)
									wp0.Y = wp2.Y = (float)drawBounds.Top;
								wpx = wp3.X;
								wpy = wp3.Y;
								wpb = wp1.X;
								wpd = wp1.Y;
								if (!ClipLine(drawBounds, ref wpx, ref wpy, ref wpb, ref wpd) && wp3.Y < drawBounds.Bottom)
									wp3.Y = wp1.Y = (float)drawBounds.Bottom;
								PointF[] points = new PointF[] { wp0, wp2, wp3, wp1 };
								gg.FillPolygon(brush, points, FillMode.Alternate);
							}
						}
					}
				}
				// The base drawing runs under the same lock even when data is unavailable.
				readyForErasePoint&=base.DrawGraph(gg, xAxis, yAxis, rtWindow);
			}
			return readyForErasePoint;
		}
		public override long PointsCnt
		{
			get
			{
				return _dataSource.PointsCnt;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (_dataSource != null)
				_dataSource.OnDataChanged -= new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
			_dataSource = null;
		}
	}
}
