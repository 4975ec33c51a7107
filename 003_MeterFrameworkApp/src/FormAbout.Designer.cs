namespace MeterFramework.App
{
    partial class FormAbout
    {
        /// <summary>
        /// Обязательная переменная конструктора.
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

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this._picture = new System.Windows.Forms.PictureBox();
            this._labelName = new System.Windows.Forms.Label();
            this._labelVer = new System.Windows.Forms.Label();
            this._labelCopyright = new System.Windows.Forms.Label();
            this._buttonOk = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._picture)).BeginInit();
            this.SuspendLayout();
            // 
            // _picture
            // 
            this._picture.Location = new System.Drawing.Point(16, 16);
            this._picture.Name = "_picture";
            this._picture.Size = new System.Drawing.Size(32, 32);
            this._picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this._picture.TabIndex = 0;
            this._picture.TabStop = false;
            // 
            // _labelName
            // 
            this._labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this._labelName.Location = new System.Drawing.Point(64, 16);
            this._labelName.Name = "_labelName";
            this._labelName.Size = new System.Drawing.Size(260, 22);
            this._labelName.TabIndex = 1;
            // 
            // _labelVer
            // 
            this._labelVer.Location = new System.Drawing.Point(64, 42);
            this._labelVer.Name = "_labelVer";
            this._labelVer.Size = new System.Drawing.Size(260, 20);
            this._labelVer.TabIndex = 2;
            // 
            // _labelCopyright
            // 
            this._labelCopyright.Location = new System.Drawing.Point(64, 64);
            this._labelCopyright.Name = "_labelCopyright";
            this._labelCopyright.Size = new System.Drawing.Size(260, 20);
            this._labelCopyright.TabIndex = 3;
            // 
            // _buttonOk
            // 
            this._buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonOk.Location = new System.Drawing.Point(244, 108);
            this._buttonOk.Name = "_buttonOk";
            this._buttonOk.Size = new System.Drawing.Size(80, 28);
            this._buttonOk.TabIndex = 4;
            this._buttonOk.Text = "OK";
            // 
            // FormAbout
            // 
            this.AcceptButton = this._buttonOk;
            this.CancelButton = this._buttonOk;
            this.ClientSize = new System.Drawing.Size(340, 150);
            this.Controls.Add(this._picture);
            this.Controls.Add(this._labelName);
            this.Controls.Add(this._labelVer);
            this.Controls.Add(this._labelCopyright);
            this.Controls.Add(this._buttonOk);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "О программе";
            ((System.ComponentModel.ISupportInitialize)(this._picture)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox _picture;
        private System.Windows.Forms.Label _labelName;
        private System.Windows.Forms.Label _labelVer;
        private System.Windows.Forms.Label _labelCopyright;
        private System.Windows.Forms.Button _buttonOk;
    }
}
