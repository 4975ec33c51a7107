using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BrireDex.Theme;
using MeterFramework.App.Properties;
using MeterFramework.Gui;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.App
{
    partial class FormMain
    {
        #region Components Variables
        private IContainer components;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemOscilloscopeMode;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemMeterMode;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private ToolStripButton _ToolBtnNewMeasurement;
        private ToolStripButton _ToolBtnMeasurementByTemplate;
        private ToolStripSplitButton _ToolBtnOpenMeasurement;
        private ToolStripButton _ToolBtnSaveAsTemplate;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton _ToolBtnGenerateMSWordReport;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripDropDownButton _ToolBtnHelp;
        private ToolStripDropDownButton _ToolBtnMesurement;
        private ToolStripDropDownButton _ToolBtnView;
        private ToolStripDropDownButton _ToolBtnControl;
        private ToolStripDropDownButton _ToolBtnTools;
        private ToolStripButton _ToolBtnSaveMeasurement;
        private ToolStripButton _ToolBtnSaveFragment;
        private ToolStripSeparator toolStripSeparator11;

        private DateTime _ToolBtnWorkMode_DropDownCloseTime = DateTime.Now;
        private ToolStripMenuItem _ButtonItemOscilloscopeMode;
        private ToolStripMenuItem _ButtonItemRun1Mode;
        private ToolStripMenuItem _ButtonItemMeterMode;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemRun1Mode;
        private const double ToolBtnWorkMode_DropDownTimeOut = 0.2;
        #endregion

        /// <summary> 
        /// Clean all resources used.
        /// </summary>
        /// <param name="disposing">if manually or otherwise true, but if disabling automatically false</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Components Declaration
        protected System.Windows.Forms.MenuStrip _MainMenuStrip;
        protected System.Windows.Forms.ToolStrip _ToolBarMeasurement;
        protected System.Windows.Forms.ToolStrip _ToolBarPanels;
        protected System.Windows.Forms.ToolStrip _ToolBarControl;
        protected System.Windows.Forms.ToolStrip _ToolBarFiller;
        protected WeifenLuo.WinFormsUI.Docking.DockPanel _DockPanel;
        protected System.Windows.Forms.Panel _PanelMainToolBar;
        protected System.Windows.Forms.ToolStripButton _BtnStart;
        protected System.Windows.Forms.ToolStripButton _BtnStop;
        public System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        protected System.Windows.Forms.ToolStrip _ToolBarMenu;
        protected System.Windows.Forms.ToolStrip _ToolBarTools;
        protected System.Windows.Forms.ToolStripMenuItem _MenuMesurement;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemNewMeasurement;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemOpenMeasurement;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemExitApp;
        protected System.Windows.Forms.ToolStripMenuItem _MenuView;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemShowMesurementPanel;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemShowPropertiesPanel;
        protected System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        protected System.Windows.Forms.ToolStripMenuItem _MenuControl;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemStartMeasurement;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemStopMeasurement;
        protected System.Windows.Forms.ToolStripMenuItem _MenuHelp;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemAbout;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemMeasurementByTemplate;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemSaveAsTemplate;
        protected System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        protected System.Windows.Forms.ToolStripMenuItem _MenuTools;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemGenerateMSWordReport;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemWorkMode;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemFreezeSignal;
        protected System.Windows.Forms.ToolStripButton _ToolBtnShowMesurementPanel;
        protected System.Windows.Forms.ToolStripButton _BtnShowPropertiesPanel;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemShowToolbarMeasurement;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemShowToolbarControl;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemShowToolbarPanels;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemShowToolbarTools;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemColorTheme;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemSaveMeasurement;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemSaveMeasurementAs;
        protected System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemSaveFragment;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemGlobalSettings;
        protected System.Windows.Forms.ToolStripDropDownButton _ToolBtnWorkMode;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemGraphParameters;
        protected System.Windows.Forms.ToolStripMenuItem _MenuItemColorPrintTheme;
        protected System.Windows.Forms.ToolStripButton _ToolBtnFreezeSignal;
        protected System.Windows.Forms.ToolStripButton _ToolBtnGraphParameters;
        private System.Windows.Forms.ToolStripButton _toolBtnPostProc;


        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            DockPanelSkin dockPanelSkin1 = new DockPanelSkin();
            AutoHideStripSkin autoHideStripSkin1 = new AutoHideStripSkin();
            DockPanelGradient dockPanelGradient1 = new DockPanelGradient();
            TabGradient tabGradient1 = new TabGradient();
            DockPaneStripSkin dockPaneStripSkin1 = new DockPaneStripSkin();
            DockPaneStripGradient dockPaneStripGradient1 = new DockPaneStripGradient();
            TabGradient tabGradient2 = new TabGradient();
            DockPanelGradient dockPanelGradient2 = new DockPanelGradient();
            TabGradient tabGradient3 = new TabGradient();
            DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new DockPaneStripToolWindowGradient();
            TabGradient tabGradient4 = new TabGradient();
            TabGradient tabGradient5 = new TabGradient();
            DockPanelGradient dockPanelGradient3 = new DockPanelGradient();
            TabGradient tabGradient6 = new TabGradient();
            TabGradient tabGradient7 = new TabGradient();

            _ToolBarMeasurement = new System.Windows.Forms.ToolStrip();
            _ToolBtnNewMeasurement = new ToolStripButton();
            _ToolBtnMeasurementByTemplate = new ToolStripButton();
            _ToolBtnOpenMeasurement = new ToolStripSplitButton();
            this.toolStripSeparator11 = new ToolStripSeparator();
            _ToolBtnSaveMeasurement = new ToolStripButton();
            _ToolBtnSaveAsTemplate = new ToolStripButton();
            _ToolBtnSaveFragment = new ToolStripButton();
            this.toolStripSeparator6 = new ToolStripSeparator();
            _ToolBtnGenerateMSWordReport = new ToolStripButton();

            // ToolBar PANELS
            _ToolBarPanels = new System.Windows.Forms.ToolStrip();
            _ToolBtnShowMesurementPanel = new ToolStripButton();
            _BtnShowPropertiesPanel = new ToolStripButton();
            
            
            _ToolBarTools = new System.Windows.Forms.ToolStrip();
            _ToolBtnFreezeSignal = new ToolStripButton();
            _toolBtnPostProc = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            _ToolBtnGraphParameters = new ToolStripButton();

            // ToolBar CONTROL MEASURE
            _ToolBarControl = new System.Windows.Forms.ToolStrip();
            _ToolBtnWorkMode = new ToolStripDropDownButton();
            _ButtonItemOscilloscopeMode = new ToolStripMenuItem();
            _ButtonItemRun1Mode = new ToolStripMenuItem();
            _ButtonItemMeterMode = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            _BtnStart = new ToolStripButton();
            _BtnStop = new ToolStripButton();

            // MAIN MENU
            _MainMenuStrip = new System.Windows.Forms.MenuStrip();
            _MenuMesurement = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemNewMeasurement = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemMeasurementByTemplate = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemOpenMeasurement = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new ToolStripSeparator();
            _MenuItemSaveMeasurement = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemSaveMeasurementAs = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemSaveAsTemplate = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemSaveFragment = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            _MenuItemGenerateMSWordReport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            _MenuItemExitApp = new System.Windows.Forms.ToolStripMenuItem();

            _MenuView = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemShowMesurementPanel = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemShowPropertiesPanel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new ToolStripSeparator();
            _MenuItemShowToolbarMeasurement = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemShowToolbarPanels = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemShowToolbarControl = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemShowToolbarTools = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new ToolStripSeparator();
            _MenuItemColorTheme = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemColorPrintTheme = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemGlobalSettings = new System.Windows.Forms.ToolStripMenuItem();

            _MenuControl = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemWorkMode = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemOscilloscopeMode = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemRun1Mode = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemMeterMode = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemStartMeasurement = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemStopMeasurement = new System.Windows.Forms.ToolStripMenuItem();

            _MenuTools = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemFreezeSignal = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new ToolStripSeparator();
            _MenuItemGraphParameters = new System.Windows.Forms.ToolStripMenuItem();

            _MenuHelp = new System.Windows.Forms.ToolStripMenuItem();
            _MenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();



            this._ToolBarMenu = new System.Windows.Forms.ToolStrip();
            _ToolBtnMesurement = new ToolStripDropDownButton();
            _ToolBtnView = new ToolStripDropDownButton();
            _ToolBtnControl = new ToolStripDropDownButton();
            _ToolBtnTools = new ToolStripDropDownButton();
            _ToolBtnHelp = new ToolStripDropDownButton();

            _PanelMainToolBar = new Panel();

            _ToolBarFiller = new ToolStrip();
            _DockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            _ToolBarMeasurement.SuspendLayout();
            _ToolBarPanels.SuspendLayout();
            _ToolBarTools.SuspendLayout();
            _ToolBarControl.SuspendLayout();
            _MainMenuStrip.SuspendLayout();
            _ToolBarMenu.SuspendLayout();
            _PanelMainToolBar.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(_ToolBarMeasurement, "_ToolBarMeasurement");
            _ToolBarMeasurement.ImageScalingSize = new System.Drawing.Size(24, 24);
            _ToolBarMeasurement.Items.AddRange(new ToolStripItem[] {
            _ToolBtnNewMeasurement,
            _ToolBtnMeasurementByTemplate,
            _ToolBtnOpenMeasurement,
            this.toolStripSeparator11,
            _ToolBtnSaveMeasurement,
            _ToolBtnSaveAsTemplate,
            _ToolBtnSaveFragment,
            this.toolStripSeparator6,
            _ToolBtnGenerateMSWordReport});
            _ToolBarMeasurement.Name = "_ToolBarMeasurement";
            // 
            // _ToolBtnNewMeasurement
            // 
            resources.ApplyResources(_ToolBtnNewMeasurement, "_ToolBtnNewMeasurement");
            _ToolBtnNewMeasurement.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnNewMeasurement.Name = "_ToolBtnNewMeasurement";
            _ToolBtnNewMeasurement.Click += new System.EventHandler(this._MenuItemNewMeasurement_Click);
            // 
            // _ToolBtnMeasurementByTemplate
            // 
            resources.ApplyResources(_ToolBtnMeasurementByTemplate, "_ToolBtnMeasurementByTemplate");
            _ToolBtnMeasurementByTemplate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnMeasurementByTemplate.Name = "_ToolBtnMeasurementByTemplate";
            _ToolBtnMeasurementByTemplate.Click += new System.EventHandler(this._MenuItemMeasurementByTemplate_Click);

            // 
            // _ToolBtnOpenMeasurement
            // 
            resources.ApplyResources(_ToolBtnOpenMeasurement, "_ToolBtnOpenMeasurement");
            _ToolBtnOpenMeasurement.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnOpenMeasurement.Name = "_ToolBtnOpenMeasurement";
            _ToolBtnOpenMeasurement.ButtonClick += new System.EventHandler(this._MenuItemOpenMeasurement_Click);
            _ToolBtnOpenMeasurement.DropDownOpening += new System.EventHandler(this._ToolBtnOpenMeasurement_DropDownOpening);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // _ToolBtnSaveMeasurement
            // 
            resources.ApplyResources(_ToolBtnSaveMeasurement, "_ToolBtnSaveMeasurement");
            _ToolBtnSaveMeasurement.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnSaveMeasurement.Name = "_ToolBtnSaveMeasurement";
            _ToolBtnSaveMeasurement.Click += new System.EventHandler(this._MenuItemSaveMeasurement_Click);
            // 
            // _ToolBtnSaveAsTemplate
            // 
            resources.ApplyResources(_ToolBtnSaveAsTemplate, "_ToolBtnSaveAsTemplate");
            _ToolBtnSaveAsTemplate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnSaveAsTemplate.Name = "_ToolBtnSaveAsTemplate";
            _ToolBtnSaveAsTemplate.Click += new System.EventHandler(this._ToolBtnSaveAsTemplate_Click);
            // 
            // _ToolBtnSaveFragment
            // 
            resources.ApplyResources(_ToolBtnSaveFragment, "_ToolBtnSaveFragment");
            _ToolBtnSaveFragment.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnSaveFragment.Name = "_ToolBtnSaveFragment";
            _ToolBtnSaveFragment.Click += new System.EventHandler(this._MenuItemSaveFragment_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            this._ToolBtnGenerateMSWordReport.Name = "_ToolBtnGenerateMSWordReport";
            resources.ApplyResources(this._ToolBtnGenerateMSWordReport, "_ToolBtnGenerateMSWordReport");
            this._ToolBtnGenerateMSWordReport.Click += new System.EventHandler(this._MenuItemGenerateMSWordReport_Click);

            // 
            // _ToolBarPanels
            // 
            _ToolBarPanels.CanOverflow = false;
            resources.ApplyResources(_ToolBarPanels, "_ToolBarPanels");
            _ToolBarPanels.GripStyle = ToolStripGripStyle.Hidden;
            _ToolBarPanels.ImageScalingSize = new System.Drawing.Size(24, 24);
            _ToolBarPanels.Items.AddRange(new ToolStripItem[] {
            _ToolBtnShowMesurementPanel,
            this._BtnShowPropertiesPanel});
            _ToolBarPanels.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            _ToolBarPanels.Name = "_ToolBarPanels";
            // 
            // _ToolBtnShowMesurementPanel
            // 
            resources.ApplyResources(_ToolBtnShowMesurementPanel, "_ToolBtnShowMesurementPanel");
            _ToolBtnShowMesurementPanel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnShowMesurementPanel.Image = Resources.Explorer_24px;
            _ToolBtnShowMesurementPanel.Name = "_ToolBtnShowMesurementPanel";
            _ToolBtnShowMesurementPanel.Click += new System.EventHandler(this._ToolBtnShowMesurementPanel_Click);
            // 
            // _BtnShowPropertiesPanel
            // 
            resources.ApplyResources(_BtnShowPropertiesPanel, "_BtnShowPropertiesPanel");
            _BtnShowPropertiesPanel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _BtnShowPropertiesPanel.Image = Resources.Properties_24px;
            _BtnShowPropertiesPanel.Name = "_BtnShowPropertiesPanel";
            _BtnShowPropertiesPanel.Click += new System.EventHandler(this._ToolBtnShowPropertiesPanel_Click);

            //
            // _ToolBarTools
            // 
            _ToolBarTools.CanOverflow = false;
            resources.ApplyResources(_ToolBarTools, "_ToolBarTools");
            _ToolBarTools.GripStyle = ToolStripGripStyle.Hidden;
            _ToolBarTools.ImageScalingSize = new System.Drawing.Size(24, 24);
            _ToolBarTools.Items.AddRange(new ToolStripItem[] {
            _ToolBtnFreezeSignal,
            _toolBtnPostProc,
            toolStripSeparator4,
            _ToolBtnGraphParameters});
            this._ToolBarTools.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            _ToolBarTools.Name = "_ToolBarTools";
            // 
            // _ToolBtnFreezeSignal
            // 
            resources.ApplyResources(_ToolBtnFreezeSignal, "_ToolBtnFreezeSignal");
            _ToolBtnFreezeSignal.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnFreezeSignal.Name = "_ToolBtnFreezeSignal";
            _ToolBtnFreezeSignal.Click += new System.EventHandler(this._MenuItemFreezeSignal_Click);

            // _toolBtnPostProc
            resources.ApplyResources(_toolBtnPostProc, "_toolBtnPostProc");
            _toolBtnPostProc.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _toolBtnPostProc.Image = Resources.SmothingOff_24px;
            _toolBtnPostProc.Name = "_toolBtnPostProc";
            _toolBtnPostProc.Click += new System.EventHandler(this._toolBtnPostProc_Click);
            _toolBtnPostProc.MouseUp += new System.Windows.Forms.MouseEventHandler(this._toolBtnPostProc_MouseUp);

            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            resources.ApplyResources(_ToolBtnGraphParameters, "_ToolBtnGraphParameters");
            _ToolBtnGraphParameters.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _ToolBtnGraphParameters.Name = "_ToolBtnGraphParameters";
            _ToolBtnGraphParameters.Click += new System.EventHandler(this._MenuItemGraphParameters_Click);

            //
            // _ToolBarControl
            // 
            _ToolBarControl.CanOverflow = false;
            resources.ApplyResources(_ToolBarControl, "_ToolBarControl");
            _ToolBarControl.GripStyle = ToolStripGripStyle.Hidden;
            _ToolBarControl.ImageScalingSize = new System.Drawing.Size(24, 24);
            _ToolBarControl.Items.AddRange(new ToolStripItem[] {
            _ToolBtnWorkMode,
            this.toolStripSeparator3,
            _BtnStart,
            _BtnStop});
            _ToolBarControl.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            _ToolBarControl.Name = "_ToolBarControl";

            _ToolBtnWorkMode.DropDownItems.AddRange(new ToolStripItem[]
            {
                _ButtonItemOscilloscopeMode,
                _ButtonItemRun1Mode ,
                _ButtonItemMeterMode
            });
            
            
            
          _ToolBtnWorkMode.Name = "_ToolBtnWorkMode";
            resources.ApplyResources(this._ToolBtnWorkMode, "_ToolBtnWorkMode");

            _ButtonItemOscilloscopeMode.Image = Resources.OscilloscopeAutoMode_24px;
            resources.ApplyResources(this._ButtonItemOscilloscopeMode, "_ButtonItemOscilloscopeMode");
            _ButtonItemOscilloscopeMode.Name = "_ButtonItemOscilloscopeMode";
            _ButtonItemOscilloscopeMode.Click += this._MenuItemMode_Click;
            
            
            
            _ButtonItemRun1Mode.Image = global::MeterFramework.App.Properties.Resources.OscilloscopeSingleMode_24px;
            resources.ApplyResources(this._ButtonItemRun1Mode, "_ButtonItemRun1Mode");
            _ButtonItemRun1Mode.Name = "_ButtonItemRun1Mode";
            _ButtonItemRun1Mode.Click += this._MenuItemMode_Click;
            
            
            
            
            _ButtonItemMeterMode.Image = Resources.MeterMode_24px;
            resources.ApplyResources(this._ButtonItemMeterMode, "_ButtonItemMeterMode");
            _ButtonItemMeterMode.Name = "_ButtonItemMeterMode";
            _ButtonItemMeterMode.Click += this._MenuItemMode_Click;
            
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // _BtnStart
            // 
            resources.ApplyResources(_BtnStart, "_BtnStart");
            _BtnStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _BtnStart.Image = Resources.Run_24px;
            _BtnStart.Name = "_BtnStart";
            _BtnStart.Click += new System.EventHandler(this._MenuItemStartMeasurement_Click);
            // 
            // _BtnStop
            // 
            resources.ApplyResources(_BtnStop, "_BtnStop");
            _BtnStop.DisplayStyle = ToolStripItemDisplayStyle.Image;
            _BtnStop.Image = Resources.Stop_24px;
            _BtnStop.Name = "_BtnStop";
            _BtnStop.Click += new System.EventHandler(this._MenuItemStopMeasurement_Click);
            // 
            // _MainMenuStrip
            // 
            resources.ApplyResources(_MainMenuStrip, "_MainMenuStrip");
            _MainMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 16);
            _MainMenuStrip.Items.AddRange(new ToolStripItem[] {
            _MenuMesurement,
            _MenuView,
            _MenuControl,
            _MenuTools,
            _MenuHelp});
            _MainMenuStrip.Name = "_MainMenuStrip";
            _MainMenuStrip.Stretch = false;
            // 
            // _MenuMesurement
            // 
            resources.ApplyResources(_MenuMesurement, "_MenuMesurement");
            _MenuMesurement.DropDownItems.AddRange(new ToolStripItem[] {
            _MenuItemNewMeasurement,
            _MenuItemMeasurementByTemplate,
            _MenuItemOpenMeasurement,
            this.toolStripSeparator7,
            _MenuItemSaveMeasurement,
            _MenuItemSaveMeasurementAs,
            _MenuItemSaveAsTemplate,
            this._MenuItemSaveFragment,
            this.toolStripSeparator1,
            _MenuItemGenerateMSWordReport,
            this.toolStripSeparator2,
            _MenuItemExitApp});
            _MenuMesurement.Name = "_MenuMesurement";
            _MenuMesurement.DropDownOpening += new System.EventHandler(this._MenuMesurement_DropDownOpening);
            // 
            // _MenuItemNewMeasurement
            // 
            resources.ApplyResources(_MenuItemNewMeasurement, "_MenuItemNewMeasurement");
            _MenuItemNewMeasurement.Name = "_MenuItemNewMeasurement";
            _MenuItemNewMeasurement.Click += new System.EventHandler(this._MenuItemNewMeasurement_Click);
            // 
            // _MenuItemMeasurementByTemplate
            // 
            resources.ApplyResources(_MenuItemMeasurementByTemplate, "_MenuItemMeasurementByTemplate");
            _MenuItemMeasurementByTemplate.Name = "_MenuItemMeasurementByTemplate";
            _MenuItemMeasurementByTemplate.Click += new System.EventHandler(this._MenuItemMeasurementByTemplate_Click);
            // 
            // _MenuItemOpenMeasurement
            // 
            resources.ApplyResources(_MenuItemOpenMeasurement, "_MenuItemOpenMeasurement");
            _MenuItemOpenMeasurement.Name = "_MenuItemOpenMeasurement";
            _MenuItemOpenMeasurement.Click += new System.EventHandler(this._MenuItemOpenMeasurement_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // _MenuItemSaveMeasurement
            // 
            resources.ApplyResources(_MenuItemSaveMeasurement, "_MenuItemSaveMeasurement");
            _MenuItemSaveMeasurement.Name = "_MenuItemSaveMeasurement";
            _MenuItemSaveMeasurement.Click += new System.EventHandler(this._MenuItemSaveMeasurement_Click);
            // 
            // _MenuItemSaveMeasurementAs
            // 
            resources.ApplyResources(_MenuItemSaveMeasurementAs, "_MenuItemSaveMeasurementAs");
            _MenuItemSaveMeasurementAs.Name = "_MenuItemSaveMeasurementAs";
            _MenuItemSaveMeasurementAs.Click += new System.EventHandler(this._MenuItemSaveMeasurementAs_Click);
            // 
            // _MenuItemSaveAsTemplate
            // 
            resources.ApplyResources(_MenuItemSaveAsTemplate, "_MenuItemSaveAsTemplate");
            _MenuItemSaveAsTemplate.Name = "_MenuItemSaveAsTemplate";
            _MenuItemSaveAsTemplate.Click += new System.EventHandler(this._ToolBtnSaveAsTemplate_Click);
            // 
            // _MenuItemSaveFragment
            // 
            resources.ApplyResources(_MenuItemSaveFragment, "_MenuItemSaveFragment");
            _MenuItemSaveFragment.Name = "_MenuItemSaveFragment";
            _MenuItemSaveFragment.Click += new System.EventHandler(this._MenuItemSaveFragment_Click);

            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _MenuItemGenerateMSWordReport
            // 
            resources.ApplyResources(_MenuItemGenerateMSWordReport, "_MenuItemGenerateMSWordReport");
            _MenuItemGenerateMSWordReport.Name = "_MenuItemGenerateMSWordReport";
            _MenuItemGenerateMSWordReport.Click += new EventHandler(this._MenuItemGenerateMSWordReport_Click);

            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _MenuItemExitApp
            // 
            resources.ApplyResources(_MenuItemExitApp, "_MenuItemExitApp");
            _MenuItemExitApp.Name = "_MenuItemExitApp";
            _MenuItemExitApp.Click += new EventHandler(this._MenuItemExitApp_Click);

            // 
            // _MenuView
            // 
            _MenuView.DropDownItems.AddRange(new ToolStripItem[] {
            _MenuItemShowMesurementPanel,
            _MenuItemShowPropertiesPanel,
            this.toolStripSeparator10,
            _MenuItemShowToolbarMeasurement,
            _MenuItemShowToolbarPanels,
            this._MenuItemShowToolbarControl,
            this._MenuItemShowToolbarTools,
            toolStripSeparator5,
            _MenuItemColorTheme,
            _MenuItemColorPrintTheme,
            _MenuItemGlobalSettings});
            _MenuView.Name = "_MenuView";
            resources.ApplyResources(_MenuView, "_MenuView");
            // _MenuItemShowMesurementPanel
            _MenuItemShowMesurementPanel.Image = Resources.Explorer_16px;
            resources.ApplyResources(_MenuItemShowMesurementPanel, "_MenuItemShowMesurementPanel");
            _MenuItemShowMesurementPanel.Name = "_MenuItemShowMesurementPanel";
            _MenuItemShowMesurementPanel.Click += new System.EventHandler(this._ToolBtnShowMesurementPanel_Click);
            // 
            // _MenuItemShowPropertiesPanel
            // 
            _MenuItemShowPropertiesPanel.Image = Resources.Properties_16px;
            resources.ApplyResources(_MenuItemShowPropertiesPanel, "_MenuItemShowPropertiesPanel");
            _MenuItemShowPropertiesPanel.Name = "_MenuItemShowPropertiesPanel";
            _MenuItemShowPropertiesPanel.Click += new System.EventHandler(this._ToolBtnShowPropertiesPanel_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // _MenuItemShowToolbarMeasurement
            // 
            _MenuItemShowToolbarMeasurement.Checked = true;
            _MenuItemShowToolbarMeasurement.CheckOnClick = true;
            _MenuItemShowToolbarMeasurement.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(_MenuItemShowToolbarMeasurement, "_MenuItemShowToolbarMeasurement");
            _MenuItemShowToolbarMeasurement.Name = "_MenuItemShowToolbarMeasurement";
            _MenuItemShowToolbarMeasurement.CheckedChanged += new System.EventHandler(this._MenuItemShowToolbarMeasurement_CheckedChanged);
            // 
            // _MenuItemShowToolbarPanels
            // 
            _MenuItemShowToolbarPanels.Checked = true;
            _MenuItemShowToolbarPanels.CheckOnClick = true;
            _MenuItemShowToolbarPanels.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(_MenuItemShowToolbarPanels, "_MenuItemShowToolbarPanels");
            _MenuItemShowToolbarPanels.Name = "_MenuItemShowToolbarPanels";
            _MenuItemShowToolbarPanels.CheckedChanged += new System.EventHandler(this._MenuItemShowToolbarPanels_CheckedChanged);
            // 
            // _MenuItemShowToolbarControl
            // 
            this._MenuItemShowToolbarControl.Checked = true;
            this._MenuItemShowToolbarControl.CheckOnClick = true;
            this._MenuItemShowToolbarControl.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this._MenuItemShowToolbarControl, "_MenuItemShowToolbarControl");
            this._MenuItemShowToolbarControl.Name = "_MenuItemShowToolbarControl";
            this._MenuItemShowToolbarControl.CheckedChanged += new System.EventHandler(this._MenuItemShowToolbarControl_CheckedChanged);
            // 
            // _MenuItemShowToolbarTools
            // 
            this._MenuItemShowToolbarTools.Checked = true;
            this._MenuItemShowToolbarTools.CheckOnClick = true;
            this._MenuItemShowToolbarTools.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this._MenuItemShowToolbarTools, "_MenuItemShowToolbarTools");
            this._MenuItemShowToolbarTools.Name = "_MenuItemShowToolbarTools";
            this._MenuItemShowToolbarTools.CheckedChanged += new System.EventHandler(this._MenuItemShowToolbarTools_CheckedChanged);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // 
            // _MenuItemColorTheme
            // 
            resources.ApplyResources(_MenuItemColorTheme, "_MenuItemColorTheme");
            _MenuItemColorTheme.Name = "_MenuItemColorTheme";
            _MenuItemColorTheme.Click += new System.EventHandler(this._MenuItemColorTheme_Click);
            // 
            // _MenuItemColorPrintTheme
            // 
            resources.ApplyResources(_MenuItemColorPrintTheme, "_MenuItemColorPrintTheme");
            _MenuItemColorPrintTheme.Name = "_MenuItemColorPrintTheme";
            _MenuItemColorPrintTheme.Click += new System.EventHandler(this._MenuItemColorPrintTheme_Click);
            // 
            // _MenuItemGlobalSettings
            // 
            resources.ApplyResources(_MenuItemGlobalSettings, "_MenuItemGlobalSettings");
            _MenuItemGlobalSettings.Name = "_MenuItemGlobalSettings";
            _MenuItemGlobalSettings.Click += new System.EventHandler(this._MenuItemGlobalSettings_Click);
            // 
            // _MenuControl
            // 
            _MenuControl.DropDownItems.AddRange(new ToolStripItem[] {
            _MenuItemWorkMode,
            this._MenuItemStartMeasurement,
            this._MenuItemStopMeasurement});
            _MenuControl.Name = "_MenuControl";
            resources.ApplyResources(_MenuControl, "_MenuControl");
            _MenuItemWorkMode.DropDownItems.AddRange(new ToolStripItem[] {
            _MenuItemOscilloscopeMode,
            _MenuItemRun1Mode,
            _MenuItemMeterMode});
            _MenuItemWorkMode.Name = "_MenuItemWorkMode";
            resources.ApplyResources(_MenuItemWorkMode, "_MenuItemWorkMode");
            // 
            // _MenuItemOscilloscopeMode
            // 
            _MenuItemOscilloscopeMode.Checked = true;
            _MenuItemOscilloscopeMode.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(_MenuItemOscilloscopeMode, "_MenuItemOscilloscopeMode");
            _MenuItemOscilloscopeMode.Name = "_MenuItemOscilloscopeMode";
            _MenuItemOscilloscopeMode.Click += new EventHandler(this._MenuItemMode_Click);

            // 
            // _MenuItemRun1Mode
            // 
            _MenuItemRun1Mode.Checked = true;
            _MenuItemRun1Mode.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(_MenuItemRun1Mode, "_MenuItemRun1Mode");
            _MenuItemRun1Mode.Name = "_MenuItemRun1Mode";
            _MenuItemRun1Mode.Click += new EventHandler(this._MenuItemMode_Click);

            // 
            // _MenuItemMeterMode
            // 
            resources.ApplyResources(_MenuItemMeterMode, "_MenuItemMeterMode");
            _MenuItemMeterMode.Name = "_MenuItemMeterMode";
            _MenuItemMeterMode.Click += new EventHandler(this._MenuItemMode_Click);

            //
            // _MenuItemStartMeasurement
            // 
            _MenuItemStartMeasurement.Image = Resources.Run_16px;
            resources.ApplyResources(this._MenuItemStartMeasurement, "_MenuItemStartMeasurement");
            _MenuItemStartMeasurement.Name = "_MenuItemStartMeasurement";
            _MenuItemStartMeasurement.Click += new System.EventHandler(this._MenuItemStartMeasurement_Click);

            //
            // _MenuItemStopMeasurement
            // 
            _MenuItemStopMeasurement.Image = Resources.Stop_16px;
            resources.ApplyResources(_MenuItemStopMeasurement, "_MenuItemStopMeasurement");
            _MenuItemStopMeasurement.Name = "_MenuItemStopMeasurement";
            _MenuItemStopMeasurement.Click += new System.EventHandler(this._MenuItemStopMeasurement_Click);
            // 
            // _MenuTools
            // 
            _MenuTools.DropDownItems.AddRange(new ToolStripItem[] {
            _MenuItemFreezeSignal,
            this.toolStripSeparator8,
            _MenuItemGraphParameters});
            _MenuTools.Name = "_MenuTools";
            resources.ApplyResources(_MenuTools, "_MenuTools");

            // 
            // _MenuItemFreezeSignal
            // 
            resources.ApplyResources(_MenuItemFreezeSignal, "_MenuItemFreezeSignal");
            _MenuItemFreezeSignal.Name = "_MenuItemFreezeSignal";
            _MenuItemFreezeSignal.Click += new System.EventHandler(this._MenuItemFreezeSignal_Click);

            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");

            resources.ApplyResources(_MenuItemGraphParameters, "_MenuItemGraphParameters");
            _MenuItemGraphParameters.Name = "_MenuItemGraphParameters";
            _MenuItemGraphParameters.Click += new System.EventHandler(this._MenuItemGraphParameters_Click);

            // 
            // _MenuHelp
            // 
            _MenuHelp.DropDownItems.AddRange(new ToolStripItem[] {
            _MenuItemAbout});
            _MenuHelp.Name = "_MenuHelp";
            resources.ApplyResources(_MenuHelp, "_MenuHelp");
            // 
            // _MenuItemAbout
            // 
            resources.ApplyResources(_MenuItemAbout, "_MenuItemAbout");
            _MenuItemAbout.Name = "_MenuItemAbout";
            _MenuItemAbout.Click += new System.EventHandler(this._MenuItemAbout_Click);

            // 
            // _ToolBarMenu
            // 
            this._ToolBarMenu.CanOverflow = false;
            resources.ApplyResources(this._ToolBarMenu, "_ToolBarMenu");
            this._ToolBarMenu.GripStyle = ToolStripGripStyle.Hidden;
            this._ToolBarMenu.Items.AddRange(new ToolStripItem[] {
            this._ToolBtnMesurement,
            this._ToolBtnView,
            this._ToolBtnControl,
            this._ToolBtnTools,
            this._ToolBtnHelp});
            this._ToolBarMenu.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this._ToolBarMenu.Name = "_ToolBarMenu";
            this._ToolBarMenu.ShowItemToolTips = false;
            // 
            // _ToolBtnMesurement
            // 
            this._ToolBtnMesurement.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_ToolBtnMesurement, "_ToolBtnMesurement");
            this._ToolBtnMesurement.Name = "_ToolBtnMesurement";
            // 
            // _ToolBtnView
            // 
            this._ToolBtnView.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_ToolBtnView, "_ToolBtnView");
            this._ToolBtnView.Name = "_ToolBtnView";
            // 
            // _ToolBtnControl
            // 
            this._ToolBtnControl.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this._ToolBtnControl.ForeColor = SystemColors.ControlText;
            resources.ApplyResources(_ToolBtnControl, "_ToolBtnControl");
            this._ToolBtnControl.Name = "_ToolBtnControl";
            // 
            // _ToolBtnTools
            // 
            this._ToolBtnTools.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_ToolBtnTools, "_ToolBtnTools");
            this._ToolBtnTools.Name = "_ToolBtnTools";
            // 
            // _ToolBtnHelp
            // 
            this._ToolBtnHelp.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(_ToolBtnHelp, "_ToolBtnHelp");
            this._ToolBtnHelp.Name = "_ToolBtnHelp";

            //
            // _PanelMainToolBar
            // 
            _PanelMainToolBar.Controls.Add(this._ToolBarFiller);
            _PanelMainToolBar.Controls.Add(_ToolBarMeasurement);
            _PanelMainToolBar.Controls.Add(this._ToolBarTools);
            _PanelMainToolBar.Controls.Add(this._ToolBarControl);
            _PanelMainToolBar.Controls.Add(_ToolBarPanels);
            _PanelMainToolBar.Controls.Add(this._ToolBarMenu);
            resources.ApplyResources(_PanelMainToolBar, "_PanelMainToolBar");
            _PanelMainToolBar.Name = "_PanelMainToolBar";
            // 
            // _ToolBarFiller
            // 
            resources.ApplyResources(_ToolBarFiller, "_ToolBarFiller");
            _ToolBarFiller.GripStyle = ToolStripGripStyle.Hidden;
            _ToolBarFiller.Name = "_ToolBarFiller";
            // 
            // _DockPanel
            // 
            _DockPanel.ActiveAutoHideContent = null;
            resources.ApplyResources(_DockPanel, "_DockPanel");
            _DockPanel.DefaultFloatWindowSize = new System.Drawing.Size(300, 400);
            _DockPanel.DockBackColor = SystemColors.Control;
            _DockPanel.DockBottomPortion = 200D;
            _DockPanel.DockLeftPortion = 200D;
            _DockPanel.DockRightPortion = 150D;
            _DockPanel.DockTopPortion = 50D;
            _DockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            _DockPanel.Name = "_DockPanel";
            dockPanelGradient1.EndColor = SystemColors.ControlLight;
            dockPanelGradient1.StartColor = SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = SystemColors.Control;
            tabGradient1.StartColor = SystemColors.Control;
            tabGradient1.TextColor = SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9.75F,
                FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(204)));
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = SystemColors.ControlLightLight;
            tabGradient2.StartColor = SystemColors.ControlLightLight;
            tabGradient2.TextColor = SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = SystemColors.Control;
            dockPanelGradient2.StartColor = SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = SystemColors.ControlLight;
            tabGradient3.StartColor = SystemColors.ControlLight;
            tabGradient3.TextColor = SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            tabGradient4.EndColor = SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = SystemColors.Control;
            tabGradient5.StartColor = SystemColors.Control;
            tabGradient5.TextColor = SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = SystemColors.ControlLight;
            dockPanelGradient3.StartColor = SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = SystemColors.GradientInactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            _DockPanel.Theme = new DockPanelSuiteTheme.ClassicTheme { Skin = dockPanelSkin1 };
            this._DockPanel.ActiveDocumentChanged += new System.EventHandler(this._DockPanel_ActiveDocumentChanged);

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(this._MainMenuStrip);
            Controls.Add(this._DockPanel);
            Controls.Add(this._PanelMainToolBar);
            DoubleBuffered = true;
            MainMenuStrip = _MainMenuStrip;
            this.Name = "FormMain";
            this.FormClosing += new FormClosingEventHandler(this.FormMain_FormClosing);
            this.Shown += new EventHandler(this.FormMain_Shown);
            _ToolBarMeasurement.ResumeLayout(false);
            _ToolBarMeasurement.PerformLayout();
            _ToolBarPanels.ResumeLayout(false);
            _ToolBarPanels.PerformLayout();
            _ToolBarTools.ResumeLayout(false);
            _ToolBarTools.PerformLayout();
            _ToolBarControl.ResumeLayout(false);
            _ToolBarControl.PerformLayout();
            _MainMenuStrip.ResumeLayout(false);
            _MainMenuStrip.PerformLayout();
            _ToolBarMenu.ResumeLayout(false);
            _ToolBarMenu.PerformLayout();
            _PanelMainToolBar.ResumeLayout(false);
            _PanelMainToolBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
