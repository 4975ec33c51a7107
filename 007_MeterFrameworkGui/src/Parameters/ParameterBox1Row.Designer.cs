namespace MeterFramework.Gui.Parameters
{
    partial class ParameterBox1Row
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this._LabelValue = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this._BoxParameterIcon = new System.Windows.Forms.PictureBox();
            this._BoxInput2Icon = new System.Windows.Forms.PictureBox();
            this._BoxInput1Icon = new System.Windows.Forms.PictureBox();
            this._GripControl = new ValreNor.GUI.GripControl();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._BoxParameterIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput2Icon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput1Icon)).BeginInit();
            this.SuspendLayout();
            // 
            // _LabelValue
            // 
            this._LabelValue.AutoEllipsis = true;
            this._LabelValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this._LabelValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._LabelValue.Location = new System.Drawing.Point(88, 1);
            this._LabelValue.Margin = new System.Windows.Forms.Padding(0);
            this._LabelValue.Name = "_LabelValue";
            this._LabelValue.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this._LabelValue.Size = new System.Drawing.Size(109, 24);
            this._LabelValue.TabIndex = 0;
            this._LabelValue.Text = "189.2 В";
            this._LabelValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this._BoxParameterIcon);
            this.panel1.Controls.Add(this._BoxInput2Icon);
            this.panel1.Controls.Add(this._BoxInput1Icon);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(10, 1);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(78, 24);
            this.panel1.TabIndex = 1;
            // 
            // _BoxParameterIcon
            // 
            this._BoxParameterIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this._BoxParameterIcon.Location = new System.Drawing.Point(52, 0);
            this._BoxParameterIcon.Margin = new System.Windows.Forms.Padding(0);
            this._BoxParameterIcon.Name = "_BoxParameterIcon";
            this._BoxParameterIcon.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this._BoxParameterIcon.Size = new System.Drawing.Size(26, 24);
            this._BoxParameterIcon.TabIndex = 2;
            this._BoxParameterIcon.TabStop = false;
            // 
            // _BoxInput2Icon
            // 
            this._BoxInput2Icon.Dock = System.Windows.Forms.DockStyle.Left;
            this._BoxInput2Icon.Location = new System.Drawing.Point(26, 0);
            this._BoxInput2Icon.Margin = new System.Windows.Forms.Padding(0);
            this._BoxInput2Icon.Name = "_BoxInput2Icon";
            this._BoxInput2Icon.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this._BoxInput2Icon.Size = new System.Drawing.Size(26, 24);
            this._BoxInput2Icon.TabIndex = 1;
            this._BoxInput2Icon.TabStop = false;
            // 
            // _BoxInput1Icon
            // 
            this._BoxInput1Icon.Dock = System.Windows.Forms.DockStyle.Left;
            this._BoxInput1Icon.Location = new System.Drawing.Point(0, 0);
            this._BoxInput1Icon.Margin = new System.Windows.Forms.Padding(0);
            this._BoxInput1Icon.Name = "_BoxInput1Icon";
            this._BoxInput1Icon.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this._BoxInput1Icon.Size = new System.Drawing.Size(26, 24);
            this._BoxInput1Icon.TabIndex = 0;
            this._BoxInput1Icon.TabStop = false;
            // 
            // _GripControl
            // 
            this._GripControl.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this._GripControl.Dock = System.Windows.Forms.DockStyle.Left;
            this._GripControl.Location = new System.Drawing.Point(1, 1);
            this._GripControl.Name = "_GripControl";
            this._GripControl.Size = new System.Drawing.Size(9, 24);
            this._GripControl.TabIndex = 2;
            // 
            // ParameterBox1Row
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this._LabelValue);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._GripControl);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.MaximumSize = new System.Drawing.Size(4000, 30);
            this.MinimumSize = new System.Drawing.Size(80, 30);
            this.Name = "ParameterBox1Row";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(198, 26);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._BoxParameterIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput2Icon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._BoxInput1Icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _LabelValue;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox _BoxInput1Icon;
        private System.Windows.Forms.PictureBox _BoxInput2Icon;
        private System.Windows.Forms.PictureBox _BoxParameterIcon;
        private ValreNor.GUI.GripControl _GripControl;
    }
}
