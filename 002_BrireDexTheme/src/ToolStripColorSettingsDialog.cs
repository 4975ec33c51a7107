/*
 * Dialog that shows a ToolStripTheme in a PropertyGrid for editing, with buttons to save it to an
 * XML file or load it from one. The Theme property is simply the grid's SelectedObject, so loading
 * a file swaps the object being edited. Ok and Close end the dialog with DialogResult.OK and
 * DialogResult.Cancel through their DialogResult settings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ValreNor;

namespace BrireDex.Theme
{
	public class ToolStripColorSettingsDialog : Form
	{
		private System.ComponentModel.IContainer components;
        private Button _BtnLoad;
        private Button _BtnSave;
        private Panel panel1;
        private Button _BtnClose;
        private Button _BtnOk;
        private SaveFileDialog _SaveFileDialog;
        private OpenFileDialog _OpenFileDialog;
        private PropertyGrid _PropertyGrid;

        public ToolStripColorSettingsDialog()
		{
			InitializeComponent();

		}

        private void _BtnSave_Click(object sender, EventArgs e)
        {
            if (_SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                Theme.SaveToXmlFile(_SaveFileDialog.FileName);
            }
        }

        private void _BtnLoad_Click(object sender, EventArgs e)
        {
            try
            {
                if (_OpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The loaded theme replaces the grid's object, and the dialog keeps no
                    // reference to the previous one.
                    Theme = ToolStripTheme.LoadFromXmlFile(_OpenFileDialog.FileName);
                }
            }
            catch (Exception err)
            {
                // Load failures are reported through MessageLib.OutputException. The assignment
                // above never ran, so the current theme stays in place.
                MessageLib.OutputException(err);

            }
        }

        public bool AllowLoadAndSave
        {
            // The getter reads only the Load button, since the setter always sets both buttons to
            // the same value.
            get { return _BtnLoad.Visible; }
            set
            {
                _BtnLoad.Visible = value;
                _BtnSave.Visible = value;
            }
        }
 
        public ToolStripTheme Theme
        {
            get { return (ToolStripTheme)_PropertyGrid.SelectedObject; }
            set {_PropertyGrid.SelectedObject = value; }
        }

        private void ToolStripColorSettingsDialog_Shown(object sender, EventArgs e)
        {
            // This check runs once, when the form first appears. With no theme set, Load, Save and
            // Ok stay disabled, and assigning Theme afterwards does not enable them.
            bool active = (Theme != null);
            _BtnLoad.Enabled = active;
            _BtnSave.Enabled = active;
            _BtnOk.Enabled = active;
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._PropertyGrid = new PropertyGrid();
            this._BtnLoad = new Button();
            this._BtnSave = new Button();
            this.panel1 = new Panel();
            this._BtnOk = new Button();
            this._BtnClose = new Button();
            this._SaveFileDialog = new SaveFileDialog();
            this._OpenFileDialog = new OpenFileDialog();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _PropertyGrid
            // 
            this._PropertyGrid.Dock = DockStyle.Fill;
            this._PropertyGrid.Location = new System.Drawing.Point(0, 0);
            this._PropertyGrid.Name = "_PropertyGrid";
            this._PropertyGrid.Size = new System.Drawing.Size(410, 419);
            this._PropertyGrid.TabIndex = 1;
            // 
            // _BtnLoad
            // 
            this._BtnLoad.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this._BtnLoad.Location = new System.Drawing.Point(13, 13);
            this._BtnLoad.Name = "_BtnLoad";
            this._BtnLoad.Size = new System.Drawing.Size(87, 23);
            this._BtnLoad.TabIndex = 2;
            this._BtnLoad.Text = "Load";
            this._BtnLoad.UseVisualStyleBackColor = true;
            this._BtnLoad.Click += new EventHandler(this._BtnLoad_Click);
            // 
            // _BtnSave
            // 
            this._BtnSave.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this._BtnSave.Location = new System.Drawing.Point(106, 13);
            this._BtnSave.Name = "_BtnSave";
            this._BtnSave.Size = new System.Drawing.Size(87, 23);
            this._BtnSave.TabIndex = 3;
            this._BtnSave.Text = "Save";
            this._BtnSave.UseVisualStyleBackColor = true;
            this._BtnSave.Click += new EventHandler(this._BtnSave_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._BtnOk);
            this.panel1.Controls.Add(this._BtnClose);
            this.panel1.Controls.Add(this._BtnSave);
            this.panel1.Controls.Add(this._BtnLoad);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 419);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(410, 48);
            this.panel1.TabIndex = 4;
            // 
            // _BtnOk
            // 
            this._BtnOk.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this._BtnOk.DialogResult = DialogResult.OK;
            this._BtnOk.Location = new System.Drawing.Point(218, 13);
            this._BtnOk.Name = "_BtnOk";
            this._BtnOk.Size = new System.Drawing.Size(87, 23);
            this._BtnOk.TabIndex = 3;
            this._BtnOk.Text = "Ok";
            this._BtnOk.UseVisualStyleBackColor = true;
            // 
            // _BtnClose
            // 
            this._BtnClose.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this._BtnClose.DialogResult = DialogResult.Cancel;
            this._BtnClose.Location = new System.Drawing.Point(311, 13);
            this._BtnClose.Name = "_BtnClose";
            this._BtnClose.Size = new System.Drawing.Size(87, 23);
            this._BtnClose.TabIndex = 3;
            this._BtnClose.Text = "Close";
            this._BtnClose.UseVisualStyleBackColor = true;
            // 
            // _SaveFileDialog
            // 
            this._SaveFileDialog.DefaultExt = "xml";
            this._SaveFileDialog.FileName = "ToolStripColors";
            this._SaveFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
            this._SaveFileDialog.FilterIndex = 0;
            this._SaveFileDialog.RestoreDirectory = true;
            this._SaveFileDialog.Title = "Save color settings ...";
            // 
            // _OpenFileDialog
            // 
            this._OpenFileDialog.DefaultExt = "xml";
            this._OpenFileDialog.FileName = "ToolStripColors";
            this._OpenFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
            this._OpenFileDialog.FilterIndex = 0;
            this._OpenFileDialog.RestoreDirectory = true;
            this._OpenFileDialog.ShowReadOnly = true;
            this._OpenFileDialog.Title = "Load color settings ...";
            // 
            // ToolStripColorSettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(410, 467);
            this.Controls.Add(this._PropertyGrid);
            this.Controls.Add(this.panel1);
            this.Name = "ToolStripColorSettingsDialog";
            this.Text = "ToolStrip color settings";
            this.Shown += new EventHandler(this.ToolStripColorSettingsDialog_Shown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		

	}
}
