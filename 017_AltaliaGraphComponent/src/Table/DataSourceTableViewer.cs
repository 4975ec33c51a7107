/*
 * Builds one table from several time-sampled data sources. Each row is a distinct sample time, and
 * samples from different columns at the same time share a row. Row positions are counted in
 * points, not lines: a line that merges samples from k columns takes k consecutive indices, and
 * the total is the sum of every column's point count. GetTimeByRow bisects the time range, using
 * GetTableLineCountBeforeTime to count the points before a time. GetTableData loads a window of
 * samples around a start time for each column, walks it backward and forward with two
 * HolderRelationList merges, and fills a TableScreenData. Both public methods hold a monitor on
 * the lock object for their whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Altalia.Common;
using Altalia.Signals;

namespace Altalia.GraphComponent.Table
{
	public class DataSourceTableViewer : IDataSourceTableViewer
	{
		/// <summary>
		/// Monitor target for both public methods; it falls back to the viewer itself when null, so
		/// only a passed-in object serializes these calls with other code locking it.
		/// </summary>
		private readonly object _lockObject;
		/// <summary>
		/// Cell text used wherever a value is NaN, handed to both merge walkers.
		/// </summary>
		private readonly string _noDataString;

		public DataSourceTableViewer(object lockObject, string noDataString)
		{
			_lockObject = lockObject ?? this;
			_noDataString = noDataString;
		}

		/// <summary>
		/// Counts points lying before the latest sample time at or before time (beforeItemsCnt) and
		/// points exactly at that time (equalItemsCnt). Example: with A at times 1,2,3 and B at
		/// 2,4, and lookups of 1 and 0 for time 2, A sets prevTime=2 and before=1, then B adds one
		/// equal point, giving before=1, equal=2. Index 0 is time 1 and indices 1-2 are time 2.
		/// </summary>
		private static bool GetTableLineCountBeforeTime(ref double time, List<IDataSourceTable> signals, AbortFlag asyncAbort,
			out long beforeItemsCnt, out long equalItemsCnt)
		{
			beforeItemsCnt = 0;
			equalItemsCnt = 0;
			// Latest sample time seen so far across the columns processed; columns are visited in
			// list order, and a later, larger time folds the earlier equal group into
			// beforeItemsCnt.
			var prevTime = double.MinValue;
			foreach (var sig in signals)
			{
				try
				{
					var i = sig.FindPointByX(time);
					if (asyncAbort.Aborted)
						return false;
					if (i < sig.PointsCnt && sig.GetPointTime(i, false) == time)
					{
						if (prevTime == time)
							++equalItemsCnt;
						else
						{
							prevTime = time;
							beforeItemsCnt += equalItemsCnt;
							equalItemsCnt = 1;
						}
					}
					else if (i > 0)
					{
						// The point just before index i is the closest sample at or before time
						// for this column, so it moves from the before count into the equal group
						// when its time matches or beats prevTime.
						var ct = sig.GetPointTime(i - 1, false);
						if (ct == prevTime)
						{
							--beforeItemsCnt;
							++equalItemsCnt;
						}
						else if (ct > prevTime)
						{
							--beforeItemsCnt;
							prevTime = ct;
							beforeItemsCnt += equalItemsCnt;
							equalItemsCnt = 1;
						}
					}

					// Points 0..i-1 of this column count as before; the decrements above already
					// moved point i-1 out when it joined the equal group.
					beforeItemsCnt += i;
				}
				catch
				{
					// ignore
				}
			}
			// Time is snapped to the latest sample time found, or double.MinValue when no column
			// has a point at or before it; a column that throws contributes nothing.
			time = prevTime;
			return true;
		}

		/// <summary>
		/// Returns the time of the line covering point index rowIndex, or 0 on abort, with no data
		/// or no range, or when a count fails.
		/// </summary>
		public virtual double GetTimeByRow(long rowIndex, List<ColumnConfig> columns, AbortFlag asyncAbort)
		{
			var minTime = double.MaxValue;
			var maxTime = double.MinValue;
			var signals = new List<IDataSourceTable>(columns.Count);
			using var mon = new MonitorLock(_lockObject);
			if (asyncAbort.Aborted)
				return 0;
			long pointsTotal = 0;
			foreach (var a in columns)
			{
				if (a.DataSource != null)
				{
					// Each data source must also implement IDataSourceSimple for the cast below;
					// columns without a range still add their points.
					signals.Add(a.DataSource);
					((IDataSourceSimple)a.DataSource).GetDataRange(out var r1, out var r2);
					if (r1 != null)
					{
						minTime = Math.Min(r1.Left, minTime);
						maxTime = Math.Max(r1.Right, maxTime);
					}

					pointsTotal += a.DataSource.PointsCnt;
				}

				if (asyncAbort.Aborted)
					return 0;
			}

			if (signals.Count == 0 || minTime == double.MaxValue || maxTime == double.MinValue)
				return 0;

			// Any index at or past the last point maps to the end of the range.
			if (rowIndex >= pointsTotal)
				return maxTime;
			if (rowIndex >= pointsTotal - 1)
				return maxTime;

			// The last time group is checked first, so indices inside it return without bisection.
			var minCnt = maxTime;
			if (!GetTableLineCountBeforeTime(ref minCnt, signals, asyncAbort, out var b, out var c))
				return 0;
			if (asyncAbort.Aborted)
				return 0;
			if (b <= rowIndex && b + c > rowIndex)
				return minCnt;
			while (true)
			{
				// Bisects on the midpoint of the current range; the count call snaps d down to a
				// real sample time.
				var middle = (minTime + maxTime) / 2;
				var d = middle;
				if (!GetTableLineCountBeforeTime(ref d, signals, asyncAbort, out var v, out var count))
					return 0;
				if (asyncAbort.Aborted)
					return 0;
				if (v <= rowIndex && rowIndex < v + count)
					return d;
				// No points at or before the midpoint leaves nothing to narrow on, so 0 is
				// returned.
				if (count <= 0)
					return 0;
				// The upper bound shrinks to the snapped time d, while the lower bound moves to
				// the unsnapped midpoint, because d itself is at or below that midpoint.
				if (rowIndex < v)
					maxTime = d;
				else
					minTime = middle;
			}
		}

		/// <summary>
		/// Produces about itemsBefore lines before startTime and itemsAfter lines from it on. If
		/// one side reaches the data edge, its shortfall is moved to the other side.
		/// startTimeItemIndex gets the position of the first line at or after startTime. Returns
		/// false on abort or a failed read.
		/// </summary>
		public virtual bool GetTableData(double startTime, int itemsBefore, int itemsAfter, List<ColumnConfig> columns,
			AbortFlag asyncAbort, out int startTimeItemIndex, out TableScreenData data)
		{
			startTimeItemIndex = 0;
			using var mon = new MonitorLock(_lockObject);
			long totalPoints = 0;
			var helpers = new List<SignalHelper>(columns.Count);
			foreach (var cc in columns)
			{
				// A column without a data source becomes a time column showing each line's time.
				if (cc.DataSource == null)
					helpers.Add(null);
				else
				{
					SignalHelper helperTmp = new()
					{
						Signal = cc.DataSource
					};
					helpers.Add(helperTmp);
					totalPoints += cc.DataSource.PointsCnt;
				}
			}

			data = new TableScreenData(totalPoints, columns.Count);
			if (totalPoints == 0)
				return true;
			if (asyncAbort.Aborted)
				return false;

			// forwardHelper walks forward (direction 1) over the After arrays, and backwardHelper
			// walks backward over the Before arrays.
			var forwardHelper = new HolderRelationList(1, _noDataString);
			var backwardHelper = new HolderRelationList(-1, _noDataString);

			long signalItemCnt = 0;
			for (var j = 0; j < columns.Count; j++)
			{
				if (helpers[j] == null)
				{
					forwardHelper.AddTimeColumn(columns[j].Format);
					backwardHelper.AddTimeColumn(columns[j].Format);
					continue;
				}

				helpers[j].CurIndex = helpers[j].Signal.FindPointByX(startTime);
				if (asyncAbort.Aborted)
					return false;
				// The sum of the per-column indices is the point index of startTime, the starting
				// line index for both walks.
				signalItemCnt += helpers[j].CurIndex;
				// Near the data start, everything from 0 through CurIndex is read instead of a
				// full window of itemsBefore+2.
				if (helpers[j].CurIndex < itemsBefore + 1)
				{
					if (!helpers[j].Signal.GetTableData(0, (int)helpers[j].CurIndex + 1, ref helpers[j].Before.Data))
						return false;
					// When startTime lies past the last point, CurIndex has no sample, so a NaN
					// sentinel takes its slot.
					if (helpers[j].CurIndex + 1 > helpers[j].Signal.PointsCnt)
					{
						var i = helpers[j].BeforeData.Length;
						Array.Resize(ref helpers[j].Before.Data, i + 1);
						helpers[j].BeforeData[i] = new DataSample(double.MaxValue, float.NaN);
					}
				}
				else
				{
					if (!helpers[j].Signal.GetTableData(helpers[j].CurIndex - itemsBefore - 1, itemsBefore + 2, ref helpers[j].Before.Data))
						return false;
					if (helpers[j].CurIndex + 1 > helpers[j].Signal.PointsCnt)
					{
						var i = helpers[j].BeforeData.Length;
						Array.Resize(ref helpers[j].Before.Data, i + 1);
						helpers[j].BeforeData[i] = new DataSample(double.MaxValue, float.NaN);
					}
				}

				if (asyncAbort.Aborted)
					return false;

				// The After window starts one point before CurIndex, so After[0] seeds the held
				// previous value and the walk begins at CurIndex.
				if (helpers[j].CurIndex > 0)
				{
					if (!helpers[j].Signal.GetTableData(helpers[j].CurIndex - 1, itemsAfter + 2, ref helpers[j].After.Data))
						return false;
				}
				else
				{
					if (!helpers[j].Signal.GetTableData(helpers[j].CurIndex, itemsAfter + 1, ref helpers[j].After.Data))
						return false;
					// At CurIndex 0 there is no earlier point, so a NaN sentinel is prepended as
					// the seed.
					var dt = new DataSample[helpers[j].AfterData.Length + 1];
					dt[0] = new DataSample(double.MinValue, float.NaN);
					Array.Copy(helpers[j].AfterData, 0, dt, 1, helpers[j].AfterData.Length);
					helpers[j].After.Data = dt;
				}

				if (asyncAbort.Aborted)
					return false;

				// After reversal, Before[0] is the point at CurIndex and later entries go back in
				// time. Both arrays then share the layout of a seed at 0 and a walk from 1, so the
				// line at CurIndex belongs to the forward side.
				Array.Reverse(helpers[j].BeforeData);
				// error flag
				if (!helpers[j].UpdateErrFlagArray(columns[j].SubDataSource))
					return false;

				// Interpolation.None makes cells between a column's own samples NaN instead of
				// holding a value.
				forwardHelper.AddColumn(helpers[j].After, helpers[j].AfterDataErrFlag, columns[j].Format,
					columns[j].InterpolationType == ColumnConfig.Interpolation.None);
				backwardHelper.AddColumn(helpers[j].Before, helpers[j].BeforeDataErrFlag, columns[j].Format,
					columns[j].InterpolationType == ColumnConfig.Interpolation.None);
			}

			backwardHelper.FinalizeInit();
			forwardHelper.FinalizeInit();
			var linesAfter = new List<TableScreenData.TextLine>(itemsAfter);
			var linesBefore = new List<TableScreenData.TextLine>(itemsBefore);

			var totalCnt = signalItemCnt;

			var beforeOk = false;
			// Each line consumes at least one point and a full window has itemsBefore+1 walkable
			// points. So the walk stops early only when every column's window ended at the data
			// start.
			for (var j2 = 0; j2 < itemsBefore; j2++)
			{
				if (!backwardHelper.StoreNextPoint(totalCnt, out var li))
				{
					beforeOk = true;
					break;
				}

				totalCnt = li.lineIndex;
				linesBefore.Add(li);
			}

			if (beforeOk)
			{
				// добираем не хватающее до нужного количества(так как при первом проходе могут быть одинаковые значения)
				var di = itemsBefore - linesBefore.Count;
				for (var j3 = 0; j3 < columns.Count; j3++)
				{
					if (helpers[j3] == null)
						continue;
					// A shorter After array already reached the data end and needs no more points.
					if (helpers[j3].AfterData.Length < itemsAfter + 2) continue;
					DataSample[] cx = null;
					// After[0] sits at CurIndex-1, so CurIndex + Length - 1 is the first index
					// past the array's last entry.
					if (!helpers[j3].Signal.GetTableData(helpers[j3].CurIndex + helpers[j3].AfterData.Length - 1, di, ref cx))
						return false;
					if (asyncAbort.Aborted)
						return false;
					if (cx.Length != 0)
					{
						var dj = helpers[j3].AfterData.Length;
						// Resizing through the holder's field replaces the array inside the
						// ArrayHolder, so the HolderSignalTransfer built earlier walks the longer
						// array.
						Array.Resize(ref helpers[j3].After.Data, dj + cx.Length);
						Array.Copy(cx, 0, helpers[j3].AfterData, dj, cx.Length);
					}

					if (!helpers[j3].UpdateErrFlagArray(columns[j3].SubDataSource))
						return false;
				}

				// The forward walk now also produces the lines the backward side could not.
				itemsAfter += di;
			}

			var totalCnt2 = signalItemCnt;
			var afterOk = false;
			for (var k = 0; k < itemsAfter; k++)
			{
				if (!forwardHelper.StoreNextPoint(totalCnt2, out var lj))
				{
					afterOk = true;
					break;
				}

				// The next forward line starts after all points this line consumed.
				totalCnt2 = lj.lineIndex + lj.curLineWeight;
				linesAfter.Add(lj);
			}

			// The end was reached but not the start, so the shortfall is taken from older points.
			if (afterOk && !beforeOk)
			{
				var count = itemsAfter - linesAfter.Count;
				for (var l = 0; l < columns.Count; l++)
				{
					if (helpers[l] == null)
						continue;
					// A Before array shorter than a full window already reached the data start.
					if (helpers[l].BeforeData.Length < itemsBefore + 2) continue;

					DataSample[] cx2 = null;
					// Before's last entry is point CurIndex - Length + 1, so the count points just
					// older than it are read, clipped at index 0.
					if (helpers[l].CurIndex - helpers[l].BeforeData.Length + 1 - count < 0)
					{
						if (!helpers[l].Signal.GetTableData(0, (int)(helpers[l].CurIndex - helpers[l].BeforeData.Length + 1), ref cx2))
							return false;
					}
					else if (!helpers[l].Signal.GetTableData(helpers[l].CurIndex - helpers[l].BeforeData.Length + 1 - count, count, ref cx2))
						return false;
					if (asyncAbort.Aborted)
						return false;
					// Reversed to match Before's newest-first order before appending.
					Array.Reverse(cx2);
					if (cx2.Length != 0)
					{
						var i2 = helpers[l].BeforeData.Length;
						Array.Resize(ref helpers[l].Before.Data, i2 + cx2.Length);
						Array.Copy(cx2, 0, helpers[l].BeforeData, i2, cx2.Length);
					}

					if (!helpers[l].UpdateErrFlagArray(columns[l].SubDataSource))
						return false;
				}

				// Continues the backward walk from the line where it stopped, using the extended
				// arrays.
				for (var m = itemsBefore; m < itemsBefore + count; m++)
				{
					if (!backwardHelper.StoreNextPoint(totalCnt, out var lk))
					{
						beforeOk = true;
						break;
					}

					totalCnt = lk.lineIndex;
					linesBefore.Add(lk);
				}
			}

			// Before lines come first in the output, so their count is the start line's position.
			startTimeItemIndex = linesBefore.Count;
			// Jump info is recorded only for a side whose walk stopped inside loaded data rather
			// than at the data edge.
			if (!beforeOk)
				data.AddJumpInfo(backwardHelper.StoreJumpInfo(), -1);
			if (!afterOk)
				data.AddJumpInfo(forwardHelper.StoreJumpInfo(), 1);
			// Restores chronological order before the forward lines are appended.
			linesBefore.Reverse();
			linesBefore.AddRange(linesAfter);
			data.AddData(linesBefore);
			return true;
		}

		/// <summary>
		/// Shared box around a sample array so Array.Resize by ref updates every holder user at
		/// once.
		/// </summary>
		private class ArrayHolder
		{
			public DataSample[] Data;

			public ArrayHolder(DataSample[] data)
			{
				Data = data;
			}

			public int Length => Data?.Length ?? 0;
		}

		/// <summary>
		/// Cursor over one column's window in one direction; Data[0] is only the seed for the held
		/// value and flag.
		/// </summary>
		private class HolderSignalTransfer
		{
			private readonly bool _separatePointRel;

			private int _curIndex;
			private readonly ArrayHolder _inputData;
			private readonly List<bool> _errFlags;
			private float _prevValue;
			private bool _prevErrFlag;
			private readonly int _direction;

			public HolderSignalTransfer(ArrayHolder input, List<bool> errFlags, bool separatePointRel, int direction)
			{
				_direction = direction;
				_inputData = input;
				_errFlags = errFlags;
				_separatePointRel = separatePointRel;
				_curIndex = 1;
				if (_inputData.Length > 0)
				{
					_prevValue = _inputData.Data[0].Value;
					_prevErrFlag = errFlags[0];
				}
				else
				{
					_prevValue = float.NaN;
					_prevErrFlag = false;
				}
			}

			/// <summary>
			/// An exhausted column reports infinity of the walk's sign, so it never wins the
			/// nearest-time choice.
			/// </summary>
			public double GetNextTime()
			{
				if (_curIndex >= _inputData.Length)
					return _direction == 1 ? double.PositiveInfinity : double.NegativeInfinity;
				return _inputData.Data[_curIndex].Time;
			}

			/// <summary>
			/// Returns true only when the column has a sample at exactly time, which it consumes.
			/// Otherwise it fills the cell without advancing.
			/// </summary>
			public bool StorePoint(double time, out float fVal, out bool errorFlag)
			{
				var myPoints = _inputData.Data;
				errorFlag = false;
				if (_curIndex >= myPoints.Length)
				{
					fVal = float.NaN;
					return false;
				}

				// время одинаковое - все ok
				if (myPoints[_curIndex].Time == time)
				{
					_prevValue = myPoints[_curIndex].Value;
					fVal = _prevValue;
					_prevErrFlag = _errFlags[_curIndex];
					errorFlag = _prevErrFlag;
					_curIndex++;
					return true;
				}

				// времена не равны
				// отдельная точка
				if (_separatePointRel)
					fVal = float.NaN;
				// смотрим направление
				else if (_direction == 1)
				{
					// do not copy previous value if current point has no value
					if (float.IsNaN(myPoints[_curIndex].Value))
						fVal = float.NaN;
					else
					{
						// Forward: the held value comes from the older sample, unless the next
						// sample is NaN.
						fVal = _prevValue;
						errorFlag = _prevErrFlag;
					}
				}
				else
				{
					// do not copy previous value if previous point has no value
					if (float.IsNaN(_prevValue))
						fVal = float.NaN;
					else
					{
						// Backward: _curIndex points at the next older sample, so both directions
						// show the latest sample before the row time and blank it when the sample
						// after it is NaN.
						fVal = myPoints[_curIndex].Value;
						errorFlag = _errFlags[_curIndex];
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Merges all columns of one direction line by line, taking the nearest next time among
		/// them.
		/// </summary>
		private class HolderRelationList
		{
			private readonly List<HolderSignalTransfer> _signals = new(100);
			private readonly List<ValueFormater> _formats = new(100);

			private readonly int _direction;
			private bool _inited;
			private readonly string _noDataString;

			public HolderRelationList(int direction, string noDataString)
			{
				_direction = direction;
				_noDataString = noDataString;
			}

			public void AddColumn(ArrayHolder inputData, List<bool> inputErrFlags, ValueFormater dataFormat, bool separatePointRel)
			{
				_signals.Add(new HolderSignalTransfer(inputData, inputErrFlags, separatePointRel, _direction));
				_formats.Add(dataFormat);
			}

			public void AddTimeColumn(ValueFormater dataFormat)
			{
				_signals.Add(null);
				_formats.Add(dataFormat);
			}

			public void FinalizeInit()
			{
				_inited = true;
			}

			/// <summary>
			/// Backward picks the largest next time and forward the smallest; time columns are
			/// skipped.
			/// </summary>
			private double GetNearestTime()
			{
				if (_direction == -1)
				{
					var maxDbl = double.NegativeInfinity;
					foreach (var a in _signals)
					{
						if (a == null)
							continue;
						var next = a.GetNextTime();
						if (maxDbl < next)
							maxDbl = next;
					}

					return maxDbl;
				}

				var minDbl = double.PositiveInfinity;
				foreach (var b in _signals)
				{
					if (b == null)
						continue;
					var next = b.GetNextTime();
					if (minDbl > next)
						minDbl = next;
				}

				return minDbl;
			}

			public bool StoreNextPoint(long pointIndex, out TableScreenData.TextLine line)
			{
				line = new TableScreenData.TextLine();
				// Infinity means every column's window is exhausted.
				var time = GetNearestTime();
				if (double.IsInfinity(time) || double.IsNaN(time))
					return false;

				line.curLineWeight = 0;
				line.time = time;
				line.cells = new List<TableScreenData.TextLine.CellInfo>(_signals.Count);
				var hasSomeData = false;
				for (var i = 0; i < _signals.Count; ++i)
				{
					TableScreenData.TextLine.CellInfo ti = new()
					{
						style = TableScreenData.CellStyle.Default
					};

					if (_signals[i] == null)
					{
						ti.value = time;
						ti.text = _formats[i].ValueToString(time);
					}
					else
					{
						var val = _signals[i].StorePoint(time, out var i2, out var errFlag);
						// Line weight counts the columns whose sample was consumed, that is, the
						// points this line covers.
						if (val)
							line.curLineWeight++;
						if (float.IsNaN(i2))
						{
							ti.value = double.NaN;
							ti.text = _noDataString;
						}
						else
						{
							hasSomeData = true;
							ti.value = i2;
							ti.text = _formats[i].ValueToString(i2);
							if (errFlag)
								ti.style = TableScreenData.CellStyle.Error;
						}
					}

					line.cells.Add(ti);
				}

				// A line where every data cell is NaN has its data cells grayed.
				if (!hasSomeData)
				{
					for (var i3 = 0; i3 < _signals.Count; ++i3)
					{
						if (_signals[i3] == null)
							continue;
						line.cells[i3].style = TableScreenData.CellStyle.Grayed;
					}
				}

				if (_direction < 0)
					// ReSharper disable once ArrangeRedundantParentheses
					line.lineIndex = (pointIndex - line.curLineWeight);
				else
					line.lineIndex = pointIndex;
				return true;
			}

			/// <summary>
			/// For each column, records the next time beyond the walked lines with its value and
			/// flag; the StorePoint call consumes that sample. Time columns and exhausted columns
			/// get null.
			/// </summary>
			public List<TableScreenData.JumpInfo> StoreJumpInfo()
			{
				var list2 = new List<TableScreenData.JumpInfo>(_signals.Count);
				for (var i4 = 0; i4 < _signals.Count; ++i4)
				{
					if (_signals[i4] == null)
						list2.Add(null);
					else
					{
						var nextTime = _signals[i4].GetNextTime();
						if (double.IsInfinity(nextTime))
							list2.Add(null);
						else
						{
							_signals[i4].StorePoint(nextTime, out var i2, out var errFlag);
							list2.Add(new TableScreenData.JumpInfo(nextTime, i2, errFlag));
						}
					}
				}

				return list2;
			}
		}

		private class SignalHelper
		{
			public readonly ArrayHolder Before = new(null);
			public readonly ArrayHolder After = new(null);
			public DataSample[] BeforeData => Before.Data;
			public DataSample[] AfterData => After.Data;
			public List<bool> BeforeDataErrFlag;
			public List<bool> AfterDataErrFlag;
			public long CurIndex;
			public IDataSourceTable Signal;

			/// <summary>
			/// Extends both flag lists only for entries past their current counts, so it can be
			/// called again after the arrays grow. A sample is flagged when subSource has a sample
			/// at exactly its time with a non-NaN value; a null subSource flags nothing.
			/// </summary>
			public bool UpdateErrFlagArray(IDataSourceTable subSource)
			{
				if (BeforeDataErrFlag == null)
					BeforeDataErrFlag = new List<bool>(BeforeData.Length);
				if (AfterDataErrFlag == null)
					AfterDataErrFlag = new List<bool>(AfterData.Length);
				if (subSource == null)
				{
					BeforeDataErrFlag.AddRange(new bool[BeforeData.Length - BeforeDataErrFlag.Count]);
					AfterDataErrFlag.AddRange(new bool[AfterData.Length - AfterDataErrFlag.Count]);
					return true;
				}

				if (AfterDataErrFlag.Count < AfterData.Length)
				{
					var i = AfterDataErrFlag.Count;
					while (i < AfterData.Length)
					{
						// Leading entries with an infinite value get false without a lookup.
						if (!double.IsInfinity(AfterData[i].Value))
							break;
						AfterDataErrFlag.Add(false);
						++i;
					}

					if (i < AfterData.Length)
					{
						var time1 = AfterData[i].Time;
						// Sub-source samples are read from the first remaining time, enough to
						// cover the remaining entries.
						var pos = subSource.FindPointByX(time1);
						DataSample[] sub = null;
						if (!subSource.GetTableData(pos, AfterData.Length - AfterDataErrFlag.Count, ref sub))
							return false;
						var j = 0;
						for (; i < AfterData.Length; ++i)
						{
							// Both sequences ascend in time, so a single forward merge pairs them.
							while (j < sub.Length && sub[j].Time < AfterData[i].Time)
								++j;

							// Once the sub-source samples run out, every remaining entry is
							// unflagged.
							if (j >= sub.Length)
							{
								AfterDataErrFlag.AddRange(new bool[AfterData.Length - AfterDataErrFlag.Count]);
								break;
							}

							if (sub[j].Time > AfterData[i].Time)
								AfterDataErrFlag.Add(false);
							else
								AfterDataErrFlag.Add(!float.IsNaN(sub[j].Value));
						}
					}
				}

				// Before runs newest-first, so infinite values at its old end are collected
				// separately and appended last.
				if (BeforeDataErrFlag.Count < BeforeData.Length)
				{
					var lstPost = new List<bool>();
					var i2 = BeforeData.Length - 1;
					while (i2 >= BeforeDataErrFlag.Count)
					{
						if (!double.IsInfinity(BeforeData[i2].Value))
							break;
						lstPost.Add(false);
						--i2;
					}

					// Some non-infinite entries remain between the already-flagged part and
					// lstPost.
					if (i2 != BeforeDataErrFlag.Count - 1)
					{
						var time1 = BeforeData[i2].Time;
						var pos = subSource.FindPointByX(time1);
						DataSample[] sub = null;
						if (!subSource.GetTableData(pos, BeforeData.Length - BeforeDataErrFlag.Count - lstPost.Count, ref sub))
							return false;
						// Sub-source samples ascend while Before descends, so the merge walks them
						// from their end.
						var j2 = sub.Length - 1;
						for (i2 = BeforeDataErrFlag.Count; i2 < BeforeData.Length; ++i2)
						{
							while (j2 >= 0 && sub[j2].Time > BeforeData[i2].Time)
								--j2;

							if (j2 < 0)
							{
								BeforeDataErrFlag.AddRange(new bool[BeforeData.Length - BeforeDataErrFlag.Count - lstPost.Count]);
								break;
							}

							if (sub[j2].Time < BeforeData[i2].Time)
								BeforeDataErrFlag.Add(false);
							else
								BeforeDataErrFlag.Add(!float.IsNaN(sub[j2].Value));
						}
					}

					BeforeDataErrFlag.AddRange(lstPost);
				}

				return true;
			}
		}
	}
}
