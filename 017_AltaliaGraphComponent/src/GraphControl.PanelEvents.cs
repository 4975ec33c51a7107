/*
 * Handles mouse, resize and menu events for the Y-axis strip, the plot panel and the X-axis strip,
 * and turns pointer gestures into zooming, scrolling, marker, sight-point and measuring-tool
 * changes. The handlers share fields: _LButton and _RButton record which button started a gesture,
 * _mouseDown is the drag anchor, _mouseDrag turns true once the pointer has moved far enough, and
 * _selection holds the rubber-band rectangle. A gesture runs as MouseDown (set flags, capture the
 * panel), then MouseMove (drag, selection or hover tooltip), then MouseUp (commit, release
 * capture). The MouseCaptureChanged handlers clear the flags and the selection when capture ends.
 */
using Altalia.Common;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Axes.MeasTools;
using Altalia.GraphComponent.Graph.Axes.XLabels;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.Menu;
using Altalia.Signals;
using Altalia.Themes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Altalia.GraphComponent {
public partial class GraphControl : UserControl {

  /// <summary>
  /// Acts only while the panel still holds capture and the button is released inside it. A vertical
  /// travel of more than 3 pixels counts as a drag and zooms the active graph's axis to it. A
  /// shorter right click opens the Y menu instead.
  /// </summary>
  private void _yAxesPanel_MouseUp(object sender, MouseEventArgs e) {
    if (_yAxesPanel.Capture) {
      if (_yAxesPanel.ClientRectangle.Contains(e.Location)) {
        if (Math.Abs(e.Location.Y - _mouseDown.Y) > 3) {
          Axis axis = _impl.Graphs.ActiveItem != null ? _impl.Graphs.ActiveItem.Axis : null;
          if (_RButton && axis != null) {
            // Screen Y grows downward, so the selection's Bottom is passed before its Top. The X
            // components stay zero because only the axis with this index is refitted.
            RectD selection = new RectD(0,0, axis.ScreenToValue(_selection.Bottom),
                                            axis.ScreenToValue(_selection.Top));
            FitToWindowY(selection, axis.Index);
          }
        } else if ((e.Button & MouseButtons.Right) != 0) {
          _yMenu.Show(_yAxesPanel.PointToScreen(e.Location));
        }
      }
      // Releasing capture raises _yAxesPanel_MouseCaptureChanged, which clears the selection and
      // redraws.
      _yAxesPanel.Capture = false;
    }
    // The flags are reset even when capture was already lost, so no stale button state carries
    // into the next gesture.
    _RButton = false;
    _LButton = false;
  }

  private void _yAxesPanel_MouseCaptureChanged(object sender, EventArgs e) {
    // The vertical-resize cursor shows only during a left-button capture.
    _yAxesPanel.Cursor = _LButton && _yAxesPanel.Capture ? Cursors.SizeNS : Cursors.Default;
    if (!_yAxesPanel.Capture) {
      _LButton = false;
      _RButton = false;
      // Redraws only if a selection was visible, so a plain capture release costs no repaint.
      if (!_selection.IsEmpty) {
        _selection = Rectangle.Empty;
        RedrawWithoutDataUpdate();
      }
    }
  }

  private void _yAxesPanel_Resize(object sender, EventArgs e) {
    _yAxesScroll.UpdateState();
    base.Invalidate(false);
  }

  private void _yAxesPanel_MouseDoubleClick(object sender, MouseEventArgs e) {
    // A double click above the plot panel's height fits the active graph's axis, and only for the
    // left button. Below that height, every axis is fitted by passing index -1, which is the same
    // call the Fit All menu item makes.
    if (e.Y<_graphPanel.Height) {
      Axis axis = _impl.Graphs.ActiveItem != null ? _impl.Graphs.ActiveItem.Axis : null;
      if (e.Button == MouseButtons.Left && axis != null) {
        FitToWindowY(null, axis.Index);
        return;
      }
    } else FitToWindowY(null, -1);
  }

  private void _yAxesMenu_FitYAxis_Click(object sender, EventArgs e) {
    Axis axis = _impl.Graphs.ActiveItem != null ? _impl.Graphs.ActiveItem.Axis : null;
    if (axis != null) FitToWindowY(null, axis.Index);
  }

  private void _yAxesMenu_FitToScreen_Click(object sender, EventArgs e) {
    FitToWindowY();
  }

  private void _yAxesMenu_FitAllYAxes_Click(object sender, EventArgs e) {
    FitToWindowY(null, -1);
  }

  /// <summary>
  /// Does nothing when there is no active graph to align to.
  /// </summary>
  private void _yAxesMenu_AlignYAxes_Click(object sender, EventArgs e) {
    Axis axis = _impl.Graphs.ActiveItem != null ? _impl.Graphs.ActiveItem.Axis : null;
    if(axis!=null)
      AlignSameUnitsAxesTo(axis.Index);
  }

  private void _yAxesMenu_AlignYAxesToGrid_Click(object sender, EventArgs e) {
    AlignAxesToGrid();
  }

  private void _yAxesMenu_SplitAllAxes_Click(object sender, EventArgs e) {
    SplitYAxes();
  }

  /// <summary>
  /// Returns early on cancel or when the colour is unchanged, so GraphColorChanged fires only for a
  /// real change, followed by a redraw.
  /// </summary>
  private void _ShowColorPicker(GraphWrapper graph) {
    _colorDialog.Color = graph.Color;

    if (_colorDialog.ShowDialog(Parent) != DialogResult.OK) return;

    if (graph.Color == _colorDialog.Color) return;

    graph.Color = _colorDialog.Color;
    if (GraphColorChanged!=null)
      GraphColorChanged(this, new GraphChangedEventArgs(graph.Graph, graph.Index));
    RedrawWithoutDataUpdate();
  }

  /// <summary>
  /// A single visible graph goes straight to the colour dialog. With several, a context menu lists
  /// each graph's name in its own colour on the graph background, and picking one opens the dialog
  /// for that graph.
  /// </summary>
  private void _ShowColorPicker(Axis axis, Point mouseLocation) {
    List<GraphWrapper> graphs = axis.VisibleGraphs;
    if (graphs.Count == 1) { _ShowColorPicker(graphs[0]); return; }
    // _contextMenu is shared, so earlier items are removed before the new ones are appended.
    MenuBuilder.DestroyMenu(_contextMenu, false);
    List<MenuBuilder.ItemInfo> menuItems = new List<MenuBuilder.ItemInfo>(graphs.Count);
    foreach(GraphWrapper graph in graphs) {
      MenuBuilder.ItemInfo itemInfo = new MenuBuilder.ItemInfo(graph, graph.Graph.ToString(),
                                                               "", false);
      itemInfo.BackColor = _impl.GraphBackBrush.Color;
      itemInfo.ForeColor = graph.Color;
      menuItems.Add(itemInfo);
    }
    MenuBuilder mb = new MenuBuilder(menuItems, true);
    mb.OnItemStateChanged+=_contextMenu_OnItemStateChanged;
    mb.AppendMenuItemsTo(_contextMenu);
    _contextMenu.Show(_yAxesPanel.PointToScreen(mouseLocation));
  }

  /// <summary>
  /// Items without a tag are ignored. The menu is closed first, and the dialog is handed to
  /// _asyncDispatcher.CallAsync rather than opened inside the menu callback.
  /// </summary>
  private void _contextMenu_OnItemStateChanged(MenuBuilder.ItemInfo itemInfo) {
    if (itemInfo.Tag==null) return;
    _contextMenu.Close();
    GraphWrapper gw = itemInfo.Tag as GraphWrapper;
    if (gw!=null)
      _asyncDispatcher.CallAsync(delegate { _ShowColorPicker(gw); }, true);
  }

  /// <summary>
  /// Visible axes sit side by side, each axisWidth pixels wide, and are offset by the scroll
  /// position. For example, width 40, scroll 60 and x 30 give (30+60)/40 = 2, the third visible
  /// axis. Returns false outside the panel or past the last axis.
  /// </summary>
  private bool TryFindYAxis(int x, out Axis axis) {
    axis = null;
    if (x < 0 || x >= _yAxesPanel.Width) return false;
    List<Axis> axes = _impl.Axes.VisibleItems;
    if (axes.Count == 0) return false;
    int axisWidth = _impl.GetYAxisWidth(_yAxesPanel.DrawBuffer,_yAxesPanel.Width);
    int index = (x+_yAxesScroll.Value)/axisWidth;
    if (index < 0 || index >= axes.Count) return false;
    axis = axes[index];
    return true;
  }

  private void InitializeYAxesScroll() {
    _yAxesScroll.AttachTo(_impl, _yHeadPanel, _yAxesPanel);
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool ShowScrollers {
    // The getter reads only the Y scroller, but the setter shows or hides both scrollers together
    // and then redoes the layout.
    get { return _yAxesScroll.Visible; }
    set {
      _xAxisScroll.Visible = _yAxesScroll.Visible = value;
      UpdateLayout();
    }
  }

          #region Start of "GraphPanel part"

  #region public

  /// <summary>
  /// These events let a host take over plot-panel mouse handling. Each one passes a bool by ref
  /// that the host sets to claim the event.
  /// </summary>
  public event OnGraphPanelMouseEvent GraphPanelMouseDown;
  public event OnGraphPanelMouseEvent GraphPanelMouseMove;
  public event OnGraphPanelMouseEvent GraphPanelMouseUp;

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public GraphGrid Grid {
    get { return _impl.Grid; }
  }

  #endregion public

  #region private

  private void _GraphPanel_Resize(object sender, EventArgs e) {
    // A zero width or height is skipped, so the view area is never resized to an empty size.
    if (_graphPanel.ClientSize.Width == 0 || _graphPanel.ClientSize.Height == 0) return;
    _impl.ViewAreaResize(_graphPanel.ClientSize);
    _UpdateDataOnViewAreaChange();
  }

  /// <summary>
  /// The external handler runs first. If it sets captured, the panel is captured on its behalf, and
  /// built-in handling is bypassed until MouseUp. The left button takes precedence over the right.
  /// </summary>
  private void _GraphPanel_MouseDown(object sender, MouseEventArgs e) {
    _ExternalMouseEventHandler = false;
    _splitContainer.Focus();

    if (GraphPanelMouseDown!=null) {
      bool captured = false;
      GraphPanelMouseDown(e, ref captured);
      if (captured) {
        _ExternalMouseEventHandler = true;
        _graphPanel.Capture = true;
        return;
      }
    }

    if ((e.Button & MouseButtons.Left) == MouseButtons.Left) {
      _LButton = true;
      _graphPanel.Capture = true;
      _mouseDown = e.Location;
    } else if ((e.Button & MouseButtons.Right) == MouseButtons.Right) {
      _RButton = true;
      _graphPanel.Capture = true;
      _mouseDown = e.Location;
    }
  }

  private void _GraphPanel_MouseMove(object sender, MouseEventArgs e) {
    // A repeated location is ignored. _UpdateMarkerToolTip sets X to -1 to force this handler to
    // run again.
    if (_lastMouseLocation == e.Location) return;
    _lastMouseLocation = e.Location;

    if (GraphPanelMouseMove!=null) {
      bool handled = false;
      GraphPanelMouseMove(e, ref handled);
      if (handled || _ExternalMouseEventHandler)
        return;
    }

    // A drag starts once the pointer moves more than 5 pixels from the press point. It starts at
    // once if the hover pass left a measuring tool or the sight line under the pointer. It stays
    // true until capture is released.
    if (!_mouseDrag && _graphPanel.Capture)
      _mouseDrag = ( _xMeasTool!=null || _mouseHoverSight || Math.Abs(e.Location.X - _mouseDown.X) > 5
                     || Math.Abs(e.Location.Y - _mouseDown.Y) > 5 );

    // Invalidates the dot drawn at the previous data point before a new point is looked up.
    _InvalidateMarkerArea(_toolTipMarkerPoint);
    _toolTipMarkerPoint = new Point(-1,-1);

    Cursor newCursor = Cursors.Default;
    string toolTip = null;
    _selection = Rectangle.Empty;

    // Hover pass, without capture. A marker under the pointer wins (hand cursor), then the nearest
    // data point (tooltip), then the sight line within 3 pixels, then a measuring-tool cursor.
    // Each later check runs only if the earlier ones found nothing.
    if (!_graphPanel.Capture) {
      _mouseHoverMarker = _impl.FindMarker(_graphPanel.DrawBuffer, e.Location, out _markerInfo);
      if (_mouseHoverMarker!=null)
        newCursor = Cursors.Hand;

      if (_mouseHoverMarker==null && _FindNearestMarker(e.Location)) {
        // Discontinuity points get no tooltip or dot.
        if (Altalia.Common.PointD.IsDiscontinuity(_markerPos.Position)) {
          _markerPos = null;
        } else {
          toolTip = _markerPos.Text;
          // Pixel position comes from the shared X axis and the graph's own Y axis, floored to
          // whole pixels.
          _toolTipMarkerPoint.X = (int)Math.Floor(_impl.XAxis.ValueToScreen(_markerPos.Position.X));
          _toolTipMarkerPoint.Y = (int)Math.Floor(_markerPos.ConnectedGraph.Axis.ValueToScreen(_markerPos.Position.Y));
          _InvalidateMarkerArea(_toolTipMarkerPoint);
        }
      } else if (_markerPos!=null) {
        // CursorRemoved fires once when the pointer leaves a previously found data point.
        if (CursorRemoved!=null) CursorRemoved();
        _markerPos = null;
      }

      _mouseHoverSight = false;
      if (_mouseHoverMarker==null && _markerPos==null && _impl.SightPointAvailable && _impl.ShowSightPoint) {
        double x = _impl.XAxis.ValueToScreen(_impl.SightPoint);
        _mouseHoverSight = _impl.SightPointDefined && Math.Abs(e.X - x) < 3;
        if (_mouseHoverSight) {
          toolTip = _impl.XAxis.Name + "=" + _impl.XAxis.FormatValue(_impl.SightPoint);
          newCursor = Cursors.VSplit;
        }
      }

      _xMeasTool = null;
      _xMeasToolCursor = Double.NaN;
      // Picks, among non-collapsed tools, the cursor value closest to the pointer's axis value.
      // For val 10 with hits at 9 and 10.5, 10.5 wins (0.5 < 1). If that tool is disabled, the
      // tool is dropped but the cursor value is kept, so the tooltip still shows without the split
      // cursor.
      if (_mouseHoverMarker==null && !_mouseHoverSight && _markerPos==null) {
        double val = _impl.XAxis.ScreenToValue(e.X);
        IList<AxisMeasureTool> measTools = _impl.XAxis.MeasTools;
        for (int i=0; i<measTools.Count;++i) {
          double cursor;
          if (measTools[i].Collapsed!=true && measTools[i].FindCursorAt(val, 2, out cursor) ) {
            if (Double.IsNaN(_xMeasToolCursor)
            || Math.Abs(_xMeasToolCursor - val) > Math.Abs(cursor - val)){
              _xMeasTool = measTools[i];
              _xMeasToolCursor = cursor;
            }
          }
        }
        if (_xMeasTool!=null && !_xMeasTool.Enabled) _xMeasTool = null;
        if (!Double.IsNaN(_xMeasToolCursor)) {
          toolTip = _impl.XAxis.Name + "=" + _impl.XAxis.FormatValue(_xMeasToolCursor);
          if (_xMeasTool!=null)
            newCursor = Cursors.VSplit;
        }
      }
    } else if (_mouseDrag && _LButton) {
      if (_mouseHoverMarker!=null) {
        AnchorXY anchor;
        if (_GetDraggedMarkerAnchor(e.Location, _mouseDown, out anchor)
          && _mouseHoverMarker.Anchor!=anchor
        )
        {
          // The text rectangle is copied before the anchor changes. _mouseDown is then shifted by
          // how far the label moved, so the next anchor decision measures from the label's new
          // place.
          Rectangle presText = _markerInfo.TextRect;
          _mouseHoverMarker.Anchor = anchor;
          _mouseDown.X += (_markerInfo.TextRect.X - presText.X);
          _mouseDown.Y += (_markerInfo.TextRect.Y - presText.Y);
          RedrawWithoutDataUpdate();
        }
      } else if (_mouseHoverSight) {
        // The value is rounded to the axis precision, then snapped to a scale tick if one lies
        // within tolerance 2.
        double value = _impl.XAxis.ScreenToValue(e.X);
        value = Math.Round(value, _impl.XAxis.PrecisionDecimals);
        double tickPos;
        if (_impl.XAxis.FindScaleTickValueAt(value, 2, out tickPos))
          value = tickPos;
        SightPoint = value;

        toolTip = _impl.XAxis.Name + "=" + _impl.XAxis.FormatValue(value);
        newCursor = Cursors.VSplit;
      } else if (_xMeasTool!=null) {
        // BeginDrag is called once, on the first move of the drag.
        if (!_xMeasTool.DragMode)
          _xMeasTool.BeginDrag(_xMeasToolCursor);
        double value = _impl.XAxis.ScreenToValue(e.X);
        // MoveDragTo may adjust the value through the ref argument, and the tooltip shows the
        // adjusted value.
        _xMeasTool.MoveDragTo(ref value);
        RedrawWithoutDataUpdate();
        toolTip = _impl.XAxis.Name + "=" + _impl.XAxis.FormatValue(value);
        newCursor = Cursors.VSplit;
      } else {
        // Pans by press minus current position, so dragging 10 pixels right scrolls by -10.
        // Resetting _mouseDown makes each move scroll only by the new delta.
        ScrollByX(_mouseDown.X - e.Location.X);
        ScrollByY(_mouseDown.Y - e.Location.Y);
        _mouseDown = e.Location;
      }
    } else if (_mouseDrag && _RButton) {
      if (_graphPanel.ClientRectangle.Contains(e.Location)) {
        // The rectangle's corner is the smaller of the two coordinates on each axis, so dragging
        // up or left works too. Returning early leaves the tooltip and cursor unchanged during the
        // selection.
        _selection = new Rectangle(Math.Min(e.X, _mouseDown.X),
                                   Math.Min(e.Y, _mouseDown.Y),
                                   Math.Abs(e.X - _mouseDown.X + 1),
                                   Math.Abs(e.Y - _mouseDown.Y + 1));
        RedrawWithoutDataUpdate();
      }
      return;
    }

    // Ordinal comparison, which also treats null correctly. The tooltip is reset only when its
    // text changes, and it is switched off for empty text.
    if (String.Compare(_toolTipText,toolTip,StringComparison.Ordinal)!=0) {
      _toolTipText = toolTip;
      _toolTip.SetToolTip(_graphPanel, _toolTipText);
      _toolTip.Active = !String.IsNullOrEmpty(_toolTipText);
    }
    _graphPanel.Cursor = newCursor;
  }

  /// <summary>
  /// For a gesture claimed by the host, only the host's MouseUp event is raised and capture is
  /// released.
  /// </summary>
  private void _GraphPanel_MouseUp(object sender, MouseEventArgs e) {
    if (_ExternalMouseEventHandler) {
      _ExternalMouseEventHandler = false;
      if (GraphPanelMouseUp!=null) {
        bool captured = false;
        GraphPanelMouseUp(e, ref captured);
      }
      _graphPanel.Capture = false;
      return;
    }

    // Right drag zooms to the pixel selection, then refreshes data for the new view.
    if (_RButton && _mouseDrag) {
      if (_graphPanel.ClientRectangle.Contains(e.Location)) {
        _impl.FitToWindow(_selection);
        _UpdateDataOnViewAreaChange();
      }
    } else if (_LButton && _mouseDrag) {
      if (_xMeasTool!=null && _xMeasTool.DragMode)
        _xMeasTool.EndDrag();
    } else if (_LButton && !_mouseDrag) {
      // A left click without drag places a marker on the hovered data point and makes its graph
      // active. The marker is created only if none exists there and creation isn't forbidden.
      // MarkerAdding may replace it or cancel it by setting it to null. The stored position then
      // takes the marker's own coordinates.
      if (MarkersMode==MarkersModeEnum.AllowManipulate_ShowMarkers
       && _markerPos!=null)
      {
        _impl.Graphs.ActiveItem = _markerPos.ConnectedGraph;
        int link = 0; // marker group: 0, Shift 1, Ctrl 2
        if ((ModifierKeys & Keys.Shift) == Keys.Shift)
          link = 1;
        else if ((ModifierKeys & Keys.Control) == Keys.Control)
          link = 2;
        if (_impl.FindMarker(_markerPos)==null
          && !_markerPos.ForbidStaticMarkerCreation )
        {
          Marker newMarker = new Marker(_markerPos.Position, _markerPos.Text, _markerPos.Anchor, link, _impl.Theme);
          if (MarkerAdding!=null) MarkerAdding(_markerPos, link, ref newMarker);
          if (newMarker!=null) {
            _markerPos.Position = new PointD(newMarker.X, newMarker.Y);
            _markerPos.ConnectedGraph.Graph.Markers.Add(newMarker);
            if (MarkerAdded!=null) MarkerAdded(_markerPos);
          }
        }
      } else if (_impl.SightPointAvailable && _impl.ShowSightPoint) {
        double x = _impl.XAxis.ScreenToValue(_lastMouseLocation.X);
        x = Math.Round(x, _impl.XAxis.PrecisionDecimals);
        double sightPos;
        if (_impl.XAxis.FindScaleTickValueAt(x, 1, out sightPos))
          x = sightPos;
        SightPoint = x;
      }
    } else if (_RButton && !_mouseDrag) {
      // A right click without drag removes, in priority order, the hovered measuring cursor, the
      // sight line (set to NaN), or a marker. The marker is looked up first by the hovered data
      // point, then by pixel position. MarkerRemoved fires only when one was found.
      if (_xMeasTool!=null) {
        _xMeasTool.RemoveCursor(_xMeasToolCursor);
      } else if (_mouseHoverSight) {
        SightPoint = Double.NaN;
      } else if (MarkersMode==MarkersModeEnum.AllowManipulate_ShowMarkers) {
        MarkerPosInfo markerInfo = null;
        if (_markerPos != null)
          _impl.RemoveMarker(_markerPos.ConnectedGraph, _markerPos.Position, out markerInfo);
        if (markerInfo==null)
          _impl.RemoveMarker(_graphPanel.DrawBuffer, e.Location, out markerInfo);
        if (markerInfo!=null)
          if (MarkerRemoved!=null)
            MarkerRemoved(markerInfo);
      }
    }

    // Releasing capture resets the gesture state through the capture-changed handler. The hover
    // pass is then replayed so the tooltip matches the new markers.
    _graphPanel.Capture = false;
    _UpdateMarkerToolTip();
  }

  private void _GraphPanel_MouseDoubleClick(object sender, MouseEventArgs e) {
    FitToWindow();
  }

  private void _GraphPanel_MouseCaptureChanged(object sender, EventArgs e) {
    if (!_graphPanel.Capture) {
      _graphPanel.Cursor = Cursors.Default;
      _LButton = false;
      _RButton = false;
      _mouseDrag = false;
      _selection = Rectangle.Empty;
      RedrawWithoutDataUpdate();
    }
  }

  private void _GraphPanel_MouseLeave(object sender, EventArgs e) {
    _mouseHoverMarker = null;
    _mouseHoverSight = false;
    _xMeasTool = null;
    _xMeasToolCursor = double.NaN;
    _InvalidateMarkerArea(_toolTipMarkerPoint);
    _toolTipMarkerPoint = new Point(-1,-1);
    _toolTipText = null;
    _toolTip.Active = false;
    _toolTip.SetToolTip(_graphPanel,null);
  }

  private void _GraphPanel_Paint(object sender, PaintEventArgs e) {
    // Skips degenerate clips. Under the lock, if the buffer needs repainting and no paint is in
    // progress, it invalidates and refreshes synchronously instead of drawing stale content.
    if (e.Graphics.ClipBounds.Width < 1f || e.Graphics.ClipBounds.Height < 1f) return;
    lock (this) {
      if (_impl.IsDisposed) return;
      if (!_painting)
      if (_needRepaint_graphPanel || !_graphPanel.IsDrawn) {
        Invalidate();
        Refresh();
        return;
      }
    }

    // A visible selection takes precedence over the data-point dot. The dot is drawn only when
    // there is a point and no selection.
    bool noSelection = _selection.IsEmpty || _selection.Width == 0 || _selection.Height == 0;
    if (_markerPos == null & noSelection) {
      _graphPanel.DrawTo(e.Graphics, _graphPanel.ClientRectangle);
    } else if (!noSelection) {
      _impl.DrawSelection(_graphPanel.DrawBuffer, e.Graphics, _selection);
    } else if (_markerPos != null) {
      // For a point at (50,20), clippedRect is (47,17,6,6) and markerRect is (1,1,6,6). Inflating
      // clippedRect gives (46,16,8,8), so the ellipse lands at offset (1,1) inside the 8x8 buffer
      // part. That square is excluded from the main blit and drawn separately from the part
      // buffer.
      Rectangle clippedRect = new Rectangle(_toolTipMarkerPoint.X-4+1, _toolTipMarkerPoint.Y-4+1, 6, 6);
      Rectangle markerRect = new Rectangle(clippedRect.Location, clippedRect.Size);
      markerRect.Offset(-markerRect.Left+1, -markerRect.Top+1);
      clippedRect.Inflate(1,1);
      e.Graphics.SetClip(e.ClipRectangle);
      e.Graphics.SetClip(clippedRect, CombineMode.Exclude);
      _graphPanel.DrawTo(e.Graphics, _graphPanel.ClientRectangle);
      e.Graphics.ResetClip();
      using (DoubleBufferPanel.DrawBuffer localPanel = _graphPanel.DrawBuffer.GetPart(clippedRect)) {
        localPanel.SmoothingMode = SmoothingMode.AntiAlias;
        localPanel.FillEllipse(_markerPos.MarkerBrushOverride??_markerPos.ConnectedGraph.Graph.ThemePenToBrush, markerRect);
        localPanel.DrawEllipse(_impl.GraphBackBrushToPen, markerRect);
        localPanel.DrawTo(e.Graphics, clippedRect);
      }
    }
  }

  /// <summary>
  /// A negative coordinate means no point is shown, since (-1,-1) is the reset value. The 9x9
  /// square covers the 8x8 area painted around the dot.
  /// </summary>
  private void _InvalidateMarkerArea(Point toolTipMarkerPoint) {
    if (toolTipMarkerPoint.X < 0 || toolTipMarkerPoint.Y < 0) return;
    Rectangle markerRect = new Rectangle(toolTipMarkerPoint.X-4,toolTipMarkerPoint.Y-4,9, 9);
    _graphPanel.Invalidate(markerRect, false);
  }

  /// <summary>
  /// Replays a MouseMove at the current cursor position after a click, so hover, cursor and tooltip
  /// reflect any marker or sight changes. Clearing an active tooltip first makes it show again.
  /// </summary>
  private void _UpdateMarkerToolTip() {
    _lastMouseLocation.X = -1;// force redrawing
    Point location = _graphPanel.PointToClient(Cursor.Position);
    if (_graphPanel.ClientRectangle.Contains(location)) {
      if (!String.IsNullOrEmpty(_toolTipText) && _toolTip.Active) {
        _toolTipText = null;
        _toolTip.Active = false;
      }
      _GraphPanel_MouseMove(_graphPanel, new MouseEventArgs(MouseButtons.None, 0, location.X, location.Y, 0));
    }
  }

  /// <summary>
  /// These bound settings are passed straight through to the shared graph implementation.
  /// </summary>
  [Category("Graph View")]
  [DefaultValue(0.025)]
  public double GraphBoundRatio {
    get { return _impl.GraphBoundRatio; }
    set { _impl.GraphBoundRatio = value; }
  }

  [Category("Graph View")]
  [Description("Min size of graph bound (pixels)")]
  [DefaultValue(0)]
  public int GraphBoundMin {
    get { return _impl.GraphBoundMin; }
    set { _impl.GraphBoundMin = value; }
  }

  [Category("Graph View")]
  [Description("Max size of graph bound (pixels)")]
  [DefaultValue(20)]
  public int GraphBoundMax {
    get { return _impl.GraphBoundMax; }
    set { _impl.GraphBoundMax = value; }
  }

  #endregion private
  #endregion End of "GraphPanel part"

  #region Start of "xAxis part"
  #region public

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Axis XAxis {
    get { return _impl.XAxis; }
    // Assigning the same axis does nothing. Otherwise the measuring-tool event subscriptions move
    // from the old axis to the new one.
    set {
      if (_impl.XAxis==value) return;

      if (_impl.XAxis!=null) {
        _impl.XAxis.MeasToolInserted -= _XAxis_MeasToolInserted;
        _impl.XAxis.MeasToolRemoved -= _XAxis_MeasToolRemoved;
      }

      _impl.XAxis = value;

      _impl.XAxis.MeasToolInserted += _XAxis_MeasToolInserted;
      _impl.XAxis.MeasToolRemoved += _XAxis_MeasToolRemoved;
    }
  }

  #endregion public
  #region private

  private void _xAxisPanel_Resize(object sender, EventArgs e) { base.Invalidate(false); }

  /// <summary>
  /// Unlike the plot panel, both button flags can be set when both buttons are pressed. The right
  /// button's cursor then wins.
  /// </summary>
  private void _xAxisPanel_MouseDown(object sender, MouseEventArgs e) {
    _splitContainer.Focus();

    if ((e.Button & MouseButtons.Left) == MouseButtons.Left) {
      _mouseDown = e.Location;
      _xAxisPanel.Capture = true;
      _xAxisPanel.Cursor = Cursors.Hand;
      _LButton = true;
    }
    if ((e.Button & MouseButtons.Right) == MouseButtons.Right) {
      _mouseDown = e.Location;
      _xAxisPanel.Capture = true;
      _xAxisPanel.Cursor = Cursors.SizeWE;
      _RButton = true;
    }
  }

  private void _xAxisPanel_MouseMove(object sender, MouseEventArgs e) {
    if (_lastMouseLocation == e.Location) return;
    _lastMouseLocation = e.Location;

    _selection = Rectangle.Empty;
    // Hover: the tooltip shows the axis value, snapped to a tick within tolerance 2. When X labels
    // are shown, a non-empty label caption under the pointer replaces it.
    if (!_xAxisPanel.Capture) {
      _toolTipText = null;
      double value = _impl.XAxis.ScreenToValue(e.X);
      double scalePos;
      if (_impl.XAxis.FindScaleTickValueAt(value, 2, out scalePos))
        value = scalePos;
      _toolTipText = _impl.XAxis.FormatValueByView(value);
      if (_impl.ShowXLabels) {
        int xLabelRow = _impl.GetXLabelRow(_xAxisPanel.DrawBuffer, e.Y);
        XLabelPixelated xLabel = _impl.TryFindXLabel(e.X, xLabelRow);
        if (xLabel!=null && !String.IsNullOrEmpty(xLabel.Caption))
          _toolTipText = xLabel.Caption;
      }
      _toolTip.SetToolTip(_xAxisPanel, _toolTipText);
      _toolTip.Active = !String.IsNullOrEmpty(_toolTipText);
      return;
    }

    // Left drag: with a multi-row label source, only the pressed row may scroll, by the value
    // distance moved. If that isn't done, the whole view pans. Only the anchor's X is updated, so
    // the same row stays addressed.
    if (_LButton) {
      //scroll by X
      int xOffset = e.X - _mouseDown.X;
      bool done = xOffset == 0;
      if (!done && _impl.XLabelSource is IXLabelSourceMulti) {
        int row = _impl.GetXLabelRow(_xAxisPanel.DrawBuffer, _mouseDown.Y);
        double valOffset = XAxis.ScreenToValue(e.X) - XAxis.ScreenToValue(_mouseDown.X);
        if (((IXLabelSourceMulti)_impl.XLabelSource).ScrollByX(row, valOffset)) {
          done = true;
          _UpdateDataOnViewAreaChange();
        }
      }
      if (!done)
        ScrollByX(-xOffset);
      _mouseDown = new Point(e.X, _mouseDown.Y);
    } else if (_RButton) {
      // The X selection spans the full plot height, grown by one pixel above and below. A drag
      // with no horizontal movement leaves it empty.
      if (_xAxisPanel.ClientRectangle.Contains(e.Location)) {
        if (e.Location.X != _mouseDown.X) {
          _selection = new Rectangle(Math.Min(e.Location.X, _mouseDown.X), 0,
                                    Math.Abs(e.Location.X - _mouseDown.X),_graphPanel.Height);
          _selection.Inflate(0,1);
        }
        RedrawWithoutDataUpdate();
      }
    }
  }

  /// <summary>
  /// On release, a horizontal travel of more than 3 pixels zooms X to the selected range. A shorter
  /// right click opens the X menu at the release point.
  /// </summary>
  private void _xAxisPanel_MouseUp(object sender, MouseEventArgs e) {
    if (_xAxisPanel.Capture) {
      if (_RButton) {
        if (_xAxisPanel.ClientRectangle.Contains(e.Location)) {
          if (Math.Abs(e.X - _mouseDown.X) > 3) {
            RectD selection = new RectD(_impl.XAxis.ScreenToValue(_selection.Left), _impl.XAxis.ScreenToValue(_selection.Right), 0,0);
            FitToWindowX(selection);
          } else {
            _lastMouseLocation = e.Location;
            _xAxisMenuShow(_xAxisPanel.PointToScreen(_lastMouseLocation));
          }
        }
      }
      _xAxisPanel.Capture = false;
    }
    _LButton = false;
    _RButton = false;
  }
  #endregion
  #endregion
}

}
