namespace Multimeter
{
    partial class DisplayBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this._grip = new System.Windows.Forms.Label();
            this._labelValue = new System.Windows.Forms.Label();
            this._labelUnits = new System.Windows.Forms.Label();
            this._rangePanel = new System.Windows.Forms.Panel();
            this._labelRange1 = new System.Windows.Forms.Label();
            this._labelRange0 = new System.Windows.Forms.Label();
            this._rangePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _grip
            // 
            this._grip.BackColor = System.Drawing.Color.Gray;
            this._grip.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this._grip.Dock = System.Windows.Forms.DockStyle.Top;
            this._grip.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._grip.ForeColor = System.Drawing.Color.White;
            this._grip.Location = new System.Drawing.Point(2, 2);
            this._grip.Name = "_grip";
            this._grip.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this._grip.Size = new System.Drawing.Size(316, 20);
            this._grip.TabIndex = 3;
            this._grip.Text = "V1";
            this._grip.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _labelValue
            // 
            this._labelValue.BackColor = System.Drawing.SystemColors.Window;
            this._labelValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelValue.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 30F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this._labelValue.ForeColor = System.Drawing.SystemColors.WindowText;
            this._labelValue.Location = new System.Drawing.Point(2, 22);
            this._labelValue.Name = "_labelValue";
            this._labelValue.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this._labelValue.Size = new System.Drawing.Size(246, 66);
            this._labelValue.TabIndex = 0;
            this._labelValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _labelUnits
            // 
            this._labelUnits.BackColor = System.Drawing.SystemColors.Window;
            this._labelUnits.Dock = System.Windows.Forms.DockStyle.Right;
            this._labelUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._labelUnits.ForeColor = System.Drawing.SystemColors.WindowText;
            this._labelUnits.Location = new System.Drawing.Point(248, 22);
            this._labelUnits.Name = "_labelUnits";
            this._labelUnits.Size = new System.Drawing.Size(70, 66);
            this._labelUnits.TabIndex = 1;
            this._labelUnits.Text = "V";
            this._labelUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _rangePanel
            // 
            this._rangePanel.BackColor = System.Drawing.SystemColors.Window;
            this._rangePanel.Controls.Add(this._labelRange1);
            this._rangePanel.Controls.Add(this._labelRange0);
            this._rangePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._rangePanel.Location = new System.Drawing.Point(2, 88);
            this._rangePanel.Name = "_rangePanel";
            this._rangePanel.Size = new System.Drawing.Size(316, 20);
            this._rangePanel.TabIndex = 2;
            // 
            // _labelRange1
            // 
            this._labelRange1.Cursor = System.Windows.Forms.Cursors.Hand;
            this._labelRange1.Dock = System.Windows.Forms.DockStyle.Left;
            this._labelRange1.Location = new System.Drawing.Point(100, 0);
            this._labelRange1.Name = "_labelRange1";
            this._labelRange1.Size = new System.Drawing.Size(100, 20);
            this._labelRange1.TabIndex = 1;
            this._labelRange1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _labelRange0
            // 
            this._labelRange0.Dock = System.Windows.Forms.DockStyle.Left;
            this._labelRange0.Location = new System.Drawing.Point(0, 0);
            this._labelRange0.Name = "_labelRange0";
            this._labelRange0.Size = new System.Drawing.Size(100, 20);
            this._labelRange0.TabIndex = 0;
            this._labelRange0.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DisplayBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._labelValue);
            this.Controls.Add(this._labelUnits);
            this.Controls.Add(this._rangePanel);
            this.Controls.Add(this._grip);
            this.Name = "DisplayBox";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(320, 110);
            this._rangePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label _grip;
        private System.Windows.Forms.Label _labelValue;
        private System.Windows.Forms.Label _labelUnits;
        private System.Windows.Forms.Panel _rangePanel;
        private System.Windows.Forms.Label _labelRange0;
        private System.Windows.Forms.Label _labelRange1;
    }
}
