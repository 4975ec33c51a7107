/*
 * Draws a graph with several Y axes and one shared X axis, and keeps its view state: the graphs
 * grouped under their Y axes, a grid, a header, X and Y axis labels, measurement cursors, markers
 * and a sight point (a vertical line that shows a value for each graph). DataUpdated reads data
 * extents from each graph's plotter, lets the axis trackers follow them and moves the sight point
 * back into range. The Draw* methods then paint the graph area, the Y axis panel, the Y header
 * strip and the X axis strip into a DrawBuffer, using theme elements resolved by
 * _InitThemeElementsReferences. ViewAreaResize has to run first: it sets _graphSize and the border
 * margins in _graphBound, and DataUpdated does nothing until the size is larger than twice the
 * border. X labels are computed into a pixel cache through UpdateXLabelCache and read under
 * lock(this) while drawing. The scroll, zoom and fit methods convert between world values and
 * screen pixels through each Axis.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Altalia.DoubleBufferPanel;
using Altalia.Globalization;
using Altalia.Themes;
using Altalia.Signals;
using Altalia.Common;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Axes.MeasTools;
using Altalia.GraphComponent.Graph.Axes.Trackers;
using Altalia.GraphComponent.Graph.Axes.XLabels;
using Altalia.GraphComponent.Graph.Headers;
using Altalia.GraphComponent.Graph.SightPoint;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.ValueTypes;


namespace Altalia.GraphComponent.Graph
{
  // Логика отображения графика.
  internal class GraphControlImpl: IDisposable
  {
    private const int AxisLineWidth = 1;

    #region Конструктор

    /// <summary>
    /// The steps run in a fixed order. Localization sentences are created first because
    /// _ApplyResources reads localiz_DefXAxis_Text. Each of the four drawing-object layers gets an
    /// empty list. Assigning Theme resolves theme elements while _xAxis and _header are still null,
    /// which the null checks in _InitThemeElementsReferences allow. _ApplyResources then creates
    /// the default AxisTime, because _xAxisChanged is still false. The header is built last, with
    /// this instance as its owner.
    /// </summary>
    public GraphControlImpl(Theme theme) {
      _InitializeLocalizations();
      for (int i = 0; i < AdditionalDrawingObjects.Length; i++) {
        AdditionalDrawingObjects[i] = new SortedList<int, IDrawingObject>();
      }
      Theme = theme;
      _ApplyResources();
      // Dispose removes this handler. The handler calls _ApplyResources, which touches _xAxis.
      LocalizationMan.OnCultureChanged += this.LocalizableResources_OnCultureChanged;
      _header = new HeaderTool(this);
    }


    /// <summary>
    /// Builds a copy of template that can be drawn on its own. The theme falls back to the
    /// template's theme when null is passed. The X axis is cloned with Clone(false) and every Y
    /// axis with Clone(true). _graphs is filled from the cloned axes' Graphs, so the copy never
    /// shares graph wrappers with the template. Sight point values are not copied; they are
    /// recomputed from the cloned graphs. Theme references are resolved only after the axes, graphs
    /// and header exist, so all of them receive the theme.
    /// </summary>
    public GraphControlImpl(GraphControlImpl template, Theme theme) {
      _theme = theme ?? template._theme;
      _trackX = template._trackX;
      _trackY = template._trackY;
      _xRangeToTrack = template._xRangeToTrack;
      _graphBound = template._graphBound;
      _graphSize = template._graphSize;
      _xAxis = (Axis)template._xAxis.Clone(false);
      _xAxisChanged = template._xAxisChanged;
      _showXLabels = template._showXLabels;
      // Locked on the template because its label source and label cache are read and replaced
      // under lock(this) in the template's own methods.
      lock (template) {
        XLabelCollection labels = template._xLabelSource as XLabelCollection;
        if (labels != null) {  // иначе - автоматическое управление
          // A label collection is cloned so that edits to it do not reach the template. Any other
          // IXLabelSource, like the Y label source below, is shared by reference.
          _xLabelSource = (IXLabelSource)labels.Clone();
        } else {
          _xLabelSource = template._xLabelSource;
        }
        _yAxesLabelSource = template._yAxesLabelSource;
        // Copies the already pixelated labels, so the copy can draw labels before its first
        // UpdateXLabelCache.
        _xLabelCache.AddRange(template._xLabelCache);
      }
      _grid = new GraphGrid(template._grid);
      // Each cloned axis brings its own graph wrappers, and they are registered in _graphs in axis
      // order.
      foreach (var axis in template._axes) {
        Axis axis2 = (Axis)axis.Clone(true);
        foreach (GraphWrapper gw in axis2.Graphs)
          _graphs.Add(gw);
        _axes.Add(axis2);
      }
      YAxesScrollOffset = template.YAxesScrollOffset;
      _header = template._header.Clone(this);
      _showMarkers = template._showMarkers;
      _sightPointAvailable = template._sightPointAvailable;
      _showSightPoint = template._showSightPoint;
      _showSightPanel = template._showSightPanel;
      _sightPoint = template._sightPoint;
      _sightPointIsOrigin = template._sightPointIsOrigin;
      _sightPointSize = template._sightPointSize;
      _UpdateSightPointData();  // для упрощения
      _axisBound = template._axisBound;
      AdditionalDrawingObjectsCnt = template.AdditionalDrawingObjectsCnt;
      // The sorted lists are new per instance, but the IDrawingObject items in them are the same
      // objects as in the template, keyed by the same ints.
      for (int i = 0; i < AdditionalDrawingObjects.Length; i++) {
        AdditionalDrawingObjects[i] = new SortedList<int, IDrawingObject>();
        for (int j = 0; j < template.AdditionalDrawingObjects[i].Count; j++) {
          AdditionalDrawingObjects[i].Add(
            template.AdditionalDrawingObjects[i].Keys[j],
            template.AdditionalDrawingObjects[i].Values[j]
          );
        }
      }
      _InitThemeElementsReferences();
      _ApplyResources();
      // If the template's X axis had been replaced through the XAxis setter, _xAxisChanged was
      // copied, so _ApplyResources leaves the cloned axis name and units alone.
      LocalizationMan.OnCultureChanged += this.LocalizableResources_OnCultureChanged;
    }

    #endregion
    #region Освобождение

    public bool IsDisposed { get { return _disposed; } }
    /// <summary>
    /// Set once by Dispose. DrawGraph, DrawYHead, DrawYAxes and DrawXAxis check it and return
    /// without drawing.
    /// </summary>
    private bool _disposed = false;

    /// <summary>
    /// Safe to call twice: the flag makes later calls return at once. The culture handler is
    /// removed before the axes are disposed, so a culture change cannot rename a disposed X axis.
    /// </summary>
    public void Dispose()
    {
      if (_disposed) { return; }
      _disposed = true;
      LocalizationMan.OnCultureChanged -= this.LocalizableResources_OnCultureChanged;
      _header.Dispose();
      _sightPointData.Clear();  // неуправляемых ресурсов нет
      _xAxis.Dispose();
      _axes.Dispose();
      _graphs.Dispose();
      _format.Dispose();
      _baseAxis.Dispose();
    }

    #endregion

    #region Графики

    // Число графиков, отображаемых на панели значений
    public int GraphCount
    {
      get { return _graphs.Count; }
    }

    // Множество активных в данный момент графиков.
    // Действующий график на рабочей панели - первый в множестве.
    public GraphCollection Graphs
    {
      get
      {
        return _graphs;
      }
    }

    /// <summary>
    /// Linear search by reference over all wrappers, visible or not. Returns null when simpleGraph
    /// is not wrapped here.
    /// </summary>
    public GraphWrapper GetGraph(SimpleGraph simpleGraph) {
      foreach (GraphWrapper graphWrapper in _graphs.Items)
        if (graphWrapper.Graph == simpleGraph)
          return graphWrapper;
      return null;
    }

    /// <summary>
    /// Handlers are stored on the GraphCollection's ActiveItemChanged event, so the collection
    /// raises them and not this object.
    /// </summary>
    public event EventHandler<ActiveGraphChangedEventArgs> ActiveGraphChanged
    {
      add { _graphs.ActiveItemChanged += value; }
      remove { _graphs.ActiveItemChanged -= value; }
    }
    #endregion

    #region Данные

    private readonly GraphCollection _graphs = new GraphCollection();
    /// <summary>
    /// World X extent covered by the X labels. DataUpdated refreshes it from _xLabelSource, and
    /// _GetWorldDataRange adds it to the data extent while labels are shown.
    /// </summary>
    private RangeD _xLabelsRange;

    /// <summary>
    /// Takes the mixed rectangle from _GetWorldDataRange and converts its X bounds to screen
    /// pixels. The Y bounds already come back in screen pixels, so the result is entirely in
    /// pixels. Returns null when there is no data.
    /// </summary>
    public RectD GetWorldViewRect() {
      RectD dataRect = _GetWorldDataRange();
      if (dataRect == null)
        return null;
      dataRect.Left = _xAxis.ValueToScreen(dataRect.Left);
      dataRect.Right = _xAxis.ValueToScreen(dataRect.Right);
      return dataRect;
    }

    /// <summary>
    /// The result mixes units: Left/Right are world X values, while the vertical bounds are screen
    /// pixels from each graph's Y axis. Only visible graphs with a valid Range and WorldRect
    /// contribute. Each one's Y range first goes through its axis tracker, so the vertical extent
    /// is what the tracker would show. The X extent then grows to include the label range (while
    /// labels are shown) and the first and last cursor of every expanded measurement tool. Returns
    /// null when nothing contributes.
    /// </summary>
    private RectD _GetWorldDataRange()
    {
      // Starts as null and grows through Union, so the first graph found sets the initial bounds.
      RectD dataRect = null;
      foreach (GraphWrapper graphI in _graphs.VisibleItems)
        if (graphI.Visible && graphI.Range != null && graphI.WorldRect != null && Check.Valid(graphI.Range.Length))
        {
          RangeD useRange = graphI.Axis.Tracker.GetTrackRange(graphI.Range);
          dataRect = new RectD(graphI.WorldRect.Left, graphI.WorldRect.Right,
            graphI.Axis.ValueToScreen(useRange.Max), graphI.Axis.ValueToScreen(useRange.Min)
          ).Union(dataRect);
        }
      if (_showXLabels && _xLabelsRange != null)
        dataRect = new RectD(
          _xLabelsRange.Min, _xLabelsRange.Max,
          double.NaN, double.NaN
        ).Union(dataRect);
      foreach (AxisMeasureTool tool in _xAxis.MeasTools) {
        if (!tool.Collapsed) {
          List<double> cursors = tool.Cursors;
          if (cursors.Count != 0) {
            dataRect = new RectD(
              cursors[0], cursors[cursors.Count - 1],
              double.NaN, double.NaN
            ).Union(dataRect);
          }
        }
      }
      // The X extent is finally widened to the X tracker's track range. It is only ever widened,
      // never narrowed. Example: data 0..30 with a track range of 0..60 gives Right = 60; a track
      // range of 10..20 changes nothing.
      if (dataRect != null && Check.Valid(dataRect.Width)) {
        RangeD dataWorldRange = new RangeD(
          dataRect.Left,
          dataRect.Right
        );
        RangeD useRange = _xAxis.Tracker.GetTrackRange(dataWorldRange);
        if (dataRect.Left > useRange.Min)
          dataRect.Left = useRange.Min;
        if (dataRect.Right < useRange.Max)
          dataRect.Right = useRange.Max;
      }
      return dataRect;
    }

    private bool _trackX = true;
    public bool TrackX
    {
      get { return _trackX; }
      set { _trackX = value; }
    }

    private bool _trackY = true;
    /// <summary>
    /// Only gates the Y tracking loop in DataUpdated. TrackX is copied by the clone constructor but
    /// is not read in this class.
    /// </summary>
    public bool TrackY
    {
      get { return _trackY; }
      set { _trackY = value; }
    }

    private double _xRangeToTrack = 60;
    public double XRangeToTrack
    {
      get { return _xRangeToTrack; }
      // The setter keeps the value at 10 or more. Example: setting 5 stores 10, and setting 90
      // stores 90.
      set { _xRangeToTrack = Math.Max(10, value); }
    }

    /// <summary>
    /// Called after new data arrives. It refreshes each graph's WorldRect and value Range from its
    /// plotter. It then lets the trackers of visible Y axes and of the X axis follow the new
    /// extents. Finally it keeps the sight point inside the tracked X range, or just recomputes the
    /// sight point values.
    /// </summary>
    public void DataUpdated() {
      // Before the first ViewAreaResize, _graphSize is Size.Empty, so 0 <= 0 makes this return and
      // nothing is tracked.
      if (_graphSize.Width <= _graphBound.Width*2 || _graphSize.Height <= _graphBound.Height*2)
        return; // некорректный экран
      // Обновление данных на каждом графике
      foreach (GraphWrapper graph in _graphs.Items) {
        RectD r1, r2;
        // r1 is the X world rectangle and r2 the value rectangle. When the plotter gives no r2, a
        // copy of r1 is used. A value rectangle with invalid height clears Range, which later
        // excludes the graph from _GetWorldDataRange.
        graph.Graph.Plotter.GetDataRange(out r1, out r2);
        graph.WorldRect = r1;
        if (r2 == null && r1 != null)
          r2 = new RectD(r1);
        if (r2 != null && Check.Valid(r2.Height)) {
          graph.Range = new RangeD(r2.Bottom, r2.Top);
        } else {
          graph.Range = null;
        }
      }
      // Обновление видимых осей ординат
      if (_trackY) {
        foreach (Axis yAxis in _axes.Items) {
          if (yAxis.Visible) {
            yAxis.Tracker.Track(yAxis.Range);
          }
        }
      }
      if (_xLabelSource != null) {
        _xLabelsRange = _xLabelSource.GetXAxisLabelsRange();
      }
      // Reuses the combined extent, including labels and cursors. Only its X bounds are passed to
      // the X tracker, and null tells the tracker that there is no valid width.
      RectD worldDataRange = _GetWorldDataRange();
      RangeD useRange = null;
      if (worldDataRange != null && Check.Valid(worldDataRange.Width)) {
        useRange = new RangeD(
          worldDataRange.Left,
          worldDataRange.Right
        );
      }
      // The tracker result decides how the sight point moves. NoTrack only recomputes values.
      // TrackBoth moves an out-of-range point to the middle of the range. TrackMax clamps it to
      // Max, and TrackMin clamps it to Min. Example: range 0..100 with the point at 120 gives 50
      // for TrackBoth and 100 for TrackMax. The SightPoint setter recomputes the data itself,
      // hence the early returns. When the tracker moved but useRange is null, the data is left as
      // it was.
      AxisTracker.Result xZoomApplied = _xAxis.Tracker.Track(useRange);
      if (Check.Valid(_sightPoint)) {
        if (xZoomApplied == AxisTracker.Result.NoTrack) {
          _UpdateSightPointData();
        } else {
          if (useRange != null) {
            if (xZoomApplied == AxisTracker.Result.TrackBoth) {
              if (
                _sightPoint > useRange.Max
                || _sightPoint < useRange.Min
              ) {
                SightPoint = (useRange.Max + useRange.Min) / 2;
                return;
              }
            } else if (xZoomApplied == AxisTracker.Result.TrackMax) {
              if (_sightPoint > useRange.Max) {
                SightPoint = useRange.Max;
                return;
              }
            } else if (xZoomApplied == AxisTracker.Result.TrackMin) {
              if (_sightPoint < useRange.Min) {
                SightPoint = useRange.Min;
                return;
              }
            }
            _UpdateSightPointData();
          }
        }
      }
    }

    #endregion

    #region Заголовок графика

    private readonly HeaderTool _header;

    public HeaderTool Header
    {
      get { return _header; }
    }
    #endregion


    #region Панель названий осей ординат

    /// <summary>
    /// Horizontal pixel scroll of the Y axis panel and header. Both draw methods translate by
    /// r.Left minus this offset and start the clip at the offset. Example: offset 30 with r.Left 0
    /// shifts drawing 30 px left, and clipping starts at logical x = 30, so axis columns scroll
    /// under a fixed viewport.
    /// </summary>
    public int YAxesScrollOffset;

    // Нарисовать только если актуален заголовок графика
    public void DrawYHead(DrawBuffer g, Rectangle r) {
      if (_disposed || r.Width <= 0 || r.Height <= 0)
        return;
      using (new DrawBuffer.Container(g)) {
        if (r.Left - YAxesScrollOffset != 0 || r.Top != 0)
          g.TranslateTransform(r.Left - YAxesScrollOffset, r.Top);
        Rectangle clipRect = new Rectangle(YAxesScrollOffset, 0, r.Width, r.Height);
        g.SetClip(clipRect);
        int left = 0;  // левая внутренняя граница свободного пространства
        int top = 0;  // верхняя внутренняя граница свободного пространства
        int right = r.Width-1;  // правая внутренняя граница свободного пространства
        int bottom = r.Height-1;  // нижняя внутренняя граница свободного пространства
        // Очистка фона области
        g.FillRectangle(_yAxisBackBrushInactive.Info, clipRect);
        g.DrawLine(
          _xAxisScalePenDotted.GetPen(_xAxisScalePen.Info), left, bottom, right, bottom
        );
        if (_header.Visible) {
          // Uses the same column width as DrawYAxes, so header columns line up with the axis
          // columns below.
          int axisWidth = GetYAxisWidth(g, clipRect.Width);  // выравнивание ширины осей заголовка
          int headerHeight = _header.GetHeight(_header.Panel.DrawBuffer);
          Rectangle scaleRect =  // область перерисовки оси Y
            new Rectangle(0, 0, axisWidth, headerHeight);
          PenDescr darkPen = _yAxisBackBrushInactiveToPen.GetPen(_yAxisBackBrushInactive.Info);
          foreach (Axis axis in _axes.VisibleItems) {
            // - Заголовок графика - //
            Rectangle imageRect = GetGraphImageRect(axis,
              scaleRect, (AnchorXY)((int)AnchorY.Top | (int)AnchorX.Center)
            );
            if (!imageRect.IsEmpty && imageRect.IntersectsWith(clipRect)) {
              axis.DrawImage(g, imageRect,
                axis.BrushDescr ?? _yAxisGroupBrush.Info
              );
            }
            // - Заголовок цветного участка оси - //
            right = scaleRect.Right - 1;  // правая внутренняя граница устройства вывода данных оси
            if (right >= clipRect.Right)
              break;  // достигли правой границы экрана
            // Отрисовка левой границы устройства вывода данных оси
            if (right >= clipRect.Left) {
              // Only the built-in dark theme draws separators with a pen derived from the inactive
              // background brush. Every other theme uses the Y scale pen.
              PenDescr pen =
                _theme.CreatedFrom == Theme.BuiltIn.Dark
                  ? darkPen
                  : _yAxisScalePen.Info;
              g.DrawLine(pen,
                right, top, right, bottom
              );
            }
            scaleRect.Offset(axisWidth, 0);
          }
        }
      }
    }

    #endregion

    #region График
    #region Размер

    // Изменение размеров
    public void ViewAreaResize(Size newSize) {

      if (newSize.Width < 10)
        newSize.Width = 10;
      if (newSize.Height < 10)
        newSize.Height = 10;
      if (_graphSize.Width != newSize.Width)
        _ViewAreaResizeX(newSize.Width);
      if (_graphSize.Height != newSize.Height)
        _ViewAreaResizeY(newSize.Height);
    }

    // Размеры
    private void _ViewAreaResizeX(int width) {
      _graphSize.Width = width;
      int newBound = Math.Max(_boundMin, Math.Min(_boundMax,
        (int)Math.Round(_boundRatio *  width)));
      _graphBound.Width = newBound;
      _xAxis.Resize(width, newBound);
    }
    /// <summary>
    /// Same border rule vertically. Y axes are reached through the graphs that use them, plus
    /// _baseAxis, which the grid falls back to when no graph is active. Axes without graphs are
    /// handled by _InitNewYAxesWithCurrentSize.
    /// </summary>
    private void _ViewAreaResizeY(int height) {
      _graphSize.Height = height;
      int newBound = Math.Max(_boundMin, Math.Min(_boundMax,
        (int)Math.Round(_boundRatio * height)));
      _graphBound.Height = newBound;
      foreach (GraphWrapper gw in _graphs)
        gw.Axis.Resize(height, newBound);
      _baseAxis.Resize(height, newBound);
    }
    private int _boundMin = 0;
    private int _boundMax = 20;
    /// <summary>
    /// With these defaults the border is 2.5% of the size, capped at 20 px and never negative.
    /// </summary>
    private double _boundRatio = 0.025;
    // Включение/исключение новой оси в систему размеров
    public void _InitNewYAxesWithCurrentSize(List<Axis> axes) {
      foreach (Axis axis in axes)
        axis.Resize(_graphSize.Height, _graphBound.Height);
    }
    // само окно
    private Size _graphSize = Size.Empty;
    public Size GraphSize {
      get { return _graphSize; }
      set {
        // Sizes of 5 px or less in either dimension are ignored. Unlike ViewAreaResize, this
        // neither recomputes the borders nor resizes any axis.
        if (value.Width > 5 && value.Height > 5)
          _graphSize = value;
      }
    }
    // область границы
    private Size _graphBound = Size.Empty;
    public Size GraphBound
    {
      get { return _graphBound; }
    }
    public int GraphBoundMin
    {
      get { return _boundMin; }
      // Kept in [0, _boundMax]. Example: with max 20, setting 25 stores 20 and setting -3 stores
      // 0.
      set { _boundMin = Math.Min(Math.Max(value, 0), _boundMax); }
    }
    public int GraphBoundMax
    {
      get { return _boundMax; }
      // Kept no lower than the current minimum.
      set { _boundMax = Math.Max(value, _boundMin); }
    }
    public double GraphBoundRatio
    {
      get { return _boundRatio; }
      // Kept in [0, 0.5], so the two borders together never cover more than the whole size.
      set { _boundRatio = Math.Min(Math.Max(value, 0), 0.5); }
    }
    #endregion

    #region Сетка

    private readonly GraphGrid _grid = new GraphGrid();
    public GraphGrid Grid
    {
      get { return _grid; }
    }

    /// <summary>
    /// The grid is drawn only where ticks meet: for every X tick paired with every tick of the
    /// active Y axis where at least one of the two is a grid tick. So grid lines appear as a row of
    /// points rather than solid lines. When both ticks are grid ticks and CrossSize is positive, a
    /// small cross is drawn instead of a point. Y ticks come from the active graph's axis, or from
    /// _baseAxis when there is none.
    /// </summary>
    private void _DrawGrid(DrawBuffer g)
    {
      if (!_grid.Visible)
      {
        return;
      }
      int left = 0;  // левая внутренняя граница свободного пространства
      int top = 0;  // верхняя внутренняя граница свободного пространства
      int right = _graphSize.Width - 1;  // правая внутренняя граница свободного пространства
      int bottom = _graphSize.Height - 1;  // нижняя внутренняя граница свободного пространства
      Axis activeYAxis = null;
      if (_graphs.ActiveItem != null) {
        activeYAxis = _graphs.ActiveItem.Axis;
      }
      if (activeYAxis == null) {
        activeYAxis = _baseAxis;
      }
      activeYAxis.UpdateScale();  // Установить актуальные значения делений
      foreach (Axis.ScaleTick xTick in _xAxis.ScaleTicks) {
        int xPos = (int)Math.Floor(xTick.Position);
        foreach (Axis.ScaleTick yTick in activeYAxis.ScaleTicks) {
          if (xTick.IsGrid || yTick.IsGrid) {
            int yPos = (int)Math.Floor(yTick.Position);
            // Crosses are allowed up to CrossSize outside the area, so arms of crosses just past
            // an edge stay visible.
            if (xTick.IsGrid && yTick.IsGrid && _grid.CrossSize > 0) {
              if (
                xPos > left - _grid.CrossSize && xPos < right + _grid.CrossSize &&
                yPos > top - _grid.CrossSize && yPos < bottom + _grid.CrossSize
              ) {
                // The translucent cross pen is rebuilt only when the brush color or cross size
                // changes. Its alpha is halved for sizes up to 1 and divided by 3 otherwise.
                // Example: alpha 255 with size 3 gives 85.
                if (_graphGridCrossPenDescr == null
                    || _graphGridCrossCachedColor != _graphGridBrush.Info.Color
                    || _graphGridCrossCachedSize != _grid.CrossSize)
                {
                  _graphGridCrossCachedColor = _graphGridBrush.Info.Color;
                  _graphGridCrossCachedSize = _grid.CrossSize;
                  int newAlpha = _graphGridBrush.Info.Color.A;
                  if (_graphGridCrossCachedSize <= 1)
                    newAlpha /= 2;
                  else
                    newAlpha /= 3;
                  _graphGridCrossPenDescr = new PenDescr(
                    Color.FromArgb(newAlpha, _graphGridBrush.Info.Color)
                  );
                }
                g.DrawLine(_graphGridCrossPenDescr,
                  xPos, yPos - _grid.CrossSize,
                  xPos, yPos + _grid.CrossSize
                );
                g.DrawLine(_graphGridCrossPenDescr,
                  xPos - _grid.CrossSize, yPos,
                  xPos + _grid.CrossSize, yPos
                );
              }
            } else if (
              xPos >= left && xPos <= right && yPos >= top && yPos <= bottom
            ) {
              g.FillRectangle(_graphGridBrush.Info, xPos, yPos, 1, 1);
            }
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Four layers of extra objects for DrawGraph. Layer 0 is drawn before the background fill,
    /// layer 1 after the grid and cursor backgrounds, layer 2 after the graphs, and layer 3 after
    /// the sight point. Within a layer the int keys set the drawing order.
    /// </summary>
    public SortedList<int, IDrawingObject>[] AdditionalDrawingObjects = new SortedList<int, IDrawingObject>[4];
    internal int AdditionalDrawingObjectsCnt = 1;
    #region Рисование

    /// <summary>
    /// Paints the graph area in layers: background, grid, cursor backgrounds, zero lines, plots,
    /// cursors, markers, sight point, and the min/max X headers. graphsUnavailable replaces the
    /// zero lines and plots with a loading message.
    /// </summary>
    public void DrawGraph(DrawBuffer g, Rectangle r, bool graphsUnavailable) {
      if (_disposed || r.Width <= 0 || r.Height <= 0)
        return;
      using (new DrawBuffer.Container(g)) {
        if (r.Left != 0 || r.Top != 0)
          g.TranslateTransform(r.Left, r.Top);
        Rectangle clipRect = new Rectangle(
          0, 0,
          r.Width, r.Height
        );
        g.SetClip(clipRect);
        if (r.Width < 10)
          r.Width = 10;
        if (r.Height < 10)
          r.Height = 10;

        foreach (IDrawingObject drObj in AdditionalDrawingObjects[0].Values) {
          drObj.Draw(g, clipRect);
        }

        // Очистка фона области рисования
        g.FillRectangle(_graphBackBrush.Info, clipRect);

        _DrawGrid(g);  // Сетка

        if (_xAxis.MeasTools.Count > 0) {
          PenDescr borderPen = _graphBackBrushToPen.GetPen(_graphBackBrush.Info);
          for (int i = 0; i < _xAxis.MeasTools.Count; i++) {
            _xAxis.MeasTools[i].DrawCursorsBackground(g, clipRect, borderPen);
          }
        }

        foreach (IDrawingObject drObj in AdditionalDrawingObjects[1].Values) {
          drObj.Draw(g, clipRect);
        }

        // Графики (область рисования ограничена)
        List<GraphWrapper> graphs = _graphs.GetByDrawOrder();  // список графиков, которые будут рисоваться в области рисования
        if (graphsUnavailable) {
          _format.Alignment = StringAlignment.Center;
          _format.LineAlignment = StringAlignment.Center;
          string noDataStr = GraphControlLocalization.localiz_LoadingData.GetTranslation();
          g.DrawString( // Причина недоступности данных
            noDataStr,
            _xAxisNameFont.Info, _xAxisNameBrush.Info,
            clipRect, _format
          );
        } else {
          // -- Линии нулевого уровня (под графиками) -- //
          // Соотнести между собой ординаты нулей осей
          List<GraphWrapper> zeros = new List<GraphWrapper>();
          // Zero lines are collected by pixel row in sorted order. When two axes put zero on the
          // same row, the graph that comes later in draw order replaces the earlier one. Example:
          // two axes with zero at y = 120 give one line, drawn with the later graph's pen.
          List<int> levels = new List<int>();
          foreach (GraphWrapper graph in graphs) {
            int level;
            if (graph.Axis.IsZeroLevelVisible(out level)) {
              int index = levels.BinarySearch(level);
              if (index < 0) {
                zeros.Insert(~index, graph);
                levels.Insert(~index, level);
              } else {
                zeros[index] = graph;
                levels[index] = level;
              }
            }
          }
          // Рисование линий нулевого уровня
          for (int i = 0; i < levels.Count; i++) {
            Point p1 = new Point(clipRect.Left, levels[i]);
            Point p2 = new Point(clipRect.Right, levels[i]);
            g.DrawLine(zeros[i].ThemePen.Info, p1.X, p1.Y, p2.X, p2.Y);
          }

          // -- Графики -- //
          bool graphsDrawSucceed = true;
          // &= does not short-circuit, so every plotter is drawn even after one has failed. A
          // single failure is enough to show the message.
          foreach (var graph in graphs)
            graphsDrawSucceed &= graph.Plotter.DrawGraph(g, _xAxis, graph.Axis, clipRect);
          if (!graphsDrawSucceed) {  // промах при чтении данных
            _format.Alignment = StringAlignment.Center;
            _format.LineAlignment = StringAlignment.Center;
            string noDataStr = GraphControlLocalization.localiz_LoadFileFault.GetTranslation();
            g.DrawString(  // Причина недоступности данных
              noDataStr,
              _xAxisNameFont.Info, _xAxisNameBrush.Info,
              clipRect, _format
            );
          }
        }

        foreach (IDrawingObject drObj in AdditionalDrawingObjects[2].Values) {
          drObj.Draw(g, clipRect);
        }
        // Курсоры
        for (int i = 0; i < _xAxis.MeasTools.Count; i++) {
          _xAxis.MeasTools[i].DrawCursors(g, clipRect);
        }

        // Маркеры
        if (_showMarkers) {
          _format.Alignment = StringAlignment.Center;
          _format.LineAlignment = StringAlignment.Near;
          foreach (GraphWrapper graphWr in graphs) {
            foreach (Marker.Marker marker in graphWr.Graph.Markers) {
              marker.DrawMarker(g, graphWr, _xAxis, _format);
            }
          }
        }

        // Точка внимания
        double sightPointX = double.NaN;  // видимая координата X точки внимания
        // The saturated conversion keeps a far-off sight point at a finite pixel, and the range
        // check below then hides it when it is off screen.
        if (_sightPointAvailable && _showSightPoint && Check.Valid(_sightPoint)) {
          sightPointX = Math.Floor(_xAxis.ValueToScreenSaturated(_sightPoint));
        }
        if (Check.Valid(sightPointX) && sightPointX >= 0 && sightPointX < _graphSize.Width) {
          // Extends 5 px past each edge, so marks for values just outside the area are still
          // drawn.
          RectD screenClipRect =
            new RectD(
              -5, _graphSize.Width + 5,
              -5, _graphSize.Height + 5
            );
          g.SmoothingMode = SmoothingMode.AntiAlias;

          List<GraphWrapper> gw_visible = _graphs.VisibleItems;
          // Entries in _sightPointData are paired by index with the visible graphs. When the
          // counts differ, the data is rebuilt before indexing.
          if (_sightPointData.Count != gw_visible.Count) {
            _UpdateSightPointData();
          }
          for (int i = 0; i < gw_visible.Count; i++) {
            GraphWrapper gw = gw_visible[i];
            SightPointInfo spi = _sightPointData[i];
            if (Check.Valid(spi.Value)) {
              double pos_valY = Math.Floor(gw.Axis.ValueToScreen(spi.Value));
              if (Plotter.Plotter.GetClipCode(screenClipRect, sightPointX, pos_valY) ==
                  Plotter.Plotter.ClipCode.None)
              {
                // Example with the default size 7: islandSize 3 and smallMark 6, so the marks sit
                // at offsets -6, -3, 0, +3 and +6 from the point.
                int islandSize = _sightPointSize / 2;
                int smallMark = islandSize * 2;
                int[] x_marks = new int[] {
                  (int)sightPointX - smallMark,
                  (int)sightPointX - islandSize,
                  (int)sightPointX,
                  (int)sightPointX + islandSize,
                  (int)sightPointX + smallMark
                };
                int[] y_marks = new int[] {
                  (int)pos_valY - smallMark,
                  (int)pos_valY - islandSize,
                  (int)pos_valY,
                  (int)pos_valY + islandSize,
                  (int)pos_valY + smallMark
                };
                PenDescr pen = gw.ThemePen.Info;
                // None gives a 6 px circle around the sample. Left and Right give an arrowhead on
                // the side where the real sample lies, plus a small dot. Each mark's area is
                // removed from the clip, so the vertical sight line drawn afterwards passes around
                // the marks.
                if (spi.Vector == SightPointVector.None) {
                  Rectangle valMarkRect = new Rectangle(x_marks[1], y_marks[1], smallMark, smallMark);
                  g.DrawEllipse(pen, valMarkRect);
                  g.SetClip(valMarkRect, CombineMode.Exclude);
                } else if (spi.Vector == SightPointVector.Left) {
                  g.DrawLine(pen,
                    x_marks[0], y_marks[2],
                    x_marks[1], y_marks[1]
                  );
                  g.DrawLine(pen,
                    x_marks[0], y_marks[2],
                    x_marks[2], y_marks[2]
                  );
                  g.DrawLine(pen,
                    x_marks[0], y_marks[2],
                    x_marks[1], y_marks[3]
                  );
                  g.DrawEllipse(pen, new Rectangle(x_marks[2] - 1, y_marks[2] - 1, 2, 2));
                  g.SetClip(new Rectangle(x_marks[2] - 1, y_marks[2] - 1, 3, 3),
                    CombineMode.Exclude
                  );
                } else if (spi.Vector == SightPointVector.Right) {
                  g.DrawLine(pen,
                    x_marks[4], y_marks[2],
                    x_marks[3], y_marks[1]
                  );
                  g.DrawLine(pen,
                    x_marks[4], y_marks[2],
                    x_marks[2], y_marks[2]
                  );
                  g.DrawLine(pen,
                    x_marks[4], y_marks[2],
                    x_marks[3], y_marks[3]
                  );
                  g.DrawEllipse(pen, new Rectangle(x_marks[2] - 1, y_marks[2] - 1, 2, 2));
                  g.SetClip(new Rectangle(x_marks[2] - 1, y_marks[2] - 1, 3, 3),
                    CombineMode.Exclude
                  );
                }
              }
            }
          }
          // Drawn after the marks, so it inherits the clip exclusions made above.
          g.DrawLine(_sightPointPen.Info,
            (float)sightPointX, 0f,
            (float)sightPointX, _graphSize.Height
          );
          g.SmoothingMode = SmoothingMode.None;
        }

        foreach (IDrawingObject drObj in AdditionalDrawingObjects[3].Values) {
          drObj.Draw(g, clipRect);
        }

        // Заголовки минимальной и максимальной осевой координат по X
        _format.Alignment = StringAlignment.Near;
        _format.LineAlignment = StringAlignment.Near;
        // A framed box in the bottom-left corner holding the minimum X header. It is skipped when
        // the text is taller than the graph area.
        if (_xAxis.ScaleHeaderVisible && !string.IsNullOrEmpty(_xAxis.HeaderMin)) {
          SizeF size = g.MeasureString(_xAxis.HeaderMin, _xAxisScaleMajorFont.Info);
          int left2 = 0;
          int top2 = _graphSize.Height - (int)size.Height;
          if (left2 >= 0 && top2 >= 0) {
            g.DrawLine(_xAxisScalePen.Info, left2, top2, left2 + (int)size.Width + 1, top2);
            g.DrawLine(_xAxisScalePen.Info, left2 + (int)size.Width + 1, top2, left2 + (int)size.Width + 1, _graphSize.Height - 1);
            g.FillRectangle(_graphBackBrush.Info,
              left2, top2 + 1,
              (int)size.Width + 1, (int)size.Height - 1
            );
            g.DrawString(_xAxis.HeaderMin, _xAxisScaleMajorFont.Info, _xAxisScaleMajorBrush.Info,
              left2 + 1, top2 + 1, _format
            );
          }
        }
        // The same box for the maximum header, right-aligned to the graph width.
        if (_xAxis.ScaleHeaderVisible && !string.IsNullOrEmpty(_xAxis.HeaderMax)) {
          SizeF size = g.MeasureString(_xAxis.HeaderMax, _xAxisScaleMajorFont.Info);
          int left2 = _graphSize.Width - (int)size.Width;
          int top2 = _graphSize.Height - (int)size.Height;
          if (left2 >= 0 && top2 >= 0) {
            g.DrawLine(_xAxisScalePen.Info, left2 - 1, top2, left2 + (int)size.Width + 1, top2);
            g.DrawLine(_xAxisScalePen.Info, left2 - 1, top2 + 1, left2 - 1, _graphSize.Height - 1);
            g.FillRectangle(_graphBackBrush.Info,
              left2, top2 + 1,
              (int)size.Width, (int)size.Height - 1
            );
            g.DrawString(_xAxis.HeaderMax, _xAxisScaleMajorFont.Info, _xAxisScaleMajorBrush.Info,
              left2 + 1, top2 + 1, _format
            );
          }
        }
      }
    }
    #endregion
    #endregion

    #region Рисование перемещения выделения

    /// <summary>
    /// Paints the selection straight onto the target Graphics instead of redrawing the buffer.
    /// First the buffer is copied everywhere except the enlarged selection area. Then the part of
    /// the buffer under the selection gets a translucent fill and an outline and is copied over.
    /// </summary>
    public void DrawSelection(DrawBuffer source, Graphics destination, Rectangle selectionRect)
    {
      Rectangle inAreaSelectionRect = new Rectangle(0, 0,
        selectionRect.Width, selectionRect.Height
      );

      // Margin for the outline: half the pen width, at least half a pixel, rounded up, plus one.
      // Example: width 3 gives ceil(1.5) + 1 = 3, and width 0.5 gives 1 + 1 = 2.
      int extend =
        (int)Math.Ceiling((double)(
          Math.Max(1.0f, _selectionForePen.Info.Width) / 2
        )) + 1;  // 1 - выделение над экраном
      selectionRect.Inflate(extend, extend);
      // inAreaSelectionRect is in the coordinates of the part copied out below, so it moves by the
      // same margin the part grows by.
      inAreaSelectionRect.Offset(extend, extend);

      // Excluding the selection keeps the first copy from painting over it. The bounds are rounded
      // outward and widened by 1, so fractional clip edges are still covered.
      destination.SetClip(selectionRect, CombineMode.Exclude);
      RectangleF clipBounds = destination.VisibleClipBounds;
      Rectangle clipRect = new Rectangle(
        (int)Math.Floor(clipBounds.Left),
        (int)Math.Floor(clipBounds.Top),
        (int)Math.Ceiling(clipBounds.Right) - (int)Math.Floor(clipBounds.Left) + 1,
        (int)Math.Ceiling(clipBounds.Bottom) - (int)Math.Floor(clipBounds.Top) + 1
      );
      source.DrawTo(destination, clipRect);
      destination.ResetClip();

      using (DrawBuffer drawBuffer = source.GetPart(selectionRect)) {
        // An empty color skips the fill, and only the outline is drawn.
        if (!_selectionBackBrush.Info.Color.IsEmpty) {
          BrushDescr backBrush = _selectionBackBrushHallow.GetBrush(_selectionBackBrush.Info);
          drawBuffer.FillRectangle(backBrush, inAreaSelectionRect);
        }
        drawBuffer.DrawRectangle(_selectionForePen.Info, inAreaSelectionRect);
        drawBuffer.DrawTo(destination, selectionRect);
      }
    }
    /// <summary>
    /// Clones the brush and keeps a quarter of its alpha. Example: alpha 200 becomes 50.
    /// </summary>
    private readonly BrushDescrModif _selectionBackBrushHallow = new BrushDescrModif(delegate(BrushDescr br)
    {
      BrushDescr newBr = br.Clone();
      newBr.Color = Color.FromArgb(
        br.Color.A / 4, br.Color
      );
      return newBr;
    });
    #endregion

    #region Ось Y

    private readonly AxisCollection _axes = new AxisCollection();
    /// <summary>
    /// Fallback Y axis used by the grid when no graph is active. It is resized with the graph
    /// height but is not part of _axes.
    /// </summary>
    private readonly Axis _baseAxis = new Axis(true);
    public AxisCollection Axes
    {
      get { return _axes; }
    }

    /// <summary>
    /// Places an axis image inside imageArea. When the area is narrower than the image, or has less
    /// than 4 px of vertical room to spare, it returns an empty rectangle at the area's corner. X
    /// is right, center or left aligned. Y keeps a 3 px margin at the bottom, centers, or sits 2 px
    /// below the top. Example: area 40×30 with a 16×16 image and Top|Center gives an offset of (12,
    /// 2).
    /// </summary>
    public Rectangle GetGraphImageRect(Axis yAxis, Rectangle imageArea, AnchorXY anchor)
    {
      Size imageSize = yAxis.ImageSize;
      if (imageArea.Width < imageSize.Width || imageArea.Height < imageSize.Height + 4)
      {
        return new Rectangle(imageArea.Left, imageArea.Top, 0, 0);
      }
      AnchorX xAnchor = (AnchorX)((int)anchor & ((int)AnchorX.Left | (int)AnchorX.Center | (int)AnchorX.Right));
      AnchorY yAnchor = (AnchorY)((int)anchor & ((int)AnchorY.Bottom | (int)AnchorY.Middle | (int)AnchorY.Top));
      int deltaX = (
        xAnchor == AnchorX.Right ? imageArea.Width - imageSize.Width :
          xAnchor == AnchorX.Center ? ((imageArea.Width - imageSize.Width) / 2) :
            0
      );
      int deltaY = (
        yAnchor == AnchorY.Bottom ? imageArea.Height - 1 - imageSize.Height - 2 :
          yAnchor == AnchorY.Middle ? ((imageArea.Height - imageSize.Height) / 2) :
            2
      );
      return new Rectangle(
        imageArea.Left + deltaX, imageArea.Top + deltaY,
        imageSize.Width, imageSize.Height
      );
    }

    /// <summary>
    /// Column count times the minimum column width, where only visible axes count.
    /// </summary>
    public int GetYAxesPanelPrefferedWidth(DrawBuffer g)
    {
      return _axes.CountVisible * GetYAxisWidth(g);
    }
    // Определить максимальную ширину панели значений, вычисляемых графиками
    public int GetYAxisWidth(DrawBuffer g, int yAxesPanelWidth)
    {
      int axisCount = _axes.CountVisible;
      if (axisCount == 0)
      {
        return 0;
      }
      // Columns stretch to share the panel width but never go below the minimum. Example: a 100 px
      // panel with 3 axes and a minimum of 25 gives 33. Returning 0 for no visible axes avoids
      // dividing by zero.
      return Math.Max(yAxesPanelWidth / axisCount, GetYAxisWidth(g));
    }
    /// <summary>
    /// Minimum column width, the widest of three needs: room for the rotated axis name when the
    /// header is hidden (name font height + 2), the longest tick plus the scale font height, and
    /// any axis image width. The result is rounded up to even and then made odd. Example: 24 gives
    /// 25, and 25 gives 27.
    /// </summary>
    public int GetYAxisWidth(DrawBuffer g)
    {
      int maxWidth = 0;
      if (!_header.Visible)
      {
        int fontHeight = g.GetFontHeight(_yAxisNameFont.Info, false);
        fontHeight += 2;  // разделитель между осью и графиком
        if (maxWidth < fontHeight) maxWidth = fontHeight;
      }
      int maxTicksShift = 0;
      List<Axis> axes = _axes.VisibleItems;
      foreach (Axis axis in axes)
      {
        maxTicksShift = Math.Max(maxTicksShift,
          Math.Max(axis.ScaleTickSize, axis.ScaleSubTickSize)
        );
      }
      maxTicksShift += g.GetFontHeight(_yAxisScaleFont.Info, false);
      if (maxWidth < maxTicksShift) maxWidth = maxTicksShift;
      foreach (Axis axis in axes)
      {
        int aW = axis.ImageSize.Width;
        if (maxWidth < aW) maxWidth = aW;
      }
      if (maxWidth < 0)
      {
        return 0;
      }
      maxWidth = ((maxWidth + 1) / 2) * 2;
      maxWidth += 1;
      return maxWidth;
    }


    /// <summary>
    /// Paints the Y axis panel: background, a dotted line at the graph's bottom edge, axis images
    /// below the graph when the header is hidden, one column per visible axis through DrawYAxis,
    /// and finally the Y labels. Columns use GetYAxisWidth, so they line up with DrawYHead.
    /// </summary>
    public void DrawYAxes(DrawBuffer g, Rectangle r)
    {
      if (_disposed || r.Width == 0 || r.Height == 0)
        return;
      using (new DrawBuffer.Container(g)) {
        if (r.Left - YAxesScrollOffset != 0 || r.Top != 0)
          g.TranslateTransform(r.Left - YAxesScrollOffset, r.Top);
        Rectangle clipRect = new Rectangle(YAxesScrollOffset, 0, r.Width, r.Height);
        g.SetClip(clipRect);
        int left = 0;  // левая внутренняя граница свободного пространства
        int top = 0;  // верхняя внутренняя граница свободного пространства
        int right = r.Width-1;  // правая внутренняя граница свободного пространства
        int bottom = _graphSize.Height;  // нижняя внутренняя граница свободного пространства
        // Очистка фона области
        g.FillRectangle(_yAxisBackBrushInactive.Info, clipRect);
        g.DrawLine(
          _yAxisScalePenDotted.GetPen(_yAxisScalePen.Info), left, bottom, right, bottom
        );

        int axisWidth = GetYAxisWidth(g, clipRect.Width);  // выравнивание ширины осей координат

        // Рисуем разметку под графиком остаток клипа
        List<Axis> axes = _axes.VisibleItems;
        // Runs only when the panel is taller than the graph, so there is space below the graph for
        // the images.
        if (!_header.Visible && clipRect.Height > _graphSize.Height) {
          // Отрисовка имён активных осей в области под основным графиком
          Rectangle bottomRect = new Rectangle( 0, _graphSize.Height + 1,
            axisWidth, clipRect.Height - _graphSize.Height
          );
          foreach (Axis axis in axes) {
            Rectangle imageRect = GetGraphImageRect(axis, bottomRect,
              (AnchorXY)((int)AnchorY.Top | (int)AnchorX.Center)
            );
            if (!imageRect.IsEmpty && imageRect.IntersectsWith(clipRect)) {
              axis.DrawImage(g, imageRect,
                axis.BrushDescr ?? _yAxisGroupBrush.Info
              );
            }
            bottomRect.Offset(axisWidth, 0);
            if (bottomRect.Left >= clipRect.Right)
              break;  // достигли правой границы экрана
          }
        }

        // Вывод немасштабируемой разметки вертикальных осей координат
        Rectangle scaleRect = new Rectangle(
          left, top, axisWidth, _graphSize.Height
        );
        foreach (Axis axis in axes)
        {
          // Names are hidden for the hovered axis and its immediate neighbours, so they do not
          // cover hover content. Example: hovering the axis with visible index 2 hides names on 1,
          // 2 and 3.
          bool showName = !_header.Visible;
          if (_mouseHoverYAxis != null) {
            showName &= (Math.Abs(axis.IndexVisible - _mouseHoverYAxis.IndexVisible) > 1);
          }
          DrawYAxis(axis, g, scaleRect, showName);
          scaleRect.Offset(axisWidth, 0);
        }


        if (_yAxesLabelSource != null && axes.Count > 0)
        {
          int rowHeight = GetXLabelHeight(g);
          PenDescr graphDelimiter = GraphControlTheme.GetXAxisLabelColor(Theme, 0).Info;
          foreach (var label in _yAxesLabelSource.GetYAxesLabels(_axes.VisibleItems, axisWidth))
          {
            // Rows count up from the panel bottom. Example: height 200, row height 14 and row 1
            // give a band from y = 171 to 185.
            bottom = r.Height - 1;
            top = bottom - rowHeight * (1 + label.Row);
            bottom = top + rowHeight;
            Rectangle bounds = Rectangle.FromLTRB(label.Left, top, label.Right, bottom);
            label.Font = _xAxisLabelsFont.Info;
            if (label.Pen == null) {
              label.Pen = graphDelimiter;
            }
            label.Draw(g, clipRect, bounds);
          }
        }
      }
    }

    // Отрисовка оси Y
    private readonly PenDescrModif _graphBackBrushToPen = PenDescrModif.CreatePenFromBrushModif();
    private readonly PenDescrModif _yAxisBackBrushActiveToPen = PenDescrModif.CreatePenFromBrushModif();
    private readonly PenDescrModif _yAxisBackBrushInactiveToPen = PenDescrModif.CreatePenFromBrushModif();
    private readonly PenDescrModif _yAxisScalePenDotted = PenDescrModif.CreateDotterModif();
    private readonly BrushDescrModif _yAxisScalePenToBrush = BrushDescrModif.CreateBrushFromPenModif();
    private readonly PenDescrModif _yAxisGroupBrushToPen = PenDescrModif.CreatePenFromBrushModif();
    //
    private void DrawYAxis(Axis ax, DrawBuffer g, Rectangle r, bool showName)
    {
      using (new DrawBuffer.Container(g)) {
        if (r.Left != 0 || r.Top != 0)
          g.TranslateTransform(r.Left, r.Top);
        Rectangle clipRect = new Rectangle(0, 0, r.Width, r.Height);
        g.SetClip(clipRect);
        int right = r.Width - 1;  // правая внутренняя граница устройства вывода данных оси
        int bottom = r.Height - 1;  // нижняя внутренняя граница устройства вывода данных оси
        BrushDescr axisBrush = ax.BrushDescr ?? _yAxisGroupBrush.Info;  // кисть разметки у нулей и разметки
        if (_theme.CreatedFrom == Theme.BuiltIn.Light) {
          g.FillRectangle(_yAxisBackBrushInactive.Info, clipRect);
        } else {
          g.FillRectangle(axisBrush, clipRect);
        }
        // Заливка данных
        RangeD range = ax.Range;
        if (range != null && !range.IsEmpty) {
          // Значения в диапазоне вывода области
          int graphMax = (int)Math.Floor(ax.ValueToScreenSaturated(range.Max));
          int graphMin = (int)Math.Floor(ax.ValueToScreenSaturated(range.Min));
          // Band edges are pushed out by one pixel and clamped to the column. Example: bottom 299
          // with Max at 40 and Min at 200 gives rows 39..201.
          int m1a = Math.Max(0, Math.Min(bottom, graphMax - 1));
          int m2a = Math.Max(0, Math.Min(bottom, graphMin + 1));
          // The band is drawn only when its clamped edges differ.
          if (m2a != m1a && (m2a > 0 || m1a < bottom)) {
            if (_theme.CreatedFrom != Theme.BuiltIn.Light) {
              if (m1a > 0)
                g.FillRectangle(_graphBackBrush.Info, 3, m1a, 3, 2);
              if (m2a < bottom)
                g.FillRectangle(_graphBackBrush.Info, 3, m2a - 1, 3, 2);
              g.DrawLine(_graphBackBrushToPen.GetPen(_graphBackBrush.Info), 2, m1a, 2, m2a);
              g.FillRectangle(axisBrush,
                Rectangle.FromLTRB(0, m1a, right, m2a)
              );
            } else {
              g.FillRectangle(_yAxisBackBrushActive.Info,
                Rectangle.FromLTRB(0, m1a, right, m2a)
              );
            }
          }
        }
        BrushDescr axisScaleBrush = _yAxisScalePenToBrush.GetBrush(_yAxisScalePen.Info);
        // Заливка видимых данных
        int visM1 = -1;
        int visM2 = -1;
        bool out1 = false;
        bool out2 = false;
        // Значения во всём диапазоне данных ограничены выводом
        RectD wr = ax.WorldRect;
        bool isSomethingVisible = (wr != null && Check.Valid(wr.Height));
        if (isSomethingVisible) {  // видимые значения
          int visibleTop = (int)Math.Floor(ax.ValueToScreenSaturated(wr.Top));
          int visibleBottom = (int)Math.Floor(ax.ValueToScreenSaturated(wr.Bottom));
          // The same clamping for the strip of visible data at the right, 4 px wide, which also
          // serves as the limit for tick highlights.
          visM1 = Math.Max(0, Math.Min(bottom, visibleTop - 1));
          visM2 = Math.Max(0, Math.Min(bottom, visibleBottom + 1));
          out1 = visM2 == 0;  // видимые значения выходят за верхнюю границу вывода области
          out2 = visM1 == bottom;  // видимые значения выходят за нижнюю границу вывода области
          if (visM2 > visM1) {
            if (_theme.CreatedFrom != Theme.BuiltIn.Light) {
              g.FillRectangle(axisScaleBrush, Rectangle.FromLTRB(right - 4, visM1, right - 1, visM2 + 1));
            } else {
              g.FillRectangle(axisBrush, Rectangle.FromLTRB(right - 4, visM1, right - 1, visM2 + 1));
            }
          }
        }

        // Разметка
        Axis activeAxis = null;  // определить, что разметка взята с дополнительной оси
        if (_graphs.ActiveItem != null) {
          activeAxis = _graphs.ActiveItem.Axis;
        }
        ax.UpdateScale();  // Установить актуальные значения делений
        int axisWidth = GetYAxisWidth(g, clipRect.Width);  // выравнивание ширины осей координат
        PenDescr axisCenterDottedPen = _yAxisBackBrushActiveToPen.GetPen(_yAxisBackBrushActive.Info);
        PenDescr axisCenterPen = _yAxisBackBrushActiveToPen.GetPen(_yAxisBackBrushActive.Info);
        foreach (Axis.ScaleTick scaleTick in ax.ScaleTicks)
        {
          int pos = (int)Math.Floor(scaleTick.Position);
          // The zero arrow is allowed half a column width beyond the column, so it is still drawn
          // when zero sits slightly off screen. It points right, with a height equal to the scale
          // font height.
          if (scaleTick.IsZero && ax.ShowZeroArrow && pos >= 0 - axisWidth / 2 && pos <= bottom + axisWidth / 2) {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int x = right - ax.ScaleTickSize - 1;
            int sideSize = g.GetFontHeight(_yAxisScaleFont.Info, false) / 2;
            int baseSize = sideSize * 2;
            Point[] arrowPoints = new Point[3] {
              new Point(x, pos),
              new Point(x - baseSize, pos + sideSize),
              new Point(x - baseSize, pos - sideSize)
            };
            g.DrawAndFillPolygon(axisBrush, axisCenterDottedPen, arrowPoints, FillMode.Alternate);
            g.SmoothingMode = SmoothingMode.None;
          }
          if (pos >= 0 && pos <= bottom)
          {
            // Ticks of the active graph's axis are drawn solid and all others dotted. Ticks inside
            // the visible strip get a second line in the active background color.
            PenDescr pen = (ax == activeAxis ? _yAxisScalePen.Info : _yAxisScalePenDotted.GetPen(_yAxisScalePen.Info));
            g.DrawLine(pen,
              right - scaleTick.Size + 1, pos, right, pos
            );
            if (pos >= visM1 && pos <= visM2)
            {
              g.DrawLine(axisCenterPen,
                right - scaleTick.Size + 2, pos, right - 1, pos
              );
            }
          }
        }
        if (_theme.CreatedFrom != Theme.BuiltIn.Light)
          g.DrawLine(_yAxisBackBrushInactiveToPen.GetPen(_yAxisBackBrushInactive.Info),
            right, 0, right, bottom
          );
        else
          g.DrawLine(
            ax == activeAxis ? _yAxisScalePen.Info : _yAxisScalePenDotted.GetPen(_yAxisScalePen.Info),
            right, 0, right, bottom
          );

        using (new DrawBuffer.Container(g))
        {
          // After turning by -90°, drawing at x = -pos lands at screen row pos, so labels run
          // along the axis, and the tick labels are centered on their ticks.
          g.RotateTransform(-90.0f);
          g.SmoothingMode = SmoothingMode.AntiAlias;

          _format.Alignment = StringAlignment.Center;
          _format.LineAlignment = StringAlignment.Far;
          // Подписи делений оси
          /* Ось перевернута по вертикали, отсчет координат осуществляется снизу */
          foreach (Axis.ScaleTick scaleTick in ax.ScaleTicks)
          {
            if (ax.ShowZeroArrow && scaleTick.IsZero) continue;
            if (!string.IsNullOrEmpty(scaleTick.Text))
            {
              int pos = (int)Math.Floor(scaleTick.Position);
              int width = (int)(g.MeasureString(scaleTick.Text, _yAxisScaleFont.Info).Width / 2);
              int ySLim =  // граница текста в повёрнутых координатах
                right - scaleTick.Size + 1;
              if (!(0 >= (pos + width) || bottom <= (pos - width)))  // элемент не целиком за кадром
              {
                g.DrawString(scaleTick.Text,
                  _yAxisScaleFont.Info, axisScaleBrush,
                  -pos, ySLim,
                  _format
                );
              }
            }
          }

          // Подпись имени оси
          string name = ax.Text;
          // In the rotated frame the name starts at x = -(width + 1), so on screen it ends 1 px
          // below the top, or below the upper arrow when out1 is set. Example: a 60 px name with
          // no arrow covers rows 1..61.
          if (showName)
            if (name != null && name.Length > 0)
            {
              _format.Alignment = StringAlignment.Near;
              _format.LineAlignment = StringAlignment.Near;

              int fontHeight = g.GetFontHeight(_yAxisNameFont.Info, false)/2;
              SizeF nameSize = g.MeasureString(name, _yAxisNameFont.Info);

              int left1 = (int)Math.Floor(nameSize.Width);
              int top1 = (int)Math.Floor(nameSize.Height) - _axisBound;

              int x = left1 + (out1 ? fontHeight * 2 : 0) + 1;
              int y = 0;
              g.FillRectangle(_yAxisBackBrushInactive.Info, -x, y, left1, top1);
              g.DrawString(name,
                _yAxisNameFont.Info, axisBrush, -x, y, _format
              );
              if (_theme.CreatedFrom == Theme.BuiltIn.Light) {
                PenDescr graphGrayPen = ax.PenDescr ?? _yAxisGroupBrushToPen.GetPen(_yAxisGroupBrush.Info);
                g.DrawRectangle(graphGrayPen, -x, y, left1, top1);
              }
            }
          g.SmoothingMode = SmoothingMode.None;
        }

        // The arrow apex points toward the edge the data runs past: up at row 1 for out1 and down
        // at bottom - 1 for out2. It sits just left of the tick marks.
        if (isSomethingVisible && (out1 || out2)) {
          g.SmoothingMode = SmoothingMode.AntiAlias;
          int fontHeight = g.GetFontHeight(_yAxisScaleFont.Info, false) / 2;
          int dist = (out2 ? -fontHeight : fontHeight) * 2;
          int x = right - ax.ScaleTickSize - fontHeight - 1;
          int y = out2 ? bottom - 1 : 1;
          Point[] arrPoints = new Point[3] {
            new Point(x, y),
            new Point(x + fontHeight, y + dist),
            new Point(x - fontHeight, y + dist)
          };
          if (_theme.CreatedFrom == Theme.BuiltIn.Light) {
            g.FillPolygon(axisBrush, arrPoints, FillMode.Alternate);
          } else {
            g.DrawPolygon(_yAxisBackBrushActiveToPen.GetPen(_yAxisBackBrushActive.Info), arrPoints);
          }
          g.SmoothingMode = SmoothingMode.None;
        }
      }
    }

    /* Трекинг */
    private readonly int _axisBound = 1; // Расстояние от границы графика в пикселях
    private Axis _mouseHoverYAxis; // Ось Y, на которой в данный момент находится курсор мыши
    /// <summary>
    /// A hidden axis is stored as null, so only visible axes affect the name hiding in DrawYAxes.
    /// </summary>
    public Axis MouseHoverYAxis
    {
      get { return _mouseHoverYAxis; }
      set
      {
        if (value != null && !value.Visible)
        {
          value = null;
        }
        _mouseHoverYAxis = value;
      }
    }
    #endregion

    #region Ось X

    private Axis _xAxis = null;
    private bool _xAxisChanged;
    /// <summary>
    /// Assigning the same instance does nothing. null throws, and so does an axis that already has
    /// measurement tools. A new axis sets _xAxisChanged, so culture changes no longer rename it. It
    /// also clears the origin mode, is sized to the current width and border, and receives the
    /// theme. The previous axis is disposed.
    /// </summary>
    public Axis XAxis
    {
      get { return _xAxis; }
      set
      {
        if (_xAxis == value)
        {
          return;
        }
        if (value == null)
        {
          throw new ArgumentNullException();
        }
        if (value.MeasTools.Count > 0)
        {
          throw new Exception("Add axis first, then attach measurement tools and add cursors (if needed).");
        }
        Axis old_axis = _xAxis;
        _xAxisChanged = true;
        _xAxis = value;
        _sightPointIsOrigin = false;
        _ViewAreaResizeX(_graphSize.Width);
        old_axis.Dispose();
        _xAxis.UpdateStyleFromTheme(_theme);
      }
    }

    // Определить выделяемую высоту под разметку оси X
    internal int GetXAxisHeight(DrawBuffer g)
    {
      // One pixel for the top line, plus the scale height, plus the label rows or the X axis name
      // font height, whichever is taller.
      return 1 + GetXAxisScaleHeight(g) +
        Math.Max(GetXLabelsHeight(g), g.GetFontHeight(_xAxisNameFont.Info, true));
    }

    // Определить выделяемую высоту под разметку соответственно
    // количеству строк в надписях координатных осей
    internal int GetXLabelsHeight(DrawBuffer g)
    {
      int rows = 0;
      int rowsY = 0;
      if (ShowXLabels && _xLabelSource != null)
      {
        rows = _xLabelSource.RowCount;
      }
      if (_yAxesLabelSource != null)
      {
        rowsY = _yAxesLabelSource.RowCount;
      }
      // Uses the larger of the X label rows (only when shown) and the Y label rows, so both panels
      // reserve the same height. With no rows the result is 0.
      return GetXLabelHeight(g) * Math.Max(rowsY, rows);
    }

    // Получить номер строки под координатой высоты
    // Результат: -1 - вне области, [0, count) - строка
    internal int GetXLabelRow(DrawBuffer g, int y)
    {
      if (y < 0)
      {
        return -1;
      }
      if (_xLabelSource == null)
      {
        return -1;
      }
      int totalHeight = GetXAxisHeight(g);
      if (totalHeight <= y)
      {
        return -1;
      }
      // Rows are counted up from the bottom of the X axis area. Example: total height 60 with 14
      // px rows gives row 0 for y = 55 and row 2 for y = 30. Only X label rows bound the result.
      int row = (totalHeight - y) / GetXLabelHeight(g);
      int rows = 0;
      if (ShowXLabels && _xLabelSource != null)
      {
        rows = _xLabelSource.RowCount;
      }
      if (row >= rows)
      {
        return -1;
      }
      return row;
    }

    /// <summary>
    /// Longest tick plus the taller of the major and minor scale fonts.
    /// </summary>
    private int GetXAxisScaleHeight(DrawBuffer g)
    {
      int minorHeight = g.GetFontHeight(_xAxisScaleMinorFont.Info, true);
      int majorHeight = g.GetFontHeight(_xAxisScaleMajorFont.Info, true);
      return Math.Max(_xAxis.ScaleTickSize, _xAxis.ScaleSubTickSize) + Math.Max(minorHeight, majorHeight);
    }


    // Области перерисовки оси X
    public void DrawXAxis(DrawBuffer g, Rectangle r, bool xLabelsUnavailable) {
      if (_disposed || r.Width <= 0 || r.Height <= 0)
        return;
      using (new DrawBuffer.Container(g)) {
        if (r.Left != 0 || r.Top != 0)
          g.TranslateTransform(r.Left, r.Top);
        Rectangle clipRect = new Rectangle(
          0, 0,
          r.Width, r.Height
        );
        g.SetClip(clipRect);
        int graphWidth = _graphSize.Width;
        int xAxisHeight = GetXAxisHeight(g);
        // Nothing is painted unless r matches exactly the graph width and GetXAxisHeight, so the
        // caller must lay out the strip from those values.
        if (r.Width != graphWidth || r.Height != xAxisHeight)
          return;
        int left = clipRect.Left;  // левая внутренняя граница свободного пространства
        int top = clipRect.Top;  // верхняя внутренняя граница свободного пространства
        int right = clipRect.Right - 1;  // правая внутренняя граница свободного пространства
        int bottom = clipRect.Bottom - 1;  // нижняя внутренняя граница свободного пространства

        g.FillRectangle(_xAxisBackBrush.Info, clipRect);  // Фон

        g.DrawLine(_xAxisScalePen.Info, left, top, right, top);  // Верхняя граница

        // Отрисовка осевой разметки
        _xAxis.UpdateScale();  // Установить актуальные значения делений
        _format.Alignment = StringAlignment.Center;
        _format.LineAlignment = StringAlignment.Near;
        // Tick text is drawn below the tick at a depth equal to its size, and it may overhang the
        // edges by half its width. The first tick past the right edge ends the loop after its text
        // has been drawn.
        foreach (Axis.ScaleTick scaleTick in _xAxis.ScaleTicks)
        {
          int pos = (int)Math.Floor(scaleTick.Position);
          if (!string.IsNullOrEmpty(scaleTick.Text)) {
            ThemeFont font = scaleTick.IsMajor ? _xAxisScaleMajorFont : _xAxisScaleMinorFont;
            int width = (int)Math.Ceiling(g.MeasureString(scaleTick.Text, font.Info).Width / 2);
            if (pos >= left - width && pos <= right + width) {  // нужно перерисовать
              ThemeBrush brush = scaleTick.IsMajor ? _xAxisScaleMajorBrush : _xAxisScaleMinorBrush;
              g.DrawString(scaleTick.Text,
                font.Info, brush.Info,
                pos, scaleTick.Size,
                _format
              );
            }
          }
          if (pos > right)
          {
            break;
          }
          if (pos >= left)
          {
            g.DrawLine(_xAxisScalePen.Info, pos, 0, pos, scaleTick.Size);
          }
        }
        // With labels hidden, the axis name is drawn at the bottom-right corner instead.
        if (!_showXLabels) {
          _format.Alignment = StringAlignment.Far;
          _format.LineAlignment = StringAlignment.Far;
          g.DrawString(_xAxis.Text,
            _xAxisNameFont.Info, _xAxisNameBrush.Info,
            right, bottom,
            _format
          );
          return;
        }

        // Отрисовка многострочной разметки согласно кэшу
        if (!xLabelsUnavailable) {
          // Guards the cache against SetXLabelCache and ClearXLabelCache. The cache is sorted, so
          // the loop ends at the first label that starts right of the clip.
          lock (this) {
            // Строки значений имён осей
            int rowHeight = GetXLabelHeight(g);
            foreach (XLabelPixelated xLabel in _xLabelCache) {
              if (xLabel.Left > clipRect.Right) {  // Далее не должно достигать области перерисовки
                return;
              }
              if (xLabel.Right >= clipRect.Left) {  // Границы в области перерисовки
                bottom = r.Height - 1;
                top = bottom - rowHeight * (xLabel.Row + 1);
                bottom = top + rowHeight;
                // Заготовка ограничивающей надписи
                Rectangle bounds = Rectangle.FromLTRB(xLabel.Left, top, xLabel.Right, bottom);
                // Перерисовка надписи, если целиком или частично находится в области перерисовки
                xLabel.Font = _xAxisLabelsFont.Info;
                xLabel.Draw(g, clipRect, bounds);
              }
            }
          }
        }
      }
    }

    #endregion
    #region Надписи привязанные к пространственным координатам по оси X

    private bool _showXLabels = true;
    /// <summary>
    /// Starts as an empty collection, and the setter turns null into a new empty one. A real change
    /// clears the pixel cache and forces the next UpdateXLabelCache to rebuild it.
    /// </summary>
    private IXLabelSource _xLabelSource = new XLabelCollection(null);

    public IXLabelSource XLabelSource
    {
      get { return _xLabelSource; }
      set {
        lock (this) {
          if (_xLabelSource != value) {
            _xLabelSource = value ?? new XLabelCollection(null);
            ClearXLabelCache();
          }
        }
      }
    }
    // Для инициализации и клонирования
    public IEnumerable<XLabel> XLabels {
      get { return _xLabelSource as XLabelCollection; }
      set {
        XLabelCollection xLabelSource = _xLabelSource as XLabelCollection;
        if (xLabelSource == null)
          return;
        xLabelSource.Clear();
        if (value != null) {
          foreach (XLabel label in value) {
            xLabelSource.Add(label);
          }
        }
      }
    }

    public bool ShowXLabels
    {
      get { return _showXLabels; }
      set { _showXLabels = value; }
    }

    // Кэшированные привязки
    // Конечным описанием для рисования привязки является XLabelPixelated
    private readonly List<XLabelPixelated> _xLabelCache = new List<XLabelPixelated>();
    // Признак необходимости принудительного обновления кэша
    private bool _xLabelCacheUpdateNeeded = true;

    // Сброс кэша надписей; требуется вызов UpdateXLabelCache
    internal void ClearXLabelCache() {
      lock (this) {
        _xLabelCacheUpdateNeeded = true;
        _xLabelCache.Clear();
      }
    }

    /// <summary>
    /// Computes pixelated labels for xAxis with the abort flag, possibly while a drawing pass runs.
    /// Installing the result is deferred to fin: OnFinalize always installs it. If the flag is set
    /// after the computation, a rebuild is requested again. Otherwise OnAbort installs the result
    /// too, unless a ClearXLabelCache since then has requested a rebuild. The need flag is cleared
    /// before the work, so a clear made during the work is not lost.
    /// </summary>
    internal void UpdateXLabelCache(Axis xAxis, bool bForceUpdate, DelayedFinalizer fin, AbortFlag asyncAbort) {
      bForceUpdate |= _xLabelCacheUpdateNeeded;
      _xLabelCacheUpdateNeeded = false;
      if (_showXLabels && _xLabelSource != null && bForceUpdate) {
        XLabelPixelated[] res = _xLabelSource.GetXAxisLabels(xAxis, _theme, asyncAbort);
        fin.OnFinalize += () =>
        {
          SetXLabelCache(res);
        };
        if (asyncAbort.Aborted) {
          _xLabelCacheUpdateNeeded = true;
          return;
        }
        fin.OnAbort += () =>
        {
          if (!_xLabelCacheUpdateNeeded)
            SetXLabelCache(res);
        };
      }
    }
    /// <summary>
    /// Sorting is required by the early exit in DrawXAxis and the binary search in TryFindXLabel.
    /// </summary>
    private void SetXLabelCache(XLabelPixelated[] xLabelsPixelated) {
      lock (this) {
        _xLabelCache.Clear();
        _xLabelCache.AddRange(xLabelsPixelated);
        _xLabelCache.Sort();
      }
    }

    private int GetXLabelHeight(DrawBuffer g)
    {
      // Rounded down to an even pixel count. Example: 15 becomes 14.
      return (g.GetFontHeight(_xAxisLabelsFont.Info, true) / 2) * 2;
    }


    // Найти привязку X под опорным положением
    internal XLabelPixelated TryFindXLabel(int x, int row) {
      if (row < 0) {
        return null;
      }
      lock (this) {
        int i = _xLabelCache.BinarySearch(XLabelPixelated.CreateSearchTemplate(x, row));
        return i < 0 ? null : _xLabelCache[i];
      }
    }
    #endregion
    #region Надписи Y-осей привязанные к пространственным координатам X и Y

    private IYAxesLabelsSource _yAxesLabelSource;
    // Источник привязок осей Y
    public IYAxesLabelsSource YAxesLabelsSource
    {
      get { return _yAxesLabelSource; }
      set
      {
        lock (this) {
          _yAxesLabelSource = value;
        }
      }
    }
    #endregion

    #region Точка внимания

    private bool _sightPointAvailable;
    private bool _showSightPoint;
    private bool _showSightPanel;
    private bool _sightPointIsOrigin = false;
    public bool SightPointAvailable
    {
      get { return _sightPointAvailable; }
      set { _sightPointAvailable = value; }
    }
    public bool ShowSightPoint
    {
      get { return _showSightPoint; }
      set { _showSightPoint = value; }
    }
    public bool ShowSightPanel
    {
      get { return _showSightPanel; }
      set { _showSightPanel = value; }
    }
    public bool SightPointIsOrigin
    {
      get { return _sightPointIsOrigin; }
      // Forced off when the X axis has no zero. When on and the sight point is valid, the X axis
      // ScaleOffset becomes the sight point (for example 12.5). Otherwise it is 0.
      set {
        if (!_xAxis.HasZero)
          value = false;
        _sightPointIsOrigin = value;
        _xAxis.ScaleOffset = _sightPointIsOrigin && Check.Valid(_sightPoint) ? _sightPoint : 0;
      }
    }
    #endregion
    #region Точка внимания

    /// <summary>
    /// Size in pixels of the marks drawn at the sight point. The geometry in DrawGraph and the
    /// Left/Right decision use half of it.
    /// </summary>
    private int _sightPointSize = 7;
    private double _sightPoint = double.NaN;
    private readonly List<SightPointInfo> _sightPointData = new List<SightPointInfo>();

    public int SightPointSize
    {
      get { return _sightPointSize; }
      set { _sightPointSize = value; }
    }
    public double SightPoint
    {
      get { return _sightPoint; }
      // NaN never equals NaN, so assigning NaN over NaN still goes past the first check. The value
      // is stored even when sight points are unavailable, but then neither the scale offset nor
      // the data is updated.
      set
      {
        if (_sightPoint == value)
        {
          return;
        }
        double old_value = _sightPoint;
        _sightPoint = value;
        if (!_sightPointAvailable)
        {
          return;
        }
        _xAxis.ScaleOffset = _sightPointIsOrigin && Check.Valid(_sightPoint) ? _sightPoint : 0;
        _UpdateSightPointData(old_value);
      }
    }
    public bool SightPointDefined
    {
      get { return Check.Valid(_sightPoint); }
    }
    public bool SightPointVisible
    {
      get
      {
        if (!_sightPointAvailable || !_showSightPoint || !Check.Valid(_sightPoint))
        {
          return false;
        }
        // Uses the unsaturated conversion, while DrawGraph uses the saturated one before its own
        // range check.
        double pos = Math.Floor(_xAxis.ValueToScreen(_sightPoint));
        return pos >= 0 && pos < _graphSize.Width;
      }
    }
    public List<SightPointInfo> GetSightPointData()
    {
      // Returns a copy, so callers cannot change the list that DrawGraph indexes.
      return new List<SightPointInfo>(_sightPointData);
    }
    public event EventHandler<SightPointEventArgs> SightPointDataChanged;
    private void OnSightPointDataChanged()
    {
      if (SightPointDataChanged != null)
      {
        SightPointDataChanged(
          this, new SightPointEventArgs(_sightPoint, GetSightPointData())
        );
      }
    }
    /// <summary>
    /// Passes the current position as the old one, so the event fires only if the data itself
    /// changed.
    /// </summary>
    private void _UpdateSightPointData()
    {
      _UpdateSightPointData(_sightPoint);
    }
    /// <summary>
    /// Builds one SightPointInfo per visible graph, with NaN time and value by default. Only the
    /// PlotterY_t and PlotterProb_Y_t plotters are sampled. Each graph's Vector is then set from
    /// the pixel distance between the sample and the sight line. The event fires when the position
    /// moved or any entry changed. With no valid point or no visible graphs the list is emptied.
    /// </summary>
    private void _UpdateSightPointData(double oldPosition)
    {
      bool updateSent = (oldPosition != _sightPoint);
      IList<GraphWrapper> visibleItems = _graphs.VisibleItems;
      if (!SightPointDefined || visibleItems.Count == 0)
      {
        if (_sightPointData.Count != 0)
        {
          _sightPointData.Clear();
          updateSent = true;
        }
        if (updateSent)
        {
          OnSightPointDataChanged();
        }
        return;
      }
      SightPointInfo[] spi = new SightPointInfo[visibleItems.Count];
      for (int i = 0; i < visibleItems.Count; i++)
      {
        spi[i] = new SightPointInfo(
          visibleItems[i].Graph, double.NaN, double.NaN
        );
        if (visibleItems[i].Plotter.PointsCnt == 0)
        {
          continue;
        }
        IDataSourceTable dataTable = null;
        LineStyle lineStyle;
        if (visibleItems[i].Plotter is PlotterY_t) {
          PlotterY_t p = (PlotterY_t)visibleItems[i].Plotter;
          dataTable = p.DataSource;
          lineStyle = p.LineStyle;
        } else if (visibleItems[i].Plotter is PlotterProb_Y_t) {
          PlotterProb_Y_t p = (PlotterProb_Y_t)visibleItems[i].Plotter;
          dataTable = p.DataSource;
          lineStyle = p.LineStyle;
        } else
          continue;
        if (dataTable == null || dataTable.PointsCnt == 0) {
          continue;
        }
        long pointIndex = dataTable.FindPointByX(_sightPoint);
        DataSample[] data = null;
        double dataTime = double.NaN;
        double dataVal = double.NaN;
        // An index of 0 or PointsCnt is treated as outside the data: one sample is read, the first
        // one or the last one after decrementing. A gap marker there leaves the entry at NaN.
        if (pointIndex == 0 || pointIndex == dataTable.PointsCnt) {
          if (pointIndex == dataTable.PointsCnt) {
            --pointIndex;
          }
          if (!dataTable.GetTableData(pointIndex, 1, ref data) || data == null || data.Length != 1 ||
              data[0].IsDiscontinuity)
          {
            continue;
          }
          dataTime = data[0].Time;
          dataVal = data[0].Value;
        } else {
          // Inside the data, the samples at pointIndex - 1 and pointIndex surround the point. A
          // gap marker on one side selects the other sample, and gaps on both sides leave NaN.
          if (!dataTable.GetTableData(pointIndex - 1, 2, ref data) || data == null || data.Length != 2)
          {
            continue;
          }
          double time0 = data[0].Time; double time1 = data[1].Time;
          double val0 = data[0].Value; double val1 = data[1].Value;
          if (data[0].IsDiscontinuity && data[1].IsDiscontinuity) {
            continue;
          } else if (data[0].IsDiscontinuity) {
            dataTime = time1;
            dataVal = val1;
          } else if (data[1].IsDiscontinuity) {
            dataTime = time0;
            dataVal = val0;
          } else if (lineStyle == LineStyle.None) {
            // Without lines, the sample nearer in X is used, and ties go to the left sample.
            if (Math.Abs(time0 - _sightPoint) <= Math.Abs(time1 - _sightPoint)) {
              dataTime = time0;
              dataVal = val0;
            } else {
              dataTime = time1;
              dataVal = val1;
            }
          } else if (lineStyle == LineStyle.Stepwise) {
            // Stepwise lines keep the left value at the sight point's X.
            dataTime = _sightPoint;
            dataVal = val0;
          } else if (
            lineStyle == LineStyle.Linear || 
            lineStyle == LineStyle.LinearDotted || 
            lineStyle == LineStyle.LinearAutoDotted
          ) {
            dataTime = _sightPoint;
            // Linear interpolation. Example: (10, 2) and (20, 6) with the sight point at 15 give
            // 4. Line styles not listed here leave NaN.
            dataVal = val0 + (val1 - val0) * (dataTime - time0) / (time1 - time0);
          }
        }
        spi[i].Time = dataTime;
        spi[i].Value = dataVal;
      }
      int pos_x = (int)Math.Floor(_xAxis.ValueToScreen(_sightPoint));
      int islandSize = _sightPointSize / 2;
      for (int i = 0; i < spi.Length; i++)
      {
        // A sample more than half the mark size in pixels left or right of the line points the
        // mark that way. Otherwise Vector keeps the value set by the SightPointInfo constructor.
        int markPositionX = (int)Math.Floor(_xAxis.ValueToScreen(spi[i].Time));
        if (markPositionX < pos_x - islandSize)
        {
          spi[i].Vector = SightPointVector.Left;
        }
        else if (markPositionX > pos_x + islandSize)
        {
          spi[i].Vector = SightPointVector.Right;
        }
      }
      if (_sightPointData.Count != visibleItems.Count)
      {
        _sightPointData.Clear();
        for (int i = 0; i < visibleItems.Count; i++)
        {
          _sightPointData.Add(spi[i]);
        }
        updateSent = true;
      }
      else
      {
        for (int i = 0; i < visibleItems.Count; i++)
        {
          if (!_sightPointData[i].Equals(spi[i]))
          {
            _sightPointData[i] = spi[i];
            updateSent = true;
          }
        }
      }
      if (updateSent)
      {
        OnSightPointDataChanged();
      }
    }

    #endregion

    #region Маркеры

    private bool _showMarkers = true;
    public bool ShowMarkers {
      get { return _showMarkers; }
      set { _showMarkers = value; }
    }
    /// <summary>
    /// Finds the first marker whose X and Y equal the sample exactly and removes it. The loop
    /// returns right after Remove, so the enumeration does not continue over the changed list. -1
    /// is passed to MarkerPosInfo.
    /// </summary>
    public bool RemoveMarker(GraphWrapper graph, PointD sample, out MarkerPosInfo removedMarker) {
      removedMarker = null;
      foreach (Marker.Marker marker in graph.Graph.Markers) {
        if (marker.X == sample.X && marker.Y == sample.Y) {
          graph.Graph.Markers.Remove(marker);
          removedMarker = new MarkerPosInfo(marker, graph, -1);
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Hit-tests through FindMarker, then removes the marker from the graph that owns it.
    /// </summary>
    public bool RemoveMarker(DrawBuffer g, Point location, out MarkerPosInfo removedMarker) {
      removedMarker = null;
      MarkerViewInfo markerViewInfo;
      Marker.Marker marker = FindMarker(g, location, out markerViewInfo);
      if (marker == null) {
        return false;
      }
      removedMarker = new MarkerPosInfo(marker, markerViewInfo.GraphWrapper, -1);
      markerViewInfo.GraphWrapper.Graph.Markers.Remove(marker);
      return true;
    }
    /// <summary>
    /// Checks graphs in reverse draw order and markers in reverse, so the topmost marker wins. Only
    /// the marker's text rectangle counts as a hit.
    /// </summary>
    public Marker.Marker FindMarker(DrawBuffer g, Point location, out MarkerViewInfo markerViewInfo) {
      markerViewInfo = new MarkerViewInfo(
        null/*graphWrapper*/,
        new Point(0, 0)/*markerPoint*/,
        new Point(0, 0)/*textPoint*/,
        new Rectangle(0, 0, 0, 0)/*textRect*/
      );
      List<GraphWrapper> graphs = this._graphs.GetByDrawOrder();
      // The "i --> 0" loop decrements after comparing, so it visits Count - 1 down to 0.
      for (int i = graphs.Count; i --> 0; ) {
        GraphWrapper graphWrapper = graphs[i];
        for (int j = graphWrapper.Graph.Markers.Count; j --> 0; ) {
          Marker.Marker marker = graphWrapper.Graph.Markers[j];
          // проверяется только попадание в область текста маркера
          if (!marker.GetMarkerViewInfo(g, graphWrapper, _xAxis, out markerViewInfo) ||
              !markerViewInfo.TextRect.Contains(location))
            continue;
          markerViewInfo.GraphWrapper = graphWrapper;
          return marker;
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the first marker in the connected graph whose coordinates equal the stored position
    /// exactly, or null.
    /// </summary>
    public Marker.Marker FindMarker(MarkerPosInfo markerInfo) {
      foreach (Marker.Marker marker in markerInfo.ConnectedGraph.Graph.Markers) {
        if (marker.X == markerInfo.Position.X && marker.Y == markerInfo.Position.Y) {
          return marker;
        }
      }
      return null;
    }
    #endregion

    #region Смещение и масштабирование по оси Х

    /// <summary>
    /// Raised only after ScrollByX has actually moved the view.
    /// </summary>
    public event EventHandler XAxisScroll;
    /// <summary>
    /// The delta is clamped so that the data extent, widened by the border on each side, cannot
    /// leave the window. Example: width 500, border 10 and data at pixels 0..800 give the range
    /// -10..810. A delta of 400 becomes min(400, 310) = 310, and a delta of -50 becomes -10. NaN,
    /// zero or a clamped zero delta does nothing.
    /// </summary>
    public void ScrollByX(double screenDeltaX) {
      if (screenDeltaX == 0) {
        return;
      }
      if (!Check.Valid(screenDeltaX)) {
        return;
      }
      RectD dataRect = GetWorldViewRect();
      if (dataRect == null || dataRect.Width == 0) {
        return;
      }
      dataRect.Inflate(_graphBound.Width, 0);
      screenDeltaX = Math.Min(screenDeltaX,
        Math.Max(0, dataRect.Right - _graphSize.Width)
      );
      screenDeltaX = Math.Max(screenDeltaX,
        Math.Min(0, dataRect.Left)
      );
      if (screenDeltaX == 0) {
        return;
      }
      _xAxis.ScrollView(screenDeltaX);
      if (XAxisScroll != null) {
        XAxisScroll(this, EventArgs.Empty);
      }
    }

    // Задать горизонтальную координату по центру рамки рисования
    public void SetScreenCenterX(double centerX)
    {
      if (!Check.Valid(centerX))
        return;
      // The difference between centerX's current pixel and the middle of the window. Example:
      // width 600 with centerX at pixel 450 gives 150.
      double delta = -((double)_graphSize.Width / 2 - _xAxis.ValueToScreen(centerX));
      if (delta != 0)
      {
        ScrollByX(delta);
      }
    }
    // Задать вертикальную координату по центру рамки рисования
    public void SetScreenCenterY(double centerY)
    {
      // centerY is a screen row, not a value. Every visible Y axis scrolls by its distance from
      // the middle. Example: height 400 with centerY 250 gives 50.
      if (!Check.Valid(centerY))
        return;
      double delta = centerY - _graphSize.Height / 2.0;
      if (delta != 0) {
        foreach (Axis axis in _axes.VisibleItems) {
          axis.ScrollView(delta);
        }
      }
    }

    /// <summary>
    /// Fits the X and Y axes to all data. The rectangle holds X in world values and Y in pixels,
    /// which is what FitToWindowY expects.
    /// </summary>
    public void FitToWindow()
    {
      RectD worldDataRange = _GetWorldDataRange();
      if (worldDataRange == null || !Check.Valid(worldDataRange.Width))
        return;
      FitToWindow(worldDataRange);
    }

    /// <summary>
    /// Converts the X pixels to values and keeps the Y pixels, matching the mixed units used by
    /// FitToWindow(RectD).
    /// </summary>
    public void FitToWindow(Rectangle view_rect)
    {
      RectD data_rect = new RectD(
        _xAxis.ScreenToValue(view_rect.Left), _xAxis.ScreenToValue(view_rect.Right),
        view_rect.Bottom, view_rect.Top
      );
      FitToWindow(data_rect);
    }

    public void FitToWindow(RectD data_rect)
    {
      FitToWindowX(data_rect);
      FitToWindowY(data_rect);
    }

    /// <summary>
    /// Maps data Left..Right onto the window minus the border on both sides. Example: width 500
    /// with border 10 maps to pixels 10..490. null uses the full data extent.
    /// </summary>
    public void FitToWindowX(RectD data_rect)
    {
      if (_graphSize.Width == 0)
        return;
      if (data_rect == null) {
        data_rect = _GetWorldDataRange();
      }
      if (data_rect == null)
        return;
      Rectangle presentationRect = new Rectangle(
        0, 0,
        _graphSize.Width, _graphSize.Height
      );
      presentationRect.Inflate(-_graphBound.Width, 0);
      _xAxis.SetView(
        data_rect.Left, data_rect.Right,
        presentationRect.Left, presentationRect.Right
      );
    }
    /// <summary>
    /// view_rect holds Y in pixels. Each visible axis converts those rows to values with its
    /// current mapping, then stretches them to fill the height minus the borders. It does nothing
    /// when the borders leave no height or the rectangle has no valid height.
    /// </summary>
    public void FitToWindowY(RectD view_rect)
    {
      Rectangle presentationRect = new Rectangle(
        0, 0,
        _graphSize.Width, _graphSize.Height
      );
      presentationRect.Inflate(0, -_graphBound.Height);
      if (presentationRect.Height <= 0)
        return;
      RectD wvRect = view_rect ?? GetWorldViewRect();
      if (wvRect == null || !Check.Valid(wvRect.Height) || wvRect.Height == 0 )
        return;
      foreach (Axis yAxis in _axes.VisibleItems) {
        double vl = yAxis.ScreenToValue(wvRect.Bottom);
        double vr = yAxis.ScreenToValue(wvRect.Top);
        yAxis.SetView(vr, vl, presentationRect.Bottom, presentationRect.Top);
      }
    }

    /// <summary>
    /// Unlike the overload above, view_rect holds Y values, and axis_index counts all axes, visible
    /// or not. A negative index means every axis, and null uses each axis's own Range. Values map
    /// from row height - border to row border. Invalid ranges become -10..10, and an empty range is
    /// widened by 10 each way. Example: 5..5 becomes -5..15.
    /// </summary>
    public void FitToWindowY(RectD view_rect, int axis_index) {
      List<Axis> axes = _axes.Items;
      if (axis_index >= axes.Count)
        return;
      int bound = _graphBound.Height;
      int top = _graphSize.Height - _graphBound.Height;
      // Работать только с одной или со всеми осями
      int startIndex = axis_index;
      int endIndex = axis_index + 1;
      if (axis_index < 0) {
        startIndex = 0;
        endIndex = axes.Count;
      }
      RectD wvRect = view_rect;
      for (int i = startIndex; i < endIndex; i++) {
        Axis axis = axes[i];
        if (view_rect == null) {
          RangeD axisRange = axis.Range;
          if (axisRange == null)
            continue;
          wvRect = new RectD(0, 0, axisRange.Min, axisRange.Max);
        }
        double vl = wvRect.Bottom;
        double vr = wvRect.Top;
        if (!Check.Valid(vr - vl)) {  // данные не заданы - диапазон по умолчанию
          vl = -10;
          vr = 10;
        } else if (vr == vl) {
          vl -= 10;
          vr += 10;
        }
        axis.SetView(vl, vr, top, bound);
      }
    }

    public void ApplyXZoom(double multX) {
      // Zooms around the middle of the window.
      ApplyXZoom(multX, _graphSize.Width / 2);
    }

    // Масштабирование относительно заданной экранной позиции по X
    public void ApplyXZoom(double multX, int zoom_centerX)
    {
      RectD dataWorldRect = _GetWorldDataRange();
      if (dataWorldRect == null)
        return;
      Rectangle presentationRect = new Rectangle(
        0, 0,
        _graphSize.Width, _graphSize.Height
      );
      presentationRect.Inflate(-_graphBound.Width, 0);

      // Прижать позицию х к ближайшей риске
      double av = zoom_centerX;
      double xStick;
      // The zoom center snaps to the pixel of a nearby scale tick when FindScaleTickValueAt finds
      // one, so ticks keep their screen position.
      if (_xAxis.FindScaleTickValueAt(
            _xAxis.ScreenToValue(av), 2, out xStick)
      ) {
        av = (int)Math.Floor(_xAxis.ValueToScreenSaturated(xStick));
      }
      _xAxis.ZoomView(multX, av);

      // Центрировать по доступным данным
      double minX = _xAxis.ValueToScreen(dataWorldRect.Left);
      double maxX = _xAxis.ValueToScreen(dataWorldRect.Right);
      // Data narrower than the usable width is fitted. Otherwise a gap on the left, or failing
      // that on the right, is scrolled away so the data meets the border.
      if (maxX - minX < presentationRect.Width) {
        FitToWindowX(dataWorldRect);
      } else {
        if (minX > presentationRect.Left) {
          _xAxis.ScrollView(minX - presentationRect.Left);
        } else if (maxX < presentationRect.Right) {
          _xAxis.ScrollView(maxX - presentationRect.Right);
        }
      }
    }

    // Работать только для видимых осей координат
    public void SplitYAxes()
    {
      IList<Axis> axes = _axes.VisibleItems;
      if (axes.Count == 0)
        return;
      if (axes.Count == 1)
      {
        FitToWindowY(null);
        return;
      }
      int bound = _graphBound.Height;
      int visibleHeight = _graphSize.Height - bound * 2;
      int hDelta = 5;
      int realHeight = (visibleHeight - hDelta * axes.Count) / (axes.Count - 1);
      realHeight = Math.Min(realHeight, bound/2);
      if (realHeight < 0)
        return;
      hDelta = (visibleHeight - realHeight * (axes.Count - 1)) / axes.Count;
      double hFill = (double)(visibleHeight - hDelta * axes.Count) / (axes.Count - 1);
      for (int i = 0; i < axes.Count; i++) {
        Axis axis = axes[i];
        if (axis.Range == null) {
          continue;
        }
        int getVisibleTopResult;
        int getVisibleBottomResult;
        if (i == axes.Count - 1) {
          getVisibleBottomResult = _graphSize.Height - bound;
          getVisibleTopResult = getVisibleBottomResult - (hDelta - 1);
        } else {
          getVisibleTopResult = bound + hDelta * i + (int)Math.Round(hFill * i);
          getVisibleBottomResult = getVisibleTopResult + (hDelta - 1);
        }
        axis.SetView(axis.Range.Min, axis.Range.Max, getVisibleBottomResult, getVisibleTopResult);
      }
    }
    #endregion

    #region Themes

    private Theme _theme;
    public Theme Theme
    {
      get { return _theme; }
      // null throws. Any other theme resolves every element again and restyles the axes, graphs,
      // header and drawing objects.
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException();
        }
        _theme = value;
        _InitThemeElementsReferences();
      }
    }

    private ThemeBrush _graphBackBrush;
    public BrushDescr GraphBackBrush
    {
      get { return _graphBackBrush.Info; }
    }
    public PenDescr GraphBackBrushToPen
    {
      get { return _graphBackBrushToPen.GetPen(_graphBackBrush.Info); }
    }


    private ThemeBrush _graphGridBrush;
    // Кэш пера перекрестий сетки, чтобы не создавать его при каждой перерисовке
    private int _graphGridCrossCachedSize = 0;
    private Color _graphGridCrossCachedColor = Color.Empty;
    private PenDescr _graphGridCrossPenDescr = null;

    private ThemePen _selectionForePen;
    private ThemeBrush _selectionBackBrush;
    private ThemeBrush _xAxisBackBrush;
    private ThemeBrush _xAxisNameBrush;
    private ThemeFont _xAxisNameFont;
    internal ThemeFont _xAxisScaleMajorFont;
    private ThemeFont _xAxisScaleMinorFont;
    private ThemeBrush _yAxisBackBrushActive;
    internal ThemeBrush _yAxisBackBrushInactive;
    private ThemeFont _yAxisNameFont;
    private ThemeFont _yAxisScaleFont;
    private ThemePen _yAxisScalePen;
    private ThemeBrush _yAxisGroupBrush;
    internal ThemePen _debugParamsPen;
    private ThemeBrush _xAxisScaleMajorBrush;
    private ThemeBrush _xAxisScaleMinorBrush;
    private ThemePen _xAxisScalePen;
    private ThemeFont _xAxisLabelsFont;
    private ThemePen _sightPointPen;
    private readonly PenDescrModif _xAxisScalePenDotted = PenDescrModif.CreateDotterModif();
    /// <summary>
    /// One StringFormat is shared by every draw method. Alignment is set right before each
    /// DrawString, so any new text drawing must set it as well.
    /// </summary>
    private readonly StringFormat _format = new StringFormat(StringFormatFlags.NoWrap);
    /// <summary>
    /// Static and shared by all instances. They are created once in _InitializeLocalizations under
    /// a lock.
    /// </summary>
    static LocalizSentence localiz_DefXAxis_Text;
    static LocalizSentence localiz_DefXAxis_Units;

    /// <summary>
    /// Looks up each theme element by its ID in _theme and keeps the result for drawing. It then
    /// pushes the theme to the Y axes, graphs, X axis, header and every drawing-object layer. The
    /// null checks let the first constructor call it before _xAxis and _header exist.
    /// </summary>
    private void _InitThemeElementsReferences()
    {
      _graphBackBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.GraphBackBrushID);
      _graphGridBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.GraphGridBrushID);
      _selectionForePen = _theme.FindElementByID<ThemePen>(GraphControlTheme.SelectionForePenID);
      _selectionBackBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.SelectionBackBrushID);
      _xAxisNameFont = _theme.FindElementByID<ThemeFont>(GraphControlTheme.XAxisNameFontID);
      _xAxisNameBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.XAxisNameBrushID);
      _xAxisBackBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.XAxisBackBrushID);
      _xAxisScaleMajorFont = _theme.FindElementByID<ThemeFont>(GraphControlTheme.XAxisScaleMajorFontID);
      _xAxisScaleMinorFont = _theme.FindElementByID<ThemeFont>(GraphControlTheme.XAxisScaleMinorFontID);
      _xAxisScaleMajorBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.XAxisScaleMajorBrushID);
      _xAxisScaleMinorBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.XAxisScaleMinorBrushID);
      _xAxisScalePen = _theme.FindElementByID<ThemePen>(GraphControlTheme.XAxisScalePenID);
      _xAxisLabelsFont = _theme.FindElementByID<ThemeFont>(GraphControlTheme.XAxisLabelsFontID);
      _sightPointPen = _theme.FindElementByID<ThemePen>(GraphControlTheme.SightPointActivePenID);
      _yAxisNameFont = _theme.FindElementByID<ThemeFont>(GraphControlTheme.YAxisNameFontID);
      _yAxisBackBrushActive = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.YAxisBackBrushActiveID);
      _yAxisBackBrushInactive = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.YAxisBackBrushInactiveID);
      _yAxisScaleFont = _theme.FindElementByID<ThemeFont>(GraphControlTheme.YAxisScaleFontID);
      _yAxisScalePen = _theme.FindElementByID<ThemePen>(GraphControlTheme.YAxisScalePenID);
      _yAxisGroupBrush = _theme.FindElementByID<ThemeBrush>(GraphControlTheme.YAxisGroupBrushID);
      _debugParamsPen = _theme.FindElementByID<ThemePen>(GraphControlTheme.XAxisLabelsForePenID+"1");
      foreach (Axis axis in _axes)
      {
        axis.UpdateStyleFromTheme(_theme);
      }
      foreach (GraphWrapper gw in _graphs)
      {
        gw.UpdateStyleFromTheme(_theme);
      }
      if (_xAxis != null)
      {
        _xAxis.UpdateStyleFromTheme(_theme);
      }
      if (_header != null)
      {
        _header.UpdateStyleFromTheme(_theme);
      }
      foreach (SortedList<int, IDrawingObject> drObjGrp in AdditionalDrawingObjects) {
        foreach (IDrawingObject value in drObjGrp.Values) {
          value.UpdateStyleFromTheme(_theme);
        }
      }
    }

    #endregion

    #region Localizations

    /// <summary>
    /// The lock on LocalizationMan.Inst makes concurrent constructions create the default X axis
    /// sentences only once. The default units reuse the shared seconds sentence.
    /// </summary>
    private static void _InitializeLocalizations() {
      GraphControlLocalization.InitializeLocalizations();
      lock (LocalizationMan.Inst) {
        if (localiz_DefXAxis_Text == null) {
          localiz_DefXAxis_Text = new LocalizSentence("en", "Time",
            "ru", "Время",
            "de", "Zeit"
          );
        }
        if (localiz_DefXAxis_Units == null) {
          localiz_DefXAxis_Units = GraphControlLocalization.localiz_TimeAxisUnits_Seconds;
        }
      }
    }

    /// <summary>
    /// Applies only while the X axis has not been replaced through the setter. The first call
    /// creates an AxisTime and sets its name. Later calls, from culture changes or the clone
    /// constructor, set both name and units in the current language.
    /// </summary>
    private void _ApplyResources() {
      if (!_xAxisChanged) {
        if (_xAxis == null) {
          _xAxis = new AxisTime();
          _xAxis.Name = localiz_DefXAxis_Text.GetTranslation();
        } else {
          _xAxis.Name = localiz_DefXAxis_Text.GetTranslation();
          _xAxis.Units = localiz_DefXAxis_Units.GetTranslation();
        }
      }
    }

    private void LocalizableResources_OnCultureChanged() {
      _ApplyResources();
    }

    #endregion
  }
}
