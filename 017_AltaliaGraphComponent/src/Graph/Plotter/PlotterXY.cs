/*
 * Draws a table of time/value samples as line segments split by discontinuity samples, and finds
 * the sample nearest a screen point for markers. The DataSource setter subscribes to the source's
 * change signal. That signal, ClearCachePoints and a forced UpdateData only raise _needUpdate. The
 * next DrawGraph then copies the whole table into _cacheData and rebuilds the sorted _indexData.
 * FindNearestPoint binary-searches _indexData, so it sees the data as of the last successful
 * reload in DrawGraph.
 */
using System;
using System.Drawing;
using Altalia.DoubleBufferPanel;
using Altalia.Themes;
using Altalia.Signals;
using Altalia.Common;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Graph.Axes;

namespace Altalia.GraphComponent.Graph.Plotter
{
	public class PlotterXY : Plotter
	{
		private IDataSourceTable _dataSource = null;
		/// <summary>
		/// Flags choosing where a 7x7 dot is drawn. Begin and End cover the first and last sample
		/// of the table, and Begin applies only when sample 0 is not a discontinuity. BeginInternal
		/// and EndInternal cover segment edges made by discontinuities inside the table. Flags
		/// combine, e.g. Begin|EndInternal.
		/// </summary>
		[Flags]
		public enum PaintSegmentsEnds
		{
			None=0,
			Begin=1,
			End=2,
			BeginInternal=4,
			EndInternal=8,
		};
		private PaintSegmentsEnds _paintSegmentsEnd;
		public PlotterXY(IDataSourceTable dataSource, PaintSegmentsEnds paintSegmentsEnd, ThemePen themePen, LineStyle lineStyle)
			: base(themePen)
		{
			this.DataSource = dataSource;
			_lineStyle = lineStyle;
			_paintSegmentsEnd = paintSegmentsEnd;
		}
		
		public PlotterXY(IDataSourceTable dataSource, PaintSegmentsEnds paintSegmentsEnd, Color color, LineStyle lineStyle)
			: base( new ThemePen(color))
		{
			this.DataSource = dataSource;
			_lineStyle = lineStyle;
			_paintSegmentsEnd = paintSegmentsEnd;
		}
		
		public PlotterXY(IDataSourceTable dataSource, PaintSegmentsEnds paintSegmentsEnd, ThemePen themePen)
			: this(dataSource, paintSegmentsEnd, themePen, LineStyle.Linear)
		{
		}

		public PlotterXY(IDataSourceTable dataSource, PaintSegmentsEnds paintSegmentsEnd, Color color)
			: this(dataSource, paintSegmentsEnd, color, LineStyle.Linear)
		{
		}

		/// <summary>
		/// Going through the DataSource setter subscribes the copy to the same source, so both
		/// plotters react to its changes.
		/// </summary>
		public PlotterXY(PlotterXY template)
			: base(template)
		{
			DataSource = template._dataSource;
			_paintSegmentsEnd = template._paintSegmentsEnd;
		}

		public override IPlotter Clone()
		{
			return new PlotterXY(this);
		}

		public IDataSourceTable DataSource
		{
			get
			{
				return _dataSource;
			}
			set
			{
				// Reassigning the same source does nothing. Otherwise the handler moves from the
				// old source to the new one and a reload is scheduled. Null is accepted and leaves
				// the plotter without data.
				if (value != _dataSource)
				{
					if (_dataSource != null)
						_dataSource.OnDataChanged -= new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
					if (value != null)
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

		public PaintSegmentsEnds PaintSegmentsEnd
		{
			get
			{
				return _paintSegmentsEnd;
			}
			set
			{
				_paintSegmentsEnd = value;
			}
		}

		public override void GetDataRange(out RectD full_data_range, out RectD full_sensor_range)
		{
			if (_dataSource == null)
			{
				full_data_range = full_sensor_range = null;
				return;
			}
			_dataSource.GetDataRange(out full_data_range, out full_sensor_range);
			// A sub-plotter's ranges are merged only when it holds points. A null range on either
			// side is replaced by the other instead of being united.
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

		public override long PointsCnt
		{
			get
			{
				if (_dataSource != null)
					return _dataSource.PointsCnt;
				else
					return 0;
			}
		}
		/// <summary>
		/// Pairs a cached sample with its position in _cacheData, so the sorted copy can still
		/// report the original table index.
		/// </summary>
		private struct DataSampleInd:IComparable<DataSampleInd>
		{
			public readonly long Index;
			public DataSample Sample;
			public DataSampleInd(long index, DataSample templ)
			{
				Index=index;
				Sample=templ;
			}
			public DataSampleInd(long index, double time, float val)
			{
				Index = index;
				Sample = new DataSample(time, val);
			}
			
			/// <summary>
			/// Orders by time, then value, and a discontinuity sorts first among equal time and
			/// value; e.g. (1.0, 2.5) &lt; (1.0, 3.0) &lt; (2.0, 0.0). Index plays no part, so
			/// search keys pass 0.
			/// </summary>
			public int CompareTo(DataSampleInd other)
			{
				if (Sample.Time > other.Sample.Time)
					return 1;
				else if (Sample.Time < other.Sample.Time)
					return -1;
				else if (Sample.Value > other.Sample.Value)
					return 1;
				else if (Sample.Value < other.Sample.Value)
					return -1;
				else if (Sample.IsDiscontinuity)
					if (other.Sample.IsDiscontinuity)
						return 0;
					else
						return -1;
				else if (other.Sample.IsDiscontinuity)
					return 1;
				else
					return 0;
			}
		}
		bool _needUpdate = true;
		DataSample[] _cacheData=new DataSample[0];
		DataSampleInd[] _indexData=new DataSampleInd[0];
		/// <summary>
		/// Must run after every reload, or FindNearestPoint would search entries that no longer
		/// match _cacheData.
		/// </summary>
		private void ReindexData()
		{
			Array.Resize<DataSampleInd>(ref _indexData, _cacheData.Length);
			for (int i = 0; i < _cacheData.Length; i++)
				_indexData[i]=new DataSampleInd(i, _cacheData[i]);
			Array.Sort(_indexData);
		}
		public override void ClearCachePoints()
		{
			_needUpdate = true;
		}

		public override void UpdateData(Axis xAxis, bool bForceUpdate, DelayedFinalizer fin, AbortFlag asyncAbort)
		{
			_needUpdate|=bForceUpdate;
			base.UpdateData(xAxis, bForceUpdate, fin, asyncAbort);
		}
		bool _dataUnavailable;
		public override bool DrawGraph(DrawBuffer gg, Axis xAxis, Axis yAxis, Rectangle rtWindow)
		{
			PenDescr pen = ThemePen.Info;
			BrushDescr brush = ThemePenToBrush;
			// Reload happens lazily here. When the source refuses the data, the flag is raised
			// again and false is returned, so the next draw retries.
			if (_needUpdate)
			{
				// Cleared before fetching, so a change signalled while the table is read raises it
				// again.
				_needUpdate = false;
				if (_dataSource == null)
				{
					Array.Resize<DataSample>(ref _cacheData, 0);
					_dataUnavailable=false;
				}
				else
					_dataUnavailable=!_dataSource.GetTableData(0, (int)_dataSource.PointsCnt, ref _cacheData);
				if (_dataUnavailable)
				{
					_needUpdate=true;
					return false;
				}
				ReindexData();
			}
			// Clip region from -5 to Width+5 and from -5 to Height+5 in window pixels. Dots are
			// drawn only when their centre lies inside it, and lines are clipped to it.
			RectD drawBounds = new RectD(-5.0, rtWindow.Width + 5, -5.0, rtWindow.Height + 5);
			DataSample prevSample =  DataSample.Discontinuity, curSample = DataSample.Discontinuity;
			bool paintedPoint = false;
			double wpx=double.NaN, wpy=double.NaN;
			for (int i=0;i<_cacheData.Length;i++)
			{
				  // readyForErasePoint is true only when the previous sample opened a segment,
				  // that is, the segment so far has one sample.
				  bool readyForErasePoint=paintedPoint;
					 paintedPoint=false;
					double pwpx = wpx, pwpy = wpy;
					prevSample = curSample;
					curSample = _cacheData[i];
					// A discontinuity after a real sample closes that segment. With EndInternal, a
					// dot is centred on the previous sample. Otherwise, in Linear style, a
					// one-sample segment gets a single pixel. Consecutive discontinuities draw
					// nothing.
					if (curSample.IsDiscontinuity)
					{
						if (!prevSample.IsDiscontinuity)
						{
							if ((_paintSegmentsEnd & PaintSegmentsEnds.EndInternal) != 0)
							{
								if (GetClipCode(drawBounds, pwpx, pwpy) == 0)
									gg.FillEllipse(brush, (int)pwpx - 3, (int)pwpy - 3, 7, 7);
							}
							else if (readyForErasePoint && _lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Linear && GetClipCode(drawBounds, pwpx, pwpy) == 0)
								gg.FillRectangle(brush, (float)pwpx, (float)pwpy, 1f, 1f);
						}
						continue;
					}
					wpy = Math.Floor(yAxis.ValueToScreenSaturated(curSample.Value));
					wpx = Math.Floor(xAxis.ValueToScreenSaturated(curSample.Time));
					// The first sample, or one following a discontinuity, starts a segment and
					// draws no line. It gets a dot when Begin (at index 0) or BeginInternal
					// (elsewhere) is set; otherwise the point-marker styles draw a 3x3 square.
					if (prevSample.IsDiscontinuity)
					{
						paintedPoint = true;
						bool paintEnd;
						if (i == 0)
							paintEnd = (_paintSegmentsEnd & PaintSegmentsEnds.Begin) != 0;
						else
							paintEnd = (_paintSegmentsEnd & PaintSegmentsEnds.BeginInternal) != 0;
						if (paintEnd)
						{
							if (GetClipCode(drawBounds, wpx, wpy) == 0)
								gg.FillEllipse(brush, (int)wpx - 3, (int)wpy - 3, 7, 7);
						}
						else if (((_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Stepwise) ||
							 (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.LinearDotted) ||
							 (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.LinearAutoDotted) ||
									(_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.None)) && GetClipCode(drawBounds, wpx, wpy) == 0)
							gg.FillRectangle(brush, (int)wpx-1, (int)wpy-1, 3, 3);

						continue;
					}
					// In the point-marker styles, a square is drawn here only when the previous
					// sample opened the segment.
					if ((_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Stepwise) ||
						(_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.LinearDotted) ||
						(_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.LinearAutoDotted) ||
					(_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.None))
					{
						if (readyForErasePoint  && GetClipCode(drawBounds, wpx, wpy) == 0)
							gg.FillRectangle(brush, (int)wpx-1, (int)wpy-1, 3, 3);
					}

					if (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.None)
						continue;
					else if (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Stepwise)
					{
						// Despite the names, px holds the previous sample's screen y and py its
						// screen x.
						double px = Math.Floor(yAxis.ValueToScreenSaturated(prevSample.Value));
						double py = Math.Floor(xAxis.ValueToScreenSaturated(prevSample.Time));
						// A horizontal move draws two legs. For example, previous (10,40) and
						// current (30,20) give (10,40)-(30,40), then (30,40)-(30,20). hx, hy, vx
						// and wpy1 are copies because ClipLine rewrites its reference arguments.
						// With equal x, one line joins the points.
						if (py != wpx)
						{
							double wpy1 = px, hx = wpx, hy = px;
							if (ClipLine(drawBounds, ref py, ref px, ref hx, ref hy))
								gg.DrawLine(pen, (float)py, (float)px, (float)hx, (float)hy);
							double vx = wpx;
							if (ClipLine(drawBounds, ref vx, ref wpy1, ref wpx, ref wpy))
								gg.DrawLine(pen, (float)vx, (float)wpy1, (float)wpx, (float)wpy);
						}
						else if (ClipLine(drawBounds, ref py, ref px, ref wpx, ref wpy))
							gg.DrawLine(pen, (float)py, (float)px, (float)wpx, (float)wpy);
					}
					else if (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.LinearAutoDotted)
					{
						// LinearAutoDotted, LinearDotted and Linear draw alike here: one clipped
						// line per pair of samples, or a 1x1 pixel when both land on the same
						// pixel.
						double px = Math.Floor(yAxis.ValueToScreenSaturated(prevSample.Value));
						double py = Math.Floor(xAxis.ValueToScreenSaturated(prevSample.Time));
						if ((wpx == py) && (wpy == px))
						{
							gg.FillRectangle(brush, (float)wpx, (float)wpy, 1, 1);
							continue;
						}
						if (ClipLine(drawBounds, ref py, ref px, ref wpx, ref wpy))
							gg.DrawLine(pen, (float)py, (float)px, (float)wpx, (float)wpy);
					}
					else if(_lineStyle==LineStyle.LinearDotted)
					{
						double px = Math.Floor(yAxis.ValueToScreenSaturated(prevSample.Value));
						double py = Math.Floor(xAxis.ValueToScreenSaturated(prevSample.Time));
						if ((wpx == py) && (wpy == px))
						{
							gg.FillRectangle(brush, (float)wpx, (float)wpy, 1, 1);
							continue;
						}
						if (ClipLine(drawBounds, ref py, ref px, ref wpx, ref wpy))
							gg.DrawLine(pen, (float)py, (float)px, (float)wpx, (float)wpy);
					}
					else if (_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Linear)
					{
						double px = Math.Floor(yAxis.ValueToScreenSaturated(prevSample.Value));
						double py = Math.Floor(xAxis.ValueToScreenSaturated(prevSample.Time));
						if ((wpx == py) && (wpy == px))
						{
							gg.FillRectangle(brush, (float)wpx, (float)wpy, 1, 1);
							continue;
						}
						// After this call, wpx and wpy hold whatever ClipLine left in them. These
						// values carry on as the previous point and into the closing dot.
						if (ClipLine(drawBounds, ref py, ref px, ref wpx, ref wpy))
							gg.DrawLine(pen, (float)py, (float)px, (float)wpx, (float)wpy);
					}
			}
			// A table not ending in a discontinuity gets its final dot when End is set. Failing
			// that, a Linear table whose last segment has one sample gets a single pixel.
			if(_cacheData.Length>0&&!curSample.IsDiscontinuity)
			{
				if ((_paintSegmentsEnd & PaintSegmentsEnds.End) != 0)
				{
					if (GetClipCode(drawBounds, wpx, wpy) == 0)
						gg.FillEllipse(brush, (int)wpx - 3, (int)wpy - 3, 7, 7);
				}
				else if ((_lineStyle == Altalia.GraphComponent.Graph.Plotter.LineStyle.Linear) && paintedPoint && GetClipCode(drawBounds, wpx, wpy) == 0)
					gg.FillRectangle(brush, (float)wpx, (float)wpy, 1f, 1f);
			}
			// _dataUnavailable is false on every path reaching here, so this returns the base
			// drawing's result.
			return !_dataUnavailable&&base.DrawGraph(gg, xAxis, yAxis, rtWindow);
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
			// The pixel box of ±spyX by ±spyY around ptCur is converted to value ranges, with xe
			// widened by one pixel.
			if (spyX < 0)
				spyX = -spyX;
			if (spyY < 0)
				spyY = -spyY;
			dist2 = int.MaxValue;
			double xs=xAxis.ScreenToValue(ptCur.X-spyX), xe=xAxis.ScreenToValue(ptCur.X+spyX+1);
			// The filter below keeps values between ye and ys, so ye serves as the lower value
			// bound.
			float ys = (float)connectedGraph.Axis.ScreenToValue(ptCur.Y - spyY), ye = (float)connectedGraph.Axis.ScreenToValue(ptCur.Y + spyY);
			// first is the first sorted sample not below (xs, ye), and last is the last one not
			// above (xe, ys). A negative result is the complement of the insertion point; e.g. ~7
			// gives first 7 or last 6.
			int first=Array.BinarySearch(_indexData, new DataSampleInd(0L,xs,ye));
			int last=Array.BinarySearch(_indexData, new DataSampleInd(0L,xe,ys));
			if (first<0)
				first=~first;
			if (last<0)
				last=~last-1;
			if (last<first)
			{
				pos=null;
				return false;
			}
			int farestSearch = -1;
			// Within the time slice, the smallest squared pixel distance inside the box wins. On
			// ties the earlier sorted sample is kept.
			for (int i = first; i <= last; i++)
			{
				DataSample curs = _indexData[i].Sample;
				if (curs.IsDiscontinuity)
					continue;
				if (curs.Value<ye || curs.Value>ys)
					continue;
				int px=(int)Math.Floor(xAxis.ValueToScreenSaturated(curs.Time))-ptCur.X;
				int py=(int)Math.Floor(connectedGraph.Axis.ValueToScreenSaturated(curs.Value))-ptCur.Y;
				if (Math.Abs(px) <= spyX && Math.Abs(py) <= spyY)
				{
					int d=px*px+py*py;
					if(d<dist2)
					{
						dist2=d;
						farestSearch=i;
					}
				}
			}
			if (farestSearch == -1)
			{
				pos = null;
				return false;
			}
			DataSample curSample=_indexData[farestSearch].Sample;
			PointD p = new PointD(curSample.Time, curSample.Value);
			// The original table index, not the sorted position, goes to the source's label lookup
			// and to the marker.
			long index = _indexData[farestSearch].Index;
			string addLabel = _dataSource == null ? "" : _dataSource.GetPointAdditionalInfo(index);
			pos = new MarkerPosInfo(p, connectedGraph, index);
			pos.MarkerBrushOverride = ThemePenToBrush;
			FillMarkerText(pos, xAxis, yAxisNameOverride, addLabel);
			return true;
		}

		/// <summary>
		/// Unsubscribes from the source's change signal before the reference is dropped.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			if (_dataSource != null)
				_dataSource.OnDataChanged -= new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
			_dataSource = null;
		}
	}
}
