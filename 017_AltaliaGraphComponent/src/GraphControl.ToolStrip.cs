using Altalia.Common;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Axes.MeasTools;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.Graph.SightPoint;
using Altalia.GraphComponent.Properties;
using Altalia.Globalization;
using Altalia.Menu;
using Altalia.Signals;
using Altalia.Themes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Altalia.GraphComponent
{
    public partial class GraphControl : UserControl
    {
        #region Export graphics

        /// <summary>
        /// Renders the whole chart (Y head, header, measuring tool panels, plot, X axis, optional
        /// scrollbars and border) into g at the given size, using a temporary implementation that
        /// copies _impl with the given theme so the on-screen view is not resized or restyled. Does
        /// nothing once _impl is disposed.
        /// </summary>
        void _GraphControl_Export(DrawBufferGdiPlus g, Size imageSize, Theme theme)
        {
            if (_impl.IsDisposed)
                return;

            // The copy is resized and loaded below, so it must be disposed on every exit path
            // after this line.
            var impl = new Graph.GraphControlImpl(_impl, theme);

            var beginPoint = new Point(0, 0);
            var yHeadWidth = _yHeadPanel.Width;

            var rectYHead = new Rectangle(beginPoint.X, beginPoint.Y, yHeadWidth, imageSize.Height);

            // The right side starts as the full image height to the right of the Y head; header,
            // measuring tools, X axis and scrollbar heights are cut from it below.
            var rectRightSide = new Rectangle(beginPoint.X + rectYHead.Width, 0, imageSize.Width - rectYHead.Width, imageSize.Height);
            // Header, X axis and scrollbar rectangles are first placed at the top and moved into
            // place by the Offset calls once the plot height is known.
            var rectHeader = new Rectangle(rectRightSide.Left, rectRightSide.Top, rectRightSide.Width, impl.Header.GetHeight(g));
            var rectXAxis = new Rectangle(rectRightSide.Left, rectRightSide.Top, rectRightSide.Width, impl.GetXAxisHeight(g));
            var rectXAxisScr = new Rectangle(rectRightSide.Left, rectRightSide.Top, rectRightSide.Width, _xAxisScroll.Height);

            // Measuring tool panels stack directly under the header; y ends as the total height
            // above the plot. For example a 20 px header and two expanded tools of 30 px give y =
            // 80.
            var y = rectHeader.Bottom;
            var measToolRects = new List<Rectangle>(impl.XAxis.MeasTools.Count);
            foreach (var xmeastool in impl.XAxis.MeasTools)
            {
                // A collapsed tool gets an empty rectangle so it takes no height, but it is still
                // added to keep measToolRects index-aligned with impl.XAxis.MeasTools for the
                // drawing loop.
                Rectangle rect = xmeastool.Collapsed ? new Rectangle() :
                     new Rectangle(rectRightSide.Left, y, rectRightSide.Width, xmeastool.GetHeight(g));
                y += rect.Height;
                measToolRects.Add(rect);
            }

            // Subtracting y also removes the header height, because y started at
            // rectHeader.Bottom. For example a 600 px image with y = 80, a 40 px X axis and a 17
            // px scrollbar leaves a 463 px plot.
            rectRightSide.Height -= y;
            rectRightSide.Height -= rectXAxis.Height;

            if (ShowScrollers)
                rectRightSide.Height -= rectXAxisScr.Height;

            // Order matters: the plot moves below the header and tools first, then the X axis goes
            // under the plot and the scrollbar under the X axis.
            rectRightSide.Offset(0, y);
            rectXAxis.Offset(0, rectRightSide.Bottom);
            rectXAxisScr.Offset(0, rectXAxis.Bottom);

            // The Y head column mirrors the right side: rectY spans the header and tools,
            // rectYAxes spans the plot plus the X axis, and rectYAxesScr lines up with the X
            // scrollbar.
            var rectY = new Rectangle(beginPoint.X, beginPoint.Y, yHeadWidth, y);
            var rectYAxes = new Rectangle(beginPoint.X, beginPoint.Y, yHeadWidth, rectRightSide.Height + rectXAxis.Height);
            var rectYAxesScr = new Rectangle(beginPoint.X, beginPoint.Y, yHeadWidth, rectXAxisScr.Height);
            rectYAxes.Offset(0, rectY.Bottom);
            rectYAxesScr.Offset(0, rectYAxes.Bottom);

            // The view area has to be sized before the point cache is filled, since the samples to
            // load depend on the plot size.
            impl.ViewAreaResize(rectRightSide.Size);

            // Loading is bounded to 20 seconds. On failure a message is shown and nothing is
            // drawn, so the output image stays blank.
            var signalsLoadingTimeout = TimeSpan.FromSeconds(20);
            if (!_UpdateSignalPointsCache(impl, true, true, signalsLoadingTimeout, delegate
            {
                MessageBox.Show(this, FileMapperCache.localiz_DbgInfErr_LoadSignalFail.GetTranslation());
            }))
            {
                impl.Dispose();
                return;
            }

            impl.DrawYHead(g, rectY);
            impl.DrawYAxes(g, rectYAxes);
            impl.Header.DrawPanel(g, rectHeader);
            impl.DrawGraph(g, rectRightSide, false);
            impl.DrawXAxis(g, rectXAxis, false);
            for (int i = 0; i < impl.XAxis.MeasTools.Count; ++i)
            {
                impl.XAxis.MeasTools[i].DrawPanel(g, measToolRects[i]);
            }

            // Drawn after the graph so the parameter text sits on top of the plot.
            _DrawStringParameters(g, rectRightSide);

            if (ShowScrollers)
            {
                DrawHScrollBar(g, _xAxisScroll, rectXAxisScr);
                DrawHScrollBar(g, _yAxesScroll, rectYAxesScr);
            }

            // The first rectangle frames the Y head column and the second frames the whole image.
            // Width and height are reduced by 1 so the right and bottom edges fall inside the
            // image.
            var borderColor = new PenDescr(Color.Black);
            g.DrawRectangle(borderColor,
                 rectY.Left, rectY.Top,
                 rectY.Width - 1, imageSize.Height - 1);
            g.DrawRectangle(borderColor,
                 rectY.Left, rectY.Top,
                 imageSize.Width - 1, imageSize.Height - 1);

            impl.Dispose();
        }

        /// <summary>
        /// Renders a hidden copy of a live scrollbar into a bitmap so that its current position
        /// shows in exported images and prints.
        /// </summary>
        void DrawHScrollBar(DrawBufferGdiPlus g, HScrollBar scrollBar, Rectangle r)
        {
            using (Bitmap bitmap = new Bitmap(r.Width, r.Height, g.Graphics))
            using (HScrollBar scroll = new HScrollBar())
            {
                scroll.Enabled = scrollBar.Enabled;
                scroll.Maximum = scrollBar.Maximum;
                scroll.LargeChange = scrollBar.LargeChange;
                // Maximum and LargeChange are set before Value so that Value is accepted within
                // the new range.
                scroll.Value = scrollBar.Value;
                scroll.Size = r.Size;
                scroll.DrawToBitmap(bitmap, new Rectangle(0, 0, r.Width, r.Height));
                g.DrawImageUnscaledAndClipped(bitmap, r);
            }
        }

        /// <summary>
        /// The caller owns the returned bitmap and must dispose it.
        /// </summary>
        public Bitmap GetGraphAsImage(Size imageSize, Theme theme)
        {
            var output = new Bitmap(imageSize.Width, imageSize.Height);
            using (Graphics gr = Graphics.FromImage(output))
            using (var g = new DrawBufferGdiPlus(gr, imageSize))
            {
                _GraphControl_Export(g, imageSize, theme);
            }
            return output;
        }

        #endregion
        #region Implementation

        [Category("Graph Export"), Description("Default file name for graphics export.")]
        public string ExportFileName
        {
            get { return _exportFileName; }
            set
            {
                // Assigning the current value does not set _exportFileNameChanged.
                if (_exportFileName == value)
                {
                    return;
                }

                _exportFileNameChanged = true;
                _exportFileName = value;
            }
        }

        [Category("Graph Export"), Description("Get or set image size for graph export. If this value is Size.Empty then screen size is used instead.")]
        public Size ExportImageSize
        {
            get { return _exportImageSize; }
            set { _exportImageSize = value; }
        }

        /// <summary>
        /// Getter returns one state per Y axis followed by the X axis state. The setter restores
        /// each state and then refreshes data once for the new view area.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<AxisViewState> ViewState
        {
            get
            {
                var res = new List<AxisViewState>(Axes.Count + 1);
                foreach (var i in Axes)
                {
                    res.Add(i.ViewState);
                }
                res.Add(XAxis.ViewState);
                return res;
            }
            set
            {
                foreach (var i in value)
                {
                    i.Restore();
                }
                _UpdateDataOnViewAreaChange();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GraphCollection Graphs
        {
            get { return _impl.Graphs; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<GraphWrapper> VisibleGraphs
        {
            get { return _impl.Graphs.VisibleItems; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int VisibleGraphsCount
        {
            get { return _impl.Graphs.CountVisible; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxisCollection Axes
        {
            get { return _impl.Axes; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Axis> VisibleAxes
        {
            get { return _impl.Axes.VisibleItems; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int VisibleAxesCount
        {
            get { return _impl.Axes.CountVisible; }
        }

        /// <summary>
        /// Each handler added here must be removed in DisposeImplementation. The measuring tool
        /// handlers are attached only when an X axis exists.
        /// </summary>
        void InitializeImplementation()
        {
            _impl = new GraphControlImpl(DefaultTheme);

            _impl.Header.VisibleChanged += UpdateLayout;
            _impl.Header.ViewTypeChanged += UpdateLayout;
            _impl.SightPointDataChanged += OnSightPointDataChanged;
            _impl.Graphs.ActiveItemChanged += OnActiveGraphChanged;
            _impl.Graphs.GraphImageModified += GraphImageModified;
            _impl.Axes.AxisImageModified += AxisImageModified;
            if (_impl.XAxis != null)
            {
                _impl.XAxis.MeasToolInserted += _XAxis_MeasToolInserted;
                _impl.XAxis.MeasToolRemoved += _XAxis_MeasToolRemoved;
            }
        }

        void DisposeImplementation()
        {
            // Guards against running twice, which would unsubscribe again and dispose _impl a
            // second time.
            if (_impl.IsDisposed)
                return;

            _impl.Header.VisibleChanged -= UpdateLayout;
            _impl.Header.ViewTypeChanged -= UpdateLayout;
            _impl.SightPointDataChanged -= OnSightPointDataChanged;
            _impl.Graphs.ActiveItemChanged -= OnActiveGraphChanged;
            _impl.Graphs.GraphImageModified -= GraphImageModified;
            _impl.Axes.AxisImageModified -= AxisImageModified;
            if (_impl.XAxis != null)
            {
                _impl.XAxis.MeasToolInserted -= _XAxis_MeasToolInserted;
                _impl.XAxis.MeasToolRemoved -= _XAxis_MeasToolRemoved;
            }

            DeinitializeXAxisScroll();
            _impl.Dispose();
        }

        void CreateAsyncDispatcher()
        {
            _asyncDispatcher = new AsyncGUIDispatcher(this);
        }
        void DisposeAsyncDispatcher()
        {
            _asyncDispatcher.Dispose();
        }

        #endregion
        #region ToolStrip

        [Category("Graph ToolStrip"), Description("Show/hide toolstrip."), DefaultValue(true)]
        public bool ShowToolStrip
        {
            get { return _ShowToolStripState != EnmToolstripState.Hidden; }
            set
            {
                _ShowToolStripState = (value ? EnmToolstripState.Visible : EnmToolstripState.Hidden);
                _UpdateToolstripPanelVisibleState();
            }

        }
        /// <summary>
        /// Visible and Empty are recomputed from the item count so that a toolbar with no items
        /// takes no row height. Hidden stays hidden until ShowToolStrip sets it again.
        /// </summary>
        void _UpdateToolstripPanelVisibleState()
        {
            if (_ShowToolStripState == EnmToolstripState.Visible || _ShowToolStripState == EnmToolstripState.Empty)
            {
                _ShowToolStripState = (_toolStrip.Items.Count == 0) ? EnmToolstripState.Empty : EnmToolstripState.Visible;
            }

            var showNewVal = _ShowToolStripState != EnmToolstripState.Hidden;

            if (_toolStrip.Visible != showNewVal)
            {
                _toolStrip.Visible = showNewVal;
                // Row 0 of the main layout holds the toolbar. Its height is fixed at 25 px when
                // shown and 0 when hidden.
                _mainTableLayoutPanel.RowStyles[0].Height = showNewVal ? 25 : 0;
            }
        }

        public void InsertToolStripItem(ToolStripItem item, ToolStripItem insertAt, ToolStripItemInsert position)
        {
            InsertToolStripItem(item, insertAt, position, ToolStripItemHandling.None);
        }

        public void InsertToolStripItem(ToolStripItem item, ToolStripItem insertAt, ToolStripItemInsert position, ToolStripItemHandling handling)
        {
            if (item == null)
            {
                return;
            }

            lock (_toolStrip.Items)
            {
                // A missing or unknown anchor puts the item at the end for After and at the start
                // for Before. Otherwise After moves one past the anchor.
                bool after = position == ToolStripItemInsert.After;

                int pos = -1;
                if (insertAt != null)
                {
                    pos = _toolStrip.Items.IndexOf(insertAt);
                }

                if (pos < 0 || pos >= _toolStrip.Items.Count)
                {
                    pos = after ? _toolStrip.Items.Count : 0;
                }
                else if (after)
                {
                    ++pos;
                }

                InsertToolStripItem(item, pos, handling);
            }
        }

        public void InsertToolStripItem(ToolStripItem item, int insertAt)
        {
            InsertToolStripItem(item, insertAt, ToolStripItemHandling.None);
        }
        /// <summary>
        /// The index is clamped to 0..Count, so any int is accepted.
        /// </summary>
        public void InsertToolStripItem(ToolStripItem item, int insertAt, ToolStripItemHandling handling)
        {
            if (item == null)
            {
                return;
            }

            lock (_toolStrip.Items)
            {
                insertAt = Math.Min(Math.Max(insertAt, 0), _toolStrip.Items.Count);

                _toolStrip.Items.Insert(insertAt, item);
                // Items inserted without the AutoDisable flag are added to
                // _autoDisabledExternalToolStripItems, which _UpdateToolStripState skips, so their
                // Enabled state is never tied to graph visibility.
                if ((handling & ToolStripItemHandling.AutoDisable) == 0)
                {
                    _autoDisabledExternalToolStripItems.Add(item);
                }

                _UpdateToolstripPanelVisibleState();
            }
        }

        public void RemoveToolStripItem(ToolStripItem item)
        {
            if (item == null)
            {
                return;
            }

            lock (_toolStrip.Items)
            {
                var pos = _toolStrip.Items.IndexOf(item);
                if (pos >= 0 && pos < _toolStrip.Items.Count)
                {
                    _toolStrip.Items.RemoveAt(pos);
                }

                pos = _autoDisabledExternalToolStripItems.IndexOf(item);
                if (pos >= 0 && pos < _autoDisabledExternalToolStripItems.Count)
                {
                    _autoDisabledExternalToolStripItems.RemoveAt(pos);
                }

                _UpdateToolstripPanelVisibleState();
            }
        }

        /// <summary>
        /// Removes every toolbar item and returns them in their current order, for example so they
        /// can be hosted in another menu. The exclusion list is cleared at the same time.
        /// </summary>
        public List<ToolStripItem> StealMenuToolStrip()
        {
            lock (_toolStrip.Items)
            {
                var res = new List<ToolStripItem>(_toolStrip.Items.Count);
                foreach (var i in _toolStrip.Items)
                {
                    res.Add((ToolStripItem)i);
                }

                _autoDisabledExternalToolStripItems.Clear();
                _toolStrip.Items.Clear();
                _UpdateToolstripPanelVisibleState();
                return res;
            }
        }

        /// <summary>
        /// With no visible graph, every item that is not a separator and not in the exclusion list
        /// is disabled. The graphs button is shown only when there is more than one graph.
        /// </summary>
        void _UpdateToolStripState()
        {
            bool anyGraphVisible = (_impl.Graphs.CountVisible != 0);
            foreach (ToolStripItem tsi in _toolStrip.Items)
            {
                if (tsi is ToolStripSeparator ||
                    _autoDisabledExternalToolStripItems.Contains(tsi))
                    continue;
                tsi.Enabled = anyGraphVisible;
            }
            _toolStripButtonGraphs.Visible = (_impl.GraphCount > 1);
            _toolStripButtonGraphs.Enabled = (_impl.GraphCount > 1);
            _toolStripButtonShowMarkers.Checked = ShowMarkers;
            _toolStripButtonSightPoint.Visible = _impl.SightPointAvailable;
            _toolStripButtonSightPoint.Checked = _impl.ShowSightPoint;

            foreach (AxisMeasureTool measTool in _impl.XAxis.MeasTools)
            {
                ToolStripButton tsb = null;
                foreach (var tsi in _toolStrip.Items)
                {
                    if (((tsi as ToolStripItem).Tag as AxisMeasureTool) == measTool)
                    {
                        tsb = tsi as ToolStripButton;
                        break;
                    }
                }

                if (tsb != null)
                {
                    // A tool's button stays visible while the tool is enabled or expanded, so an
                    // expanded but disabled tool can still be seen.
                    tsb.Visible = measTool.Enabled || !measTool.Collapsed;
                    tsb.Enabled = measTool.Enabled;
                    tsb.Checked = !measTool.Collapsed;
                }
            }
        }

        /// <summary>
        /// The menu is rebuilt on each opening. Graphs with filtered marks are left out. Each
        /// listed item gets a proxy that keeps its image current until the drop-down closes.
        /// </summary>
        void _toolStripButtonGraphs_DropDownOpening(object sender, EventArgs e)
        {
            if (_impl.GraphCount < 1)
                return;

            var menuItems = new List<MenuBuilder.ItemInfo>(_impl.GraphCount);
            foreach (GraphWrapper gw in _impl.Graphs)
            {
                if (gw.FilteredMarksCnt <= 0)
                {
                    var menuItem = new MenuBuilder.ItemInfo(gw, gw.Name, gw.Group, gw.Visible);
                    menuItem.ToolTipText = gw.Graph.Description;
                    if (gw.Image != null)
                        menuItem.Image = gw.Image;
                    else
                        menuItem.CheckColor = gw.Color;
                    // The proxies are disposed and cleared in DropDownClosed. Without that, their
                    // handlers would stay subscribed to the graphs.
                    _graphMenuImageChangesProc.Add(new ImageChangedProxy(gw, menuItem));
                    menuItems.Add(menuItem);
                }
            }

            MenuBuilder.DestroyMenu(_toolStripButtonGraphs.DropDown, false);
            MenuBuilder menu = new MenuBuilder(menuItems, false);
            MenuBuilder.CreateCloseMenuItem(_toolStripButtonGraphs.DropDown);
            menu.AppendMenuItemsTo(_toolStripButtonGraphs.DropDown);
            menu.OnItemStateChanged += new MenuBuilder.ItemStateChangedDelegate(_ChangeGraphState);
        }
        void _toolStripButtonGraphs_DropDownClosed(object sender, EventArgs e)
        {
            foreach (ImageChangedProxy pxy in _graphMenuImageChangesProc)
            {
                pxy.Dispose();
            }
            _graphMenuImageChangesProc.Clear();
        }
        void _ChangeGraphState(MenuBuilder.ItemInfo itemInfo)
        {
            GraphWrapper gw = itemInfo.Tag as GraphWrapper;
            if (gw == null)
                return;
            ShowHideGraph(gw.Graph, itemInfo.Checked);
        }

        void _toolStripButtonShowMarkers_Click(object sender, EventArgs e)
        {
            // Only the two AllowManipulate modes toggle. In any other mode the click does nothing
            // and no redraw happens.
            if (MarkersMode == MarkersModeEnum.AllowManipulate_ShowMarkers)
            {
                MarkersMode = MarkersModeEnum.AllowManipulate_HideMarkers;
                _toolStripButtonShowMarkers.Checked = false;
            }
            else if (MarkersMode == MarkersModeEnum.AllowManipulate_HideMarkers)
            {
                MarkersMode = MarkersModeEnum.AllowManipulate_ShowMarkers;
                _toolStripButtonShowMarkers.Checked = true;
            }
            else
            {
                return;
            }

            RedrawWithoutDataUpdate();
        }
        void _toolStripButtonSightPoint_Click(object sender, EventArgs e)
        {
            ShowSightPoint = _toolStripButtonSightPoint.Checked;
        }

        void _toolStripButton_SaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                _saveFileDialog.FileName = _exportFileName;
                if (_saveFileDialog.ShowDialog(Parent) != DialogResult.OK)
                {
                    return;
                }

                // Only the bare name is kept, so the next dialog opens with the same name under
                // whichever filter is chosen.
                _exportFileName = Path.GetFileNameWithoutExtension(_saveFileDialog.FileName);

                var sz = _exportImageSize;
                // An empty ExportImageSize means the image uses the on-screen client size of the
                // split container.
                if (sz.IsEmpty)
                    sz = _splitContainer.ClientSize;

                using (var oBmp = GetGraphAsImage(
                    sz,
                    Theme))
                {
                    // FilterIndex is 1-based and must match the filter order: JPEG, PNG, GIF, BMP.
                    // Any other index writes nothing.
                    switch (_saveFileDialog.FilterIndex)
                    {
                        case 1:
                            {
                                EncoderParameters ep = new EncoderParameters(1);
                                // JPEG is saved at quality 95 out of 100.
                                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)95);

                                ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();

                                ImageCodecInfo jpgEncoder = null;
                                foreach (var ice in info)
                                {
                                    if (ice.FormatID == ImageFormat.Jpeg.Guid)
                                    {
                                        jpgEncoder = ice;
                                        break;
                                    }
                                }

                                if (jpgEncoder == null)
                                {
                                    throw new Exception(localiz_ImageCodecNotFound.GetTranslation());
                                }

                                oBmp.Save(_saveFileDialog.FileName, jpgEncoder, ep);
                            }
                            break;
                        case 2:
                            oBmp.Save(_saveFileDialog.FileName, ImageFormat.Png);
                            break;
                        case 3:
                            oBmp.Save(_saveFileDialog.FileName, ImageFormat.Gif);
                            break;
                        case 4:
                            oBmp.Save(_saveFileDialog.FileName, ImageFormat.Bmp);
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, exc.Message);
            }
        }
        void _toolStripButton_Print_Click(object sender, EventArgs e)
        {
            if (_printDialog.ShowDialog() == DialogResult.OK)
            {
                // A preview leaves its own controller on the document; printing needs the standard one.
                _printDocument.PrintController = new System.Drawing.Printing.StandardPrintController();
                _printDocument.Print();
            }
        }
        void _toolStripButton_PrintPreview_Click(object sender, EventArgs e)
        {
            try
            {
                _printPreviewDialog.ShowDialog();
            }
            catch (Exception exc)
            {
                MessageBox.Show(_graphPanel,
                    exc.Message,
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        void _toolStripButton_PageSetup_Click(object sender, EventArgs e)
        {
            try
            {
                _pageSetupDialog.EnableMetric = RegionInfo.CurrentRegion.IsMetric;
                _pageSetupDialog.PageSettings = _pageSettings;
                _pageSetupDialog.ShowDialog();
                _pageSettings = _pageSetupDialog.PageSettings;
            }
            catch (Exception exc)
            {
                MessageBox.Show(_graphPanel,
                    exc.Message,
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        void _toolStripButtonExport_Click(object sender, EventArgs e)
        {
            try
            {
                string outputFileName = null;
                using (SaveFileDialog saveDlg = new SaveFileDialog())
                {
                    saveDlg.AddExtension = true;
                    saveDlg.AutoUpgradeEnabled = true;
                    saveDlg.CheckFileExists = false;
                    saveDlg.CheckPathExists = true;
                    saveDlg.CreatePrompt = false;
                    saveDlg.DefaultExt = "txt";
                    saveDlg.Filter = localiz_ExportDlgFilter_Text.GetTranslation();
                    saveDlg.FilterIndex = 0;
                    saveDlg.OverwritePrompt = true;
                    saveDlg.ShowHelp = false;
                    saveDlg.Title = localiz_ExportDlgTitle_Text.GetTranslation();
                    saveDlg.ValidateNames = false;
                    saveDlg.FileName = "data";

                    if (saveDlg.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    outputFileName = saveDlg.FileName;
                }

                var sb = new StringBuilder(1024);
                bool firstWrite = true;

                // One block per visible graph. The first write replaces the file and later writes
                // append to it, so an existing file is overwritten rather than extended.
                for (int ig = 0; ig < VisibleGraphsCount; ++ig)
                {
                    // Only PlotterY_t and PlotterXY sources can be exported. For any other plotter
                    // signalData stays null and "Could not export" is written under the graph
                    // name.
                    IDataSourceTable signalData = (VisibleGraphs[ig].Plotter as PlotterY_t)?.DataSource;
                    if (signalData == null)
                        signalData = (VisibleGraphs[ig].Plotter as PlotterXY)?.DataSource;

                    sb.Clear();
                    ExportSignalToText(sb, VisibleGraphs[ig].Name, signalData);

                    if (firstWrite)
                    {
                        File.WriteAllText(outputFileName, sb.ToString());
                    }
                    else
                    {
                        File.AppendAllText(outputFileName, sb.ToString());
                    }

                    firstWrite = false;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, exc.Message);
            }
        }

        /// <summary>
        /// Writes the name, then one "time&lt;TAB&gt;value" line per sample, then a blank line as a
        /// separator.
        /// </summary>
        private void ExportSignalToText(StringBuilder sb, string name, IDataSourceTable data)
        {
            sb.AppendLine(name);

            if (data == null)
            {
                sb.AppendLine("Could not export");
                return;
            }

            DataSample[] points = null;
            if (!data.GetTableData(0, (int)data.PointsCnt, ref points))
            {
                sb.AppendLine("No data");
                return;
            }

            for (int i = 0; i < points.Length; ++i)
            {
                // Time and Value are formatted with the current culture, so decimal separators
                // follow the user's locale.
                sb.AppendLine(
                    $"{points[i].Time}\t{points[i].Value}");
            }

            sb.AppendLine();
        }
        void _printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Drawing goes only inside the margins. Page settings that leave no area skip drawing.
            var graphArea = e.MarginBounds.Size;
            if (graphArea.Width <= 0 || graphArea.Height <= 0)
                return;

            // The origin is moved to the margin corner because the export code draws from (0,0).
            // ResetTransform undoes this afterwards.
            e.Graphics.TranslateTransform(
                e.MarginBounds.Left,
                e.MarginBounds.Top);
            Theme theme = DefaultPrintTheme;
            using (var g = new DrawBufferGdiPlus(e.Graphics, graphArea))
            {
                _GraphControl_Export(g, graphArea, theme);
            }
            e.Graphics.ResetTransform();
        }

        #endregion
        #region Design
#pragma warning disable 114
#pragma warning disable 108
        public GraphWrapper AddGraph(SimpleGraph graph)
        {
            return AddGraph(graph, null);
        }
        public List<GraphWrapper> AddGraphs(List<SimpleGraph> graphs)
        {
            return AddGraphs(graphs, (Axis)null);
        }
#pragma warning restore 108
#pragma warning restore 114

        #endregion
#if false // duplicates of the nested types in GraphControl.Types.cs, which is the copy that builds
        #region Private types

        enum EnmToolstripState
        {
            Hidden,
            Empty,
            Visible
        }

        /// <summary>
        /// Keeps a graph menu item's image in step with its graph while the menu is open. The
        /// finalizer unsubscribes if Dispose was never called.
        /// </summary>
        class ImageChangedProxy : IDisposable
        {
            public ImageChangedProxy(GraphWrapper gw, MenuBuilder.ItemInfo i)
            {
                _gr = gw;
                _i = i;
                gw.ImageChangedSubscribe(gr_ImageChanged, this);
            }

            GraphWrapper _gr;
            MenuBuilder.ItemInfo _i;

            ~ImageChangedProxy()
            {
                _InternalDispose();
            }

            public void Dispose()
            {
                _InternalDispose();
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Clearing the references makes repeated calls do nothing.
            /// </summary>
            void _InternalDispose()
            {
                if (_gr != null && _i != null)
                {
                    _gr.ImageChangedUnsubscribe(gr_ImageChanged);
                    _gr = null;
                    _i = null;
                }
            }

            void gr_ImageChanged(object sender, GraphWrapper.ImageChangedEventArgs e)
            {
                _i.Image = e.NewValue;
            }
        }

        #endregion
#endif
    }
}
