namespace MeterFramework.App
{
    partial class FormGlobalSettings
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
            this._GroupFiles = new System.Windows.Forms.GroupBox();
            this._LabelTemp = new System.Windows.Forms.Label();
            this._TextBoxWorkSpace = new System.Windows.Forms.TextBox();
            this._BtnBrowse = new System.Windows.Forms.Button();
            this._LabelCaptionDisk = new System.Windows.Forms.Label();
            this._LabelCaptionType = new System.Windows.Forms.Label();
            this._LabelCaptionSize = new System.Windows.Forms.Label();
            this._LabelCaptionFree = new System.Windows.Forms.Label();
            this._LabelDisk = new System.Windows.Forms.Label();
            this._LabelType = new System.Windows.Forms.Label();
            this._LabelSize = new System.Windows.Forms.Label();
            this._LabelFree = new System.Windows.Forms.Label();
            this._GroupSheets = new System.Windows.Forms.GroupBox();
            this._LabelFrame = new System.Windows.Forms.Label();
            this._NumTrackRange = new System.Windows.Forms.NumericUpDown();
            this._LabelMin = new System.Windows.Forms.Label();
            this._BtnOk = new System.Windows.Forms.Button();
            this._BtnCancel = new System.Windows.Forms.Button();
            this._GroupFiles.SuspendLayout();
            this._GroupSheets.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._NumTrackRange)).BeginInit();
            this.SuspendLayout();
            // 
            // _GroupFiles
            // 
            this._GroupFiles.Controls.Add(this._LabelTemp);
            this._GroupFiles.Controls.Add(this._TextBoxWorkSpace);
            this._GroupFiles.Controls.Add(this._BtnBrowse);
            this._GroupFiles.Controls.Add(this._LabelCaptionDisk);
            this._GroupFiles.Controls.Add(this._LabelDisk);
            this._GroupFiles.Controls.Add(this._LabelCaptionType);
            this._GroupFiles.Controls.Add(this._LabelType);
            this._GroupFiles.Controls.Add(this._LabelCaptionSize);
            this._GroupFiles.Controls.Add(this._LabelSize);
            this._GroupFiles.Controls.Add(this._LabelCaptionFree);
            this._GroupFiles.Controls.Add(this._LabelFree);
            this._GroupFiles.Location = new System.Drawing.Point(12, 8);
            this._GroupFiles.Name = "_GroupFiles";
            this._GroupFiles.Size = new System.Drawing.Size(436, 176);
            this._GroupFiles.TabIndex = 0;
            this._GroupFiles.TabStop = false;
            this._GroupFiles.Text = Properties.Resources.FormGlobalSettings_file_location;
            // 
            // _LabelTemp
            // 
            this._LabelTemp.Location = new System.Drawing.Point(10, 22);
            this._LabelTemp.Name = "_LabelTemp";
            this._LabelTemp.Size = new System.Drawing.Size(416, 18);
            this._LabelTemp.TabIndex = 0;
            this._LabelTemp.Text = Properties.Resources.FormGlobalSettings_temp_measuring_files;
            // 
            // _TextBoxWorkSpace
            // 
            this._TextBoxWorkSpace.Location = new System.Drawing.Point(10, 42);
            this._TextBoxWorkSpace.Name = "_TextBoxWorkSpace";
            this._TextBoxWorkSpace.Size = new System.Drawing.Size(376, 22);
            this._TextBoxWorkSpace.TabIndex = 1;
            this._TextBoxWorkSpace.TextChanged += new System.EventHandler(this._TextBoxWorkSpace_TextChanged);
            // 
            // _BtnBrowse
            // 
            this._BtnBrowse.Location = new System.Drawing.Point(392, 40);
            this._BtnBrowse.Name = "_BtnBrowse";
            this._BtnBrowse.Size = new System.Drawing.Size(34, 25);
            this._BtnBrowse.TabIndex = 2;
            this._BtnBrowse.Text = "...";
            this._BtnBrowse.Click += new System.EventHandler(this._BtnBrowse_Click);
            // 
            // _LabelCaptionDisk
            // 
            this._LabelCaptionDisk.Location = new System.Drawing.Point(10, 76);
            this._LabelCaptionDisk.Name = "_LabelCaptionDisk";
            this._LabelCaptionDisk.Size = new System.Drawing.Size(90, 20);
            this._LabelCaptionDisk.TabIndex = 3;
            this._LabelCaptionDisk.Text = Properties.Resources.FormGlobalSettings_disk + ":";
            // 
            // _LabelDisk
            // 
            this._LabelDisk.Location = new System.Drawing.Point(104, 76);
            this._LabelDisk.Name = "_LabelDisk";
            this._LabelDisk.Size = new System.Drawing.Size(322, 20);
            this._LabelDisk.TabIndex = 4;
            // 
            // _LabelCaptionType
            // 
            this._LabelCaptionType.Location = new System.Drawing.Point(10, 100);
            this._LabelCaptionType.Name = "_LabelCaptionType";
            this._LabelCaptionType.Size = new System.Drawing.Size(90, 20);
            this._LabelCaptionType.TabIndex = 5;
            this._LabelCaptionType.Text = Properties.Resources.FormGlobalSettings_type + ":";
            // 
            // _LabelType
            // 
            this._LabelType.Location = new System.Drawing.Point(104, 100);
            this._LabelType.Name = "_LabelType";
            this._LabelType.Size = new System.Drawing.Size(322, 20);
            this._LabelType.TabIndex = 6;
            // 
            // _LabelCaptionSize
            // 
            this._LabelCaptionSize.Location = new System.Drawing.Point(10, 124);
            this._LabelCaptionSize.Name = "_LabelCaptionSize";
            this._LabelCaptionSize.Size = new System.Drawing.Size(90, 20);
            this._LabelCaptionSize.TabIndex = 7;
            this._LabelCaptionSize.Text = Properties.Resources.FormGlobalSettings_size + ":";
            // 
            // _LabelSize
            // 
            this._LabelSize.Location = new System.Drawing.Point(104, 124);
            this._LabelSize.Name = "_LabelSize";
            this._LabelSize.Size = new System.Drawing.Size(322, 20);
            this._LabelSize.TabIndex = 8;
            // 
            // _LabelCaptionFree
            // 
            this._LabelCaptionFree.Location = new System.Drawing.Point(10, 148);
            this._LabelCaptionFree.Name = "_LabelCaptionFree";
            this._LabelCaptionFree.Size = new System.Drawing.Size(90, 20);
            this._LabelCaptionFree.TabIndex = 9;
            this._LabelCaptionFree.Text = Properties.Resources.FormGlobalSettings_free + ":";
            // 
            // _LabelFree
            // 
            this._LabelFree.Location = new System.Drawing.Point(104, 148);
            this._LabelFree.Name = "_LabelFree";
            this._LabelFree.Size = new System.Drawing.Size(322, 20);
            this._LabelFree.TabIndex = 10;
            // 
            // _GroupSheets
            // 
            this._GroupSheets.Controls.Add(this._LabelFrame);
            this._GroupSheets.Controls.Add(this._NumTrackRange);
            this._GroupSheets.Controls.Add(this._LabelMin);
            this._GroupSheets.Location = new System.Drawing.Point(12, 190);
            this._GroupSheets.Name = "_GroupSheets";
            this._GroupSheets.Size = new System.Drawing.Size(436, 56);
            this._GroupSheets.TabIndex = 1;
            this._GroupSheets.TabStop = false;
            this._GroupSheets.Text = Properties.Resources.FormGlobalSettings_sheets;
            // 
            // _LabelFrame
            // 
            this._LabelFrame.Location = new System.Drawing.Point(10, 24);
            this._LabelFrame.Name = "_LabelFrame";
            this._LabelFrame.Size = new System.Drawing.Size(90, 20);
            this._LabelFrame.TabIndex = 0;
            this._LabelFrame.Text = Properties.Resources.FormGlobalSettings_frame + ":";
            // 
            // _NumTrackRange
            // 
            this._NumTrackRange.DecimalPlaces = 1;
            this._NumTrackRange.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
            this._NumTrackRange.Location = new System.Drawing.Point(104, 22);
            this._NumTrackRange.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this._NumTrackRange.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            this._NumTrackRange.Name = "_NumTrackRange";
            this._NumTrackRange.Size = new System.Drawing.Size(90, 22);
            this._NumTrackRange.TabIndex = 1;
            this._NumTrackRange.Value = new decimal(new int[] { 1, 0, 0, 65536 });
            // 
            // _LabelMin
            // 
            this._LabelMin.Location = new System.Drawing.Point(200, 24);
            this._LabelMin.Name = "_LabelMin";
            this._LabelMin.Size = new System.Drawing.Size(60, 20);
            this._LabelMin.TabIndex = 2;
            this._LabelMin.Text = Properties.Resources.FormGlobalSettings_min;
            // 
            // _BtnOk
            // 
            this._BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._BtnOk.Location = new System.Drawing.Point(262, 260);
            this._BtnOk.Name = "_BtnOk";
            this._BtnOk.Size = new System.Drawing.Size(90, 28);
            this._BtnOk.TabIndex = 2;
            this._BtnOk.Text = "OK";
            this._BtnOk.Click += new System.EventHandler(this._BtnOk_Click);
            // 
            // _BtnCancel
            // 
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnCancel.Location = new System.Drawing.Point(358, 260);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(90, 28);
            this._BtnCancel.TabIndex = 3;
            this._BtnCancel.Text = Properties.Resources.FormGlobalSettings_Cancel;
            // 
            // FormGlobalSettings
            // 
            this.AcceptButton = this._BtnOk;
            this.CancelButton = this._BtnCancel;
            this.ClientSize = new System.Drawing.Size(460, 300);
            this.Controls.Add(this._GroupFiles);
            this.Controls.Add(this._GroupSheets);
            this.Controls.Add(this._BtnOk);
            this.Controls.Add(this._BtnCancel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGlobalSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Properties.Resources.FormGlobalSettings_Settings;
            this._GroupFiles.ResumeLayout(false);
            this._GroupFiles.PerformLayout();
            this._GroupSheets.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._NumTrackRange)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox _GroupFiles;
        private System.Windows.Forms.Label _LabelTemp;
        private System.Windows.Forms.TextBox _TextBoxWorkSpace;
        private System.Windows.Forms.Button _BtnBrowse;
        private System.Windows.Forms.Label _LabelCaptionDisk;
        private System.Windows.Forms.Label _LabelCaptionType;
        private System.Windows.Forms.Label _LabelCaptionSize;
        private System.Windows.Forms.Label _LabelCaptionFree;
        private System.Windows.Forms.Label _LabelDisk;
        private System.Windows.Forms.Label _LabelType;
        private System.Windows.Forms.Label _LabelSize;
        private System.Windows.Forms.Label _LabelFree;
        private System.Windows.Forms.GroupBox _GroupSheets;
        private System.Windows.Forms.Label _LabelFrame;
        private System.Windows.Forms.NumericUpDown _NumTrackRange;
        private System.Windows.Forms.Label _LabelMin;
        private System.Windows.Forms.Button _BtnOk;
        private System.Windows.Forms.Button _BtnCancel;
    }
}
