namespace MeterFramework.App
{
    partial class FormSelectReportTemplate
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
            this._BtnOk = new System.Windows.Forms.Button();
            this._BtnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._TextBoxMsg = new System.Windows.Forms.TextBox();
            this._ListBoxReportTemlates = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // _BtnOk
            // 
            this._BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._BtnOk.Location = new System.Drawing.Point(12, 417);
            this._BtnOk.Name = "_BtnOk";
            this._BtnOk.Size = new System.Drawing.Size(153, 36);
            this._BtnOk.TabIndex = 1;
            this._BtnOk.Text = "Создать отчет";
            this._BtnOk.UseVisualStyleBackColor = true;
            // 
            // _BtnCancel
            // 
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnCancel.Location = new System.Drawing.Point(182, 417);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(117, 36);
            this._BtnCancel.TabIndex = 1;
            this._BtnCancel.Text = "Отмена";
            this._BtnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(14, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(288, 32);
            this.label1.TabIndex = 2;
            this.label1.Text = "Выберите из списка ниже шаблон, на основе которого будет создан отчет:";
            // 
            // _TextBoxMsg
            // 
            this._TextBoxMsg.Enabled = false;
            this._TextBoxMsg.Location = new System.Drawing.Point(14, 46);
            this._TextBoxMsg.Multiline = true;
            this._TextBoxMsg.Name = "_TextBoxMsg";
            this._TextBoxMsg.Size = new System.Drawing.Size(285, 319);
            this._TextBoxMsg.TabIndex = 3;
            this._TextBoxMsg.Visible = false;
            // 
            // _ListBoxReportTemlates
            // 
            this._ListBoxReportTemlates.FormattingEnabled = true;
            this._ListBoxReportTemlates.ItemHeight = 15;
            this._ListBoxReportTemlates.Location = new System.Drawing.Point(14, 46);
            this._ListBoxReportTemlates.Name = "_ListBoxReportTemlates";
            this._ListBoxReportTemlates.Size = new System.Drawing.Size(285, 364);
            this._ListBoxReportTemlates.TabIndex = 4;
            this._ListBoxReportTemlates.SelectedIndexChanged += new System.EventHandler(this._ListBoxReportTemlates_SelectedIndexChanged);
            this._ListBoxReportTemlates.DoubleClick += new System.EventHandler(this._ListBoxReportTemlates_DoubleClick);
            // 
            // FormSelectReportTemplate
            // 
            this.AcceptButton = this._BtnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._BtnCancel;
            this.ClientSize = new System.Drawing.Size(315, 465);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._BtnCancel);
            this.Controls.Add(this._BtnOk);
            this.Controls.Add(this._ListBoxReportTemlates);
            this.Controls.Add(this._TextBoxMsg);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectReportTemplate";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Выбор шаблона для отчета";
            this.Shown += new System.EventHandler(this.FormSelectReportTemplate_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _BtnOk;
        private System.Windows.Forms.Button _BtnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _TextBoxMsg;
        private System.Windows.Forms.ListBox _ListBoxReportTemlates;
    }
}
