/*
 * Edits a time-sorted table whose rows are time points and whose columns are signals, and keeps a
 * hidden marker signal holding the times of rows that have no value in any column. The table
 * queries temporarily append the marker column to the caller's column list so the base viewer
 * counts those rows, then take it out again. The edit methods change the editable column signals
 * and the marker signal together, so that a row neither vanishes when its last value goes nor
 * keeps a stale marker when a value arrives. When UndoStack is set, each edit is wrapped in one
 * StartStep/EndStep pair.
 */
using Altalia.Common;
using Altalia.GraphComponent.Signals;
using Altalia.GraphComponent.Table;
using Altalia.Signals;
using System.Collections.Generic;
using System.Globalization;

namespace Altalia.GraphComponent.Editor
{
    /// <summary>
    /// Class for inserting and deleting lines from data source.
    /// There is special line "_columnEmptyPoints" containing time points, where other columns have no value.
    /// </summary>
    internal class DataSourceTableEditor : DataSourceTableViewer
    {
        /// <summary> Colum with special data, terminating times without any value </summary>
        private readonly ColumnConfig _columnEmptyPoints; 
       
        /// <summary> Control times, when other columns doesn't contain value - saved as points time </summary>
        public readonly SignalSimpleSorted SignalForEmptyPoints = new SignalSimpleSorted();

        /// <summary>  !=null -> using Undo/Redo </summary>
        internal Undo.UndoStack UndoStack;
     

        /// <summary>
        /// Subscribes to the marker signal so that its changes are passed on through this class's
        /// own OnDataChanged event. The marker column formats its values with the current culture's
        /// decimal separator.
        /// </summary>
        public DataSourceTableEditor() : base(null, "")
        {
            SignalForEmptyPoints.OnDataChanged += new SignalAbstractEventDelegate(_signalEmptyPoints_OnDataChanged);

            string sepDec = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            ValueFormater formater = new SimpleFormater("##0.0", sepDec);
            // Init signal with empty points 
            _columnEmptyPoints = new ColumnConfig(SignalForEmptyPoints, "<internal>", "", "", formater, 
                                                                        isPersistent: true, true, ColumnConfig.Interpolation.None);
        }

        /// <summary>
        /// Returns the time of a row, counting marker rows as well as rows with column data.
        /// </summary>
        public override double GetTimeByRow(long rowIndex, List<ColumnConfig> columns, AbortFlag asyncAbort)
        {
            // The bound is the sum of all columns' point counts plus the marker points.
            long allRows = SignalForEmptyPoints.PointsCnt;
            foreach (ColumnConfig col in columns)
            {
                if (col.DataSource != null)
                {
                    allRows += col.DataSource.PointsCnt;
                }
            }

            // Any index at or past that sum returns double.MaxValue at once, without calling the
            // base; SetPointValue treats that time as the end row.
            if (rowIndex >= allRows)
            {
                return double.MaxValue;
            }

            // The marker column is appended for the base call and removed by position afterwards,
            // so the caller's list comes back unchanged.
            columns.Add(_columnEmptyPoints);
            double pt = base.GetTimeByRow(rowIndex, columns, asyncAbort);
            columns.RemoveAt(columns.Count - 1);
            return pt;
        }

        /// <summary>
        /// Fills screen data with the marker column included, then strips it and adjusts the rows
        /// so that the table ends in an editable blank line.
        /// </summary>
        public override bool GetTableData(double startTime, int itemsBefore, int itemsAfter, List<ColumnConfig> columns,
                                          AbortFlag asyncAbort, out int startTimeItemIndex, out TableScreenData data)
        {
            // The marker column's index is taken before adding it, so the same index removes it
            // from both the list and the result data.
            int ownColumnIndex = columns.Count;
            columns.Add(_columnEmptyPoints);
            bool bRes = base.GetTableData(startTime, itemsBefore, itemsAfter, columns, asyncAbort, out startTimeItemIndex, out data);

            // On abort the column list is still restored, but the data is not touched further.
            if (asyncAbort.Aborted)
            {
                columns.RemoveAt(ownColumnIndex);
                return false;
            }
            columns.RemoveAt(ownColumnIndex);
            data.RemoveColumn(ownColumnIndex);

            // Empty rows are processed in a special way - result format is different, no data (only marker) 
            double dummy;
            // When the data reports a jump after the first line, the row count just grows by one
            // and no blank line is added.
            if (data.GetJumpInfo(1, out dummy)) // after jump (not only empty rows, en exepction when different number of points in columns)
            {
                data.RowsCount += 1;
            }
            else
            {
                bool bAddEmptyLine = false;     // instead of first row (pointing to next)
                bool bremoveFirstLine = false;  // result is: itemsBefore + itemsAfter +1 -> remove first line
                // A full window (itemsBefore + itemsAfter lines) only gets a blank line when the
                // start item sits past itemsBefore; e.g. with 5 before and 10 after, 15 cached
                // lines and start index 6, a blank line is appended (16 lines), then the first is
                // dropped (15) and the start index becomes 5.
                if (data.CachedLinesCnt == itemsBefore + itemsAfter)
                {
                    if (startTimeItemIndex > itemsBefore)
                    {
                        bAddEmptyLine = true;
                        bremoveFirstLine = true;    // first we must do "addEmptyLine"
                    }
                }
                else if (data.CachedLinesCnt < itemsBefore + itemsAfter)
                {
                    bAddEmptyLine = true;
                }

                // A single line with all cells empty is already the blank end line produced for a
                // past-the-end time, so no second one is added.
                if (bAddEmptyLine && data.CachedLinesCnt == 1 && data.RowsCount == 1) // empty line at the end (from GetTimeByRow)
                {
                    bool bLineEmpty = true;
                    foreach (TableScreenData.TextLine.CellInfo cell in data.GetLineInfo(0).cells)
                    {
                        if (!string.IsNullOrEmpty(cell.text))
                        {
                            bLineEmpty = false;
                            break;
                        }
                    }
                    if (bLineEmpty)
                    {
                        bAddEmptyLine = false;
                    }
                }
                else if (!bAddEmptyLine)
                {
                    data.RowsCount += 1;
                }

                if (bAddEmptyLine)
                {
                    data.InsertEmptyLine(data.CachedLinesCnt, columns);
                }
                if (bremoveFirstLine)
                {
                    startTimeItemIndex = startTimeItemIndex - 1;
                    data.RemoveFirstRow(columns);
                }
            }

            return bRes;
        }

        /// <summary> Set new time. Fail when value exist at new_time -> returns false </summary>
        public bool SetPointTime(double cur_time, double new_time, List<ColumnConfig> columns, bool bOverwriteSameTimePoints)
        {
            // A NaN target time deletes the whole row.
            if (double.IsNaN(new_time)) // remove?
            {
                RemoveLine(cur_time, columns);
                return true;
            }

            long NrPointSignal = 0;
            foreach (ColumnConfig col in columns)
            {
                if (col.DataSource != null)
                {
                    SignalSimpleSorted? signal = GetColumnSignalForEdit(col);
                    if (signal != null)
                    {
                        // NrPointSignal counts, over the editable columns, the points found at the
                        // old time and at the new time.
                        bool b_old = signal.TryGetPointValue(cur_time, out float ov);
                        bool b_new = signal.TryGetPointValue(new_time, out float nv);
                        if (b_old)
                        {
                            NrPointSignal += 1;
                        }
                        if (b_new)
                        {
                            NrPointSignal += 1;
                        }
                        // Equal values at both times are no conflict; e.g. 1.0 at t=2 moved onto
                        // 1.0 at t=3 passes, but 1.0 onto 2.0 returns false unless overwriting is
                        // allowed.
                        if (!bOverwriteSameTimePoints && b_old && b_new && ov != nv)
                        {
                            return false;
                        }
                    }
                }
            }
            if (UndoStack != null)
            {
                UndoStack.StartStep();
            }

            // Any marker at the old time goes whatever branch follows.
            SignalForEmptyPoints.RemoveSample(cur_time, UndoStack);  // remove old time
            // With no column value at either time the row is empty, so only a marker is placed at
            // the new time; its value is one more than the marker count.
            if (NrPointSignal == 0)  // insert new time
            {
                SignalForEmptyPoints.InsertPoint(new DataSample(new_time, SignalForEmptyPoints.PointsCnt + 1), UndoStack);
            }
            else
            {
                // Otherwise the moved row will hold data, so a marker at the target time is
                // dropped and each editable column moves its point.
                SignalForEmptyPoints.RemoveSample(new_time, UndoStack);  // remove destination time
                foreach (ColumnConfig col in columns)
                {
                    if (col.DataSource != null)
                    {
                        SignalSimpleSorted? signal = GetColumnSignalForEdit(col);
                        signal?.MovePoint(cur_time, new_time, UndoStack);
                    }
                }
            }

            if (UndoStack != null)
            {
                UndoStack.EndStep();
            }
            return true;
        }

        /// <summary> Set new Y value </summary>
        public void SetPointValue(double time, List<ColumnConfig> columns, int sigIndex, float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                // The end row (double.MaxValue) has nothing to delete.
                if (time != double.MaxValue)
                {
                    RemovePointValue(time, columns, sigIndex);
                }
                return;
            }
            // A finite value on the end row is ignored.
            if (time == double.MaxValue)
            {
                return; // end of time
            }

            // Columns whose source is not a SignalSimpleSorted are read-only and silently skipped.
            SignalSimpleSorted? signal = GetColumnSignalForEdit(columns[sigIndex]);
            if (signal == null)
            {
                return;
            }

            if (UndoStack != null) 
            { 
                UndoStack.StartStep(); 
            }
            signal.InsertPoint(new DataSample(time, value), UndoStack);

            // The row now holds a value, so its marker is removed in the same undo step.
            SignalForEmptyPoints.RemoveSample(time, UndoStack);

            if (UndoStack != null) 
            { 
                UndoStack.EndStep();
            }
        }
       
        /// <summary> Get signal data - if null, column can't be edited </summary>
        private static SignalSimpleSorted? GetColumnSignalForEdit(ColumnConfig columnConfig)
        {
            if (columnConfig.DataSource == null)
            {
                return null;
            }
            // Can use only simple sorted signal!
            SignalSimpleSorted? signalEdit = columnConfig.DataSource as SignalSimpleSorted;
            return signalEdit;
        }

        /// <summary>  Remove values, or place empty marker if no other value to edit </summary>
        public void RemovePointValue(double time, List<ColumnConfig> columns, int index)
        {
            SignalSimpleSorted? signal = columns[index].DataSource as SignalSimpleSorted;
            if (signal == null)
            {
                return;
            }

            if (UndoStack != null) 
            { 
                UndoStack.StartStep(); 
            }
            signal.RemoveSample(time, UndoStack);
          
            // Every column with a source is checked here, read-only ones too, for a point at
            // exactly this time: the index from FindPointByX must be in range and its time must
            // equal the requested one.
            bool bHasValue = false;
            foreach (ColumnConfig col in columns)
            {
                if (col.DataSource != null)
                {
                    long index1 = col.DataSource.FindPointByX(time);
                    if (index1 >= 0 && index1 < col.DataSource.PointsCnt)
                    {
                        if (col.DataSource.GetPointTime(index1, false) == time)
                        {
                            bHasValue = true;
                            break;
                        }
                    }
                }
            }
            // place empty marker
            if (!bHasValue)
            {
                SignalForEmptyPoints.InsertPoint(new DataSample(time, SignalForEmptyPoints.PointsCnt + 1), UndoStack);
            }

            if (UndoStack != null) 
            { 
                UndoStack.EndStep();
            }
        }

        /// <summary> Remove all values in line (row) and row </summary>
        public void RemoveLine(double time, List<ColumnConfig> columns)
        {
            RemoveLines(time, time, columns);
        }

        /// <summary> Remove all values and rows between min_time and max_time </summary>
        public void RemoveLines(double min_time, double max_time, List<ColumnConfig> columns)
        {
            if (UndoStack != null) 
            { 
                UndoStack.StartStep(); 
            }

            foreach (ColumnConfig col in columns)
            {
                if (col.DataSource != null)
                {
                    SignalSimpleSorted? signal = col.DataSource as SignalSimpleSorted;
                    signal?.RemoveSamples(min_time, max_time, UndoStack);
                }
            }
            SignalForEmptyPoints.RemoveSamples(min_time, max_time, UndoStack);

            if (UndoStack != null)
            { 
                UndoStack.EndStep();
            }
        }

        /// <summary>
        /// Hides the base event; in the code shown it is raised only when the marker signal
        /// changes.
        /// </summary>
        public new event SignalAbstractEventDelegate? OnDataChanged;

        private void _signalEmptyPoints_OnDataChanged()
        {
            OnDataChanged?.Invoke();
        }

    }
}
