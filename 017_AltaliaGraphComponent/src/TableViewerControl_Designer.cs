/*
 * Designer layout for the control: a virtual-mode grid that starts read-only and has only a
 * horizontal scroll bar, a separate vertical scroll bar to its right, the column and cell context
 * menus, and a tooltip. The grid, scroll bar and menu events are wired to their handlers here.
 */
using System.Windows.Forms;

using Altalia.Globalization;
using Altalia.Menu;
using Altalia.Signals;

namespace Altalia.GraphComponent
{
    partial class TableViewerControl
    {
        private System.ComponentModel.IContainer components = null;

        private DataGridViewModified _grid;
        private System.Windows.Forms.VScrollBar _vertScrollBar;
        private System.Windows.Forms.ContextMenuStrip _menuColumns;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.ContextMenuStrip _menu;
        private System.Windows.Forms.ToolStripMenuItem _tsmiInsert;
        private System.Windows.Forms.ToolStripMenuItem _tsmiDelete;
        private System.Windows.Forms.ToolStripMenuItem _tsmiUndo;
        private System.Windows.Forms.ToolStripMenuItem _tsmiRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem _tsmiClear;
        private System.Windows.Forms.ToolStripMenuItem _tsmiImport;
        private System.Windows.Forms.ToolStripMenuItem _tsmiExport;
        private System.Windows.Forms.ToolStripMenuItem _tsmiTimeShift;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;




        /// <summary>
        /// Unhooks the paint and culture handlers and aborts any queued fetch for this control
        /// before the menus and components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _grid.BeforePaint -= OnGridBeforePaint;
                LocalizationMan.OnCultureChanged -= ApplyResources;
                FileMapperCache.Inst._SeparateUpdater.AbortOperationsFor(this);
                MenuBuilder.DestroyMenu(_menuColumns, true);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            _grid = new DataGridViewModified();
            _vertScrollBar = new VScrollBar();
            _menuColumns = new ContextMenuStrip(components);
            _toolTip = new ToolTip(components);
            _menu = new ContextMenuStrip(components);
            _tsmiInsert = new ToolStripMenuItem();
            _tsmiDelete = new ToolStripMenuItem();
            _tsmiUndo = new ToolStripMenuItem();
            _tsmiRedo = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            _tsmiClear = new ToolStripMenuItem();
            _tsmiImport = new ToolStripMenuItem();
            _tsmiExport = new ToolStripMenuItem();
            _tsmiTimeShift = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripSeparator3 = new ToolStripSeparator();
            ((System.ComponentModel.ISupportInitialize)(_grid)).BeginInit();
            _menu.SuspendLayout();
            SuspendLayout();
            // 
            // _grid
            // 
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.AllowUserToOrderColumns = true;
            _grid.AllowUserToResizeRows = false;
            _grid.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
            _grid.BorderStyle = BorderStyle.None;
            _grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _grid.Location = new System.Drawing.Point(0, 0);
            _grid.MultiSelect = false;
            _grid.Name = "_grid";
            _grid.ReadOnly = true;
            _grid.RowHeadersWidth = 30;
            _grid.ScrollBars = ScrollBars.Horizontal;
            _grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            _grid.ShowCellToolTips = false;
            _grid.Size = new System.Drawing.Size(490, 523);
            _grid.TabIndex = 0;
            _grid.VirtualMode = true;
            _grid.RowHeadersWidthChanged += _grid_RowHeadersWidthChanged;
            _grid.CellBeginEdit += _grid_CellBeginEdit;
            _grid.CellEndEdit += _grid_CellEndEdit;
            _grid.CellToolTipTextNeeded += _grid_CellToolTipTextNeeded;
            _grid.CellValueNeeded += _grid_CellValueNeeded;
            _grid.CellValuePushed += _grid_CellValuePushed;
            _grid.ColumnWidthChanged += _grid_ColumnWidthChanged;
            _grid.SelectionChanged += _grid_SelectionChanged;
            _grid.Paint += _grid_Paint;
            _grid.KeyDown += _grid_KeyDown;
            _grid.MouseMove += _grid_MouseMove;
            _grid.MouseUp += _grid_MouseUp;
            _grid.MouseWheel += _grid_MouseWheel;
            _grid.Resize += _grid_Resize;
            // 
            // _vertScrollBar
            // 
            _vertScrollBar.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right));
            _vertScrollBar.LargeChange = 1;
            _vertScrollBar.Location = new System.Drawing.Point(490, 0);
            _vertScrollBar.Maximum = 0;
            _vertScrollBar.Name = "_vertScrollBar";
            _vertScrollBar.Size = new System.Drawing.Size(17, 504);
            _vertScrollBar.TabIndex = 1;
            _vertScrollBar.Scroll += _ScrollVertScrollBar;
            // 
            // _menuColumns
            // 
            _menuColumns.Name = "contextMenuStrip1";
            _menuColumns.Size = new System.Drawing.Size(61, 4);
            // 
            // _menu
            // 
            _menu.Items.AddRange(new ToolStripItem[] { _tsmiClear, _tsmiInsert, _tsmiDelete, toolStripSeparator1, _tsmiUndo, _tsmiRedo, toolStripSeparator2, _tsmiTimeShift, toolStripSeparator3, _tsmiImport, _tsmiExport });
            _menu.Name = "contextMenuStrip";
            _menu.Size = new System.Drawing.Size(175, 220);
            // 
            // _tsmiInsert
            // 
            _tsmiInsert.Name = "_tsmiInsert";
            _tsmiInsert.ShortcutKeyDisplayString = "Ins";
            _tsmiInsert.Size = new System.Drawing.Size(174, 22);
            _tsmiInsert.Text = "Insert";
            _tsmiInsert.Click += _tsmiInsert_Click;
            // 
            // _tsmiDelete
            // 
            _tsmiDelete.Name = "_tsmiDelete";
            _tsmiDelete.ShortcutKeyDisplayString = "Del";
            _tsmiDelete.Size = new System.Drawing.Size(174, 22);
            _tsmiDelete.Text = "Delete";
            _tsmiDelete.Click += _tsmiDelete_Click;
            // 
            // _tsmiUndo
            // 
            _tsmiUndo.Enabled = false;
            _tsmiUndo.Image = Properties.Resources.undo;
            _tsmiUndo.Name = "_tsmiUndo";
            _tsmiUndo.ShortcutKeyDisplayString = "Ctrl-Z";
            _tsmiUndo.Size = new System.Drawing.Size(174, 22);
            _tsmiUndo.Text = "Undo";
            _tsmiUndo.Click += _tsmiUndo_Click;
            // 
            // _tsmiRedo
            // 
            _tsmiRedo.Enabled = false;
            _tsmiRedo.Image = Properties.Resources.redo;
            _tsmiRedo.Name = "_tsmiRedo";
            _tsmiRedo.ShortcutKeys = ((Keys)(Keys.Control | Keys.Shift | Keys.Z));
            _tsmiRedo.Size = new System.Drawing.Size(174, 22);
            _tsmiRedo.Text = "Redo";
            _tsmiRedo.Click += _tsmiRedo_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(171, 6);
            // 
            // _tsmiClear
            // 
            _tsmiClear.Name = "_tsmiClear";
            _tsmiClear.Size = new System.Drawing.Size(174, 22);
            _tsmiClear.Text = "Clear";
            _tsmiClear.Click += _tsmiClear_Click;
            // 
            // _tsmiImport
            // 
            _tsmiImport.Image = Properties.Resources.import;
            _tsmiImport.Name = "_tsmiImport";
            _tsmiImport.Size = new System.Drawing.Size(174, 22);
            _tsmiImport.Text = "Import...";
            _tsmiImport.Click += _tsmiImport_Click;
            // 
            // _tsmiExport
            // 
            _tsmiExport.Image = Properties.Resources.export;
            _tsmiExport.Name = "_tsmiExport";
            _tsmiExport.Size = new System.Drawing.Size(174, 22);
            _tsmiExport.Text = "Export...";
            _tsmiExport.Click += _tsmiExport_Click;
            // 
            // _tsmiTimeShift
            // 
            _tsmiTimeShift.Image = Properties.Resources.XMeasTool;
            _tsmiTimeShift.ImageTransparentColor = System.Drawing.Color.Magenta;
            _tsmiTimeShift.Name = "_tsmiTimeShift";
            _tsmiTimeShift.Size = new System.Drawing.Size(174, 22);
            _tsmiTimeShift.Text = "Time shift...";
            _tsmiTimeShift.Click += _tsmiTimeShift_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(171, 6);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(171, 6);
            // 
            // TableViewerControl
            // 
            AllowDrop = true;
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(_vertScrollBar);
            Controls.Add(_grid);
            Margin = new Padding(0);
            Name = "TableViewerControl";
            Size = new System.Drawing.Size(507, 523);
            ((System.ComponentModel.ISupportInitialize)(_grid)).EndInit();
            _menu.ResumeLayout(false);
            ResumeLayout(false);
        }

    }
}
