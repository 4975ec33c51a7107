/*
 * Draws a header strip for a graph control. It shows one box per visible graph with the graph's
 * image and, depending on ViewType, its name and units, the value at the sight point, or both. The
 * owner's sight point event stores the latest data, and FillBoxes turns the owner's visible graphs
 * and that data into Box entries. GetHeight and DrawPanel size and paint those boxes, and the
 * panel's mouse handlers use the Bounds that DrawPanel stored to show tooltips and to make a
 * clicked graph active. Brushes, pens and fonts are either shared theme elements, which
 * UpdateStyleFromTheme reloads, or local copies with a null ID. Visibility and these style
 * elements go through the binary serializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using Altalia.Common;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph.SightPoint;
using Altalia.Serialization;
using Altalia.Themes;

namespace Altalia.GraphComponent.Graph.Headers
{
    public class HeaderTool: ISerializer
    {
        #region Static fields

        /// <summary>
        /// Shared by every instance: no wrapping, text centred vertically and cut with an ellipsis
        /// when the part rectangle is too narrow.
        /// </summary>
        private static readonly StringFormat _captionFormat;
        /// <summary>
        /// Starts as a copy of the caption format, so values use the same wrapping, alignment and
        /// trimming.
        /// </summary>
        private static readonly StringFormat _valueFormat;
        #endregion

        #region Creation, destroing

        static HeaderTool()
        {
            // Computed once per process from the literal type name and returned by GetTypeId for
            // the serializer.
            TypeID = "GraphComponent.Graph.Headers.HeaderTool".GetHashCode();

            _captionFormat = new StringFormat(StringFormatFlags.NoWrap);
            _captionFormat.LineAlignment = StringAlignment.Center;
            _captionFormat.Trimming = StringTrimming.EllipsisCharacter;
            _valueFormat = new StringFormat(_captionFormat);
        }

        /// <summary>
        /// Constructor performs initialization.
        /// </summary>
        /// <param name="owner">Instance of owner class</param>
        /// <exception cref="ArgumentNullException">Attribute owner equals null</exception>
        internal HeaderTool(GraphControlImpl owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            // The owner is kept for the instance's whole life; Dispose later unsubscribes from the
            // same owner event.
            _owner = owner;
            owner.SightPointDataChanged += SightPointDataChanged;
            // Loads the default header brushes, pens and fonts, because all style fields are null
            // before this call.
            UpdateStyleFromTheme(owner.Theme);
        }

        /// <summary>
        /// Constructor for deserialization.
        /// </summary>
        protected HeaderTool()
        {
        }

        /// <summary>
        /// Returns a copy bound to another owner, carrying over style, view type and visibility but
        /// not boxes, panel or sight point data.
        /// </summary>
        internal HeaderTool Clone(GraphControlImpl newOwner)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Header");
            }
            // The constructor subscribes to newOwner and loads newOwner's theme defaults; the next
            // line then replaces them with this instance's elements.
            HeaderTool res = new HeaderTool(newOwner);
            res._CopyThemeElementsReferences(this);
            res._viewType = _viewType;
            res._visible = _visible;
            // A fresh clone always reports itself as modified.
            res._modified = true;
            return res;
        }

        /// <summary>
        /// Performs disposing.
        /// </summary>
        internal virtual void Dispose()
        {
            // A second call returns here, so the owner event is never removed twice and the panel
            // is never disposed twice.
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            _owner.SightPointDataChanged -= SightPointDataChanged;
            // Going through the property raises VisibleChanged, so listeners see the header
            // disappear.
            Visible = false;

            if (_panel != null)
            {
                _panel.Dispose();
            }
            _panel = null;

            if (_toolTip != null)
            {
                _toolTip.Dispose();
            }
            _toolTip = null;
        }

        /// <summary>
        /// Gets attribute disposed of instance
        /// </summary>
        public bool Disposed
        {
            get
            {
                return _disposed;
            }
        }

        #endregion

        #region Panel

        /// <summary>
        /// Gets instance of Panel control
        /// </summary>
        internal Altalia.DoubleBufferPanel.DoubleBufferPanel Panel
        {
            get
            {
                // Created on first access only. The tooltip is also created there, so it exists
                // whenever a panel event can reach the handlers below.
                if (_panel == null)
                {
                    _panel = _CreatePanel();
                }
                return _panel;
            }
        }

        /// <summary>
        /// Create instance of Panel control
        /// </summary>
        /// <returns>Instance of Panel control</returns>
        protected Altalia.DoubleBufferPanel.DoubleBufferPanel _CreatePanel()
        {
            var panel = new Altalia.DoubleBufferPanel.DoubleBufferPanel();
            // Tag lets code that only holds the panel find this header instance.
            panel.Tag = this;
            panel.Dock = DockStyle.Fill;
            panel.Margin = Padding.Empty;
            panel.Name = "HeaderPanel";
            panel.MouseLeave += _panel_MouseLeave;
            panel.MouseDown += _panel_MouseDown;
            panel.MouseMove += _panel_MouseMove;
            panel.MouseUp += _panel_MouseUp;

            _toolTip = new ToolTip();
            _toolTip.Active = true;
            _toolTip.AutoPopDelay = 10000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 100;

            // Starts with no tooltip text; _panel_MouseMove sets the text once the pointer is over
            // a box.
            _toolTip.SetToolTip(panel, null);

            return panel;
        }

        private void _panel_MouseLeave(object sender, EventArgs e)
        {
            // Ignores events from any control other than the current panel.
            if (sender != _panel)
            {
                return;
            }

            _toolTip.Active = false;
            // Resets to the "no position" value so that re-entering at the same point still
            // recomputes the tooltip.
            _lastMouseLocation = new Point(-1, -1);
        }

        private void _panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender != _panel)
            {
                return;
            }
            // Skips work when the pointer has not really moved, since MouseMove can repeat for one
            // position.
            if (_lastMouseLocation == e.Location)
            {
                return;
            }

            _lastMouseLocation = e.Location;

            _toolTipText = null;
            // Uses the Bounds saved by the last DrawPanel call. If several boxes contain the
            // point, the last one wins; if none does, the text stays null.
            for (int i = 0; i < _boxes.Length; i++)
            {
                if (!_boxes[i].Bounds.Contains(e.Location))
                {
                    continue;
                }
                _toolTipText = _boxes[i].Caption;
                if ((ViewType == ViewTypes.Value)
                    || (ViewType == ViewTypes.CaptionAndValue))
                {
                    // With the value shown the tooltip reads like "Depth [m]=12.5"; with only the
                    // caption shown it is just the caption.
                    _toolTipText = _toolTipText + "=" + _boxes[i].Value;
                }
            }
            _toolTip.SetToolTip(_panel, _toolTipText);
            // Turns the tooltip off when the pointer is over no box or the box has no caption.
            _toolTip.Active = !string.IsNullOrEmpty(_toolTipText);
        }

        private void _panel_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender != _panel)
            {
                return;
            }
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            // A left click inside a box makes that box's graph the owner's active graph; the next
            // FillBoxes then marks that box active.
            for (int i = 0; i < _boxes.Length; i++)
            {
                if (_boxes[i].Bounds.Contains(e.Location))
                {
                    _owner.Graphs.ActiveItem = _boxes[i].Graph;
                    return;
                }
            }
        }

        private void _panel_MouseUp(object sender, MouseEventArgs e)
        {
            if (sender != _panel)
            {
                return;
            }
            // Invalidates the remembered position so the MouseMove call below always refreshes the
            // tooltip, even at the same point.
            _lastMouseLocation.X = -1;
            _panel_MouseMove(sender, e);
        }

        /// <summary>
        /// Draw header of graph.
        /// </summary>
        /// <param name="g">Buffer for drawing</param>
        /// <param name="r">Panel area</param>
        public void DrawPanel(DrawBuffer g, Rectangle r)
        {
            // A hidden header or an empty area paints nothing, not even the background.
            if (!_visible || r.Width <= 0 || r.Height <= 0)
            {
                return;
            }
            // Refreshes the boxes from the current graphs and sight point data before measuring
            // and painting.
            FillBoxes();
            // The container restores the transform and clip on exit, so the translation and clip
            // below do not leak into later drawing.
            using (new DrawBuffer.Container(g))
            {

                var rect = new Rectangle(0, 0, r.Width, r.Height);
                // After this, drawing is relative to the panel area's top-left corner, matching
                // the local Bounds given to the boxes.
                g.TranslateTransform(r.Left, r.Top);
                g.SetClip(rect, CombineMode.Intersect);
                g.FillRectangle(BackBrush.Info, rect);

                // The width each box could take if the area were shared equally with _boxSpan gaps
                // at both ends and between boxes. Example: width 400, three boxes, span 4 gives
                // (400 - 4*4) / 3 = 128.
                int bw = _boxes.Length == 0 ? 0 : (r.Width - (_boxes.Length + 1) * _boxSpan) / _boxes.Length;
                // When even that share cannot hold the border on both sides, no boxes are drawn
                // and only the background remains.
                if (bw > 2 * BorderPen.Info.Width)
                {
                    // Starts from the width remembered from earlier calls, so boxes do not shrink
                    // while the area is still wide enough.
                    int width = _boxWidth;
                    for (int i = 0; i < _boxes.Length; ++i)
                    {
                        width = Math.Max(width, GetBoxPreferredSize(g, _boxes[i]).Width);
                    }
                    // Caps at the equal share, so all boxes fit. With a 128 share and a widest
                    // preference of 90, every box is 90 wide.
                    width = Math.Min(width, bw);
                    _boxWidth = width;
                    // Every box gets the same width and the full area height, starting one pixel
                    // in from the left.
                    Rectangle boxRect = new Rectangle(1, 0, width, r.Height);
                    for (int i = 0; i < _boxes.Length; ++i)
                    {
                        _boxes[i].Bounds = boxRect;
                        // Next box starts after the width plus the gap; with width 90 the boxes
                        // start at x = 1, 95, 189.
                        boxRect.X += width + _boxSpan;
                        Draw(g, _boxes[i]);
                    }
                }
            }
        }

        #region ViewType

        /// <summary>
        /// Raised only when ViewType actually changes.
        /// </summary>
        public event EventHandler ViewTypeChanged;

        /// <summary>
        /// Gets/sets behaviour of drawing header
        /// </summary>
        public ViewTypes ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                if (_viewType == value)
                {
                    return;
                }
                _viewType = value;
                if (ViewTypeChanged != null)
                {
                    ViewTypeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Measures at least five zeros, so short or missing values keep a stable box width.
        /// Example: "12.5" is measured as "00000", while "1234.567" is measured as itself.
        /// </summary>
        internal Size GetValuePreferredSize(DrawBuffer g, Box box)
        {
            string templateValue = "00000";
            if (!string.IsNullOrEmpty(box.Value)
                && box.Value.Length > templateValue.Length)
            {
                templateValue = box.Value;
            }
            return Size.Ceiling(g.MeasureString(templateValue, ValueFont.Info));
        }

        internal Size GetCaptionPreferredSize(DrawBuffer g, Box box)
        {
            string text = box.Caption;
            // An empty caption is measured as "0", so the height is never zero.
            if (string.IsNullOrEmpty(text))
            {
                text = "0";
            }
            return Size.Ceiling(g.MeasureString(text, CaptionFont.Info));
        }

        /// <summary>
        /// Gives the box size needed to show the image, the text parts chosen by ViewType and the
        /// border on each side. DrawPanel uses the width, and GetHeight uses the height.
        /// </summary>
        internal Size GetBoxPreferredSize(DrawBuffer g, Box box)
        {
            Size imageSize = box.Graph.ImageSize;
            Size captionSize = GetCaptionPreferredSize(g, box);
            Size valueSize = GetValuePreferredSize(g, box);

            Size result = new Size();
            if (ViewType == ViewTypes.Caption)
            {
                // Caption view example: image 16x16 and caption 60x13 give width 16+60+2 = 78 and
                // height 16 before the border.
                result.Width = imageSize.Width + captionSize.Width + 2;
                result.Height = Math.Max(imageSize.Height, captionSize.Height);
            }
            else if (ViewType == ViewTypes.Value)
            {
                result.Width = imageSize.Width + valueSize.Width + 2;
                result.Height = Math.Max(imageSize.Height, valueSize.Height);
            }
            else if (AdvBoxLayout)
            {
                // Matches GetPartsOfBoxV2: caption beside the image on the first row, value on a
                // second row indented by a quarter of the image width.
                result.Width = Math.Max(imageSize.Width + captionSize.Width, valueSize.Width + imageSize.Width / 4) + 2;
                result.Height = Math.Max(imageSize.Height, captionSize.Height) + valueSize.Height;
            }
            else
            {
                // Matches GetPartsOfBox: caption and value stacked in equal halves to the right of
                // the image, so the height is twice the taller text.
                result.Width = imageSize.Width + Math.Max(captionSize.Width, valueSize.Width) + 2;
                result.Height = Math.Max(imageSize.Height, 2 * Math.Max(captionSize.Height, valueSize.Height));
            }
            // Reserves the wider of the two pens, so a box keeps its size when it becomes active.
            // Example: widths 1 and 2 add 2 on each side, so 78x16 becomes 82x20.
            int edge = (int)Math.Ceiling(Math.Max(ActiveBorderPen.Info.Width, BorderPen.Info.Width));
            result.Width += 2 * edge;
            result.Height += 2 * edge;
            return result;
        }

        /// <summary>
        /// Rebuilds one Box per visible graph, in the owner's order, with the current caption,
        /// sight point value and active flag. Bounds is left as it was, since DrawPanel sets it.
        /// </summary>
        internal void FillBoxes()
        {
            IList<GraphWrapper> graphs = _owner.Graphs.VisibleItems;
            GraphWrapper activeGraph = _owner.Graphs.ActiveItem;

            if (_boxes.Length != graphs.Count)
            {
                // Array.Resize keeps the existing entries up to the new length, so old Bounds stay
                // until the next draw.
                Array.Resize(ref _boxes, graphs.Count);
            }

            if (graphs.Count == 0)
            {
                return;
            }

            lock (this)
            {
                for (int i = 0; i < graphs.Count; ++i)
                {
                    // The caption is the graph name plus units in brackets when units exist, for
                    // example "Depth [m]".
                    string caption = graphs[i].Graph.Name;
                    if (!string.IsNullOrEmpty(graphs[i].Graph.Units))
                    {
                        caption = caption + " [" + graphs[i].Graph.Units + "]";
                    }
                    string value = null;
                    // ViewTypes is a flags enum, so this holds for both Value and CaptionAndValue.
                    // The sight point entry is matched by index, and only when it refers to the
                    // same graph.
                    if (((ViewType & ViewTypes.Value) != 0)
                        && (_sightPointData != null)
                        && (_sightPointData.Count > i)
                        && (_sightPointData[i].Graph == graphs[i].Graph))
                    {
                        double d = _sightPointData[i].Value;
                        // Values that fail Check.Valid leave the value null, and the box then
                        // shows no number.
                        if (Check.Valid(d))
                        {
                            value = graphs[i].Axis.FormatValue(d, graphs[i].Axis.ValueFormater);
                        }
                    }
                    _boxes[i].Active = graphs[i] == activeGraph;
                    _boxes[i].Caption = caption;
                    _boxes[i].Graph = graphs[i];
                    _boxes[i].Value = value;
                }
            }
        }

        /// <summary>
        /// Runs when the owner reports new sight point data. It only stores the data; the boxes
        /// pick it up on the next FillBoxes.
        /// </summary>
        private void SightPointDataChanged(object? sender, SightPointEventArgs e)
        {
            if(sender != _owner)
            {
                return;
            }

            // Takes the same lock as FillBoxes, so the data is never swapped while boxes are being
            // filled.
            lock (this)
            {
                _ = e.Position;
                _sightPointData = e.Data;
            }
        }

        /// <summary>
        /// Paints one box at its stored Bounds: caption, value and image in the rectangles given by
        /// the chosen layout, then the border.
        /// </summary>
        private void Draw(DrawBuffer g, Box box)
        {
            // Boxes smaller than 2x2 pixels are skipped, since there is no room for a border.
            if (box.Bounds.Width < 2 || box.Bounds.Height < 2)
            {
                return;
            }

            using (new DrawBuffer.Container(g))
            {
                Rectangle rect = new Rectangle(0, 0, box.Bounds.Width, box.Bounds.Height);
                if (box.Bounds.Left != 0 || box.Bounds.Top != 0)
                {
                    g.TranslateTransform(box.Bounds.Left, box.Bounds.Top);
                }

                g.SetClip(rect, CombineMode.Intersect);

                // Layout uses the wider of the two pens whether or not the box is active, so the
                // text and image do not move when the active graph changes.
                int borderEdge = (int)Math.Ceiling(Math.Max(ActiveBorderPen.Info.Width, BorderPen.Info.Width));

                // Either layout returns rectangles indexed by Box.Parts. A part with zero width or
                // height is not drawn, which is how the current ViewType hides the unused text.
                Rectangle[] logic = AdvBoxLayout ? box.GetPartsOfBoxV2(ViewType, borderEdge) : box.GetPartsOfBox(ViewType, borderEdge);
                Rectangle partRect = logic[(int)Box.Parts.Caption];
                if (partRect.Width > 0 && partRect.Height > 0)
                {
                    string text = box.Caption;
                    g.DrawString(text, CaptionFont.Info, TextBrush.Info, partRect, _captionFormat);
                }

                partRect = logic[(int)Box.Parts.Value];
                if (partRect.Width > 0 && partRect.Height > 0)
                {
                    string text = box.Value;
                    g.DrawString(text, ValueFont.Info, TextBrush.Info, partRect, _valueFormat);
                }

                partRect = logic[(int)Box.Parts.Image];
                if (partRect.Width > 0 && partRect.Height > 0)
                {
                    box.Graph.DrawImage(g, partRect);
                }

                // The border itself uses the width of the pen actually drawn: the active pen for
                // the active graph, the normal pen otherwise.
                borderEdge = (int)Math.Ceiling(box.Active ? (float)ActiveBorderPen.Info.Width : (float)BorderPen.Info.Width);

                Point[] points = GetBorderPoints(rect, borderEdge);

                ThemePen pen;
                if (box.Active)
                {
                    pen = ActiveBorderPen;
                }
                else
                {
                    pen = BorderPen;
                }
                g.DrawLines(pen.Info, points);
            }
        }

        /// <summary>
        /// Builds a closed outline nWidth by nHeight with each corner cut by a one-pixel step, then
        /// moves every point by the given offsets. The last two points repeat the first two, so the
        /// line is also drawn across the starting corner.
        /// </summary>
        private static Point[] GetBorderPoints(int nLeftEdge, int nTopEdge, int nWidth, int nHeight)
        {
            int nRight = nWidth;
            int nBottom = nHeight;

            Point[] points = new Point[]{
                new Point(nRight - 1, 0),
                new Point(nRight - 1, 1),
                new Point(nRight, 1),
                new Point(nRight, nBottom - 1),
                new Point(nRight - 1, nBottom - 1),
                new Point(nRight - 1, nBottom),
                new Point(1, nBottom),
                new Point(1, nBottom - 1),
                new Point(0, nBottom - 1),
                new Point(0, 1),
                new Point(1, 1),
                new Point(1, 0),
                new Point(nRight - 1, 0),
                new Point(nRight - 1, 1)
            };
            for (int i = 0; i < points.Length; ++i)
            {
                points[i].Offset(nLeftEdge, nTopEdge);
            }
            return points;
        }

        /// <summary>
        /// Insets the outline by half the pen width so the stroke lands inside the box. A zero
        /// width yields no points at all.
        /// </summary>
        private static Point[] GetBorderPoints(Rectangle rect, int borderSize)
        {
            if (borderSize == 0)
            {
                return new Point[0];
            }

            int delta = borderSize / 2;

            // Example: for a 100x40 box, width 2 gives an offset of 1 and a 98x38 outline, and
            // width 3 gives an offset of 1 and a 97x37 outline. An odd width loses one more pixel.
            if (borderSize % 2 == 0)
            {
                return GetBorderPoints(rect.Left + delta, rect.Left + delta, rect.Width - (2 * delta), rect.Height - (2 * delta));
            }
            else
            {
                return GetBorderPoints(rect.Left + delta, rect.Left + delta, rect.Width - (2 * delta) - 1, rect.Height - (2 * delta) - 1);
            }
        }

        #endregion

        #region Visible

        /// <summary>
        /// Raised only when Visible actually changes, including when Dispose hides the header.
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Gets/sets state of visible. (for header panel)
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible == value)
                {
                    return;
                }
                _visible = value;
                // A change of visibility marks the instance as modified.
                _modified = true;

                if (VisibleChanged != null)
                {
                    VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Get height of header panel for preparing.
        /// </summary>
        public int GetHeight(DrawBuffer g)
        {
            if (!_visible)
            {
                return 0;
            }
            FillBoxes();
            int res = 20;
            for (int i = 0; i < _boxes.Length; ++i)
            {
                res = Math.Max(res, GetBoxPreferredSize(g, _boxes[i]).Height);
            }
            return res;
        }

        /// <summary>
        /// Gets state of is modified of instance.
        /// </summary>
        public bool Modified
        {
            get
            {
                return _modified;
            }
        }

        #endregion

        #region Theme

        /// <summary>
        /// Gets/sets color of background of header area.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return BackBrush.Info.Color;
            }
            set
            {
                // The descriptor is cloned, so the new colour never changes a brush object other
                // instances might share.
                BrushDescr brushDescr = BackBrush.Info.Clone();
                brushDescr.Color = value;
                // A theme-bound brush is replaced by a new one with a null ID, so this header
                // stops following theme changes. An unbound brush just takes the new descriptor.
                if (BackBrush.ID != null)
                {
                    BackBrush = new ThemeBrush(null, BackBrush.Name, brushDescr);
                }
                else
                {
                    BackBrush.Info = brushDescr;
                }
            }
        }

        /// <summary>
        /// Gets/sets color of text in header.
        /// </summary>
        public Color TextColor
        {
            get
            {
                return TextBrush.Info.Color;
            }
            set
            {
                // Same rule as BackColor: a theme-bound brush becomes an unbound copy, and an
                // unbound one is changed in place.
                BrushDescr brushDescr = TextBrush.Info.Clone();
                brushDescr.Color = value;
                if (TextBrush.ID != null)
                {
                    TextBrush = new ThemeBrush(null, TextBrush.Name, brushDescr);
                }
                else
                {
                    TextBrush.Info = brushDescr;
                }
            }
        }

        /// <summary>
        /// Gets/sets color for header borders.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return BorderPen.Info.Color;
            }
            set
            {
                // Same rule as BackColor, applied to the normal border pen.
                PenDescr p = BorderPen.Info.Clone();
                p.Color = value;
                if (BorderPen.ID != null)
                {
                    BorderPen = new ThemePen(null, BorderPen.Name, p);
                }
                else
                {
                    BorderPen.Info = p;
                }
            }
        }

        /// <summary>
        /// Gets/sets color of border for active value box.
        /// </summary>
        public Color ActiveBorderColor
        {
            get
            {
                return ActiveBorderPen.Info.Color;
            }
            set
            {
                // Same rule as BackColor, applied to the pen of the active graph's box.
                PenDescr p = ActiveBorderPen.Info.Clone();
                p.Color = value;
                if (ActiveBorderPen.ID != null)
                {
                    ActiveBorderPen = new ThemePen(null, ActiveBorderPen.Name, p);
                }
                else
                {
                    ActiveBorderPen.Info = p;
                }
            }
        }

        /// <summary>
        /// For each style element: a null element gets the theme's default header element, a
        /// theme-bound one is looked up again by its ID in the given theme, and an unbound one with
        /// a null ID is kept as is.
        /// </summary>
        public void UpdateStyleFromTheme(Theme theme)
        {
            if (BackBrush == null)
            {
                BackBrush = theme.FindElementByID<ThemeBrush>(GraphControlTheme.HeaderBackBrushID);
            }
            else if (BackBrush.ID != null)
            {//Если ID не равен null, то элемент привязан к теме.
                BackBrush = theme.FindElementByID<ThemeBrush>(BackBrush.ID);
            }

            if (TextBrush == null)
            {
                TextBrush = theme.FindElementByID<ThemeBrush>(GraphControlTheme.HeaderTextBrushID);
            }
            else if (TextBrush.ID != null)
            {//Если ID не равен null, то элемент привязан к теме.
                TextBrush = theme.FindElementByID<ThemeBrush>(TextBrush.ID); ;
            }

            if (BorderPen == null)
            {
                BorderPen = theme.FindElementByID<ThemePen>(GraphControlTheme.HeaderBorderPenID);
            }
            else if (BorderPen.ID != null)
            {//Если ID не равен null, то элемент привязан к теме.
                BorderPen = theme.FindElementByID<ThemePen>(BorderPen.ID);
            }

            if (ActiveBorderPen == null)
            {
                ActiveBorderPen = theme.FindElementByID<ThemePen>(GraphControlTheme.HeaderActiveBorderPenID);
            }
            else if (ActiveBorderPen.ID != null)
            {//Если ID не равен null, то элемент привязан к теме.
                ActiveBorderPen = theme.FindElementByID<ThemePen>(ActiveBorderPen.ID);
            }

            if (CaptionFont == null)
            {
                CaptionFont = theme.FindElementByID<ThemeFont>(GraphControlTheme.HeaderCaptionFontID);
            }
            else if (CaptionFont.ID != null)
            {//Если ID не равен null, то элемент привязан к теме.
                CaptionFont = theme.FindElementByID<ThemeFont>(CaptionFont.ID);
            }

            if (ValueFont == null)
            {
                ValueFont = theme.FindElementByID<ThemeFont>(GraphControlTheme.HeaderValueFontID);
            }
            else if (ValueFont.ID != null)
            {//Если ID не равен null, то элемент привязан к теме.
                ValueFont = theme.FindElementByID<ThemeFont>(ValueFont.ID);
            }
        }

        /// <summary>
        /// Theme-bound elements are shared by reference, and unbound ones are cloned, so later
        /// colour changes on either header do not affect the other. Every element of the template
        /// must be non-null.
        /// </summary>
        protected void _CopyThemeElementsReferences(HeaderTool template)
        {
            BackBrush = (template.BackBrush.ID == null) ? (ThemeBrush)template.BackBrush.Clone() : template.BackBrush;
            TextBrush = (template.TextBrush.ID == null) ? (ThemeBrush)template.TextBrush.Clone() : template.TextBrush;
            BorderPen = (template.BorderPen.ID == null) ? (ThemePen)template.BorderPen.Clone() : template.BorderPen;
            ActiveBorderPen = (template.ActiveBorderPen.ID == null) ? (ThemePen)template.ActiveBorderPen.Clone() : template.ActiveBorderPen;
            CaptionFont = (template.CaptionFont.ID == null) ? (ThemeFont)template.CaptionFont.Clone() : template.CaptionFont;
            ValueFont = (template.ValueFont.ID == null) ? (ThemeFont)template.ValueFont.Clone() : template.ValueFont;
        }

        /// <summary>
        /// One header box: the graph it stands for, the texts to show, whether its graph is active,
        /// and its rectangle in panel coordinates as set by DrawPanel.
        /// </summary>
        internal struct Box
        {
            public GraphWrapper Graph;
            public string Caption;
            public string Value;
            public bool Active;
            public Rectangle Bounds;

            /// <summary>
            /// Gets logic rectangles in absolut coordinates
            /// </summary>
            /// <param name="viewType">View type</param>
            /// <param name="borderWidth">Border width</param>
            public Rectangle[] GetPartsOfBox(ViewTypes viewType, int borderWidth)
            {
                // One entry per Parts value. Parts not used by the view type stay empty
                // rectangles, which Draw skips.
                Rectangle[] result = new Rectangle[(int)Parts.Value + 1];
                var rect = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
                rect.Inflate(-borderWidth, -borderWidth);
                Size imageSize = Graph.ImageSize;

                // The image sits at the top-left inside the border, clipped to the inner area.
                result[(int)Parts.Image].Location = rect.Location;
                result[(int)Parts.Image].Width = Math.Min(rect.Width, imageSize.Width);
                result[(int)Parts.Image].Height = Math.Min(rect.Height, imageSize.Height);
                // Text starts after the full image width even when the image was clipped.
                rect.X += imageSize.Width;
                rect.Width -= imageSize.Width;
                if (viewType == ViewTypes.Caption)
                {
                    result[(int)Parts.Caption] = rect;
                }
                else if (viewType == ViewTypes.Value)
                {
                    result[(int)Parts.Value] = rect;
                }
                else
                {
                    // Caption and value share the width and split the height. Example: inner area
                    // (1,1,78,38) with a 16 pixel image gives caption (17,1,62,19) and value
                    // (17,20,62,19).
                    rect.Height /= 2;
                    result[(int)Parts.Caption] = rect;
                    result[(int)Parts.Value] = rect;
                    result[(int)Parts.Value].Y += rect.Height;
                }
                return result;
            }

            /// <summary>
            /// Gets logic rectangles in absolut coordinates
            /// </summary>
            /// <param name="viewType">View type</param>
            /// <param name="borderWidth">Border width</param>
            public Rectangle[] GetPartsOfBoxV2(ViewTypes viewType, int borderWidth)
            {
                Rectangle[] result = new Rectangle[(int)Parts.Value + 1];
                var rect = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
                rect.Inflate(-borderWidth, -borderWidth);
                Size imageSize = Graph.ImageSize;

                result[(int)Parts.Image].Location = rect.Location;
                result[(int)Parts.Image].Width = Math.Min(rect.Width, imageSize.Width);
                // In this layout the image rectangle spans the whole inner height unless both
                // texts are shown.
                result[(int)Parts.Image].Height = rect.Height;
                
                if (viewType == ViewTypes.Caption)
                {
                    rect.X += imageSize.Width;
                    rect.Width -= imageSize.Width;
                    result[(int)Parts.Caption] = rect;
                }
                else if (viewType == ViewTypes.Value)
                {
                    rect.X += imageSize.Width;
                    rect.Width -= imageSize.Width;
                    result[(int)Parts.Value] = rect;
                }
                else
                {
                    // Caption goes beside the image on the first row, and value goes on a second
                    // row under both, indented by a quarter of the image width. Example: inner
                    // area (1,1,78,38) with a 16x16 image gives caption (17,1,62,16) and value
                    // (5,17,74,22).
                    result[(int)Parts.Caption] = rect;
                    result[(int)Parts.Value] = rect;

                    result[(int)Parts.Image].Height = Math.Min(rect.Height, imageSize.Height);
                    result[(int)Parts.Caption].Width -= imageSize.Width;
                    result[(int)Parts.Caption].X += imageSize.Width;
                    result[(int)Parts.Caption].Height = result[(int)Parts.Image].Height;
                   

                    var padding = result[(int)Parts.Image].Width / 4; 
                    result[(int)Parts.Value].Height -= result[(int)Parts.Image].Height;
                    result[(int)Parts.Value].Y += result[(int)Parts.Image].Height;
                    result[(int)Parts.Value].Width -= padding;
                    result[(int)Parts.Value].X += padding;
                }
                return result;
            }
            /// <summary>
            /// The values are the indices into the arrays returned by GetPartsOfBox and
            /// GetPartsOfBoxV2, so the array size is Value + 1.
            /// </summary>
            public enum Parts
            {
                Image = 0,
                Caption = 1,
                Value = 2,
            }
        }

        /// <summary>
        /// Behaviour of drawing header of graph.
        /// </summary>
        [Flags]
        public enum ViewTypes
        {
            Caption = 1,
            Value = 2,
            CaptionAndValue = Caption | Value,
        }
        #endregion

            #endregion

        #region ISerilizable

        //Для сериализации
        public int GetVersion()
        {
            return _serializeVersion;
        }

        public int GetTypeId()
        {
            return TypeID;
        }

        /// <summary>
        /// Получить размер сериализованного объекта в байтах
        /// </summary>
        public int GetSize()
        {
            return  Serializer.GetSize(_serializeVersion) +
                    Serializer.GetSize(_visible) +
                    Serializer.GetSize(BackBrush) +
                    Serializer.GetSize(TextBrush) +
                    Serializer.GetSize(BorderPen) +
                    Serializer.GetSize(ActiveBorderPen) +
                    Serializer.GetSize(CaptionFont) +
                    Serializer.GetSize(ValueFont);
        }

        //Для сериализации
        public void Serialize(BinaryWriter binWriter)
        {
            // Serializer calls SerializeProperties on this object.
            Serializer.Serialize(this, binWriter);
        }

        /// <summary>
        /// Сериализация объекта в поток
        /// </summary>
        public virtual void SerializeProperties(Serializer s)
        {
            // Only a serializer whose ParentObject is this instance is accepted.
            if (s.ParentObject != this)
            {
                throw new ArgumentException("Serializer must be created from this object!", "s");
            }
            // Write order is version, visibility, then four theme elements and two fonts;
            // DeserializeProperties reads them in the same order.
            s.Write(_serializeVersion);
            s.Write(_visible);
            s.Write(BackBrush);
            s.Write(TextBrush);
            s.Write(BorderPen);
            s.Write(ActiveBorderPen);
            s.Write(CaptionFont);
            s.Write(ValueFont);
        }

        /// <summary>
        /// Выполнить десериализацию потока и разаполнить объект
        /// </summary>
        /// <param name="s">Ссылка на десериализатор</param>
        public void DeserializeProperties(Deserializer s)
        {
            // Stream version 1 or higher reads the fields. A version newer than _serializeVersion
            // raises FileLoadException after those reads.
            int version = s.ReadInt32();
            if (version >= 1)
            {
                _visible = s.ReadBoolean();
                BackBrush = s.Read<ThemeBrush>();
                TextBrush = s.Read<ThemeBrush>();
                BorderPen = s.Read<ThemePen>();
                ActiveBorderPen = s.Read<ThemePen>();
                CaptionFont = s.Read<ThemeFont>();
                ValueFont = s.Read<ThemeFont>();
            }
            if (version > _serializeVersion)
            {
                throw new FileLoadException();
            }
        }

        #endregion

        #region Fields
        /// <summary>
        /// Written first by SerializeProperties and compared against by DeserializeProperties.
        /// </summary>
        private const int _serializeVersion = 1;

        private static readonly int TypeID;

        private readonly GraphControlImpl _owner;

        private bool _disposed;

        /// <summary>
        /// Created lazily by the Panel property and released by Dispose.
        /// </summary>
        protected Altalia.DoubleBufferPanel.DoubleBufferPanel? _panel;

        private ToolTip? _toolTip;
        private string? _toolTipText;

        /// <summary>
        /// (-1, -1) means there is no remembered pointer position, so the next MouseMove always
        /// refreshes the tooltip.
        /// </summary>
        private Point _lastMouseLocation = new Point(-1, -1);
        /// <summary>
        /// Widest box width used so far. DrawPanel keeps it as a minimum and caps it at the current
        /// equal share.
        /// </summary>
        private int _boxWidth;

        private ViewTypes _viewType = ViewTypes.Caption;

        /// <summary>
        /// Selects GetPartsOfBoxV2 and the matching size formula in GetBoxPreferredSize.
        /// </summary>
        public bool AdvBoxLayout = false;

        /// <summary>
        /// One entry per visible graph after FillBoxes; empty before the first call.
        /// </summary>
        private Box[] _boxes = new Box[0];

        private bool _visible = true;
        private bool _modified = true;
        /// <summary>
        /// Gap in pixels between boxes and at both ends of the header, used by DrawPanel.
        /// </summary>
        private const int _boxSpan = 4;

        /// <summary>
        /// Latest sight point data, set under a lock by the owner event and read under the same
        /// lock by FillBoxes.
        /// </summary>
        private IList<SightPointInfo>? _sightPointData;

        /// <summary>
        /// Брашь для фона заголовка.
        /// В значении не может быть null.
        /// </summary>
        public ThemeBrush BackBrush;

        /// <summary>
        /// Брашь для текста в заголовке.
        /// В значении не может быть null.
        /// </summary>
        public ThemeBrush TextBrush;

        /// <summary>
        /// цвет рамок заголовков.
        /// В значении не может быть null.
        /// </summary>
        public ThemePen BorderPen;

        /// <summary>
        /// цвет рамки заголовка активной полки.
        /// В значении не может быть null.
        /// </summary>
        public ThemePen ActiveBorderPen;

        /// <summary>
        /// Шрифт для default заголовка.
        /// Required
        /// </summary>
        public ThemeFont CaptionFont;
        /// <summary>
        /// Шрифт для default значения.
        /// Required
        /// </summary>
        public ThemeFont ValueFont;
        #endregion
    }
}
