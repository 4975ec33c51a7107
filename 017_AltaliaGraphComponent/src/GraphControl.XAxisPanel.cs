/*
 * Handles the graph control's X-axis panel (mouse state, context menu, measure-tool toolbar wiring
 * and scroll hookup) and exposes sight-point, marker, theme and localization settings as control
 * properties. Most properties forward to the shared _impl object, then decide whether the change
 * needs a full layout, a redraw without data update, or nothing, and which notification events to
 * raise. Marker hit-testing searches every visible graph for the nearest data point, and marker
 * dragging turns the drag offset into a new label anchor. Default themes are static, created
 * lazily and may share one instance, while the localized strings are built once under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.Serialization;

using Altalia.DoubleBufferPanel;
using Altalia.Globalization;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Headers;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.Menu;
using Altalia.Themes;

namespace Altalia.GraphComponent
{
  /// <summary>
  /// Win-Forms control to display graphs.
  /// Support showing markers and measure tools, zooming with grid snap, exporting to image and print.
  /// </summary>
  public partial class GraphControl : UserControl
  {
    #region XAxisPanel
    #region Events
    /// <summary>
    /// When capture is lost and the Y-axes panel does not hold it, both button flags and the
    /// selection rectangle are cleared and the cursor is reset, then the view is repainted without
    /// reloading data so no stale selection stays drawn.
    /// </summary>
    private void _xAxisPanel_MouseCaptureChanged(Object sender, EventArgs e)
    {
      // mouse lost capture - mouse buttons is pressed outside - reset state
      if (!_yAxesPanel.Capture)
      {
        _LButton = false;
        _RButton = false;
        _selection = Rectangle.Empty;
        _xAxisPanel.Cursor = Cursors.Default;
        RedrawWithoutDataUpdate();
      }
    }
    /// <summary>
    /// A double-click on the X-axis panel fits the whole X range into the window, the same action
    /// as the Fit X menu item.
    /// </summary>
    private void _xAxisPanel_MouseDoubleClick(Object sender, MouseEventArgs e)
    {
      FitToWindowX();
    }
    /// <summary>
    /// Deactivating the tooltip and dropping its cached text makes the next hover build a fresh
    /// tooltip instead of reusing the old one.
    /// </summary>
    private void _xAxisPanel_MouseLeave(Object sender, EventArgs e)
    {
      _toolTip.Active = false;
      _toolTipText = null;
      _xAxisPanel.Cursor = Cursors.Default;
    }
    /// <summary>
    /// Visibility, enabled and checked states are recomputed each time the menu opens, so the menu
    /// always reflects the current tracker and sight-point state rather than the state at creation
    /// time.
    /// </summary>
    private void _xAxisMenuShow(Point location)
    {
      // The as-cast yields null for any tracker that is not an AxisTimeTracker, which hides the
      // restore-tracking item.
      Altalia.GraphComponent.Graph.Axes.Trackers.AxisTimeTracker at = _impl.XAxis.Tracker as Altalia.GraphComponent.Graph.Axes.Trackers.AxisTimeTracker;
      // restore tracking menu item should be visible if time tracker is used
      _xAxisMenu_RestoreTracking.Visible = at != null && at.TrackRange > 0;
      // All sight-point items are shown only when the sight-point feature is available; the remove
      // and origin items are also disabled until a sight point is actually defined.
      _xAxisMenu_SightPointSeparator.Visible = _impl.SightPointAvailable;
      _xAxisMenu_ShowSightPoint.Visible = _impl.SightPointAvailable;
      _xAxisMenu_ShowSightPoint.Checked = _impl.ShowSightPoint;
      _xAxisMenu_RemoveSightPoint.Visible = _impl.SightPointAvailable;
      _xAxisMenu_RemoveSightPoint.Enabled = _impl.SightPointDefined;
      // The zero-at-sight-point option is offered only for an X axis that has a zero.
      _xAxisMenu_SightPointIsOrigin.Visible = _impl.SightPointAvailable && _impl.XAxis.HasZero;
      _xAxisMenu_SightPointIsOrigin.Enabled = _impl.SightPointDefined;
      _xAxisMenu_SightPointIsOrigin.Checked = _impl.SightPointIsOrigin;
      _xAxisMenu_ShowXLabels.Checked = _impl.ShowXLabels;
      _xMenu.Show(location);
    }
    private void _xAxisMenu_FitX_Click(Object sender, EventArgs e)
    {
      FitToWindowX();
    }
    private void _xAxisMenu_ScrollHome_Click(Object sender, EventArgs e)
    {
      _xAxisScroll.DoScrollHome();
    }
    private void _xAxisMenu_ScrollEnd_Click(Object sender, EventArgs e)
    {
      _xAxisScroll.DoScrollEnd();
    }
    private void _xAxisMenu_RestoreTracking_Click(Object sender, EventArgs e)
    {
      _xAxis_RestoreTracking();
    }
    private void _xAxisMenu_ShowXAxisLabels_Click(Object sender, EventArgs e)
    {
      // Toggles the label flag and keeps the menu check mark in step before repainting.
      _impl.ShowXLabels = !_impl.ShowXLabels;
      _xAxisMenu_ShowXLabels.Checked = _impl.ShowXLabels;
      _Redraw(false, true, false);
    }
    private void _xAxisMenu_ShowSightPoint_Click(Object sender, EventArgs e)
    {
      // Goes through the public property rather than _impl so the header view type, layout and
      // SightPointStateChanged event are handled, then syncs the toolbar.
      ShowSightPoint = !ShowSightPoint;
      _UpdateToolStripState();
    }
    private void _xAxisMenu_SightPointRemove_Click(Object sender, EventArgs e)
    {
      // NaN is the value for no sight point, matching the property's default.
      SightPoint = Double.NaN;
    }
    private void _xAxisMenu_SightPointIsOrigin_Click(object sender, EventArgs e)
    {
      // Copies the menu item's Checked state into the property; the setter ignores the call when
      // nothing changed.
      SightPointIsOrigin = _xAxisMenu_SightPointIsOrigin.Checked;
    }
    private void _XAxis_MeasToolInserted(int pos, Graph.Axes.MeasTools.AxisMeasureTool tool)
    {
      // Calls from another thread are marshalled synchronously onto the UI thread, and the early
      // return keeps the body from running twice.
      if (InvokeRequired)
      {
        Invoke(new MethodInvoker(delegate { _XAxis_MeasToolInserted(pos, tool); }));
        return;
      }

      // These subscriptions are undone in _XAxis_MeasToolRemoved, so both handlers must stay
      // paired.
      tool.CollapsedChanged += UpdateLayout;
      tool.CursorsUpdated += _XAxisMeasTool_CursorsUpdated;
      // The first tool creates the toolbar group: its button is appended, separator 1 goes just
      // before it and separator 2 after it. Example: with 5 items the button lands at index 5,
      // separator 1 is inserted at 6 - 1 = 5, pushing the button to 6, and separator 2 is appended
      // at 7.
      if (_impl.XAxis.MeasTools.Count == 1)
      {
        InsertToolStripItem(tool.Button, _toolStrip.Items.Count, ToolStripItemHandling.None);
        InsertToolStripItem(_xMeasToolsSeparator1, _toolStrip.Items.Count - 1);
        InsertToolStripItem(_xMeasToolsSeparator2, _toolStrip.Items.Count);
      }
      else
        InsertToolStripItem(tool.Button, _xMeasToolsSeparator2, ToolStripItemInsert.Before, ToolStripItemHandling.None);
      // A collapsed tool takes no layout space, so layout is only recomputed for an expanded one;
      // later expand or collapse changes come through CollapsedChanged.
      if (!tool.Collapsed)
        UpdateLayout();
      _UpdateToolStripState();
    }
    private void _XAxis_MeasToolRemoved(Graph.Axes.MeasTools.AxisMeasureTool tool)
    {
      // Only the event handlers are detached here; the tool's toolbar button is left untouched.
      tool.CollapsedChanged -= UpdateLayout;
      tool.CursorsUpdated -= _XAxisMeasTool_CursorsUpdated;
    }
    private void _XAxisMeasTool_CursorsUpdated(Graph.Axes.MeasTools.AxisMeasureTool sender, Boolean axisViewChanged)
    {
      // The axisViewChanged flag is passed on for the second and third redraw arguments, so the
      // extra redraw work happens only when the tool changed the axis view.
      _Redraw(true, axisViewChanged, axisViewChanged);
    }
    #endregion
    #region XAxisScroll operations
    /// <summary>
    /// These label properties only forward to _impl and are hidden from the designer and not
    /// serialized.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Boolean ShowXLabels { get { return _impl.ShowXLabels; } set { _impl.ShowXLabels = value; } }
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IEnumerable<Graph.Axes.XLabels.XLabel> XLabels { get { return _impl.XLabels; } set { _impl.XLabels = value; } }
    /// <summary>
    /// The label sources are write-only; nothing in this control can read them back.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Graph.Axes.XLabels.IXLabelSource XLabelSource { set { _impl.XLabelSource = value; } }
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Graph.Axes.XLabels.IYAxesLabelsSource YAxesLabelsSource { set { _impl.YAxesLabelsSource = value; } }
    private void InitializeXAxisScroll()
    {
      // Subscribes to scroll notifications before attaching the scroll control to _impl.
      _impl.XAxisScroll += OnXAxisScroll;
      _xAxisScroll.AttachTo(_impl);
    }
    private void DeinitializeXAxisScroll()
    {
      // Only the event subscription is undone here; the scroll control stays attached.
      _impl.XAxisScroll -= OnXAxisScroll;
    }
    private void OnXAxisScroll(Object sender, System.EventArgs e)
    {
      // Any scroll moves the visible area, so data for the new view area is refreshed.
      _UpdateDataOnViewAreaChange();
    }
    #endregion
    #endregion
    #region Sight-Point operations
    [Category("Graph Sight-Point"), Description("Sight-point availability"), DefaultValue(false)]
    public Boolean SightPointAvailable
    {
      get { return _impl.SightPointAvailable; }
      set
      {
        // Layout and the state event follow only when the sight point is also switched on; while
        // it is hidden, changing availability changes nothing on screen.
        if (_impl.SightPointAvailable == value) return;
        _impl.SightPointAvailable = value;
        if (_impl.ShowSightPoint)
        {
          UpdateLayout();
          if (SightPointStateChanged != null) SightPointStateChanged(this);
        }
      }
    }
    [Category("Graph Sight-Point"), Description("Show sight-point"), DefaultValue(false)]
    public Boolean ShowSightPoint
    {
      get { return _impl.ShowSightPoint; }
      set
      {
        if (_impl.ShowSightPoint == value) return;
        _impl.ShowSightPoint = value;
        // The header shows the sight-point value next to the caption only while the sight point is
        // shown.
        _impl.Header.ViewType = value ? HeaderTool.ViewTypes.CaptionAndValue : HeaderTool.ViewTypes.Caption;
        if (_impl.SightPointAvailable)
        {
          // A visible header changes its content, so a full layout is needed; without a header a
          // plain repaint is enough, and only when there is a defined point to draw.
          if (_impl.Header.Visible)
            UpdateLayout();
          else if (_impl.SightPointDefined)
            RedrawWithoutDataUpdate();
          if (SightPointStateChanged != null) SightPointStateChanged(this);
        }
      }
    }
    [Category("Graph Sight-Point"), Description("Show sight-point panel"), DefaultValue(false)]
    public Boolean ShowSightPanel
    {
      get { return _impl.ShowSightPanel; }
      set
      {
        if (_impl.ShowSightPanel == value) return;
        _impl.ShowSightPanel = value;
        // The panel only exists while the feature is available, so layout and the event are
        // skipped otherwise.
        if (_impl.SightPointAvailable)
        {
          UpdateLayout();
          if (SightPointStateChanged != null) SightPointStateChanged(this);
        }
      }
    }
    [Category("Graph Sight-Point"), Description("Sight-point position"), DefaultValue(Double.NaN)]
    public Double SightPoint
    {
      get { return _impl.SightPoint; }
      set
      {
        // Because NaN never equals NaN, assigning NaN again does not return early and goes through
        // the redraw check below.
        if (_impl.SightPoint == value) return;

        // Visibility is sampled before the change so a point that moves out of view still triggers
        // a repaint to erase it.
        Boolean currVisibility = _impl.SightPointVisible;
        _impl.SightPoint = value;

        // Repaints if the point was visible, is visible now, or acts as the X origin. Example: a
        // point moved from one off-screen position to another with origin mode off causes no
        // redraw.
        if (currVisibility || _impl.SightPointVisible || _impl.SightPointIsOrigin)
          RedrawWithoutDataUpdate();
      }
    }
    [Category("Graph Sight-Point"), Description("X-axis zero at sight-point position"), DefaultValue(false)]
    public Boolean SightPointIsOrigin
    {
      get { return _impl.SightPointIsOrigin; }
      set
      {
        // The value is read back after assignment because _impl may refuse the change; in that
        // case neither the event nor a redraw happens.
        Boolean oldValue = _impl.SightPointIsOrigin;
        if (oldValue == value) return;
        _impl.SightPointIsOrigin = value;
        if (oldValue == _impl.SightPointIsOrigin) return;
        // The state event is raised before the repaint, and the repaint is done only when a sight
        // point exists.
        if (SightPointStateChanged != null) SightPointStateChanged(this);
        if (_impl.SightPointDefined)
          RedrawWithoutDataUpdate();
      }
    }
    [Category("Graph Sight-Point"), Description("Sight-point circle size"), DefaultValue(7)]
    public Int32 SightPointSize
    {
      get { return _impl.SightPointSize; }
      set
      {
        if (_impl.SightPointSize == value) return;
        _impl.SightPointSize = value;
        // The circle size only matters while the point is on screen, so a hidden point causes no
        // redraw.
        if (_impl.SightPointVisible)
          RedrawWithoutDataUpdate();
      }
    }

    [Category("Graph Events"), Description("Delegate is called when sight-point is shown/hidden or set as origin")]
    public event OnSightPointStateChanged SightPointStateChanged;
    [Category("Graph Events"), Description("Delegate is called if sight-point data were changed")]
    public event EventHandler<Graph.SightPoint.SightPointEventArgs> SightPointDataChanged;
    /// <summary>
    /// Re-raises _impl's sight-point data notification with the control as sender, so subscribers
    /// see the control rather than the internal object.
    /// </summary>
    private void OnSightPointDataChanged(object sender, Graph.SightPoint.SightPointEventArgs e)
    {
      if (SightPointDataChanged != null)
        SightPointDataChanged(this, e);
    }
    /// <summary>
    /// Return list of current sight-point data
    /// </summary>
    public List<Graph.SightPoint.SightPointInfo> GetSightPointData()
    {
      return _impl.GetSightPointData();
    }
    #endregion
    #region Markers operations
    [Category("Graph Events"), Description("Delegate is called when marker was added")]
    public event OnMarkerAdded MarkerAdded;
    [Category("Graph Events"), Description("Delegate is called before marker creation. Allow to override default marker class. If 'newMarker' is leaved null - forbid marker creation.")]
    public event OnMarkerAdding MarkerAdding;
    [Category("Graph Events"), Description("Delegate is called when marker was removed")]
    public event OnMarkerRemoved MarkerRemoved;

    [Category("Graph Events"), Description("Delegate is called when mouse was moved (new dynamic marker is shown)")]
    public event OnCursorMoved CursorMoved;
    [Category("Graph Events"), Description("Delegate is called when mouse was moved (dynamic marker is hidden)")]
    public event OnCursorRemoved CursorRemoved;

    [Category("Graph Markers"), Description("Enable marker mode (add, remove, show)"), DefaultValue(true)]
    public Boolean ShowMarkers
    {
      get { return _impl.ShowMarkers; }
      set
      {
        // Switches between the show and hide variant of the current mode while keeping its
        // manipulate setting. Example: AllowManipulate_HideMarkers with value true becomes
        // AllowManipulate_ShowMarkers.
        if (value)
        {
          if (_MarkersMode == MarkersModeEnum.ForbidManipulate_HideMarkers) _MarkersMode = MarkersModeEnum.ForbidManipulate_ShowMarkers;
          else if (_MarkersMode == MarkersModeEnum.AllowManipulate_HideMarkers) _MarkersMode = MarkersModeEnum.AllowManipulate_ShowMarkers;
        }
        else
        {
          if (_MarkersMode == MarkersModeEnum.ForbidManipulate_ShowMarkers) _MarkersMode = MarkersModeEnum.ForbidManipulate_HideMarkers;
          else if (_MarkersMode == MarkersModeEnum.AllowManipulate_ShowMarkers) _MarkersMode = MarkersModeEnum.AllowManipulate_HideMarkers;
        }
        // The flag, toolbar button and repaint are applied even when the value did not change.
        _impl.ShowMarkers = value;
        _toolStripButtonShowMarkers.Checked = value;
        RedrawWithoutDataUpdate();
      }
    }

    [Category("Graph Markers"), DefaultValue(MarkersModeEnum.AllowManipulate_ShowMarkers)]
    public MarkersModeEnum MarkersMode
    {
      get { return _MarkersMode; }
      set
      {
        _MarkersMode = value;
        // The show-markers button is offered only in the two AllowManipulate modes; in the Forbid
        // modes the user cannot toggle visibility.
        _toolStripButtonShowMarkers.Visible = value == MarkersModeEnum.AllowManipulate_HideMarkers
          || value == MarkersModeEnum.AllowManipulate_ShowMarkers;
        _toolStripButtonShowMarkers.Checked = (value == MarkersModeEnum.ForbidManipulate_ShowMarkers) || (value == MarkersModeEnum.AllowManipulate_ShowMarkers);
        // Markers are drawn in both ShowMarkers modes regardless of the manipulate setting.
        _impl.ShowMarkers = (value == MarkersModeEnum.ForbidManipulate_ShowMarkers) || (value == MarkersModeEnum.AllowManipulate_ShowMarkers);
        RedrawWithoutDataUpdate();
      }
    }
    /// <summary>
    /// Find nearest data-point to mouse-pointer
    /// </summary>
    private Boolean _FindNearestMarker(Point location)
    {
      // Remembers whether a marker existed before the search so CursorRemoved fires only on the
      // transition from a marker to none.
      Boolean hadMarker = _markerPos != null;
      _markerPos = null;
      // Tracks the smallest squared distance found so far; the strict less-than below keeps the
      // earlier graph on a tie.
      Int32 maxSqrDistance = Int32.MaxValue;
      foreach (Graph.GraphWrapper gw in _impl.Graphs.VisibleItems)
      {
        Int32 sqrDistance;
        MarkerPosInfo p;
        // && binds tighter than ||, so exactly one search runs per graph: the sub-plotter adaptor
        // when one is set, otherwise the plotter's own search.
        if (gw.Plotter.SubPlotterAdaptor != null && gw.Plotter.SubPlotterAdaptor.FindNearestPoint(gw.Plotter, location, _impl.XAxis, gw, 10, 5, out p, out sqrDistance) ||
            gw.Plotter.SubPlotterAdaptor == null && gw.Plotter.FindNearestPoint(location, _impl.XAxis, gw, 10, 5, null, out p, out sqrDistance))
          // found nearest marker
          if (sqrDistance < maxSqrDistance)
          {
            // The hit is tagged with its graph so later marker handling knows which graph the
            // point belongs to.
            p.ConnectedGraph = gw;
            _markerPos = p;
            maxSqrDistance = sqrDistance;
          }
      }
      if (_markerPos != null)
      {
        // CursorMoved is raised on every successful search, even when the nearest point is
        // unchanged.
        if (CursorMoved != null)
          CursorMoved(_markerPos);
        return true;
      }
      else
      {
        if (hadMarker && CursorRemoved != null)
          CursorRemoved();
        return false;
      }
    }
    /// <summary>
    /// Find nearest marker anchor point for dragged marker
    /// </summary>
    private Boolean _GetDraggedMarkerAnchor(Point currentLocation, Point startLocation, out AnchorXY anchor)
    {
      // With no hovered marker the method reports failure and the anchor stays CenterMiddle.
      anchor = AnchorXY.CenterMiddle;
      if (_mouseHoverMarker == null)
        return false;

      // The label's centre is moved by the drag offset and compared with the marker point to
      // decide which side of the point the label now sits on.
      Point c = _markerInfo.MarkerPos;
      Rectangle r = _markerInfo.TextRect;
      Int32 halfW = r.Width / 2;
      Int32 halfH = r.Height / 2;
      Int32 centerX = r.X + halfW;
      Int32 centerY = r.Y + halfH;
      Int32 newX = centerX + (currentLocation.X - startLocation.X);
      Int32 newY = centerY + (currentLocation.Y - startLocation.Y);

      Int32 dX = newX - c.X;
      Int32 dY = newY - c.Y;
      AnchorX ax = _mouseHoverMarker.AnchorX;
      AnchorY ay = _mouseHoverMarker.AnchorY;

      // Horizontal anchor: more than half the label width to the right gives Left, to the left
      // gives Right, inside gives Center; exactly on ±halfW keeps the marker's current anchor.
      // Example: a 40x20 label at (100,50) dragged by (+30,0) from marker (110,80) gets centre
      // (150,60), dX = 40 > 20, so Left.
      if (dX > halfW)
        ax = AnchorX.Left;
      else if (dX < -halfW)
        ax = AnchorX.Right;
      else if (dX > -halfW && dX < halfW)
        ax = AnchorX.Center;

      // A horizontally centred label must sit above or below the point, so it never gets Middle.
      // Otherwise the same half-height rule applies; in the example dY = 60 - 80 = -20 < -10 gives
      // Bottom, for Left|Bottom.
      if (ax == AnchorX.Center)
        ay = dY < 0 ? AnchorY.Bottom : AnchorY.Top;
      else if (dY < -halfH)
        ay = AnchorY.Bottom;
      else if (dY > halfH)
        ay = AnchorY.Top;
      else if (dY > -halfH && dY < halfH)
        ay = AnchorY.Middle;

      // The X and Y parts are combined with a bitwise OR into the single AnchorXY value.
      anchor = (AnchorXY)ax | (AnchorXY)ay;
      return true;
    }
    #endregion
    #region Theme
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Theme Theme
    {
      // The theme is stored by _impl; the color and font helpers below read it through this
      // property.
      get { return _impl.Theme; }
      set { _impl.Theme = value; }
    }
    /// <summary>
    /// Return one of theme colors
    /// </summary>
    public ThemePen GetXAxisLabelColor(Int32 index)
    {
      // Each helper resolves the indexed entry from the control's current theme through
      // GraphControlTheme.
      return GraphControlTheme.GetXAxisLabelColor(Theme, index);
    }
    /// <summary>
    /// Return one of theme colors
    /// </summary>
    public ThemePen GetGraphColor(Int32 index)
    {
      return GraphControlTheme.GetGraphColor(Theme, index);
    }
    /// <summary>
    /// Return one of theme colors
    /// </summary>
    public ThemeBrush GetMarkerBackColor(Int32 index)
    {
      return GraphControlTheme.GetMarkerBackColor(Theme, index);
    }
    /// <summary>
    /// Return one of theme colors
    /// </summary>
    public ThemePen GetMarkerForeColor(Int32 index)
    {
      return GraphControlTheme.GetMarkerForeColor(Theme, index);
    }
    /// <summary>
    /// Return one of theme fonts
    /// </summary>
    public ThemeFont GetMarkerFont(Int32 index)
    {
      return GraphControlTheme.GetMarkerFont(Theme, index);
    }
    /// <summary>
    /// Return default design-theme - singleton instance. NOTE: default themes are not serializable by design-time
    /// </summary>
    static public Theme DefaultTheme
    {
      get
      {
        // Created on first use; if no print theme exists yet it gets the same instance, so both
        // defaults start out shared.
        if (_DefaultTheme == null)
        {
          _DefaultTheme = GraphControlTheme.CreateDefaultLightTheme();
          if (_DefaultPrintTheme == null) _DefaultPrintTheme = _DefaultTheme;
        }
        return _DefaultTheme;
      }
      // Assigning null makes the next read create a fresh light theme.
      set { _DefaultTheme = value; }
    }
    /// <summary>
    /// Checks the field directly so asking does not trigger lazy creation.
    /// </summary>
    static public Boolean IsDefaultThemeAssigned { get { return _DefaultTheme != null; } }
    /// <summary>
    /// Return default design-theme - singleton instance. NOTE: default themes are not serializable by design-time
    /// </summary>
    static public Theme DefaultPrintTheme
    {
      get
      {
        // A default theme built from the light preset is reused for printing; otherwise a separate
        // light theme is created, and it also becomes the screen default if none is set.
        if (_DefaultPrintTheme == null)
          if (_DefaultTheme != null && _DefaultTheme.CreatedFrom == Theme.BuiltIn.Light)
            _DefaultPrintTheme = _DefaultTheme;
          else
          {
            _DefaultPrintTheme = GraphControlTheme.CreateDefaultLightTheme();
            if (_DefaultTheme == null)
              _DefaultTheme = _DefaultPrintTheme;
          }
        return _DefaultPrintTheme;
      }
      set { _DefaultPrintTheme = value; }
    }
    static public Boolean IsDefaultPrintThemeAssigned { get { return _DefaultPrintTheme != null; } }
    /// <summary>
    /// Create new copy of default-light theme.
    /// </summary>
    static public Theme CreateDefaultLightTheme()
    {
      // Returns a new theme on each call, unlike the shared DefaultTheme.
      return GraphControlTheme.CreateDefaultLightTheme();
    }
    /// <summary>
    /// Create new copy of default-dark theme.
    /// </summary>
    static public Theme CreateDefaultDarkTheme()
    {
      return GraphControlTheme.CreateDefaultDarkTheme();
    }
    #endregion
    #region Localization
    static void _InitializeLocalizations()
    {
      // The shared library localizations are initialized first, outside the lock.
      GraphControlLocalization.InitializeLocalizations();
      lock (Altalia.Globalization.LocalizationMan.Inst)
      {
        // The first sentence doubles as the done-once flag, so later calls return at once; it must
        // stay the first field assigned in this block.
        if (localiz_ImageCodecNotFound != null) return;
        // Each LocalizSentence takes pairs of language code and text for English, Russian and
        // German.
        localiz_ImageCodecNotFound = new LocalizSentence("en", "Image codec not found",
          "ru", "Кодек экспортируемого формата не установлен в системе",
          "de", "Bild-Codec nicht gefunden");
        localiz_AlignYAxes_Text = new LocalizSentence("en", "Align same-units axes",
          "ru", "Выровнять подобные оси",
          "de", "Skalierung für alle Achsen mit der selben Einheit anpassen");
        localiz_AlignYAxesToGrid_Text = new LocalizSentence("en", "Align axes' scales to grid",
          "ru", "Выровнять шкалы осей по сетке",
          "de", "Skalierung für alle Achsen am Raster");
        localiz_DefExportFileName = new LocalizSentence("en", "unnamed",
          "ru", "безымянный",
          "de", "umbenannt");
        localiz_FitAllYAxes_Text = new LocalizSentence("en", "Fit all axes (individually)",
          "ru", "Вписать каждую ось",
          "de", "Skalierung für alle Achsen anpassen (individuell)");
        localiz_FitX_Text = new LocalizSentence("en", "Fit X-axis",
          "ru", "Показать все",
          "de", "Passe Skalierung für alle Achsen an");
        localiz_FitYAxis_Text = new LocalizSentence("en", "Fit selected axis",
          "ru", "Вписать активную ось",
          "de", "Skalierung für ausgewählte Achsen anpassen");
        localiz_Menu_Filters_Text = new LocalizSentence("en", "Filter",
          "ru", "Фильтр",
          "de", "Filter");
        localiz_Menu_Filters_Tooltip = new LocalizSentence("en", "Hide graphs using the specified filter",
          "ru", "Спрятать графики используя выбранный фильтр",
          "de", "Ausblenden graphen mit dem angegebenen filter");
        localiz_Menu_Graphs_Text = new LocalizSentence("en", "Graphs",
          "ru", "Графики",
          "de", "Graphen");
        localiz_Menu_Graphs_Tooltip = new LocalizSentence("en", "Select Graphs",
          "ru", "Выбрать графики",
          "de", "Graphen auswählen");
        localiz_Menu_PageSetup_Text = new LocalizSentence("en", "Print Setup...",
          "ru", "Настройки печати",
          "de", "Druckereinstellungen...");
        localiz_Menu_Print_Text = new LocalizSentence("en", "Print",
          "ru", "Печать",
          "de", "Drucken");
        localiz_Menu_PrintPreview_Text = new LocalizSentence("en", "Page Preview...",
          "ru", "Предварительный просмотр...",
          "de", "Seitenvorschau...");
        localiz_Menu_SaveAs_Text = new LocalizSentence("en", "Save Picture...",
          "ru", "Сохранить изображение...",
          "de", "Bild speichern...");
        localiz_Menu_ShowMarkers_Text = new LocalizSentence("en", "Show Markers",
          "ru", "Отображать маркеры",
          "de", "Marker anzeigen");
        localiz_Menu_ShowSightPoint_Text = new LocalizSentence("en", "Show sight-point",
          "ru", "Отображать визир",
          "de", "Messpunkte anzeigen");
        localiz_RemoveSightPoint_Text = new LocalizSentence("en", "Remove sight point",
          "ru", "Убрать визир",
          "de", "Messpunkt entfernen");
        localiz_SaveFileDlg_Title = new LocalizSentence("en", "Save Picture",
          "ru", "Сохранить изображение",
          "de", "Bilder speichern");
        localiz_ShowSightPoint_Text = new LocalizSentence("en", "Show sight-point",
          "ru", "Отображать визир",
          "de", "Messpunkt anzeigen");
        localiz_ShowXLabels_Text = new LocalizSentence("en", "Show X-axis labels",
          "ru", "Отображать подписи интервалов",
          "de", "X-Achsen-Labels anzeigen");
        localiz_SightPointIsOrigin_Text = new LocalizSentence("en", "Zero at sight point",
          "ru", "Ноль в точке визира",
          "de", "Null bei Messpunkt");
        localiz_SplitAllAxes_Text = new LocalizSentence("en", "Split all axes",
          "ru", "Распределить оси",
          "de", "Alle Achsen splitten");
        localiz_XAxis_End_Text = new LocalizSentence("en", "Scroll to last",
          "ru", "Показать конец",
          "de", "Zum Letzten scrollen");
        localiz_XAxis_Home_Text = new LocalizSentence("en", "Scroll to first",
          "ru", "Показать начало",
          "de", "Zum Ersten scrollen");
        localiz_XAxis_RestoreTracking_Text = new LocalizSentence("en", "Restore tracking",
          "ru", "Возобновить слежение",
          "de", "Tracking fortsetzen");
        localiz_ZoomToFitY_Text = new LocalizSentence("en", "Zoom to fit all graphs",
          "ru", "Вписать всё",
          "de", "Zoom um alle Graphen anzuzeigen");
        localiz_ExportDlgTitle_Text = new LocalizSentence("en", "Export signals",
          "ru", "Экспортировать сигналы",
          "de", "Export signals");
        // The text uses the file-dialog filter format of alternating description and wildcard
        // pattern separated by |.
        localiz_ExportDlgFilter_Text = new LocalizSentence("en", "Text documents|*.txt|All files|*.*",
          "ru", "Текстовые документы|*.txt|Все файлы|*.*",
          "de", "Text documents|*.txt|All files|*.*");
      }
    }
    #endregion
  }
}
