using System.Windows.Forms;
using Altalia.Menu;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Table;
using Altalia.GraphComponent.Editor.Undo;

namespace Altalia.GraphComponent.Editor
{
    partial class GraphEditorControl
    {
        private System.ComponentModel.IContainer components = null;
        private SplitContainer _SplitContainer;
        private TableViewerControl _TableEditorControl;
        private Altalia.GraphComponent.GraphControl _GraphControl;
        private ToolStrip _mainMenu;
        private ToolStripDropDownButton _menuSignals;
        private ToolStripContainer _toolContainer;
        private ToolStripButton _tsbUndo;
        private ToolStripButton _tsbRedo;
        private ToolStripButton _tsbNew;
        private ToolStripButton _tsbImport;
        private ToolStripButton _tsbExport;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
                typeof(GraphEditorControl));
            _SplitContainer = new SplitContainer();
            _TableEditorControl = new TableViewerControl();
            _GraphControl = new GraphControl();
            _mainMenu = new ToolStrip();
            _tsbNew = new ToolStripButton();
            _tsbImport = new ToolStripButton();
            _tsbExport = new ToolStripButton();
            _tsbUndo = new ToolStripButton();
            _tsbRedo = new ToolStripButton();
            _menuSignals = new ToolStripDropDownButton();
            _toolContainer = new ToolStripContainer();
            ((System.ComponentModel.ISupportInitialize)(this._SplitContainer)).BeginInit();
            this._SplitContainer.Panel1.SuspendLayout();
            this._SplitContainer.Panel2.SuspendLayout();
            this._SplitContainer.SuspendLayout();
            this._mainMenu.SuspendLayout();
            this._toolContainer.ContentPanel.SuspendLayout();
            this._toolContainer.TopToolStripPanel.SuspendLayout();
            this._toolContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // _SplitContainer
            // 
            this._SplitContainer.Dock = DockStyle.Fill;
            this._SplitContainer.Location = new System.Drawing.Point(0, 0);
            this._SplitContainer.Name = "_SplitContainer";
            // 
            // _SplitContainer.Panel1
            // 
            this._SplitContainer.Panel1.Controls.Add(this._TableEditorControl);
            // 
            // _SplitContainer.Panel2
            // 
            this._SplitContainer.Panel2.Controls.Add(this._GraphControl);
            this._SplitContainer.Size = new System.Drawing.Size(629, 301);
            this._SplitContainer.SplitterDistance = 209;
            this._SplitContainer.TabIndex = 0;
            // 
            // _TableEditorControl
            // 
            this._TableEditorControl.AllowDrop = true;
            this._TableEditorControl.Dock = DockStyle.Fill;
            this._TableEditorControl.GetTableData = null;
            this._TableEditorControl.Location = new System.Drawing.Point(0, 0);
            this._TableEditorControl.Margin = new Padding(0);
            this._TableEditorControl.Name = "_TableEditorControl";
            this._TableEditorControl.ReadOnly = true;
            this._TableEditorControl.ShowRowNumbers = false;
            this._TableEditorControl.Size = new System.Drawing.Size(209, 301);
            this._TableEditorControl.TabIndex = 0;
            // 
            // _GraphControl
            // 
            this._GraphControl.AllowDrop = true;
            this._GraphControl.DeferDataUpdateInterval = 500;
            this._GraphControl.Dock = DockStyle.Fill;
            this._GraphControl.ExportFileName = "unnamed";
            this._GraphControl.ExportImageSize = new System.Drawing.Size(0, 0);
            this._GraphControl.Location = new System.Drawing.Point(0, 0);
            this._GraphControl.Margin = new Padding(0);
            this._GraphControl.MarkersMode = GraphControl.MarkersModeEnum.AllowManipulate_HideMarkers;
            this._GraphControl.Name = "_GraphControl";
            this._GraphControl.ShowMarkers = false;
            this._GraphControl.Size = new System.Drawing.Size(416, 301);
            this._GraphControl.TabIndex = 0;
            // 
            // _mainMenu
            // 
            this._mainMenu.Dock = DockStyle.None;
            this._mainMenu.Items.AddRange(new ToolStripItem[] {
            this._tsbNew,
            this._tsbImport,
            this._tsbExport,
            this._tsbUndo,
            this._tsbRedo,
            this._menuSignals});
            this._mainMenu.Location = new System.Drawing.Point(0, 0);
            this._mainMenu.Name = "_mainMenu";
            this._mainMenu.Size = new System.Drawing.Size(629, 25);
            this._mainMenu.Stretch = true;
            this._mainMenu.TabIndex = 2;
            // 
            // _tsbNew
            // 
            this._tsbNew.Image = ((System.Drawing.Image)(resources.GetObject("_tsbNew.Image")));
            this._tsbNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbNew.Name = "_tsbNew";
            this._tsbNew.Size = new System.Drawing.Size(51, 22);
            this._tsbNew.Text = "&New";
            this._tsbNew.ToolTipText = "New table";
            this._tsbNew.Click += _tsbNew_Click;
            // 
            // _tsbImport
            // 
            this._tsbImport.Image = ((System.Drawing.Image)(Altalia.GraphComponent.Properties.Resources.import));
            this._tsbImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbImport.Name = "_tsbImport";
            this._tsbImport.Size = new System.Drawing.Size(63, 22);
            this._tsbImport.Text = "&Import";
            this._tsbImport.ToolTipText = "Import from file";
            this._tsbImport.Click += _tsbImport_Click;
            // 
            // _tsbExport
            // 
            this._tsbExport.Image = ((System.Drawing.Image)(Altalia.GraphComponent.Properties.Resources.export));
            this._tsbExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbExport.Name = "_tsbExport";
            this._tsbExport.Size = new System.Drawing.Size(60, 22);
            this._tsbExport.Text = "&Export";
            this._tsbExport.ToolTipText = "Export to file";
            this._tsbExport.Click += _tsbExport_Click;
            // 
            // _tsbUndo
            // 
            this._tsbUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this._tsbUndo.Image = ((System.Drawing.Image)(Altalia.GraphComponent.Properties.Resources.undo));
            this._tsbUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbUndo.Name = "_tsbUndo";
            this._tsbUndo.Size = new System.Drawing.Size(23, 22);
            this._tsbUndo.Text = "Undo";
            this._tsbUndo.Click += _tsbUndo_Click;
            // 
            // _tsbRedo
            // 
            this._tsbRedo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this._tsbRedo.Image = ((System.Drawing.Image)(Altalia.GraphComponent.Properties.Resources.redo));
            this._tsbRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbRedo.Name = "_tsbRedo";
            this._tsbRedo.Size = new System.Drawing.Size(23, 22);
            this._tsbRedo.Text = "Redo";
            this._tsbRedo.Click += _tsbRedo_Click;
            // 
            // _menuSignals
            // 
            this._menuSignals.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this._menuSignals.Image = ((System.Drawing.Image)(resources.GetObject("_menuSignals.Image")));
            this._menuSignals.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._menuSignals.Name = "_menuSignals";
            this._menuSignals.Size = new System.Drawing.Size(57, 22);
            this._menuSignals.Text = "Signals";
            this._menuSignals.DropDownClosed += _menuSignals_DropDownClosed;
            this._menuSignals.DropDownOpening += _menuSignals_DropDownOpening;
            // 
            // _toolContainer
            // 
            this._toolContainer.BottomToolStripPanelVisible = false;
            // 
            // _toolContainer.ContentPanel
            // 
            this._toolContainer.ContentPanel.Controls.Add(this._SplitContainer);
            this._toolContainer.ContentPanel.Size = new System.Drawing.Size(629, 301);
            this._toolContainer.Dock = DockStyle.Fill;
            this._toolContainer.LeftToolStripPanelVisible = false;
            this._toolContainer.Location = new System.Drawing.Point(0, 0);
            this._toolContainer.Name = "_toolContainer";
            this._toolContainer.RightToolStripPanelVisible = false;
            this._toolContainer.Size = new System.Drawing.Size(629, 326);
            this._toolContainer.TabIndex = 3;
            // 
            // _toolContainer.TopToolStripPanel
            // 
            this._toolContainer.TopToolStripPanel.Controls.Add(this._mainMenu);
            // 
            // GraphEditorControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this._toolContainer);
            this.Margin = new Padding(0);
            this.Name = "GraphEditorControl";
            this.Size = new System.Drawing.Size(629, 326);
            this._SplitContainer.Panel1.ResumeLayout(false);
            this._SplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._SplitContainer)).EndInit();
            this._SplitContainer.ResumeLayout(false);
            this._mainMenu.ResumeLayout(false);
            this._mainMenu.PerformLayout();
            this._toolContainer.ContentPanel.ResumeLayout(false);
            this._toolContainer.TopToolStripPanel.ResumeLayout(false);
            this._toolContainer.TopToolStripPanel.PerformLayout();
            this._toolContainer.ResumeLayout(false);
            this._toolContainer.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
