/*
 * Plots a series of samples that each carry a minimum, maximum and average value: a translucent
 * band is filled between min and max, a line or dots follow the average, and the nearest sample
 * can be located for a marker. Changes reported by the data source only set _needUpdate.
 * UpdateData then fetches a GraphSampleProb array and publishes it into _Data through the
 * finalizer callbacks. DrawGraph and FindNearestPoint read _Data under lock(this). Both walk it in
 * order of ScreenPosX, and the binary search in FindNearestPoint relies on that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Altalia.Common;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.Signals;
using Altalia.Themes;

namespace Altalia.GraphComponent.Graph.Plotter
{
	public class PlotterProb_Y_t: Plotter
	{
		public PlotterProb_Y_t( IDataSourceWithProb dataSource, ThemePen themePen, LineStyle lineStyle ):
			base(themePen)
		{
			DataSource = dataSource;
			_lineStyle = lineStyle;
		}
		public PlotterProb_Y_t( IDataSourceWithProb dataSource, Color color, LineStyle lineStyle ):
			base(new ThemePen(color))
		{
			DataSource = dataSource;
			_lineStyle = lineStyle;
		}
		public PlotterProb_Y_t( IDataSourceWithProb dataSource, ThemePen themePen ):
			this(dataSource, themePen, LineStyle.Linear)
		{
		}
		public PlotterProb_Y_t( IDataSourceWithProb dataSource, Color color ):
			this(dataSource, color, LineStyle.Linear)
		{
		}

		/// <summary>
		/// Assigning through the DataSource setter subscribes this instance to the template's
		/// source and marks it for a fresh fetch.
		/// </summary>
		public PlotterProb_Y_t(PlotterProb_Y_t template):
			base(template)
		{
			DataSource = template._dataSource;
		}
		public override IPlotter Clone()
		{
			return new PlotterProb_Y_t(this);
		}

		public IDataSourceWithProb DataSource
		{
			get
			{
				return _dataSource;
			}
			set
			{
				// A null source is replaced by DataSourceEmpty, so the rest of the class can call
				// _dataSource without null checks until Dispose.
				if( value == null )
					value = new DataSourceEmpty();
				// Reassigning the same source returns early, so the change handler is never
				// subscribed twice.
				if( value == _dataSource )
					return;

				if( _dataSource != null )
					_dataSource.OnDataChanged -= new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
				value.OnDataChanged += new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
				_dataSource = value;
				// Forces the next UpdateData to refetch even when the caller does not force it.
				_needUpdate = true;
			}
		}
		void _dataSource_OnDataChanged()
		{
			_needUpdate = true;
		}

		/// <summary>
		/// Considers samples whose ScreenPosX lies within spyX of the cursor. For each one it
		/// measures the vertical pixel distance to min, max and average, and it keeps the sample
		/// with the smallest squared distance dx*dx+dy*dy. Negative spy sizes are made positive
		/// first.
		/// </summary>
		public override bool FindNearestPoint( Point ptCur, Axis xAxis, GraphWrapper connectedGraph, int spyX, int spyY, string yAxisNameOverride, out MarkerPosInfo pos, out int dist2 )
		{
			if( spyX < 0 )
				spyX = -spyX;
			if( spyY < 0 )
				spyY = -spyY;

			PointD bestPt = new PointD(double.NaN, double.NaN);
			dist2 = Int32.MaxValue;
			long iBest = -1;
			bool forbidStaticMarkerCreation = false;
			var anchor = AnchorXY.CenterMiddle;

			string pointAdditionalInfo;
			lock( this )
			{
				if( _Data == null || _Data.Length == 0 )
				{
					pos = null;
					return false;
				}

				// The key holds only ScreenPosX = cursor X - spyX, so the search gives the first
				// sample that can lie in the window; ~iMin turns a miss into the insertion index.
				GraphSampleProb key = default(GraphSampleProb);
				key.ScreenPosX = ptCur.X - spyX;
				int iMin = Array.BinarySearch(_Data, key, new GraphSampleProbComparer());
				if( iMin < 0 )
					iMin = ~iMin;
				for( int i = iMin; i < _Data.Length; i++ )
				{
					if( _Data[i].IsDiscontinuity )
						continue;
					int dx = _Data[i].ScreenPosX - ptCur.X;
					if( dx < -spyX )
						continue;
					if( dx > spyX )
						break;
					int dyMin = Math.Abs((int)Math.Floor(connectedGraph.Axis.ValueToScreenSaturated(_Data[i].MinPoint.Y)) - ptCur.Y);
					int dyMax = Math.Abs((int)Math.Floor(connectedGraph.Axis.ValueToScreenSaturated(_Data[i].MaxPoint.Y)) - ptCur.Y);
					int dyAvg = Math.Abs((int)Math.Floor(connectedGraph.Axis.ValueToScreenSaturated(_Data[i].Average)) - ptCur.Y);
					int dy = Math.Min(dyMax, dyMin);
					// The average wins only when it is at least 3 pixels closer than the nearer of
					// min and max; otherwise dyAvg becomes MaxValue so the branches below pick min
					// or max. Example: dyMin=5, dyMax=12, dyAvg=4 gives 4 >= 3, so MinPoint is
					// chosen; with dyAvg=2 the average is chosen at dy=2.
					if( dyAvg >= dy - 2 )
						dyAvg = Int32.MaxValue;
					else
						dy = dyAvg;

					if( dy > spyY )
						continue;
					int nd = dx*dx + dy*dy;
					// On equal distance the earlier sample, with the smaller X, is kept.
					if( dist2 <= nd )
						continue;
					dist2 = nd;
					forbidStaticMarkerCreation = false;

					if( dyMin <= dyMax )
					{
						if( dyAvg >= dyMin )
						{
							bestPt = _Data[i].MinPoint;
							anchor = AnchorXY.CenterMiddle;
						}
						else
						{
							// The average is not a stored point, so its X is taken from the centre
							// of the sample's pixel column. When the sample merges several points,
							// static marker creation is forbidden.
							bestPt = new PointD( xAxis.ScreenToValue(_Data[i].ScreenPosX + 0.5), _Data[i].Average );
							forbidStaticMarkerCreation = _Data[i].MultiPoint;
						}
					}
					else
					{
						if( dyAvg >= dyMax )
						{
							bestPt = _Data[i].MaxPoint;
							anchor = AnchorXY.Undefined;
						}
						else
						{
							bestPt = new PointD( xAxis.ScreenToValue(_Data[i].ScreenPosX + 0.5), _Data[i].Average );
							forbidStaticMarkerCreation = _Data[i].MultiPoint;
						}
					}
				}
			}

			// No sample fell inside both spy distances.
			if( dist2 == Int32.MaxValue )
			{
				pos = null;
				return false;
			}
			pointAdditionalInfo = "";
			// Only a real min or max point is looked up in the source by X; for an average, iBest
			// stays -1 and the extra info stays empty.
			if( !forbidStaticMarkerCreation )
			{
				iBest = _dataSource.FindPointByX(bestPt.X);
				pointAdditionalInfo = _dataSource.GetPointAdditionalInfo(iBest);
			}

			pos = new MarkerPosInfo(bestPt, connectedGraph, iBest);
			pos.ForbidStaticMarkerCreation = forbidStaticMarkerCreation;
			pos.MarkerBrushOverride = ThemePenToBrush;
			pos.Anchor = anchor;
			FillMarkerText(pos, xAxis, yAxisNameOverride, pointAdditionalInfo);
			return true;
		}

		/// <summary>
		/// Takes the source's ranges and, when a sub-plotter has points, unites them with its
		/// ranges; a null range on either side is simply replaced by the other.
		/// </summary>
		public override void GetDataRange( out RectD full_data_range, out RectD full_sensor_range )
		{
			_dataSource.GetDataRange(out full_data_range, out full_sensor_range);
			var sub = SubPlotterAdaptor;
			if( sub != null && 0 < sub.Plotter.PointsCnt )
			{
				RectD subDataRange, subSensorRange;
				sub.Plotter.GetDataRange(out subDataRange, out subSensorRange);
				if( full_data_range == null )
					full_data_range = subDataRange;
				else if( subDataRange != null )
					full_data_range.Union(subDataRange);
				if( full_sensor_range == null )
					full_sensor_range = subSensorRange;
				else if( subSensorRange != null )
					full_sensor_range.Union(subSensorRange);
			}
		}

		public override void ClearCachePoints()
		{
			lock( this )
			{
				// Emptying the cache and setting _needUpdate makes the next UpdateData refetch
				// while DrawGraph draws nothing meanwhile.
				_needUpdate = true;
				Array.Resize(ref _Data, 0);
			}
		}

		public override void UpdateData( Axis xAxis, bool bForceUpdate, DelayedFinalizer fin, AbortFlag asyncAbort )
		{
			// Fetching happens outside the lock; the new array is only swapped into _Data by the
			// finalizer callbacks.
			bForceUpdate |= _needUpdate;
			if (bForceUpdate)
			{
				_needUpdate = false;
				GraphSampleProb[] data = null;
				bool res = _dataSource.GetGraphData(xAxis, ref data, asyncAbort);

				// On normal finalization the fetched array and its success flag always replace the
				// cache.
				fin.OnFinalize += delegate
				{
					lock (this)
					{
						_Data = data;
						_dataUnavailable = !res;
					}
				};

				if( !asyncAbort.Aborted )
				{
					// On abort the partial result is still published, unless a data change has set
					// _needUpdate again in between, in which case the cache is left for the coming
					// refetch.
					fin.OnAbort += delegate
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
				}
				else
					_needUpdate = true;
			}
			base.UpdateData(xAxis, bForceUpdate, fin, asyncAbort);
		}

		private PenDescrModif _penHallow50Modif;
		private BrushDescrModif _brushHallow25Modif;
		/// <summary>
		/// Lazily builds two modifiers derived from the theme pen: a 1-pixel pen at half alpha and
		/// a brush at quarter alpha. Math.Max(1, …) keeps alpha above zero, e.g. alpha 255 gives
		/// 127 and 63, and alpha 3 gives 1 and 1.
		/// </summary>
		void GetDrawingPensAndBrushes( out PenDescr penHallow50, out BrushDescr brushHallow25 )
		{
			if( _penHallow50Modif == null )
			{
				_penHallow50Modif = new PenDescrModif( delegate(PenDescr parent) {
					var ret = parent.Clone();
					ret.Width = 1f;
					ret.Color = Color.FromArgb(Math.Max(1, parent.Color.A / 2), parent.Color);
					return ret;
				});
			}
			penHallow50 = _penHallow50Modif.GetPen(ThemePen.Info);
			if( _brushHallow25Modif == null )
			{
				_brushHallow25Modif = new BrushDescrModif( delegate(PenDescr parent) {
					var ret = parent.ToBrush();
					ret.Color = Color.FromArgb(Math.Max(1, parent.Color.A / 4), parent.Color);
					return ret;
				});
			}
			brushHallow25 = _brushHallow25Modif.GetBrush(ThemePen.Info);
		}

		/// <summary>
		/// Walks the samples, adding each one's average, max and min to three point lists. At every
		/// sample whose min Y is invalid, and once after the last sample, the gathered segment is
		/// clipped and drawn: first the band, then the average line.
		/// </summary>
		public override bool DrawGraph( DrawBuffer gg, Axis xAxis, Axis yAxis, Rectangle rtWindow )
		{
			// The clip area extends 5 pixels beyond each edge of the window.
			RectD clipRect = new RectD( -5, (double)rtWindow.Width + 5, -5, (double)rtWindow.Height + 5 );
			List<Point> polyline = new List<Point>(1024);
			List<Point> polyTop = new List<Point>(1024), polyBottom = new List<Point>(1024);
			bool bSuccess = true;

			lock (this)
			{
				// With unavailable data nothing of the series is drawn and false is returned, but
				// the base drawing still runs.
				if (_dataUnavailable)
				{
					bSuccess = false;
				}
				else
				{
					PenDescr penDescr = ThemePen.Info;
					PenDescr penHallow50;
					BrushDescr brushHallow25;
					GetDrawingPensAndBrushes(out penHallow50, out brushHallow25);

					bool useDots = _lineStyle == LineStyle.Stepwise || _lineStyle == LineStyle.LinearDotted || _lineStyle == LineStyle.None;
					// Auto-dotted mode switches to dots if, within any run of plain point samples
					// (not ranges, not discontinuities), two neighbours are more than 10 pixels
					// apart, e.g. X 100 then 112. Setting i to Length ends both loops.
					if (_lineStyle == LineStyle.LinearAutoDotted)
					{
						for (int i = 0; i < _Data.Length; i++)
						{
							if (!_Data[i].IsRange && !_Data[i].IsDiscontinuity)
							{
								i++;
								for (; i < _Data.Length; i++)
								{
									if (_Data[i].IsRange || _Data[i].IsDiscontinuity)
										break;
									if (Math.Abs(_Data[i].ScreenPosX - _Data[i - 1].ScreenPosX) > 10)
									{
										useDots = true;
										i = _Data.Length;
										break;
									}
								}
							}
						}
					}
					// The extra pass with i == Length flushes the last segment.
					for( int i = 0; i <= _Data.Length; i++ )
					{
						GraphSampleProb smp;
						if( i == _Data.Length || !_Data[i].MinPoint.Y.Valid() )
						{
							VerifyPolygon(polyTop, clipRect);
							VerifyPolygon(polyBottom, clipRect);
							VerifyPolygon(polyline, clipRect);
							if( polyTop.Count + polyBottom.Count > 0 )
							{
								int nPointsCut = 0;
								// Counts trailing points where max and min coincide, always
								// leaving at least one in each list. Top loses all of them and
								// bottom keeps one to close the outline; e.g. top [a,b,c,d] and
								// bottom [e,f,c,d] become [a,b] and [e,f,c].
								for( ; polyTop.Count - nPointsCut > 1 && polyBottom.Count - nPointsCut > 1 && polyTop[polyTop.Count - 1 - nPointsCut] == polyBottom[polyBottom.Count - 1 - nPointsCut]; nPointsCut++ ) ;
								if( nPointsCut > 0 )
								{
									polyTop.RemoveRange(polyTop.Count - nPointsCut, nPointsCut);
									if( nPointsCut > 1 )
										polyBottom.RemoveRange(polyBottom.Count - nPointsCut+1, nPointsCut-1);
								}
								nPointsCut = 0;
								// The same trimming at the start of the segment: top loses
								// nPointsCut points, bottom one fewer.
								for( ; nPointsCut < Math.Min(polyTop.Count - 1, polyBottom.Count - 1); nPointsCut++ )
								{
									if( polyTop[nPointsCut] != polyBottom[nPointsCut] )
										break;
								}
								if( nPointsCut > 0 )
								{
									polyTop.RemoveRange(0, nPointsCut);
									if( nPointsCut > 1 )
										polyBottom.RemoveRange(0, nPointsCut-1);
								}

								// Two remaining points form no area, so they are drawn as a single
								// stroke, and only when they differ.
								if( polyTop.Count + polyBottom.Count == 2 )
								{
									if( polyTop[0] != polyBottom[0] )
									{
										Point[] pts = new Point[] { polyTop[0], polyBottom[0] };
										gg.DrawLines(penHallow50, pts);
									}
								}
								else
								{
									if( _lineStyle != LineStyle.Stepwise )
									{
										if( polyTop.Capacity < polyTop.Count + polyBottom.Count )
											polyTop.Capacity = polyTop.Count + polyBottom.Count;
										// Appending bottom in reverse after top gives one closed
										// outline running along max and back along min.
										for( int j = polyBottom.Count-1; j >= 0; j-- )
											polyTop.Add(polyBottom[j]);
										Point[] pts = polyTop.ToArray();
										gg.DrawAndFillPolygon(brushHallow25, penHallow50, pts, FillMode.Alternate);
									}
									else
									{
										// Stepwise outline: every vertex gets a horizontal then a
										// vertical step, so top and bottom with T and B points
										// give 2(T+B)-2 vertices.
										Point[] pts = new Point[(polyTop.Count + polyBottom.Count)*2 - 2];
										int j1 = 0;
										int j2 = 0;
										for( ; j2 < polyTop.Count-1; j2++ )
										{
											pts[j1].X = polyTop[j2].X;
											pts[j1++].Y = polyTop[j2].Y;
											pts[j1].Y = polyTop[j2].Y;
											pts[j1++].X = polyTop[j2+1].X;
										}
										pts[j1].Y = polyTop[j2].Y;
										pts[j1++].X = polyTop[j2].X;
										j2 = polyBottom.Count-1;
										pts[j1].Y = polyBottom[j2].Y;
										pts[j1++].X = polyBottom[j2].X;
										j2--;
										for( ; j2 >= 0; j2-- )
										{
											pts[j1].X = polyBottom[j2+1].X;
											pts[j1++].Y = polyBottom[j2].Y;
											pts[j1].Y = polyBottom[j2].Y;
											pts[j1++].X = polyBottom[j2].X;
										}
										gg.DrawAndFillPolygon(brushHallow25, penHallow50, pts, FillMode.Alternate);
									}
								}

								polyTop.Clear();
								polyBottom.Clear();
							}
							if( polyline.Count > 0 )
							{
								// A segment of one point, or of two points at most 1 pixel apart,
								// is drawn as a mark: a 1x1 rectangle for Linear, a 3-pixel circle
								// for the dotted and stepwise styles, nothing otherwise.
								if( polyline.Count == 1 || polyline.Count == 2 && Math.Max( Math.Abs(polyline[0].X-polyline[1].X), Math.Abs(polyline[0].Y-polyline[1].Y) ) <= 1 )
								{
									if( _lineStyle == LineStyle.Linear )
										gg.DrawRectangle( penDescr, polyline[0].X, polyline[0].Y, 1, 1);
									else if( _lineStyle == LineStyle.Stepwise || _lineStyle == LineStyle.LinearDotted || _lineStyle == LineStyle.LinearAutoDotted )
										gg.DrawEllipse( penDescr, polyline[0].X-1.5f, polyline[0].Y-1.5f, 3.0f, 3.0f);
									polyline.Clear();
								}
								else
								{
									if (useDots)
									{
										// A dot is drawn only where both X neighbours are more
										// than 1 pixel away, which leaves dense stretches to the
										// line alone.
										for (int j = 0; j < polyline.Count; j++)
										{
											if (j != 0)
											{
												if (polyline[j].X - polyline[j - 1].X <= 1)
													continue;
											}
											if (j != polyline.Count - 1)
											{
												if (polyline[j + 1].X - polyline[j].X <= 1)
													continue;
											}
											gg.DrawEllipse(penDescr, polyline[j].X - 1.5f, polyline[j].Y - 1.5f, 3.0f, 3.0f);
										}
									}
									if( _lineStyle == LineStyle.Linear || _lineStyle == LineStyle.LinearDotted || _lineStyle == LineStyle.LinearAutoDotted )
										gg.DrawLines(penDescr, polyline.ToArray());
									else if( _lineStyle == LineStyle.Stepwise )
									{
										// Each step runs horizontally at the previous Y, then
										// vertically to the next Y.
										for( int j = 0; j < polyline.Count-1; j++ )
										{
											gg.DrawLine( penDescr, polyline[j].X, polyline[j].Y, polyline[j+1].X, polyline[j].Y );
											gg.DrawLine( penDescr, polyline[j+1].X, polyline[j].Y, polyline[j+1].X, polyline[j+1].Y );
										}
									}
									polyline.Clear();
								}
							}
						}
						else
						{
							smp = _Data[i];
							// With LineStyle.None no points are collected, so the loop draws
							// nothing for the series.
							if( _lineStyle != LineStyle.None )
							{
								// Values are rounded to the nearest pixel; AddPoint drops a point
								// identical to the previous one.
								AddPoint(polyline, smp.ScreenPosX, (int)Math.Floor(yAxis.ValueToScreenSaturated(smp.Average) + 0.5), clipRect);
								AddPoint(polyTop, smp.ScreenPosX, (int)Math.Floor(yAxis.ValueToScreenSaturated(smp.MaxPoint.Y) + 0.5), clipRect);
								AddPoint(polyBottom, smp.ScreenPosX, (int)Math.Floor(yAxis.ValueToScreenSaturated(smp.MinPoint.Y) + 0.5), clipRect);
							}
						}
					}
				}


				// The base plotter's drawing result is included in the returned success.
				bSuccess &= base.DrawGraph(gg, xAxis, yAxis, rtWindow);
			}

			return bSuccess;
		}


		/// <summary>
		/// The count comes from the data source, not from the cached screen samples.
		/// </summary>
		public override long PointsCnt
		{
			get
			{
				return _dataSource.PointsCnt;
			}
		}

		/// <summary>
		/// Clips a polyline in place. Lists whose X ever decreases are left untouched. Points left
		/// of X 0 are dropped, keeping one before the first visible point, which is moved to X -1
		/// along its segment when it lay further out; the right side is treated the same at
		/// clipRect.Right. Then Y values beyond the vertical bounds are replaced by points on the
		/// bound where the line crosses it.
		/// </summary>
		static private void VerifyPolygon( List<Point> points, RectD clipRect )
		{
			if( points.Count == 0 )
				return;
			for( int i = 1; i < points.Count; i++ )
			{
				if( points[i - 1].X > points[i].X )
					return;
			}

			int iClipMin=0;
			for( ; iClipMin < points.Count; iClipMin++ )
				if( points[iClipMin].X >= 0 )
					break;
			if( iClipMin == points.Count )
			{
				points.Clear();
				return;
			}
			if( iClipMin > 0 )
			{
				if( points[iClipMin-1].X < -1 )
				{
					if( points[iClipMin].X > 0 )
						points[iClipMin-1] = new Point(-1, points[iClipMin-1].Y + (int)( (long)(points[iClipMin].Y - points[iClipMin-1].Y) * (long)(-points[iClipMin-1].X-1) / (points[iClipMin].X - points[iClipMin-1].X) ));
				}
				if( iClipMin > 1 )
					points.RemoveRange(0, iClipMin-1);
			}
			iClipMin = points.Count-1;
			for( ; iClipMin >= 0; iClipMin-- )
				if( points[iClipMin].X < clipRect.Right )
					break;
			if( iClipMin == -1 )
			{
				points.Clear();
				return;
			}
			if( iClipMin < points.Count-1 )
			{
				if( points[iClipMin+1].X > clipRect.Right + 1 )
				{
					if( points[iClipMin].X < clipRect.Right )
						points[iClipMin+1] = new Point((int)clipRect.Right+1, points[iClipMin+1].Y + (int)( (long)(points[iClipMin].Y - points[iClipMin+1].Y) * (clipRect.Right + 1 - points[iClipMin+1].X) / (points[iClipMin].X - points[iClipMin+1].X) ));
				}
				if( iClipMin < points.Count-2 )
					points.RemoveRange(iClipMin+2, points.Count-(iClipMin+2));
			}
			// A lone point is only clamped vertically to one pixel inside the bounds.
			if( points.Count == 1 )
			{
				if( points[0].Y > clipRect.Top + 1 )
					points[0] = new Point(points[0].X, (int)clipRect.Top + 1);
				else if( points[0].Y < clipRect.Bottom - 1 )
					points[0] = new Point(points[0].X, (int)clipRect.Bottom - 1);
			}
			else
			{
				// Each out-of-range point may turn into two boundary points, one where the line
				// enters and one where it leaves, hence the doubled capacity.
				List<Point> res = new List<Point>(points.Count*2);
				iClipMin = 0;
				for( ; iClipMin < points.Count; iClipMin++ )
				{
					// must be in strict order of ascending X
					if( points[iClipMin].Y < clipRect.Bottom - 1 )
					{
						if( iClipMin == 0 )
							res.Add(new Point(points[iClipMin].X, (int)clipRect.Bottom - 1));
						else
						{
							if( points[iClipMin-1].Y >= clipRect.Bottom - 1 )
							{
								// X where the segment from the previous in-range point crosses the
								// bound, by linear interpolation.
								int X = points[iClipMin-1].X + (int)( (clipRect.Bottom - 1 - points[iClipMin-1].Y) * (points[iClipMin].X - points[iClipMin-1].X) / (points[iClipMin].Y - points[iClipMin-1].Y) );
								res.Add(new Point(X, (int)clipRect.Bottom - 1));
							}
						}
						if( iClipMin == points.Count - 1 )
							res.Add(new Point(points[iClipMin].X, (int)clipRect.Bottom - 1));
						else
						{
							if( points[iClipMin+1].Y >= clipRect.Bottom - 1 )
							{
								int X = points[iClipMin].X + (int)( (points[iClipMin].Y - (clipRect.Bottom - 1)) * (points[iClipMin+1].X - points[iClipMin].X) / (points[iClipMin].Y - points[iClipMin+1].Y) );
								res.Add(new Point(X, (int)clipRect.Bottom - 1));
							}
						}
					}
					else if( points[iClipMin].Y > clipRect.Top + 1 )
					{
						if( iClipMin == 0 )
							res.Add(new Point(points[iClipMin].X, (int)clipRect.Top + 1));
						else
						{
							if( points[iClipMin-1].Y <= clipRect.Top + 1 )
							{
								int X = points[iClipMin-1].X + (int)( (clipRect.Top + 1 - points[iClipMin-1].Y) * (points[iClipMin].X - points[iClipMin-1].X) / (points[iClipMin].Y - points[iClipMin-1].Y) );
								res.Add(new Point(X, (int)clipRect.Top + 1));
							}
						}
						if( iClipMin == points.Count - 1 )
							res.Add(new Point(points[iClipMin].X, (int)clipRect.Top + 1));
						else
						{
							if( points[iClipMin+1].Y <= clipRect.Top + 1 )
							{
								int X = points[iClipMin].X + (int)( (points[iClipMin].Y - (clipRect.Top + 1)) * (points[iClipMin+1].X - points[iClipMin].X) / (points[iClipMin].Y - points[iClipMin+1].Y) );
								res.Add(new Point(X, (int)clipRect.Top + 1));
							}
						}
					}
					else
						res.Add(points[iClipMin]);
				}
				points.Clear();
				points.AddRange(res);
			}
		}

		static private void AddPoint( List<Point> Points, int x, int y, RectD clipRect )
		{
			if( Points.Count > 0 )
				if( Points[Points.Count - 1].X == x )
					if( Points[Points.Count - 1].Y == y )
						return;

			Points.Add( new Point(x,  y) );
		}

		public override void Dispose()
		{
			base.Dispose();

			// Unsubscribing releases the handler the DataSource setter added; _dataSource is null
			// afterwards.
			if( _dataSource != null )
				_dataSource.OnDataChanged -= new SignalAbstractEventDelegate(_dataSource_OnDataChanged);
			_dataSource = null;
		}

		/// <summary>
		/// Set when the source's GetGraphData reports failure; DrawGraph then skips the series.
		/// </summary>
		bool _dataUnavailable;
		/// <summary>
		/// Screen samples in ascending ScreenPosX; replaced as a whole, and read only under
		/// lock(this).
		/// </summary>
		protected GraphSampleProb[] _Data = new GraphSampleProb[0];

		private IDataSourceWithProb _dataSource;
		/// <summary>
		/// Starts true so the first UpdateData always fetches.
		/// </summary>
		bool _needUpdate = true;
	}
}
