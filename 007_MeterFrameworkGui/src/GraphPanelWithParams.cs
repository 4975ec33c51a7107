/*
 * A document window that hosts its own inner DockPanel: a graph panel fills it as a document, and
 * a parameters panel can be docked beside it on demand. The constructor builds the inner dock
 * panel in InitializeComponent before showing anything in it, and ShowPannel docks the parameters
 * panel on first use and only reshows it afterwards.
 */
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    public class GraphPanelWithParams : BuiltInPanel
    {
        #region Private fields

        private readonly GraphPanel _graphPanel;
        private readonly GlobalParametersPanel _parametersPanel;
        private System.ComponentModel.IContainer components;
        private DockPanel _dockPanel;

        #endregion

        #region Constructors

        public GraphPanelWithParams(GuiGraph guiGraph)
        {
            InitializeComponent();

            Icon = GraphPanel.DefaultIcon;
                        
            // The host window cannot be closed by the user and shows no close button.
            CloseButton = false;
            CloseButtonVisible = false;

            _graphPanel = new GraphPanel(guiGraph);
            _graphPanel.Show(_dockPanel, DockState.Document);

            _parametersPanel = new GlobalParametersPanel(null);
            _parametersPanel.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockBottom | DockAreas.DockTop | DockAreas.DockRight;
        }

        #endregion

        #region Public properties

        public GraphPanel GraphPanel
        {
            get { return _graphPanel; }
        }

        public GlobalParametersPanel ParametersPanel
        {
            get { return _parametersPanel; }
        }

        public DockPanel InnerDockPanel
        {
            get { return _dockPanel; }
        }

        #endregion

        #region Public methods

        public void ShowPannel()
        {
            // A null DockPanel means the panel has never been docked, so the first call must name
            // a target pane; later calls reuse its last placement.
            if (_parametersPanel.DockPanel == null)
            {
                _parametersPanel.Show(_dockPanel, DockState.DockRight);                
            }
            else
            {
                _parametersPanel.Show();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DockPanelSkin dockPanelSkin1 = new DockPanelSkin();
            AutoHideStripSkin autoHideStripSkin1 = new AutoHideStripSkin();
            DockPanelGradient autoHideDockStripGradient = new DockPanelGradient();
            TabGradient autoHideTabGradient = new TabGradient();
            DockPaneStripSkin dockPaneStripSkin1 = new DockPaneStripSkin();
            DockPaneStripGradient documentGradient = new DockPaneStripGradient();
            TabGradient documentActiveTabGradient = new TabGradient();
            DockPanelGradient documentDockStripGradient = new DockPanelGradient();
            TabGradient documentInactiveTabGradient = new TabGradient();
            DockPaneStripToolWindowGradient toolWindowGradient = new DockPaneStripToolWindowGradient();
            TabGradient toolActiveCaptionGradient = new TabGradient();
            TabGradient toolActiveTabGradient = new TabGradient();
            DockPanelGradient toolDockStripGradient = new DockPanelGradient();
            TabGradient toolInactiveCaptionGradient = new TabGradient();
            TabGradient toolInactiveTabGradient = new TabGradient();
            this._dockPanel = new DockPanel();
            this.SuspendLayout();
            // 
            // _dockPanel
            // 
            this._dockPanel.ActiveAutoHideContent = null;
            this._dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dockPanel.DockBackColor = System.Drawing.SystemColors.Control;
            this._dockPanel.DockBottomPortion = 80D;
            this._dockPanel.DockLeftPortion = 200D;
            this._dockPanel.DockRightPortion = 200D;
            this._dockPanel.DockTopPortion = 80D;
            this._dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            this._dockPanel.Location = new System.Drawing.Point(0, 0);
            this._dockPanel.Name = "_dockPanel";
            this._dockPanel.Size = new System.Drawing.Size(772, 571);
            autoHideDockStripGradient.EndColor = System.Drawing.SystemColors.ControlLight;
            autoHideDockStripGradient.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = autoHideDockStripGradient;
            autoHideTabGradient.EndColor = System.Drawing.SystemColors.Control;
            autoHideTabGradient.StartColor = System.Drawing.SystemColors.Control;
            autoHideTabGradient.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = autoHideTabGradient;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            documentActiveTabGradient.EndColor = System.Drawing.SystemColors.ControlLightLight;
            documentActiveTabGradient.StartColor = System.Drawing.SystemColors.ControlLightLight;
            documentActiveTabGradient.TextColor = System.Drawing.SystemColors.ControlText;
            documentGradient.ActiveTabGradient = documentActiveTabGradient;
            documentDockStripGradient.EndColor = System.Drawing.SystemColors.Control;
            documentDockStripGradient.StartColor = System.Drawing.SystemColors.Control;
            documentGradient.DockStripGradient = documentDockStripGradient;
            documentInactiveTabGradient.EndColor = System.Drawing.SystemColors.ControlLight;
            documentInactiveTabGradient.StartColor = System.Drawing.SystemColors.ControlLight;
            documentInactiveTabGradient.TextColor = System.Drawing.SystemColors.ControlText;
            documentGradient.InactiveTabGradient = documentInactiveTabGradient;
            dockPaneStripSkin1.DocumentGradient = documentGradient;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            toolActiveCaptionGradient.EndColor = System.Drawing.SystemColors.ActiveCaption;
            toolActiveCaptionGradient.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            toolActiveCaptionGradient.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            toolActiveCaptionGradient.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            toolWindowGradient.ActiveCaptionGradient = toolActiveCaptionGradient;
            toolActiveTabGradient.EndColor = System.Drawing.SystemColors.Control;
            toolActiveTabGradient.StartColor = System.Drawing.SystemColors.Control;
            toolActiveTabGradient.TextColor = System.Drawing.SystemColors.ControlText;
            toolWindowGradient.ActiveTabGradient = toolActiveTabGradient;
            toolDockStripGradient.EndColor = System.Drawing.SystemColors.ControlLight;
            toolDockStripGradient.StartColor = System.Drawing.SystemColors.ControlLight;
            toolWindowGradient.DockStripGradient = toolDockStripGradient;
            toolInactiveCaptionGradient.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            toolInactiveCaptionGradient.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            toolInactiveCaptionGradient.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            toolInactiveCaptionGradient.TextColor = System.Drawing.SystemColors.ControlText;
            toolWindowGradient.InactiveCaptionGradient = toolInactiveCaptionGradient;
            toolInactiveTabGradient.EndColor = System.Drawing.Color.Transparent;
            toolInactiveTabGradient.StartColor = System.Drawing.Color.Transparent;
            toolInactiveTabGradient.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            toolWindowGradient.InactiveTabGradient = toolInactiveTabGradient;
            dockPaneStripSkin1.ToolWindowGradient = toolWindowGradient;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this._dockPanel.Theme = new DockPanelSuiteTheme.ClassicTheme { Skin = dockPanelSkin1, DockingSdi = true };
            this._dockPanel.TabIndex = 0;
            // 
            // GraphPanelWithParams
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(772, 571);
            this.Controls.Add(this._dockPanel);
            this.DockAreas = DockAreas.Float | DockAreas.Document;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "GraphPanelWithParams";
            this.Text = "GraphPanelWithParams";
            this.ResumeLayout(false);
        }
    }
}
