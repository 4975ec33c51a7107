/*
 * Keeps a sorted list of axis values, called cursors, for one axis and draws it as a strip that
 * labels each interval between neighbouring cursors with its formatted delta, plus optional
 * full-height cursor lines over the plot. A lazily created panel turns mouse input into cursor
 * changes: a left click adds or drags a cursor, a right click removes one or opens a menu, and
 * MouseMove records what lies under the pointer for the click handlers to use. The cursor methods
 * set _modified, and ViewData uses that flag and the axis length and range to decide when to
 * recompute the screen intervals that the draw methods read. Most public mutators raise
 * CursorsUpdated after releasing the lock on this instance. A toolbar button toggles Collapsed; a
 * collapsed tool draws nothing and reports no views. Style comes from theme elements, and the
 * settings are written and read back in one fixed order through the serializer methods.
 */
using Altalia.Common;
using Altalia.DoubleBufferPanel;
using Altalia.Menu;
using Altalia.Serialization;
using Altalia.Globalization;
using Altalia.Themes;
using Altalia.GraphComponent.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Altalia.GraphComponent.Graph.Axes.MeasTools
{
    /// <summary>
    /// Represents a measurement tool for a specific axis.
    /// </summary>
    public class AxisMeasureTool : ISerializer
    {
        /// <summary>
        /// Gets the axis associated with this measurement tool.
        /// </summary>
        public Axis Axis { get { return _axis; } }

        /// <summary>
        /// Gets or sets the custom tag.
        /// Doesn't affect performance and doesn't have to be serialized.
        /// </summary>
        public object Tag;

        /// <summary>
        /// The static menu sentences are prepared before anything else, so the menu built later for
        /// the panel can use them. _Index comes from how many tools the axis holds at the moment of
        /// construction, so it depends on when the tool is created relative to being added to the
        /// axis.
        /// </summary>
        internal AxisMeasureTool(Axis axis, Theme theme, string buttonText = null)
        {
            _InitializeLocalizations();

            if (axis == null)
                throw new ArgumentNullException("axis");

            _axis = axis;
            // With no tools yet on the axis the index is 1, which ButtonText turns into the letter
            // 'A' when no button text is given.
            _Index = _axis.MeasTools.Count + 1;
            _buttonText = buttonText;

            // All four style fields are still null at this point, so each one gets the default
            // element ID of the graph theme.
            UpdateStyleFromTheme(theme);
        }

        /// <summary>
        /// Builds a detached copy for Clone: the settings and cursors are copied from the template,
        /// but the index is computed from the target axis. No button, panel, menu or tooltip is
        /// copied; they are created lazily when first requested.
        /// </summary>
        private AxisMeasureTool(AxisMeasureTool template, Axis axis)
        {
            if (axis == null)
                throw new ArgumentNullException("axis");

            _axis = axis;
            _Index = _axis.MeasTools.Count + 1;

            _enabled = template._enabled;
            _buttonText = template._buttonText;
            _collapsed = template._collapsed;
            _maxCursorsCount = template._maxCursorsCount;
            // A new list is made so that adding or moving cursors in the clone leaves the
            // template's cursors unchanged.
            _cursors = new List<double>(template._cursors);

            // Theme elements that carry an ID are shared with the template, and elements without
            // an ID are cloned.
            _CopyThemeElementsReferences(template);

            // Forces the first ViewData read to rebuild the interval cache.
            _modified = true;
        }

        /// <summary>
        /// Gets or sets the text displayed on the button.
        /// </summary>
        public string ButtonText
        {
            // Without custom text the label is a letter counted from 'A' by index: index 1 gives
            // "A" and index 3 gives "C".
            get { return String.IsNullOrEmpty(_buttonText) ? ((char)('A' + (_Index - 1))).ToString(CultureInfo.InvariantCulture) : _buttonText; }
            set
            {
                // Equal text is ignored so the button image is not redrawn needlessly. If the
                // button does not exist yet, _CreateButton renders the current text later.
                if (value == _buttonText) return;
                _buttonText = value;
                if (_button != null)
                    _UpdateButtonText(_button);
            }
        }

        /// <summary>
        /// Gets or sets the button's text color.
        /// </summary>
        public System.Drawing.Color ButtonTextColor
        {
            get { return _buttonTextColor; }
            set
            {
                if (value == _buttonTextColor) return;
                _buttonTextColor = value;
                if (_button != null)
                    _UpdateButtonText(_button);
            }
        }
        /// <summary>
        /// Color used to draw ButtonText onto the button image; each change redraws the image if
        /// the button exists.
        /// </summary>
        System.Drawing.Color _buttonTextColor = System.Drawing.Color.Black;

        /// <summary>
        /// Gets or sets the button's tool tip text.
        /// </summary>
        public string ButtonToolTipOverride
        {
            get { return _buttonToolTipOverride; }
            set
            {
                if (value == _buttonToolTipOverride) return;
                _buttonToolTipOverride = value;
                if (_button != null)
                    _UpdateButtonText(_button);
            }
        }

        // Returns clone with a copy of the cursors, does not connect to axis.
        internal virtual object Clone(Axis axis)
        {
            // The copy constructor computes the index from the target axis, not from this tool's
            // index.
            return new AxisMeasureTool(this, axis);
        }

        /// <summary>
        /// Collapsing first hides the strip and raises CollapsedChanged while the tool is not yet
        /// marked disposed. After _disposed is set, ViewData returns an empty array, so the draw
        /// methods draw nothing.
        /// </summary>
        internal virtual void Dispose()
        {
            if (_disposed) return;
            Collapsed = true;

            _disposed = true;

            // The menu, panel and tooltip exist only if the Panel property was read; each one is
            // released only when present.
            if (_menu != null) MenuBuilder.DestroyMenu(_menu, true);
            if (_panel != null) _panel.Dispose();
            _panel = null;
            if (_toolTip != null) _toolTip.Dispose();
            _toolTip = null;

            if (_button != null)
            {
                // The button is detached from its tool strip before it is disposed, so the strip
                // does not keep a disposed item.
                if (_button.Owner != null) _button.Owner.Items.Remove(_button);
                _button.Dispose();
            }
            _button = null;
        }

        /// <summary>
        /// Gets whether this object is disposed.
        /// </summary>
        public bool Disposed { get { return _disposed; } }

        /// <summary>
        /// Gets the panel to display this measurement tool.
        /// </summary>
        internal DoubleBufferPanel.DoubleBufferPanel Panel
        {
            get
            {
                // Creating the panel also creates the tooltip and the context menu, so those stay
                // null until Panel is first read.
                if (_panel == null) _panel = _CreatePanel();
                return _panel;
            }
        }

        // Shortens the text to fit the given width.
        private static string GetShortText(DoubleBufferPanel.DrawBuffer drawer, ThemeFont font, string text, ref float textWidth)
        {
            // Shortens text until its measured width is below the width passed in, and returns the
            // final width through textWidth. A width of zero or less turns shortening off. On the
            // first overflow "..." is appended once, and then each pass removes the character just
            // before the ellipsis: "12.5 ms" becomes "12.5 ms...", then "12.5 m...", then "12.5
            // ...". Once fewer than four characters remain, characters are cut from the front, and
            // an empty result reports width 0.
            var initTextWidth = textWidth;
            var shortOk = false;
            while (true)
            {
                if (string.IsNullOrEmpty(text))
                {
                    textWidth = 0f;
                    break;
                }

                textWidth = drawer.MeasureString(text, font.Info).Width;
                if (textWidth < initTextWidth || initTextWidth <= 0)
                    break;

                if (!shortOk)
                {
                    text += "...";
                    shortOk = true;
                }
                if (text.Length < 4)
                    text = text.Remove(0, 1);
                else
                    text = text.Remove(text.Length - 4, 1);
            }
            return text;
        }

        #region Implementation

        /// <summary>
        /// Shared by every instance; DrawPanel sets its alignment before each use.
        /// </summary>
        private static readonly StringFormat _format = new StringFormat();

        private readonly Axis _axis;
        private readonly int _Index;

        private string _buttonText;
        private string _buttonToolTipOverride;

        private bool _disposed;

        private DoubleBufferPanel.DoubleBufferPanel _panel;
        private ToolTip _toolTip;

        /// <summary>
        /// Lets the owner adjust a dragged cursor's position. When a handler is set, MoveDragTo
        /// uses the value it returns and skips snapping to scale ticks.
        /// </summary>
        public delegate double CursorPositionVerify(AxisMeasureTool sender, double suggestedX);
        public CursorPositionVerify OnCursorPositionVerify;

        /// <summary>
        /// axisViewChanged is true only when the Goto menu has moved the axis view to bring a
        /// cursor on screen.
        /// </summary>
        public delegate void OnCursorsUpdated(AxisMeasureTool sender, bool axisViewChanged);

        protected ContextMenuStrip _menu;
        protected ToolStripMenuItem _subMenuGoto;
        protected ToolStripMenuItem _subMenuRemove;
        protected ToolStripMenuItem _menuItemRemoveAll;
        protected ToolStripSeparator _menuSeparator;
        protected ToolStripMenuItem _menuItemEdit;

        private ToolStripButton _button;

        private bool _enabled;

        /// <summary>
        /// (-1, -1) means no previous pointer position, so the next MouseMove is never skipped as a
        /// repeat.
        /// </summary>
        private Point _lastMouseLocation = new Point(-1, -1);

        private string _toolTipText;

        /// <summary>
        /// Set by MouseMove: the cursor within 2 pixels of the pointer, or NaN. MouseDown starts a
        /// drag on it, and a right-click MouseUp removes it.
        /// </summary>
        private double _xMeasToolCursor = double.NaN;
        /// <summary>
        /// Set by MouseMove: the value, possibly snapped to a tick, where a left click would add a
        /// cursor, or NaN when no cursor may be added.
        /// </summary>
        private double _xMeasToolValue = double.NaN;

        protected int _maxCursorsCount = int.MaxValue;
        /// <summary>
        /// Kept in ascending order, because every insert goes to the position that BinarySearch
        /// reports.
        /// </summary>
        protected List<double> _cursors = new List<double>();

        private bool _allowCursorsForm = true;
        private bool _collapsed = true;

        /// <summary>
        /// Cache of screen intervals that _UpdateViewData rebuilds; read only through ViewData,
        /// which returns a copy.
        /// </summary>
        private readonly List<ViewInfo> _viewData = new List<ViewInfo>();

        /// <summary>
        /// While _drag is set, _dragFrom holds the dragged cursor's starting value and _dragCurr
        /// its current value, which MoveCursor uses to find it again.
        /// </summary>
        protected bool _drag;
        protected double _dragFrom;
        protected double _dragCurr;

        /// <summary>
        /// Axis length and range seen at the last rebuild; _UpdateViewData compares them with the
        /// axis to detect zooming, scrolling or resizing.
        /// </summary>
        private int _axisLength;
        private double _axisMin = double.NegativeInfinity;
        private double _axisMax = double.PositiveInfinity;

        public ThemePen ForePen;
        /// <summary>
        /// Derives from the fore pen the brush that DrawPanel uses for all of its text.
        /// </summary>
        private readonly BrushDescrModif ForePenToBrush = BrushDescrModif.CreateBrushFromPenModif();

        public ThemeBrush BackBrush;

        public ThemeFont TextFont;
        public ThemeFont CursorFont;

        /// <summary>
        /// Describes one displayed interval between two neighbouring cursors.
        /// </summary>
        public struct ViewInfo
        {
            /// <summary>
            /// Index is the 1-based number of the interval's left cursor, so the right cursor's
            /// number is Index + 1. From and Till are pixel positions along the axis.
            /// </summary>
            public int Index;
            public int From;
            public int Till;
            public string Text;

            public ViewInfo(int index, int from, int till, string text)
            {
                Index = index;
                From = from;
                Till = till;
                Text = text;
            }

            /// <summary>
            /// A lone cursor is shown as a zero-width view numbered 1 with no text.
            /// </summary>
            public ViewInfo(int pos)
                : this(1, pos, pos, "")
            {
            }

            public override string ToString()
            {
                return string.Format("{0}: ({1}-{2}) '{3}'", Index, From, Till, Text);
            }
        }

        /// <summary>
        /// The panel refers back to this tool through its Tag, and its name includes _Index so each
        /// tool's panel has a distinct name.
        /// </summary>
        private DoubleBufferPanel.DoubleBufferPanel _CreatePanel()
        {
            var panel = new DoubleBufferPanel.DoubleBufferPanel();
            panel.Tag = this;
            panel.Dock = DockStyle.Fill;
            panel.Margin = Padding.Empty;
            panel.Name = "xMeasToolPanel" + _Index.ToString(CultureInfo.InvariantCulture);
            panel.MouseLeave += _panel_MouseLeave;
            panel.MouseDown += _panel_MouseDown;
            panel.MouseMove += _panel_MouseMove;
            panel.MouseUp += _panel_MouseUp;

            // Short delays make the value readout appear and change quickly as the mouse moves.
            // The panel is registered with no text; MouseMove sets the text later.
            _toolTip = new ToolTip();
            _toolTip.Active = true;
            _toolTip.AutoPopDelay = 10000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 100;
            _toolTip.SetToolTip(panel, null);

            // The menu is built here and not in the constructor, so tools that never show a panel
            // never build one.
            _InitMenu();

            return panel;
        }

        private void _panel_MouseLeave(object sender, EventArgs e)
        {
            // Events from any control other than the current panel are ignored.
            if (sender != _panel)
                return;

            _toolTip.Active = false;
            // Resetting the last position makes sure that a move on re-entry is processed even if
            // it lands at the old point.
            _lastMouseLocation = new Point(-1, -1);

            // Leaving the panel mid-drag returns the cursor to where the drag started.
            if (_drag)
                CancelDrag();
        }

        private void _panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender != _panel)
                return;

            // Repeated move events at the same point are skipped; MouseUp clears the X value to
            // force a refresh.
            if (_lastMouseLocation == e.Location)
                return;
            _lastMouseLocation = e.Location;

            _toolTipText = null;
            var cursor = System.Windows.Forms.Cursors.Default;
            _xMeasToolValue = double.NaN;
            _xMeasToolCursor = double.NaN;

            // The pointer position is clamped to the axis range, so a pointer outside the data
            // still maps to the first or last value.
            var value = Math.Min(Math.Max(_axis.ScreenToValue(e.X), _axis.MinValue), _axis.MaxValue);
            double found;
            double left = 0d;
            double right = 0d;

            // A disabled tool only shows readouts: the value of a cursor within 2 pixels, else the
            // width of the interval under the pointer, else a scale tick within 2 pixels.
            // _xMeasToolCursor and _xMeasToolValue stay NaN, so clicks change nothing.
            if (!_enabled)
            {
                var isMeasure = false;
                if (!FindCursorAt(value, 2, out found))
                {
                    if (!GetMeasureAt(value, out left, out right))
                        _axis.FindScaleTickValueAt(value, 2, out found);
                    else
                        isMeasure = true;
                }

                if (isMeasure)
                    _toolTipText = _axis.Name + "=" + _axis.FormatValueDelta(right, left);
                else if (!Double.IsNaN(found))
                    _toolTipText = _axis.Name + "=" + _axis.FormatValueByView(found);

                cursor = System.Windows.Forms.Cursors.Default;
            }
            else if (!_collapsed)
            {
                if (_drag)
                {
                    // While dragging, the dragged cursor follows the pointer. MoveDragTo may snap
                    // or adjust value, and the tooltip shows the adjusted value.
                    MoveDragTo(ref value);
                    _toolTipText = _axis.Name + "=" + _axis.FormatValue(value);
                    cursor = System.Windows.Forms.Cursors.VSplit;
                }
                else if (FindCursorAt(value, 2, out found))
                {
                    // Remembering the cursor under the pointer lets the next left press drag it
                    // and the next right release remove it.
                    _xMeasToolCursor = found;
                    _toolTipText = _axis.Name + "=" + _axis.FormatValue(found);
                    cursor = System.Windows.Forms.Cursors.VSplit;
                }
                else if (GetMeasureAt(value, out left, out right))
                {
                    // Between two cursors the tooltip shows the interval width on the first line
                    // and the value on the second. Ticks snap within 1 pixel here and within 2
                    // pixels in the open area below.
                    _toolTipText = "< " + _axis.FormatValueDelta(right, left) + " >\n";
                    if (_axis.FindScaleTickValueAt(value, 1, out found))
                        value = found;
                    _xMeasToolValue = value;
                    _toolTipText = _toolTipText + _axis.Name + "=" + _axis.FormatValueByView(value);
                    cursor = System.Windows.Forms.Cursors.Default;
                }
                else
                {
                    if (_axis.FindScaleTickValueAt(value, 2, out found))
                    {
                        value = found;
                        _toolTipText = _axis.Name + "=" + _axis.FormatValueByView(value);
                    }
                    else
                    {
                        _toolTipText = _axis.Name + "=" + _axis.FormatValue(value);
                    }
                    _xMeasToolValue = value;
                    cursor = System.Windows.Forms.Cursors.Default;
                }
            }

            // The mouse pointer is reassigned only when it changes.
            if (_panel.Cursor != cursor)
                _panel.Cursor = cursor;

            _toolTip.SetToolTip(_panel, _toolTipText);
            _toolTip.Active = !string.IsNullOrEmpty(_toolTipText);
        }

        private void _panel_MouseDown(object sender, MouseEventArgs e)
        {
            // Only left presses on an enabled tool are handled; right clicks are handled in
            // MouseUp.
            if (!_enabled || e.Button != MouseButtons.Left)
                return;

            if (sender != _panel)
                return;

            // A press on an existing cursor starts dragging it instead of adding a new one.
            if (!Double.IsNaN(_xMeasToolCursor))
            {
                BeginDrag(_xMeasToolCursor);
                return;
            }

            if (Double.IsNaN(_xMeasToolValue))
                return;

            // When only one cursor is allowed and it exists, a click moves that cursor to the
            // clicked value through a drag. The _AddCursor call below then fails because the list
            // is full, so the method returns there and the drag stays active until MouseUp.
            if (_maxCursorsCount == 1 && _cursors.Count == 1)
            {
                if (!BeginDrag(_cursors[0]))
                    return;
                MoveDragTo(ref _xMeasToolValue);
            }

            // The new cursor is added and a drag starts on it at once, so holding the button lets
            // the user place it. MoveDragTo applies the verify handler or tick snapping to the new
            // position.
            lock (this)
            {
                if (!_AddCursor(_xMeasToolValue))
                    return;
                if (!BeginDrag(_xMeasToolValue))
                    return;
                MoveDragTo(ref _xMeasToolValue);
            }

            // Raised for the add itself; MoveCursor inside MoveDragTo may already have raised its
            // own update.
            if (CursorsUpdated != null)
                CursorsUpdated(this, false);
        }

        /// <summary>
        /// Draws the measurement panel with cursor markers and interval texts.
        /// </summary>
        public void DrawPanel(DoubleBufferPanel.DrawBuffer g, Rectangle r)
        {
            // _axis.UpdateScale is called first so that Length and the value-to-screen mapping
            // match the current view before ViewData is read.
            if (_collapsed || r.Width <= 0 || r.Height <= 0)
                return;

            _axis.UpdateScale();

            var length = _axis.Length;
            var height = GetHeight(g);
            var bounds = new Rectangle(0, 0, length, height);

            // The translation and clip are applied inside a DrawBuffer container around the
            // drawing.
            using (new DoubleBufferPanel.DrawBuffer.Container(g))
            {
                if (r.Left != 0 || r.Top != 0)
                    g.TranslateTransform(r.Left, r.Top);

                g.SetClip(bounds, CombineMode.Intersect);

                var xL = bounds.Left;
                var yT = bounds.Top;
                var xR = bounds.Right - 1;
                var yB = bounds.Bottom - 1;

                g.FillRectangle(BackBrush.Info, bounds);
                g.DrawLine(ForePen.Info, xL, yB, xR, yB);

                // With less than 6 pixels of height only the background and base line are drawn.
                if (yB - yT < 6)
                    return;

                var views = ViewData;
                if (views.Length == 0)
                    return;

                // yMid is the centre of the label row at the bottom of the strip, yB is moved to
                // the bottom of that row so the markers sit on it, and yIdx places the cursor
                // numbers higher up.
                var labelHeight = GetLabelTextHeight(g);
                var yMid = yB - labelHeight / 2 - 1;
                yB = yMid + labelHeight / 2;
                var yIdx = yMid - GetCursorIdxHeight(g) / 2 + 2;

                _format.Alignment = StringAlignment.Center;
                _format.LineAlignment = StringAlignment.Center;

                var textBrush = ForePenToBrush.GetBrush(ForePen.Info);

                // Intervals that lie fully outside the strip are skipped. Each interval draws its
                // right cursor's number and marker, and only the first interval also draws its
                // left one, so a shared cursor is drawn once.
                for (var i = 0; i < views.Length; i++)
                {
                    var from = views[i].From;
                    var till = views[i].Till;
                    if (from > xR || till < xL)
                        continue;

                    if (i == 0)
                    {
                        var idxText = views[0].Index.ToString(CultureInfo.InvariantCulture);
                        // The number is kept at least 5 pixels from the left edge, so a cursor
                        // left of the strip still shows a readable number next to its arrow.
                        g.DrawString(idxText, CursorFont.Info, textBrush, Math.Max(from + 1, xL + 5), yIdx, _format);
                        _DrawCursorMarker(g, from, xL, xR, yB);
                    }

                    // A zero-width view is a lone cursor, whose number and marker were already
                    // drawn above.
                    if (from != till)
                    {
                        var idxText = (views[i].Index + 1).ToString(CultureInfo.InvariantCulture);
                        g.DrawString(idxText, CursorFont.Info, textBrush, Math.Min(till + 1, xR - 3), yIdx, _format);
                        _DrawCursorMarker(g, till, xL, xR, yB);
                    }

                    var visibleFrom = Math.Max(from, xL);
                    var visibleTill = Math.Min(till, xR);
                    // Intervals that show less than 2 pixels on screen get no label.
                    if (visibleTill - visibleFrom < 2)
                        continue;

                    // The label may use the interval's full width minus one pixel, even where part
                    // of the interval is off screen.
                    float textWidth = till - from - 1;
                    var text = GetShortText(g, TextFont, views[i].Text, ref textWidth);

                    // If less than 7 pixels of text fits, a horizontal line across the visible
                    // part of the interval stands in for the label.
                    if (textWidth < 7f)
                    {
                        g.DrawLine(ForePen.Info, visibleFrom, yMid, visibleTill, yMid);
                    }
                    else
                    {
                        // The label is centred on the interval, then pushed to stay 6 pixels
                        // inside the strip edges but not past the interval's own ends. Example:
                        // xL=0, halfWidth=20, from=-100, till=50 gives centre -25, which is below
                        // 26, so x becomes min(26, 30) = 26.
                        var halfWidth = (int)(textWidth / 2f);
                        var x = (from + till) / 2;
                        if (x < xL + 6 + halfWidth)
                            x = Math.Min(xL + 6 + halfWidth, till - halfWidth);
                        else if (x > xR - 6 - halfWidth)
                            x = Math.Max(from + halfWidth, xR - 6 - halfWidth);

                        g.DrawString(text, TextFont.Info, textBrush, x, yMid, _format);
                    }
                }
            }
        }

        /// <summary>
        /// A cursor outside [xL, xR] is drawn as a small arrow at the nearer edge instead of a
        /// triangle, so off-screen cursors stay visible.
        /// </summary>
        private void _DrawCursorMarker(DoubleBufferPanel.DrawBuffer g, int x, int xL, int xR, int yB)
        {
            if (x < xL)
            {
                // Arrow pointing left: cursor is beyond the left edge.
                g.DrawLine(ForePen.Info, xL + 4, yB - 6, xL + 5, yB - 6);
                g.DrawLine(ForePen.Info, xL + 2, yB - 5, xL + 5, yB - 5);
                g.DrawLine(ForePen.Info, xL, yB - 4, xL + 5, yB - 4);
                g.DrawLine(ForePen.Info, xL, yB - 3, xL + 5, yB - 3);
                g.DrawLine(ForePen.Info, xL + 2, yB - 2, xL + 5, yB - 2);
                g.DrawLine(ForePen.Info, xL + 4, yB - 1, xL + 5, yB - 1);
                return;
            }

            if (x > xR)
            {
                // Arrow pointing right: cursor is beyond the right edge.
                g.DrawLine(ForePen.Info, xR - 5, yB - 6, xR - 4, yB - 6);
                g.DrawLine(ForePen.Info, xR - 5, yB - 5, xR - 2, yB - 5);
                g.DrawLine(ForePen.Info, xR - 5, yB - 4, xR, yB - 4);
                g.DrawLine(ForePen.Info, xR - 5, yB - 3, xR, yB - 3);
                g.DrawLine(ForePen.Info, xR - 5, yB - 2, xR - 2, yB - 2);
                g.DrawLine(ForePen.Info, xR - 5, yB - 1, xR - 4, yB - 1);
                return;
            }

            // Triangle pointing down at the cursor position.
            g.DrawLine(ForePen.Info, x - 3, yB - 5, x - 3, yB - 6);
            g.DrawLine(ForePen.Info, x - 2, yB - 3, x - 2, yB - 6);
            g.DrawLine(ForePen.Info, x - 1, yB - 1, x - 1, yB - 6);
            g.DrawLine(ForePen.Info, x, yB, x, yB - 6);
            g.DrawLine(ForePen.Info, x + 1, yB - 1, x + 1, yB - 6);
            g.DrawLine(ForePen.Info, x + 2, yB - 3, x + 2, yB - 6);
            g.DrawLine(ForePen.Info, x + 3, yB - 5, x + 3, yB - 6);
        }

        /// <summary>
        /// Draws the cursor lines with the dashed fore pen.
        /// </summary>
        public void DrawCursors(DoubleBufferPanel.DrawBuffer g, Rectangle r)
        {
            // Draws a vertical line across the whole rectangle at each cursor position from
            // ViewData. The first line is skipped if it lies left of the area, later ones are
            // skipped beyond the right edge, and a position equal to the one before it, such as a
            // lone cursor, is drawn only once.
            if (_collapsed || r.Width <= 0 || r.Height <= 0)
                return;

            var views = ViewData;
            if (views.Length == 0)
                return;

            // The translation is undone by hand at the end, because this method does not open a
            // DrawBuffer container.
            if (r.Left != 0 || r.Top != 0)
                g.TranslateTransform(r.Left, r.Top);

            var xL = 0;
            var xR = r.Width - 1;
            var yT = 0;
            var yB = r.Height - 1;

            var prev = views[0].From;
            if (prev >= xL)
                g.DrawLine(ForePenDashed, prev, yT, prev, yB);

            for (var i = 0; i < views.Length; i++)
            {
                var till = views[i].Till;
                if (prev != till && till <= xR)
                    g.DrawLine(ForePenDashed, till, yT, till, yB);
                prev = till;
            }

            if (r.Left != 0 || r.Top != 0)
                g.TranslateTransform(-r.Left, -r.Top);
        }

        /// <summary>
        /// Draws the cursor lines with the given pen.
        /// </summary>
        public void DrawCursorsBackground(DoubleBufferPanel.DrawBuffer g, Rectangle r, PenDescr color)
        {
            // Uses the same line logic as DrawCursors but with a pen given by the caller; the two
            // methods have to stay in step if the rules change.
            if (_collapsed || r.Width <= 0 || r.Height <= 0)
                return;

            var views = ViewData;
            if (views.Length == 0)
                return;

            if (r.Left != 0 || r.Top != 0)
                g.TranslateTransform(r.Left, r.Top);

            var xL = 0;
            var xR = r.Width - 1;
            var yT = 0;
            var yB = r.Height - 1;

            var prev = views[0].From;
            if (prev >= xL)
                g.DrawLine(color, prev, yT, prev, yB);

            for (var i = 0; i < views.Length; i++)
            {
                var till = views[i].Till;
                if (prev != till && till <= xR)
                    g.DrawLine(color, till, yT, till, yB);
                prev = till;
            }

            if (r.Left != 0 || r.Top != 0)
                g.TranslateTransform(-r.Left, -r.Top);
        }

        /// <summary>
        /// Goto and Remove are created empty here; _ShowMenu refills their drop-downs each time the
        /// menu opens.
        /// </summary>
        protected void _InitMenu()
        {
            _menu = new ContextMenuStrip();

            _subMenuGoto = new LocalizedMenuItem(localiz_MenuItemGoto, _menu);
            _subMenuRemove = new LocalizedMenuItem(localiz_MenuItemRemove, _menu);
            _menuItemRemoveAll = new LocalizedMenuItem(localiz_MenuItemRemoveAll, _menu);
            _menuSeparator = new ToolStripSeparator();
            _menuItemEdit = new LocalizedMenuItem(localiz_MenuItemEdit, _menu);

            MenuBuilder.CreateCloseMenuItem(_menu);

            _menu.Items.Add(_subMenuGoto);
            _menu.Items.Add(_subMenuRemove);
            _menu.Items.Add(_menuItemRemoveAll);
            _menu.Items.Add(_menuSeparator);
            _menu.Items.Add(_menuItemEdit);

            _menuItemRemoveAll.Click += _menuItemRemoveAll_Click;
            _menuItemEdit.Click += _menuItemEdit_Click;
        }

        protected void _ShowMenu(Point location)
        {
            // No menu is shown when there are no cursors.
            if (_cursors.Count == 0) return;

            var items = new List<MenuBuilder.ItemInfo>();

            // Up to ten cursors are listed directly. Larger lists are split into groups of ten: 23
            // cursors gives catCount 2, which is raised to 3 because 2 * 10 < 23.
            if (_cursors.Count <= 10)
            {
                for (var i = 0; i < _cursors.Count; i++)
                {
                    var axisValue = _cursors[i];
                    var text = _axis.FormatValue(axisValue);
                    // Each item is built from the cursor value, which the state handlers expect to
                    // find as a double in item.Tag.
                    var item = new MenuBuilder.ItemInfo(axisValue, text, "");

                    items.Add(item);
                }
            }
            else
            {
                var catCount = _cursors.Count / 10;
                if (catCount * 10 < _cursors.Count) catCount++;
                for (var ci = 0; ci < catCount; ci++)
                {
                    var idxStart = ci * 10;
                    var catName = String.Format("Cursors {0}-{1}", idxStart + 1, idxStart + 10);
                    for (var ii = 0; ii < 10; ii++)
                    {
                        var index = idxStart + ii;
                        if (index >= _cursors.Count) break;
                        var axisValue = _cursors[index];
                        var text = _axis.FormatValue(axisValue);
                        var item = new MenuBuilder.ItemInfo(axisValue, text, catName);

                        items.Add(item);
                    }
                }
            }

            // Create the second list of the same menu items.

            var itemsWithStates = new List<MenuBuilder.ItemInfo> (items.Count);
            // The Remove list gets clones so that checking an item there does not check the same
            // item in the Goto list. The association lets the Remove handler recolour the matching
            // Goto item.
            foreach (var item in items)
            {
                // Make clone to have no mutual Checked state.

                var itemClone = item.Clone();
                itemClone.Associations.Add(item);

                itemsWithStates.Add(itemClone);
            }

            // Destroy previous menu items. Help GC to release resources.

            MenuBuilder.DestroyMenu(_subMenuGoto.DropDown, false);
            MenuBuilder.DestroyMenu(_subMenuRemove.DropDown, false);

            // Create menu builders.

            var mb1 = new MenuBuilder(items, closeOnItemClick:true);
            // The Remove list stays open on click, so several cursors can be toggled in one visit.
            var mb2 = new MenuBuilder(itemsWithStates, closeOnItemClick:false);

            // Add items.

            mb1.AppendMenuItemsTo(_subMenuGoto.DropDown);
            mb2.AppendMenuItemsTo(_subMenuRemove.DropDown);

            // Set callbacks for State changed.

            mb1.OnItemStateChanged += _MenuItemStateChanged_Goto;
            mb2.OnItemStateChanged += _MenuItemStateChanged_Remove;

            // Update other menu items.

            _menuSeparator.Visible = _allowCursorsForm;
            // The separator and the Edit item show only when the cursor form is allowed.
            _menuItemEdit.Visible = _allowCursorsForm;

            _menu.Show(location);
        }

        /// <summary>
        /// Called at click the menu of cursors and at the selection change.
        /// </summary>
        /// <param name="item">Pressed menu</param>
        protected void _MenuItemStateChanged_Goto(MenuBuilder.ItemInfo item)
        {
            // Items without a double Tag are ignored.
            if (!(item.Tag is double))
                return;

            var value = (double)item.Tag;
            var minAxisPoint = 0;
            var maxAxisPoint = _axis.Length - 1;
            var axisPoint = (int)(_axis.ValueToScreenSaturated(value));
            // A cursor that is already on screen leaves the view as it is. Otherwise the axis view
            // is set so the value sits at the middle pixel, and the update reports that the view
            // changed.
            if (axisPoint < minAxisPoint || axisPoint > maxAxisPoint)
            {
                axisPoint = (minAxisPoint + maxAxisPoint) / 2;
                _axis.SetView(value, value, axisPoint, axisPoint);

                if (CursorsUpdated != null)
                    CursorsUpdated(this, true);
            }
        }

        /// <summary>
        /// Called at delete menu of cursors and at the selection change.
        /// </summary>
        /// <param name="item">Pressed menu</param>
        protected void _MenuItemStateChanged_Remove(MenuBuilder.ItemInfo item)
        {
            if (!(item.Tag is double))
                return;

            var value = (double)item.Tag;
            // Removal works as a toggle: a checked item removes its cursor and an unchecked item
            // adds it back. Each of these calls already raises CursorsUpdated, so listeners get a
            // second update below.
            if (!item.Checked)
                AddCursor(value);
            else
                RemoveCursor(value);

            // Goto items whose cursor was removed are shown in red and get the normal text color
            // back when the cursor is restored.
            foreach (var i in item.Associations)
            {
                ((MenuBuilder.MenuItemInfo)i).ForeColor = item.Checked ? Color.Red : SystemColors.ControlText;
            }

            if (CursorsUpdated != null)
                CursorsUpdated(this, false);
        }

        protected void _menuItemRemoveAll_Click(object sender, EventArgs e)
        {
            RemoveAllCursors();
        }

        protected void _menuItemEdit_Click(object sender, EventArgs e)
        {
            // The form is shown without blocking, owned by the panel, and placed at the panel's
            // lower-left corner on screen.
            var form = new CursorsForm(this);
            form.Show(_panel);
            form.Location = _panel.PointToScreen(new Point(0, _panel.Height));
        }

        void _panel_MouseUp(object sender, MouseEventArgs e)
        {
            if (sender != _panel)
                return;

            if (!_enabled)
                return;

            // Releasing the mouse keeps a dragged cursor where it is, and EndDrag merges it with
            // an equal neighbour.
            if (DragMode)
                EndDrag();

            // A right release on a cursor found by the last move removes it; anywhere else it
            // opens the cursor menu at the pointer's screen position.
            if (e.Button == MouseButtons.Right)
            {
                if (!Double.IsNaN(_xMeasToolCursor))
                    RemoveCursor(_xMeasToolCursor);
                else
                    _ShowMenu(_panel.PointToScreen(e.Location));
            }

            // Clearing X makes the following MouseMove run despite the unchanged position, so the
            // tooltip and pointer reflect the changed cursors at once.
            _lastMouseLocation.X = -1;
            _panel_MouseMove(sender, e);
        }

        /// <summary>
        /// Gets the toolbar button to show or hide this measurement tool.
        /// </summary>
        internal ToolStripButton Button
        {
            get
            {
                // Created on first use; callers add it to their own tool strip.
                if (_button == null) _button = _CreateButton();
                return _button;
            }
        }

        protected ToolStripButton _CreateButton()
        {
            var button = new ToolStripButton();
            button.Tag = this;
            // CheckOnClick keeps the checked look in sync with clicks, while _button_Click toggles
            // Collapsed.
            button.CheckOnClick = true;
            button.Name = "tsbShowXMeasTool" + _Index.ToString(CultureInfo.InvariantCulture);
            button.Size = new Size(23, 22);
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.ImageTransparentColor = Color.Magenta;

            // With an image-only button the label is drawn into the image, and Text holds the
            // longer description.
            _UpdateButtonText(button);

            button.Click += _button_Click;
            return button;
        }

        private void _UpdateButtonText(ToolStripButton button)
        {
            // A fresh copy of the resource bitmap is made each time, so drawing the label never
            // changes the shared resource image and earlier labels do not pile up.
            button.Image = new Bitmap(Properties.Resources.XMeasTool);

            // Without an override the text is the localized prefix followed by ButtonText.
            if (_buttonToolTipOverride == null)
                button.Text = GraphControlLocalization.localiz_Menu_ShowXAxisMeasTool_Text.GetTranslation() + " " + ButtonText;
            else
                button.Text = _buttonToolTipOverride;

            using (var graphics = Graphics.FromImage(button.Image))
            using (var font = new Font("Tahoma", 7f, FontStyle.Bold))
            using (var format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Near;

                // The rectangle starts 2 pixels above the image, pulling the top-aligned label up
                // by that much.
                var rect = new RectangleF(0f, -2f, button.Image.Size.Width, button.Image.Size.Height + 2);

                using (Brush brush = new SolidBrush(_buttonTextColor))
                {
                    graphics.DrawString(ButtonText, font, brush, rect, format);
                }
            }
        }

        private void _button_Click(object sender, EventArgs e)
        {
            // Clicks from any other button are ignored.
            if (sender as ToolStripButton != _button)
                return;

            Collapsed = !Collapsed;
        }

        /// <summary>
        /// Gets or sets the maximal number of cursors.
        /// </summary>
        public int MaxCursorsCount
        {
            get { return _maxCursorsCount; }
            set
            {
                // The value must be positive. Lowering it removes cursors from the high end of the
                // sorted list: 5 cursors with a new limit of 3 keep indices 0 to 2. No
                // CursorsUpdated is raised for this trimming.
                if (_maxCursorsCount == value) return;
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", value, "Positive value expected.");

                lock (this)
                {
                    _maxCursorsCount = value;
                    if (_cursors.Count < value) return;
                    _cursors.RemoveRange(value, _cursors.Count - value);
                    _modified = true;
                }
            }
        }

        /// <summary>
        /// Gets the number of cursors.
        /// </summary>
        public int CursorCount { get { return _cursors.Count; } }

        /// <summary>
        /// Gets a copy of the sorted cursor values.
        /// </summary>
        public List<double> Cursors
        {
            get
            {
                lock (this)
                {
                    // Returns a snapshot taken under the lock, so callers can enumerate it while
                    // cursors change.
                    return new List<double>(_cursors);
                }
            }
        }

        /// <summary>
        /// Replaces all cursors by the given values.
        /// </summary>
        public bool SetCursors(IList<double> axisValues)
        {
            // If the list already matches the input element by element, nothing changes, no event
            // is raised and the method returns true. Otherwise each value goes through _AddCursor,
            // which sorts and drops invalid or duplicate values and values past the limit. [3, 1,
            // 1] gives [1, 3] and returns false, and the event is still raised.
            var result = true;

            lock (this)
            {
                if (_cursors.Count == 0 && axisValues.Count == 0)
                    return true;

                if (_cursors.Count == axisValues.Count)
                {
                    var changed = false;
                    for (var i = 0; i < axisValues.Count; i++)
                    {
                        if (_cursors[i] != axisValues[i])
                        {
                            changed = true;
                            break;
                        }
                    }
                    if (!changed)
                        return true;
                }

                _cursors.Clear();
                for (var i = 0; i < axisValues.Count; i++)
                    result &= _AddCursor(axisValues[i]);

                _modified = true;
            }

            if (CursorsUpdated != null)
                CursorsUpdated(this, false);

            return result;
        }

        /// <summary>
        /// Raises CursorsUpdated only when the cursor was actually added.
        /// </summary>
        public bool AddCursor(double axisValue)
        {
            if (!_AddCursor(axisValue))
                return false;

            if (CursorsUpdated != null)
                CursorsUpdated(this, false);

            return true;
        }

        private bool _AddCursor(double axisValue)
        {
            // Values that Check.Valid rejects are never stored.
            if (!Check.Valid(axisValue))
                return false;

            lock (this)
            {
                if (_cursors.Count == _maxCursorsCount)
                    return false;

                // Duplicates are rejected, except during a drag, when the dragged cursor may land
                // on another cursor's value; EndDrag later merges the two. Inserting at the
                // complement of a missing BinarySearch result keeps the list sorted.
                var index = _cursors.BinarySearch(axisValue);
                if (!_drag && index >= 0)
                    return false;
                if (index < 0)
                    index = ~index;

                _cursors.Insert(index, axisValue);
                _modified = true;
                return true;
            }
        }

        public bool RemoveCursor(double axisValue)
        {
            // Only an exact value match is removed.
            return RemoveCursor(axisValue, 0);
        }

        /// <summary>
        /// distance is in screen pixels: the nearest cursor within that distance of axisValue is
        /// removed, as _FindCursorAt decides.
        /// </summary>
        internal bool RemoveCursor(double axisValue, int distance)
        {
            if (!Check.Valid(axisValue) || distance < 0)
                return false;

            lock (this)
            {
                var index = _FindCursorAt(axisValue, distance);
                if (index < 0)
                    return false;

                _cursors.RemoveAt(index);
                _modified = true;
            }

            if (CursorsUpdated != null)
                CursorsUpdated(this, false);

            return true;
        }

        public void RemoveAllCursors()
        {
            lock (this)
            {
                // Nothing is raised when the list is already empty.
                if (_cursors.Count == 0)
                    return;

                _cursors.Clear();
                _modified = true;
            }

            if (CursorsUpdated != null)
                CursorsUpdated(this, false);
        }

        /// <summary>
        /// Moves a cursor by removing it and inserting newValue at its sorted place, so the cursor
        /// may change its position in the list. The same value returns true without an event.
        /// MoveDragTo calls this while holding the same lock, which works because the lock is
        /// re-entrant on one thread.
        /// </summary>
        public bool MoveCursor(double curValue, double newValue)
        {
            lock (this)
            {
                var index = _FindCursorAt(curValue, 0);
                if (index < 0)
                    return false;
                if (curValue == newValue)
                    return true;

                _cursors.RemoveAt(index);
                _modified = true;

                // If re-adding fails, the cursor is put back at its old place, and no update
                // event is raised.
                if (!_AddCursor(newValue))
                {
                    _cursors.Insert(index, curValue);
                    return false;
                }
            }

            if (CursorsUpdated != null)
                CursorsUpdated(this, false);

            return true;
        }

        /// <summary>
        /// Finds the two cursors that enclose the given value.
        /// </summary>
        public bool GetMeasureAt(double axisValue, out double resultLeft, out double resultRight)
        {
            // Returns the two neighbouring cursors around a value that lies strictly inside the
            // cursor range and is not a cursor itself. With cursors [1, 4, 9] and value 5,
            // BinarySearch yields ~2, giving left 4 and right 9. The values 4, 1 or 10 return
            // false.
            resultLeft = 0d;
            resultRight = 0d;

            if (!Check.Valid(axisValue))
                return false;

            lock (this)
            {
                if (_cursors.Count == 0 || axisValue <= _cursors[0] || axisValue >= _cursors[_cursors.Count - 1])
                    return false;

                var index = _cursors.BinarySearch(axisValue);
                if (index >= 0)
                    return false;

                index = ~index;
                if (index <= 0 || index >= _cursors.Count)
                    return false;

                resultLeft = _cursors[index - 1];
                resultRight = _cursors[index];
                return true;
            }
        }

        /// <summary>
        /// Finds the cursor at the given value within the given distance in pixels.
        /// </summary>
        public bool FindCursorAt(double axisValue, int distance, out double result)
        {
            // result is NaN when no cursor is close enough.
            result = double.NaN;

            lock (this)
            {
                var index = _FindCursorAt(axisValue, distance);
                if (index < 0)
                    return false;

                result = _cursors[index];
                return true;
            }
        }

        /// <summary>
        /// Returns the index of an exact match first. With distance 0 nothing else matches;
        /// otherwise the pixel distance to the neighbours on both sides is compared, and the left
        /// one wins ties. Cursors at pixels 100 and 104 with the value at 102 and distance 2 give
        /// the left index. At 103 the left is 3 pixels away and the right 1, so the right index is
        /// returned.
        /// </summary>
        protected int _FindCursorAt(double axisValue, int distance)
        {
            if (!Check.Valid(axisValue) || distance < 0)
                return -1;

            lock (this)
            {
                if (_cursors.Count == 0)
                    return -1;

                var index = _cursors.BinarySearch(axisValue);
                if (index >= 0)
                    return index;
                if (distance == 0)
                    return -1;

                index = ~index;

                var distLeft = double.PositiveInfinity;
                var distRight = double.PositiveInfinity;
                if (index > 0)
                    distLeft = Math.Abs(_axis.ValueToScreen(axisValue) - _axis.ValueToScreen(_cursors[index - 1]));
                if (index < _cursors.Count)
                    distRight = Math.Abs(_axis.ValueToScreen(axisValue) - _axis.ValueToScreen(_cursors[index]));

                if (distLeft <= distance && distLeft <= distRight)
                    return index - 1;
                if (distRight <= distance && distRight < distLeft)
                    return index;

                return -1;
            }
        }

        public bool BeginDrag(double axisValue)
        {
            lock (this)
            {
                // A drag can start only on an exact cursor value; that value is recorded as both
                // the origin and the current position.
                var index = _FindCursorAt(axisValue, 0);
                if (index < 0)
                    return false;

                _dragFrom = _dragCurr = _cursors[index];
                _drag = true;
                return true;
            }
        }

        public bool MoveDragTo(ref double axisValue)
        {
            // axisValue is passed by ref, so the caller gets the verified or tick-snapped value
            // even when no drag is active.
            var verified = false;
            if (OnCursorPositionVerify != null)
            {
                axisValue = OnCursorPositionVerify(this, axisValue);
                verified = true;
            }

            lock (this)
            {
                double tickValue;
                if (!verified && _axis.FindScaleTickValueAt(axisValue, 2, out tickValue))
                    axisValue = tickValue;

                if (!_drag)
                    return false;

                // If the move fails, for example on a value that Check.Valid rejects, the whole
                // drag is cancelled and the cursor goes back to its origin.
                if (!MoveCursor(_dragCurr, axisValue))
                {
                    CancelDrag();
                    return false;
                }

                _dragCurr = axisValue;
                return true;
            }
        }

        public void CancelDrag()
        {
            lock (this)
            {
                // Moves the cursor back to where the drag started before ending the drag.
                if (_dragCurr != _dragFrom)
                    MoveCursor(_dragCurr, _dragFrom);

                EndDrag();
            }
        }

        public void EndDrag()
        {
            lock (this)
            {
                // When the drag moved the cursor, an equal value next to it is removed, so the
                // list holds no duplicate once dragging stops.
                if (_dragCurr != _dragFrom)
                {
                    // Merge the dragged cursor with an equal neighbour.
                    var index = _FindCursorAt(_dragCurr, 0);
                    if (index >= 0 && index + 1 < _cursors.Count && _cursors[index] == _cursors[index + 1])
                        _cursors.RemoveAt(index + 1);
                }

                // _drag is cleared last, after which _AddCursor rejects duplicates again.
                _dragFrom = double.NaN;
                _dragCurr = double.NaN;
                _drag = false;
            }
        }

        public bool DragMode { get { return _drag; } }

        public event EventHandler CollapsedChanged;
        public event EventHandler EnabledChanged;
        public event OnCursorsUpdated CursorsUpdated;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Changing this sets _modified and raises EnabledChanged, while panel behaviour
                // picks up the new value on the next mouse event.
                if (_enabled == value) return;
                _enabled = value;
                _modified = true;

                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        public bool AllowCursorsForm
        {
            // Read when the menu opens to show or hide the Edit item.
            get { return _allowCursorsForm; }
            set { _allowCursorsForm = value; }
        }

        public bool Collapsed
        {
            get { return _collapsed; }
            set
            {
                // Setting _modified makes sure ViewData rebuilds after the strip is shown again.
                if (_collapsed == value) return;
                _collapsed = value;
                _modified = true;

                if (CollapsedChanged != null)
                    CollapsedChanged(this, EventArgs.Empty);
            }
        }

        public int GetHeight(DoubleBufferPanel.DrawBuffer g)
        {
            // The strip takes no space when collapsed. Otherwise it is the label height plus the
            // part of the cursor number that rises above the label's middle: label 14 and number
            // 12 give 14 + max(0, 12 - 7) = 19.
            if (_collapsed)
                return 0;

            var labelHeight = GetLabelTextHeight(g);
            var cursorIdxHeight = GetCursorIdxHeight(g);
            return labelHeight + Math.Max(0, cursorIdxHeight - labelHeight / 2);
        }

        public int GetLabelTextHeight(DoubleBufferPanel.DrawBuffer g)
        {
            return g.GetFontHeight(TextFont.Info, true);
        }

        public int GetCursorIdxHeight(DoubleBufferPanel.DrawBuffer g)
        {
            return g.GetFontHeight(CursorFont.Info, true);
        }

        /// <summary>
        /// Gets the screen intervals between the cursors.
        /// </summary>
        public ViewInfo[] ViewData
        {
            get
            {
                // A disposed or collapsed tool reports no views, so every draw method skips it.
                if (_disposed || _collapsed)
                    return new ViewInfo[0];

                _UpdateViewData();
                return _viewData.ToArray();
            }
        }

        private void _UpdateViewData()
        {
            // The cache is rebuilt only when the cursors or settings changed or the axis length or
            // range moved; this first check runs outside the lock.
            if (!_modified && _axisLength == _axis.Length && _axisMin == _axis.MinValue && _axisMax == _axis.MaxValue)
                return;

            lock (this)
            {
                _modified = false;
                _axisLength = _axis.Length;
                _axisMin = _axis.MinValue;
                _axisMax = _axis.MaxValue;

                _viewData.Clear();

                if (_cursors.Count == 0)
                    return;

                // Positions are floored screen coordinates from the saturating conversion.
                var prevPos = (int)Math.Floor(_axis.ValueToScreenSaturated(_cursors[0]));

                if (_cursors.Count == 1)
                {
                    // A lone cursor is shown only if it lies inside the axis range.
                    if (_axisMin <= _cursors[0] && _cursors[0] <= _axisMax)
                        _viewData.Add(new ViewInfo(prevPos));
                    return;
                }

                // Pairs are walked left to right. The walk stops once a left cursor is past the
                // axis maximum, pairs whose right cursor is below the minimum are skipped, and
                // prevPos moves forward in every case. With cursors [1, 5, 20] and range 0 to 10,
                // both pairs are kept, and the second reaches past the right edge where DrawPanel
                // draws an arrow.
                for (var i = 1; i < _cursors.Count; i++)
                {
                    if (_cursors[i - 1] > _axisMax)
                        return;

                    var pos = (int)Math.Floor(_axis.ValueToScreenSaturated(_cursors[i]));
                    if (_cursors[i] >= _axisMin)
                    {
                        var text = _axis.FormatValueDelta(_cursors[i], _cursors[i - 1], _axis.Precision);
                        _viewData.Add(new ViewInfo(i, prevPos, pos, text));
                    }
                    prevPos = pos;
                }
            }
        }

        #endregion

        #region Implementation - Version 1

        /// <summary>
        /// Written first by SerializeProperties; DeserializeProperties skips data with a lower
        /// version.
        /// </summary>
        private const int Version = 1;

        /// <summary>
        /// Set by most state changes and cleared by _UpdateViewData. Starts true so the first
        /// ViewData read builds the cache.
        /// </summary>
        bool _modified = true;

        public bool Modified { get { return _modified; } }

        public Color ForeColor
        {
            get { return ForePen.Info.Color; }
            set
            {
                // A pen that comes from the theme is replaced by a new ThemePen carrying the
                // cloned info, so the shared theme element stays unchanged; a pen without an ID is
                // changed in place.
                if (ForePen.Info.Color == value) return;

                var info = ForePen.Info.Clone();
                info.Color = value;

                if (ForePen.ID != null)
                    ForePen = new ThemePen(null, ForePen.Name, info);
                else
                    ForePen.Info = info;
            }
        }

        private PenDescrModif _forePenDashed;
        private PenDescr ForePenDashed
        {
            get
            {
                if (_forePenDashed == null)
                {
                    // The dash pattern is 2 on and 4 off. The offset argument is 3 for an odd
                    // _Index and 0 for an even one, so tools with neighbouring indexes get
                    // different offsets. The dashed pen is derived from the current fore pen on
                    // every access, so color and width changes carry over.
                    _forePenDashed = new PenDescrModif(
                        parent => new DashPenDescr(parent.Color, parent.Width, _Index % 2 * 3, new [] { 2f, 4f }));
                }

                return _forePenDashed.GetPen(ForePen.Info);
            }
        }

        public Color BackColor
        {
            get { return BackBrush.Info.Color; }
            set
            {
                // Same rule as ForeColor: a brush from the theme is replaced by a new one with
                // cloned info, and a brush without an ID is changed in place.
                if (BackBrush.Info.Color == value) return;

                var info = BackBrush.Info.Clone();
                info.Color = value;

                if (BackBrush.ID != null)
                    BackBrush = new ThemeBrush(null, BackBrush.Name, info);
                else
                    BackBrush.Info = info;
            }
        }

        /// <summary>
        /// Updates brush and font references to refer most actual objects.
        /// </summary>
        public void UpdateStyleFromTheme(Theme theme)
        {
            // Pen

            if (ForePen == null)
                ForePen = theme.FindElementByID<ThemePen>(GraphControlTheme.AxisToolForePenID);
            else if (ForePen.ID != null)
                ForePen = theme.FindElementByID<ThemePen>(ForePen.ID);

            // Brush

            if (BackBrush == null)
                BackBrush = theme.FindElementByID<ThemeBrush>(GraphControlTheme.AxisToolBackBrushID);
            else if (BackBrush.ID != null)
                BackBrush = theme.FindElementByID<ThemeBrush>(BackBrush.ID);

            // Fonts

            if (TextFont == null)
                TextFont = theme.FindElementByID<ThemeFont>(GraphControlTheme.AxisToolFontID);
            else if (TextFont.ID != null)
                TextFont = theme.FindElementByID<ThemeFont>(TextFont.ID);

            // Each element follows one rule: null gets the default graph theme ID, an element with
            // an ID is looked up again by that ID in the given theme, and an element without an ID
            // is a custom setting and is kept. Custom colors therefore survive a theme change.
            if (CursorFont == null)
                CursorFont = theme.FindElementByID<ThemeFont>(GraphControlTheme.AxisToolCursorFontID);
            else if (CursorFont.ID != null)
                CursorFont = theme.FindElementByID<ThemeFont>(CursorFont.ID);
        }

        // Does copying with no links to template.
        // All of the new colors, brushes and pens don't have IDs.
        // Just create copy with right external style object if
        // possible (with ID).
        protected void _CopyThemeElementsReferences(AxisMeasureTool template)
        {
            // Elements with an ID are shared with the template so they follow theme updates;
            // elements without an ID are cloned so later edits do not reach the template.
            BackBrush = template.BackBrush.ID != null ? template.BackBrush : (ThemeBrush)template.BackBrush.Clone();
            ForePen = template.ForePen.ID != null ? template.ForePen : (ThemePen)template.ForePen.Clone();
            TextFont = template.TextFont.ID != null ? template.TextFont : (ThemeFont)template.TextFont.Clone();
            CursorFont = template.CursorFont.ID != null ? template.CursorFont : (ThemeFont)template.CursorFont.Clone();
        }

        /// <summary>
        /// Only prepares the localizations; _axis stays null and _Index stays 0.
        /// </summary>
        protected AxisMeasureTool()
        {
            _InitializeLocalizations();
        }

        #region Implementation - ISerializable

        /// <summary>
        /// In derived classes must return:
        ///  (1) newVersion = base.GetVersion();
        ///  (2) and (since version 2) this.each_derived_class_version + newVersion if new properties are not added into this class
        /// </summary>
        public int GetVersion()
        {
            // Written as the first value of the stream and checked first when reading.
            return Version;
        }

        /// <summary>
        /// In derived class must return own and base classes (base(base(...))) TypeIDs.
        /// </summary>
        /// <returns></returns>
        public int GetTypeId()
        {
            return TypeID;
        }

        /// <summary>
        /// Type identifier computed as the hash of a fixed type-name string.
        /// </summary>
        static readonly int TypeID = "GraphComponent.Axes.MeasTools.AxisMeasureTool".GetHashCode();

        /// <summary>
        /// In derived class must return:
        ///  (1) base.GetSize() + AdditionalPropsSize
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // Must add up the same values that SerializeProperties writes: the version, two flags,
            // the limit, the cursor count with one double per cursor, and the four style elements.
            return
                Serializer.GetSize(Version) +
                Serializer.GetSize(_enabled) +
                Serializer.GetSize(_collapsed) +
                Serializer.GetSize(_maxCursorsCount) +
                Serializer.GetSize(_cursors.Count) + Serializer.GetSize(default(double)) * _cursors.Count +
                Serializer.GetSize(ForePen) +
                Serializer.GetSize(BackBrush) +
                Serializer.GetSize(TextFont) +
                Serializer.GetSize(CursorFont);
        }

        /// <summary>
        /// Never override, create factory method for creating Serializer
        /// and implement serialization code in SerializeProperties.
        /// </summary>
        /// <param name="binWriter"></param>
        public void Serialize(BinaryWriter binWriter)
        {
            // The Serializer calls back into SerializeProperties with itself as the target.
            Serializer.Serialize(this, binWriter);
        }

        /// <summary>
        /// In derived class must be:
        /// (1) call this version at first line of implementation, serialize version at first:
        ///     base.SerializeProperties(s);
        /// (2) serialize derived class properties...
        /// </summary>
        public virtual void SerializeProperties(Serializer s)
        {
            // The serializer has to have been created for this same object; any other serializer
            // throws.
            if (!ReferenceEquals(s.ParentObject, this))
                throw new ArgumentException("Serializer must be created from this object!", "s");

            // The order of these writes must match DeserializeProperties and GetSize exactly.
            s.Write(Version);

            s.Write(_enabled);
            s.Write(_collapsed);
            s.Write(_maxCursorsCount);
            s.Write(_cursors.Count);
            foreach (var value in _cursors)
                s.Write(value);

            s.Write(ForePen);
            s.Write(BackBrush);
            s.Write(TextFont);
            s.Write(CursorFont);
        }

        /// <summary>
        /// In derived class must be:
        /// (1) call this version at first line of implementation:
        ///     base.DeserializeProperties(s);
        /// (2) deserialize derived class properties...
        /// </summary>
        /// <param name="s"></param>
        public void DeserializeProperties(Deserializer s)
        {
            // reading version

            if (s.ReadInt32() < Version)
                return;

            // Data from an older version leaves every field unchanged. Fields are read in the same
            // order that SerializeProperties writes them.
            _enabled = s.ReadBoolean();
            _collapsed = s.ReadBoolean();
            _maxCursorsCount = s.ReadInt32();

            // Cursors are appended to whatever the list already holds, through AddCursor. The
            // limit read just before applies, duplicates and invalid values are dropped, and each
            // added cursor raises CursorsUpdated.
            var count = s.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                AddCursor(s.ReadDouble());
            }

            // Deserialized elements replace the theme references, so UpdateStyleFromTheme looks up
            // by ID again only those that carry one.
            ForePen = s.Read<ThemePen>();
            BackBrush = s.Read<ThemeBrush>();
            TextFont = s.Read<ThemeFont>();
            CursorFont = s.Read<ThemeFont>();
        }

        #endregion

        #endregion

        #region Implementation - Localization

        /// <summary>
        /// Static, so every tool shares one set of menu sentences.
        /// </summary>
        private static LocalizSentence localiz_MenuItemEdit;
        private static LocalizSentence localiz_MenuItemGoto;
        private static LocalizSentence localiz_MenuItemRemove;
        private static LocalizSentence localiz_MenuItemRemoveAll;

        private static void _InitializeLocalizations()
        {
            // The graph control's own localizations are set up first, since the button text uses
            // one of them.
            GraphControlLocalization.InitializeLocalizations();

            // Locking the shared localization manager lets only one thread create the sentences.
            // All four are assigned together, so a non-null Edit sentence means the others exist
            // as well.
            lock (LocalizationMan.Inst)
            {
                if (localiz_MenuItemEdit != null) return;

                if (localiz_MenuItemEdit == null) localiz_MenuItemEdit = new LocalizSentence(
                    "en", "Edit...",
                    "ru", "Редактировать...",
                    "de", "Bearbeiten...");
                if (localiz_MenuItemGoto == null) localiz_MenuItemGoto = new LocalizSentence(
                    "en", "Goto...",
                    "ru", "Перейти...",
                    "de", "Gehe zu...");
                if (localiz_MenuItemRemove == null) localiz_MenuItemRemove = new LocalizSentence(
                    "en", "Remove...",
                    "ru", "Удалить...",
                    "de", "Entfernen...");
                if (localiz_MenuItemRemoveAll == null) localiz_MenuItemRemoveAll = new LocalizSentence(
                    "en", "Remove All",
                    "ru", "Удалить все",
                    "de", "Alle entfernen");
            }
        }
        #endregion
    }
}
