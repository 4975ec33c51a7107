/*
 * Manages the graphs and Y axes shown by the control: it adds, removes, shows and hides graphs,
 * and it scrolls, zooms, fits and aligns the axes. Public entry points that change content first
 * return when the control is disposing. When called off the UI thread, they queue themselves again
 * through _asyncDispatcher and return null or nothing at once. After a change they call
 * UpdateLayout and then _yAxes_Arrange, which refreshes the tool strip and sizes the splitter
 * holding the Y-axis panel. _Redraw only sets dirty flags and invalidates, while
 * _dataChanged_Deferred lets data refreshes coalesce until a timer tick or a dispatched call.
 * Mouse handlers on the Y-axis and header panels pick the active graph, open a colour picker,
 * toggle the zero level, and drag to scroll or to select a range.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Numerics;
using System.ComponentModel;
using Altalia.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Linq;
using Altalia.Themes;
using System.Text.RegularExpressions;
using Altalia.Common;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Axes.MeasTools;
using Altalia.GraphComponent.Graph.Headers;
using Altalia.GraphComponent.ValueTypes;
using Altalia.DoubleBufferPanel;
using Altalia.Signals;
using Altalia.GraphComponent.Graph.Axes.XLabels;

namespace Altalia.GraphComponent
{
    public partial class GraphControl : UserControl
    {
        /// <summary>
        /// Wraps the graph with the given axis and registers the wrapper in _impl.Graphs before the
        /// axis is checked. An axis with no owner is added to this control's axes and sized to the
        /// current layout. An axis owned by another control's collection causes an
        /// InvalidOperationException. Called off the UI thread, it returns null and the wrapper is
        /// created later on the UI thread.
        /// </summary>
        public GraphWrapper AddGraph(SimpleGraph graph, Axis axis)
        {
            if (this.Disposing || this.IsDisposed) return null;
            if (this.InvokeRequired)
            {
                // The disposal check is repeated inside the delegate because the control may be
                // disposed between queuing and running.
                _asyncDispatcher.CallAsync(delegate ()
                {
                    if (this.Disposing || this.IsDisposed) return;
                    AddGraph(graph, axis);
                });
                return null;
            }

            GraphWrapper gw = new GraphWrapper(graph, axis);
            _impl.Graphs.Add(gw);

            // Reads gw.Axis rather than the axis argument, so the check applies to whatever axis
            // the wrapper ends up with; a null Owner marks an axis not yet in any collection.
            if (gw.Axis.Owner == null)
            {
                _impl.Axes.Add(gw.Axis);
                _impl._InitNewYAxesWithCurrentSize(new List<Axis> { gw.Axis});
            }
            else
                if (gw.Axis.Owner != _impl.Axes) throw new InvalidOperationException("Can't add graph registered in other GraphControl");

            // A hidden graph changes no layout and raises no visibility event; only the tool strip
            // state is refreshed before returning.
            if (!graph.Visible){
                _UpdateToolStripState();
                return gw;
            }
        
            UpdateLayout();
            _yAxes_Arrange();

            if (GraphVisibleChanged != null) GraphVisibleChanged(this, new GraphChangedEventArgs(graph, gw.Index));

            // The flag is set in both modes. In deferred mode the timer tick sees it and redraws
            // with data. In immediate mode _Redraw(…, true) runs now and clears the flag again.
            _dataChanged_Deferred = true;
            if (!_deferDataUpdate)
                _Redraw(true, true, true);

            return gw;

        }

        


        /// <summary>
        /// Adds several graphs that all share one axis. When axis is null, each wrapper's own axis
        /// is collected and registered, one per graph. The same pattern applies as in AddGraph:
        /// visible graphs trigger layout, events and redraw, and hidden-only batches just refresh
        /// the tool strip.
        /// </summary>
        public List<GraphWrapper> AddGraphs(List<SimpleGraph> graphs, Axis axis)
        {
            if (this.Disposing || this.IsDisposed) return null;
            if (this.InvokeRequired)
            {
                _asyncDispatcher.CallAsync(delegate ()
                {
                    if (this.Disposing || this.IsDisposed) return;
                    AddGraphs(graphs, axis);
                });
                return null;
            }

            // Counts visible graphs so that a batch of only hidden graphs can skip layout and
            // redraw below.
            int visibleGraphsCount = 0;
            var gws = new List<GraphWrapper>(graphs.Count);
            var axes = new List<Axis>(graphs.Count);

            foreach (var graph in graphs)
            {
                GraphWrapper gw = new GraphWrapper(graph, axis);
                if (graph.Visible)
                    visibleGraphsCount++;
                gws.Add(gw);

                if (axis == null)
                    axes.Add(gw.Axis);
            }
            _impl.Graphs.AddRange(gws);

            // A shared axis with no owner is registered once. A shared axis owned by a different
            // collection throws ObjectDisposedException after the wrappers are already in
            // _impl.Graphs.
            if (axis == null)
            {
                _impl.Axes.AddRange(axes);
                _impl._InitNewYAxesWithCurrentSize(axes);

            }
            else
                if (axis.Owner == null)
            {
                _impl.Axes.Add(axis);
                _impl._InitNewYAxesWithCurrentSize(new List<Axis> { axis});
            }
            else
                if (axis.Owner != _impl.Axes) throw new ObjectDisposedException("AxisCollection");

            // Zero visible graphs means the batch changes nothing on screen, so only the tool
            // strip is updated.
            if (visibleGraphsCount <= 0){
                _UpdateToolStripState();
                return gws;
            }
        
            UpdateLayout();
            _yAxes_Arrange();

            // One GraphVisibleChanged event is raised per visible wrapper, in the order of the
            // input list.
            if (GraphVisibleChanged != null)
                foreach (var gw in gws)
                    if (gw.Visible) GraphVisibleChanged(this, new GraphChangedEventArgs(gw.Graph, gw.Index));

            _dataChanged_Deferred = true;
            if (!_deferDataUpdate)
                _Redraw(true, true, true);

            return gws;
        }


        /// <summary>
        /// Pairs graphs and axes by index, so graphs[i] is shown on axes[i]. Example: graphs [g1,
        /// g2, g3] with unowned axes [a, a, b] gives gwAxes [a, b], registered and sized once each.
        /// </summary>
        public List<GraphWrapper> AddGraphs(List<SimpleGraph> graphs, List<Axis> axes)
        {
            if (this.Disposing || this.IsDisposed) return null;
            if (this.InvokeRequired)
            {
                _asyncDispatcher.CallAsync(delegate ()
                {
                    if (this.Disposing || this.IsDisposed) return;
                    AddGraphs(graphs, axes);
                });
                return null;
            }

            // Mismatched lengths throw before any wrapper or axis is registered.
            if (graphs.Count != axes.Count)
                throw new System.IO.InvalidDataException();

            int visibleGraphsCount = 0;
            var gws = new List<GraphWrapper>(graphs.Count);
            var gwAxes = new List<Axis>(graphs.Count);

            // If an axis from another control is met partway through, the exception leaves both
            // collections untouched, because registration happens only after the loop.
            for (int i=0; i<graphs.Count; i++)
            {
                GraphWrapper gw = new GraphWrapper(graphs[i], axes[i]);
                if (gw.Visible)
                    visibleGraphsCount++;
                gws.Add(gw);
                // Every paired axis with no owner is added once, in the same order as the graphs;
                // an axis already in this control's collection is shared as is.
                if (gw.Axis.Owner == null)
                {
                    if (!gwAxes.Contains(gw.Axis))
                        gwAxes.Add(gw.Axis);
                }
                else if (gw.Axis.Owner != _impl.Axes) throw new InvalidOperationException("Can't add graph registered in other GraphControl");
            }
            // Wrappers are registered first and new axes second; only the newly collected axes are
            // initialised with the current size, and shared already-owned axes keep their layout.
            _impl.Graphs.AddRange(gws);

            _impl.Axes.AddRange(gwAxes);
            _impl._InitNewYAxesWithCurrentSize(gwAxes);

            if (visibleGraphsCount <= 0){
                _UpdateToolStripState();
                return gws;
            }
        
            UpdateLayout();
            _yAxes_Arrange();

            if (GraphVisibleChanged != null)
                foreach (var gw in gws)
                    if (gw.Visible) GraphVisibleChanged(this, new GraphChangedEventArgs(gw.Graph, gw.Index));

            _dataChanged_Deferred = true;
            if (!_deferDataUpdate)
                _Redraw(true, true, true);

            return gws;
        }

        /// <summary>
        /// 波型圖內的顯示資料已被修改
        /// </summary>
        private void GraphImageModified(GraphWrapper gw, Size oldSize, Size newSize)
        {
            // Only a real size change of a graph's image affects layout; an equal old and new size
            // returns without work.
            if (oldSize == newSize) return;
        
            UpdateLayout();
            _yAxes_Arrange();
        }

        private void AxisImageModified(Axis axis, Size oldSize, Size newSize)
        {
            // Same rule as for graph images: an axis image that keeps its size needs no relayout.
            if (oldSize == newSize) return;
        
            UpdateLayout();
            _yAxes_Arrange();
        }

        /// <summary>
        /// Finds the first wrapper whose Graph is this graph by linear search and removes it by
        /// index. If no wrapper matches, nothing is removed but layout and axis arrangement still
        /// run.
        /// </summary>
        public void RemoveGraph(SimpleGraph graph)
        {
            if (this.Disposing || this.IsDisposed) return;
            if (this.InvokeRequired)
            {
                _asyncDispatcher.CallAsync(delegate ()
                {
                    RemoveGraph(graph);
                });
                return;
            }

            var gl = _impl.Graphs.Items;
            for (int i = 0; i < gl.Count; i++)
                if (graph == gl[i].Graph)
                {
                    _impl.Graphs.RemoveAt(i, true);
                    break;
                }

            // A marker attached to the removed graph is dropped so it no longer points at a graph
            // that is gone.
            if (_markerPos != null && _markerPos.ConnectedGraph.Graph == graph) _markerPos = null;
        
            UpdateLayout();
            _yAxes_Arrange();
        }

        /// <summary>
        /// Removes a wrapper directly: it is detached from every filter in _filters, then from the
        /// graph collection, and any marker on it is dropped.
        /// </summary>
        public void RemoveGraph(GraphWrapper graph)
        {
            if (this.Disposing || this.IsDisposed) return;
            if (this.InvokeRequired)
            {
                _asyncDispatcher.CallAsync(delegate ()
                {
                    RemoveGraph(graph);
                });
                return;
            }

            // A wrapper with filtered marks is set hidden before removal, so its visibility setter
            // runs while it is still registered.
            if (graph.FilteredMarksCnt > 0)
                graph.Visible = false;

            foreach (var filter in _filters)
                filter.RemoveGraph(graph);

            _impl.Graphs.Remove(graph);

            if (_markerPos != null && _markerPos.ConnectedGraph == graph) _markerPos = null;
        
            UpdateLayout();
            _yAxes_Arrange();
        }

        // Очистка графиков
        public void ClearGraphs()
        {
            // The Y-axis collection is cleared before the graph collection, and the marker is
            // dropped because its graph no longer exists.
            if (this.Disposing || this.IsDisposed) return;
            if (this.InvokeRequired)
            {
                // The method group is queued as the callback, so the delegate does not repeat the
                // disposal check made above.
                _asyncDispatcher.CallAsync(ClearGraphs);
                return;
            }

        
            // The count is captured before clearing, because afterwards it would always be zero;
            // layout is redone only if axes were visible.
            bool updateYAxes = (VisibleAxesCount != 0);

            _impl.Axes.Clear();
            _impl.Graphs.Clear();
            _markerPos = null;

            if (updateYAxes) {
                UpdateLayout();
                _yAxes_Arrange();
            }
        }

        /// <summary>
        /// Clears markers on every registered wrapper, hidden ones included, without a thread check
        /// or redraw.
        /// </summary>
        public void ClearMarkers()
        {
            foreach (var gw in _impl.Graphs)
                gw.ClearMarkers();
        }

        /// <summary>
        /// Removes cursors from every measurement tool of the X axis.
        /// </summary>
        public void ClearCursors()
        {
            foreach (var t in _impl.XAxis.MeasTools)
                t.RemoveAllCursors();
        }


        /// <summary>
        /// Off the UI thread, ClearGraphs only queues its work, while ClearCursors runs at once on
        /// the calling thread.
        /// </summary>
        public void ClearAll()
        {
            ClearGraphs();
            ClearCursors();
        }

        // Поиск графика по (уникальному)имени
        public GraphWrapper FindGraph(string sortKey)
        {
            // Looks up a wrapper by sort key through the collection's own search.
            return _impl.Graphs.FindGraph(sortKey);

        }


        // 设置显示/隐藏单条图形
        public void ShowHideGraph(SimpleGraph graph, bool visible)
        {
            // Resolves the SimpleGraph to its wrapper; a null graph or one not registered here
            // throws before any state changes.
            if (graph == null) throw new ArgumentNullException("graph");
            GraphWrapper gw = _impl.GetGraph(graph);
            if (gw == null) throw new ArgumentException("Graph does not belong to this GraphControl.", "graph");

            ShowHideGraph(gw, visible);
        }


        public void ShowHideGraph(GraphWrapper gw, bool visible)
        {
            // Setting the current state again is a no-op and raises no event.
            if (gw.Visible == visible) return;
        
            gw.Visible = visible;
            if (!visible)
            {
                // Hiding drops the plotter's cached points, so the graph must rebuild them when
                // shown again.
                gw.Graph.Plotter.ClearCachePoints();
                // Если просто скрыли график - нужно скрыть его маркер
                if (_markerPos != null && _markerPos.ConnectedGraph == gw)
                    _markerPos = null;
            }


            if (GraphVisibleChanged != null) GraphVisibleChanged(this, new GraphChangedEventArgs(gw.Graph, gw.Index));

            // Keeps a sensible active graph. With no active graph, a graph just shown becomes
            // active. If the active graph is hidden, the collection chooses another through
            // UpdateActiveItem.
            GraphWrapper activeGw = _impl.Graphs.ActiveItem;
            if (activeGw == null)
            {
                if (visible)
                    _impl.Graphs.ActiveItem = gw;
            }
            else if (!activeGw.Visible)
                _impl.Graphs.UpdateActiveItem();

            // Re-lays out the axes and redraws with a data update, since showing or hiding can
            // change which axes are visible.
            RefreshYAxes();
        }

        [Category("Graph Events"), Description("Delegate is called on graph color change.")]
        public event EventHandler<GraphChangedEventArgs> GraphColorChanged;

        [Category("Graph Events"), Description("Delegate is called on graph show/hide.")]
        public event EventHandler<GraphChangedEventArgs> GraphVisibleChanged;

        [Category("Graph Events"), Description("Delegate is called when graph is selected or no graphs selected.")]
        public event EventHandler<GraphChangedEventArgs> GraphActiveChanged;

        /// <summary>
        /// Forwards collection changes as GraphActiveChanged; a null new item is reported as a null
        /// graph with index -1. Redraws without data because only highlighting changes.
        /// </summary>
        private void OnActiveGraphChanged(object sender, ActiveGraphChangedEventArgs e)
        {
            if (GraphActiveChanged != null){
                if (e.NewItem == null)
                    GraphActiveChanged(this, new GraphChangedEventArgs(null, -1));
                else
                    GraphActiveChanged(this, new GraphChangedEventArgs(e.NewItem.Graph, e.NewItem.Index));
            }
            RedrawWithoutDataUpdate();
        }

    

        /// <summary>
        /// X scrolling goes through the scroll helper, which controls the redraw.
        /// </summary>
        public void ScrollByX(double screen_pixels)
        {
            _xAxisScroll.DoScroll(screen_pixels);
        }

        /// <summary>
        /// Scrolling on Y only shifts the view of one axis, so no data update is needed.
        /// </summary>
        public void ScrollByY(double screen_pixels, Axis axis)
        {
            axis.ScrollView(screen_pixels);
            RedrawWithoutDataUpdate();
        }

        /// <summary>
        /// Scrolls every visible Y axis by the same pixel amount, then redraws once.
        /// </summary>
        public void ScrollByY(double screen_pixels)
        {
            foreach (var axis in VisibleAxes)
                axis.ScrollView(screen_pixels);

            RedrawWithoutDataUpdate();
        }

        /// <summary>
        /// Only an AxisTimeTracker has a track range; other trackers leave the view as is. A
        /// positive TrackRange maps values 0..TrackRange onto pixels Bound..Length−Bound. For
        /// example, TrackRange 10, Length 500 and Bound 20 puts 0 at pixel 20 and 10 at pixel 480.
        /// Scroll-end handling runs in every case once a time tracker is found.
        /// </summary>
        void _xAxis_RestoreTracking()
        {
            var axis = _impl.XAxis;

            var tracker = axis.Tracker as Graph.Axes.Trackers.AxisTimeTracker;
            if (tracker == null) return;

            // Restore tracking
            double visiable_range = tracker.TrackRange;
            if (visiable_range > 0)
                _impl.XAxis.SetView(0, visiable_range, axis.Bound, axis.Length - axis.Bound);

            _xAxisScroll.DoScrollEnd();
        }

        /// <summary>
        /// The X fit and zoom methods below end with a data update because the X range changed,
        /// while the Y-only ones just redraw.
        /// </summary>
        public void FitToWindow()
        {
            _impl.FitToWindow();
            _UpdateDataOnViewAreaChange();
        }

        public void FitToWindowX()
        {
            // A null rectangle is passed through to _impl, which then fits to the data it holds.
            _impl.FitToWindowX(null);
            _UpdateDataOnViewAreaChange();
        }

        public void FitToWindowY()
        {
            _impl.FitToWindowY(null);
            RedrawWithoutDataUpdate();
        }

        public void FitToWindow(RectD data_rect)
        {
            _impl.FitToWindow(data_rect);
            _UpdateDataOnViewAreaChange();
        }

        public void FitToWindowX(RectD data_rect)
        {
            _impl.FitToWindowX(data_rect);
            _UpdateDataOnViewAreaChange();
        }

        /// <summary>
        /// Fits only the Y axis at axis_index to the given data rectangle.
        /// </summary>
        public void FitToWindowY(RectD data_rect, int axis_index)
        {
            _impl.FitToWindowY(data_rect, axis_index);
            RedrawWithoutDataUpdate();
        }

        public void ApplyXZoom(double mult)
        {
            _impl.ApplyXZoom(mult);
            _UpdateDataOnViewAreaChange();
        }

        public void ApplyXZoom(double mult, int zoom_center)
        {
            _impl.ApplyXZoom(mult, zoom_center);
            _UpdateDataOnViewAreaChange();
        }

        /// <summary>
        /// Zooms one Y axis by mult around pixel zoom_center.
        /// </summary>
        public void ApplyYZoom(double mult, int zoom_center, Axis yAxis)
        {
            yAxis.ZoomView(mult, zoom_center);
            RedrawWithoutDataUpdate();
        }

        /// <summary>
        /// Applies the same factor and centre pixel to every visible Y axis.
        /// </summary>
        public void ApplyYZoom(double mult, int zoom_center)
        {
            foreach (var yAxis in VisibleAxes)
                yAxis.ZoomView(mult, zoom_center);
            RedrawWithoutDataUpdate();
        }

        /// <summary>
        /// Copies the value range of one axis onto every other axis with equal Units. It reads the
        /// values at pixel 0 and at Length, then calls SetView on each match with the same values
        /// over the same pixel span. Example: a reference showing 100 at pixel 0 and −50 at pixel
        /// 400 makes each matching axis show 100..−50 over 0..400. axis_index indexes all axes,
        /// hidden ones included.
        /// </summary>
        public void AlignSameUnitsAxesTo(int axis_index)
        {
            var ax_ref = _impl.Axes.Items[axis_index];
            var units = ax_ref.Units;

            #region Выравнивание движения по вертикали
            int minPos = 0;
            int maxPos = ax_ref.Length;

            double currMin = ax_ref.ScreenToValue(minPos);
            double currMax = ax_ref.ScreenToValue(maxPos);

            var graphs = _impl.Axes.FindAll(x => x.Units == units);

            foreach (var gr in graphs)
                if (gr != ax_ref)
                    gr.SetView(currMin, currMax, minPos, maxPos);

            RedrawWithoutDataUpdate();

            #endregion
        }

        /// <summary>
        /// Brings all visible axes onto a common grid. The axis with the smallest grid step is the
        /// source; each other axis is zoomed to that step and then scrolled so one of its ticks
        /// meets the source's middle tick.
        /// </summary>
        public void AlignAxesToGrid()
        {
            var axes = VisibleAxes;

            // Выбираем ось с минимальным шагом сетки
            Axis src = null;
            double min = Double.MaxValue;
            foreach (var axis in axes)
            {
                // The strict comparison keeps the first axis on a tie; an empty list leaves src
                // null and returns.
                if (min > axis.GridSize)
                {
                    min = axis.GridSize;
                    src = axis;
                }
            }
            if (src == null) return;
            
            var gridTicks = src.GridTicks;
            if (gridTicks.Count == 0) return;
            // берём положение центрального элемента сетки
            var sourcePlace = gridTicks[gridTicks.Count/2];
            
            axes.Remove(src);

            foreach (var axis in axes)
            {
                double midAxis; // центр оси axis в единицах измерения значений этой оси

                var worldRect = axis.WorldRect;

                if (worldRect != null && Check.Valid(worldRect.Height)) // если ось вертикальная, и её размер растянут на всю высоту области отображения, то измерения по ней ведутся в других единицах, нежели измерения на горизонтальной оси
                {
                    // The centre of the axis's current value range is used as the zoom anchor.
                    midAxis = (worldRect.Bottom + worldRect.Top) / 2;
                }
                else
                {
                    var range = axis.Range;
                    if (range != null && Check.Valid(range.Length))
                        midAxis = (range.Min + range.Max) / 2;
                    else
                        midAxis = (axis.MinValue + axis.MaxValue) / 2;
                }

                // The zoom factor is the ratio of the source grid step to this axis's step, for
                // example 2 / 5 = 0.4. UpdateScale recomputes the ticks so GridTicks reflects the
                // new zoom.
                axis.ZoomView(min / axis.GridSize, axis.ValueToScreen(midAxis));
                axis.UpdateScale();
                var gridTicks1 = axis.GridTicks;

                // находим ближайшую деленку к аналогичной на опорной оси
                var minDist = Double.MaxValue;
                // Keeps the signed offset of the tick nearest in absolute distance to the source
                // tick; that offset is then passed to ScrollView.
                foreach (var sTick in gridTicks1)
                {
                    var _d = sTick.Position - sourcePlace.Position;
                    if (Math.Abs(minDist) > Math.Abs(_d))
                        minDist = _d;
                }

                // выравниваем положение осей здесь
                if (minDist != 0) axis.ScrollView(minDist);
            }

            RedrawWithoutDataUpdate();
        }

        [Category("Graph Track"), Description("Enable track by X-axis (track new graph data)."), DefaultValue(true)]
        public bool TrackX
        {
            // Both tracking flags are stored in _impl and read back from it.
            set { _impl.TrackX = value; }
            get { return _impl.TrackX; }
        }

        [Category("Graph Track"), Description("Enable track by Y-axes (track graph data range)."), DefaultValue(true)]
        public bool TrackY
        {
            set { _impl.TrackY = value; }
            get { return _impl.TrackY; }
        }

        [Category("Graph Track"), Description("Default X-axis range (zoom until defined range is reached, then scroll)."), DefaultValue((double)0.0)]
        public double XRangeToTrack
        {
            set
            {
                // Only an AxisTimeTracker holds a track range. With any other tracker the setter
                // is ignored and the getter returns 0.
                var tracker = _impl.XAxis.Tracker as Graph.Axes.Trackers.AxisTimeTracker;
                if (tracker != null) tracker.TrackRange = value;
            }
            get
            {
                var tracker = _impl.XAxis.Tracker as Graph.Axes.Trackers.AxisTimeTracker;
                if (tracker == null) return 0;
                return tracker.TrackRange;
            }
        }

        /// <summary>
        /// Coalesces data-change notifications. While _dataChanged_Deferred is already set, further
        /// calls return at once. In deferred mode the periodic tick redraws; otherwise one tick
        /// call is queued to the UI thread through the dispatcher.
        /// </summary>
        public void DataChanged()
        {
            if (this.Disposing || this.IsDisposed) return;
            if (_dataChanged_Deferred) return;

            _dataChanged_Deferred = true;
            
            if (!_deferDataUpdate){
                _asyncDispatcher.CallAsync(delegate ()
                {
                    _TmrDeferredUpdate_Tick(null, null);
                });
            }
        }

        /// <summary>
        /// Forces an immediate data update and paint. Off the UI thread it blocks the caller with
        /// Invoke. Disposal during that call is swallowed, and no work is done before the window
        /// handle exists.
        /// </summary>
        public void DataChangedForceRedraw()
        {
            if (this.Disposing || this.IsDisposed || !this.IsHandleCreated)
                return;
            if (this.InvokeRequired)
            {
                try { this.Invoke(new MethodInvoker(DataChangedForceRedraw)); }
                catch (ObjectDisposedException) { return; }
                return;
            }
            

            _UpdateDataOnViewAreaChange();
            // Refresh paints synchronously, unlike the Invalidate in _Redraw.
            this.Refresh();
        }

        public void RedrawWithoutDataUpdate()
        {
            // Marks only the graph panel for repaint; X labels and data are left as they are.
            _Redraw(true, false, false);

        }


        //==============================================================================================
        //      Methods = Imperative part    
        //                描繪畫面           
        //==============================================================================================   
        #region Methods - Draw

        // Перерисовать изображение
        void _Redraw(bool graphPanel, bool updateXAxisLabels, bool updateData)
        {
            // Sets dirty flags for the paint code and invalidates the control. updateData clears
            // the deferred flag, tells _impl the data was updated and marks the graph panel data
            // as changed. PictureRedrawn fires after invalidation, before the paint itself runs.
            if (this.IsDisposed || this.Disposing) return;

            if (updateData)
            {
                _dataChanged_Deferred = false;
                _impl.DataUpdated();

                _dataChanged_graphPanel = true;

            }

            if (graphPanel) _needRepaint_graphPanel = true;
            if (updateXAxisLabels) _dataChanged_xAxisPanel = true;

            // false excludes child controls from this invalidation.
            this.Invalidate(false);

            if (PictureRedrawn != null) PictureRedrawn();
        }

        //==============================================    
        //             重畫顯示
        //==============================================    
        // Отрисовать с обновлением данных
        void _UpdateDataOnViewAreaChange()
        {
            _Redraw(true, true, true);
        }


        #endregion

        //==============================================================================================
        //      deferredRead     
        //==============================================================================================
        #region deferredRead

        public void RefreshYAxes()
        {
            // Full refresh: layout, axis arrangement, then a redraw with data.
            UpdateLayout();
            _yAxes_Arrange();
            _UpdateDataOnViewAreaChange();
        }

    
        [Category("Graph Track"), Description("Enable deferred draw. Used to decrease CPU usage at high update rates."), DefaultValue(true)]
        public bool DeferDataUpdate
        {
            // When true, data changes wait for the timer; when false, DataChanged queues an update
            // at once.
            set { _deferDataUpdate = value; }
            get { return _deferDataUpdate; }
        }

        [Category("Graph Track"), Description("Time interval for deferred draw."), DefaultValue(1000)]
        public int DeferDataUpdateInterval
        {
            set { _tmrDeferredUpdate.Interval = value; }
            get { return _tmrDeferredUpdate.Interval; }
        }

        // для отложенного обновления после изменения данных графиков
        void _TmrDeferredUpdate_Tick(object sender, EventArgs e)
        {
            // Redraws with data only if a change was flagged since the last update.
            if (this.Disposing || this.IsDisposed) return;
            if (_dataChanged_Deferred) _UpdateDataOnViewAreaChange();
        }
        #endregion


        //==============================================================================================
        //      splitter
        //==============================================================================================

        void UpdateSplitter(out bool modified)
        {
            // Sizes the Y-axis panel to one axis width per visible axis, capped at half the
            // container width. It collapses the panel when less than one axis width would fit.
            // Example: width 60, 3 axes and container 300 give min(180, 150) = 150, shown. With 0
            // axes, or with container 100 (cap 50), the result is below 60 and the panel
            // collapses. modified reports whether anything changed.
            int yAxesCount = VisibleAxesCount;
            int yAxisWidth = _impl.GetYAxisWidth(_yAxesPanel.DrawBuffer);


            int maxSplitterDistance = _splitContainer.Width / 2;

            int splitterWidth = yAxisWidth * yAxesCount;


            int sd = Math.Min(splitterWidth, maxSplitterDistance);

            bool _panel1Collapsed = sd < yAxisWidth;


            modified = false;

            if (_splitContainer.Panel1Collapsed != _panel1Collapsed)
            {
                _splitContainer.Panel1Collapsed = _panel1Collapsed;
                modified = true;
            }

            // The distance is changed only while the panel is shown, and the background is set to
            // the inactive Y-axis colour at the same time.
            if (_splitContainer.SplitterDistance != sd && !_panel1Collapsed)
            {
                _splitContainer.BackColor = _impl._yAxisBackBrushInactive.Info.Color;
                _splitContainer.SplitterDistance = sd;
                modified = true;
            }

        }

        /// <summary>
        /// Keys go to the control's own key handler. The splitter is locked while an arrow key is
        /// down so arrow keys do not move it; the non-short-circuit | only combines the
        /// comparisons.
        /// </summary>
        private void _SplitContainer_KeyDown(object sender, KeyEventArgs e)
        {
            _GraphControl_KeyDown(sender, e);
            e.Handled = true;
            _splitContainer.IsSplitterFixed = e.KeyCode == Keys.Left | e.KeyCode == Keys.Right |
                                              e.KeyCode == Keys.Up | e.KeyCode == Keys.Down;
        }

        private void _SplitContainer_MouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse movement unlocks the splitter again after an arrow-key lock.
            _splitContainer.IsSplitterFixed = false;
        }

        private void _splitContainer_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            _yAxes_Arrange();
        }

        private void _splitContainer_Resize(object sender, EventArgs e)
        {
            _yAxes_Arrange();
        }

        #region для отображения шкал

        [Category("Graph Axes"), Description("Show Y-axes header."), DefaultValue(true)]
        public bool ShowHeader
        {
            // Without a header, setting the value is ignored and reading it gives false.
            set { if (Header != null) Header.Visible = value; }
            get { return (Header != null ? Header.Visible : false); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HeaderTool Header
        {
            get { return _impl.Header; }
        }


        /// <summary>
        /// A click on the header image of a Y axis, while the header is visible, makes the axis's
        /// first visible graph active and opens the colour picker there. The hit rectangle is the
        /// axis column at its visible index, full header height.
        /// </summary>
        private void _yHeadPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!_impl.Header.Visible) return;

            Axis yAxis;
            if (!TryFindYAxis(e.X, out yAxis)) return;

            int yAxisWidth = _impl.GetYAxisWidth(_yAxesPanel.DrawBuffer, _yAxesPanel.Width);
            var rectImage = new Rectangle(yAxisWidth * yAxis.IndexVisible, 0, yAxisWidth, _yHeadPanel.Height);
            var headersImagePos = _impl.GetGraphImageRect(yAxis, rectImage, AnchorXY.LeftTop);
            if (!headersImagePos.Contains(e.Location)) return;

            _impl.Graphs.ActiveItem = yAxis.VisibleGraphs[0];

            _ShowColorPicker(yAxis, e.Location);
        }

        /// <summary>
        /// The tool strip is refreshed first. The Y-axis scroll state is updated here only when the
        /// splitter was left unchanged.
        /// </summary>
        private void _yAxes_Arrange()
        {
            _UpdateToolStripState();
            bool sizeUpdated;
            UpdateSplitter(out sizeUpdated);
            if (!sizeUpdated)
                _yAxesScroll.UpdateState();
        }

        public void SplitYAxes()
        {
            _impl.SplitYAxes();
            RedrawWithoutDataUpdate();
        }

        /// <summary>
        /// Clears the hover highlight, redraws the axes into the panel buffer and shows it.
        /// </summary>
        private void _yAxesPanel_MouseLeave(object sender, EventArgs e)
        {
            _impl.MouseHoverYAxis = null;
            _impl.DrawYAxes(_yAxesPanel.DrawBuffer, _yAxesPanel.ClientRectangle);
            _yAxesPanel.Refresh();
        }

        /// <summary>
        /// Focus goes to the split container so its key handler receives the keys. A click near the
        /// zero arrow (2 px tolerance) toggles the zero level. A click in the upper region
        /// activates the axis's first visible graph: the left button starts drag-scrolling and the
        /// right button starts a range selection, both with mouse capture. Below that region, when
        /// the header is hidden, a click on the axis image opens the colour picker.
        /// </summary>
        private void _yAxesPanel_MouseDown(object sender, MouseEventArgs e)
        {
            _splitContainer.Focus();
            _mouseDown = e.Location;

            Axis yAxis;
            if (!TryFindYAxis(e.X, out yAxis)) return;

            if (yAxis != null && yAxis.IsMouseOverZeroArrow(e.Y, 2))
            {
                yAxis.ShowZeroLevel = !yAxis.ShowZeroLevel;
                RedrawWithoutDataUpdate();
                return;
            }

            if (e.Y < _graphPanel.Height)
            {
                _impl.Graphs.ActiveItem = yAxis.VisibleGraphs[0];

                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    _yAxesPanel.Cursor = Cursors.Hand;
                    _yAxesPanel.Capture = true;
                    _LButton = true;
                    return;
                }

                if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
                {
                    _yAxesPanel.Cursor = Cursors.SizeNS;
                    _yAxesPanel.Capture = true;
                    _RButton = true;
                }

                return;
            }

            if (_impl.Header.Visible) return;

            int yAxisWidth = _impl.GetYAxisWidth(_yAxesPanel.DrawBuffer, _yAxesPanel.Width);
            var rectImage = new Rectangle(yAxisWidth * yAxis.IndexVisible,
                _graphPanel.Height, yAxisWidth, _yAxesPanel.Height - _yHeadPanel.Height);
            // The image rectangle is shifted by the horizontal scroll value so the hit test
            // matches what is drawn.
            rectImage.Offset(-_yAxesScroll.Value, 0);
            var graphImagePos = _impl.GetGraphImageRect(yAxis, rectImage, AnchorXY.LeftTop);
            if (graphImagePos.Contains(e.Location))
            {
                _impl.Graphs.ActiveItem = yAxis.VisibleGraphs[0];
                _ShowColorPicker(yAxis, e.Location);
            }
        }

        private void _yAxesPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Windows can send move events without movement; an unchanged location is ignored.
            if (_lastMouseLocation == e.Location)
                return;
            _lastMouseLocation = e.Location;

            _selection = Rectangle.Empty;
            // Without capture, the handler updates the hover highlight (only when the header is
            // hidden), the tooltip and the cursor. In the graph region the tooltip shows the value
            // under the pointer, snapped to a scale tick within tolerance 2, plus units; below it
            // shows the axis label.
            if (!_yAxesPanel.Capture)
            {
                Axis yAxis;
                TryFindYAxis(e.X, out yAxis);

                if (!_impl.Header.Visible && _impl.MouseHoverYAxis != yAxis)
                {
                    _impl.MouseHoverYAxis = yAxis;
                    _impl.DrawYAxes(_yAxesPanel.DrawBuffer, _yAxesPanel.ClientRectangle);
                    _yAxesPanel.Refresh();
                }
                if (yAxis is null)
                {
                    _toolTipText = null;
                }
                else
                {
                    if (e.Y < _graphPanel.Height)
                    {
                        var v = yAxis.ScreenToValue(e.Y);

                        double real_v;
                        if (yAxis.FindScaleTickValueAt(v, 2, out real_v)) v = real_v;

                        _toolTipText = yAxis.FormatValueByView(v) + yAxis.Units;
                    }
                    else
                    {
                        if (_impl.YAxesLabelsSource != null)
                            _toolTipText = yAxis.Label;
                    }
                }


                _toolTip.SetToolTip(_yAxesPanel, _toolTipText);
                _toolTip.Active = !String.IsNullOrEmpty(_toolTipText);

                _yAxesPanel.Cursor = yAxis is null || !yAxis.IsMouseOverZeroArrow(e.Y, 2) ? Cursors.Default : Cursors.Hand;
            }
            else
                if (_LButton)
            {
                // Left drag scrolls the active graph's axis by the pixels moved since the last
                // event, then moves the anchor. For example, anchor 100 and pointer 90 scroll by
                // 10 once.
                if (_impl.Graphs.ActiveItem != null)
                    ScrollByY(_mouseDown.Y - e.Location.Y, _impl.Graphs.ActiveItem.Axis);
                _mouseDown = e.Location;
            }
            else if (_RButton)
            {
                // Right drag draws a selection only after more than 3 px of vertical movement. The
                // rectangle spans the graph panel width plus one pixel, between the anchor and the
                // pointer.
                if (Math.Abs(e.Location.Y - _mouseDown.Y) > 3)
                { //minimal square
                    if (_yAxesPanel.ClientRectangle.Contains(e.Location))
                    {
                        _selection = new Rectangle(0, Math.Min(e.Location.Y, _mouseDown.Y), _graphPanel.Width + 1, Math.Abs(e.Location.Y - _mouseDown.Y));
                        RedrawWithoutDataUpdate();
                    }
                }
            }

        }

        #endregion
    }

}
