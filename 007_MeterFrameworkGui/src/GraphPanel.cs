/*
 * Hosts a docked graph control that plots one curve per GuiInput and keeps that pairing in a
 * dictionary, so the panel's add, update, select and delete calls all look up the graph wrapper
 * through it. Control events run the other way: colour and active-graph changes on a graph are
 * traced back to their input by searching the dictionary for the matching graph. A ThemeV3 tree is
 * copied into the control's own theme by path, and the same paths build the default theme and its
 * English and Russian labels. XML persistence writes the X axis, two X measurement tools,
 * per-curve Y axes and markers, and sight-point settings; reading restores curve state only for
 * inputs whose curves already exist. Nested types supply X-axis labels showing how much data lies
 * off screen, markers with a short leader line, and a plotter that can replace marker text with
 * the formatted Y value.
 */
using BrireDex.Theme;
using Altalia.GraphComponent;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Axes.MeasTools;
using Altalia.GraphComponent.Graph.Axes.Trackers;
using Altalia.GraphComponent.Graph.Axes.XLabels;
using Altalia.GraphComponent.Graph.Marker;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.ValueTypes;
using MeterFramework.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Panel that implements both XML interfaces, so its layout can be written to and read back
    /// from a settings node; its state lives in the graph control, the two measurement tools, the
    /// curve map and one saved view state.
    /// </summary>
    public class GraphPanel : BuiltInPanel, ValreNor.Xml.IXmlReadable, ValreNor.Xml.IXmlWritable
    {
        /// <summary>
        /// InitializeComponent must run first because every later line configures _GraphControl,
        /// which it creates; settings here override several designer values, such as the data
        /// update interval (250 in the designer, 10 here) and ShowToolStrip.
        /// </summary>
        public GraphPanel(GuiGraph guiGraph)
        {
            InitializeComponent();
            Icon = DefaultIcon;
            CloseButton = false;
            CloseButtonVisible = false;

            _GraphControl.XAxis.Precision = 1.0e-8;
            _GraphControl.XAxis.MaxZoom = 1.0e9;
            _GraphControl.XAxis.ScaleHeaderEnabled = true;
            _GraphControl.XAxis.ScaleHeaderVisible = false;
            // The custom label source shows, under the X axis, how much data is hidden to the left
            // and right of the screen and the width of the visible span.
            _GraphControl.XLabelSource = new XAxisLabelSource(_GraphControl);

            _GraphControl.ShowSightPoint = false;
            _GraphControl.ShowSightPanel = true;
            _GraphControl.SightPointAvailable = true;

            // Data updates are applied at once instead of deferred; the 10 interval replaces the
            // designer's 250 and only matters if deferring is switched back on.
            _GraphControl.DeferDataUpdate = false;
            _GraphControl.DeferDataUpdateInterval = 10;

            _GraphControl.Header.Visible = true;
            _GraphControl.ShowScrollers = true;

            // Lets the panel swap each marker the control is about to add for a LeaderLineMarker.
            _GraphControl.MarkerAdding += OnMarkerAdding;
            // The "M" and "MR" buttons run the same save and restore as F2 and Shift+F2 in
            // GraphPanel_KeyUp; they go into tool strip slots 14 and 15, so the strip must already
            // hold at least 14 items at that point.
            var viewStateMemoriseButton = new ToolStripButton("M");
            viewStateMemoriseButton.Click += (sender, e) => SaveViewState();
            _GraphControl.InsertToolStripItem(viewStateMemoriseButton, 14);
            viewStateMemoriseButton = new ToolStripButton("MR");
            viewStateMemoriseButton.Click += (sender, e) => RestoreViewState();
            _GraphControl.InsertToolStripItem(viewStateMemoriseButton, 15);

            // Tool A and tool B get distinct pink and blue colours; ApplyTheme later replaces
            // their pens with the theme's AxisTool/ForePen1 and ForePen2, whose defaults in
            // CreateDefaultTheme use these same RGB values.
            AxisMeasureToolA = _GraphControl.XAxis.AddMeasTool(_GraphControl.Theme);
            AxisMeasureToolA.Collapsed = true;
            AxisMeasureToolA.Enabled = true;
            AxisMeasureToolA.ForeColor = Color.FromArgb(255, 153, 202);

            AxisMeasureToolB = _GraphControl.XAxis.AddMeasTool(_GraphControl.Theme);
            AxisMeasureToolB.Collapsed = true;
            AxisMeasureToolB.Enabled = true;
            AxisMeasureToolB.ForeColor = Color.FromArgb(153, 187, 255);

            // Runs over every measurement tool on the X axis, including A and B, and leaves each
            // one both collapsed and enabled.
            foreach (AxisMeasureTool tool in _GraphControl.XAxis.MeasTools)
                tool.Collapsed = tool.Enabled = true;

            // The tool strip is shown only in the Standart view; every other view keeps the
            // designer's hidden setting.
            _GraphControl.ShowToolStrip = GuiView.View == EnumGuiView.Standart;

            // GuiGraph is assigned before the sight-point handler is attached, so the handler has
            // its target by the time it can be reached through this subscription.
            GuiGraph = guiGraph;
            _GraphControl.SightPointStateChanged += _GraphControl_SightPointStateChanged;
        }

        /// <summary>
        /// Null when the X axis tracker is not an AxisTimeTracker; both properties below then fall
        /// back to defaults instead of throwing.
        /// </summary>
        private AxisTimeTracker AxisTracker => _GraphControl.XAxis.Tracker as AxisTimeTracker;
        /// <summary>
        /// Reads false and ignores writes while no time tracker is attached.
        /// </summary>
        public bool LoggerMode
        {
            get => AxisTracker == null ? false : AxisTracker.LoggerMode;
            set { if (AxisTracker != null) AxisTracker.LoggerMode = value; }
        }
        /// <summary>
        /// Reads 60 and ignores writes while no time tracker is attached; otherwise it passes
        /// straight through to the tracker.
        /// </summary>
        public double TrackRange
        {
            get => AxisTracker == null ? 60 : AxisTracker.TrackRange;
            set { if (AxisTracker != null)AxisTracker.TrackRange = value; }
        }

        /// <summary>
        /// Replaces the proposed marker with a LeaderLineMarker that has the same position, text,
        /// anchor and group and uses the control's theme; if the control passes null, newMarker
        /// stays null.
        /// </summary>
        private void OnMarkerAdding(MarkerPosInfo markerPosInfo, int markerGroup, ref Marker newMarker)
        {
            if (newMarker != null)
                newMarker = new LeaderLineMarker(
                    markerPosInfo.Position,
                    markerPosInfo.Text,
                    markerPosInfo.Anchor,
                    markerGroup, _GraphControl.Theme);
        }
        public GuiGraph GuiGraph { get; private set; }
        public GraphControl GraphControl => _GraphControl;
        public AxisMeasureTool AxisMeasureToolA { get; private set; }
        public AxisMeasureTool AxisMeasureToolB { get; private set; }

        /// <summary>
        /// Creates an empty graph, adds it to the control and records the wrapper under the input;
        /// an input must not be added twice, because Dictionary.Add throws ArgumentException for an
        /// existing key. Data is attached later by UpdateCurveSource.
        /// </summary>
        public void AddCurve(GuiInput guiInput)
        {
            var graph = new SimpleGraph(null, null);
            GraphWrapper wraper = GraphControl.AddGraph(graph, null);
            wraper.Axis.ShowZeroArrow = true;
            _curveList.Add(guiInput, wraper);
        }
        /// <summary>
        /// Shared lookup for the update, delete and select methods: returns null both for a null
        /// input and for an input that has no curve, so callers only need one check.
        /// </summary>
        private GraphWrapper GetCurve(GuiInput input)
        {
            if (input == null)
                return null;
            GraphWrapper wrapper;
            _curveList.TryGetValue(input, out wrapper);
            return wrapper;
        }

        /// <summary>
        /// Copies the input's name, type, icon and, when it is valid, colour and units onto its
        /// curve, then builds a Y value formatter from the signal's data range; unknown inputs are
        /// ignored.
        /// </summary>
        public void UpdateCurve(GuiInput input)
        {
            GraphWrapper wraper = GetCurve(input);
            if (wraper == null)
                return;

            wraper.Graph.Name = input.Name;
            wraper.Graph.Description = input.ObjectType;
            // Units are cleared first, so an invalid input ends up with none on the graph or its
            // axis.
            wraper.Graph.Units = "";
            wraper.Axis.Units = "";
            wraper.Image = input.Icon;

            // Only a valid input has an Output and Signal to read; for an invalid one the plotter
            // colour, line style and formatter keep their previous values.
            if (input.IsValid)
            {
                wraper.Graph.Plotter.Color = input.Output.Color;
                wraper.Graph.Plotter.LineStyle = LineStyle.Linear;
                wraper.Axis.Units = input.Output.Units;

                wraper.Graph.Units = input.Output.Units;
                // vp and dr are the two rectangles the signal reports; the formatter is sized to
                // cover both when both are usable.
                input.Signal.GetDataRange(out Altalia.Signals.RectD vp, out Altalia.Signals.RectD dr);
                // Picks the union when vp is valid, only dr when vp is not, and null when neither
                // is; for example, vp spanning 0..5 and dr spanning -2..3 in Y gives -2..5,
                // assuming Union joins the extents.
                Altalia.Signals.RectD allRange = Altalia.Signals.RectD.IsValid(vp) ? vp.Union(dr) : Altalia.Signals.RectD.IsValid(dr) ? dr : null;
                // Both Y limits must also pass Check.Valid before they are used as the formatter's
                // fixed-point range.
                if (allRange != null && Altalia.Common.Check.Valid(allRange.Bottom) && Altalia.Common.Check.Valid(allRange.Top))
                    wraper.Axis.ValueFormater = new Altalia.Common.FixedPointFormater(allRange.Bottom, allRange.Top, input.Output.Units);
                else
                {
                    // Without a usable range the axis is left with no formatter and a precision of
                    // 0.
                    wraper.Axis.ValueFormater = null;
                    wraper.Axis.Precision = 0;
                }
            }

            // Y axes are refreshed once the curve's units and formatter have changed.
            UpdateAxes();
        }
        public void UpdateCurveSource(GuiInput input)
        {
            GraphWrapper wraper = GetCurve(input);
            if (wraper == null)
                return;
            // Marker text override only applies in the Velrelor view; the plotter is rebuilt on
            // every call, so earlier plotter settings are not carried over.
            wraper.Plotter = new ValueMarkerPlotter(input.Signal, input.Output.Color) { OverrideMarkers = (GuiView.View == EnumGuiView.Velrelor) };

            // DataChanged makes the control pick up the new data source; the curve's axes are not
            // refreshed here.
            UpdateData();
        }
        /// <summary>
        /// The map entry is removed before the graph leaves the control, so curve lookups already
        /// miss this input during the removal.
        /// </summary>
        public void DeleteCurve(GuiInput input)
        {
            GraphWrapper wraper = GetCurve(input);
            if (wraper == null)
                return;
            _curveList.Remove(input);
            _GraphControl.RemoveGraph(wraper.Graph);
        }
        /// <summary>
        /// A null input clears the active graph; an input with no curve leaves the current
        /// selection unchanged.
        /// </summary>
        public void SelectCurve(GuiInput input)
        {
            if (input == null)
            {
                GraphControl.Graphs.ActiveItem = null;
                return;
            }
            GraphWrapper wraper = GetCurve(input);
            if (wraper == null)
                return;
            GraphControl.Graphs.ActiveItem = wraper;
        }
        public void UpdateAxes()
        {
            _GraphControl.RefreshYAxes();
        }
        private void UpdateData()
        {
            _GraphControl.DataChanged();
        }
        private void UpdateAll()
        {
            UpdateAxes();
            UpdateData();
        }

        /// <summary>
        /// Writes a colour picked on the graph back to the input's Output, so the next UpdateCurve
        /// reapplies the user's choice instead of the old colour.
        /// </summary>
        private void graphControl_OnGraphColorChanged(object sender, GraphControl.GraphChangedEventArgs e)
        {
            if (e.GraphIndex < 0) return;
            // Reverse lookup by graph reference is a linear scan; when nothing matches,
            // FirstOrDefault yields a default pair whose Key is null, which the next check
            // catches.
            GuiInput input = _curveList.FirstOrDefault(p => p.Value.Graph == e.Graph).Key;
            if (input == null || !input.IsValid) return;
            input.Output.Color = e.Graph.Plotter.Color;
        }

        private void graphControl_OnGraphVisibleChanged(object sender, GraphControl.GraphChangedEventArgs e)
        {
        }

        /// <summary>
        /// Carries graph activation over to the input's selection state; negative indices, unknown
        /// graphs and invalid inputs are ignored.
        /// </summary>
        private void graphControl_OnGraphActiveChanged(object sender, GraphControl.GraphChangedEventArgs e)
        {
            if (e.GraphIndex < 0) return;
            GraphWrapper p = _GraphControl.Graphs[e.GraphIndex];
            GuiInput input = _curveList.FirstOrDefault(kv => kv.Value.Graph == e.Graph).Key;
            if (input == null || !input.IsValid) return;
            // Select is called only when the input is not already selected, so an already-selected
            // input is not selected again when SelectCurve makes its graph active.
            if (!input.Selected)
                input.Output.Select();
        }

        /// <summary>
        /// Only the map is cleared; graphs stay in the control.
        /// </summary>
        private void GraphPanel_FormClosed(object sender, FormClosedEventArgs e)
        {
            _curveList.Clear();
        }

        /// <summary>
        /// Icon the constructor gives every new panel; it is read once per panel, at construction.
        /// </summary>
        public static Icon DefaultIcon { get; set; }

        /// <summary>
        /// Renders the graph to an image with a separate print theme: it starts from the control's
        /// default dark theme and overlays the ThemeV3 values only when printTheme is not null, so
        /// the on-screen theme is left as it is.
        /// </summary>
        public Image GetGraphAsImage(Size imageSize, ThemeV3 printTheme)
        {
            Altalia.Themes.Theme printThemeConv = GraphControl.CreateDefaultDarkTheme();
            if (printTheme != null) ConvertTheme(printThemeConv, printTheme);
            return GraphControl.GetGraphAsImage(imageSize, printThemeConv);
        }


        private ThemeV3 _theme;
        /// <summary>
        /// Setting null stores null but skips ApplyTheme, so the control keeps whatever look it
        /// last had.
        /// </summary>
        public ThemeV3 Theme
        {
            get => _theme;
            set
            {
                _theme = value;
                if (_theme != null)
                    ApplyTheme();
            }
        }
        /// <summary>
        /// Copies one colour: srcid is a path in the ThemeV3 tree and destid an element id in the
        /// control's theme; both must exist, since the result of each lookup is dereferenced
        /// directly.
        /// </summary>
        private static void ApplayThemeColorV3(Altalia.Themes.Theme dest, string destid, ThemeV3 src, string srcid)
        {
            dest.GetElement<Altalia.Themes.ThemeBrush>(destid).Info = new Altalia.Themes.BrushDescr(src.NodeByPath<ThemeColorV3>(srcid).Color);
        }
        /// <summary>
        /// Copies one pen, carrying colour, width and dash style from the ThemeV3 node to the
        /// control's pen element.
        /// </summary>
        private static void ApplayThemePenV3(Altalia.Themes.Theme dest, string destid, ThemeV3 src, string srcid)
        {
            ValreNor.GDI.PenDescriptor pen = src.NodeByPath<ThemePenV3>(srcid).Descriptor;
            dest.GetElement<Altalia.Themes.ThemePen>(destid).Info = new Altalia.Themes.PenDescr(pen.Color, pen.Width, pen.DashStyle);
        }
        /// <summary>
        /// Copies one font, carrying family, size and style from the ThemeV3 node to the control's
        /// font element.
        /// </summary>
        private static void ApplayThemeFontV3(Altalia.Themes.Theme dest, string destid, ThemeV3 src, string srcid)
        {
            ValreNor.GDI.FontDescriptor font = src.NodeByPath<ThemeFontV3>(srcid).Descriptor;
            dest.GetElement<Altalia.Themes.ThemeFont>(destid).Info = new Altalia.Themes.FontDescr(font.FamilyName, font.Size, font.Style);
        }
        /// <summary>
        /// Pushes _theme into the live control, then sets the two measurement tool pens, which
        /// ConvertTheme does not handle, and finally redraws.
        /// </summary>
        private void ApplyTheme()
        {
            ConvertTheme(GraphControl.Theme, _theme);

            // Requires the theme to contain AxisTool/ForePen1 and AxisTool/ForePen2;
            // CreateDefaultTheme adds both.
            ValreNor.GDI.PenDescriptor measPen = Theme.NodeByPath<ThemePenV3>("AxisTool/ForePen1").Descriptor;
            AxisMeasureToolA.ForePen.Info = new Altalia.Themes.PenDescr(measPen.Color, measPen.Width, measPen.DashStyle);
            measPen = Theme.NodeByPath<ThemePenV3>("AxisTool/ForePen2").Descriptor;
            AxisMeasureToolB.ForePen.Info = new Altalia.Themes.PenDescr(measPen.Color, measPen.Width, measPen.DashStyle);

            // Layout is updated before the redraw because font changes can resize headers and
            // axes; the redraw reuses current data rather than requesting new data.
            GraphControl.UpdateLayout();
            GraphControl.RedrawWithoutDataUpdate();
        }
        /// <summary>
        /// Maps each ThemeV3 path to a control theme id; this list, CreateDefaultTheme and the
        /// ThemeLocalization entries use the same paths, so a new setting has to be added to all
        /// three.
        /// </summary>
        private static void ConvertTheme(Altalia.Themes.Theme destTheme, ThemeV3 srcTheme)
        {
            ApplayThemeColorV3(destTheme, GraphControlTheme.GraphBackBrushID, srcTheme, "BackColor");
            ApplayThemeColorV3(destTheme, GraphControlTheme.GraphGridBrushID, srcTheme, "GridColor");

            ApplayThemeColorV3(destTheme, GraphControlTheme.SelectionBackBrushID, srcTheme, "Selection/BackColor");
            ApplayThemePenV3(destTheme, GraphControlTheme.SelectionForePenID, srcTheme, "Selection/Border");

            ApplayThemeColorV3(destTheme, GraphControlTheme.HeaderBackBrushID, srcTheme, "Header/BackColor");
            ApplayThemeColorV3(destTheme, GraphControlTheme.HeaderTextBrushID, srcTheme, "Header/ForeColor");
            ApplayThemePenV3(destTheme, GraphControlTheme.HeaderBorderPenID, srcTheme, "Header/Border");
            ApplayThemePenV3(destTheme, GraphControlTheme.HeaderActiveBorderPenID, srcTheme, "Header/ActiveBorder");
            ApplayThemeFontV3(destTheme, GraphControlTheme.HeaderCaptionFontID, srcTheme, "Header/CaptionFont");
            ApplayThemeFontV3(destTheme, GraphControlTheme.HeaderValueFontID, srcTheme, "Header/ValueFont");

            ApplayThemeColorV3(destTheme, GraphControlTheme.XAxisBackBrushID, srcTheme, "XAxis/BackColor");

            ApplayThemeColorV3(destTheme, GraphControlTheme.YAxisBackBrushActiveID, srcTheme, "YAxis/ActiveBackColor");
            ApplayThemeColorV3(destTheme, GraphControlTheme.YAxisBackBrushInactiveID, srcTheme, "YAxis/InactiveBackColor");
            ApplayThemeColorV3(destTheme, GraphControlTheme.YAxisGroupBrushID, srcTheme, "YAxis/GroupColor");

            ApplayThemeColorV3(destTheme, GraphControlTheme.XAxisNameBrushID, srcTheme, "XAxis/NameColor");
            ApplayThemeFontV3(destTheme, GraphControlTheme.XAxisNameFontID, srcTheme, "XAxis/NameFont");
            ApplayThemeFontV3(destTheme, GraphControlTheme.YAxisNameFontID, srcTheme, "YAxis/NameFont");

            ApplayThemeFontV3(destTheme, GraphControlTheme.XAxisScaleMajorFontID, srcTheme, "XAxis/MajorScaleFont");
            ApplayThemeFontV3(destTheme, GraphControlTheme.XAxisScaleMinorFontID, srcTheme, "XAxis/MinorScaleFont");
            ApplayThemeFontV3(destTheme, GraphControlTheme.YAxisScaleFontID, srcTheme, "YAxis/ScaleFont");

            ApplayThemeColorV3(destTheme, GraphControlTheme.XAxisScaleMajorBrushID, srcTheme, "XAxis/MajorScaleColor");
            ApplayThemeColorV3(destTheme, GraphControlTheme.XAxisScaleMinorBrushID, srcTheme, "XAxis/MinorScaleColor");

            ApplayThemePenV3(destTheme, GraphControlTheme.XAxisScalePenID, srcTheme, "XAxis/ScaleLine");
            ApplayThemePenV3(destTheme, GraphControlTheme.YAxisScalePenID, srcTheme, "YAxis/ScaleLine");

            ApplayThemeFontV3(destTheme, GraphControlTheme.XAxisLabelsFontID, srcTheme, "XAxis/LabelsFont");
            // Numbered element ids are built by appending "1", "2" or "3" to the base id, matching
            // the numbered ThemeV3 paths.
            ApplayThemePenV3(destTheme, GraphControlTheme.XAxisLabelsForePenID + "1", srcTheme, "XAxis/LabelsPen1");
            ApplayThemePenV3(destTheme, GraphControlTheme.XAxisLabelsForePenID + "2", srcTheme, "XAxis/LabelsPen2");

            ApplayThemeColorV3(destTheme, GraphControlTheme.AxisToolBackBrushID, srcTheme, "AxisTool/BackColor");
            ApplayThemeFontV3(destTheme, GraphControlTheme.AxisToolFontID, srcTheme, "AxisTool/Font");
            ApplayThemeFontV3(destTheme, GraphControlTheme.AxisToolCursorFontID, srcTheme, "AxisTool/CursorFont");

            // The sight point line is taken from a single pen; only the active pen id is set.
            ApplayThemePenV3(destTheme, GraphControlTheme.SightPointActivePenID, srcTheme, "SightPointLine");

            // Each of the three marker types takes a background colour, a font and a line pen.
            ApplayThemeColorV3(destTheme, GraphControlTheme.MarkerBackBrushID + "1", srcTheme, "Marker1/Color");
            ApplayThemeFontV3(destTheme, GraphControlTheme.MarkerFontID + "1", srcTheme, "Marker1/Font");
            ApplayThemePenV3(destTheme, GraphControlTheme.MarkerForePenID + "1", srcTheme, "Marker1/Line");
            ApplayThemeColorV3(destTheme, GraphControlTheme.MarkerBackBrushID + "2", srcTheme, "Marker2/Color");
            ApplayThemeFontV3(destTheme, GraphControlTheme.MarkerFontID + "2", srcTheme, "Marker2/Font");
            ApplayThemePenV3(destTheme, GraphControlTheme.MarkerForePenID + "2", srcTheme, "Marker2/Line");
            ApplayThemeColorV3(destTheme, GraphControlTheme.MarkerBackBrushID + "3", srcTheme, "Marker3/Color");
            ApplayThemeFontV3(destTheme, GraphControlTheme.MarkerFontID + "3", srcTheme, "Marker3/Font");
            ApplayThemePenV3(destTheme, GraphControlTheme.MarkerForePenID + "3", srcTheme, "Marker3/Line");
        }

        /// <summary>
        /// Reverse of ApplayThemeColorV3: wraps the brush colour of a control theme element in a
        /// new ThemeColorV3 node.
        /// </summary>
        private static ValreNor.BaseTreeNode FromThemeBrush(Altalia.Themes.Theme srctheme, string id)
        {
            return new ThemeColorV3(srctheme.GetElement<Altalia.Themes.ThemeBrush>(id).Info.Color);
        }
        /// <summary>
        /// Builds a ThemePenV3 from the control pen's colour, width and style.
        /// </summary>
        private static ValreNor.BaseTreeNode FromThemePen(Altalia.Themes.Theme srctheme, string id)
        {
            Altalia.Themes.PenDescr pen = srctheme.GetElement<Altalia.Themes.ThemePen>(id).Info;
            return new ThemePenV3(pen.Color, pen.Width, pen.Style);
        }
        /// <summary>
        /// Builds a ThemeFontV3 from the control font's family, size and style.
        /// </summary>
        private static ValreNor.BaseTreeNode FromThemeFont(Altalia.Themes.Theme srctheme, string id)
        {
            Altalia.Themes.FontDescr font = srctheme.GetElement<Altalia.Themes.ThemeFont>(id).Info;
            return new ThemeFontV3(font.FontFamily, font.FontSize, font.FontStyle);
        }
        /// <summary>
        /// Builds a ThemeV3 from the control's default dark theme, using the same paths
        /// ConvertTheme reads, so converting this tree back reproduces those defaults.
        /// </summary>
        public static ThemeV3 CreateDefaultTheme()
        {
            // Static GraphControlTheme factory, so no control instance is needed; this also lets
            // the static _defaultTheme field be initialised from it.
            Altalia.Themes.Theme srctheme = GraphControlTheme.CreateDefaultDarkTheme();
            ThemeV3 newtheme = new ThemeV3();
            newtheme.AddByPath("BackColor", FromThemeBrush(srctheme, GraphControlTheme.GraphBackBrushID));
            newtheme.AddByPath("GridColor", FromThemeBrush(srctheme, GraphControlTheme.GraphGridBrushID));

            newtheme.AddByPath("Selection/BackColor", FromThemeBrush(srctheme, GraphControlTheme.SelectionBackBrushID));
            newtheme.AddByPath("Selection/Border", FromThemePen(srctheme, GraphControlTheme.SelectionForePenID));

            newtheme.AddByPath("Header/BackColor", FromThemeBrush(srctheme, GraphControlTheme.HeaderBackBrushID));
            newtheme.AddByPath("Header/ForeColor", FromThemeBrush(srctheme, GraphControlTheme.HeaderTextBrushID));
            newtheme.AddByPath("Header/Border", FromThemePen(srctheme, GraphControlTheme.HeaderBorderPenID));
            newtheme.AddByPath("Header/ActiveBorder", FromThemePen(srctheme, GraphControlTheme.HeaderActiveBorderPenID));
            newtheme.AddByPath("Header/CaptionFont", FromThemeFont(srctheme, GraphControlTheme.HeaderCaptionFontID));
            newtheme.AddByPath("Header/ValueFont", FromThemeFont(srctheme, GraphControlTheme.HeaderValueFontID));

            newtheme.AddByPath("XAxis/BackColor", FromThemeBrush(srctheme, GraphControlTheme.XAxisBackBrushID));

            newtheme.AddByPath("YAxis/ActiveBackColor", FromThemeBrush(srctheme, GraphControlTheme.YAxisBackBrushActiveID));
            newtheme.AddByPath("YAxis/InactiveBackColor", FromThemeBrush(srctheme, GraphControlTheme.YAxisBackBrushInactiveID));
            newtheme.AddByPath("YAxis/GroupColor", FromThemeBrush(srctheme, GraphControlTheme.YAxisGroupBrushID));

            newtheme.AddByPath("XAxis/NameColor", FromThemeBrush(srctheme, GraphControlTheme.XAxisNameBrushID));
            newtheme.AddByPath("XAxis/NameFont", FromThemeFont(srctheme, GraphControlTheme.XAxisNameFontID));
            newtheme.AddByPath("YAxis/NameFont", FromThemeFont(srctheme, GraphControlTheme.YAxisNameFontID));

            newtheme.AddByPath("XAxis/MajorScaleFont", FromThemeFont(srctheme, GraphControlTheme.XAxisScaleMajorFontID));
            newtheme.AddByPath("XAxis/MinorScaleFont", FromThemeFont(srctheme, GraphControlTheme.XAxisScaleMinorFontID));
            newtheme.AddByPath("YAxis/ScaleFont", FromThemeFont(srctheme, GraphControlTheme.YAxisScaleFontID));

            newtheme.AddByPath("XAxis/MajorScaleColor", FromThemeBrush(srctheme, GraphControlTheme.XAxisScaleMajorBrushID));
            newtheme.AddByPath("XAxis/MinorScaleColor", FromThemeBrush(srctheme, GraphControlTheme.XAxisScaleMinorBrushID));

            newtheme.AddByPath("XAxis/ScaleLine", FromThemePen(srctheme, GraphControlTheme.XAxisScalePenID));
            newtheme.AddByPath("YAxis/ScaleLine", FromThemePen(srctheme, GraphControlTheme.YAxisScalePenID));

            newtheme.AddByPath("XAxis/LabelsFont", FromThemeFont(srctheme, GraphControlTheme.XAxisLabelsFontID));
            newtheme.AddByPath("XAxis/LabelsPen1", FromThemePen(srctheme, GraphControlTheme.XAxisLabelsForePenID + "1"));
            newtheme.AddByPath("XAxis/LabelsPen2", FromThemePen(srctheme, GraphControlTheme.XAxisLabelsForePenID + "2"));

            newtheme.AddByPath("AxisTool/BackColor", FromThemeBrush(srctheme, GraphControlTheme.AxisToolBackBrushID));
            newtheme.AddByPath("AxisTool/Font", FromThemeFont(srctheme, GraphControlTheme.AxisToolFontID));
            newtheme.AddByPath("AxisTool/CursorFont", FromThemeFont(srctheme, GraphControlTheme.AxisToolCursorFontID));
            // The two measurement tool pens have no control theme element and are created here
            // with the same colours the constructor gives tools A and B, 1 pixel wide and solid.
            newtheme.AddByPath("AxisTool/ForePen1", new ThemePenV3(Color.FromArgb(255, 153, 202), 1, System.Drawing.Drawing2D.DashStyle.Solid));
            newtheme.AddByPath("AxisTool/ForePen2", new ThemePenV3(Color.FromArgb(153, 187, 255), 1, System.Drawing.Drawing2D.DashStyle.Solid));

            newtheme.AddByPath("SightPointLine", FromThemePen(srctheme, GraphControlTheme.SightPointActivePenID));

            newtheme.AddByPath("Marker1/Color", FromThemeBrush(srctheme, GraphControlTheme.MarkerBackBrushID + "1"));
            newtheme.AddByPath("Marker1/Font", FromThemeFont(srctheme, GraphControlTheme.MarkerFontID + "1"));
            newtheme.AddByPath("Marker1/Line", FromThemePen(srctheme, GraphControlTheme.MarkerForePenID + "1"));

            newtheme.AddByPath("Marker2/Color", FromThemeBrush(srctheme, GraphControlTheme.MarkerBackBrushID + "2"));
            newtheme.AddByPath("Marker2/Font", FromThemeFont(srctheme, GraphControlTheme.MarkerFontID + "2"));
            newtheme.AddByPath("Marker2/Line", FromThemePen(srctheme, GraphControlTheme.MarkerForePenID + "2"));

            newtheme.AddByPath("Marker3/Color", FromThemeBrush(srctheme, GraphControlTheme.MarkerBackBrushID + "3"));
            newtheme.AddByPath("Marker3/Font", FromThemeFont(srctheme, GraphControlTheme.MarkerFontID + "3"));
            newtheme.AddByPath("Marker3/Line", FromThemePen(srctheme, GraphControlTheme.MarkerForePenID + "3"));

            return newtheme;
        }

        /// <summary>
        /// Built on first access and then cached; it gives an English and a Russian display name
        /// for each theme path, including group nodes such as Header and XAxis that have no value
        /// of their own.
        /// </summary>
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();
                    _themeLocalization.AddByPath("BackColor", new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("GridColor", new ThemeLocalization("en", "Grid color", "ru", "Цвет сетки"));
                    _themeLocalization.AddByPath("Selection", new ThemeLocalization("en", "Selection", "ru", "Область выделения"));
                    _themeLocalization.AddByPath("Selection/BackColor", new ThemeLocalization("en", "Background color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("Selection/Border", new ThemeLocalization("en", "Border", "ru", "Граница"));
                    _themeLocalization.AddByPath("Header", new ThemeLocalization("en", "Header", "ru", "Заголовок"));
                    _themeLocalization.AddByPath("Header/BackColor", new ThemeLocalization("en", "Background color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("Header/ForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));
                    _themeLocalization.AddByPath("Header/Border", new ThemeLocalization("en", "Border", "ru", "Граница"));
                    _themeLocalization.AddByPath("Header/ActiveBorder", new ThemeLocalization("en", "Border (active)", "ru", "Граница (активный)"));
                    _themeLocalization.AddByPath("Header/CaptionFont", new ThemeLocalization("en", "Caption font", "ru", "Шрифт для заголовков"));
                    _themeLocalization.AddByPath("Header/ValueFont", new ThemeLocalization("en", "Value font", "ru", "Шрифт для значений"));
                    _themeLocalization.AddByPath("XAxis", new ThemeLocalization("en", "Axis X", "ru", "Ось X"));
                    _themeLocalization.AddByPath("YAxis", new ThemeLocalization("en", "Axis Y", "ru", "Ось Y"));
                    _themeLocalization.AddByPath("XAxis/BackColor", new ThemeLocalization("en", "Background color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("YAxis/ActiveBackColor", new ThemeLocalization("en", "Background color (active)", "ru", "Цвет оси"));
                    _themeLocalization.AddByPath("YAxis/InactiveBackColor", new ThemeLocalization("en", "Background color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("YAxis/GroupColor", new ThemeLocalization("en", "Group color", "ru", "Цвет группы"));
                    _themeLocalization.AddByPath("XAxis/NameColor", new ThemeLocalization("en", "Name color", "ru", "Цвет названия"));
                    _themeLocalization.AddByPath("XAxis/NameFont", new ThemeLocalization("en", "Name font", "ru", "Шрифт названия"));
                    _themeLocalization.AddByPath("YAxis/NameFont", new ThemeLocalization("en", "Name font", "ru", "Шрифт названия"));
                    _themeLocalization.AddByPath("XAxis/MajorScaleFont", new ThemeLocalization("en", "Major scale font", "ru", "Шрифт основной подписи"));
                    _themeLocalization.AddByPath("XAxis/MinorScaleFont", new ThemeLocalization("en", "Minor scale font", "ru", "Шрифт дополнительной подписи"));
                    _themeLocalization.AddByPath("YAxis/ScaleFont", new ThemeLocalization("en", "Axis Y", "ru", "Шрифт подписи"));
                    _themeLocalization.AddByPath("XAxis/MajorScaleColor", new ThemeLocalization("en", "Major scale color", "ru", "Цвет основной подписи"));
                    _themeLocalization.AddByPath("XAxis/MinorScaleColor", new ThemeLocalization("en", "Minor scale color", "ru", "Цвет дополнительной подписи"));
                    _themeLocalization.AddByPath("XAxis/ScaleLine", new ThemeLocalization("en", "Scale line", "ru", "Шкала"));
                    _themeLocalization.AddByPath("YAxis/ScaleLine", new ThemeLocalization("en", "Scale line", "ru", "Шкала"));
                    _themeLocalization.AddByPath("XAxis/LabelsFont", new ThemeLocalization("en", "Label font", "ru", "Шрифт подписи"));
                    _themeLocalization.AddByPath("XAxis/LabelsPen1", new ThemeLocalization("en", "Label line", "ru", "Линия подписи"));
                    _themeLocalization.AddByPath("XAxis/LabelsPen2", new ThemeLocalization("en", "Label line", "ru", "Линия подписи2"));
                    _themeLocalization.AddByPath("AxisTool", new ThemeLocalization("en", "X cursors", "ru", "X-курсоры"));
                    _themeLocalization.AddByPath("AxisTool/BackColor", new ThemeLocalization("en", "Background color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("AxisTool/ForePen1", new ThemeLocalization("en", "Line (A)", "ru", "Линия (Панель A)"));
                    _themeLocalization.AddByPath("AxisTool/ForePen2", new ThemeLocalization("en", "Line (B)", "ru", "Линия (Панель B)"));
                    _themeLocalization.AddByPath("AxisTool/Font", new ThemeLocalization("en", "Font", "ru", "Шрифт"));
                    _themeLocalization.AddByPath("AxisTool/CursorFont", new ThemeLocalization("en", "Cursor font", "ru", "Шрифт курсора"));
                    _themeLocalization.AddByPath("SightPointLine", new ThemeLocalization("en", "Visir", "ru", "Визир"));
                    _themeLocalization.AddByPath("Marker1", new ThemeLocalization("en", "Marker", "ru", "Маркер"));
                    _themeLocalization.AddByPath("Marker1/Color", new ThemeLocalization("en", "Color", "ru", "Фон"));
                    _themeLocalization.AddByPath("Marker1/Font", new ThemeLocalization("en", "Font", "ru", "Шрифт"));
                    _themeLocalization.AddByPath("Marker1/Line", new ThemeLocalization("en", "Line", "ru", "Текст и граница"));
                    _themeLocalization.AddByPath("Marker2", new ThemeLocalization("en", "Marker 2", "ru", "Маркер (Тип 2)"));
                    _themeLocalization.AddByPath("Marker2/Color", new ThemeLocalization("en", "Color", "ru", "Фон"));
                    _themeLocalization.AddByPath("Marker2/Font", new ThemeLocalization("en", "Font", "ru", "Шрифт"));
                    _themeLocalization.AddByPath("Marker2/Line", new ThemeLocalization("en", "Line", "ru", "Текст и граница"));
                    _themeLocalization.AddByPath("Marker3", new ThemeLocalization("en", "Marker 3", "ru", "Маркер (Тип 3)"));
                    _themeLocalization.AddByPath("Marker3/Color", new ThemeLocalization("en", "Color", "ru", "Фон"));
                    _themeLocalization.AddByPath("Marker3/Font", new ThemeLocalization("en", "Font", "ru", "Шрифт"));
                    _themeLocalization.AddByPath("Marker3/Line", new ThemeLocalization("en", "Line", "ru", "Текст и граница"));
                }
                return _themeLocalization;
            }
        }

        /// <summary>
        /// Initialised when the class is first used, so DefaultTheme is never null while code only
        /// reads it.
        /// </summary>
        private static ThemeV3 _defaultTheme = CreateDefaultTheme();
        /// <summary>
        /// Shared default theme for all panels; setting null restores a freshly built default
        /// instead of storing null.
        /// </summary>
        public static ThemeV3 DefaultTheme
        {
            get => _defaultTheme;
            set
            {
                // Assigning the same instance does nothing, which also skips validation.
                if (_defaultTheme == value)
                    return;
                if (value == null)
                {
                    _defaultTheme = CreateDefaultTheme();
                    return;
                }

                // A new theme is passed through BaseTreeNode.Validate together with the current
                // default before it replaces it.
                ValreNor.BaseTreeNode.Validate(_defaultTheme, value, true, true);
                _defaultTheme = value;
            }
        }

        private static ThemeLocalization _themeLocalization;
        #region XML

        /// <summary>
        /// Writes AxisX, AxisMeasureToolA, AxisMeasureToolB, one Input node per curve in dictionary
        /// order, then ShowSightPoint, SightPoint and MarkersMode; ReadFromXml finds each by name,
        /// so their order is not needed for reading.
        /// </summary>
        public void WriteToXml(XmlNode dest)
        {
            WriteToXml(ValreNor.Xml.XMLLib.AddXmlNode(dest, "AxisX"), GraphControl.XAxis);
            WriteToXml(ValreNor.Xml.XMLLib.AddXmlNode(dest, "AxisMeasureToolA"), AxisMeasureToolA);
            WriteToXml(ValreNor.Xml.XMLLib.AddXmlNode(dest, "AxisMeasureToolB"), AxisMeasureToolB);

            // Inputs are written by ID only; their graph data is not stored, just axis range and
            // markers.
            foreach (GuiInput input in _curveList.Keys)
                WriteToXml(ValreNor.Xml.XMLLib.AddXmlNode(dest, "Input"), input, _curveList[input]);

            ValreNor.Xml.XMLLib.AddXmlNode(dest, "ShowSightPoint", GraphControl.ShowSightPoint);
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "SightPoint", GraphControl.SightPoint);
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "MarkersMode", GraphControl.MarkersMode);
        }
        /// <summary>
        /// Restores a layout written by WriteToXml; every node is optional, and Input nodes take
        /// effect only for inputs that already have curves, so AddCurve must be called before this.
        /// </summary>
        public void ReadFromXml(XmlNode src, string version)
        {
            XmlNode xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "AxisX");
            if (xnode != null)
                ReadFromXml(xnode, version, GraphControl.XAxis);
            xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "AxisMeasureToolA");
            if (xnode != null)
                ReadFromXml(xnode, version, AxisMeasureToolA);
            xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "AxisMeasureToolB");
            if (xnode != null)
                ReadFromXml(xnode, version, AxisMeasureToolB);

            // Input nodes are matched by their ID attribute, so their order in the file does not
            // matter.
            XmlNodeList curveNodeList = src.SelectNodes("Input");
            for (int i = 0, cnt = curveNodeList.Count; i < cnt; i++)
                ReadInputFromXml(curveNodeList[i], version);

            // SightPoint is set before ShowSightPoint, so the position is in place when the sight
            // point is turned on.
            xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "SightPoint");
            if (xnode != null)
                GraphControl.SightPoint = ValreNor.Xml.XMLLib.NodeToDouble(xnode);

            xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "ShowSightPoint");
            if (xnode != null)
                GraphControl.ShowSightPoint = ValreNor.Xml.XMLLib.NodeToBool(xnode);

            // MarkersMode is cast back from the value NodeToEnum returns;
            // AllowManipulate_ShowMarkers, the designer's value, is passed as its default
            // argument.
            xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "MarkersMode");
            if (xnode != null)
                GraphControl.MarkersMode = (GraphControl.MarkersModeEnum)ValreNor.Xml.XMLLib.NodeToEnum(xnode, GraphControl.MarkersModeEnum.AllowManipulate_ShowMarkers);
        }

        /// <summary>
        /// Per curve: an ID attribute, the Y axis range under AxisY and one Marker node for each
        /// marker on the graph.
        /// </summary>
        private void WriteToXml(XmlNode dest, GuiInput input, GraphWrapper graphWrapper)
        {
            ValreNor.Xml.XMLLib.AddXmlAttribute(dest, "ID", input.ID);

            WriteToXml(ValreNor.Xml.XMLLib.AddXmlNode(dest, "AxisY"), graphWrapper.Axis);

            foreach (Marker marker in graphWrapper.Graph.Markers)
                WriteToXml(ValreNor.Xml.XMLLib.AddXmlNode(dest, "Marker"), marker);
        }
        /// <summary>
        /// Stops quietly when the ID attribute is missing or no current curve has that ID.
        /// </summary>
        private void ReadInputFromXml(XmlNode src, string version)
        {
            XmlAttribute idxml = ValreNor.Xml.XMLLib.GetXmlAttribute(src, "ID");
            if (idxml == null)
                return;
            Guid inputid = ValreNor.Xml.XMLLib.AttributeToGuid(idxml);
            // Linear search of the map keys by Guid, since the map is keyed by the input object
            // rather than its ID.
            GuiInput input = _curveList.Keys.FirstOrDefault(i => i.ID == inputid);
            if (input == null)
                return;
            GraphWrapper wrapper = _curveList[input];

            XmlNode xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "AxisY");
            if (xnode != null)
                ReadFromXml(xnode, version, wrapper.Axis);

            // Existing markers are cleared before loading, so the file's markers replace them;
            // markers with missing fields are dropped.
            wrapper.Graph.ClearMarkers();
            XmlNodeList markerNodeList = src.SelectNodes("Marker");
            for (int i = 0, cnt = markerNodeList.Count; i < cnt; i++)
            {
                Marker marker = ReadMarkerFromXml(markerNodeList[i], version);
                if (marker != null)
                    wrapper.Graph.Markers.Add(marker);
            }
        }
        /// <summary>
        /// Stores exactly the five fields ReadMarkerFromXml requires.
        /// </summary>
        private void WriteToXml(XmlNode dest, Marker marker)
        {
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "Caption", marker.Caption);
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "X", marker.X);
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "Y", marker.Y);
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "Group", marker.Group);
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "Anchor", marker.Anchor);
        }
        /// <summary>
        /// Returns null if any of the five fields is missing, so a partial marker is dropped
        /// instead of built with guessed values.
        /// </summary>
        private Marker ReadMarkerFromXml(XmlNode src, string version)
        {
            XmlNode xnodeCaption = ValreNor.Xml.XMLLib.GetXmlNode(src, "Caption");
            if (xnodeCaption == null)
                return null;
            XmlNode xnodeX = ValreNor.Xml.XMLLib.GetXmlNode(src, "X");
            if (xnodeX == null)
                return null;
            XmlNode xnodeY = ValreNor.Xml.XMLLib.GetXmlNode(src, "Y");
            if (xnodeY == null)
                return null;
            XmlNode xnodeGroup = ValreNor.Xml.XMLLib.GetXmlNode(src, "Group");
            if (xnodeGroup == null)
                return null;
            XmlNode xnodeAnchor = ValreNor.Xml.XMLLib.GetXmlNode(src, "Anchor");
            if (xnodeAnchor == null)
                return null;

            // Restored markers are LeaderLineMarkers, the same kind OnMarkerAdding creates; the
            // anchor is read with LeftTop passed as NodeToEnum's default.
            return new LeaderLineMarker(
                ValreNor.Xml.XMLLib.NodeToDouble(xnodeX), ValreNor.Xml.XMLLib.NodeToDouble(xnodeY),
                ValreNor.Xml.XMLLib.NodeToString(xnodeCaption),
                (Altalia.Themes.AnchorXY)ValreNor.Xml.XMLLib.NodeToEnum(xnodeAnchor, Altalia.Themes.AnchorXY.LeftTop),
                ValreNor.Xml.XMLLib.NodeToInt32(xnodeGroup),
                GraphControl.Theme);
        }

        /// <summary>
        /// Stores the collapsed flag and one Value node per cursor position.
        /// </summary>
        private void WriteToXml(XmlNode dest, AxisMeasureTool measTool)
        {
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "Collapsed", measTool.Collapsed);
            foreach (double val in measTool.Cursors)
                ValreNor.Xml.XMLLib.AddXmlNode(dest, "Value", val);
        }
        /// <summary>
        /// Each stored Value is handed to AddCursor in file order, then the collapsed flag is
        /// applied if present.
        /// </summary>
        private void ReadFromXml(XmlNode src, string version, AxisMeasureTool measTool)
        {
            XmlNodeList curveNodeList = src.SelectNodes("Value");
            for (int i = 0, cnt = curveNodeList.Count; i < cnt; i++)
                measTool.AddCursor(ValreNor.Xml.XMLLib.NodeToDouble(curveNodeList[i]));
            XmlNode xnode = ValreNor.Xml.XMLLib.GetXmlNode(src, "Collapsed");
            if (xnode != null)
                measTool.Collapsed = ValreNor.Xml.XMLLib.NodeToBool(xnode);
        }

        /// <summary>
        /// Only the visible range is stored, not the axis's zoom limits or formatting.
        /// </summary>
        private void WriteToXml(XmlNode dest, Axis axis)
        {
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "MinValue", axis.MinValue);
            ValreNor.Xml.XMLLib.AddXmlNode(dest, "MaxValue", axis.MaxValue);
        }
        /// <summary>
        /// Needs both limits; with either missing, the axis view is left unchanged.
        /// </summary>
        private void ReadFromXml(XmlNode src, string version, Axis axis)
        {
            XmlNode xnode1 = ValreNor.Xml.XMLLib.GetXmlNode(src, "MinValue");
            XmlNode xnode2 = ValreNor.Xml.XMLLib.GetXmlNode(src, "MaxValue");
            // The stored range is applied across the axis's full screen span, 0 to axis.Length.
            if (xnode1 != null && xnode2 != null)
                axis.SetView(ValreNor.Xml.XMLLib.NodeToDouble(xnode1), ValreNor.Xml.XMLLib.NodeToDouble(xnode2), 0, axis.Length);
        }
        #endregion XML

        /// <summary>
        /// KeyPreview is enabled in InitializeComponent, so the panel sees these keys even while
        /// the graph control has focus.
        /// </summary>
        private void GraphPanel_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyData includes modifier bits, so F2 alone and Shift+F2 are separate cases, while
            // F2 with Ctrl or Alt matches neither.
            switch (e.KeyData)
            {
                case Keys.F2:
                    e.Handled = true;
                    SaveViewState();
                    break;
                case Keys.F2 | Keys.Shift:
                    e.Handled = true;
                    RestoreViewState();
                    break;
            }
        }

        /// <summary>
        /// One slot only: each save overwrites the previous view state.
        /// </summary>
        public void SaveViewState() => _viewState = _GraphControl.ViewState;
        /// <summary>
        /// Does nothing until SaveViewState has run at least once.
        /// </summary>
        public void RestoreViewState()
        {
            if (_viewState != null)
                _GraphControl.ViewState = _viewState;
        }

        /// <summary>
        /// Reports a sight point change to GuiGraph as a settings change, since the sight point and
        /// its visibility are part of the XML settings; the unit argument is null.
        /// </summary>
        private void _GraphControl_SightPointStateChanged(object sender)
        {
            GuiGraph.GuiUnitChanged(EnumGuiUnitChangeType.SettingsChanged, null, false);
        }

        #region Designer

        private IContainer components;
        private GraphControl _GraphControl;

        /// <summary>
        /// Disposes the designer container only on explicit disposal; the base class disposes child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated setup; the constructor then overrides several of these values, among
        /// them DeferDataUpdateInterval and ShowToolStrip.
        /// </summary>
        private void InitializeComponent()
        {
            _GraphControl = new GraphControl();
            SuspendLayout();
            // 
            // _GraphControl
            // 
            _GraphControl.AllowDrop = true;
            _GraphControl.DeferDataUpdateInterval = 250;
            _GraphControl.Dock = DockStyle.Fill;
            _GraphControl.ExportFileName = "measurement";
            _GraphControl.ExportImageSize = new Size(0, 0);
            _GraphControl.Location = new Point(0, 0);
            _GraphControl.Margin = new Padding(0);
            _GraphControl.MarkersMode = GraphControl.MarkersModeEnum.AllowManipulate_ShowMarkers;
            _GraphControl.Name = "_GraphControl";
            _GraphControl.ShowMarkers = false;
            _GraphControl.ShowToolStrip = false;
            _GraphControl.SightPointAvailable = true;
            _GraphControl.Size = new Size(716, 554);
            _GraphControl.TabIndex = 0;
            _GraphControl.XRangeToTrack = 30;
            _GraphControl.GraphColorChanged += graphControl_OnGraphColorChanged;
            _GraphControl.GraphVisibleChanged += graphControl_OnGraphVisibleChanged;
            _GraphControl.GraphActiveChanged += graphControl_OnGraphActiveChanged;
            // 
            // GraphPanel
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(716, 554);
            Controls.Add(_GraphControl);
            DockAreas = DockAreas.Float | DockAreas.Document;
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
            KeyPreview = true;
            Name = "GraphPanel";
            Text = "GraphPanel";
            FormClosed += GraphPanel_FormClosed;
            KeyUp += GraphPanel_KeyUp;
            ResumeLayout(false);
        }

        #endregion Designer

        #region Special Objects
        /// <summary>
        /// Source of truth for which inputs have curves; keyed by GuiInput reference, with the
        /// GraphWrapper holding both graph and Y axis.
        /// </summary>
        private readonly Dictionary<GuiInput, GraphWrapper>
            _curveList = new Dictionary<GuiInput, GraphWrapper>();
        /// <summary>
        /// Snapshot taken by SaveViewState; null until the first save.
        /// </summary>
        private IEnumerable<AxisViewState> _viewState;

        /// <summary>
        /// Label source for the X axis: it compares the data extent of visible graphs with what the
        /// screen shows and labels the hidden amount on each side plus the visible span.
        /// </summary>
        private class XAxisLabelSource : IXLabelSource
        {
            private readonly GraphControl _graphControl;

            public XAxisLabelSource(GraphControl graphControl)
            {
                _graphControl = graphControl;
            }
            /// <summary>
            /// Visible data range clipped to the inner part of the axis, between Bound and Length -
            /// Bound pixels, converted to X values; null when no visible graph reports a valid
            /// range.
            /// </summary>
            public RangeD GetXAxisLabelsRange()
            {
                var dr = GetVisibleDataRect();
                if (!Altalia.Signals.RectD.IsValid(dr)) return null;
                Axis axis = _graphControl.XAxis;
                // Math.Max and Math.Min keep the range inside the data, so it never reaches past
                // the data on either side.
                double vb = Math.Max(dr.Left, axis.ScreenToValue(axis.Bound));
                double ve = Math.Min(dr.Right, axis.ScreenToValue(axis.Length - axis.Bound));
                return new RangeD(vb, ve);
            }
            /// <summary>
            /// Builds up to three labels: hidden data on the left, the visible span in the middle,
            /// hidden data on the right; with no valid data rectangle it returns the empty
            /// collection.
            /// </summary>
            public XLabelPixelated[] GetXAxisLabels(Axis xAxis, Altalia.Themes.Theme theme, Altalia.Signals.AbortFlag asyncAbort)
            {
                var dr = GetVisibleDataRect();
                if (!Altalia.Signals.RectD.IsValid(dr)) return XLabelCollection.Empty;
                List<XLabelPixelated> res = new List<XLabelPixelated>();
                // The middle label is the span between the inner bounds, formatted as the axis
                // view formats values.
                double vb = xAxis.ScreenToValue(xAxis.Bound);
                double ve = xAxis.ScreenToValue(xAxis.Length - xAxis.Bound);
                string mid = xAxis.FormatValueByView(ve - vb);
                // The hidden amounts use the full screen edges 0 and Length and are held at 0 or
                // more, so data that starts inside the screen shows as "0".
                vb = xAxis.ScreenToValue(0);
                string left = xAxis.FormatValueByView(Math.Max(0, vb - dr.Left));
                ve = xAxis.ScreenToValue(xAxis.Length);
                string right = xAxis.FormatValueByView(Math.Max(0, dr.Right - ve));
                // Side label width is a third of the axis, capped at 60 pixels; for example,
                // Length 300 gives min(60, 100) = 60, while Length 120 gives 40.
                int barw = Math.Min(60, xAxis.Length / 3);
                // Comparing against "0" uses the formatted text, so a hidden amount too small to
                // show at the current zoom counts as none.
                if (left != "0")
                    res.Add(new XLabelPixelated(left, -1, barw));
                // The middle label appears only when something is hidden; each of its ends sits at
                // the side label's edge (barw) when that side has a label, otherwise at the axis
                // Bound.
                if (left != "0" || right != "0")
                    res.Add(new XLabelPixelated(mid, left == "0" ? xAxis.Bound : barw, xAxis.Length - (right == "0" ? xAxis.Bound : barw)));
                if (right != "0")
                    res.Add(new XLabelPixelated(right, xAxis.Length - barw, xAxis.Length));
                return res.ToArray();
            }
            /// <summary>
            /// All labels share one row.
            /// </summary>
            public int RowCount => 1;

            /// <summary>
            /// Starts from an all-NaN rectangle and joins the data range of each visible graph into
            /// it; the second range each plotter reports is not used.
            /// </summary>
            private Altalia.Signals.RectD GetVisibleDataRect()
            {
                Altalia.Signals.RectD res = new Altalia.Signals.RectD(double.NaN, double.NaN, double.NaN, double.NaN);
                foreach (var graph in _graphControl.VisibleGraphs)
                {
                    graph.Plotter.GetDataRange(out Altalia.Signals.RectD dr, out Altalia.Signals.RectD pr);
                    res.Union(dr);
                }
                return res;
            }
        }
        /// <summary>
        /// Marker that draws a short line from the marked point toward its label and boxes the
        /// caption with the curve's own pen.
        /// </summary>
        private class LeaderLineMarker : Marker
        {
            /// <summary>
            /// Direction multipliers for the anchor: Left/Top give +1, Center/Middle 0,
            /// Right/Bottom -1; GetOffset scales them.
            /// </summary>
            private static readonly IDictionary<Altalia.Themes.AnchorX, int> AnchorOffsetX =
                new SortedList<Altalia.Themes.AnchorX, int>()
                {
                { Altalia.Themes.AnchorX.Left, 1 },
                { Altalia.Themes.AnchorX.Center, 0 },
                { Altalia.Themes.AnchorX.Right, -1 }
                };
            private static readonly IDictionary<Altalia.Themes.AnchorY, int> AnchorOffsetY =
            new SortedList<Altalia.Themes.AnchorY, int>()
            {
                { Altalia.Themes.AnchorY.Top, 1 },
                { Altalia.Themes.AnchorY.Middle, 0 },
                { Altalia.Themes.AnchorY.Bottom, -1 }
            };
            private readonly Altalia.Themes.BrushDescrModif _forePenToBrush;

            /// <summary>
            /// Both constructors pass everything to Marker; the first takes a PointD and is used by
            /// OnMarkerAdding, the second takes raw coordinates and is used when reading XML.
            /// </summary>
            public LeaderLineMarker(Altalia.Common.PointD point, string caption, Altalia.Themes.AnchorXY anchor,
                int group, Altalia.Themes.Theme theme) : base(point, caption, anchor, group, theme)
            {
                _forePenToBrush = Altalia.Themes.BrushDescrModif.CreateBrushFromPenModif();
            }
            public LeaderLineMarker(double x, double y, string caption, Altalia.Themes.AnchorXY anchor,
                int group, Altalia.Themes.Theme theme) : base(x, y, caption, anchor, group, theme)
            {
                _forePenToBrush = Altalia.Themes.BrushDescrModif.CreateBrushFromPenModif();
            }

            /// <summary>
            /// Uses the base layout, then moves the text position and text rectangle away from the
            /// point along the anchor direction, so the label clears the leader line.
            /// </summary>
            public override bool GetMarkerViewInfo(Altalia.DoubleBufferPanel.DrawBuffer g, GraphWrapper graph, Axis xAxis, out MarkerViewInfo markerViewInfo)
            {
                if (!base.GetMarkerViewInfo(g, graph, xAxis, out markerViewInfo))
                    return false;
                // Per axis the offset is sign*10 + sign*offs with offs = -(CrossSize/2 + 1); for
                // example, a CrossSize of 6 gives offs -4, so a Left/Top anchor moves the text by
                // (6, 6).
                Point offs = GetOffset(AnchorX, AnchorY, 10, -(CrossSize / 2 + 1));
                markerViewInfo.TextPos.Offset(offs);
                markerViewInfo.TextRect.Offset(offs);
                return true;
            }
            /// <summary>
            /// Draws in order: leader line, filled text box, box border, caption; nothing is drawn
            /// when the base layout gives no view info.
            /// </summary>
            public override void DrawMarker(Altalia.DoubleBufferPanel.DrawBuffer drawer, GraphWrapper graph, Axis xAxis, StringFormat textFormat)
            {
                if (!GetMarkerViewInfo(drawer, graph, xAxis, out MarkerViewInfo markerViewInfo))
                    return;
                // Line and border use the curve plotter's pen and the caption uses the brush
                // derived from it, so a marker takes the colour of its curve rather than the
                // theme's marker line.
                Altalia.Themes.PenDescr themepen = markerViewInfo.GraphWrapper.Plotter.ThemePen.Info;
                Altalia.Themes.BrushDescr themebrush = markerViewInfo.GraphWrapper.Plotter.ThemePenToBrush;
                // The leader line runs from 1 to 10 pixels off the marker point; for a
                // Right/Bottom anchor that is from (-1, -1) to (-10, -10) relative to it.
                Point pnt = markerViewInfo.MarkerPos, pnt2 = markerViewInfo.MarkerPos;
                pnt.Offset(GetOffset(AnchorX, AnchorY, 1));
                pnt2.Offset(GetOffset(AnchorX, AnchorY, 10));
                drawer.DrawLine(themepen, pnt, pnt2);
                drawer.FillRectangle(BackBrush.Info, markerViewInfo.TextRect);
                drawer.DrawRectangle(themepen, markerViewInfo.TextRect);
                drawer.DrawString(Caption, ThemeFont.Info, themebrush, markerViewInfo.TextPos.X, markerViewInfo.TextPos.Y, textFormat);
            }
            /// <summary>
            /// Multiplies the anchor signs by mult and adds sign*offs, so offs moves the result
            /// toward the point when negative; Center and Middle give 0 on their axis whatever the
            /// arguments.
            /// </summary>
            private static Point GetOffset(Altalia.Themes.AnchorX anchorX, Altalia.Themes.AnchorY anchorY, int mult = 1, int offs = 0)
            {
                int xo = AnchorOffsetX[anchorX], yo = AnchorOffsetY[anchorY];
                return new Point(xo * mult + xo * offs, yo * mult + yo * offs);
            }
        }
        /// <summary>
        /// Y plotter whose marker text can show the Y value itself; UpdateCurveSource turns this on
        /// only in the Velrelor view.
        /// </summary>
        private class ValueMarkerPlotter : PlotterY_t
        {
            public ValueMarkerPlotter(Altalia.Signals.IDataSource dataSource, Color color) : base(dataSource, color)
            {
                OverrideMarkers = false;
            }
            public bool OverrideMarkers
            {
                get;
                set;
            }

            /// <summary>
            /// In override mode the text is the point's Y value minus the axis ScaleOffset,
            /// formatted with the axis formatter, plus the comment on its own line when there is
            /// one; yAxisNameOverride is not used in that mode.
            /// </summary>
            public override void FillMarkerText(MarkerPosInfo pos, Axis xAxis, string yAxisNameOverride, string comment)
            {
                if (OverrideMarkers)
                {
                    System.Text.StringBuilder str = new System.Text.StringBuilder();
                    Axis axis = pos.ConnectedGraph.Axis;
                    str.Append(axis.FormatValue(pos.Position.Y - axis.ScaleOffset, axis.ValueFormater));
                    if (!string.IsNullOrEmpty(comment)) str.AppendLine().Append(comment);
                    pos.Text = str.ToString();
                    return;
                }
                // Without the override the base plotter builds the marker text.
                base.FillMarkerText(pos, xAxis, yAxisNameOverride, comment);
            }
        }
        #endregion Special Objects
    }
}
