/*
 * Hosts a table editor beside a graph plot so that a caller's set of editable graphs can be viewed
 * and edited both as columns and as curves. SetData turns each SimpleEditableGraph into a
 * SignalSimpleSorted. That signal feeds both a plotted SimpleGraph and a table ColumnConfig, and
 * all of these sit in parallel arrays indexed by the graph's position after sorting. GetData reads
 * the edited signals back into the same graph objects. The New and Import toolbar handlers and the
 * Signals menu group their changes into single steps on the table's undo stack, and Export writes
 * the visible signals to a text file. Table column visibility drives graph visibility, and the
 * graph cursor drives the table's active row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Altalia.Common;
using Altalia.Menu;
using Altalia.Signals;
using System.Drawing;
using Altalia.GraphComponent.Signals;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Table;
using Altalia.GraphComponent.Editor.Undo;
using Altalia.Globalization;
using System.IO;
using System.Globalization;

namespace Altalia.GraphComponent.Editor
{
    public partial class GraphEditorControl : UserControl
    {
        /// <summary>
        /// Translated toolbar and dialog texts shared by all instances. InitializeLocalizations
        /// creates them once, and _ApplyResources reads them.
        /// </summary>
        private static LocalizSentence localiz_MnuExport_Text;
         private static LocalizSentence localiz_MnuExport_Tooltip;
         private static LocalizSentence localiz_MnuImport_Text;
         private static LocalizSentence localiz_MnuImport_Tooltip;
         private static LocalizSentence localiz_MnuNew_Text;
         private static LocalizSentence localiz_MnuNew_Tooltip;
         private static LocalizSentence localiz_MnuSignals_Text;
         private static LocalizSentence localiz_ClearHiddenGraphs_Text;
         private static LocalizSentence localiz_ClearHiddenGraphs_Caption;

        

        /// <summary>
        /// Menu builder created when the Signals drop-down opens. DropDownClosed reads its checked
        /// states and then resets it to null, so a close without a preceding open does nothing.
        /// </summary>
        private MenuBuilder _lastShownSignalsMenuBuilder;
        /// <summary>
        /// Bold variant of the default font, used to mark signals that hold data in the Signals
        /// menu. It is created on the first menu opening and disposed in Dispose.
        /// </summary>
        private Font _defaultBoldFont;

        /// <summary>
        /// Preferred size of the graph panel, used by GetBestWidth and ApplyBestSplitterPos.
        /// </summary>
        private static int _bestGraphHeight = 300;
        /// <summary>
        /// Width is the height times the golden ratio: 300 * (sqrt(5) + 1) / 2 is about 485.4,
        /// which rounds to 485.
        /// </summary>
        private static int _bestGraphWidth = (int)Math.Round(_bestGraphHeight * (Math.Sqrt(5.0) + 1.0) / 2.0);

        // Control for showing on-screen magnitudes.
        public GraphControl GraphControl
        {
            // Exposes the inner plot so callers can configure it directly.
            get { return _GraphControl; }
        }

        // All graphs used in this control.
        private SimpleEditableGraph[] _graphs = new SimpleEditableGraph[0];
        
        // All signals used in this control to store data.
        private SignalSimpleSorted[] _signals = new SignalSimpleSorted[0];
        
        // Graphs in the graph editor, where signals are given to.
        private SimpleGraph[] _graphSignals = new SimpleGraph[0];
        
        // Columns for table control
        private ColumnConfig[] _tableColumns = new ColumnConfig[0];

        // Constructor.
        /// <summary>
        /// Initializes a instance of GraphEditorControl.
        /// </summary>
        public GraphEditorControl()
        {
            // The static texts must exist before _ApplyResources runs at the end of the
            // constructor, and InitializeComponent must run before anything below touches the
            // child controls.
            InitializeLocalizations();
            InitializeComponent();

            // Setup graph editor
            _GraphControl.TrackX = true;
            _GraphControl.TrackY = true;
            _GraphControl.XRangeToTrack = double.PositiveInfinity;
            _GraphControl.ShowXLabels = false;
            _GraphControl.ShowMarkers = false;
            // Puts a separator first in the graph's own tool strip, which is then hidden a few
            // lines below through ShowToolStrip.
            _GraphControl.InsertToolStripItem(new ToolStripSeparator(), 0);

            // The table's data source is a DataSourceTableEditor whose UndoStack is bound to the
            // table control. _SubscribeDelegates and the toolbar handlers later cast GetTableData
            // back to this type.
            DataSourceTableEditor tableEditor = new DataSourceTableEditor();
            tableEditor.UndoStack = new UndoStack(_TableEditorControl);
            _TableEditorControl.GetTableData = tableEditor;

            _GraphControl.ShowToolStrip = false;
            
            // Overrides the designer's ReadOnly = true so the table starts editable. This
            // control's own ReadOnly property also switches New and Import.
            _TableEditorControl.ReadOnly = false;
            
            // Sets the initial enabled state of Undo and Redo before the undo stack has raised any
            // change event.
            _UpdateUndoRedoState(null, EventArgs.Empty);
            
            _ApplyResources();
            // Subscriptions come last, after the data source and undo stack they attach to have
            // been created.
            _SubscribeDelegates();
        }
        
        /// <summary>
        /// Wires data changes from the table data source into the table, undo-stack changes into
        /// the Undo and Redo buttons, column visibility into graph visibility, the graph cursor
        /// into the table row, and culture changes into the toolbar texts. _UnsubscribeDelegates
        /// reverses each of these.
        /// </summary>
        private void _SubscribeDelegates()
        {
            DataSourceTableEditor tableEditor = _TableEditorControl.GetTableData as DataSourceTableEditor;
            
            tableEditor.OnDataChanged += _TableEditorControl.DataChanged;
            tableEditor.UndoStack.Changed += _UpdateUndoRedoState;
            
            _TableEditorControl.OnColumnVisibilityChange += _tableEditor_OnColumnVisibilityChange;
            
            _GraphControl.CursorMoved += _GraphControl_CursorMoved;
            
            // OnCultureChanged is reached through the LocalizationMan type, so the event holds a
            // reference to this control until _UnsubscribeDelegates removes the handler.
            LocalizationMan.OnCultureChanged += _ApplyResources;
        }
        
        /// <summary>
        /// Called from Dispose. Besides the control-level handlers, it detaches every signal's
        /// data-change handlers and leaves _signals empty.
        /// </summary>
        private void _UnsubscribeDelegates()
        {
            DataSourceTableEditor tableEditor = _TableEditorControl.GetTableData as DataSourceTableEditor;
            
            tableEditor.OnDataChanged -= _TableEditorControl.DataChanged;
            tableEditor.UndoStack.Changed -= _UpdateUndoRedoState;
            
            _TableEditorControl.OnColumnVisibilityChange -= _tableEditor_OnColumnVisibilityChange;
            
            _GraphControl.CursorMoved -= _GraphControl_CursorMoved;
            
            LocalizationMan.OnCultureChanged -= _ApplyResources;
            
            foreach(SignalSimpleSorted signal in _signals)
            {
                _UnsubscribeSignalDelegates(signal);
            }
            _signals = new SignalSimpleSorted[0];
        }
        
        /// <summary>
        /// Each signal notifies both views, so any change to the signal's data refreshes both the
        /// plot and the table.
        /// </summary>
        private void _SubscribeSignalDelegates(SignalSimpleSorted signal)
        {
            signal.OnDataChanged += _GraphControl.DataChanged;
            signal.OnDataChanged += _TableEditorControl.DataChanged;
        }
        
        /// <summary>
        /// Must mirror _SubscribeSignalDelegates. SetData calls it on the old signals before
        /// replacing the array.
        /// </summary>
        private void _UnsubscribeSignalDelegates(SignalSimpleSorted signal)
        {
            signal.OnDataChanged -= _GraphControl.DataChanged;
            signal.OnDataChanged -= _TableEditorControl.DataChanged;
        }

        /// <summary>
        /// Static and shared across instances. The lock on LocalizationMan.Inst, together with the
        /// null check on the first field, creates the sentences only once even when several
        /// controls are built at the same time; all fields are assigned inside the same locked
        /// block.
        /// </summary>
        private static void InitializeLocalizations()
        {
            // TableViewerControl's sentences are needed too: _ApplyResources reads its Undo and
            // Redo texts, and the import and export handlers read its dialog and error texts.
            TableViewerControl.InitializeLocalizations();
            
            lock(LocalizationMan.Inst)
            {
                if(localiz_MnuExport_Text!=null)
                    return;
                
                localiz_MnuExport_Text = new LocalizSentence(
                    "en", "&Export",
                    "ru", "&Сохранить",
                    "de", "&Exportieren"
                    );
                
                localiz_MnuExport_Tooltip = new LocalizSentence(
                    "en", "Export to file",
                    "ru", "Сохранить данные в файл",
                    "de", "Zu Datei exportieren"
                                );
                
                localiz_MnuImport_Text = new LocalizSentence(
                    "en", "&Import",
                    "ru", "&Загрузить",
                    "de", "&Importieren"
                    );
                
                localiz_MnuImport_Tooltip = new LocalizSentence(
                    "en", "Import from file",
                    "ru", "Загрузить данные из файла",
                    "de", "Von Datei importieren"
                                );
                
                localiz_MnuNew_Text = new LocalizSentence(
                    "en", "&New",
                    "ru", "&Очистить",
                    "de", "&Neu"
                    );
                
                localiz_MnuNew_Tooltip = new LocalizSentence(
                    "en", "New table",
                    "ru", "Создать новую таблицу",
                    "de", "Neue Tabelle"
                                );
                
                localiz_MnuSignals_Text = new LocalizSentence(
                    "en", "Signals",
                    "ru", "Сигналы",
                    "de", "Signale"
                                );
                
                // _menuSignals_DropDownClosed fills {0} with the comma-separated names of the
                // newly hidden signals that still hold data.
                localiz_ClearHiddenGraphs_Text= new LocalizSentence(
                        "en", "Some hidden signals contain data points:\n{0}\nWould you like to clear them?",
                        "ru", "Некоторые из скрываемых сигналов содержат данные:\n{0}\nУдалить их?",
                        "de", "Einige versteckte Signale enthalten Datenpunkte:\n{0}\nWollen Sie sie löschen?"
                    );
                
                localiz_ClearHiddenGraphs_Caption= new LocalizSentence(
                        "en", "Removing signals",
                        "ru", "Удаление сигналов",
                        "de", "Löschen von Signalen"
                    );
            }
        }
        
        /// <summary>
        /// Rewrites every toolbar caption in the current culture. It runs once from the constructor
        /// and again on each culture change. Undo and Redo show only images, so their text is
        /// reused as the tooltip.
        /// </summary>
        private void _ApplyResources()
        {
            _tsbExport.Text = localiz_MnuExport_Text.GetTranslation();
            _tsbExport.ToolTipText = localiz_MnuExport_Tooltip.GetTranslation();
            _tsbImport.Text = localiz_MnuImport_Text.GetTranslation();
            _tsbImport.ToolTipText = localiz_MnuImport_Tooltip.GetTranslation();
            _tsbNew.Text = localiz_MnuNew_Text.GetTranslation();
            _tsbNew.ToolTipText = localiz_MnuNew_Tooltip.GetTranslation();
            _tsbUndo.Text = TableViewerControl.localiz_MnuUndo_Text.GetTranslation();
            _tsbUndo.ToolTipText = _tsbUndo.Text;
            _tsbRedo.Text = TableViewerControl.localiz_MnuRedo_Text.GetTranslation();
            _tsbRedo.ToolTipText = _tsbRedo.Text;
            _menuSignals.Text = localiz_MnuSignals_Text.GetTranslation();            
        }

        // On change of cursor position.
        private void _GraphControl_CursorMoved(MarkerPosInfo e)
        {
           // Keeps the table's active row at the X position (time) under the graph cursor.
           _TableEditorControl.SetActiveRowByTime(e.Position.X);
        }
        
        // Update data in graph & table editor controls.
        /// <summary>
        /// Sets the input data into the graph & table editor control.
        /// </summary>
        /// <param name="xName">Name of X coordinate.</param>
        /// <param name="xUnits">X coordinate units.</param>
        /// <param name="graphs">Array of graphs.</param>
        public void SetData(string xName, string xUnits, SimpleEditableGraph[] graphs)
        {
            // Sorts the caller's array in place using SimpleEditableGraph's own ordering. From
            // here on, index i links _graphs[i], _signals[i], _graphSignals[i] and
            // _tableColumns[i], and GetData later returns this same array.
            Array.Sort(graphs);
        
            _graphs = graphs;
            
            // Old signals are detached before the arrays are replaced, so they stop pushing
            // updates into the views.
            foreach(SignalSimpleSorted signal in _signals)
            {
                _UnsubscribeSignalDelegates(signal);
            }
            _signals = new SignalSimpleSorted[graphs.Length];
            
            _graphSignals = new SimpleGraph[graphs.Length];
            _tableColumns = new ColumnConfig[graphs.Length];
            // Both views are emptied before rebuilding. The table's first column is then the time
            // column added just below, ahead of every signal column.
            _GraphControl.ClearAll();
            _TableEditorControl.ClearColumns();

            _GraphControl.XAxis.Name = xName;
            _GraphControl.XAxis.Units = xUnits;
            
            // A lone graph is made visible whatever its Enabled flag was.
            if(graphs.Length==1)
            {
                graphs[0].Enabled = true;
            }
            
            ValueFormater timeFormater = new TimeFormater(false);
            _TableEditorControl.AddTimeColumn(ColumnConfig.CreateTimeColumn(xName, xUnits, timeFormater), null, true, false);
            
            for(int i=0; i<_graphs.Length; i++)
            {
                SimpleEditableGraph graph = _graphs[i];
                
                SignalSimpleSorted signalSimpleSorted = new SignalSimpleSorted();
                _signals[i] = signalSimpleSorted;

                // Points are copied into DataSample values with Y narrowed to float. A null or
                // empty Points array leaves the signal empty.
                if(graph.Points!=null && graph.Points.Length!=0)
                {
                    DataSample[] samples = new DataSample[graph.Points.Length];
                    for(int k=0; k<graph.Points.Length; k++)
                    {
                        samples[k].Time = graph.Points[k].X;
                        samples[k].Value = (float)graph.Points[k].Y;
                    }
                    
                    signalSimpleSorted.AddSamples(
                        new List<DataSample>(samples));
                }
                
                // Subscribed after the initial AddSamples; instead of a refresh per signal, both
                // views are refreshed once at the end of SetData.
                _SubscribeSignalDelegates(signalSimpleSorted);
                
                SimpleGraph graphSignal = new SimpleGraph(graph.Name, graph.Units);
                graphSignal.Plotter = new PlotterY_t(signalSimpleSorted, 
                    new Altalia.Themes.ThemePen(graph.GraphColor),  graph.LineStyle);
                // The index tag matches the Tag given to this graph's column below.
                graphSignal.Tag = i;
                graphSignal.Group = graph.Group;
                // Plot visibility starts from Enabled, the same flag that sets the column's
                // initial visibility in AddColumn below.
                graphSignal.Visible = graph.Enabled;
                _graphSignals[i]  = graphSignal;
                
                _GraphControl.AddGraph(graphSignal);
                
                // Set again on every iteration; the interval of 100 replaces the 500 set in
                // InitializeComponent.
                _GraphControl.DeferDataUpdate = true;
                _GraphControl.DeferDataUpdateInterval = 100;
                
                string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                ValueFormater columnFormater;
                // A negative precision combined with °C units selects the fixed pattern "##0.0";
                // every other graph uses its own ValueFormat. Both formatters use the current
                // culture's decimal separator.
                if(graph.PrecisionDecimals<0 && graph.Units=="°C")
                {
                    columnFormater = new SimpleFormater("##0.0", decimalSeparator);
                }
                else
                {
                    columnFormater = new SimpleFormater(graph.ValueFormat, decimalSeparator);
                }
                // The same SignalSimpleSorted is the plotter's data and this column's table
                // source, so the graph and the column read the same samples.
                ColumnConfig columnConfig = new ColumnConfig((IDataSourceTable)signalSimpleSorted, graph.Name, graph.Units, graph.Group, columnFormater, false, true, ColumnConfig.Interpolation.None);
                // _tableEditor_OnColumnVisibilityChange reads this index back from the column Tag;
                // it ignores columns without a Tag.
                columnConfig.Tag = i;
                
                // A null or empty SortKey becomes an empty string.
                String sortKey = "";
                if(!String.IsNullOrEmpty(graph.SortKey))
                    sortKey = graph.SortKey;
                _tableColumns[i] = columnConfig;
                _TableEditorControl.AddColumn(columnConfig, sortKey, graph.Enabled, false);
            }
            
            // One refresh of both views after all signals are in place.
            _GraphControl.DataChanged();
            _TableEditorControl.DataChanged();
        }
        
        /// <summary>
        /// Preferred control width: the table's best width plus the graph width of 485 plus the
        /// splitter gap, capped at limitMaxWidth. With the designer sizes, 629 - 209 - 416 gives a
        /// gap of 4, so a table best width of 150 yields 639, and a limit of 600 returns 600.
        /// </summary>
        public int GetBestWidth(int limitMaxWidth)
        {
            int splitterWidth = Width - _SplitContainer.Panel1.Width - _SplitContainer.Panel2.Width;
            return Math.Min(
                _TableEditorControl.GetBestWidth()+_bestGraphWidth+splitterWidth,
                limitMaxWidth);
        }
        
        /// <summary>
        /// Puts the splitter at the table's best width when the table, the gap and a 485-wide graph
        /// all fit. Otherwise it keeps the graph at 485 and gives the table what is left. With
        /// Width 629 and a gap of 4, a table best width of 200 needs 689, so the splitter goes to
        /// 629 - 4 - 485 = 140; if that result is 0 or less, the splitter stays where it is.
        /// </summary>
        public void ApplyBestSplitterPos()
        {
            int splitterWidth = Width - _SplitContainer.Panel1.Width - _SplitContainer.Panel2.Width;
            int tableEditorBestWidth = _TableEditorControl.GetBestWidth();
            if(tableEditorBestWidth+_bestGraphWidth+splitterWidth <= Width)
            {
                _SplitContainer.SplitterDistance = tableEditorBestWidth;
            }
            else
            {
                int maxSplitterPos = Width - splitterWidth - _bestGraphWidth;
                if(maxSplitterPos>0)
                    _SplitContainer.SplitterDistance = maxSplitterPos;
            }
            
            // After the splitter moves, the graph is fitted to its new size vertically.
            _GraphControl.FitToWindowY(null, -1);
        }
        
        /// <summary>
        /// Writes the edited signal data back into the graph objects given to SetData and returns
        /// that same array. A signal with no points gets an empty Points array and Enabled false.
        /// Any signal with points gets Enabled true, whether or not its column was hidden.
        /// </summary>
        public SimpleEditableGraph[] GetData()
        {
            // Buffer passed by ref to GetTableData and reused for every signal; each points array
            // is sized from that signal's PointsCnt.
            DataSample[] samples = null;
            
            for(int i=0; i<_signals.Length; i++)
            {
                SignalSimpleSorted signal = _signals[i];
                
                PointD[] points;
                
                if(signal.PointsCnt==0)
                {
                    _graphs[i].Enabled = false;
                    points = new PointD[0];
                }
                else
                {
                    _graphs[i].Enabled = true;
                    // Reads all PointsCnt samples starting at row 0.
                    signal.GetTableData(0, (int)signal.PointsCnt, ref samples);
                    
                    points = new PointD[signal.PointsCnt];
                    int k = 0;
                    foreach(DataSample sample in samples)
                    {
                        points[k++] = new PointD(sample.Time, sample.Value);
                    }
                }
                
                _graphs[i].Points = points;
            }
            
            return _graphs;
        }
        
        public bool ShowMarkers
        {
            get { return _GraphControl.ShowMarkers; }
            set { _GraphControl.ShowMarkers = value; }
        }
        
        /// <summary>
        /// The table's read-only flag is the only store for this state. Setting it also disables
        /// New and Import, while Export, Undo, Redo and the Signals menu stay enabled.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _TableEditorControl.ReadOnly;
            }
            set
            {
                _TableEditorControl.ReadOnly = value;               
                _tsbNew.Enabled = !ReadOnly;
                _tsbImport.Enabled = !ReadOnly;
            }
        }
        
        public bool IsCurrentCellInEditMode
        {
            get{ return _TableEditorControl.IsCurrentCellInEditMode; }
        }
        
        /// <summary>
        /// Runs when the table reports a column shown or hidden. The column Tag gives the graph
        /// index, and that graph's Enabled flag and plot visibility then follow the column.
        /// Untagged columns, out-of-range indices and calls that change nothing return early.
        /// </summary>
        private void _tableEditor_OnColumnVisibilityChange(ColumnConfig column, bool visible)
        {
            if(column.Tag==null)
                return;
            int id = (int)column.Tag;
            
            if(id<0 || id>=_graphs.Length)
                return;
                
            if(_graphs[id].Enabled == visible)
                return;
            
            _graphs[id].Enabled = visible;            
            
            SimpleGraph tableEditorGraph = _graphSignals[id];
            if(tableEditorGraph!=null)
            {
                _GraphControl.ShowHideGraph(tableEditorGraph, visible);
            }
        }
        
        /// <summary>
        /// Empties every signal and the table editor's SignalForEmptyPoints as one undo step, so a
        /// single Undo restores all of them. The handler does not check ReadOnly itself; the
        /// ReadOnly setter disables its button instead.
        /// </summary>
        private void _tsbNew_Click(object sender, EventArgs e)
        {
            if(_TableEditorControl.UndoStack != null)
                _TableEditorControl.UndoStack.StartStep();
            
            foreach(SignalSimpleSorted signal in _signals)
            {
                signal.Clear(false, _TableEditorControl.UndoStack);
            }
            
            DataSourceTableEditor tableEditor = _TableEditorControl.GetTableData as DataSourceTableEditor;
            if(tableEditor != null)
            {
                tableEditor.SignalForEmptyPoints.Clear(false, _TableEditorControl.UndoStack);
            }
            
            if(_TableEditorControl.UndoStack != null)
                _TableEditorControl.UndoStack.EndStep();
            
            _GraphControl.DataChanged();
            _TableEditorControl.DataChanged();
        }
        
        /// <summary>
        /// Writes the visible signals that hold data to a text file. The file has a header row of
        /// "t" followed by the signal names, then one row per distinct time across all signals,
        /// with fields joined by a tab or ';'. When no such signal exists, an error is shown and
        /// the method returns before the dialog opens.
        /// </summary>
        private void _tsbExport_Click(object sender, EventArgs e)
        {
            int graphs_cnt = 0;
            
            for(int i=0; i<_graphs.Length; i++)
            {
                if(_graphs[i].Enabled && _signals[i].PointsCnt!=0)
                {
                    graphs_cnt++;
                }
            }
            
            if(graphs_cnt==0)
            {
                MessageBox.Show(
                    this, 
                    TableViewerControl.localiz_SaveDlgErr_NoData.GetTranslation(), 
                    TableViewerControl.localiz_SaveDlgFailed_Text.GetTranslation() 
                    );
                return;
            }
            
            SignalSimpleSorted[] sigs = new SignalSimpleSorted[graphs_cnt];
            string[] sigNames = new string[graphs_cnt];
            
            int j = 0;
            for(int i=0; i<_graphs.Length; i++)
            {
                if(_graphs[i].Enabled && _signals[i].PointsCnt!=0)
                {
                    sigs[j] = _signals[i];
                    sigNames[j] = _graphs[i].Name;
                    j++;
                }
            }
            
            StringBuilder sb = new StringBuilder(128*1000);

            var dlg = new SaveFileDialog();
            dlg.Filter = TableViewerControl.localiz_SaveDlg_FileFormatFilters.GetTranslation();
            
            string[] seps = new string[]{"\t", ";"};
            
            dlg.DefaultExt = "txt";

            if (dlg.ShowDialog()!=DialogResult.OK)
                return;

            try
            {
                // FilterIndex is 1-based; it is clamped to 1..2 and shifted, so filter 1 writes
                // tabs and filter 2 or any higher one writes ';'.
                int sepIdx = Math.Min(Math.Max(dlg.FilterIndex,1), 2) - 1;
                
                sb.Append("t"+seps[sepIdx]);
                for(int i=0; i<sigs.Length; i++)
                {
                    sb.Append(sigNames[i]);
                    if(i!=sigs.Length-1)
                        sb.Append(seps[sepIdx]);
                }            
                sb.AppendLine("");
                
                DataSample[][] samples = new DataSample[sigs.Length][];
                for(int i=0; i<sigs.Length; i++)
                {
                    // Each exported signal must start at time 0; otherwise export stops with a
                    // message naming that signal. Every exported signal has a nonzero PointsCnt,
                    // so samples[i][0] exists.
                    sigs[i].GetTableData(0, (int)sigs[i].PointsCnt, ref samples[i]);
                    if(samples[i][0].Time != 0)
                        throw new Exception(String.Format(TableViewerControl.localiz_SaveDlgErr_SignalInvalidStartTime.GetTranslation(), sigNames[i]));
                }

                // Merge state per signal: values holds the last value written, idxs the next
                // unread sample, and times that sample's time, or +Infinity once the signal is
                // used up. Every entry of times starts at 0, matching the required first sample
                // time.
                double[] values = new double[sigs.Length];
                int[] idxs = new int[sigs.Length];
                double[] times = new double[sigs.Length];
                
                for(int i=0; i<sigs.Length; i++)
                {
                    values[i] = double.NaN;
                    idxs[i] = 0;
                    times[i] = 0;
                }
                
                // Each pass writes one row at the smallest pending time. Signals with a sample at
                // that time take its value and advance; the others repeat their previous value.
                // For A at times 0,2 and B at 0,1, the rows are t=0 (A0,B0), t=1 (A0,B1) and t=2
                // (A2,B1); after that every time is +Infinity and the loop ends.
                for(bool loop = true; loop;)
                {
                    // Get min time.
                    double mintime = double.PositiveInfinity;
                    for(int i = 0; i < times.Length; i++)
                    {
                        if(mintime > times[i]) mintime = times[i];
                    }
                    
                    if(double.IsPositiveInfinity(mintime))
                        break;
                        
                    // Times and values are written in the invariant culture, so '.' is the decimal
                    // mark whichever separator is used.
                    sb.Append(mintime.ToString(CultureInfo.InvariantCulture)+seps[sepIdx]);
                    
                    // Update values where need.
                    for(int i = 0; i < times.Length; i++)
                    {
                        if(mintime == times[i])
                        {
                            values[i] = samples[i][idxs[i]].Value;
                            idxs[i]++;
                            if(idxs[i] >= samples[i].Length)
                                times[i] = double.PositiveInfinity;
                            else
                                times[i] = samples[i][idxs[i]].Time;
                        }
                        
                        sb.Append(values[i].ToString(CultureInfo.InvariantCulture));
                        if(i<times.Length-1)
                            sb.Append(seps[sepIdx]);
                        else
                            sb.AppendLine("");
                    }
                }
                
                if(sb.Length==0)
                    throw new Exception(TableViewerControl.localiz_SaveDlgErr_EmptyTable.GetTranslation());

                // Any exception from the merge or the file write is shown in a message box rather
                // than passed to the caller.
                File.WriteAllText(dlg.FileName, sb.ToString());
            }
            catch(Exception ex)
            {
                MessageBox.Show(
                    this,
                    ex.Message,
                    TableViewerControl.localiz_SaveDlgFailed_Text.GetTranslation());
            }
        }
        
        /// <summary>
        /// Loads signals from a text file into the signals whose names match, replacing the current
        /// data of all signals as one undo step.
        /// </summary>
        private void _tsbImport_Click(object sender, EventArgs e)
        {
            if(ReadOnly)
                return;
            
            var dlg = new OpenFileDialog();
            dlg.Filter = TableViewerControl.localiz_OpenDlg_FileFormatFilters.GetTranslation();

            if (dlg.ShowDialog()!=DialogResult.OK)
                return;

            try
            {
                // Lines are split on CR and LF with empty entries removed, so blank lines are
                // skipped and both line-ending styles are read.
                string[] lines = File.ReadAllText(dlg.FileName).Split("\r\n".ToCharArray(), 
                                                                      StringSplitOptions.RemoveEmptyEntries);
                
                if(lines.Length == 0)
                    throw new Exception(TableViewerControl.localiz_OpenDlgErr_InvalidFileFormat.GetTranslation());
                
                List<string> headerContents = new List<string>();
                
                // A header that uses tab or ';' separators is split on those alone, so signal names
                // containing spaces stay whole.
                string headerSeparators = lines[0].IndexOfAny("\t;".ToCharArray()) >= 0 ? "\t;" : " \t;";
                string[] HeaderValidateSplittedLine = lines[0].Split(headerSeparators.ToCharArray(), 
                                                                     StringSplitOptions.RemoveEmptyEntries);
                for(int i=0; i<HeaderValidateSplittedLine.Length; i++)
                    HeaderValidateSplittedLine[i] = HeaderValidateSplittedLine[i].Trim();
                // At least two header fields are required: a time column and one signal.
                if(HeaderValidateSplittedLine.Length<2)
                    throw new Exception(TableViewerControl.localiz_OpenDlgErr_InvalidFileFormat.GetTranslation());
                
                int timeColumnIdx = -1;
                int startRowIdx = 0;
                
                bool header = false;
                
                // The first line counts as data only when it has exactly two fields, this control
                // has exactly one signal column, and both fields parse as finite numbers. In every
                // other case it is a header.
                if(HeaderValidateSplittedLine.Length!=2 || _tableColumns.Length!=1)
                {
                    header = true;
                }
                else
                {
                    for(int i=0; i<HeaderValidateSplittedLine.Length; i++)
                    {
                        Double value;
                        if( !Double.TryParse(
                            HeaderValidateSplittedLine[i].Replace(',', '.'), 
                            NumberStyles.Float, 
                            NumberFormatInfo.InvariantInfo, 
                            out value) 
                            || Double.IsNaN(value)
                            || Double.IsInfinity(value))
                        {
                            header = true;
                            // When a two-field first line is not fully numeric, it is a header
                            // whose second field is replaced by the single column's ShortName.
                            HeaderValidateSplittedLine[1] = _tableColumns[0].ShortName;
                            break;
                        }
                    }
                }
                
                if(header)
                {
                    startRowIdx = 1;
                    headerContents.AddRange(HeaderValidateSplittedLine);
                    for(int i=0; i<headerContents.Count; i++)
                    {
                        // The time column is found by an exact, case-sensitive match on "t", at
                        // any position.
                        if(headerContents[i]=="t")
                        {
                            timeColumnIdx = i;
                            break;
                        }
                    }
                    
                    if(timeColumnIdx==-1)
                        throw new Exception(TableViewerControl.localiz_OpenDlgErr_NoTimeColumn.GetTranslation());
                }
                else
                {
                    // For a headerless file, column 0 is time and column 1 is named after the
                    // single table column.
                    startRowIdx = 0;
                    timeColumnIdx = 0;
                    headerContents.Add("t");  // Time column name.
                    headerContents.Add(_tableColumns[0].Name); // Single column.
                }
                
                double[,] fileSamples = new double[lines.Length-startRowIdx, headerContents.Count];

                for(int i=startRowIdx; i<lines.Length; i++)
                {
                    // Data rows are always split on space, tab and ';', unlike a header that
                    // contains tabs or ';'. Every row must have as many fields as the header.
                    string[] splittedLine = lines[i].Split(" \t;".ToCharArray(), 
                                                           StringSplitOptions.RemoveEmptyEntries);
                    if(splittedLine.Length != headerContents.Count)
                        throw new Exception("Error in line " + (i+1));
                    
                    for(int j=0; j<headerContents.Count; j++)
                    {
                        Double value;
                        // A ',' is changed to '.' before invariant parsing, so "1,5" reads as 1.5.
                        // NaN and infinities are rejected, and the message gives the offending
                        // text and its 1-based line number.
                        if( !Double.TryParse(
                            splittedLine[j].Replace(',', '.'), 
                            NumberStyles.Float, 
                            NumberFormatInfo.InvariantInfo, 
                            out value) 
                            || Double.IsNaN(value)
                            || Double.IsInfinity(value))
                        {
                            throw new Exception(
                                String.Format(TableViewerControl.localiz_OpenDlgErr_InvalidPoint.GetTranslation(), 
                                    splittedLine[j], 
                                    i+1)
                                );
                        }
                        fileSamples[i-startRowIdx, j] = value;
                    }
                }
                
                // Keys are lowercased column names compared ordinally, which makes the match with
                // graph names below case-insensitive. Two header names that differ only in case
                // make Add throw, which ends the import with that exception's message.
                SortedList<string,  List<DataSample>> newData = new SortedList<string ,List<DataSample>>(headerContents.Count-1, StringComparer.Ordinal);

                for(int j=0; j<headerContents.Count; j++)
                {
                    if(j==timeColumnIdx)
                        continue;

                    List<DataSample> samples = new List<DataSample>(lines.Length);

                    for(int i=0; i<fileSamples.GetLength(0); i++)
                    {
                        // Values are narrowed to float, as in SetData.
                        samples.Add(new DataSample(fileSamples[i,timeColumnIdx], (float)fileSamples[i,j]));
                    }

                    // After sorting by time, neighbouring samples with equal times are collapsed
                    // so each time appears once per signal; for example, times 0,1,1,2 become
                    // 0,1,2.
                    samples.Sort(DataSample.TimeCompare);
                    
                    for(int i=1; i<samples.Count; i++)
                    {
                        if(samples[i-1].Time == samples[i].Time)
                        {
                            samples.RemoveAt(i);
                            i--;
                        }
                    }
                    
                    // A column contributes only if it has samples, so one with no data rows is
                    // left out.
                    if(samples.Count>0)
                        newData.Add(headerContents[j].ToLowerInvariant(), samples);
                }
                
                if(newData.Count==0)
                    throw new Exception(TableViewerControl.localiz_OpenDlgErr_NoData.GetTranslation());
                
                if(_TableEditorControl.UndoStack != null)
                    _TableEditorControl.UndoStack.StartStep();
                
                // Every column is hidden first and shown again only for signals that receive data,
                // so signals missing from the file end up cleared and hidden.
                for(int i=_graphs.Length-1; i>=0; i--)
                {
                    _TableEditorControl.ShowHideColumn(_tableColumns[i], false);
                }
                
                DataSourceTableEditor tableEditor = _TableEditorControl.GetTableData as DataSourceTableEditor;
                if(tableEditor != null)
                {
                    tableEditor.SignalForEmptyPoints.Clear(false, _TableEditorControl.UndoStack);
                }

                // Each signal is cleared through the undo stack and then filled with the file data
                // whose lowercased name equals the graph's lowercased name.
                for(int i=0; i<_graphs.Length; i++)
                {
                    _signals[i].Clear(false, _TableEditorControl.UndoStack);

                    List<DataSample> samples;
                    
                    if(newData.TryGetValue(_graphs[i].Name.ToLowerInvariant(), out samples))
                    {
                        _signals[i].InsertSamples(samples, _TableEditorControl.UndoStack);
                        _TableEditorControl.ShowHideColumn(_tableColumns[i], true);
                    }
                }

                _TableEditorControl.SetNeedUpdateData(TableViewerControl.TrackMode.SetTopRow);
                
                if(_TableEditorControl.UndoStack != null)
                    _TableEditorControl.UndoStack.EndStep();
                
                // Refits the plot to the newly loaded data.
                _GraphControl.FitToWindow();
            }
            catch(Exception ex)
            {
                MessageBox.Show(
                    this,
                    ex.Message,
                    TableViewerControl.localiz_OpenDlgFailed_Text.GetTranslation());
            }
        }
        
        private void _tsbUndo_Click(object sender, EventArgs e)
        {
            if(_TableEditorControl.UndoStack != null)
                _TableEditorControl.UndoStack.Undo();
        }
        
        private void _tsbRedo_Click(object sender, EventArgs e)
        {
            if(_TableEditorControl.UndoStack != null)
                _TableEditorControl.UndoStack.Redo();
        }
        
        /// <summary>
        /// Runs on every UndoStack.Changed event and once from the constructor. Each button is
        /// enabled only when at least one step can be undone or redone.
        /// </summary>
        private void _UpdateUndoRedoState(object sender, EventArgs e)
        {
            if(_TableEditorControl.UndoStack==null)
            {
                _tsbUndo.Enabled = false;
                _tsbRedo.Enabled = false;
                return;
            }
            
            _tsbUndo.Enabled = _TableEditorControl.UndoStack.UndoCount>0;
            _tsbRedo.Enabled = _TableEditorControl.UndoStack.RedoCount>0;
        }
        
        /// <summary>
        /// Rebuilds the Signals drop-down from the current graphs each time it opens. Each graph
        /// gets one item tagged with its index, grouped by Group, checked when Enabled, tinted with
        /// the graph colour, and in bold when its signal holds data. The builder is kept so
        /// DropDownClosed can read what the user checked.
        /// </summary>
        private void _menuSignals_DropDownOpening(object sender, EventArgs e)
        {
            List<MenuBuilder.ItemInfo> subItems = new List<MenuBuilder.ItemInfo>(_graphs.Length);
            
            if(_defaultBoldFont==null)
                _defaultBoldFont = new Font(DefaultFont, FontStyle.Bold);
            
            for(int i=0; i<_graphs.Length; i++)
            {
                SimpleEditableGraph graph = _graphs[i];
                
                MenuBuilder.ItemInfo item = new MenuBuilder.ItemInfo(i, graph.Name, graph.Group, graph.Enabled);
                item.CheckColor = graph.GraphColor;
                if(_signals[i].PointsCnt>0)
                {
                    item.Font = _defaultBoldFont;
                }
                
                subItems.Add(item);
            }
            
            // Old items are destroyed before the close item and the fresh items are added.
            MenuBuilder.DestroyMenu(_menuSignals.DropDown, false);
            _lastShownSignalsMenuBuilder = new MenuBuilder(subItems, false);
            MenuBuilder.CreateCloseMenuItem(_menuSignals.DropDown);
            _lastShownSignalsMenuBuilder.AppendMenuItemsTo(_menuSignals.DropDown);
        }
        
        /// <summary>
        /// Applies the menu's check changes when it closes. Items whose checked state differs from
        /// the graph's Enabled flag are sorted into newly shown and newly hidden indices; group
        /// items and untagged or out-of-range items are skipped.
        /// </summary>
        private void _menuSignals_DropDownClosed(object sender, EventArgs e)
        {
            if(_lastShownSignalsMenuBuilder==null)
                return;
            
            List<int> newShown = new List<int>(_graphs.Length);
            List<int> newHidden = new List<int>(_graphs.Length);
            
            foreach(MenuBuilder.ItemInfo item in _lastShownSignalsMenuBuilder.Items)
            {
                if(item.IsGroup || item.Tag==null)
                    continue;
                    
                int id = (int)item.Tag;
                if(id<0 || id>=_graphs.Length)
                    continue;
                
                SimpleEditableGraph graph = _graphs[id];
                if(graph==null)
                    continue;
                
                // Check, if signal has been changed.
                if(graph.Enabled == item.Checked)
                    continue;
                
                if(item.Checked)
                    newShown.Add(id);
                else
                    newHidden.Add(id);
            }
            
            // Names of newly hidden signals that still hold points are collected for the prompt,
            // for example "A, C".
            int hiddenSignalsCntWithSamples = 0;
            string hiddenSignalsNames = "";
            
            foreach(int hiddenId in newHidden)
            {
                if(_signals[hiddenId].PointsCnt!=0)
                {
                    hiddenSignalsCntWithSamples++;
                    if(hiddenSignalsNames.Length>0)
                        hiddenSignalsNames += ", ";
                    hiddenSignalsNames += _graphs[hiddenId].Name;
                }
            }
            
            bool removeNewHiddenSignals = false;
            
            // The prompt appears only when an editable control hides signals that hold data.
            // Cancel drops every change from this menu session, Yes also clears the hidden
            // signals' data, and No hides them but keeps their data. In read-only mode columns are
            // hidden without asking and nothing is cleared.
            if(hiddenSignalsCntWithSamples>0 && !ReadOnly)
            {
                string text = localiz_ClearHiddenGraphs_Text.GetTranslation();
                string caption = localiz_ClearHiddenGraphs_Caption.GetTranslation();
                
                switch(MessageBox.Show(this, String.Format(text, hiddenSignalsNames), caption, MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Cancel:
                        return;
                    case DialogResult.Yes:
                        removeNewHiddenSignals = true;
                        break;
                } 
            }
            
            // Hiding, clearing and showing form one undo step. Nothing here sets
            // _graphs[].Enabled; outside SetData and GetData, that flag changes only in
            // _tableEditor_OnColumnVisibilityChange.
            UndoStack undoStack = _TableEditorControl.UndoStack;
            if(undoStack != null)
                _TableEditorControl.UndoStack.StartStep();
            
            foreach(int hiddenId in newHidden)
            {
                _TableEditorControl.ShowHideColumn(_tableColumns[hiddenId], false);
                if(removeNewHiddenSignals)
                    _signals[hiddenId].Clear(false, undoStack);
            }
            foreach(int shownId in newShown)
            {
                _TableEditorControl.ShowHideColumn(_tableColumns[shownId], true);
            }
            
            if(undoStack != null)
                undoStack.EndStep();
            
            // Cleared so that a later close without a new opening does nothing.
            _lastShownSignalsMenuBuilder = null;
            
            _GraphControl.DataChanged();
            _TableEditorControl.DataChanged();
        }

        /// <summary>
        /// Releases the subscriptions first, including the culture-change handler, then the bold
        /// font, the Signals menu items and the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _UnsubscribeDelegates();
                
                if(_defaultBoldFont != null)
                    _defaultBoldFont.Dispose();
                
                MenuBuilder.DestroyMenu(_menuSignals.DropDown, true);
                
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        
    }
}
