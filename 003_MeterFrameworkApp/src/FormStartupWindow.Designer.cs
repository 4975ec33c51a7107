namespace MeterFramework.App
{
    partial class FormStartupWindow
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStartupWindow));
            this._BtnNew = new System.Windows.Forms.Button();
            this._BtnNewByTemplate = new System.Windows.Forms.Button();
            this._BtnOpen = new System.Windows.Forms.Button();
            this._LinkNew = new System.Windows.Forms.LinkLabel();
            this._LinkNewByTemplate = new System.Windows.Forms.LinkLabel();
            this._LinkOpen = new System.Windows.Forms.LinkLabel();
            this._GroupBoxLastMeasurements = new System.Windows.Forms.GroupBox();
            this._LabelMeasurementsAbsent = new System.Windows.Forms.Label();
            this._LinkM3 = new System.Windows.Forms.LinkLabel();
            this._LinkM2 = new System.Windows.Forms.LinkLabel();
            this._LinkM1 = new System.Windows.Forms.LinkLabel();
            this._GroupBoxLastTemplates = new System.Windows.Forms.GroupBox();
            this._LabelTemplatesAbsent = new System.Windows.Forms.Label();
            this._LinkT3 = new System.Windows.Forms.LinkLabel();
            this._LinkT2 = new System.Windows.Forms.LinkLabel();
            this._LinkT1 = new System.Windows.Forms.LinkLabel();
            this._GroupBoxLastMeasurements.SuspendLayout();
            this._GroupBoxLastTemplates.SuspendLayout();
            this.SuspendLayout();
            // 
            // _BtnNew
            // 
            resources.ApplyResources(this._BtnNew, "_BtnNew");
            this._BtnNew.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this._BtnNew.Name = "_BtnNew";
            this._BtnNew.UseVisualStyleBackColor = true;
            this._BtnNew.Click += new System.EventHandler(this._BtnNew_Click);
            // 
            // _BtnNewByTemplate
            // 
            resources.ApplyResources(this._BtnNewByTemplate, "_BtnNewByTemplate");
            this._BtnNewByTemplate.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this._BtnNewByTemplate.Name = "_BtnNewByTemplate";
            this._BtnNewByTemplate.UseVisualStyleBackColor = true;
            this._BtnNewByTemplate.Click += new System.EventHandler(this._BtnNewByTemplate_Click);
            // 
            // _BtnOpen
            // 
            resources.ApplyResources(this._BtnOpen, "_BtnOpen");
            this._BtnOpen.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this._BtnOpen.Name = "_BtnOpen";
            this._BtnOpen.UseVisualStyleBackColor = true;
            this._BtnOpen.Click += new System.EventHandler(this._BtnOpen_Click);
            // 
            // _LinkNew
            // 
            resources.ApplyResources(this._LinkNew, "_LinkNew");
            this._LinkNew.Name = "_LinkNew";
            this._LinkNew.TabStop = true;
            this._LinkNew.Click += new System.EventHandler(this._BtnNew_Click);
            // 
            // _LinkNewByTemplate
            // 
            resources.ApplyResources(this._LinkNewByTemplate, "_LinkNewByTemplate");
            this._LinkNewByTemplate.Name = "_LinkNewByTemplate";
            this._LinkNewByTemplate.TabStop = true;
            this._LinkNewByTemplate.Click += new System.EventHandler(this._BtnNewByTemplate_Click);
            // 
            // _LinkOpen
            // 
            resources.ApplyResources(this._LinkOpen, "_LinkOpen");
            this._LinkOpen.Name = "_LinkOpen";
            this._LinkOpen.TabStop = true;
            this._LinkOpen.Click += new System.EventHandler(this._BtnOpen_Click);
            // 
            // _GroupBoxLastMeasurements
            // 
            resources.ApplyResources(this._GroupBoxLastMeasurements, "_GroupBoxLastMeasurements");
            this._GroupBoxLastMeasurements.Controls.Add(this._LabelMeasurementsAbsent);
            this._GroupBoxLastMeasurements.Controls.Add(this._LinkM3);
            this._GroupBoxLastMeasurements.Controls.Add(this._LinkM2);
            this._GroupBoxLastMeasurements.Controls.Add(this._LinkM1);
            this._GroupBoxLastMeasurements.ForeColor = System.Drawing.SystemColors.ControlDark;
            this._GroupBoxLastMeasurements.Name = "_GroupBoxLastMeasurements";
            this._GroupBoxLastMeasurements.TabStop = false;
            // 
            // _LabelMeasurementsAbsent
            // 
            resources.ApplyResources(this._LabelMeasurementsAbsent, "_LabelMeasurementsAbsent");
            this._LabelMeasurementsAbsent.Name = "_LabelMeasurementsAbsent";
            // 
            // _LinkM3
            // 
            resources.ApplyResources(this._LinkM3, "_LinkM3");
            this._LinkM3.AutoEllipsis = true;
            this._LinkM3.Name = "_LinkM3";
            this._LinkM3.TabStop = true;
            this._LinkM3.Click += new System.EventHandler(this._LinkM_Click);
            // 
            // _LinkM2
            // 
            resources.ApplyResources(this._LinkM2, "_LinkM2");
            this._LinkM2.AutoEllipsis = true;
            this._LinkM2.Name = "_LinkM2";
            this._LinkM2.TabStop = true;
            this._LinkM2.Click += new System.EventHandler(this._LinkM_Click);
            // 
            // _LinkM1
            // 
            resources.ApplyResources(this._LinkM1, "_LinkM1");
            this._LinkM1.AutoEllipsis = true;
            this._LinkM1.Name = "_LinkM1";
            this._LinkM1.TabStop = true;
            this._LinkM1.Click += new System.EventHandler(this._LinkM_Click);
            // 
            // _GroupBoxLastTemplates
            // 
            resources.ApplyResources(this._GroupBoxLastTemplates, "_GroupBoxLastTemplates");
            this._GroupBoxLastTemplates.Controls.Add(this._LabelTemplatesAbsent);
            this._GroupBoxLastTemplates.Controls.Add(this._LinkT3);
            this._GroupBoxLastTemplates.Controls.Add(this._LinkT2);
            this._GroupBoxLastTemplates.Controls.Add(this._LinkT1);
            this._GroupBoxLastTemplates.ForeColor = System.Drawing.SystemColors.ControlDark;
            this._GroupBoxLastTemplates.Name = "_GroupBoxLastTemplates";
            this._GroupBoxLastTemplates.TabStop = false;
            // 
            // _LabelTemplatesAbsent
            // 
            resources.ApplyResources(this._LabelTemplatesAbsent, "_LabelTemplatesAbsent");
            this._LabelTemplatesAbsent.Name = "_LabelTemplatesAbsent";
            // 
            // _LinkT3
            // 
            resources.ApplyResources(this._LinkT3, "_LinkT3");
            this._LinkT3.AutoEllipsis = true;
            this._LinkT3.Name = "_LinkT3";
            this._LinkT3.TabStop = true;
            this._LinkT3.Click += new System.EventHandler(this._LinkT_Click);
            // 
            // _LinkT2
            // 
            resources.ApplyResources(this._LinkT2, "_LinkT2");
            this._LinkT2.AutoEllipsis = true;
            this._LinkT2.Name = "_LinkT2";
            this._LinkT2.TabStop = true;
            this._LinkT2.Click += new System.EventHandler(this._LinkT_Click);
            // 
            // _LinkT1
            // 
            resources.ApplyResources(this._LinkT1, "_LinkT1");
            this._LinkT1.AutoEllipsis = true;
            this._LinkT1.Name = "_LinkT1";
            this._LinkT1.TabStop = true;
            this._LinkT1.Click += new System.EventHandler(this._LinkT_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this._GroupBoxLastTemplates);
            this.Controls.Add(this._GroupBoxLastMeasurements);
            this.Controls.Add(this._LinkOpen);
            this.Controls.Add(this._LinkNewByTemplate);
            this.Controls.Add(this._LinkNew);
            this.Controls.Add(this._BtnOpen);
            this.Controls.Add(this._BtnNewByTemplate);
            this.Controls.Add(this._BtnNew);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormStartupWindow";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FormStartupWindow_Load);
            this._GroupBoxLastMeasurements.ResumeLayout(false);
            this._GroupBoxLastTemplates.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Button _BtnNew;
        private System.Windows.Forms.Button _BtnNewByTemplate;
        private System.Windows.Forms.Button _BtnOpen;
        private System.Windows.Forms.LinkLabel _LinkNew;
        private System.Windows.Forms.LinkLabel _LinkNewByTemplate;
        private System.Windows.Forms.LinkLabel _LinkOpen;
        private System.Windows.Forms.GroupBox _GroupBoxLastMeasurements;
        private System.Windows.Forms.LinkLabel _LinkM3;
        private System.Windows.Forms.LinkLabel _LinkM2;
        private System.Windows.Forms.LinkLabel _LinkM1;
        private System.Windows.Forms.GroupBox _GroupBoxLastTemplates;
        private System.Windows.Forms.LinkLabel _LinkT3;
        private System.Windows.Forms.LinkLabel _LinkT2;
        private System.Windows.Forms.LinkLabel _LinkT1;
        private System.Windows.Forms.Label _LabelTemplatesAbsent;
        private System.Windows.Forms.Label _LabelMeasurementsAbsent;
    }
}
