namespace Multimeter
{
    partial class FormAbout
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._labelProduct = new System.Windows.Forms.Label();
            this._labelVersion = new System.Windows.Forms.Label();
            this._labelDescription = new System.Windows.Forms.Label();
            this._buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _labelProduct
            // 
            this._labelProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._labelProduct.Location = new System.Drawing.Point(12, 12);
            this._labelProduct.Name = "_labelProduct";
            this._labelProduct.Size = new System.Drawing.Size(336, 28);
            this._labelProduct.TabIndex = 0;
            this._labelProduct.Text = "Multimeter";
            // 
            // _labelVersion
            // 
            this._labelVersion.Location = new System.Drawing.Point(12, 44);
            this._labelVersion.Name = "_labelVersion";
            this._labelVersion.Size = new System.Drawing.Size(336, 20);
            this._labelVersion.TabIndex = 1;
            this._labelVersion.Text = "Версия";
            // 
            // _labelDescription
            // 
            this._labelDescription.Location = new System.Drawing.Point(12, 68);
            this._labelDescription.Name = "_labelDescription";
            this._labelDescription.Size = new System.Drawing.Size(336, 40);
            this._labelDescription.TabIndex = 2;
            this._labelDescription.Text = "Показания мультиметра B382/B385: напряжения V1, V2 и токи A1, A2.";
            // 
            // _buttonOK
            // 
            this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonOK.Location = new System.Drawing.Point(273, 116);
            this._buttonOK.Name = "_buttonOK";
            this._buttonOK.Size = new System.Drawing.Size(75, 25);
            this._buttonOK.TabIndex = 3;
            this._buttonOK.Text = "OK";
            this._buttonOK.UseVisualStyleBackColor = true;
            // 
            // FormAbout
            // 
            this.AcceptButton = this._buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._buttonOK;
            this.ClientSize = new System.Drawing.Size(360, 153);
            this.Controls.Add(this._buttonOK);
            this.Controls.Add(this._labelDescription);
            this.Controls.Add(this._labelVersion);
            this.Controls.Add(this._labelProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "О программе";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label _labelProduct;
        private System.Windows.Forms.Label _labelVersion;
        private System.Windows.Forms.Label _labelDescription;
        private System.Windows.Forms.Button _buttonOK;
    }
}
