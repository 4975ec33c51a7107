namespace MeterFramework.Gui.Helpers
{
    partial class GuiSignalSettingsControl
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

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GuiSignalSettingsControl));
            this._MainPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._BtnIcon = new BECSControls.Buttons.BECSButton();
            this._BtnInversion = new BECSControls.Buttons.BECSButton();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._BtnFilter = new BECSControls.Buttons.BECSButton();
            this._AddPanel1 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this._AddPanel2 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this._BtnLinTransform = new BECSControls.Buttons.BECSButton();
            this._TimerDblClick = new System.Windows.Forms.Timer(this.components);
            this._MainPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this._AddPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this._AddPanel2.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // _MainPanel
            // 
            this._MainPanel.Controls.Add(this.flowLayoutPanel1);
            this._MainPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._MainPanel.Location = new System.Drawing.Point(3, 3);
            this._MainPanel.Margin = new System.Windows.Forms.Padding(0);
            this._MainPanel.Name = "_MainPanel";
            this._MainPanel.Size = new System.Drawing.Size(120, 26);
            this._MainPanel.TabIndex = 0;
            this._MainPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Btn_MouseDown);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this._BtnIcon);
            this.flowLayoutPanel1.Controls.Add(this._BtnInversion);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(52, 26);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // _BtnIcon
            // 
            this._BtnIcon.BackColor = System.Drawing.SystemColors.ButtonFace;
            this._BtnIcon.BackColor2 = System.Drawing.SystemColors.ButtonFace;
            this._BtnIcon.BorderColor = System.Drawing.Color.DimGray;
            this._BtnIcon.BorderColor_Focus = System.Drawing.Color.LightBlue;
            this._BtnIcon.BorderColor_MouseOver = System.Drawing.Color.Gold;
            this._BtnIcon.FocusRectangleEnabled = false;
            this._BtnIcon.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._BtnIcon.GripVisible = false;
            this._BtnIcon.Image = null;
            this._BtnIcon.ImageBorderColor = System.Drawing.Color.Chocolate;
            this._BtnIcon.ImageBorderEnabled = false;
            this._BtnIcon.ImageDropShadow = false;
            this._BtnIcon.ImageFocused = null;
            this._BtnIcon.ImageInactive = null;
            this._BtnIcon.ImageMouseOver = null;
            this._BtnIcon.ImagePressed = null;
            this._BtnIcon.InnerBorderColor = System.Drawing.Color.LightGray;
            this._BtnIcon.Location = new System.Drawing.Point(1, 1);
            this._BtnIcon.Margin = new System.Windows.Forms.Padding(1);
            this._BtnIcon.Name = "_BtnIcon";
            this._BtnIcon.OffsetPressedContent = false;
            this._BtnIcon.Size = new System.Drawing.Size(24, 24);
            this._BtnIcon.Spacing = 5;
            this._BtnIcon.StretchImage = false;
            this._BtnIcon.TabIndex = 5;
            this._BtnIcon.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._BtnIcon.TextDropShadow = false;
            this._BtnIcon.UseVisualStyleBackColor = true;
            this._BtnIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Btn_MouseDown);
            this._BtnIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this._BtnIcon_MouseUp);
            // 
            // _BtnInversion
            // 
            this._BtnInversion.BackColor = System.Drawing.SystemColors.ButtonFace;
            this._BtnInversion.BackColor2 = System.Drawing.SystemColors.ButtonFace;
            this._BtnInversion.BorderColor = System.Drawing.Color.DimGray;
            this._BtnInversion.BorderColor_Focus = System.Drawing.Color.LightBlue;
            this._BtnInversion.BorderColor_MouseOver = System.Drawing.Color.Gold;
            this._BtnInversion.FocusRectangleEnabled = false;
            this._BtnInversion.GripVisible = false;
            this._BtnInversion.Image = null;
            this._BtnInversion.ImageBorderColor = System.Drawing.Color.Chocolate;
            this._BtnInversion.ImageBorderEnabled = false;
            this._BtnInversion.ImageDropShadow = false;
            this._BtnInversion.ImageFocused = null;
            this._BtnInversion.ImageInactive = null;
            this._BtnInversion.ImageMouseOver = null;
            this._BtnInversion.ImagePressed = null;
            this._BtnInversion.InnerBorderColor = System.Drawing.Color.LightGray;
            this._BtnInversion.Location = new System.Drawing.Point(27, 1);
            this._BtnInversion.Margin = new System.Windows.Forms.Padding(1);
            this._BtnInversion.Name = "_BtnInversion";
            this._BtnInversion.OffsetPressedContent = false;
            this._BtnInversion.Size = new System.Drawing.Size(24, 24);
            this._BtnInversion.Spacing = 5;
            this._BtnInversion.StretchImage = false;
            this._BtnInversion.TabIndex = 1;
            this._BtnInversion.TextDropShadow = false;
            this._BtnInversion.UseVisualStyleBackColor = true;
            this._BtnInversion.Click += new System.EventHandler(this._InversionBtn_Click);
            this._BtnInversion.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Btn_MouseDown);
            // 
            // _ToolTip
            // 
            this._ToolTip.AutomaticDelay = 1000;
            this._ToolTip.AutoPopDelay = 3000;
            this._ToolTip.InitialDelay = 1000;
            this._ToolTip.ReshowDelay = 2000;
            // 
            // _BtnFilter
            // 
            this._BtnFilter.BackColor = System.Drawing.SystemColors.ButtonFace;
            this._BtnFilter.BackColor2 = System.Drawing.SystemColors.ButtonFace;
            this._BtnFilter.BorderColor = System.Drawing.Color.DimGray;
            this._BtnFilter.BorderColor_Focus = System.Drawing.Color.LightBlue;
            this._BtnFilter.BorderColor_MouseOver = System.Drawing.Color.Gold;
            this._BtnFilter.FocusRectangleEnabled = false;
            this._BtnFilter.GripVisible = false;
            this._BtnFilter.Image = GuiResources.FilterOn_24px;
            this._BtnFilter.ImageBorderColor = System.Drawing.Color.Chocolate;
            this._BtnFilter.ImageBorderEnabled = false;
            this._BtnFilter.ImageDropShadow = false;
            this._BtnFilter.ImageFocused = null;
            this._BtnFilter.ImageInactive = null;
            this._BtnFilter.ImageMouseOver = null;
            this._BtnFilter.ImagePressed = null;
            this._BtnFilter.InnerBorderColor = System.Drawing.Color.LightGray;
            this._BtnFilter.Location = new System.Drawing.Point(1, 1);
            this._BtnFilter.Margin = new System.Windows.Forms.Padding(1);
            this._BtnFilter.Name = "_BtnFilter";
            this._BtnFilter.OffsetPressedContent = false;
            this._BtnFilter.Size = new System.Drawing.Size(50, 24);
            this._BtnFilter.Spacing = 5;
            this._BtnFilter.StretchImage = false;
            this._BtnFilter.TabIndex = 3;
            this._BtnFilter.TextDropShadow = false;
            this._ToolTip.SetToolTip(this._BtnFilter, "Фильтр");
            this._BtnFilter.UseVisualStyleBackColor = true;
            this._BtnFilter.Click += new System.EventHandler(this._BtnFilter_Click);
            this._BtnFilter.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Btn_MouseDown);
            // 
            // _AddPanel1
            // 
            this._AddPanel1.Controls.Add(this.flowLayoutPanel2);
            this._AddPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this._AddPanel1.Location = new System.Drawing.Point(3, 29);
            this._AddPanel1.Margin = new System.Windows.Forms.Padding(0);
            this._AddPanel1.Name = "_AddPanel1";
            this._AddPanel1.Size = new System.Drawing.Size(120, 26);
            this._AddPanel1.TabIndex = 1;
            this._AddPanel1.Visible = false;
            this._AddPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Btn_MouseDown);
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this._BtnFilter);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.flowLayoutPanel2.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(52, 26);
            this.flowLayoutPanel2.TabIndex = 4;
            // 
            // _AddPanel2
            // 
            this._AddPanel2.Controls.Add(this.flowLayoutPanel3);
            this._AddPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this._AddPanel2.Location = new System.Drawing.Point(3, 55);
            this._AddPanel2.Margin = new System.Windows.Forms.Padding(0);
            this._AddPanel2.Name = "_AddPanel2";
            this._AddPanel2.Size = new System.Drawing.Size(120, 26);
            this._AddPanel2.TabIndex = 2;
            this._AddPanel2.Visible = false;
            this._AddPanel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Btn_MouseDown);
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.AutoSize = true;
            this.flowLayoutPanel3.Controls.Add(this._BtnLinTransform);
            this.flowLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.flowLayoutPanel3.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.flowLayoutPanel3.Size = new System.Drawing.Size(52, 26);
            this.flowLayoutPanel3.TabIndex = 5;
            // 
            // _BtnLinTransform
            // 
            this._BtnLinTransform.BackColor = System.Drawing.SystemColors.ButtonFace;
            this._BtnLinTransform.BackColor2 = System.Drawing.SystemColors.ButtonFace;
            this._BtnLinTransform.BorderColor = System.Drawing.Color.DimGray;
            this._BtnLinTransform.BorderColor_Focus = System.Drawing.Color.LightBlue;
            this._BtnLinTransform.BorderColor_MouseOver = System.Drawing.Color.Gold;
            this._BtnLinTransform.FocusRectangleEnabled = false;
            this._BtnLinTransform.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._BtnLinTransform.GripVisible = false;
            this._BtnLinTransform.Image = ((System.Drawing.Image)(resources.GetObject("_BtnLinTransform.Image")));
            this._BtnLinTransform.ImageBorderColor = System.Drawing.Color.Chocolate;
            this._BtnLinTransform.ImageBorderEnabled = false;
            this._BtnLinTransform.ImageDropShadow = false;
            this._BtnLinTransform.ImageFocused = null;
            this._BtnLinTransform.ImageInactive = null;
            this._BtnLinTransform.ImageIndex = 1;
            this._BtnLinTransform.ImageMouseOver = null;
            this._BtnLinTransform.ImagePressed = null;
            this._BtnLinTransform.InnerBorderColor = System.Drawing.Color.LightGray;
            this._BtnLinTransform.Location = new System.Drawing.Point(1, 1);
            this._BtnLinTransform.Margin = new System.Windows.Forms.Padding(1);
            this._BtnLinTransform.Name = "_BtnLinTransform";
            this._BtnLinTransform.OffsetPressedContent = false;
            this._BtnLinTransform.Size = new System.Drawing.Size(50, 24);
            this._BtnLinTransform.Spacing = 5;
            this._BtnLinTransform.StretchImage = false;
            this._BtnLinTransform.TabIndex = 0;
            this._BtnLinTransform.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._BtnLinTransform.TextDropShadow = false;
            this._BtnLinTransform.UseVisualStyleBackColor = true;
            this._BtnLinTransform.Click += new System.EventHandler(this._BtnLinTransform_Click);
            this._BtnLinTransform.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Btn_MouseDown);
            this._BtnLinTransform.MouseUp += new System.Windows.Forms.MouseEventHandler(this._BtnLinTransform_MouseUp);
            // 
            // _TimerDblClick
            // 
            this._TimerDblClick.Interval = 300;
            this._TimerDblClick.Tick += new System.EventHandler(this._TimerDblClick_Tick);
            // 
            // GuiSignalSettingsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CausesValidation = false;
            this.Controls.Add(this._AddPanel2);
            this.Controls.Add(this._AddPanel1);
            this.Controls.Add(this._MainPanel);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "GuiSignalSettingsControl";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(126, 90);
            this._MainPanel.ResumeLayout(false);
            this._MainPanel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this._AddPanel1.ResumeLayout(false);
            this._AddPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this._AddPanel2.ResumeLayout(false);
            this._AddPanel2.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.Panel _MainPanel;
        protected System.Windows.Forms.Panel _AddPanel1;
        protected System.Windows.Forms.Panel _AddPanel2;
        protected System.Windows.Forms.ToolTip _ToolTip;
        private System.Windows.Forms.Timer _TimerDblClick;
        protected BECSControls.Buttons.BECSButton _BtnInversion;
        protected BECSControls.Buttons.BECSButton _BtnFilter;
        protected BECSControls.Buttons.BECSButton _BtnLinTransform;
        protected BECSControls.Buttons.BECSButton _BtnIcon;
        protected System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        protected System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        protected System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;
    }
}
