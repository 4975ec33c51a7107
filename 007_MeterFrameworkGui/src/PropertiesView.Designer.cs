namespace MeterFramework.Gui
{
    partial class PropertiesView
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesView));
            this._PropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // _PropertyGrid
            // 
            resources.ApplyResources(this._PropertyGrid, "_PropertyGrid");
            this._PropertyGrid.CategoryForeColor = System.Drawing.Color.Empty;
            this._PropertyGrid.Name = "_PropertyGrid";
            // 
            // PropertiesView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._PropertyGrid);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Float
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop
                | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            this.HideOnClose = true;
            this.Name = "PropertiesView";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PropertiesPanel_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PropertyGrid _PropertyGrid;
    }
}
