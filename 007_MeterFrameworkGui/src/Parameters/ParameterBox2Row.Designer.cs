namespace MeterFramework.Gui.Parameters
{
    partial class ParameterBox2Row
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this._LabelValue = new System.Windows.Forms.Label();
            this._TopPanel = new System.Windows.Forms.Panel();
            this._LabelCaption = new ValreNor.GUI.ExtLabelByEllipsis();
            this._BoxInput2Icon = new System.Windows.Forms.PictureBox();
            this._BoxInput1Icon = new System.Windows.Forms.PictureBox();
            this._BoxParameterIcon = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this._GripControl = new ValreNor.GUI.GripControl();
            this._TopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput2Icon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput1Icon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxParameterIcon)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _LabelValue
            // 
            this._LabelValue.AutoEllipsis = true;
            this._LabelValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this._LabelValue.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._LabelValue.Location = new System.Drawing.Point(24, 0);
            this._LabelValue.Margin = new System.Windows.Forms.Padding(0);
            this._LabelValue.Name = "_LabelValue";
            this._LabelValue.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this._LabelValue.Size = new System.Drawing.Size(142, 22);
            this._LabelValue.TabIndex = 0;
            this._LabelValue.Text = "189.2 В";
            this._LabelValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._LabelValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ParameterBox2Row_MouseDown);
            // 
            // _TopPanel
            // 
            this._TopPanel.Controls.Add(this._LabelCaption);
            this._TopPanel.Controls.Add(this._BoxInput2Icon);
            this._TopPanel.Controls.Add(this._BoxInput1Icon);
            this._TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._TopPanel.Location = new System.Drawing.Point(12, 3);
            this._TopPanel.Margin = new System.Windows.Forms.Padding(0);
            this._TopPanel.Name = "_TopPanel";
            this._TopPanel.Size = new System.Drawing.Size(166, 24);
            this._TopPanel.TabIndex = 1;
            // 
            // _LabelCaption
            // 
            this._LabelCaption.AutoEllipsis = ValreNor.StringLib.EllipsisFormat.End;
            this._LabelCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this._LabelCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._LabelCaption.Location = new System.Drawing.Point(48, 0);
            this._LabelCaption.Name = "_LabelCaption";
            this._LabelCaption.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this._LabelCaption.Size = new System.Drawing.Size(118, 24);
            this._LabelCaption.TabIndex = 3;
            this._LabelCaption.Text = "extLabelByEll...";
            this._LabelCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._LabelCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ParameterBox2Row_MouseDown);
            // 
            // _BoxInput2Icon
            // 
            this._BoxInput2Icon.Dock = System.Windows.Forms.DockStyle.Left;
            this._BoxInput2Icon.Location = new System.Drawing.Point(24, 0);
            this._BoxInput2Icon.Margin = new System.Windows.Forms.Padding(0);
            this._BoxInput2Icon.Name = "_BoxInput2Icon";
            this._BoxInput2Icon.Size = new System.Drawing.Size(24, 24);
            this._BoxInput2Icon.TabIndex = 1;
            this._BoxInput2Icon.TabStop = false;
            this._BoxInput2Icon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ParameterBox2Row_MouseDown);
            // 
            // _BoxInput1Icon
            // 
            this._BoxInput1Icon.Dock = System.Windows.Forms.DockStyle.Left;
            this._BoxInput1Icon.Location = new System.Drawing.Point(0, 0);
            this._BoxInput1Icon.Margin = new System.Windows.Forms.Padding(0);
            this._BoxInput1Icon.Name = "_BoxInput1Icon";
            this._BoxInput1Icon.Size = new System.Drawing.Size(24, 24);
            this._BoxInput1Icon.TabIndex = 0;
            this._BoxInput1Icon.TabStop = false;
            this._BoxInput1Icon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ParameterBox2Row_MouseDown);
            // 
            // _BoxParameterIcon
            // 
            this._BoxParameterIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this._BoxParameterIcon.Location = new System.Drawing.Point(0, 0);
            this._BoxParameterIcon.Margin = new System.Windows.Forms.Padding(0);
            this._BoxParameterIcon.Name = "_BoxParameterIcon";
            this._BoxParameterIcon.Size = new System.Drawing.Size(24, 22);
            this._BoxParameterIcon.TabIndex = 2;
            this._BoxParameterIcon.TabStop = false;
            this._BoxParameterIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ParameterBox2Row_MouseDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._LabelValue);
            this.panel1.Controls.Add(this._BoxParameterIcon);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(12, 27);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(166, 22);
            this.panel1.TabIndex = 3;
            // 
            // _GripControl
            // 
            this._GripControl.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this._GripControl.Dock = System.Windows.Forms.DockStyle.Left;
            this._GripControl.Location = new System.Drawing.Point(3, 3);
            this._GripControl.Name = "_GripControl";
            this._GripControl.Size = new System.Drawing.Size(9, 46);
            this._GripControl.TabIndex = 2;
            this._GripControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ParameterBox2Row_MouseDown);
            // 
            // ParameterBox2Row
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._TopPanel);
            this.Controls.Add(this._GripControl);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(1);
            this.MaximumSize = new System.Drawing.Size(4000, 52);
            this.MinimumSize = new System.Drawing.Size(80, 52);
            this.Name = "ParameterBox2Row";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(181, 52);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ParameterBox2Row_MouseDown);
            this._TopPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput2Icon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput1Icon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxParameterIcon)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label _LabelValue;
        private System.Windows.Forms.Panel _TopPanel;
        private System.Windows.Forms.PictureBox _BoxInput1Icon;
        private System.Windows.Forms.PictureBox _BoxInput2Icon;
        private System.Windows.Forms.PictureBox _BoxParameterIcon;
        private ValreNor.GUI.GripControl _GripControl;
        private System.Windows.Forms.Panel panel1;
        private ValreNor.GUI.ExtLabelByEllipsis _LabelCaption;
    }
}
