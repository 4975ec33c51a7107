using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Printing;
using Altalia.Common;
using Altalia.Globalization;
using Altalia.DoubleBufferPanel;

#pragma warning disable IDE0028, IDE0290
#pragma warning disable IDE0001, IDE0004, IDE0051
#pragma warning disable IDE1006

namespace Altalia.GraphComponent;

public partial class GraphControl : UserControl {
        #region Localization
        private void _ApplyResources() {
            _yAxesMenu_FitYAxis.Text = localiz_FitYAxis_Text.GetTranslation();
            _yAxesMenu_ZoomToFitY.Text = localiz_ZoomToFitY_Text.GetTranslation();
            _yAxesMenu_FitAllYAxes.Text = localiz_FitAllYAxes_Text.GetTranslation();
            _yAxesMenu_AlignYAxes.Text = localiz_AlignYAxes_Text.GetTranslation();
            _yAxesMenu_SplitAllAxes.Text = localiz_SplitAllAxes_Text.GetTranslation();
            _yAxesMenu_AlignYAxesToGrid.Text = localiz_AlignYAxesToGrid_Text.GetTranslation();

            _xAxisMenu_FitX.Text = localiz_FitX_Text.GetTranslation();
            _xAxisMenu_Home.Text = localiz_XAxis_Home_Text.GetTranslation();
            _xAxisMenu_End.Text = localiz_XAxis_End_Text.GetTranslation();
            _xAxisMenu_RestoreTracking.Text = localiz_XAxis_RestoreTracking_Text.GetTranslation();
            _xAxisMenu_ShowXLabels.Text = localiz_ShowXLabels_Text.GetTranslation();
            _xAxisMenu_SightPointIsOrigin.Text = localiz_SightPointIsOrigin_Text.GetTranslation();
            _xAxisMenu_ShowSightPoint.Text = localiz_ShowSightPoint_Text.GetTranslation();
            _xAxisMenu_RemoveSightPoint.Text = localiz_RemoveSightPoint_Text.GetTranslation();

            _toolStripButtonSaveAs.Text = localiz_Menu_SaveAs_Text.GetTranslation();
            _toolStripButtonPageSetup.Text = localiz_Menu_PageSetup_Text.GetTranslation();
            _toolStripButtonPrintPreview.Text = localiz_Menu_PrintPreview_Text.GetTranslation();
            _toolStripButtonPrint.Text = localiz_Menu_Print_Text.GetTranslation();
            _toolStripButtonGraphs.Text = localiz_Menu_Graphs_Text.GetTranslation();
            _toolStripButtonGraphs.ToolTipText = localiz_Menu_Graphs_Tooltip.GetTranslation();
            _toolStripButtonShowMarkers.Text = localiz_Menu_ShowMarkers_Text.GetTranslation();
            _toolStripButtonSightPoint.Text = localiz_Menu_ShowSightPoint_Text.GetTranslation();

            _toolStripButtonFilters.Text = localiz_Menu_Filters_Text.GetTranslation();
            _toolStripButtonFilters.ToolTipText = localiz_Menu_Filters_Tooltip.GetTranslation();

            // Measure-tool buttons are found through their Tag, since the toolbar holds them next
            // to the fixed buttons.
            foreach (Graph.Axes.MeasTools.AxisMeasureTool mt in _impl.XAxis.MeasTools)
            {
                foreach (ToolStripItem ti in _toolStrip.Items)
                {
                    if (ti.Tag as Graph.Axes.MeasTools.AxisMeasureTool == mt)
                    {
                        ti.Text = GraphControlLocalization.localiz_Menu_ShowXAxisMeasTool_Text.GetTranslation();
                        break;
                    }
                }
            }

            // A file name set by the caller is kept; only the default name follows the language.
            if (!_exportFileNameChanged)
                _exportFileName = localiz_DefExportFileName.GetTranslation();
            _saveFileDialog.Title = localiz_SaveFileDlg_Title.GetTranslation();

            // Menu texts change length with the language, so sizes laid out from them are
            // recalculated after all texts are set.
            _Redraw(true, true, false); // to recalculate sizes of all objects, that are based on localization
        }
        #endregion

        #region Filters

        /// <summary>
        /// graph filters
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<Graph.GraphFilter> Filters => _filters.AsReadOnly();

        /// <summary>
        /// creates filter
        /// </summary>
        /// <param name="name">filter name</param>
        /// <returns>instance of new filter (you can fill it with graph names)</returns>
        public Graph.GraphFilter CreateFilter(string name)
        {
            return CreateFilter(name, "");
        }

        /// <summary>
        /// creates filter
        /// </summary>
        /// <param name="name">filter name</param>
        /// <param name="description">filter description (will be shown as tooltip on filter menu item)</param>
        /// <returns>instance of new filter (you can fill it with graph names)</returns>
        public Graph.GraphFilter CreateFilter(string name, string description)
        {
            // The new filter's index equals its position in the list, because it is appended at
            // the end.
            Graph.GraphFilter filter = new Graph.GraphFilter(name, description, _filters.Count);
            _filters.Add(filter);
            filter.OnGraphShown += _filterShowHideGraph;
            // The toolbar button only appears once at least one filter exists and the user is
            // allowed to manipulate filters.
            if (_filters.Count > 0 && !_toolStripButtonFilters.Visible && _allowUserManipulateFilters)
                _toolStripButtonFilters.Visible = true;
            return filter;
        }

        /// <summary>
        /// if true, a toolbar button (if filters are defined) is being displayed, which allows user to filter visible graphs
        /// </summary>
        [Category("Graph ToolStrip"), Description("Show Filters button on toolstrip."), DefaultValue(true)]
        public bool AllowUserManipulateFilters
        {
            get { return _allowUserManipulateFilters; }
            set
            {
                _allowUserManipulateFilters = value;

                _toolStripButtonFilters.Visible = value && _filters.Count > 0;
            }
        }

        /// <summary>
        /// returns filter with specified index or null if filter not found
        /// </summary>
        public Graph.GraphFilter GetFilter(int index)
        {
            // An out-of-range index returns null instead of throwing.
            if (index < 0 || index >= _filters.Count)
                return null;
            return _filters[index];
        }

        /// <summary>
        /// returns filter or null if filter not found
        /// </summary>
        public Graph.GraphFilter GetFilter(string name)
        {
            // When several filters share a name, the first one is returned.
            foreach (Graph.GraphFilter gf in _filters)
                if (gf.Name == name)
                    return gf;
            return null;
        }

        /// <summary>
        /// destroys filter
        /// </summary>
        /// <param name="index">filter index</param>
        public bool DestroyFilter(int index)
        {
            if (index < 0 || index >= _filters.Count)
                return false;

            // The filter is destroyed before its handler is removed, so whatever Destroy raises
            // still reaches _filterShowHideGraph.
            _filters[index].Destroy();
            _filters[index].OnGraphShown -= _filterShowHideGraph;
            _filters.RemoveAt(index);

            // update indexes
            for (int i = index; i < _filters.Count; i++)
                _filters[i].Index = i;

            // The button is hidden once the last filter is gone.
            if (_filters.Count == 0 && _toolStripButtonFilters.Visible)
                _toolStripButtonFilters.Visible = false;

            return true;
        }

        /// <summary>
        /// destroys filter
        /// </summary>
        /// <param name="name">filter name</param>
        public bool DestroyFilter(string name)
        {
            // Only the first filter with a matching name is destroyed.
            for (int i = 0; i < _filters.Count; i++)
            {
                if (_filters[i].Name == name)
                    return DestroyFilter(i);
            }
            return false;
        }

        /// <summary>
        /// called by filter different situations occured (filter activated/deactivated)
        /// </summary>
        /// <param name="graphs">graph list</param>
        /// <param name="shown">if true, graphs state are "shown"</param>
        private void _filterShowHideGraph(List<Graph.GraphWrapper> graphs, bool shown)
        {
            foreach (Graph.GraphWrapper g in graphs)
            {
                // Cached points are cleared because the visibility of these graphs changed.
                g.Plotter.ClearCachePoints();
                // A marker attached to a graph whose visibility changed is dropped.
                if (_markerPos != null && _markerPos.ConnectedGraph == g)
                    _markerPos = null;

                GraphVisibleChanged?.Invoke(this, new GraphChangedEventArgs(g.Graph, g.Index));
            }

            Graph.GraphWrapper activeGraph = _impl.Graphs.ActiveItem;
            // With no active graph, showing graphs makes the first of them active. Hiding graphs
            // leaves the active graph unset.
            if (activeGraph == null)
            {
                if (shown)
                    _impl.Graphs.ActiveItem = graphs[0];
            }
            else if (!activeGraph.Visible)
            {
                Graph.GraphWrapper newActive = null;
                foreach (Graph.GraphWrapper g in _impl.Graphs)
                {
                    if (g.Visible)
                    {
                        newActive = g;
                        break;
                    }
                }
                _impl.Graphs.ActiveItem = newActive;
            }

            // The Y axes are refreshed because the set of visible graphs changed.
            RefreshYAxes();
        }

        private void _toolStripButtonFilters_DropDownOpening(object sender, EventArgs e)
        {
            // The menu is rebuilt on every opening, so it always shows the current filters and
            // their checked states.
            List<Menu.MenuBuilder.ItemInfo> items = new List<Menu.MenuBuilder.ItemInfo>(_filters.Count);
            foreach (Graph.GraphFilter gf in _filters)
            {
                Menu.MenuBuilder.ItemInfo ii = new Menu.MenuBuilder.ItemInfo(gf, gf.Name, "", gf.ShowGraphs);
                ii.ToolTipText = gf.Description;
                items.Add(ii);
            }
            Menu.MenuBuilder rctm = new Menu.MenuBuilder(items, false) { EventsEnabled = true };

            // The old items are removed before the close item and the new filter items are added.
            Menu.MenuBuilder.DestroyMenu(_toolStripButtonFilters.DropDown, false);
            Menu.MenuBuilder.CreateCloseMenuItem(_toolStripButtonFilters.DropDown);
            rctm.AppendMenuItemsTo(_toolStripButtonFilters.DropDown);

            rctm.OnItemStateChanged += builder_OnItemStateChanged;
        }

        private void builder_OnItemStateChanged(Menu.MenuBuilder.ItemInfo itemInfo)
        {
            // Menu items that are not filters are ignored.
            if (itemInfo.Tag is not Graph.GraphFilter filter)
                return;
            // The filter's graphs are shown or hidden to match the checked state, and then
            // listeners are notified.
            filter.ShowGraphs = itemInfo.Checked;
            OnFiltersStateChanged?.Invoke(filter);
        }

        /// <summary>
        /// occurs when a filter is checked or unchecked, filter name can be obtained by <code>sender as GraphFilter</code>
        /// </summary>
        public event FiltersStateChangedDelegate OnFiltersStateChanged;

        #endregion Filters

        #region Debugging
        /// <summary>
        /// if true, current FPS will be drawn on screen
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DrawFPS { get { return _drawFPS; } set { _drawFPS = value; } }
        /// <summary>
        /// if true, current FPS and timings will be drawn on screen (need <see cref="DrawFPS"/> to be true)
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DrawFPSExtended { get { return _drawFPSExtended; } set { if (value) _drawFPS = true; _drawFPSExtended = value; } }

        /// <summary>
        /// creates debug parameter object
        /// </summary>
        /// <param name="format">format of output string, should contains one and only one "{0}"</param>
        /// <param name="iAverageLevelsCnt">how many recent values should be remembered to calculate average value</param>
        /// <returns>DelayLine object</returns>
        public DelayLine CreateDebugParameter(string format, int iAverageLevelsCnt)
        {
            // The format string is stored next to the DelayLine and should contain exactly one
            // "{0}".
            DelayLine pcout = new DelayLine(iAverageLevelsCnt);
            _dbgParams.Add(new KeyValuePair<DelayLine, string>(pcout, format));
            return pcout;
        }

        /// <summary>
        /// removes debug parameter
        /// </summary>
        /// <param name="par">destroys debug paramter</param>
        public void RemoveDebugParameter(DelayLine par)
        {
            // The list is walked backwards so removing an entry does not shift entries that have
            // not been checked yet. Every entry holding this parameter is removed.
            int i = _dbgParams.Count;
            while (i-- > 0) if (_dbgParams[i].Key == par) _dbgParams.RemoveAt(i);
        }
        #endregion Debugging

        /// <summary>
        /// The buffer type is passed on to all four panels. Setting the current value again does
        /// nothing.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DrawBufferType DrawType { get { return _drawType; } set { if (value == _drawType) return; _drawType = value; _graphPanel.DrawType = _drawType; _xAxisPanel.DrawType = _drawType; _yAxesPanel.DrawType = _drawType; _yHeadPanel.DrawType = _drawType; } }

        /// <summary>
        /// Adds additional drawing
        /// </summary>
        /// <param name="order">Drawing moment</param>
        /// <param name="obj">Object to be drawn</param>
        /// <returns>drawing object ID</returns>
        public int AddAdditionalDrawing(DrawingOrder order, IDrawingObject obj)
        {
            if (Disposing || IsDisposed)
                return -1;

            // The order value indexes the array of drawing lists, so only values inside that array
            // are accepted.
            if ((int)order < 0 || (int)order >= _impl.AdditionalDrawingObjects.Length)
                throw new InvalidEnumArgumentException();

            // Calls from other threads are queued onto the UI thread. The caller gets -1 because
            // the ID is only assigned when the queued call runs, and that ID is not returned to
            // anyone.
            if (InvokeRequired)
            {
                // The control may be disposed before the queued call runs, so the check is
                // repeated inside it.
                _asyncDispatcher.CallAsync(delegate
                {
                    if (!Disposing && !IsDisposed)
                        AddAdditionalDrawing(order, obj);
                });
                return -1;

            }
            // IDs come from one counter shared by all drawing orders, so an ID is unique across
            // all of them and is never reused.
            int iRetVal = _impl.AdditionalDrawingObjectsCnt++;
            _impl.AdditionalDrawingObjects[(int)order].Add(iRetVal, obj);
            return iRetVal;
        }

        /// <summary>
        /// Adds additional drawing
        /// </summary>
        /// <param name="order">Drawing moment</param>
        /// <param name="objects">Objects to be drawn</param>
        /// <returns>drawing objects IDs</returns>
        public int[] AddAdditionalDrawing(DrawingOrder order, params IDrawingObject[] objects)
        {
            // Every element of the returned array is 0 when nothing was added, just as after a
            // call from another thread.
            if (Disposing || IsDisposed)
                return new int[objects.Length];

            if ((int)order < 0 || (int)order >= _impl.AdditionalDrawingObjects.Length)
                throw new InvalidEnumArgumentException();
            if (InvokeRequired)
            {
                _asyncDispatcher.CallAsync(delegate
                {
                    if (!Disposing && !IsDisposed)
                        AddAdditionalDrawing(order, objects);
                });
                return new int[objects.Length];

            }
            int[] retval = new int[objects.Length];

            // The whole block of IDs is reserved first. With three objects and a counter of 10,
            // the objects get IDs 10, 11 and 12, and the counter becomes 13.
            int startID = _impl.AdditionalDrawingObjectsCnt;
            _impl.AdditionalDrawingObjectsCnt += objects.Length;

            for (int i = 0; i < objects.Length; i++)
            {
                retval[i] = startID + i;
                _impl.AdditionalDrawingObjects[(int)order].Add(startID + i, objects[i]);
            }
            return retval;
        }

        /// <summary>
        /// Remove additional objects that are drawn
        /// </summary>
        /// <param name="IDs">added drawing objects IDs</param>
        public void RemoveDrawingObjects(params int[] IDs)
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                _asyncDispatcher.CallAsync(delegate
                {
                    if (!Disposing && !IsDisposed)
                        RemoveDrawingObjects(IDs);
                });
                return;

            }
            // Each ID is in at most one drawing list, so the search stops at the first match.
            // Unknown IDs are ignored.
            foreach (int t in IDs)
                for (int j = 0; j < 4; j++)
                    if (_impl.AdditionalDrawingObjects[j].ContainsKey(t))
                    {
                        _impl.AdditionalDrawingObjects[j].Remove(t);
                        break;
                    }
        }

        /// <summary>
        /// Remove additional object that is drawn
        /// </summary>
        /// <param name="ID">added drawin object ID</param>
        public void RemoveDrawingObjects(int ID)
        {
            if (Disposing || IsDisposed)
                return;
            if (InvokeRequired)
            {
                _asyncDispatcher.CallAsync(delegate
                {
                    if (!Disposing && !IsDisposed)
                        RemoveDrawingObjects(ID);
                });
                return;

            }
            for (int j = 0; j < 4; j++)
                if (_impl.AdditionalDrawingObjects[j].ContainsKey(ID))
                {
                    _impl.AdditionalDrawingObjects[j].Remove(ID);
                    break;
                }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The state is read before the implementation is disposed below.
            bool isDisposed = _impl.IsDisposed;
            if (disposing)
            {
                // Pending operations for this control are stopped before its dispatcher and
                // implementation are disposed, so none of them runs against disposed objects.
                Altalia.Signals.FileMapperCache.Inst._SeparateUpdater.AbortOperationsFor(this);
                DisposeAsyncDispatcher();
                DisposeImplementation();

                _tmrDeferredUpdate.Dispose();

                // Unsubscribing keeps the static localization event from holding this control and
                // calling _ApplyResources after disposal.
                LocalizationMan.OnCultureChanged -= _ApplyResources;

                Menu.MenuBuilder.DestroyMenu(_toolStripButtonGraphs.DropDown, true);

                components?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
#pragma warning restore IDE0051, IDE0004, IDE0001
#pragma warning restore IDE0290, IDE0028
#pragma warning restore IDE1006
