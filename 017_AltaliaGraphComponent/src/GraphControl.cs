/*
 * Hosts a graph view made of several double-buffered panels (Y head, Y axes, header,
 * measurement-tool panels, graph, X axis) arranged in two table layouts, with scroll bars, context
 * menus and print/export dialogs, and hands the drawing work to a GraphControlImpl. The
 * constructor builds the implementation, the designer components and the scroll bars. Load then
 * fixes the graph size and lays the panels out. UpdateLayout adds or removes table rows as the
 * header, measurement tools and scroll bars are shown or hidden. Each Paint draws every panel into
 * its buffer and starts a background refresh of the plotted points with a 200 ms timeout before
 * the panels are refreshed on screen. Keyboard and mouse-wheel handlers turn input into scroll,
 * zoom and fit calls, and the volatile dirty flags tell the next Paint what must be rebuilt.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Altalia.Signals;
using Altalia.Common;
using Altalia.Globalization;
using Altalia.DoubleBufferPanel;
using Altalia.Serialization;
using Altalia.Themes;

using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Axes.MeasTools;
using Altalia.GraphComponent.Graph.Headers;
using Altalia.GraphComponent.Graph.Marker;

namespace Altalia.GraphComponent
{
    public partial class GraphControl : UserControl
    {
        public AbstractEvent PictureRedrawn;

        /// <summary>
        /// Set while _GraphControl_Paint runs, so a nested call to that handler returns at once
        /// instead of drawing over a paint already in progress.
        /// </summary>
        private bool _painting;
        private string _exportFileName;
        private bool _exportFileNameChanged;
        private GraphControlImpl _impl;
        private Size _exportImageSize = Size.Empty;
        private EnmToolstripState _ShowToolStripState = EnmToolstripState.Visible;
        private readonly List<ToolStripItem> _autoDisabledExternalToolStripItems = new List<ToolStripItem>(10);
        private readonly List<ImageChangedProxy> _graphMenuImageChangesProc = new List<ImageChangedProxy>();
        private PageSettings _pageSettings = new PageSettings();
        /// <summary>
        /// When true, the next Paint clears the X label cache and forces the labels to be rebuilt;
        /// Paint resets it after every pass.
        /// </summary>
        private volatile bool _dataChanged_xAxisPanel = true;
        /// <summary>
        /// When true, the next Paint clears every visible plotter's point cache; it is reset only
        /// when the graph panel is actually redrawn.
        /// </summary>
        private volatile bool _dataChanged_graphPanel = true;
        /// <summary>
        /// The graph panel is drawn only while this is true; Paint clears it when the data update
        /// reports a timeout.
        /// </summary>
        private volatile bool _needRepaint_graphPanel = true;
        private bool _deferDataUpdate = true;
        private AsyncGUIDispatcher _asyncDispatcher;
        private volatile bool _dataChanged_Deferred;
        private bool _mouseDrag;
        private double _xMeasToolCursor = double.NaN;
        private Rectangle _selection = Rectangle.Empty;
        private readonly ToolStripSeparator _xMeasToolsSeparator1 = new ToolStripSeparator();
        private readonly ToolStripSeparator _xMeasToolsSeparator2 = new ToolStripSeparator();
        private MarkersModeEnum _MarkersMode = MarkersModeEnum.AllowManipulate_ShowMarkers;
        /// <summary>
        /// (-1,-1) lies outside every client rectangle, since those start at 0,0, so it reads as no
        /// point.
        /// </summary>
        private Point _toolTipMarkerPoint = new Point(-1, -1);
        private readonly List<GraphFilter> _filters = new List<GraphFilter>();
        private bool _allowUserManipulateFilters = true;
        private Point _lastMouseLocation = new Point(-1, -1);
        private Point _mouseDown = new Point(-1, -1);
        /// <summary>
        /// Receives the duration of each completed Paint in seconds; its last value is shown by the
        /// FPS overlay.
        /// </summary>
        private readonly DelayLine _drawStopwatch = new DelayLine(10);
        /// <summary>
        /// Ticked once per completed Paint; its rate and _drawStopwatch give the overlay's
        /// draw-load percentage.
        /// </summary>
        private readonly FPSCounter _fpsCounter = new FPSCounter(10);
        /// <summary>
        /// Each pair is a delay line and a format string; _DrawStringParameters turns every pair
        /// into one overlay line on the graph panel.
        /// </summary>
        private readonly List<KeyValuePair<DelayLine, string>> _dbgParams = new List<KeyValuePair<DelayLine, string>>();
        private readonly BrushDescrModif _debugParamsPenToBrush = BrushDescrModif.CreateBrushFromPenModif();
        private AxisMeasureTool _xMeasTool;
        private string _toolTipText;
        private bool _mouseHoverSight;
        private Marker _mouseHoverMarker;
        private MarkerViewInfo _markerInfo;
        private MarkerPosInfo _markerPos;
        private const int _toolTipMarkerSize = 9;
        private bool _drawFPSExtended = true;
        /// <summary>
        /// Copied to all four main panels in the constructor, so they all draw with the same buffer
        /// type.
        /// </summary>
        private DrawBufferType _drawType = DrawBufferType.GDIPlus;

        static Theme _DefaultTheme;
        static Theme _DefaultPrintTheme;
        static LocalizSentence localiz_ImageCodecNotFound;
        static LocalizSentence localiz_AlignYAxes_Text;
        static LocalizSentence localiz_AlignYAxesToGrid_Text;
        static LocalizSentence localiz_DefExportFileName;
        static LocalizSentence localiz_FitAllYAxes_Text;
        static LocalizSentence localiz_FitX_Text;
        static LocalizSentence localiz_FitYAxis_Text;
        static LocalizSentence localiz_Menu_Filters_Text;
        static LocalizSentence localiz_Menu_Filters_Tooltip;
        static LocalizSentence localiz_Menu_Graphs_Text;
        static LocalizSentence localiz_Menu_Graphs_Tooltip;
        static LocalizSentence localiz_Menu_PageSetup_Text;
        static LocalizSentence localiz_Menu_Print_Text;
        static LocalizSentence localiz_Menu_PrintPreview_Text;
        static LocalizSentence localiz_Menu_SaveAs_Text;
        static LocalizSentence localiz_Menu_ShowMarkers_Text;
        static LocalizSentence localiz_Menu_ShowSightPoint_Text;
        static LocalizSentence localiz_RemoveSightPoint_Text;
        static LocalizSentence localiz_SaveFileDlg_Title;
        static LocalizSentence localiz_ShowSightPoint_Text;
        static LocalizSentence localiz_ShowXLabels_Text;
        static LocalizSentence localiz_SightPointIsOrigin_Text;
        static LocalizSentence localiz_SplitAllAxes_Text;
        static LocalizSentence localiz_XAxis_End_Text;
        static LocalizSentence localiz_XAxis_Home_Text;
        static LocalizSentence localiz_XAxis_RestoreTracking_Text;
        static LocalizSentence localiz_ZoomToFitY_Text;

        static LocalizSentence localiz_ExportDlgTitle_Text;
        static LocalizSentence localiz_ExportDlgFilter_Text;

        private System.ComponentModel.IContainer components;
        private SplitContainer _splitContainer;
        private ToolTip _toolTip;
        private Altalia.DoubleBufferPanel.DoubleBufferPanel _graphPanel;
        private Altalia.DoubleBufferPanel.DoubleBufferPanel _xAxisPanel;
        private SaveFileDialog _saveFileDialog;
        private ColorDialog _colorDialog;
        private PrintDialog _printDialog;
        private PageSetupDialog _pageSetupDialog;
        private PrintPreviewDialog _printPreviewDialog;
        private PrintDocument _printDocument;
        private Altalia.DoubleBufferPanel.DoubleBufferPanel _yAxesPanel;
        private XAxisScrollBar _xAxisScroll;
        private TableLayoutPanel _mainTableLayoutPanel;
        private System.Windows.Forms.Timer _tmrDeferredUpdate;
        private ToolStripMenuItem _yAxesMenu_AlignYAxes;
        private ContextMenuStrip _yMenu;
        private ContextMenuStrip _xMenu;
        private ToolStripMenuItem _xAxisMenu_FitX;
        private ToolStripMenuItem _xAxisMenu_Home;
        private ToolStripMenuItem _xAxisMenu_End;
        public ToolStripMenuItem _xAxisMenu_ShowXLabels;
        private ToolStripSeparator _xMenuSeparatorXAxisLabels;
        private ToolStripMenuItem _xAxisMenu_ShowSightPoint;
        private ToolStripSeparator _xAxisMenu_SightPointSeparator;
        private ToolStripMenuItem _xAxisMenu_SightPointIsOrigin;
        private ToolStripMenuItem _yAxesMenu_FitYAxis;
        private ToolStripMenuItem _yAxesMenu_ZoomToFitY;
        private ToolStripMenuItem _yAxesMenu_FitAllYAxes;
        private ToolStripMenuItem _xAxisMenu_RemoveSightPoint;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem _yAxesMenu_SplitAllAxes;
        private Altalia.DoubleBufferPanel.DoubleBufferPanel _yHeadPanel;
        private TableLayoutPanel _gxTableLayoutPanel;
        private TableLayoutPanel _yTableLayoutPanel;
        private ToolStrip _toolStrip;
        private ToolStripButton _toolStripButtonSaveAs;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton _toolStripButtonPageSetup;
        private ToolStripButton _toolStripButtonPrintPreview;
        private ToolStripButton _toolStripButtonPrint;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripDropDownButton _toolStripButtonGraphs;
        private ToolStripButton _toolStripButtonShowMarkers;
        private ToolStripButton _toolStripButtonSightPoint;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem _yAxesMenu_AlignYAxesToGrid;
        private ToolStripMenuItem _xAxisMenu_RestoreTracking;
        private ToolStripDropDownButton _toolStripButtonFilters;
        private ContextMenuStrip _contextMenu;
        private YAxesScrollBar _yAxesScroll;
        private ToolStripButton _toolStripButtonExport;

        public GraphControl()
        {
            // Localized texts are set up first, before any component that might show them is
            // created.
            _InitializeLocalizations();

            CreateAsyncDispatcher();

            // With UserPaint and AllPaintingInWmPaint, and OnPaintBackground left empty, no
            // separate background erase is done before Paint.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            UpdateStyles();

            InitializeImplementation();

            InitializeComponent();

            InitializeXAxisScroll();
            InitializeYAxesScroll();

            // The panel fields have no initializer and are only assigned once InitializeComponent
            // has run, so the draw type can be set only after it.
            _graphPanel.DrawType = _drawType;
            _xAxisPanel.DrawType = _drawType;
            _yAxesPanel.DrawType = _drawType;
            _yHeadPanel.DrawType = _drawType;

            _ApplyResources();
            // Re-applies all texts whenever the culture changes at run time.
            LocalizationMan.OnCultureChanged += _ApplyResources;

            // Landscape is the default orientation; Load hands these settings to the print
            // document.
            _pageSettings.Landscape = true;
        }

        bool _LButton;
        bool _RButton;
        bool _ExternalMouseEventHandler;
        bool _drawFPS;

        /// <summary>
        /// Handler-shaped overload, so UpdateLayout can be attached to events directly.
        /// </summary>
        void UpdateLayout(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Rebuilds the row structure of both tables. The graph table stacks the header, the
        /// expanded measurement tools, the graph, the X axis and the X scroll bar. Row 0 of the Y
        /// table is a spacer whose height is recomputed as the sum of the header and tool rows.
        /// Example: a 20 px header and expanded tools of 15 and 25 px make that spacer 60 px, so
        /// the Y table's lower rows start level with the graph row.
        /// </summary>
        public void UpdateLayout()
        {
            SuspendLayout();

            _yTableLayoutPanel.SuspendLayout();
            _gxTableLayoutPanel.SuspendLayout();

            // The spacer is reset to zero first because the steps below only add to it.
            _yTableLayoutPanel.RowStyles[0].Height = 0;

            // GetRow gives -1 when the panel is not currently placed in the table, which marks a
            // removed row.
            int headerRow = _gxTableLayoutPanel.GetRow(_impl.Header.Panel);

            if (!_impl.Header.Visible)
            {
                if (headerRow >= 0)
                    RemoveTableLayoutPanelRow(_gxTableLayoutPanel, headerRow);
            }
            else
            {
                if (headerRow < 0)
                {
                    // The header always takes the top row; the insert pushes every existing row
                    // down by one.
                    InsertTableLayoutPanelRow(_gxTableLayoutPanel, 0);
                    _gxTableLayoutPanel.Controls.Add(_impl.Header.Panel, 0, 0);
                }

                int headerH = _impl.Header.GetHeight(_impl.Header.Panel.DrawBuffer);

                _gxTableLayoutPanel.RowStyles[0] = new RowStyle(SizeType.Absolute, headerH);
                _yTableLayoutPanel.RowStyles[0].Height += headerH;
            }

            var measTools = _impl.XAxis.MeasTools;
            // Tools are walked from last to first, so when tool i is inserted, every later visible
            // tool already has its row and i can be placed just above them.
            int i = measTools.Count;
            while (i-- > 0)
            {
                int mtRow = _gxTableLayoutPanel.GetRow(measTools[i].Panel);

                if (measTools[i].Collapsed)
                {
                    if (mtRow >= 0)
                        RemoveTableLayoutPanelRow(_gxTableLayoutPanel, mtRow);
                }
                else
                {
                    if (mtRow < 0)
                    {
                        // Finds the row of the nearest following tool still in the table;
                        // inserting there puts tool i directly above it, keeping the list order on
                        // screen.
                        for (int j = i + 1; j < measTools.Count; j++)
                        {
                            mtRow = _gxTableLayoutPanel.GetRow(measTools[j].Panel);
                            if (mtRow >= 0)
                                break;
                        }
                        // When no later tool is visible, the tool goes directly above the graph
                        // panel. Example: with tools A, B, C and only C present, B is inserted at
                        // C's row and A then at B's row.
                        if (mtRow < 0)
                            mtRow = _gxTableLayoutPanel.GetRow(_graphPanel);

                        InsertTableLayoutPanelRow(_gxTableLayoutPanel, mtRow);
                        _gxTableLayoutPanel.Controls.Add(measTools[i].Panel, 0, mtRow);
                    }

                    int mtH = measTools[i].GetHeight(measTools[i].Panel.DrawBuffer);

                    _gxTableLayoutPanel.RowStyles[mtRow] = new RowStyle(SizeType.Absolute, mtH);
                    _yTableLayoutPanel.RowStyles[0].Height += mtH;
                }
            }

            int graphPanelRow = _gxTableLayoutPanel.GetRow(_graphPanel);
            // The graph row takes all height left after the fixed-height rows.
            _gxTableLayoutPanel.RowStyles[graphPanelRow] = new RowStyle(SizeType.Percent, 100);

            int xAxisPanelRow = _gxTableLayoutPanel.GetRow(_xAxisPanel);
            // The X axis row is sized only when that panel is in the table.
            if (xAxisPanelRow >= 0)
            {
                int xAxesH = _impl.GetXAxisHeight(_xAxisPanel.DrawBuffer);
                _gxTableLayoutPanel.RowStyles[xAxisPanelRow] = new RowStyle(SizeType.Absolute, xAxesH);
            }

            int xRow = _gxTableLayoutPanel.GetRow(_xAxisScroll);
            if (!_xAxisScroll.Visible)
            {
                if (xRow >= 0)
                    RemoveTableLayoutPanelRow(_gxTableLayoutPanel, xRow);
            }
            else
            {
                if (xRow < 0)
                {
                    // The scroll bar is appended as the last row of its table.
                    xRow = _gxTableLayoutPanel.RowCount;
                    InsertTableLayoutPanelRow(_gxTableLayoutPanel, xRow);
                    _gxTableLayoutPanel.Controls.Add(_xAxisScroll, 0, xRow);
                }
                _gxTableLayoutPanel.RowStyles[xRow] = new RowStyle(SizeType.Absolute, _xAxisScroll.Height);
            }

            int yRow = _yTableLayoutPanel.GetRow(_yAxesScroll);
            if (!_yAxesScroll.Visible)
            {
                if (yRow >= 0)
                    RemoveTableLayoutPanelRow(_yTableLayoutPanel, yRow);
            }
            else
            {
                if (yRow < 0)
                {
                    yRow = _yTableLayoutPanel.RowCount;
                    InsertTableLayoutPanelRow(_yTableLayoutPanel, yRow);
                    _yTableLayoutPanel.Controls.Add(_yAxesScroll, 0, yRow);
                }
                _yTableLayoutPanel.RowStyles[yRow] = new RowStyle(SizeType.Absolute, _yAxesScroll.Height);
            }

            // Tool strip state is updated while layout is still suspended, so all changes are
            // applied in one layout pass.
            _UpdateToolStripState();

            _gxTableLayoutPanel.ResumeLayout();
            _yTableLayoutPanel.ResumeLayout();

            ResumeLayout();
        }

        /// <summary>
        /// Inserts an AutoSize row at rowIndex and moves every control at or below it down one row.
        /// An index out of range is clamped to 0..RowCount, so -3 becomes 0 and RowCount+5 appends
        /// at the end. Callers replace the row style right after the call.
        /// </summary>
        static void InsertTableLayoutPanelRow(TableLayoutPanel tableLayoutPanel, int rowIndex)
        {
            if (rowIndex < 0 || rowIndex > tableLayoutPanel.RowCount)
                rowIndex = Math.Min(Math.Max(rowIndex, 0), tableLayoutPanel.RowCount);

            tableLayoutPanel.RowCount++;
            tableLayoutPanel.RowStyles.Insert(rowIndex, new RowStyle(SizeType.AutoSize));

            foreach (Control cntrl in tableLayoutPanel.Controls)
            {
                int row = tableLayoutPanel.GetRow(cntrl);
                if (row >= rowIndex)
                    tableLayoutPanel.SetRow(cntrl, row + 1);
            }
        }

        /// <summary>
        /// Deletes row rowIndex and does nothing for an index out of range. Controls in that row
        /// are taken out of the Controls collection, not disposed, so UpdateLayout can add them
        /// again later. Controls below it move up one row.
        /// </summary>
        static void RemoveTableLayoutPanelRow(TableLayoutPanel tableLayoutPanel, int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= tableLayoutPanel.RowCount)
                return;

            List<Control> toRemove = new List<Control>();

            // Controls are collected first and removed after the loop, so the collection is not
            // changed while it is enumerated.
            foreach (Control cntrl in tableLayoutPanel.Controls)
            {
                int row = tableLayoutPanel.GetRow(cntrl);
                if (row == rowIndex)
                {
                    tableLayoutPanel.SetRow(cntrl, -1);
                    toRemove.Add(cntrl);
                }
                if (row > rowIndex)
                    tableLayoutPanel.SetRow(cntrl, row - 1);
            }

            foreach (Control cntrl in toRemove)
                tableLayoutPanel.Controls.Remove(cntrl);

            tableLayoutPanel.RowStyles.RemoveAt(rowIndex);
            tableLayoutPanel.RowCount--;
        }

        /// <summary>
        /// Passes the real graph size to the implementation before the first layout, then arranges
        /// the Y axes against that layout.
        /// </summary>
        void _GraphControl_Load(object sender, EventArgs e)
        {
            _impl.GraphSize = _graphPanel.ClientSize;

            UpdateLayout();
            _yAxes_Arrange();

            // The print document gets the landscape page settings and the page handler here, once
            // per Load.
            _printDocument.DefaultPageSettings = _pageSettings;
            _printDocument.PrintPage += _printDocument_PrintPage;

            // The deferred-update timer starts only once the control is loaded.
            _tmrDeferredUpdate.Start();
        }

        void _GraphControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (Disposing || IsDisposed)
                return;

            // Centre of the graph panel, used as the fixed point for keyboard zooms.
            Point point = new Point((_graphPanel.ClientRectangle.Left + _graphPanel.ClientRectangle.Right) / 2, (_graphPanel.ClientRectangle.Top + _graphPanel.ClientRectangle.Bottom) / 2);

            switch (e.KeyCode)
            {
                case Keys.Left:
                    // Arrow keys scroll 10 px, or half the panel's width or height when Ctrl is
                    // held.
                    ScrollByX(e.Control ? -_graphPanel.ClientSize.Width / 2 : -10);
                    break;

                case Keys.Right:
                    ScrollByX(e.Control ? _graphPanel.ClientSize.Width / 2 : 10);
                    break;

                case Keys.Up:
                    ScrollByY(e.Control ? -_graphPanel.ClientSize.Height / 2 : -10);
                    break;

                case Keys.Down:
                    ScrollByY(e.Control ? _graphPanel.ClientSize.Height / 2 : 10);
                    break;

                case Keys.Add:
                    // Shift limits zooming to Y and Ctrl limits it to X; with both held nothing
                    // zooms. Example: Ctrl+Add zooms X by 2 about the centre and skips Y.
                    if (!e.Shift)
                        ApplyXZoom(2, point.X);
                    if (!e.Control)
                        ApplyYZoom(2, point.Y);
                    break;

                case Keys.Subtract:
                    if (!e.Shift)
                        ApplyXZoom(0.5, point.X);
                    if (!e.Control)
                        ApplyYZoom(0.5, point.Y);
                    break;

                case Keys.Home:
                    _xAxisScroll.DoScrollHome();
                    break;

                case Keys.End:
                    // Plain End scrolls to the end of the data; Ctrl+End restores tracking; other
                    // modifier combinations do nothing.
                    if (e.Modifiers == Keys.None)
                        _xAxisScroll.DoScrollEnd();
                    else if (e.Modifiers == Keys.Control)
                        _xAxis_RestoreTracking();
                    break;

                case Keys.Multiply:
                    // Ctrl+Shift+Multiply matches none of the branches and does nothing.
                    if (!e.Control && !e.Shift)
                        FitToWindow();
                    else if (e.Control && !e.Shift)
                        FitToWindowX();
                    else if (!e.Control && e.Shift)
                        FitToWindowY();
                    break;

                case Keys.Divide:
                    if (!e.Shift && !e.Control)
                        SplitYAxes();
                    else if (e.Shift && !e.Control)
                        FitToWindowY((RectD)null, -1);
                    break;

                case Keys.Decimal:
                case Keys.Separator:
                    // Ignored keys return before the tooltip refresh at the end.
                    return;

                default:
                    return;
            }

            // Zoom and scroll move the data under the marker tooltip, so it is recomputed after
            // every handled key.
            _UpdateMarkerToolTip();
        }

        void _GraphControl_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta == 0)
                return;

            // Uses the screen cursor position rather than e.Location, so the same point can be
            // tested against each sub-panel.
            Point screenPoint = Cursor.Position;

            // One standard notch (Delta 120) gives 1.1, and a notch the other way gives 1/1.1,
            // about 0.909; Delta 240 gives 1.2.
            double scale = 1 + Math.Abs(e.Delta) / 1200.0;
            if (e.Delta < 0)
                scale = 1.0 / scale;

            bool doRepaint = false;

            Point p;

            p = _yAxesPanel.PointToClient(screenPoint);

            // Only the part of the Y axes panel beside the graph counts (p.Y below the graph
            // height). With no modifier, only the axis under the pointer zooms; with Shift, every
            // Y axis does.
            if (_yAxesPanel.ClientRectangle.Contains(p) && p.Y < _graphPanel.Height)
            {
                Axis yAxis;

                if (ModifierKeys == Keys.None)
                {
                    if (TryFindYAxis(p.X, out yAxis))
                        ApplyYZoom(scale, p.Y, yAxis);
                }
                else if (ModifierKeys == Keys.Shift)
                    ApplyYZoom(scale, p.Y);

                doRepaint = true;
            }

            p = _graphPanel.PointToClient(screenPoint);

            if (_graphPanel.ClientRectangle.Contains(p))
            {
                // Inside the graph panel, no modifier zooms both X and Y about the pointer, Ctrl
                // zooms only X and Shift zooms only Y.
                if (ModifierKeys == Keys.None || ModifierKeys == Keys.Control)
                {
                    ApplyXZoom(scale, p.X);
                    doRepaint = true;
                }
                if (ModifierKeys == Keys.None || ModifierKeys == Keys.Shift)
                {
                    ApplyYZoom(scale, p.Y);
                    doRepaint = true;
                }
            }

            if (ModifierKeys == Keys.None || ModifierKeys == Keys.Control)
            {
                p = _xAxisPanel.PointToClient(screenPoint);

                // Over the X axis panel, or the first expanded measurement-tool panel under the
                // pointer, the wheel zooms X only.
                if (_xAxisPanel.ClientRectangle.Contains(p))
                {
                    ApplyXZoom(scale, p.X);
                    doRepaint = true;
                }
                else
                {
                    foreach (var mt in _impl.XAxis.MeasTools)
                    {
                        if (mt.Collapsed)
                            continue;

                        p = mt.Panel.PointToClient(screenPoint);

                        if (mt.Panel.ClientRectangle.Contains(p))
                        {
                            ApplyXZoom(scale, p.X);
                            doRepaint = true;
                            break;
                        }
                    }
                }
            }


            // The tooltip is refreshed only if the pointer was over one of the zoomable areas.
            if (doRepaint)
                _UpdateMarkerToolTip();
        }

        /// <summary>
        /// Left empty so no background fill is painted; all visible content comes from the child
        /// panels.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Do nothing
        }

        /// <summary>
        /// Brings the X scale up to date at once, optionally clears the point caches and X label
        /// cache, and queues the slow part on the shared updater with the given timeout and
        /// callback. The queued work fills the label cache first, then each visible graph in turn,
        /// stopping early when aborted. It then disposes the axis clone and raises abort or
        /// finalize on the shared finalizer. Returns what AddOperation reports, which Paint treats
        /// as a timeout flag.
        /// </summary>
        bool _UpdateSignalPointsCache(GraphControlImpl impl, bool forceCacheUpdate, bool forceXAxisLabelUpdate, TimeSpan timeout, MethodInvoker onTimeout)
        {
            impl.XAxis.UpdateScale();

            var graphs = impl.Graphs.VisibleItems;
            if (forceCacheUpdate)
            {
                foreach (GraphWrapper graph in graphs)
                    graph.Plotter.ClearCachePoints();
            }

            if (forceXAxisLabelUpdate)
                impl.ClearXLabelCache();

            // The queued work reads this clone rather than the live axis, so later scrolling or
            // zooming does not change the axis it is using.
            var xAxisClone = (Axis)impl.XAxis.Clone(false);

            return FileMapperCache.Inst._SeparateUpdater.AddOperation(this,
                (AbortFlag abortflag) =>
                {
                    Graph.Plotter.DelayedFinalizer finalizer = new Graph.Plotter.DelayedFinalizer();

                    impl.UpdateXLabelCache(xAxisClone, forceXAxisLabelUpdate, finalizer, abortflag);

                    if (!abortflag.Aborted)
                    {
                        foreach (GraphWrapper graph in graphs)
                        {
                            graph.Plotter.UpdateData(xAxisClone, forceCacheUpdate, finalizer, abortflag);

                            if (abortflag.Aborted)
                                break;
                        }
                    }

                    xAxisClone.Dispose();

                    if (abortflag.Aborted)
                        finalizer.RaiseAbort();
                    else
                        finalizer.RaiseFinalize();
                },
                timeout, onTimeout);
        }

        void _GraphControl_Paint(object sender, PaintEventArgs e)
        {
            // Also returns once the implementation is disposed, since every step below draws
            // through it.
            if (IsDisposed || Disposing || _impl.IsDisposed)
                return;

            if (_painting)
                return;

            _painting = true;

            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                // Panels whose drawing does not depend on the point cache are drawn before the
                // data update.
                _impl.DrawYHead(_yHeadPanel.DrawBuffer, _yHeadPanel.ClientRectangle);
                _impl.DrawYAxes(_yAxesPanel.DrawBuffer, _yAxesPanel.ClientRectangle);
                _impl.Header.DrawPanel(_impl.Header.Panel.DrawBuffer, _impl.Header.Panel.ClientRectangle);

                foreach (var mt in _impl.XAxis.MeasTools)
                    mt.DrawPanel(mt.Panel.DrawBuffer, mt.Panel.ClientRectangle);

                TimeSpan timeout = TimeSpan.FromMilliseconds(200);
                // A new data update is started on every Paint, with forced cache and label clears
                // taken from the dirty flags.
                bool dataUpdateTimeout = _UpdateSignalPointsCache(_impl, _dataChanged_graphPanel, _dataChanged_xAxisPanel, timeout, RedrawWithoutDataUpdate);
                // Label rebuilding is requested only once; the graph flag, in contrast, stays set
                // until the graph panel is drawn, so each Paint keeps forcing a cache clear until
                // then.
                _dataChanged_xAxisPanel = false;

                _impl.DrawXAxis(_xAxisPanel.DrawBuffer, _xAxisPanel.ClientRectangle, !dataUpdateTimeout);

                if (_needRepaint_graphPanel)
                {
                    if (dataUpdateTimeout)
                        _needRepaint_graphPanel = false;

                    // The last argument is false on timeout, so the drawing knows the data update
                    // did not report completion.
                    _impl.DrawGraph(_graphPanel.DrawBuffer, _graphPanel.ClientRectangle, !dataUpdateTimeout);
                    _DrawStringParameters(_graphPanel.DrawBuffer, _graphPanel.ClientRectangle);

                    _graphPanel.IsDrawn = true;
                    _dataChanged_graphPanel = false;
                }

                _xAxisScroll.UpdateState();

                // Drawing above went into off-screen buffers; these Refresh calls put them on
                // screen.
                _yHeadPanel.Refresh();
                _yAxesPanel.Refresh();
                _impl.Header.Panel.Refresh();

                foreach (var mt in _impl.XAxis.MeasTools)
                    mt.Panel.Refresh();

                _graphPanel.Refresh();
                _xAxisPanel.Refresh();

                stopwatch.Stop();

                // Ticks divided by Stopwatch.Frequency gives seconds; for example, 3,000,000 ticks
                // at 10,000,000 per second is 0.3 s.
                double seconds = ((double)stopwatch.ElapsedTicks) / Stopwatch.Frequency;
                _drawStopwatch.AddValue(seconds);

                _fpsCounter.Action();
            }
            finally
            {
                _painting = false;
            }
        }

        /// <summary>
        /// Builds the overlay text lines: FPS when enabled, with draw time and load when extended,
        /// then one line per debug entry. It draws them from the top-left corner down, one font
        /// height apart, in the X axis major scale font with a brush made from the debug pen.
        /// </summary>
        void _DrawStringParameters(DrawBuffer buffer, Rectangle clipRect)
        {
            // Capacity is the debug entries plus up to three FPS lines.
            List<string> debugStrs = new List<string>(_dbgParams.Count + (_drawFPS ? 3 : 0));

            if (_drawFPS)
            {
                double fps = _fpsCounter.GetLastFPS();
                double lastValSeconds = _drawStopwatch.GetLastVal();

                debugStrs.Add(string.Format("FPS: {0:0.00}", fps));

                if (_drawFPSExtended)
                {
                    debugStrs.Add(string.Format("Draw: {0:### ##0}ms", lastValSeconds * 1000));
                    // Load is the draw time multiplied by the frame rate, capped at 100%; 0.02 s
                    // at 25 FPS gives 50%.
                    debugStrs.Add(string.Format("Draw: {0:##0}%", Math.Min(1, lastValSeconds * fps) * 100));
                }
            }

            double lastval1 = 0, lastval2 = 0;
            foreach (var debParam in _dbgParams)
            {
                debParam.Key.GetLastResult(ref lastval1, ref lastval2);
                // Each debug entry supplies its own format string, which receives the last value
                // of its delay line and the average of its remembered values as {0} and {1}.
                debugStrs.Add(string.Format(debParam.Value, lastval1, lastval2));
            }

            if (debugStrs.Count > 0)
            {
                FontDescr fd = _impl._xAxisScaleMajorFont.Info;
                BrushDescr brush = _debugParamsPenToBrush.GetBrush(_impl._debugParamsPen.Info);

                float height = buffer.GetFontHeight(fd, true);

                for (int n = 0; n < debugStrs.Count; n++)
                {
                    buffer.DrawString(debugStrs[n], fd, brush, clipRect.Left, clipRect.Top + (int)Math.Round(height * n));
                }
            }
        }
    }
}
