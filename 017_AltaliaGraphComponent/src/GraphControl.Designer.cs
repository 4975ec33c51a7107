using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using Altalia.DoubleBufferPanel;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Properties;
using Altalia.Globalization;
using Altalia.Serialization;
using Altalia.Themes;
using Altalia.Signals;
using Altalia.Common;

namespace Altalia.GraphComponent
{
    /// <summary>
    /// GraphControl
    /// 
    /// this
    ///  |-mainTableLayoutPanel
    ///  |  |-toolStrip
    ///  |  |_splitContainer
    ///  |     |
    ///  |     |-*yTableLayoutPanel
    ///  |     |  |-yHeadPanel
    ///  |     |  |-yAxesPanel
    ///  |     |  |-yAxesScroll
    ///  |     |
    ///  |     |-*gxTableLayoutPanel
    ///  |        |-graphPanel
    ///  |        |-xAxisPanel
    ///  |        |-xAxisScroll
    /// 
    /// </summary>    
    public partial class GraphControl : UserControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphControl));
            _splitContainer = new System.Windows.Forms.SplitContainer();
            _yTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            _yHeadPanel = new DoubleBufferPanel.DoubleBufferPanel();
            _yAxesPanel = new DoubleBufferPanel.DoubleBufferPanel();
            _yAxesScroll = new Graph.Axes.YAxesScrollBar();
            _gxTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            _graphPanel = new DoubleBufferPanel.DoubleBufferPanel();
            _xAxisPanel = new DoubleBufferPanel.DoubleBufferPanel();
            _xAxisScroll = new Graph.Axes.XAxisScrollBar();
            this._yAxesMenu_FitYAxis = new System.Windows.Forms.ToolStripMenuItem();
            this._yAxesMenu_ZoomToFitY = new System.Windows.Forms.ToolStripMenuItem();
            this._yAxesMenu_FitAllYAxes = new System.Windows.Forms.ToolStripMenuItem();
            this._yMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._yAxesMenu_SplitAllAxes = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._yAxesMenu_AlignYAxes = new System.Windows.Forms.ToolStripMenuItem();
            this._yAxesMenu_AlignYAxesToGrid = new System.Windows.Forms.ToolStripMenuItem();
            _toolTip = new System.Windows.Forms.ToolTip(this.components);
            _printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            _printDocument = new System.Drawing.Printing.PrintDocument();
            _mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            _toolStrip = new System.Windows.Forms.ToolStrip();
            this._toolStripButtonSaveAs = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonExport = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripButtonPageSetup = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonPrintPreview = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonPrint = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripButtonGraphs = new System.Windows.Forms.ToolStripDropDownButton();
            this._toolStripButtonFilters = new System.Windows.Forms.ToolStripDropDownButton();
            this._toolStripButtonShowMarkers = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonSightPoint = new System.Windows.Forms.ToolStripButton();
            this._xMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._xAxisMenu_FitX = new System.Windows.Forms.ToolStripMenuItem();
            this._xAxisMenu_Home = new System.Windows.Forms.ToolStripMenuItem();
            this._xAxisMenu_End = new System.Windows.Forms.ToolStripMenuItem();
            this._xAxisMenu_RestoreTracking = new System.Windows.Forms.ToolStripMenuItem();
            this._xMenuSeparatorXAxisLabels = new System.Windows.Forms.ToolStripSeparator();
            this._xAxisMenu_ShowXLabels = new System.Windows.Forms.ToolStripMenuItem();
            this._xAxisMenu_SightPointSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._xAxisMenu_ShowSightPoint = new System.Windows.Forms.ToolStripMenuItem();
            this._xAxisMenu_RemoveSightPoint = new System.Windows.Forms.ToolStripMenuItem();
            this._xAxisMenu_SightPointIsOrigin = new System.Windows.Forms.ToolStripMenuItem();
            _saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            _colorDialog = new System.Windows.Forms.ColorDialog();
            _printDialog = new System.Windows.Forms.PrintDialog();
            _pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
            _tmrDeferredUpdate = new System.Windows.Forms.Timer(components);
            _contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(_splitContainer)).BeginInit();
            _splitContainer.Panel1.SuspendLayout();
            _splitContainer.Panel2.SuspendLayout();
            _splitContainer.SuspendLayout();
            _yTableLayoutPanel.SuspendLayout();
            _gxTableLayoutPanel.SuspendLayout();
            this._yMenu.SuspendLayout();
            _mainTableLayoutPanel.SuspendLayout();
            _toolStrip.SuspendLayout();
            this._xMenu.SuspendLayout();
            SuspendLayout();
            // 
            // _splitContainer
            // 
            resources.ApplyResources(_splitContainer, "_splitContainer");
            _splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            _splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            resources.ApplyResources(_splitContainer.Panel1, "_splitContainer.Panel1");
            _splitContainer.Panel1.Controls.Add(_yTableLayoutPanel);
            // 
            // _splitContainer.Panel2
            // 
            _splitContainer.Panel2.Controls.Add(_gxTableLayoutPanel);
            _splitContainer.KeyDown += new System.Windows.Forms.KeyEventHandler(this._SplitContainer_KeyDown);
            _splitContainer.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._splitContainer_MouseDoubleClick);
            _splitContainer.MouseMove += new System.Windows.Forms.MouseEventHandler(this._SplitContainer_MouseMove);
            _splitContainer.Resize += new System.EventHandler(this._splitContainer_Resize);
            // 
            // _yTableLayoutPanel
            // 
            resources.ApplyResources(_yTableLayoutPanel, "_yTableLayoutPanel");
            _yTableLayoutPanel.Controls.Add(_yHeadPanel, 0, 0);
            _yTableLayoutPanel.Controls.Add(_yAxesPanel, 0, 1);
            _yTableLayoutPanel.Controls.Add(_yAxesScroll, 0, 2);
            _yTableLayoutPanel.Name = "_yTableLayoutPanel";
            // 
            // _yHeadPanel
            // 
            resources.ApplyResources(_yHeadPanel, "_yHeadPanel");
            _yHeadPanel.ManualDraw = false;
            _yHeadPanel.Name = "_yHeadPanel";
            _yHeadPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._yHeadPanel_MouseDown);
            // 
            // _yAxesPanel
            // 
            resources.ApplyResources(_yAxesPanel, "_yAxesPanel");
            _yAxesPanel.ManualDraw = false;
            _yAxesPanel.Name = "_yAxesPanel";
            _yAxesPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._yAxesPanel_MouseDoubleClick);
            _yAxesPanel.MouseCaptureChanged += new System.EventHandler(this._yAxesPanel_MouseCaptureChanged);
            _yAxesPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._yAxesPanel_MouseDown);
            _yAxesPanel.MouseLeave += new System.EventHandler(this._yAxesPanel_MouseLeave);
            _yAxesPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this._yAxesPanel_MouseMove);
            _yAxesPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this._yAxesPanel_MouseUp);
            _yAxesPanel.Resize += new System.EventHandler(this._yAxesPanel_Resize);
            // 
            // _yAxesScroll
            // 
            resources.ApplyResources(_yAxesScroll, "_yAxesScroll");
            _yAxesScroll.Name = "_yAxesScroll";
            // 
            // _gxTableLayoutPanel
            // 
            resources.ApplyResources(_gxTableLayoutPanel, "_gxTableLayoutPanel");
            _gxTableLayoutPanel.Controls.Add(_graphPanel, 0, 0);
            _gxTableLayoutPanel.Controls.Add(_xAxisPanel, 0, 1);
            _gxTableLayoutPanel.Controls.Add(_xAxisScroll, 0, 2);
            _gxTableLayoutPanel.Name = "_gxTableLayoutPanel";
            // 
            // _graphPanel
            // 
            _graphPanel.Cursor = System.Windows.Forms.Cursors.IBeam;
            resources.ApplyResources(_graphPanel, "_graphPanel");
            _graphPanel.ManualDraw = true;
            _graphPanel.Name = "_graphPanel";
            _graphPanel.Paint += new System.Windows.Forms.PaintEventHandler(this._GraphPanel_Paint);
            _graphPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._GraphPanel_MouseDoubleClick);
            _graphPanel.MouseCaptureChanged += new System.EventHandler(this._GraphPanel_MouseCaptureChanged);
            _graphPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._GraphPanel_MouseDown);
            _graphPanel.MouseLeave += new System.EventHandler(this._GraphPanel_MouseLeave);
            _graphPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this._GraphPanel_MouseMove);
            _graphPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this._GraphPanel_MouseUp);
            _graphPanel.Resize += new System.EventHandler(this._GraphPanel_Resize);
            // 
            // _xAxisPanel
            // 
            resources.ApplyResources(_xAxisPanel, "_xAxisPanel");
            _xAxisPanel.ManualDraw = false;
            _xAxisPanel.Name = "_xAxisPanel";
            _xAxisPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._xAxisPanel_MouseDoubleClick);
            _xAxisPanel.MouseCaptureChanged += new System.EventHandler(this._xAxisPanel_MouseCaptureChanged);
            _xAxisPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._xAxisPanel_MouseDown);
            _xAxisPanel.MouseLeave += new System.EventHandler(this._xAxisPanel_MouseLeave);
            _xAxisPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this._xAxisPanel_MouseMove);
            _xAxisPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this._xAxisPanel_MouseUp);
            _xAxisPanel.Resize += new System.EventHandler(this._xAxisPanel_Resize);
            // 
            // _xAxisScroll
            // 
            resources.ApplyResources(_xAxisScroll, "_xAxisScroll");
            _xAxisScroll.Name = "_xAxisScroll";
            // 
            // _yAxesMenu_FitYAxis
            // 
            this._yAxesMenu_FitYAxis.Name = "_yAxesMenu_FitYAxis";
            resources.ApplyResources(this._yAxesMenu_FitYAxis, "_yAxesMenu_FitYAxis");
            this._yAxesMenu_FitYAxis.Click += new System.EventHandler(this._yAxesMenu_FitYAxis_Click);
            // 
            // _yAxesMenu_ZoomToFitY
            // 
            this._yAxesMenu_ZoomToFitY.Name = "_yAxesMenu_ZoomToFitY";
            resources.ApplyResources(this._yAxesMenu_ZoomToFitY, "_yAxesMenu_ZoomToFitY");
            this._yAxesMenu_ZoomToFitY.Click += new System.EventHandler(this._yAxesMenu_FitToScreen_Click);
            // 
            // _yAxesMenu_FitAllYAxes
            // 
            this._yAxesMenu_FitAllYAxes.Name = "_yAxesMenu_FitAllYAxes";
            resources.ApplyResources(this._yAxesMenu_FitAllYAxes, "_yAxesMenu_FitAllYAxes");
            this._yAxesMenu_FitAllYAxes.Click += new System.EventHandler(this._yAxesMenu_FitAllYAxes_Click);
            // 
            // vScrollersContextMenu
            // 
            this._yMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._yAxesMenu_FitYAxis,
            this._yAxesMenu_FitAllYAxes,
            this._yAxesMenu_ZoomToFitY,
            this.toolStripSeparator2,
            this._yAxesMenu_SplitAllAxes,
            this.toolStripSeparator1,
            this._yAxesMenu_AlignYAxes,
            this._yAxesMenu_AlignYAxesToGrid});
            this._yMenu.Name = "vScrollersContextMenu";
            resources.ApplyResources(this._yMenu, "_yMenu");
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _yAxesMenu_SplitAllAxes
            // 
            this._yAxesMenu_SplitAllAxes.Name = "_yAxesMenu_SplitAllAxes";
            resources.ApplyResources(this._yAxesMenu_SplitAllAxes, "_yAxesMenu_SplitAllAxes");
            this._yAxesMenu_SplitAllAxes.Click += new System.EventHandler(this._yAxesMenu_SplitAllAxes_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _yAxesMenu_AlignYAxes
            // 
            this._yAxesMenu_AlignYAxes.Name = "_yAxesMenu_AlignYAxes";
            resources.ApplyResources(this._yAxesMenu_AlignYAxes, "_yAxesMenu_AlignYAxes");
            this._yAxesMenu_AlignYAxes.Click += new System.EventHandler(this._yAxesMenu_AlignYAxes_Click);
            // 
            // _yAxesMenu_AlignYAxesToGrid
            // 
            this._yAxesMenu_AlignYAxesToGrid.Name = "_yAxesMenu_AlignYAxesToGrid";
            resources.ApplyResources(this._yAxesMenu_AlignYAxesToGrid, "_yAxesMenu_AlignYAxesToGrid");
            this._yAxesMenu_AlignYAxesToGrid.Click += new System.EventHandler(this._yAxesMenu_AlignYAxesToGrid_Click);
            // 
            // _toolTip
            // 
            _toolTip.AutoPopDelay = 10000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 100;
            _toolTip.UseAnimation = false;
            _toolTip.UseFading = false;
            // 
            // printPreviewDialog
            // 
            resources.ApplyResources(_printPreviewDialog, "_printPreviewDialog");
            _printPreviewDialog.Document = _printDocument;
            _printPreviewDialog.Name = "printPreviewDialog";
            // 
            // _mainTableLayoutPanel
            // 
            resources.ApplyResources(_mainTableLayoutPanel, "_mainTableLayoutPanel");
            _mainTableLayoutPanel.Controls.Add(_toolStrip, 0, 0);
            _mainTableLayoutPanel.Controls.Add(_splitContainer, 0, 1);
            _mainTableLayoutPanel.Name = "_mainTableLayoutPanel";
            // 
            // _toolStrip
            // 
            resources.ApplyResources(_toolStrip, "_toolStrip");
            _toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            _toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripButtonSaveAs,
            this._toolStripButtonExport,
            this.toolStripSeparator4,
            this._toolStripButtonPageSetup,
            this._toolStripButtonPrintPreview,
            this._toolStripButtonPrint,
            this.toolStripSeparator5,
            this._toolStripButtonGraphs,
            this._toolStripButtonFilters,
            this._toolStripButtonShowMarkers,
            this._toolStripButtonSightPoint});
            _toolStrip.Name = "_toolStrip";
            // 
            // _toolStripButtonSaveAs
            // 
            this._toolStripButtonSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonSaveAs.Image = global::Altalia.GraphComponent.Properties.Resources.saveHS;
            resources.ApplyResources(this._toolStripButtonSaveAs, "_toolStripButtonSaveAs");
            this._toolStripButtonSaveAs.Name = "_toolStripButtonSaveAs";
            this._toolStripButtonSaveAs.Click += new System.EventHandler(this._toolStripButton_SaveAs_Click);
            // 
            // _toolStripButtonExport
            // 
            this._toolStripButtonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonExport.Image = global::Altalia.GraphComponent.Properties.Resources.export;
            resources.ApplyResources(this._toolStripButtonExport, "_toolStripButtonExport");
            this._toolStripButtonExport.Name = "_toolStripButtonExport";
            this._toolStripButtonExport.Click += new System.EventHandler(this._toolStripButtonExport_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // _toolStripButtonPageSetup
            // 
            this._toolStripButtonPageSetup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonPageSetup.Image = global::Altalia.GraphComponent.Properties.Resources.PrintSetupHS;
            resources.ApplyResources(this._toolStripButtonPageSetup, "_toolStripButtonPageSetup");
            this._toolStripButtonPageSetup.Name = "_toolStripButtonPageSetup";
            this._toolStripButtonPageSetup.Click += new System.EventHandler(this._toolStripButton_PageSetup_Click);
            // 
            // _toolStripButtonPrintPreview
            // 
            this._toolStripButtonPrintPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonPrintPreview.Image = global::Altalia.GraphComponent.Properties.Resources.PrintPreviewHS;
            resources.ApplyResources(this._toolStripButtonPrintPreview, "_toolStripButtonPrintPreview");
            this._toolStripButtonPrintPreview.Name = "_toolStripButtonPrintPreview";
            this._toolStripButtonPrintPreview.Click += new System.EventHandler(this._toolStripButton_PrintPreview_Click);
            // 
            // _toolStripButtonPrint
            // 
            this._toolStripButtonPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonPrint.Image = global::Altalia.GraphComponent.Properties.Resources.PrintHS;
            resources.ApplyResources(this._toolStripButtonPrint, "_toolStripButtonPrint");
            this._toolStripButtonPrint.Name = "_toolStripButtonPrint";
            this._toolStripButtonPrint.Click += new System.EventHandler(this._toolStripButton_Print_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // _toolStripButtonGraphs
            // 
            this._toolStripButtonGraphs.Image = global::Altalia.GraphComponent.Properties.Resources.ShowGridlines2HS;
            resources.ApplyResources(this._toolStripButtonGraphs, "_toolStripButtonGraphs");
            this._toolStripButtonGraphs.Name = "_toolStripButtonGraphs";
            this._toolStripButtonGraphs.DropDownClosed += new System.EventHandler(this._toolStripButtonGraphs_DropDownClosed);
            this._toolStripButtonGraphs.DropDownOpening += new System.EventHandler(this._toolStripButtonGraphs_DropDownOpening);
            // 
            // _toolStripButtonFilters
            // 
            this._toolStripButtonFilters.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this._toolStripButtonFilters, "_toolStripButtonFilters");
            this._toolStripButtonFilters.Name = "_toolStripButtonFilters";
            this._toolStripButtonFilters.DropDownOpening += new System.EventHandler(this._toolStripButtonFilters_DropDownOpening);
            // 
            // _toolStripButtonShowMarkers
            // 
            this._toolStripButtonShowMarkers.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonShowMarkers.Image = global::Altalia.GraphComponent.Properties.Resources.PushpinHS;
            resources.ApplyResources(this._toolStripButtonShowMarkers, "_toolStripButtonShowMarkers");
            this._toolStripButtonShowMarkers.Name = "_toolStripButtonShowMarkers";
            this._toolStripButtonShowMarkers.Click += new System.EventHandler(this._toolStripButtonShowMarkers_Click);
            // 
            // _toolStripButtonSightPoint
            // 
            this._toolStripButtonSightPoint.CheckOnClick = true;
            this._toolStripButtonSightPoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonSightPoint.Image = global::Altalia.GraphComponent.Properties.Resources.SightPoint;
            resources.ApplyResources(this._toolStripButtonSightPoint, "_toolStripButtonSightPoint");
            this._toolStripButtonSightPoint.Name = "_toolStripButtonSightPoint";
            this._toolStripButtonSightPoint.Click += new System.EventHandler(this._toolStripButtonSightPoint_Click);
            // 
            // hScrollerContextMenu
            // 
            this._xMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._xAxisMenu_FitX,
            this._xAxisMenu_Home,
            this._xAxisMenu_End,
            this._xAxisMenu_RestoreTracking,
            this._xMenuSeparatorXAxisLabels,
            this._xAxisMenu_ShowXLabels,
            this._xAxisMenu_SightPointSeparator,
            this._xAxisMenu_ShowSightPoint,
            this._xAxisMenu_RemoveSightPoint,
            this._xAxisMenu_SightPointIsOrigin});
            this._xMenu.Name = "hScrollerContextMenu";
            resources.ApplyResources(this._xMenu, "_xMenu");
            // 
            // _xAxisMenu_FitX
            // 
            this._xAxisMenu_FitX.Name = "_xAxisMenu_FitX";
            resources.ApplyResources(this._xAxisMenu_FitX, "_xAxisMenu_FitX");
            this._xAxisMenu_FitX.Click += new System.EventHandler(this._xAxisMenu_FitX_Click);
            // 
            // _xAxisMenu_Home
            // 
            this._xAxisMenu_Home.Name = "_xAxisMenu_Home";
            resources.ApplyResources(this._xAxisMenu_Home, "_xAxisMenu_Home");
            this._xAxisMenu_Home.Click += new System.EventHandler(this._xAxisMenu_ScrollHome_Click);
            // 
            // _xAxisMenu_End
            // 
            this._xAxisMenu_End.Name = "_xAxisMenu_End";
            resources.ApplyResources(this._xAxisMenu_End, "_xAxisMenu_End");
            this._xAxisMenu_End.Click += new System.EventHandler(this._xAxisMenu_ScrollEnd_Click);
            // 
            // _xAxisMenu_RestoreTracking
            // 
            this._xAxisMenu_RestoreTracking.Name = "_xAxisMenu_RestoreTracking";
            resources.ApplyResources(this._xAxisMenu_RestoreTracking, "_xAxisMenu_RestoreTracking");
            this._xAxisMenu_RestoreTracking.Click += new System.EventHandler(this._xAxisMenu_RestoreTracking_Click);
            // 
            // _xMenuSeparatorXAxisLabels
            // 
            this._xMenuSeparatorXAxisLabels.Name = "_xMenuSeparatorXAxisLabels";
            resources.ApplyResources(this._xMenuSeparatorXAxisLabels, "_xMenuSeparatorXAxisLabels");
            // 
            // _xAxisMenu_ShowXLabels
            // 
            this._xAxisMenu_ShowXLabels.Checked = true;
            this._xAxisMenu_ShowXLabels.CheckOnClick = true;
            this._xAxisMenu_ShowXLabels.CheckState = System.Windows.Forms.CheckState.Checked;
            this._xAxisMenu_ShowXLabels.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._xAxisMenu_ShowXLabels.Name = "_xAxisMenu_ShowXLabels";
            resources.ApplyResources(this._xAxisMenu_ShowXLabels, "_xAxisMenu_ShowXLabels");
            this._xAxisMenu_ShowXLabels.Click += new System.EventHandler(this._xAxisMenu_ShowXAxisLabels_Click);
            // 
            // _xAxisMenu_SightPointSeparator
            // 
            this._xAxisMenu_SightPointSeparator.Name = "_xAxisMenu_SightPointSeparator";
            resources.ApplyResources(this._xAxisMenu_SightPointSeparator, "_xAxisMenu_SightPointSeparator");
            // 
            // _xAxisMenu_ShowSightPoint
            // 
            this._xAxisMenu_ShowSightPoint.CheckOnClick = true;
            this._xAxisMenu_ShowSightPoint.Name = "_xAxisMenu_ShowSightPoint";
            resources.ApplyResources(this._xAxisMenu_ShowSightPoint, "_xAxisMenu_ShowSightPoint");
            this._xAxisMenu_ShowSightPoint.Click += new System.EventHandler(this._xAxisMenu_ShowSightPoint_Click);
            // 
            // _xAxisMenu_RemoveSightPoint
            // 
            this._xAxisMenu_RemoveSightPoint.Name = "_xAxisMenu_RemoveSightPoint";
            resources.ApplyResources(this._xAxisMenu_RemoveSightPoint, "_xAxisMenu_RemoveSightPoint");
            this._xAxisMenu_RemoveSightPoint.Click += new System.EventHandler(this._xAxisMenu_SightPointRemove_Click);
            // 
            // _xAxisMenu_SightPointIsOrigin
            // 
            this._xAxisMenu_SightPointIsOrigin.Checked = true;
            this._xAxisMenu_SightPointIsOrigin.CheckOnClick = true;
            this._xAxisMenu_SightPointIsOrigin.CheckState = System.Windows.Forms.CheckState.Checked;
            this._xAxisMenu_SightPointIsOrigin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._xAxisMenu_SightPointIsOrigin.Name = "_xAxisMenu_SightPointIsOrigin";
            resources.ApplyResources(this._xAxisMenu_SightPointIsOrigin, "_xAxisMenu_SightPointIsOrigin");
            this._xAxisMenu_SightPointIsOrigin.Click += new System.EventHandler(this._xAxisMenu_SightPointIsOrigin_Click);
            // 
            // _saveFileDialog
            // 
            _saveFileDialog.DefaultExt = "bmp";
            resources.ApplyResources(_saveFileDialog, "_saveFileDialog");
            _saveFileDialog.FilterIndex = 2;
            // 
            // _colorDialog
            // 
            _colorDialog.FullOpen = true;
            _colorDialog.SolidColorOnly = true;
            // 
            // _printDialog
            // 
            _printDialog.Document = _printDocument;
            _printDialog.UseEXDialog = true;
            // 
            // _pageSetupDialog
            // 
            _pageSetupDialog.Document = _printDocument;
            // 
            // _tmrDeferredUpdate
            // 
            _tmrDeferredUpdate.Interval = 500;
            _tmrDeferredUpdate.Tick += new System.EventHandler(this._TmrDeferredUpdate_Tick);
            // 
            // _contextMenu
            // 
            _contextMenu.Name = "_contextMenu";
            resources.ApplyResources(_contextMenu, "_contextMenu");
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(_mainTableLayoutPanel);
            resources.ApplyResources(this, "$this");
            this.Name = "GraphControl";
            this.Load += new System.EventHandler(this._GraphControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this._GraphControl_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this._GraphControl_KeyDown);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this._GraphControl_MouseWheel);
            _splitContainer.Panel1.ResumeLayout(false);
            _splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(_splitContainer)).EndInit();
            _splitContainer.ResumeLayout(false);
            _yTableLayoutPanel.ResumeLayout(false);
            _gxTableLayoutPanel.ResumeLayout(false);
            this._yMenu.ResumeLayout(false);
            _mainTableLayoutPanel.ResumeLayout(false);
            _mainTableLayoutPanel.PerformLayout();
            _toolStrip.ResumeLayout(false);
            _toolStrip.PerformLayout();
            this._xMenu.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion
    }
}
