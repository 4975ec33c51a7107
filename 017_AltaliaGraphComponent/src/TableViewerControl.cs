/*
 * Shows a time-ordered table source in a virtual-mode DataGridView that holds only a screenful of
 * rows, and refetches that window whenever the view has to move. Scroll, key, mouse, resize and
 * column events call SetNeedUpdateData, which records a TrackMode under lock(this) and invalidates
 * the grid. The grid's BeforePaint hook runs UpdateData, which builds the request in _upd and
 * hands OnUpdateData to FileMapperCache's separate updater with a 100 ms timeout. OnUpdateData
 * publishes the fetched TableScreenData into _upd under the same lock, and ApplyData moves it into
 * _data, sizes the grid and restyles the cells; a fetch that outlives the timeout leaves the old
 * rows grayed behind a loading banner until a later paint applies the result. A separate vertical
 * scroll bar is mapped onto source row indices, and edits, import, export and time shifts go
 * through the table editor or the column's signal, grouped into UndoStack steps when a stack is
 * set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Altalia.Globalization;
using Altalia.GraphComponent.Editor;
using Altalia.GraphComponent.Signals;
using Altalia.GraphComponent.Table;
using Altalia.GraphComponent.Editor.Undo;
using Altalia.Menu;
using Altalia.Signals;
using Altalia.Themes;

namespace Altalia.GraphComponent
{
    public partial class TableViewerControl : UserControl
    {
        /// <summary>
        /// Presentation for one TableScreenData.CellStyle. A non-empty overrideText replaces the
        /// cell's value in CellValueNeeded, and a non-empty overrideTooltip becomes its tooltip.
        /// overrideStyle is assigned to cells by ApplyData and, for the Grayed slot, by UpdateData.
        /// </summary>
        public struct StyleOverride
        {
            public string overrideText;
            public string overrideTooltip;
            public DataGridViewCellStyle overrideStyle;

            /// <summary>
            /// Clones the template so each style slot can change its colours without altering the
            /// grid's DefaultCellStyle. Empty text and tooltip mean the cell keeps its own value
            /// and gets no tooltip override.
            /// </summary>
            public StyleOverride(DataGridViewCellStyle styleTemplate)
            {
                overrideText = "";
                overrideTooltip = "";
                overrideStyle = styleTemplate.Clone();
            }
        }

        /// <summary>
        /// Indexed by (int)TableScreenData.CellStyle; InitDefaultStyles fills slots Default,
        /// Grayed and Error, so the enum's values must stay within 0..2.
        /// </summary>
        public readonly StyleOverride[] DefaultStyles = new StyleOverride[3];

        /// <summary>
        /// InitializeLocalizations runs first because ApplyResources and the row-number header read
        /// its static sentences. InitDefaultStyles and ApplyResources need the grid and the menu
        /// items that InitializeComponent creates. The BeforePaint hook drives every data load; it
        /// and the culture subscription are removed again in Dispose.
        /// </summary>
        public TableViewerControl()
        {
            InitializeLocalizations();
            InitializeComponent();

            _grid.BeforePaint += OnGridBeforePaint;

            InitDefaultStyles();

            ApplyResources();
            LocalizationMan.OnCultureChanged += ApplyResources;
        }

        private IDataSourceTableViewer _getTableData;
        /// <summary>
        /// Assigning a source requests a reload from the top row. Null makes the next UpdateData
        /// cancel queued fetches and show no data.
        /// </summary>
        public IDataSourceTableViewer GetTableData
        {
            set
            {
                _getTableData = value;
                SetNeedUpdateData(TrackMode.SetTopRow);
            }
            get { return _getTableData; }
        }

        /// <summary>
        /// Asks for a reload after the source's content has changed: the view stays pinned to the
        /// end if it was there, and otherwise keeps the cursor row's time. When a reload is already
        /// pending it returns at once, because SetNeedUpdateData would not replace the pending mode
        /// with PreserveLastRow and would only repeat the invalidate.
        /// </summary>
        public void DataChanged()
        {
            if (_dataChanged) { return; }
            SetNeedUpdateData(TrackMode.PreserveLastRow);
        }

        /// <summary>
        /// Says how the next fetch positions the window of rows: at the source's top or end, at a
        /// time (SetTime) or a row index (SetRowByIndex), by page or line steps, or keeping the
        /// cursor row's time (PreserveTime) or following the end (PreserveLastRow). GetUpdateMode
        /// turns the Preserve and step modes into SetTopRow or SetLastRow when there is no current
        /// window to measure from.
        /// </summary>
        public enum TrackMode
        {
            SetTopRow = 0,
            SetLastRow = 1,
            PreserveTime = 2,
            SetTime = 3,
            PreserveLastRow = 4,
            SetRowByIndex = 5,
            PageUp = 6,
            PageDown = 7,
            LineUp = 8,
            LineDown = 9,
        }

        /// <summary>
        /// Request and result record shared with the updater. InitUpdateInfo fills the request
        /// fields: mode, columns, an anchor time or index, and row counts around it. OnUpdateData
        /// writes Data, CurrentRow, RowCount and FileReadFault under the lock, and ApplyData
        /// consumes Data and clears it.
        /// </summary>
        private class UpdateInfo
        {
            public TrackMode Mode;
            public List<ColumnConfig> Columns;
            /// <summary>
            /// After counts the rows requested from the anchor onward and Before the rows preceding
            /// it; in most modes InitUpdateInfo keeps their sum equal to RowCount.
            /// </summary>
            public int After;
            public int Before;
            /// <summary>
            /// CurrentRow is the cursor's screen row in the request and, after OnUpdateData, the
            /// row the cursor takes in the new window. RowCount likewise starts as the number of
            /// rows asked for and ends as the number of rows the grid gets.
            /// </summary>
            public int CurrentRow;
            /// <summary>
            /// Fractional number of rows that fit, from GetVisibleRowsCount; for example, 10.4
            /// means ten full rows and part of an eleventh.
            /// </summary>
            public float VisibleRowCount;
            public int RowCount;
            public TableScreenData Data;
            public bool FileReadFault;
            /// <summary>
            /// NaN means there is no anchor time. An Index of -1 means there is no row-index
            /// anchor; any other value is turned into a time by OnUpdateData before it fetches.
            /// </summary>
            public double Time = double.NaN;
            public long Index = -1;

            /// <summary>
            /// Returns every request and result field to its empty value before InitUpdateInfo
            /// fills a new request. Columns gets a new list rather than being cleared.
            /// </summary>
            public void Reset()
            {
                Columns = new List<ColumnConfig>();
                Time = double.NaN;
                Index = -1;
                After = -1;
                Before = -1;
                CurrentRow = -1;
                VisibleRowCount = -1;
                RowCount = -1;
                FileReadFault = false;
                Data = null;
            }
        }

        /// <summary>
        /// Starts true, so the first paint performs the first fetch. SetNeedUpdateData sets it, and
        /// UpdateData clears it when it starts a fetch.
        /// </summary>
        private bool _dataChanged = true;
        /// <summary>
        /// The single request/result record shared with OnUpdateData. Results are published into it
        /// and taken out of it under lock(this).
        /// </summary>
        private readonly UpdateInfo _upd = new UpdateInfo();
        /// <summary>
        /// _columns holds every registered column in _sortKeys order. _visibleColumns holds the
        /// shown subset in the same relative order, which matches the grid's data columns after the
        /// optional row-number column.
        /// </summary>
        private readonly List<ColumnConfig> _columns = new List<ColumnConfig>();
        private readonly List<ColumnConfig> _visibleColumns = new List<ColumnConfig>();
        /// <summary>
        /// Optional. When it is null, edits are not recorded, Ctrl+Z does nothing and the Undo/Redo
        /// menu items are hidden.
        /// </summary>
        internal UndoStack UndoStack;

        /// <summary>
        /// Records a pending reload and its TrackMode under the lock shared with OnUpdateData. With
        /// no reload pending and valid data, the new mode replaces the stored one. Otherwise a
        /// PreserveLastRow or PreserveTime request keeps the pending mode; for example, a PageDown
        /// followed by a resize before the next paint still pages down instead of only preserving
        /// the time.
        /// </summary>
        public void SetNeedUpdateData(TrackMode trackMode)
        {
            lock (this)
            {
                if (!_dataChanged && _dataValid)
                {
                    _dataChanged = true;
                    _trackMode = trackMode;
                }
                else
                {
                    _dataChanged = true;
                    if (trackMode != TrackMode.PreserveLastRow && trackMode != TrackMode.PreserveTime)
                    {
                        _trackMode = trackMode;
                    }
                }
            }
            // No fetch happens here. The repaint raises BeforePaint, whose handler runs
            // UpdateData, so several requests made between two paints collapse into one fetch.
            _grid.Invalidate(false);
        }

        /// <summary>
        /// _trackMode is the mode of the pending or last reload, and _data is the window currently
        /// shown. _dataValid turns false while a fetch outlives its timeout, which grays the cells,
        /// shows the loading banner and blocks editing. _fileReadFault comes from the last applied
        /// fetch and shows the load-fault banner.
        /// </summary>
        private TrackMode _trackMode;
        private TableScreenData _data;
        private bool _dataValid;
        private bool _fileReadFault;

        /// <summary>
        /// Builds the fetch request from the current grid and _data. The visible columns go into a
        /// new list of new ColumnConfig objects, so showing or hiding columns during the fetch
        /// doesn't alter the request's list. RowCount rounds the visible rows up so that a partly
        /// shown last row is fetched too; for example, 10.4 gives 11. Each mode then picks an
        /// anchor (Time or Index) and how many rows to ask for before it (Before) and from it on
        /// (After).
        /// </summary>
        private void InitUpdateInfo()
        {
            _upd.Reset();
            _upd.Mode = GetUpdateMode();
            foreach (ColumnConfig column in _visibleColumns)
            {
                _upd.Columns.Add(new ColumnConfig(column));
            }

            _upd.CurrentRow = GetCurrentRow();
            _upd.VisibleRowCount = GetVisibleRowsCount();
            _upd.RowCount = (int)Math.Ceiling(_upd.VisibleRowCount);

            // -∞ with every row after it starts the window at the source's first row.
            if (_upd.Mode == TrackMode.SetTopRow)
            {
                _upd.Time = double.NegativeInfinity;
                _upd.Before = 0;
                _upd.After = _upd.RowCount;
            }
            else if (_upd.Mode == TrackMode.SetLastRow)
            {
                // +∞ with every row before it ends the window at the source's last row.
                _upd.Time = double.PositiveInfinity;
                _upd.After = 0;
                _upd.Before = _upd.RowCount;
            }
            else if (_upd.Mode == TrackMode.SetTime)
            {
                // A NaN target falls back to double.MinValue, the start of the data. A cursor
                // below the full rows is moved to mid-screen; for example, row 10 with 10.4
                // visible rows becomes row 5. Before, set equal to the cursor row, then asks for
                // the target to land on that screen row; for example, CurrentRow 3 and RowCount 11
                // give Before 3 and After 8.
                _upd.Time = double.IsNaN(_manualTimeSel) ? double.MinValue : _manualTimeSel;
                if (_upd.CurrentRow >= (int)_upd.VisibleRowCount)
                {
                    _upd.CurrentRow = (int)_upd.VisibleRowCount / 2;
                }
                _upd.Before = _upd.CurrentRow;
                _upd.After = _upd.RowCount - _upd.Before;
            }
            else if (_upd.Mode == TrackMode.SetRowByIndex)
            {
                // Uses the same placement as SetTime, but the anchor is a source row index that
                // OnUpdateData converts to a time before fetching.
                _upd.Index = _manualRowSel;
                if (_upd.CurrentRow >= (int)_upd.VisibleRowCount)
                {
                    _upd.CurrentRow = (int)_upd.VisibleRowCount / 2;
                }
                _upd.Before = _upd.CurrentRow;
                _upd.After = _upd.RowCount - _upd.Before;
            }
            else if (_upd.Mode == TrackMode.PreserveTime)
            {
                // The time is read before the cursor is clamped. GetUpdateMode returns
                // PreserveTime only when _data is set and the grid's current row is within
                // CachedLinesCnt.
                _upd.Time = _data.GetLineInfo(_upd.CurrentRow).time;
                if (_upd.CurrentRow >= (int)_upd.VisibleRowCount)
                {
                    _upd.CurrentRow = (int)_upd.VisibleRowCount / 2;
                }
                _upd.Before = _upd.CurrentRow;
                _upd.After = _upd.RowCount - _upd.Before;
            }
            else if (_upd.Mode == TrackMode.LineUp)
            {
                // Off the first row, the anchor is the row above the cursor, asked for at its
                // present screen row (Before = CurrentRow - 1), so the window keeps its content
                // and the cursor moves up one. On the first row, the anchor is the time
                // _data.GetJumpInfo(-1) supplies, placed at the top. If GetJumpInfo returns false,
                // the window restarts at its own first row.
                if (_upd.CurrentRow != 0)
                {
                    _upd.Time = _data.GetLineInfo(_upd.CurrentRow - 1).time;
                    if (_upd.CurrentRow >= (int)_upd.VisibleRowCount)
                    {
                        _upd.CurrentRow = (int)_upd.VisibleRowCount / 2;
                    }
                    _upd.Before = _upd.CurrentRow - 1;
                    _upd.After = _upd.RowCount - _upd.Before;
                }
                else
                {
                    if (!_data.GetJumpInfo(-1, out _upd.Time))
                    {
                        _upd.Time = _data.GetLineInfo(0).time;
                    }
                    _upd.Before = 0;
                    _upd.After = _upd.RowCount;
                }
            }
            else if (_upd.Mode == TrackMode.LineDown)
            {
                // Three cases, shown with 10.4 visible rows (ten full). A cursor on rows 0 to 8
                // with a next row cached anchors that row at its own screen row, so only the
                // cursor moves. A cursor on row 9 with row 10 cached puts row 10 at screen row 9.
                // Otherwise the GetJumpInfo(1) time, or the cursor row's time when there is none,
                // goes on the last full row.
                if (_upd.CurrentRow + 1 < Math.Min((int)_upd.VisibleRowCount, _data.CachedLinesCnt))
                {
                    _upd.Time = _data.GetLineInfo(_upd.CurrentRow + 1).time;
                    _upd.Before = _upd.CurrentRow + 1;
                    _upd.After = _upd.RowCount - _upd.Before;
                }
                else if (_upd.CurrentRow + 1 < _data.CachedLinesCnt)
                {
                    _upd.Time = _data.GetLineInfo(_upd.CurrentRow + 1).time;
                    _upd.Before = _upd.CurrentRow;
                    _upd.After = _upd.RowCount - _upd.Before;
                }
                else
                {
                    if (!_data.GetJumpInfo(1, out _upd.Time))
                    {
                        _upd.Time = _data.GetLineInfo(_upd.CurrentRow).time;
                    }
                    _upd.Before = (int)_upd.VisibleRowCount - 1;
                    _upd.After = _upd.RowCount - _upd.Before;
                }
            }
            else if (_upd.Mode == TrackMode.PageUp)
            {
                // With a GetJumpInfo(-1) time, After = 1 + RowCount - full rows puts the anchor
                // near the bottom with most of a screen before it; for example, RowCount 11 and
                // 10.4 rows give After 2 and Before 9. Without a jump time, the window restarts at
                // its first cached row on top.
                if (_data.GetJumpInfo(-1, out _upd.Time))
                {
                    _upd.After = 1 + _upd.RowCount - (int)_upd.VisibleRowCount;
                    _upd.Before = _upd.RowCount - _upd.After;
                }
                else
                {
                    _upd.Time = _data.GetLineInfo(0).time;
                    _upd.Before = 0;
                    _upd.After = _upd.RowCount;
                }
            }
            else if (_upd.Mode == TrackMode.PageDown)
            {
                // With a GetJumpInfo(1) time, that time becomes the top row. Without one, the last
                // cached row is put on the last full row; for example, 10.4 visible rows give
                // Before 9 and After 1.
                if (!_data.GetJumpInfo(1, out _upd.Time))
                {
                    _upd.Time = _data.GetLineInfo(_data.CachedLinesCnt - 1).time;
                    _upd.Before = (int)_upd.VisibleRowCount - 1;
                    _upd.After = 1;
                }
                else
                {
                    _upd.Before = 0;
                    _upd.After = _upd.RowCount;
                }
            }
            else
            {
                // GetUpdateMode never yields PreserveLastRow, so every named TrackMode has a
                // branch above and only an out-of-range value ends up here.
                throw new NotSupportedException("Unsupported TrackMode");
            }
        }

        /// <summary>
        /// Resolves _trackMode against the current window. Without _data, or with the cursor past
        /// the cached rows, modes that need a current row fall back to SetTopRow, and
        /// PreserveLastRow falls back to SetLastRow. Otherwise PreserveLastRow means following the
        /// end. It becomes SetLastRow only when the cursor is on the last cached row and that row
        /// reaches the source's end; for example, lineIndex 499 plus weight 1 equals RowsCount 500.
        /// In every other case it becomes PreserveTime.
        /// </summary>
        private TrackMode GetUpdateMode()
        {
            int curentRow = _grid.CurrentRow != null ? _grid.CurrentRow.Index : 0;
            if (_data == null || curentRow >= _data.CachedLinesCnt)
            {
                switch (_trackMode)
                {
                    case TrackMode.PreserveTime:
                    case TrackMode.PageUp:
                    case TrackMode.PageDown:
                    case TrackMode.LineUp:
                    case TrackMode.LineDown:
                        return TrackMode.SetTopRow;
                    case TrackMode.PreserveLastRow:
                        return TrackMode.SetLastRow;
                }
                // SetTopRow, SetLastRow, SetTime and SetRowByIndex need no current window and pass
                // through unchanged.
                return _trackMode;
            }

            if (_trackMode == TrackMode.PreserveLastRow)
            {
                if (curentRow == _data.CachedLinesCnt - 1)
                {
                    TableScreenData.TextLine lastRowInfo = _data.GetLineInfo(_data.CachedLinesCnt - 1);
                    if (lastRowInfo.curLineWeight + lastRowInfo.lineIndex == _data.RowsCount)
                    {
                        return TrackMode.SetLastRow;
                    }
                    return TrackMode.PreserveTime;
                }
                else
                {
                    return TrackMode.PreserveTime;
                }
            }

            return _trackMode;
        }

        /// <summary>
        /// Returns a shift that OnUpdateData adds to the offset GetTableData reported. It consults
        /// the window still shown (_data), not the fetched one. PageUp with a jump gives CurrentRow
        /// - full rows + 1; for example, 4 - 10 + 1 = -5. PageDown with a jump gives CurrentRow. In
        /// every other case the result is 0. GetJumpInfo's out parameter overwrites upd.Time, which
        /// the fetch has already used by then.
        /// </summary>
        private int GetCurrentRowCorrection(UpdateInfo upd)
        {
            if (upd.Mode == TrackMode.PageUp)
            {
                if (_data.GetJumpInfo(-1, out upd.Time))
                {
                    return upd.CurrentRow - (int)Math.Floor(upd.VisibleRowCount) + 1;
                }
            }
            else if (upd.Mode == TrackMode.PageDown)
            {
                if (_data.GetJumpInfo(1, out upd.Time))
                {
                    return upd.CurrentRow;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs on every grid paint. With nothing pending it only applies a finished result, which
        /// is how a fetch that outlived its timeout reaches the screen. Otherwise it clears
        /// _dataChanged before fetching, so a request made during the fetch sets it again and the
        /// next paint fetches once more.
        /// </summary>
        public void UpdateData()
        {
            if (!_dataChanged)
            {
                ApplyData();
                return;
            }

            _dataChanged = false;

            // Without a source, queued fetches for this control are cancelled and no rows are
            // shown. _dataValid stays true, so no loading banner is drawn.
            if (this._getTableData == null)
            {
                FileMapperCache.Inst._SeparateUpdater.AbortOperationsFor(this);
                _dataValid = true;
                _data = null;
                return;
            }

            InitUpdateInfo();

            // AddOperation is given the worker, the 100 ms timeout and a callback for the timeout.
            // When it returns true, the result is applied at once. When it returns false, the old
            // window stays visible with its Default cells grayed and _dataValid false; this draws
            // the loading banner and blocks edits until a later paint applies the result.
            if (FileMapperCache.Inst._SeparateUpdater.AddOperation(this, OnUpdateData, _updateTimeout, OnUpdateTimeout))
            {
                ApplyData();
            }
            else
            {
                _dataValid = false;
                if (_data != null)
                {
                    // The loops are bounded by both the cached rows and the grid's rows and
                    // columns, which may differ at this point. Cells styled Grayed or Error keep
                    // their own look.
                    for (int row = 0; row < Math.Min(_data.CachedLinesCnt, _grid.RowCount); row++)
                    {
                        TableScreenData.TextLine dataLine = _data.GetLineInfo(row);
                        for (int cell = 0; cell < Math.Min(dataLine.cells.Count, _grid.ColumnCount); cell++)
                        {
                            if (dataLine.cells[cell].style == TableScreenData.CellStyle.Default)
                            {
                                _grid[cell, row].Style = DefaultStyles[(int)TableScreenData.CellStyle.Grayed].overrideStyle;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetch step run by the separate updater with an AbortFlag. It checks the flag after each
        /// slow call and returns without publishing anything when aborted. Results go into _upd
        /// only at the end, under lock(this), so ApplyData takes data, cursor row, row count and
        /// fault flag from the same run.
        /// </summary>
        private void OnUpdateData(AbortFlag abortflag)
        {
            if (_upd.Index != -1)
            {
                // A SetRowByIndex anchor is first turned into a time, using the requested columns.
                _upd.Time = _getTableData.GetTimeByRow(_upd.Index, _upd.Columns, abortflag);
                if (abortflag.Aborted) { return; }
            }

            int offset;
            TableScreenData data;
            // GetTableData returns false on a read failure, and the inverted result is stored as
            // the fault flag. After the corrections below, offset becomes the cursor row of the
            // new window.
            bool fileReadFault = !(this._getTableData as IDataSourceTableViewer).GetTableData(_upd.Time, _upd.Before, _upd.After, _upd.Columns, abortflag, out offset, out data);
            if (abortflag.Aborted) { return; }

            // Applies only when an extra partial row was requested. If the window came back full,
            // the offset is above 0, and the last row ends the source, the first row is dropped
            // and offset falls by one to stay on the same data row. For example, with 10.4 visible
            // rows, 11 fetched and the last row at the end, 10 rows remain and offset 3 becomes 2.
            if (_upd.RowCount > (int)_upd.VisibleRowCount)
            {
                if (data.CachedLinesCnt == _upd.RowCount && offset > 0)
                {
                    TableScreenData.TextLine row = data.GetLineInfo(_upd.RowCount - 1);
                    if (row.lineIndex + row.curLineWeight == data.RowsCount)
                    {
                        data.RemoveFirstRow(_upd.Columns);
                        if (offset > 0)
                        {
                            offset--;
                        }
                    }
                }
            }

            offset += GetCurrentRowCorrection(_upd);

            // The grid row count is taken before the half-row trim below, so the grid can hold one
            // row more than the cached lines.
            int countCached = data.CachedLinesCnt;
            // The fraction of the last row that would show; for example, 10.3 gives 0.3. When less
            // than half of that row fits and the window is full, the fetched last row is dropped
            // from the data.
            float lastLineWeight = _upd.VisibleRowCount - (int)_upd.VisibleRowCount;
            if (lastLineWeight > 0 && lastLineWeight < 0.5f && _upd.RowCount > 1)
            {
                if (data.CachedLinesCnt >= _upd.RowCount)
                {
                    data.RemoveLastRow(_upd.Columns);
                }
            }

            // A run aborted before this point publishes nothing. The lock pairs with ApplyData's,
            // so ApplyData doesn't read the four result fields while they are being written.
            lock (this)
            {
                if (abortflag.Aborted) { return; }
                _upd.Data = data;
                _upd.CurrentRow = offset;
                _upd.RowCount = countCached;
                _upd.FileReadFault = fileReadFault;
            }
        }

        /// <summary>
        /// Repaints when the fetch exceeds its timeout. The paint runs UpdateData, whose ApplyData
        /// takes any result OnUpdateData has published by then. It is skipped while the control is
        /// being disposed.
        /// </summary>
        private void OnUpdateTimeout()
        {
            if (!Disposing && !IsDisposed)
            {
                _grid.Invalidate();
            }
        }

        /// <summary>
        /// Takes a published result under the lock shared with OnUpdateData and makes it the shown
        /// window. It sets the virtual grid's row count, places the cursor, syncs the scroll bar
        /// and sets each cell's style from its CellStyle. Clearing _upd.Data means each result is
        /// applied once, and later paints pass straight through.
        /// </summary>
        private void ApplyData()
        {
            lock (this)
            {
                if (_upd.Data != null)
                {
                    _data = _upd.Data;
                    _dataValid = true;
                    _fileReadFault = _upd.FileReadFault;
                    _grid.RowCount = _upd.RowCount;
                    SetCurrentRow(_upd.CurrentRow);
                    _SetupVertScrollBar();

                    for (int row = 0; row < _data.CachedLinesCnt; row++)
                    {
                        TableScreenData.TextLine dataLine = _data.GetLineInfo(row);
                        DataGridViewCellCollection rowView = _grid.Rows[row].Cells;
                        for (int cell = 0; cell < Math.Min(dataLine.cells.Count, rowView.Count); cell++)
                        {
                            rowView[cell].Style = DefaultStyles[(int)dataLine.cells[cell].style].overrideStyle;
                        }
                    }
                }
                _upd.Data = null;
            }
        }

        #region Columns

        /// <summary>
        /// The live list in sort-key order. AddColumn and ClearColumns keep it parallel to
        /// _sortKeys, which FindColumn relies on.
        /// </summary>
        public List<ColumnConfig> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// A read-only view over the shown columns in grid order, excluding the row-number column;
        /// it reflects later changes.
        /// </summary>
        public IList<ColumnConfig> VisibleColumns
        {
            get { return _visibleColumns.AsReadOnly(); }
        }

        /// <summary>
        /// Marshals itself onto the UI thread when needed. The row-number column is switched off
        /// and back on around the grid clear, so every data column goes but a new row-number column
        /// is created. The scroll bar is reset to an empty range.
        /// </summary>
        public void ClearColumns()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(ClearColumns));
                return;
            }
            _sortKeys.Clear();
            _columns.Clear();
            _visibleColumns.Clear();
            _timeColumnConfig = null;
            _timeColumn = null;

            if (ShowRowNumbers)
            {
                ShowRowNumbers = false;
                _grid.Columns.Clear();
                ShowRowNumbers = true;
            }
            else
            {
                _grid.Columns.Clear();
            }

            SetNeedUpdateData(TrackMode.SetTopRow);

            _vertScrollBar.Minimum = 0;
            _vertScrollBar.Maximum = 0;
            _AlignVertScrollBar();

        }

        /// <summary>
        /// The first config passed to AddTimeColumn; later calls leave it unchanged. While it is
        /// shown, its grid column is also held in _timeColumn, which edits, inserts and the cell
        /// menu depend on.
        /// </summary>
        private ColumnConfig _timeColumnConfig = null;
        public void AddTimeColumn(ColumnConfig columnConfig, string sortKey, bool visible, bool redraw)
        {
            if (_timeColumnConfig == null)
            {
                _timeColumnConfig = columnConfig;
            }
            AddColumn(columnConfig, sortKey, visible, redraw);
        }

        /// <summary>
        /// Registers a column at the position its sortKey takes in _sortKeys, with duplicate keys
        /// placed after their equals. It marshals to the UI thread when needed and does nothing
        /// once the control is disposed or disposing.
        /// </summary>
        public void AddColumn(ColumnConfig columnConfig, string sortKey, bool visible, bool redraw)
        {
            if (IsDisposed || Disposing) { return; }

            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate { AddColumn(columnConfig, sortKey, visible, redraw); }));
                return;
            }

            int sortIndex = GetColumnSortIndex(sortKey);
            _columns.Insert(sortIndex, columnConfig);
            if (visible)
            {
                // Passed as ShowHideColumn's useUndo argument, so the showing is recorded only
                // when an UndoStack exists and holds both undo and redo entries.
                bool noUpdate = UndoStack != null && UndoStack.UndoCount != 0 && UndoStack.RedoCount != 0;
                ShowHideColumn(columnConfig, visible, noUpdate);
            }

            // Gives a grid that has columns but no rows one row. GetJumpInfoRect, for instance,
            // returns empty rectangles while the grid has no rows.
            if (_grid.ColumnCount != 0 && _grid.RowCount == 0)
            {
                _grid.Rows.Add(1);
            }
            if (redraw)
            {
                SetNeedUpdateData(TrackMode.PreserveLastRow);
            }
        }

        /// <summary>
        /// Creates the text column for a config. The config is stored in the column's Tag, which
        /// GetColumnConfig reads back to map grid columns to their data.
        /// </summary>
        private DataGridViewColumn CreateColumn(ColumnConfig columnConfig)
        {
            DataGridViewColumn column = new DataGridViewColumn();
            column.Name = column.HeaderText = columnConfig.Name;
            column.MinimumWidth = 5;
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            column.CellTemplate = new DataGridViewTextBoxCell();
            SetColumnConfig(column, columnConfig);
            return column;
        }

        /// <summary>
        /// The binary search needs _sortKeys sorted ordinally, which GetColumnSortIndex maintains.
        /// The found index is valid for _columns because the two lists are parallel. Among
        /// duplicate keys, List.BinarySearch may return any one of them.
        /// </summary>
        public ColumnConfig FindColumn(string sortKey)
        {
            int index = _sortKeys.BinarySearch(sortKey, StringComparer.Ordinal);
            if (index < 0)
            {
                return null;
            }

            return _columns[index];
        }

        /// <summary>
        /// Sums the row headers, the external vertical scroll bar and every grid column, then adds
        /// 8 pixels.
        /// </summary>
        public int GetBestWidth()
        {
            int width = _grid.RowHeadersWidth + _vertScrollBar.Width + 8;
            foreach (DataGridViewColumn column in _grid.Columns)
            {
                width += column.Width;
            }
            return width;
        }

        public void SetColumnsWidth(int newWidth)
        {
            foreach (DataGridViewColumn column in _grid.Columns)
            {
                column.Width = newWidth;
            }
        }

        /// <summary>
        /// Measures the sample text in the grid font and gives every column that width, rounded up;
        /// for example, 57.2 px becomes 58.
        /// </summary>
        public void SetColumnsWidth(string maxLengthCellText)
        {
            using (var gfx = _grid.CreateGraphics())
            {
                var size = gfx.MeasureString(maxLengthCellText, _grid.DefaultCellStyle.Font);
                SetColumnsWidth((int)Math.Ceiling(size.Width));
            }
        }

        /// <summary>
        /// Every column gets the preferred width of column 0, which is the row-number column while
        /// that is shown. The loop body runs only when a column 0 exists.
        /// </summary>
        public void ApplyAutoSizeColumnWidth(DataGridViewAutoSizeColumnMode mode)
        {
            foreach (DataGridViewColumn column in _grid.Columns)
            {
                column.Width = _grid.Columns[0].GetPreferredWidth(mode, true);
            }
        }

        #region Column sort

        /// <summary>
        /// Sorted ordinally and parallel to _columns: entry i is the sort key of _columns[i].
        /// </summary>
        private readonly List<string> _sortKeys = new List<string>();
        /// <summary>
        /// Returns the insert position for the key and inserts it into _sortKeys. A duplicate key
        /// is placed after all its equal keys, so _sortKeys keeps paralleling _columns.
        /// </summary>
        private int GetColumnSortIndex(string sortKey)
        {
            int index = _sortKeys.BinarySearch(sortKey, StringComparer.Ordinal);
            if (index < 0)
            {
                index = ~index;
                _sortKeys.Insert(index, sortKey);
            }
            else
            {
                // Steps past equal keys so the new key goes last among them; for example, keys a,
                // b, b, c and a new b give index 3.
                for (; ; )
                {
                    ++index;
                    if (index >= _sortKeys.Count || String.Compare(_sortKeys[index], sortKey, StringComparison.Ordinal) != 0)
                    {
                        break;
                    }
                }
                _sortKeys.Insert(index, sortKey);
            }
            return index;
        }

        /// <summary>
        /// Finds where a column about to be shown goes in _visibleColumns. It walks _columns in
        /// sort order and counts the visible ones it meets, matching them in order against
        /// _visibleColumns, until it reaches the target. For example, with columns A, B, C, D and
        /// only A and D shown, showing C counts A, skips B and stops at C: the result is 1 and the
        /// order becomes A, C, D. The throws guard the preconditions: the column is registered and
        /// not yet shown.
        /// </summary>
        private int GetVisibleSortIndex(ColumnConfig columnConfig)
        {
            if (columnConfig == null)
            {
                throw new ArgumentNullException();
            }

            if (!_columns.Contains(columnConfig))
            {
                throw new ArgumentException("Control doesn't contain this column.");
            }
            if (_visibleColumns.Contains(columnConfig))
            {
                throw new ArgumentException("This column is already shown.");
            }

            if (_visibleColumns.Count == 0)
            {
                return 0;
            }

            int sortIndex = 0;
            foreach (ColumnConfig config in _columns)
            {
                if (config == columnConfig)
                {
                    break;
                }
                if (sortIndex == _visibleColumns.Count)
                {
                    break;
                }
                if (config == _visibleColumns[sortIndex])
                {
                    ++sortIndex;
                }
            }

            return sortIndex;
        }
        #endregion

        /// <summary>
        /// Records the change on the UndoStack when one is set.
        /// </summary>
        public bool ShowHideColumn(ColumnConfig columnConfig, bool visible)
        {

            return ShowHideColumn(columnConfig, visible, true);
        }

        /// <summary>
        /// Returns true when the column is already in the requested state or the change is made.
        /// Returns false when a persistent column is to be hidden. An unregistered column throws.
        /// With undo, the change and its undo record form one step.
        /// </summary>
        public bool ShowHideColumn(ColumnConfig columnConfig, bool visible, bool useUndo)
        {
            if (visible == _visibleColumns.Contains(columnConfig)) { return true; }

            if (!_columns.Contains(columnConfig))
            {
                throw new ArgumentException("Control doesn't contain this column.");
            }

            if (columnConfig.IsPersistent && !visible)
            {
                return false;
            }

            useUndo &= UndoStack != null;
            if (useUndo) { UndoStack.StartStep(); }

            if (visible)
            {
                int index = GetVisibleSortIndex(columnConfig);
                _visibleColumns.Insert(index, columnConfig);
                // Grid indices are one higher than _visibleColumns indices while the row-number
                // column occupies grid column 0.
                if (ShowRowNumbers) { ++index; }

                var newColumn = CreateColumn(columnConfig);
                if (columnConfig == _timeColumnConfig) { _timeColumn = newColumn; }
                _grid.Columns.Insert(index, newColumn);

                if (useUndo)
                {
                    UndoStack.Add(new UndoOperation_VisibilityChange(this, columnConfig, true));
                }
            }
            else
            {
                // For hiding, the undo record is added before the column leaves the lists; for
                // showing, it is added after the insertion.
                if (useUndo)
                {
                    UndoStack.Add(new UndoOperation_VisibilityChange(this, columnConfig, false));
                }
                int index = _visibleColumns.IndexOf(columnConfig);
                _visibleColumns.RemoveAt(index);
                if (ShowRowNumbers) { ++index; }
                // Checks the rule that _visibleColumns and the grid's data columns have the same
                // order. A mismatch throws before the grid column is removed.
                if (columnConfig != GetColumnConfig(_grid.Columns[index]))
                {
                    throw new InvalidOperationException("Internal error: grid column doesn't represent specified column config.");
                }

                _grid.Columns.RemoveAt(index);
                // The header height may change once this column's header is gone.
                _grid.AutoResizeColumnHeadersHeight();
            }

            if (_grid.ColumnCount != 0)
            {
                // Records column 0's display height, which _grid_ColumnWidthChanged compares
                // against and GetJumpInfoRect uses as the table height.
                _prevTableHeight = _grid.GetColumnDisplayRectangle(0, true).Height;
            }

            // The column set changed, so the window is refetched while keeping the cursor row's
            // time.
            SetNeedUpdateData(TrackMode.PreserveTime);

            if (useUndo) { UndoStack.EndStep(); }
            // Raised after each change this method actually makes, whoever called it.
            if (OnColumnVisibilityChange != null)
            {
                OnColumnVisibilityChange(columnConfig, visible);
            }

            return true;
        }

        /// <summary>
        /// True while the row-number column exists. Turning it on inserts a read-only, auto-sized
        /// column at grid index 0, shifting every data column by one; while it is shown, the
        /// handlers subtract 1 from grid column indices. Turning it off removes and disposes that
        /// column.
        /// </summary>
        public bool ShowRowNumbers
        {
            get { return _rowNumberColumn != null; }
            set
            {
                if (ShowRowNumbers == value) { return; }

                if (value)
                {
                    _rowNumberColumn = new DataGridViewColumn();
                    _rowNumberColumn.Name = _rowNumberColumn.HeaderText = localiz_ColumnNumber_Text.GetTranslation();
                    _rowNumberColumn.ReadOnly = true;
                    _rowNumberColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                    _rowNumberColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    _rowNumberColumn.CellTemplate = new DataGridViewTextBoxCell();
                    _grid.Columns.Insert(0, _rowNumberColumn);
                }
                else
                {
                    _grid.Columns.Remove(_rowNumberColumn);
                    _rowNumberColumn.Dispose();
                    _rowNumberColumn = null;
                }
            }
        }

        private DataGridViewColumn _rowNumberColumn;
        private DataGridViewColumn _timeColumn;

        #endregion Columns

        #region Jump and track
        /// <summary>
        /// A cursor position that survives reloads: a time or a source row index, plus a grid
        /// column. NaN, -1 and -1 mean unset, and IsInitialized is true when any part is set.
        /// </summary>
        public class Selection
        {
            public bool IsInitialized { get { return !double.IsNaN(Time) || Row != -1 || Column != -1; } }

            public double Time = double.NaN;
            public long Row = -1;
            public int Column = -1;
        }

        /// <summary>
        /// Applies a Selection such as GetSelection returns. The column is set first, on the
        /// current row. Then a reload is requested, aimed at the time, or at the row index when no
        /// time is set. An unset selection is ignored.
        /// </summary>
        public void SetSelection(Selection selection)
        {
            if (!selection.IsInitialized) { return; }

            if (selection.Column >= 0 && selection.Column < _grid.ColumnCount)
            {
                _grid.CurrentCell = _grid[selection.Column, GetCurrentRow()];
            }

            if (!double.IsNaN(selection.Time))
            {
                SetActiveRowByTime(selection.Time);
            }
            else if (selection.Row >= 0)
            {
                SetActiveRow(selection.Row);
            }
        }

        /// <summary>
        /// Reports where the cursor is, or where it will be once a pending reload lands. With
        /// settled, valid data this is the cursor row's time, or double.MinValue when there is no
        /// such row. With a reload pending, it mirrors GetUpdateMode and InitUpdateInfo to predict
        /// the anchor, using -∞ for the top and +∞ for the end so SetSelection can reproduce them
        /// through SetTime.
        /// </summary>
        public Selection GetSelection()
        {
            Selection selection = new Selection();
            if (_grid.CurrentCell != null)
            {
                selection.Column = _grid.CurrentCell.ColumnIndex;
            }

            var curRow = GetCurrentRow();
            if (!_dataChanged && _dataValid)
            {
                if (_data == null || curRow < 0 || curRow >= _data.CachedLinesCnt)
                {
                    selection.Time = double.MinValue;
                }
                else
                {
                    selection.Time = _data.GetLineInfo(curRow).time;
                }
                return selection;
            }
            // With no usable window, the step and Preserve modes map to the top and
            // PreserveLastRow maps to the end, as in GetUpdateMode. Other modes leave Time unset.
            if (_data == null || curRow >= _data.CachedLinesCnt)
            {
                switch (_trackMode)
                {
                    case TrackMode.PreserveTime:
                    case TrackMode.PageUp:
                    case TrackMode.PageDown:
                    case TrackMode.LineUp:
                    case TrackMode.LineDown:
                        selection.Time = double.NegativeInfinity;
                        break;
                    case TrackMode.PreserveLastRow:
                        selection.Time = double.PositiveInfinity;
                        break;
                }
                return selection;
            }

            // For end-following, the result is +∞ when the cursor is on the last cached row and
            // that row reaches the source's end; otherwise it is the cursor row's time.
            if (_trackMode == TrackMode.PreserveLastRow)
            {
                if (curRow == _data.CachedLinesCnt - 1)
                {
                    TableScreenData.TextLine lastRowInfo = _data.GetLineInfo(_data.CachedLinesCnt - 1);
                    if (lastRowInfo.lineIndex + lastRowInfo.curLineWeight == _data.RowsCount)
                    {
                        selection.Time = double.PositiveInfinity;
                        return selection;
                    }
                }
                selection.Time = _data.GetLineInfo(curRow).time;
                return selection;
            }

            switch (_trackMode)
            {
                case TrackMode.SetTopRow: selection.Time = double.NegativeInfinity; break;
                case TrackMode.SetLastRow: selection.Time = double.PositiveInfinity; break;
                case TrackMode.SetTime: selection.Time = double.IsNaN(_manualTimeSel) ? double.MinValue : _manualTimeSel; break;
                case TrackMode.SetRowByIndex: selection.Row = _manualRowSel; break;
                case TrackMode.PreserveTime: selection.Time = _data.GetLineInfo(curRow).time; break;
                case TrackMode.LineUp:
                    if (curRow != 0)
                    {
                        selection.Time = _data.GetLineInfo(curRow - 1).time;
                    }
                    else if (!_data.GetJumpInfo(-1, out selection.Time))
                    {
                        selection.Time = _data.GetLineInfo(0).time;
                    }
                    break;
                case TrackMode.LineDown:
                    // The same three cases as InitUpdateInfo's LineDown. Each yields the next
                    // row's time when that row is cached; otherwise the jump time, or the cursor
                    // row's time when there is no jump.
                    int visibleRowsCnt = (int)Math.Floor(GetVisibleRowsCount());
                    if (curRow + 1 < Math.Min(visibleRowsCnt, _data.CachedLinesCnt))
                    {
                        selection.Time = _data.GetLineInfo(curRow + 1).time;
                    }
                    else if (curRow + 1 < _data.CachedLinesCnt)
                    {
                        selection.Time = _data.GetLineInfo(curRow + 1).time;
                    }
                    else if (!_data.GetJumpInfo(1, out selection.Time))
                    {
                        selection.Time = _data.GetLineInfo(curRow).time;
                    }
                    break;
                case TrackMode.PageUp:
                    if (!_data.GetJumpInfo(-1, out selection.Time))
                    {
                        selection.Time = _data.GetLineInfo(0).time;
                    }
                    break;
                case TrackMode.PageDown:
                    if (!_data.GetJumpInfo(1, out selection.Time))
                    {
                        selection.Time = _data.GetLineInfo(_data.CachedLinesCnt - 1).time;
                    }
                    break;
                // Not reached by any named mode, since PreserveLastRow returns above; MinValue
                // points at the start of the data.
                default:
                    selection.Time = double.MinValue;
                    break;
            }
            return selection;
        }


        /// <summary>
        /// The anchors for SetRowByIndex and SetTime. The scroll thumb and the jump handlers also
        /// write them directly before requesting those modes.
        /// </summary>
        private long _manualRowSel = -1;
        private double _manualTimeSel = double.NaN;

        public void SetActiveRowByTime(double time)
        {
            _manualTimeSel = time;
            SetNeedUpdateData(TrackMode.SetTime);
        }

        private void SetActiveRow(long rowIndex)
        {
            _manualRowSel = rowIndex;
            SetNeedUpdateData(TrackMode.SetRowByIndex);
        }

        #endregion Jump and track

        #region Scroll bar

        /// <summary>
        /// Estimates whether the grid shows its horizontal scroll bar: true when the row headers
        /// plus all column widths exceed the client width.
        /// </summary>
        private bool _IsHScrollBarVisible()
        {
            int width = _grid.RowHeadersWidth;
            for (int i = 0; i < _grid.ColumnCount; i++)
            {
                width += _grid.Columns[i].Width;
            }
            return _grid.ClientSize.Width < width;
        }

        /// <summary>
        /// Shortens the external vertical bar so it ends above the grid's horizontal bar, using the
        /// vertical bar's width as that bar's height.
        /// </summary>
        private void _AlignVertScrollBar()
        {
            _vertScrollBar.Height = _grid.Height - (_IsHScrollBarVisible() ? _vertScrollBar.Width : 0);
        }

        /// <summary>
        /// Syncs the external bar with the window. Value is the source line index of the cursor
        /// row, with the cursor clamped to the cached rows, and Maximum is RowsCount - 1; with
        /// LargeChange set to 1 in the designer, Maximum is reachable. With no data, or a single
        /// row, the bar is disabled and zeroed.
        /// </summary>
        private void _SetupVertScrollBar()
        {
            long current = 0;
            long total = 0;
            if (_data != null && _data.CachedLinesCnt > 0)
            {
                int currentView = 0;
                if (_grid.CurrentCell != null)
                {
                    currentView = Math.Min(_grid.CurrentCell.RowIndex, _data.CachedLinesCnt - 1);
                }
                current = _data.GetLineInfo(currentView).lineIndex;
                total = Math.Max(0, _data.RowsCount - 1);
            }
            if (total <= 0)
            {
                if (_vertScrollBar.Enabled)
                {
                    _vertScrollBar.Enabled = false;
                }
                _vertScrollBar.Maximum = 0;
                _vertScrollBar.Value = 0;
            }
            else
            {
                if (!_vertScrollBar.Enabled)
                {
                    _vertScrollBar.Enabled = true;
                }
                // ScrollBar values are ints, so huge sources are scaled down. For example, total
                // 4,294,967,294 and current 2,147,483,647 give about 1,073,741,823.
                if (total >= int.MaxValue)
                {
                    current = (long)(current * (double)int.MaxValue / total);
                    total = int.MaxValue;
                }
                _vertScrollBar.Maximum = (int)total;
                _vertScrollBar.Value = (int)current;
            }
        }

        /// <summary>
        /// Turns scroll bar actions into reload requests. Arrow clicks and page-area clicks use the
        /// step modes, and First and Last use the top and the end.
        /// </summary>
        private void _ScrollVertScrollBar(object sender, ScrollEventArgs e)
        {
            switch (e.Type)
            {
                case ScrollEventType.LargeDecrement:
                    SetNeedUpdateData(TrackMode.PageUp);
                    break;
                case ScrollEventType.LargeIncrement:
                    SetNeedUpdateData(TrackMode.PageDown);
                    break;
                case ScrollEventType.SmallIncrement:
                    SetNeedUpdateData(TrackMode.LineDown);
                    break;
                case ScrollEventType.SmallDecrement:
                    SetNeedUpdateData(TrackMode.LineUp);
                    break;
                case ScrollEventType.ThumbTrack:
                case ScrollEventType.ThumbPosition:
                    // A thumb move selects a source row index. total is RowsCount minus the source
                    // rows the window spans, and the thumb value is used only when total is
                    // positive. When total reaches int.MaxValue, the value is scaled up by total /
                    // int.MaxValue; for example, a thumb value of 1,073,741,823 with total
                    // 4,294,967,294 gives about 2,147,483,646.
                    long current;

                    long total = 0;
                    if (_data != null && _data.CachedLinesCnt > 0)
                    {
                        current = _data.GetLineInfo(0).lineIndex;
                        TableScreenData.TextLine lastRow = _data.GetLineInfo(_data.CachedLinesCnt - 1);
                        total = _data.RowsCount - (lastRow.lineIndex + lastRow.curLineWeight - current);
                    }

                    if (total > 0)
                    {
                        current = e.NewValue;
                        if (total >= int.MaxValue)
                        {
                            current = (long)(current * (double)total / int.MaxValue);
                        }
                        _manualRowSel = current;
                        SetNeedUpdateData(TrackMode.SetRowByIndex);
                    }
                    break;
                case ScrollEventType.First:
                    SetNeedUpdateData(TrackMode.SetTopRow);
                    break;
                case ScrollEventType.Last:
                    SetNeedUpdateData(TrackMode.SetLastRow);
                    break;
            }
        }

        #endregion Scroll bar

        #region Grid

        /// <summary>
        /// How long UpdateData waits for a fetch before showing the old rows grayed, with the
        /// loading banner.
        /// </summary>
        private static readonly TimeSpan _updateTimeout = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// A DataGridView with double buffering that raises BeforePaint at the start of OnPaint,
        /// before the base painting, the Paint event and the virtual-mode CellValueNeeded calls.
        /// The control loads data from that hook, so a result that is ready is in _data before the
        /// cells are drawn.
        /// </summary>
        private class DataGridViewModified : DataGridView
        {
            public DataGridViewModified()
            {
                DoubleBuffered = true;
            }

            public event EventHandler BeforePaint;
            protected override void OnPaint(PaintEventArgs e)
            {
                if (BeforePaint != null) { BeforePaint(this, EventArgs.Empty); }
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// -1 means the table height is unknown. Otherwise it holds the last recorded height of
        /// column 0's display rectangle.
        /// </summary>
        private int _prevTableHeight = -1;
        private void OnGridBeforePaint(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// The number of rows that fit below the header, as a fraction and never less than 1. For
        /// example, a 523 px grid without a horizontal bar, a 23 px header and 22 px rows give 500
        /// / 22 ≈ 22.7. Without any rows, the template row's height is used.
        /// </summary>
        private float GetVisibleRowsCount()
        {
            double rowHeight = _grid.RowCount == 0 ? _grid.RowTemplate.Height : _grid.Rows[0].Height;
            float count = (float)((_grid.Height - (_IsHScrollBarVisible() ? _vertScrollBar.Width : 0) - _grid.ColumnHeadersHeight) / rowHeight);
            if (count < 1)
            {
                return 1;
            }
            return count;
        }

        /// <summary>
        /// Moves the cursor to a clamped row and keeps its column. The grid's rows are the window
        /// from its top, so the first displayed row is reset to 0; moving the view is done by
        /// refetching.
        /// </summary>
        private void SetCurrentRow(int rowIndex)
        {
            if (_grid.RowCount == 0) { return; }
            int row = Math.Min(Math.Max(rowIndex, 0), _grid.RowCount - 1);
            int column = _grid.CurrentCell != null ? _grid.CurrentCell.ColumnIndex : 0;
            _grid.CurrentCell = _grid[column, row];
            _grid.FirstDisplayedScrollingRowIndex = 0;
        }

        private int GetCurrentRow()
        {
            if (_grid.CurrentCell != null)
            {
                return _grid.CurrentCell.RowIndex;
            }
            return 0;
        }

        /// <summary>
        /// Virtual-mode source of cell text, read from _data, which leaves cells empty until the
        /// first fetch lands. With row numbers shown, grid column 0 shows the 1-based source line
        /// index, and the other columns map to data column index - 1. A non-empty overrideText for
        /// the cell's style replaces the value; the row-number cell uses the Default slot's
        /// override.
        /// </summary>
        private void _grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (_data == null) { return; }
            TableScreenData.CellStyle cellStyle = TableScreenData.CellStyle.Default;
            if (!ShowRowNumbers)
            {
                e.Value = _data.GetCellText(e.ColumnIndex, e.RowIndex, out cellStyle);
            }
            else if (e.ColumnIndex == 0)
            {
                e.Value = (_data.GetLineInfo(e.RowIndex).lineIndex + 1).ToString("0");
            }
            else
            {
                e.Value = _data.GetCellText(e.ColumnIndex - 1, e.RowIndex, out cellStyle);
            }
            string overrideText = DefaultStyles[(int)cellStyle].overrideText;
            if (!String.IsNullOrEmpty(overrideText))
            {
                e.Value = overrideText;
            }
        }

        /// <summary>
        /// Looks up the cell's style and shows that style's overrideTooltip when it is non-empty.
        /// The row-number column gets none.
        /// </summary>
        private void _grid_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (_data == null) { return; }
            TableScreenData.CellStyle cellStyle;

            if (!ShowRowNumbers)
            {
                _data.GetCellText(e.ColumnIndex, e.RowIndex, out cellStyle);
            }
            else
            {
                if (e.ColumnIndex == 0) { return; }
                _data.GetCellText(e.ColumnIndex - 1, e.RowIndex, out cellStyle);
            }
            string overrideTooltip = DefaultStyles[(int)cellStyle].overrideTooltip;
            if (!String.IsNullOrEmpty(overrideTooltip))
            {
                e.ToolTipText = overrideTooltip;
            }
        }

        /// <summary>
        /// Replaces the grid's own navigation because its rows are only the current window. Moves
        /// inside the window just move the cursor, while moves past its edges, paging, Home and End
        /// request refetches. Handled is set up front and cleared only for keys not listed, which
        /// keep the grid's default handling.
        /// </summary>
        private void _grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (_grid.CurrentRow == null) { return; }
            e.Handled = true;
            switch (e.KeyCode)
            {
                case Keys.PageUp: SetNeedUpdateData(TrackMode.PageUp); break;
                case Keys.PageDown: SetNeedUpdateData(TrackMode.PageDown); break;
                case Keys.Home: SetNeedUpdateData(TrackMode.SetTopRow); break;
                case Keys.End: SetNeedUpdateData(TrackMode.SetLastRow); break;
                case Keys.Up:
                    // Ctrl+Up in a column that supports jumps goes to the nearest earlier row with
                    // a value in that column. It searches inside the window first, then uses the
                    // time GetJumpInfo gives for that column through SetTime; if neither exists,
                    // nothing happens. The modifier test is exact, so Ctrl+Shift+Up takes the
                    // plain Up path.
                    if (e.Modifiers == Keys.Control)
                    {
                        if (_grid.CurrentCell != null)
                        {
                            var column = GetColumnConfig(_grid.CurrentCell.OwningColumn);
                            if (column != null && column.SupportJumpInfo)
                            {
                                int rowIndex = _grid.CurrentCell.RowIndex;
                                int columnIndex = _grid.CurrentCell.ColumnIndex;
                                if (ShowRowNumbers) { columnIndex--; }
                                rowIndex--;
                                while (rowIndex >= 0)
                                {
                                    // columnIndex excludes the row-number column, matching the
                                    // data's cell list.
                                    if (!double.IsNaN(_data.GetLineInfo(rowIndex).cells[columnIndex].value)) { break; }
                                    rowIndex--;
                                }
                                if (rowIndex >= 0)
                                {
                                    SetCurrentRow(rowIndex);
                                    return;
                                }
                                double shift;
                                // The jump time lands in _manualTimeSel, the SetTime anchor.
                                if (_data.GetJumpInfo(columnIndex, -1, out _manualTimeSel, out shift))
                                {
                                    SetNeedUpdateData(TrackMode.SetTime);
                                    return;
                                }
                            }
                        }
                    }
                    else if (_grid.CurrentRow.Index > 0)
                    {
                        SetCurrentRow(_grid.CurrentRow.Index - 1);
                    }
                    else
                    {
                        SetNeedUpdateData(TrackMode.LineUp);
                    }
                    break;
                case Keys.Down:
                    // Mirrors Ctrl+Up: it searches later rows, then calls GetJumpInfo with
                    // direction 1.
                    if (e.Modifiers == Keys.Control)
                    {
                        if (_grid.CurrentCell != null)
                        {
                            var column = GetColumnConfig(_grid.CurrentCell.OwningColumn);
                            if (column != null && column.SupportJumpInfo)
                            {
                                int rowIndex = _grid.CurrentCell.RowIndex;
                                int columnIndex = _grid.CurrentCell.ColumnIndex;
                                if (ShowRowNumbers) { columnIndex--; }
                                rowIndex++;
                                while (rowIndex < _data.CachedLinesCnt)
                                {
                                    if (!double.IsNaN(_data.GetLineInfo(rowIndex).cells[columnIndex].value)) { break; }
                                    rowIndex++;
                                }
                                if (rowIndex < _data.CachedLinesCnt)
                                {
                                    SetCurrentRow(rowIndex);
                                    return;
                                }
                                double shift;
                                if (_data.GetJumpInfo(columnIndex, 1, out _manualTimeSel, out shift))
                                {
                                    SetNeedUpdateData(TrackMode.SetTime);
                                    return;
                                }
                            }
                        }
                    }
                    else if (_grid.CurrentRow.Index < Math.Floor(GetVisibleRowsCount()) - 1
                        && _grid.CurrentRow.Index < _grid.RowCount - 1)
                    {
                        SetCurrentRow(_grid.CurrentRow.Index + 1);
                    }
                    else
                    {
                        SetNeedUpdateData(TrackMode.LineDown);
                    }
                    break;
                // Acts only outside read-only mode. Selected rows delete the whole row range.
                // Otherwise the current cell's value is cleared, or its row is deleted when the
                // cell's column has no data source.
                case Keys.Delete:
                    if (!ReadOnly)
                    {
                        if (_grid.SelectedRows.Count > 0)
                        {
                            int rowMin = int.MaxValue, rowMax = int.MinValue;
                            foreach (DataGridViewRow row in _grid.SelectedRows)
                            {
                                rowMin = Math.Min(rowMin, row.Index);
                                rowMax = Math.Max(rowMax, row.Index);
                            }
                            DeleteRows(rowMin, rowMax);
                        }
                        else if (_grid.CurrentCell != null)
                        {

                            DataGridViewColumn column = _grid.CurrentCell.OwningColumn;
                            if (GetColumnDataSource(column) == null)
                            {
                                DeleteRow(_grid.CurrentCell.RowIndex);
                            }
                            else
                            {
                                DeleteValue(_grid.CurrentCell);
                            }
                        }
                    }
                    break;
                // Inserts above the topmost selected row, or at the current row.
                case Keys.Insert:
                    if (!ReadOnly && _grid.CurrentCell != null)
                    {
                        int index = _grid.CurrentCell.RowIndex;
                        if (_grid.SelectedRows.Count > 0)
                        {
                            foreach (DataGridViewRow row in _grid.SelectedRows)
                            {
                                index = Math.Min(index, row.Index);
                            }
                        }
                        InsertRow(index);
                    }
                    break;
                // Ctrl+Z undoes and Ctrl+Shift+Z redoes; other modifiers may be held as well.
                case Keys.Z:
                    if ((e.Modifiers & Keys.Control) != 0 && !ReadOnly && UndoStack != null)
                    {
                        if ((e.Modifiers & Keys.Shift) == 0)
                        {
                            UndoStack.Undo();
                        }
                        else
                        {
                            UndoStack.Redo();
                        }
                    }
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// A right click on a header or an empty area opens the column menu. On a cell, it opens
        /// the edit menu when editing is allowed and the data is current. A left click on a cell's
        /// top or bottom jump strip jumps, through SetTime, to the time GetJumpInfo gives for that
        /// column and direction.
        /// </summary>
        private void _grid_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DataGridView.HitTestInfo info = _grid.HitTest(e.X, e.Y);
                if (info.Type == DataGridViewHitTestType.ColumnHeader || info.Type == DataGridViewHitTestType.None)
                {
                    ShowHeaderMenu(e);
                    return;
                }
                if (info.Type == DataGridViewHitTestType.Cell && !ReadOnly && _dataValid)
                {
                    ShowCellMenu(e);
                    return;
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                DataGridView.HitTestInfo info = _grid.HitTest(e.X, e.Y);
                if (info.Type == DataGridViewHitTestType.Cell)
                {
                    Rectangle upJumpRegion;
                    Rectangle downJumpRegion;
                    GetJumpInfoRect(info.ColumnIndex, out upJumpRegion, out downJumpRegion);

                    var column = GetColumnConfig(_grid.Columns[info.ColumnIndex]);
                    if (column != null && column.SupportJumpInfo && _data != null)
                    {
                        // The data column index excludes the row-number column.
                        int colIndex = ShowRowNumbers ? info.ColumnIndex - 1 : info.ColumnIndex;

                        double shift;
                        if ((upJumpRegion.Contains(e.Location) && _data.GetJumpInfo(colIndex, -1, out _manualTimeSel, out shift)) ||
                           (downJumpRegion.Contains(e.Location) && _data.GetJumpInfo(colIndex, 1, out _manualTimeSel, out shift)))
                        {
                            SetNeedUpdateData(TrackMode.SetTime);
                        }
                    }
                }
            }
        }

        private void _grid_MouseWheel(object sender, MouseEventArgs e)
        {
            // Scrolls one line per wheel event, whatever the size of the delta.
            SetNeedUpdateData(e.Delta > 0 ? TrackMode.LineUp : TrackMode.LineDown);
        }

        private string _toolTipText = "";
        /// <summary>
        /// Shows a tooltip over the jump strips, each strip enlarged by 2 px in every direction.
        /// The text gives the jump time in the time column's format, when there is a time column,
        /// and the shift in this column's format. The tooltip is set again only when its text
        /// changes.
        /// </summary>
        private void _grid_MouseMove(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo info = _grid.HitTest(e.Location.X, e.Location.Y);
            StringBuilder text = new StringBuilder();
            if (info.Type == DataGridViewHitTestType.Cell && _data != null)
            {
                var column = GetColumnConfig(_grid.Columns[info.ColumnIndex]);
                if (column != null && column.SupportJumpInfo)
                {
                    Rectangle downJumpRegion;
                    Rectangle upJumpRegion;
                    GetJumpInfoRect(info.ColumnIndex, out upJumpRegion, out downJumpRegion);
                    downJumpRegion.Inflate(2, 2);
                    upJumpRegion.Inflate(2, 2);

                    int colIndex = ShowRowNumbers ? info.ColumnIndex - 1 : info.ColumnIndex;
                    double shift, time;
                    if ((upJumpRegion.Contains(e.Location) && _data.GetJumpInfo(colIndex, -1, out time, out shift)) ||
                        (downJumpRegion.Contains(e.Location) && _data.GetJumpInfo(colIndex, 1, out time, out shift)))
                    {
                        if (_timeColumnConfig != null)
                        {
                            text.Append(_timeColumnConfig.ShortName).Append(": ");
                            text.Append(_timeColumnConfig.Format.ValueToString(time));
                            text.AppendLine();
                        }
                        text.Append(column.ShortName).Append(": ");
                        text.Append(column.Format.ValueToString(shift));
                    }
                }
            }

            string outText = text.ToString();
            if (_toolTipText != outText)
            {
                _toolTipText = outText;
                _toolTip.SetToolTip(_grid, outText);
            }
        }

        private void _grid_SelectionChanged(object sender, EventArgs e)
        {
            _SetupVertScrollBar();
        }

        /// <summary>
        /// Changing a width can change the height of column 0's display area, which changes how
        /// many rows fit. The window is refetched only when that height differs from the last
        /// recorded one.
        /// </summary>
        private void _grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            int height = _grid.GetColumnDisplayRectangle(0, true).Height;
            if (_prevTableHeight != height)
            {
                SetNeedUpdateData(TrackMode.PreserveLastRow);
                if (_grid.ColumnCount != 0)
                {
                    _prevTableHeight = height;
                }
            }
            _AlignVertScrollBar();
        }

        private void _grid_RowHeadersWidthChanged(object sender, EventArgs e)
        {
            _AlignVertScrollBar();
        }

        /// <summary>
        /// Any resize refetches with end-following. A non-positive height is stored as -1
        /// (unknown).
        /// </summary>
        private void _grid_Resize(object sender, EventArgs e)
        {
            SetNeedUpdateData(TrackMode.PreserveLastRow);
            if (_grid.ColumnCount != 0)
            {
                _prevTableHeight = _grid.GetColumnDisplayRectangle(0, true).Height;
                if (_prevTableHeight <= 0)
                {
                    _prevTableHeight = -1;
                }
            }
        }

        /// <summary>
        /// Semi-transparent light blue for the jump arrows, and the same colour fully opaque for
        /// the banner background.
        /// </summary>
        private static readonly PenDescr _colorPen = new PenDescr(Color.FromArgb(128, 128, 196, 255));
        private static readonly BrushDescr _colorBrushHallow = new BrushDescr(Color.FromArgb(128, 128, 196, 255));
        private static readonly BrushDescr _colorBrush = new BrushDescr(Color.FromArgb(255, 128, 196, 255));

        /// <summary>
        /// Computes a column's jump strips. The top strip starts 2 px into the first row's
        /// displayed cell and is a sixth of that cell's height tall. The bottom strip has the same
        /// height and ends 2 px above the table's bottom. For example, a cell at Y 23 that is 22 px
        /// tall gives a top strip at Y 25 of height 3, and a table height of 500 gives a bottom
        /// strip at Y 495. Both strips are empty while the grid has no rows.
        /// </summary>
        private void GetJumpInfoRect(int columnIndex, out Rectangle upJumpRegion, out Rectangle downJumpRegion)
        {
            if (_grid.Rows.Count == 0)
            {
                upJumpRegion = Rectangle.Empty;
                downJumpRegion = Rectangle.Empty;
                return;
            }
            upJumpRegion = _grid.GetCellDisplayRectangle(columnIndex, 0, false);
            downJumpRegion = upJumpRegion;
            upJumpRegion.Y += 2;
            int height = upJumpRegion.Height / 6;
            upJumpRegion.Height = height;
            int tableHeight = _prevTableHeight;
            // An unknown height is measured now and cached; when there are no columns, the grid's
            // height is used.
            if (_prevTableHeight == -1)
            {
                if (_grid.ColumnCount == 0)
                {
                    tableHeight = _grid.Height;
                }
                else
                {
                    tableHeight = _prevTableHeight = _grid.GetColumnDisplayRectangle(0, true).Height;
                    if (_prevTableHeight <= 0)
                    {
                        _prevTableHeight = -1;
                    }
                }
            }
            // Taking the minimum with the control's own height keeps the strip inside the control.
            downJumpRegion.Y = Math.Min(tableHeight, Height) - 2 - height;
            downJumpRegion.Height = height;
        }

        /// <summary>
        /// Paint runs after the grid has drawn itself. In each column with jumps, three triangles
        /// pointing up are drawn in the top strip when GetJumpInfo(-1) has a target, and three
        /// pointing down in the bottom strip for direction 1. A centred banner follows: the loading
        /// text while the window is stale, which returns early, otherwise the load-fault text after
        /// a failed read.
        /// </summary>
        private void _grid_Paint(object sender, PaintEventArgs e)
        {
            if (_data != null)
            {
                Pen pen = PenCache.Global.Get(_colorPen);
                Brush brush = BrushCache.Global.Get(_colorBrushHallow);
                for (int columnIndex = 0; columnIndex < _grid.ColumnCount; columnIndex++)
                {
                    var column = GetColumnConfig(_grid.Columns[columnIndex]);
                    if (column != null && column.SupportJumpInfo)
                    {
                        int colIndex = ShowRowNumbers ? columnIndex - 1 : columnIndex;
                        Rectangle down, up;
                        GetJumpInfoRect(columnIndex, out up, out down);

                        double time, shift;
                        if (up.Width > 0 && _data.GetJumpInfo(colIndex, -1, out time, out shift))
                        {
                            // Each triangle is four strip heights wide, and the remaining width is
                            // split into four gaps. For example, width 100 and height 3 give
                            // triangles 12 wide with gaps of 16, starting at offsets 16, 44 and
                            // 72.
                            int triWidth = up.Height * 4;
                            int triSpacing = (up.Width - 3 * triWidth) / 4;
                            for (int i = 0; i < 3; i++)
                            {
                                int left = up.Left + triSpacing * (i + 1) + triWidth * i;
                                Point[] points = new Point[4];
                                points[0].X = triWidth / 2 + left;
                                points[0].Y = up.Top;
                                points[1].X = left;
                                points[1].Y = up.Bottom;
                                points[2].X = left + triWidth;
                                points[2].Y = up.Bottom;
                                points[3] = points[0];
                                e.Graphics.FillPolygon(brush, points);
                                e.Graphics.DrawPolygon(pen, points);
                            }
                        }

                        if (down.Width > 0 && _data.GetJumpInfo(colIndex, 1, out time, out shift))
                        {
                            int triWidth = down.Height * 4;
                            int triSpacing = (down.Width - 3 * triWidth) / 4;
                            for (int i = 0; i < 3; i++)
                            {
                                int left = down.Left + triSpacing * (i + 1) + triWidth * i;
                                Point[] points = new Point[4];
                                points[0].X = triWidth / 2 + left;
                                // The apex is at the bottom, so these triangles point down.
                                points[0].Y = down.Bottom;
                                points[1].X = left;
                                points[1].Y = down.Top;
                                points[2].X = left + triWidth;
                                points[2].Y = down.Top;
                                points[3] = points[0];
                                e.Graphics.FillPolygon(brush, points);
                                e.Graphics.DrawPolygon(pen, points);
                            }
                        }
                    }
                }
            }

            // While the window is stale, the loading banner is shown instead of any fault message.
            if (!_dataValid)
            {
                string text = GraphControlLocalization.localiz_LoadingData.GetTranslation();
                SizeF textSize = e.Graphics.MeasureString(text, _grid.DefaultCellStyle.Font);
                RectangleF gfxRectText = new RectangleF(
                     _grid.ClientRectangle.Left + (_grid.ClientRectangle.Width - textSize.Width) / 2,
                     _grid.ClientRectangle.Top + (_grid.ClientRectangle.Height - textSize.Height) / 2,
                     textSize.Width, textSize.Height);
                gfxRectText.Inflate(2, 2);

                // The cached background brush comes from BrushCache and is not disposed here; the
                // foreground brush and the StringFormat are created and disposed per paint.
                Brush backBrush = BrushCache.Global.Get(_colorBrush);

                using (Brush foreBrush = new SolidBrush(_grid.DefaultCellStyle.ForeColor))
                {
                    using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
                    {
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;
                        e.Graphics.FillRectangle(backBrush, gfxRectText);
                        e.Graphics.DrawString(
                            text, _grid.DefaultCellStyle.Font, foreBrush, gfxRectText, format);
                        return;
                    }
                }
            }

            if (_fileReadFault)
            {
                string text = GraphControlLocalization.localiz_LoadFileFault.GetTranslation();
                SizeF textSize = e.Graphics.MeasureString(text, _grid.DefaultCellStyle.Font);
                RectangleF gfxRectText = new RectangleF(
                     _grid.ClientRectangle.Left + (_grid.ClientRectangle.Width - textSize.Width) / 2,
                     _grid.ClientRectangle.Top + (_grid.ClientRectangle.Height - textSize.Height) / 2,
                     textSize.Width, textSize.Height);
                gfxRectText.Inflate(2, 2);

                Brush backBrush = BrushCache.Global.Get(_colorBrush);

                using (Brush foreBrush = new SolidBrush(_grid.DefaultCellStyle.ForeColor))
                {
                    using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
                    {
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;
                        e.Graphics.FillRectangle(backBrush, gfxRectText);
                        e.Graphics.DrawString(
                            text, _grid.DefaultCellStyle.Font, foreBrush, gfxRectText, format);
                    }
                }
            }
        }

        /// <summary>
        /// Tag is the only link from a grid column to its ColumnConfig. The row-number column never
        /// gets one, so GetColumnConfig returns null for it.
        /// </summary>
        private void SetColumnConfig(DataGridViewColumn column, ColumnConfig columnConfig)
        {
            column.Tag = columnConfig;
        }

        private ColumnConfig GetColumnConfig(DataGridViewColumn column)
        {
            return column.Tag as ColumnConfig;
        }

        private IDataSourceTable GetColumnDataSource(DataGridViewColumn column)
        {
            var config = GetColumnConfig(column);
            if (config != null)
            {
                return config.DataSource;
            }
            return null;
        }

        /// <summary>
        /// Only columns whose data source is a SignalSimpleSorted can be cleared, imported,
        /// exported or time-shifted; for any other column this returns null.
        /// </summary>
        private SignalSimpleSorted GetColumnSignalForEdit(DataGridViewColumn column)
        {
            return GetColumnDataSource(column) as SignalSimpleSorted;
        }

        /// <summary>
        /// Rebuilds the column menu each time it opens, from all registered columns in sort order.
        /// Shown columns are checked and persistent ones disabled, and the previous items are
        /// destroyed first.
        /// </summary>
        private void ShowHeaderMenu(MouseEventArgs e)
        {
            var itemInfos = new List<MenuBuilder.ItemInfo>(_columns.Count);
            foreach (ColumnConfig column in _columns)
            {
                bool visible = _visibleColumns.Contains(column);
                MenuBuilder.ItemInfo info = new MenuBuilder.ItemInfo(column, column.Name, column.Group, visible);
                if (column.IsPersistent)
                {
                    info.Enabled = false;
                }
                info.ToolTipText = column.Description;
                itemInfos.Add(info);
            }
            MenuBuilder.DestroyMenu(_menuColumns, false);
            MenuBuilder builder = new MenuBuilder(itemInfos, false);
            MenuBuilder.CreateCloseMenuItem(_menuColumns);
            builder.AppendMenuItemsTo(_menuColumns);
            builder.OnItemStateChanged += _MenuBuilder_ItemStateChanged;
            _menuColumns.Show(this, e.X, e.Y);
        }

        /// <summary>
        /// A change to a menu check shows or hides the column, with undo. Persistent columns are
        /// ignored, since ShowHideColumn refuses to hide them.
        /// </summary>
        private void _MenuBuilder_ItemStateChanged(MenuBuilder.ItemInfo itemInfo)
        {
            ColumnConfig column = itemInfo.Tag as ColumnConfig;
            if (column == null) { return; }
            if (column.IsPersistent) { return; }
            ShowHideColumn(column, itemInfo.Checked);
        }

        /// <summary>
        /// Fills the three style slots from clones of the grid's default cell style. Default uses
        /// the normal text colour. Grayed uses gray text and is also used for stale cells while a
        /// fetch runs late. Error shows white on red, and dark red when selected.
        /// </summary>
        private void InitDefaultStyles()
        {
            DefaultStyles[(int)TableScreenData.CellStyle.Default] =
                new StyleOverride(_grid.DefaultCellStyle);
            DefaultStyles[(int)TableScreenData.CellStyle.Default].overrideStyle.ForeColor =
                SystemColors.ControlText;

            DefaultStyles[(int)TableScreenData.CellStyle.Grayed] =
                new StyleOverride(_grid.DefaultCellStyle);
            DefaultStyles[(int)TableScreenData.CellStyle.Grayed].overrideStyle.ForeColor =
                SystemColors.GrayText;
            DefaultStyles[(int)TableScreenData.CellStyle.Grayed].overrideStyle.SelectionForeColor =
                Color.Black;
            DefaultStyles[(int)TableScreenData.CellStyle.Grayed].overrideStyle.SelectionBackColor =
                Color.LightGray;
            
            DefaultStyles[(int)TableScreenData.CellStyle.Error] =
                new StyleOverride(_grid.DefaultCellStyle);
            DefaultStyles[(int)TableScreenData.CellStyle.Error].overrideStyle.BackColor =
                Color.Red;
            DefaultStyles[(int)TableScreenData.CellStyle.Error].overrideStyle.ForeColor =
                Color.White;
            DefaultStyles[(int)TableScreenData.CellStyle.Error].overrideStyle.SelectionForeColor =
                Color.White;
            DefaultStyles[(int)TableScreenData.CellStyle.Error].overrideStyle.SelectionBackColor =
                Color.DarkRed;
        }
        #endregion Grid

        #region Editor     
        /// <summary>
        /// Delegates to the grid, which the designer creates read-only. Edits, deletes, inserts,
        /// import and undo all check it.
        /// </summary>
        public bool ReadOnly
        {
            get { return _grid.ReadOnly; }
            set { _grid.ReadOnly = value; }
        }

        public bool IsCurrentCellInEditMode { get { return _grid.IsCurrentCellInEditMode; } }

        /// <summary>
        /// Cancels edits outside real columns, and while read-only or stale. In a column with a
        /// data source, a row whose time cell is empty sends the cursor to the time cell and
        /// cancels the edit, so the time is entered first.
        /// </summary>
        private void _grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.ColumnIndex >= _grid.ColumnCount)
            {
                e.Cancel = true;
                return;
            }

            if (ReadOnly || !_dataValid)
            {
                e.Cancel = true;
            }

            DataGridViewColumn curentCollumn = _grid.Columns[e.ColumnIndex];

            if (GetColumnDataSource(curentCollumn) == null)
            {
                return;
            }

            if (_timeColumn == null)
            {
                return;
            }

            string time = _data.GetLineInfo(e.RowIndex).cells[ShowRowNumbers ? _timeColumn.Index - 1 : _timeColumn.Index].text;

            if (String.IsNullOrEmpty(time))
            {
                _grid.CurrentCell = _grid[_timeColumn.Index, e.RowIndex];
                e.Cancel = true;
                return;
            }
        }

        private void _grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // After any edit the window is refetched, so the cells show the source's values again,
            // including the old text after a rejected entry.
            DataChanged();
        }

        /// <summary>
        /// Writes an edited cell back through DataSourceTableEditor. When read-only or without an
        /// editor, it only reloads, which discards the typed text. Blank input means NaN, which is
        /// a removal. Text the column's format can't parse keeps the cursor on the cell and
        /// reloads. All writes for one edit go into one undo step.
        /// </summary>
        private void _grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            if (ReadOnly) { DataChanged(); return; }

            DataSourceTableEditor tableEditor = GetTableData as DataSourceTableEditor;
            if (tableEditor == null) { DataChanged(); return; }

            DataGridViewColumn column = _grid.Columns[e.ColumnIndex];
            ColumnConfig columnConfig = GetColumnConfig(column);
            if (columnConfig == null)
            {
                return;
            }

            string text = "";
            if (e.Value != null)
            {
                text = e.Value.ToString().Trim();
            }
            double value;
            if (text.Length == 0)
            {
                value = double.NaN;
            }
            else if (!columnConfig.Format.StringToValue(text, out value))
            {
                _grid.CurrentCell = _grid[e.ColumnIndex, e.RowIndex];
                DataChanged();
                return;
            }

            if (UndoStack != null) { UndoStack.StartStep(); }

            double time = _data.GetLineInfo(e.RowIndex).time;

            // In the time column, NaN removes the row's line and any other value moves the line to
            // the new time, asking before it overwrites a line already at that time.
            if (column == _timeColumn)
            {
                if (double.IsNaN(value))
                {
                    tableEditor.RemoveLine(time, _visibleColumns);
                }
                else
                {
                    if (!tableEditor.SetPointTime(time, value, _visibleColumns, false))
                    {
                        if (MessageBox.Show(this, localiz_PointOverwrite_Text.GetTranslation(), 
                            localiz_PointOverwrite_Caption.GetTranslation(), 
                            MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            tableEditor.SetPointTime(time, value, _visibleColumns, true);
                        }
                        else
                        {
                            // Declining the overwrite leaves the data unchanged, reselects the
                            // row's old time and closes the undo step.
                            SetActiveRowByTime(time);
                            if (UndoStack != null) { UndoStack.EndStep(); }
                            return;
                        }
                    }

                    // Neighbour times come from the window or, at its edges, from GetJumpInfo,
                    // with open ends set to MinValue and MaxValue. If the new time keeps the row
                    // between its neighbours, the cursor goes on to the next row; otherwise it
                    // follows the moved row. For example, with rows 1, 2 and 3, editing 2 to 2.5
                    // selects 3, and editing 2 to 5 selects 5.
                    double prevTime;
                    if (e.RowIndex > 0)
                    {
                        prevTime = _data.GetLineInfo(e.RowIndex - 1).time;
                    }
                    else if (!_data.GetJumpInfo(-1, out prevTime))
                    {
                        prevTime = double.MinValue;
                    }
                    double nextTime;
                    if (e.RowIndex + 1 < _data.CachedLinesCnt)
                    {
                        nextTime = _data.GetLineInfo(e.RowIndex + 1).time;
                    }
                    else if (!_data.GetJumpInfo(1, out nextTime))
                    {
                        nextTime = double.MaxValue;
                    }

                    if (value > prevTime && value < nextTime)
                    {
                        SetActiveRowByTime(nextTime);
                    }
                    else
                    {
                        SetActiveRowByTime(value);
                    }
                }
            }
            else
            {
                // In a data column, a NaN or infinite value removes the point; any other value is
                // stored as a float. The data column index excludes the row-number column.
                int columnIndex = e.ColumnIndex;
                if (ShowRowNumbers) { columnIndex--; }

                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    tableEditor.RemovePointValue(time, _visibleColumns, columnIndex);
                }
                else
                {
                    tableEditor.SetPointValue(time, _visibleColumns, columnIndex, (float)value);
                }
            }

            if (UndoStack != null) { UndoStack.EndStep(); }
        }

        /// <summary>
        /// Очистить сигнал, связанный с этой колонкой
        /// </summary>
        /// <param name="column">Колонка, связанная с очищаемым сигналом</param>
        private void ClearSignal(System.Windows.Forms.DataGridViewColumn column)
        {
            // Requires an editable, current grid and a column belonging to this grid. The clear is
            // one undo step when a stack is set.
            if (ReadOnly || !_dataValid || column.DataGridView != _grid) { return; }

            SignalSimpleSorted signal = GetColumnSignalForEdit(column);
            if (signal == null) { return; }

            if (UndoStack != null)
            {
                UndoStack.StartStep(); signal.Clear(true, UndoStack); UndoStack.EndStep();
            }
            else
            {
                signal.Clear(true, UndoStack);
            }
        }

        public void DeleteRow(int rowInTable)
        {
            DeleteRows(rowInTable, rowInTable);
        }

        /// <summary>
        /// Turns the row range into the times of its first and last rows and removes the lines
        /// between them for the visible columns. Nothing happens when read-only, stale, without an
        /// editor, or for rows outside the window.
        /// </summary>
        public void DeleteRows(int minRowInTable, int maxRowInTable)
        {
            if (ReadOnly || !_dataValid) { return; }
            DataSourceTableEditor tableEditor = GetTableData as DataSourceTableEditor;
            if (tableEditor == null) { return; }
            if (minRowInTable < 0 || maxRowInTable >= _data.CachedLinesCnt) { return; }

            double maxTime = _data.GetLineInfo(minRowInTable).time;
            double minTime = _data.GetLineInfo(maxRowInTable).time;
            tableEditor.RemoveLines(maxTime, minTime, _visibleColumns);
        }

        /// <summary>
        /// Removes the point at the cell row's time in the cell's column. The column's index in
        /// _visibleColumns is its data column index.
        /// </summary>
        public void DeleteValue(DataGridViewCell cell)
        {
            if (ReadOnly || !_dataValid) { return; }
            DataSourceTableEditor tableEditor = GetTableData as DataSourceTableEditor;
            if (tableEditor == null) { return; }
            if (cell.RowIndex < 0 || cell.RowIndex >= _data.CachedLinesCnt) { return; }

            double time = _data.GetLineInfo(cell.RowIndex).time;
            int index = _visibleColumns.IndexOf(GetColumnConfig(cell.OwningColumn));
            tableEditor.RemovePointValue(time, _visibleColumns, index);
        }

        /// <summary>
        /// Adds an empty line to the shown window at rowIndex and opens the time cell for editing.
        /// With a fetch pending or not yet applied, it only repaints, and the insert is dropped. If
        /// the window now holds more lines than fit on screen, the last one is dropped; otherwise
        /// the grid's row count follows the window.
        /// </summary>
        public void InsertRow(int rowIndex)
        {
            if (ReadOnly || !_dataValid) { return; }

            lock (this)
            {
                if (_upd.Data != null || _dataChanged)
                {
                    _grid.Invalidate();
                    return;
                }

                if (_timeColumn == null) { return; }

                if (_data.InsertEmptyLine(rowIndex, _visibleColumns))
                {
                    int visibleRowCount = (int)Math.Ceiling(GetVisibleRowsCount());
                    if (_data.CachedLinesCnt > visibleRowCount)
                    {
                        _data.RemoveLastRow(_visibleColumns);
                    }
                    else
                    {
                        _grid.RowCount = _data.CachedLinesCnt;
                    }
                }
                _grid.Invalidate();
                _grid.CurrentCell = _grid[_timeColumn.Index, rowIndex];
            }
            // Editing starts after the lock is released, once the cursor is on the time cell.
            _grid.BeginEdit(true);
        }
        #endregion Editor

        #region Menu
        /// <summary>
        /// Raised by ShowHideColumn after each change it makes.
        /// </summary>
        public delegate void delegColumnVisibilityChange(ColumnConfig column, bool visible);
        public event delegColumnVisibilityChange OnColumnVisibilityChange;

        /// <summary>
        /// Moves the cursor to the clicked cell, then sets up the menu items. The editing items are
        /// off for the time and row-number columns, and when there is no time column. Otherwise
        /// Clear and Export need points, Delete needs a value in the cell, and Insert needs a row
        /// time below double.MaxValue. Undo and Redo are shown only when there is an UndoStack.
        /// </summary>
        private void ShowCellMenu(MouseEventArgs e)
        {
            DataGridView.HitTestInfo info = _grid.HitTest(e.X, e.Y);
            _grid.CurrentCell = _grid[info.ColumnIndex, info.RowIndex];
            DataGridViewColumn column = _grid.CurrentCell.OwningColumn;
            if (_timeColumn == null || _timeColumn == column || _rowNumberColumn == column)
            {
                _tsmiClear.Enabled = false;
                _tsmiInsert.Enabled = false;
                _tsmiDelete.Enabled = false;
                _tsmiImport.Enabled = false;
                _tsmiExport.Enabled = false;
            }
            else
            {
                TableScreenData.TextLine row = _data.GetLineInfo(info.RowIndex);
                int columnIndex = ShowRowNumbers ? info.ColumnIndex - 1 : info.ColumnIndex;
                long pointsCnt = GetColumnDataSource(column).PointsCnt;
                _tsmiClear.Enabled = pointsCnt != 0;
                _tsmiDelete.Enabled = !String.IsNullOrEmpty(row.cells[columnIndex].text);
                _tsmiInsert.Enabled = row.time < double.MaxValue;
                _tsmiImport.Enabled = true;
                _tsmiExport.Enabled = pointsCnt != 0;
            }
            _tsmiTimeShift.Enabled = (_rowNumberColumn != column);

            _tsmiUndo.Visible = (UndoStack != null);
            _tsmiRedo.Visible = (UndoStack != null);
            _tsmiUndo.Enabled = (UndoStack != null && UndoStack.UndoCount > 0);
            _tsmiRedo.Enabled = (UndoStack != null && UndoStack.RedoCount > 0);
            _menu.Show(this, e.X, e.Y);
        }

        private void _tsmiInsert_Click(object sender, EventArgs e)
        {
            if (_grid.CurrentCell == null) { return; }
            int index = _grid.CurrentCell.RowIndex;
            if (_grid.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in _grid.SelectedRows)
                {
                    index = Math.Min(index, row.Index);
                }
            }
            InsertRow(index);
        }

        /// <summary>
        /// Unlike the Del key, this deletes whole rows and never a single value.
        /// </summary>
        private void _tsmiDelete_Click(object sender, EventArgs e)
        {
            if (ReadOnly || !_dataValid) { return; }

            if (_grid.SelectedRows.Count > 0)
            {
                int rowMin = int.MaxValue, rowMax = int.MinValue;
                foreach (DataGridViewRow row in _grid.SelectedRows)
                {
                    rowMin = Math.Min(rowMin, row.Index);
                    rowMax = Math.Max(rowMax, row.Index);
                }
                DeleteRows(rowMin, rowMax);
            }
            else if (_grid.CurrentCell != null)
            {
                DeleteRow(_grid.CurrentCell.RowIndex);
            }
        }

        private void _tsmiClear_Click(object sender, EventArgs e)
        {
            if (_grid.CurrentCell != null)
            {
                ClearSignal(_grid.CurrentCell.OwningColumn);
            }
        }

        /// <summary>
        /// Turns empty text into 0, replaces commas with dots, removes spaces and parses with the
        /// invariant culture. For example, "1 234,5" becomes "1234.5", which parses to 1234.5. Text
        /// that still fails to parse gives NaN.
        /// </summary>
        private double ParseDouble(string value)
        {
            if (String.IsNullOrEmpty(value)) { return 0; }
            value = value.Replace(',', '.').Replace(" ", "");
            double result;
            if (!double.TryParse(value, System.Globalization.NumberStyles.Float,
                System.Globalization.NumberFormatInfo.InvariantInfo, out result))
            {
                return double.NaN;
            }
            return result;
        }

        /// <summary>
        /// Replaces the column's signal with samples read from a text file, one time/value pair per
        /// line, with fields separated by spaces, tabs or ';'. The split on CR and LF drops empty
        /// lines, so line numbers in messages count non-empty lines. The first line may be a
        /// header, so its errors are skipped; a bad later line aborts with a message naming it. The
        /// samples are sorted by time, and the signal is cleared and refilled in one undo step.
        /// </summary>
        private void _tsmiImport_Click(object sender, EventArgs e)
        {
            if (ReadOnly || !_dataValid || _grid.CurrentCell == null) { return; }
            DataGridViewColumn column = _grid.CurrentCell.OwningColumn;
            SignalSimpleSorted signal = GetColumnSignalForEdit(column);
            if (signal == null) { return; }
            _grid.CancelEdit();
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = localiz_OpenDlg_FileFormatFilters.GetTranslation();
            if (dlg.ShowDialog() != DialogResult.OK) { return; }
            List<DataSample> samples = new List<DataSample>(128000);
            try
            {
                string[] lines = File.ReadAllText(dlg.FileName).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length == 0)
                {
                    throw new Exception(localiz_OpenDlgErr_InvalidFileFormat.GetTranslation());
                }
                for (int i = 0; i < lines.Length; i++)
                {
                    if (String.IsNullOrEmpty(lines[i])) { continue; }
                    string[] columns = lines[i].Split(" \t;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (columns.Length != 2)
                    {
                        if (i != 0)
                        {
                            throw new Exception(String.Format("Error in line {0}", i + 1));
                        }
                    }
                    else
                    {
                        double time = ParseDouble(columns[0]);
                        double value = ParseDouble(columns[1]);

                        if (double.IsNaN(time) || double.IsInfinity(time))
                        {
                            if (i != 0)
                            {
                                throw new Exception(String.Format(localiz_OpenDlgErr_InvalidPoint.GetTranslation(), columns[0], i + 1));
                            }
                        }
                        else if (double.IsNaN(value) || double.IsInfinity(value))
                        {
                            if (i != 0)
                            {
                                throw new Exception(String.Format(localiz_OpenDlgErr_InvalidPoint.GetTranslation(), columns[1], i + 1));
                            }
                        }
                        else
                        {
                            samples.Add(new DataSample(time, (float)value));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, localiz_OpenDlgFailed_Text.GetTranslation());
                return;
            }

            // After sorting, equal times are adjacent, and all but one of each are dropped; for
            // example, times 1, 2, 2, 3 leave 1, 2, 3.
            samples.Sort(DataSample.TimeCompare);
            for (int i = 1; i < samples.Count; i++)
            {
                if (samples[i - 1].Time == samples[i].Time)
                {
                    samples.RemoveAt(i);
                    i--;
                }
            }
            if (samples.Count == 0)
            {
                MessageBox.Show(this, 
                    localiz_OpenDlgErr_NoData.GetTranslation(), 
                    localiz_OpenDlgFailed_Text.GetTranslation());
                return;
            }

            if (UndoStack != null) { UndoStack.StartStep(); }
            signal.Clear(false, UndoStack);
            signal.InsertSamples(samples, UndoStack);
            if (UndoStack != null) { UndoStack.EndStep(); }
        }

        /// <summary>
        /// Writes the column's signal as text: a header line of 't' plus the column name, then one
        /// time/value line per sample. The separator comes from the chosen file filter. Nothing is
        /// written when the signal has no points.
        /// </summary>
        private void _tsmiExport_Click(object sender, EventArgs e)
        {
            if (!_dataValid || _grid.CurrentCell == null) { return; }
            DataGridViewColumn column = _grid.CurrentCell.OwningColumn;
            SignalSimpleSorted signal = GetColumnSignalForEdit(column);
            if (signal == null) { return; }
            _grid.CancelEdit();

            if (signal.PointsCnt == 0)
            {
                MessageBox.Show(this, 
                    localiz_SaveDlgErr_NoData.GetTranslation(), 
                    localiz_SaveDlgFailed_Text.GetTranslation());
                return;
            }


            StringBuilder text = new StringBuilder(128000);

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = localiz_SaveDlg_FileFormatFilters.GetTranslation();
            dlg.DefaultExt = "txt";
            if (dlg.ShowDialog() != DialogResult.OK) { return; }
            try
            {
                DataSample[] samples = null;
                // The whole signal is read in one call, with its point count cast to int.
                if (!signal.GetTableData(0, (int)signal.PointsCnt, ref samples))
                {
                    throw new FileLoadException();
                }

                char[] columnSeparators = new[] { '\t', ';' };
                // FilterIndex is 1-based: filter 1 (tab-separated) gives '\t', filter 2 (CSV) gives
                // ';'; clamping maps any index to one of the two separators.
                char columnSeparator = columnSeparators[Math.Min(Math.Max(dlg.FilterIndex - 1, 0), columnSeparators.Length - 1)];
                // Import reads this header back as its first line; 't' doesn't parse as a number,
                // and the first line's errors are skipped.
                text.Append("t").Append(columnSeparator).AppendLine(column.Name);
                foreach (DataSample sample in samples)
                {
                    // The invariant format writes '.' as the decimal mark, which ParseDouble reads
                    // back on import.
                    text.AppendLine(String.Format(
                        System.Globalization.NumberFormatInfo.InvariantInfo,
                        "{0}{1}{2}", sample.Time, columnSeparator, sample.Value));
                }
                if (text.Length == 0)
                {
                    throw new Exception(localiz_SaveDlgErr_EmptyTable.GetTranslation());
                }
                File.WriteAllText(dlg.FileName, text.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, localiz_SaveDlgFailed_Text.GetTranslation());
            }
        }

        private void _tsmiUndo_Click(object sender, EventArgs e)
        {
            if (ReadOnly || UndoStack == null) { return; }
            UndoStack.Undo();
        }

        private void _tsmiRedo_Click(object sender, EventArgs e)
        {
            if (ReadOnly || UndoStack == null) { return; }
            UndoStack.Redo();
        }

        /// <summary>
        /// Asks for a shift and moves points from the current row's time onward. On the time
        /// column, every column is shifted except the row-number and time columns; on any other
        /// column, only that column is shifted. The whole shift is one undo step.
        /// </summary>
        private void _tsmiTimeShift_Click(object sender, EventArgs e)
        {
            if (_grid.CurrentCell == null || _data == null) { return; }
            int rowIndex = _grid.CurrentCell.RowIndex;
            TableScreenData.TextLine row = _data.GetLineInfo(rowIndex);
            if (row == null) { return; }
            int columnIndex = _grid.CurrentCell.ColumnIndex;
            if (columnIndex < 0 || columnIndex >= _grid.ColumnCount) { return; }
            DataGridViewColumn column = _grid.Columns[columnIndex];
            ColumnConfig collumnConfig = GetColumnConfig(column);
            if (collumnConfig == null) { return; }
            double shift;
            using (TimeShiftDialog dlg = new TimeShiftDialog())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) { return; }
                shift = dlg.TimeShift;
            }

            if (UndoStack != null) { UndoStack.StartStep(); }

            if (collumnConfig == _timeColumnConfig)
            {
                foreach (DataGridViewColumn needShiftColumn in _grid.Columns)
                {
                    if (needShiftColumn == _rowNumberColumn || needShiftColumn == _timeColumn) { continue; }
                    ApplyTimeShift(needShiftColumn, row.time, shift);
                }
            }
            else
            {
                ApplyTimeShift(column, row.time, shift);
            }

            if (UndoStack != null) { UndoStack.EndStep(); }
        }

        /// <summary>
        /// Moves the points from time up to +∞ by shift, recorded on the UndoStack. Columns without
        /// a SignalSimpleSorted are skipped.
        /// </summary>
        private void ApplyTimeShift(DataGridViewColumn column, double time, double shift)
        {
            SignalSimpleSorted signalForEdit = GetColumnSignalForEdit(column);
            if (signalForEdit != null)
            {
                signalForEdit.MovePoints(time, double.PositiveInfinity, shift, UndoStack);
            }
        }

        #endregion Menu
    }
}
