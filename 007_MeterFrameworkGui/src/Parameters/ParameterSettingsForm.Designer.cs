using System.Linq;
using static MeterFramework.Gui.GuiResources;
namespace MeterFramework.Gui.Parameters
{
    partial class ParameterSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterSettingsForm));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("1111111", 0);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("222222", 1);
            this._ImageListParametersIcons = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._LabelRefreshTime = new System.Windows.Forms.Label();
            this._ComboBoxRefreshTime = new System.Windows.Forms.ComboBox();
            this._LabelAveragingCount = new System.Windows.Forms.Label();
            this._UpDownRefreshTime = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._ComboBoxCursors = new System.Windows.Forms.ComboBox();
            this._UpDownStartCursor = new System.Windows.Forms.NumericUpDown();
            this._UpDownStopCursor = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this._ComboBoxLastInterval = new System.Windows.Forms.ComboBox();
            this._RadioBtnLastInterval = new System.Windows.Forms.RadioButton();
            this._RadioBtnCursors = new System.Windows.Forms.RadioButton();
            this._RadioBtnAllSignal = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this._BtnCancel = new System.Windows.Forms.Button();
            this._BtnOk = new System.Windows.Forms.Button();
            this._ListViewParameters = new ValreNor.GUI.ListViewAlwaysWithSelection();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._UpDownRefreshTime)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._UpDownStartCursor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._UpDownStopCursor)).BeginInit();
            this.SuspendLayout();
            // 
            // _ImageListParametersIcons
            // 
            this._ImageListParametersIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_ImageListParametersIcons.ImageStream")));
            this._ImageListParametersIcons.TransparentColor = System.Drawing.Color.Transparent;
            this._ImageListParametersIcons.Images.SetKeyName(0, "ICO5432_PositiveTime.png");
            this._ImageListParametersIcons.Images.SetKeyName(1, "ICO5432_Energe.png");
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this._BtnCancel);
            this.panel1.Controls.Add(this._BtnOk);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 284);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(667, 214);
            this.panel1.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this._LabelRefreshTime);
            this.groupBox2.Controls.Add(this._ComboBoxRefreshTime);
            this.groupBox2.Controls.Add(this._LabelAveragingCount);
            this.groupBox2.Controls.Add(this._UpDownRefreshTime);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBox2.Location = new System.Drawing.Point(426, 58);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(229, 116);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Настройки (для осциллографа)";
            this.groupBox2.Visible = false;
            // 
            // _LabelRefreshTime
            // 
            this._LabelRefreshTime.AutoSize = true;
            this._LabelRefreshTime.Location = new System.Drawing.Point(6, 22);
            this._LabelRefreshTime.Name = "_LabelRefreshTime";
            this._LabelRefreshTime.Size = new System.Drawing.Size(124, 15);
            this._LabelRefreshTime.TabIndex = 4;
            this._LabelRefreshTime.Text = "Обновлять не чаще:";
            // 
            // _ComboBoxRefreshTime
            // 
            this._ComboBoxRefreshTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ComboBoxRefreshTime.FormattingEnabled = true;
            this._ComboBoxRefreshTime.Items.AddRange(new object[] {
            "250 мс",
            "500 мс",
            "1 с",
            "2 c"});
            this._ComboBoxRefreshTime.Location = new System.Drawing.Point(139, 19);
            this._ComboBoxRefreshTime.Name = "_ComboBoxRefreshTime";
            this._ComboBoxRefreshTime.Size = new System.Drawing.Size(79, 23);
            this._ComboBoxRefreshTime.TabIndex = 5;
            // 
            // _LabelAveragingCount
            // 
            this._LabelAveragingCount.AutoSize = true;
            this._LabelAveragingCount.Location = new System.Drawing.Point(9, 48);
            this._LabelAveragingCount.Name = "_LabelAveragingCount";
            this._LabelAveragingCount.Size = new System.Drawing.Size(120, 15);
            this._LabelAveragingCount.TabIndex = 4;
            this._LabelAveragingCount.Text = "Кол-во усреднений:";
            // 
            // _UpDownRefreshTime
            // 
            this._UpDownRefreshTime.AutoSize = true;
            this._UpDownRefreshTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._UpDownRefreshTime.Location = new System.Drawing.Point(139, 46);
            this._UpDownRefreshTime.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._UpDownRefreshTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._UpDownRefreshTime.Name = "_UpDownRefreshTime";
            this._UpDownRefreshTime.Size = new System.Drawing.Size(79, 22);
            this._UpDownRefreshTime.TabIndex = 2;
            this._UpDownRefreshTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this._ComboBoxCursors);
            this.groupBox1.Controls.Add(this._UpDownStartCursor);
            this.groupBox1.Controls.Add(this._UpDownStopCursor);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this._ComboBoxLastInterval);
            this.groupBox1.Controls.Add(this._RadioBtnLastInterval);
            this.groupBox1.Controls.Add(this._RadioBtnCursors);
            this.groupBox1.Controls.Add(this._RadioBtnAllSignal);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.groupBox1.Location = new System.Drawing.Point(13, 58);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(408, 116);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = GuiParamMeasArea;
            // 
            // _ComboBoxCursors
            // 
            this._ComboBoxCursors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ComboBoxCursors.FormattingEnabled = true;
            this._ComboBoxCursors.Items.AddRange(new object[] {
            "«A»",
            "«B»"});
            this._ComboBoxCursors.Location = new System.Drawing.Point(148, 49);
            this._ComboBoxCursors.Name = "_ComboBoxCursors";
            this._ComboBoxCursors.Size = new System.Drawing.Size(90, 23);
            this._ComboBoxCursors.TabIndex = 13;
            // 
            // _UpDownStartCursor
            // 
            this._UpDownStartCursor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._UpDownStartCursor.Location = new System.Drawing.Point(248, 50);
            this._UpDownStartCursor.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._UpDownStartCursor.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._UpDownStartCursor.Name = "_UpDownStartCursor";
            this._UpDownStartCursor.Size = new System.Drawing.Size(62, 22);
            this._UpDownStartCursor.TabIndex = 11;
            this._UpDownStartCursor.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _UpDownStopCursor
            // 
            this._UpDownStopCursor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._UpDownStopCursor.Location = new System.Drawing.Point(316, 50);
            this._UpDownStopCursor.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._UpDownStopCursor.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._UpDownStopCursor.Name = "_UpDownStopCursor";
            this._UpDownStopCursor.Size = new System.Drawing.Size(62, 22);
            this._UpDownStopCursor.TabIndex = 11;
            this._UpDownStopCursor.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.ForeColor = System.Drawing.Color.DarkRed;
            this.label2.Location = new System.Drawing.Point(245, 84);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(93, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = GuiParamForReg;
            // 
            // _ComboBoxLastInterval
            // 
            this._ComboBoxLastInterval.FormattingEnabled = true;
            this._ComboBoxLastInterval.Items.AddRange(new object[] {
            "0:01",
            "0:10",
            "0:30",
            "1:00",
            "2:00",
            "3:00",
            "5:00"});
            this._ComboBoxLastInterval.Location = new System.Drawing.Point(176, 79);
            this._ComboBoxLastInterval.Name = "_ComboBoxLastInterval";
            this._ComboBoxLastInterval.Size = new System.Drawing.Size(63, 23);
            this._ComboBoxLastInterval.TabIndex = 8;
            // 
            // _RadioBtnLastInterval
            // 
            this._RadioBtnLastInterval.AutoSize = true;
            this._RadioBtnLastInterval.Location = new System.Drawing.Point(14, 80);
            this._RadioBtnLastInterval.Name = "_RadioBtnLastInterval";
            this._RadioBtnLastInterval.Size = new System.Drawing.Size(156, 19);
            this._RadioBtnLastInterval.TabIndex = 0;
            this._RadioBtnLastInterval.TabStop = true;
            this._RadioBtnLastInterval.Text = GuiParamLastms;
            this._RadioBtnLastInterval.UseVisualStyleBackColor = true;
            // 
            // _RadioBtnCursors
            // 
            this._RadioBtnCursors.AutoSize = true;
            this._RadioBtnCursors.Location = new System.Drawing.Point(14, 50);
            this._RadioBtnCursors.Name = "_RadioBtnCursors";
            this._RadioBtnCursors.Size = new System.Drawing.Size(128, 19);
            this._RadioBtnCursors.TabIndex = 0;
            this._RadioBtnCursors.TabStop = true;
            this._RadioBtnCursors.Text = GuiParamBetweenCursors;
            this._RadioBtnCursors.UseVisualStyleBackColor = true;
            // 
            // _RadioBtnAllSignal
            // 
            this._RadioBtnAllSignal.AutoSize = true;
            this._RadioBtnAllSignal.Location = new System.Drawing.Point(14, 20);
            this._RadioBtnAllSignal.Name = "_RadioBtnAllSignal";
            this._RadioBtnAllSignal.Size = new System.Drawing.Size(95, 19);
            this._RadioBtnAllSignal.TabIndex = 0;
            this._RadioBtnAllSignal.TabStop = true;
            this._RadioBtnAllSignal.Text = GuiParamWholeSignal;
            this._RadioBtnAllSignal.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = System.Drawing.Color.DarkRed;
            this.label1.Location = new System.Drawing.Point(10, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(646, 49);
            this.label1.TabIndex = 6;
            this.label1.Text = GuiParamHowTo;
            // 
            // _BtnCancel
            // 
            this._BtnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnCancel.Location = new System.Drawing.Point(335, 181);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(75, 26);
            this._BtnCancel.TabIndex = 1;
            this._BtnCancel.Text = GuiParamCancelButton;
            this._BtnCancel.UseVisualStyleBackColor = true;
            // 
            // _BtnOk
            // 
            this._BtnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._BtnOk.Location = new System.Drawing.Point(256, 181);
            this._BtnOk.Name = "_BtnOk";
            this._BtnOk.Size = new System.Drawing.Size(75, 26);
            this._BtnOk.TabIndex = 0;
            this._BtnOk.Text = GuiParamOkButton;
            this._BtnOk.UseVisualStyleBackColor = true;
            this._BtnOk.Click += new System.EventHandler(this._BtnOk_Click);
            // 
            // _ListViewParameters
            // 
            this._ListViewParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ListViewParameters.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this._ListViewParameters.LargeImageList = this._ImageListParametersIcons;
            this._ListViewParameters.Location = new System.Drawing.Point(0, 0);
            this._ListViewParameters.Name = "_ListViewParameters";
            this._ListViewParameters.Size = new System.Drawing.Size(667, 284);
            this._ListViewParameters.TabIndex = 0;
            this._ListViewParameters.UseCompatibleStateImageBehavior = false;
            // 
            // ParameterSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._BtnCancel;
            this.ClientSize = new System.Drawing.Size(667, 498);
            this.Controls.Add(this._ListViewParameters);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.MaximumSize = new System.Drawing.Size(20000, 20000);
            this.MinimumSize = new System.Drawing.Size(600, 38);
            this.Name = "ParameterSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = GuiSetParam;
            this.Load += new System.EventHandler(this.ParameterSettingsForm_Load);
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._UpDownRefreshTime)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._UpDownStartCursor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._UpDownStopCursor)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private readonly System.Collections.Generic.List<ParameterDescriptor> _descriptors
            = ParameterDescriptor.Descriptors.ToList();
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _BtnCancel;
        private System.Windows.Forms.Button _BtnOk;
        private System.Windows.Forms.ImageList _ImageListParametersIcons;

        private System.Collections.Generic.List<double> _RefreshTimeList =
            new System.Collections.Generic.List<double>(5);
        private System.Windows.Forms.Label _LabelAveragingCount;
        private System.Windows.Forms.NumericUpDown _UpDownRefreshTime;
        private System.Windows.Forms.ComboBox _ComboBoxRefreshTime;
        private System.Windows.Forms.Label _LabelRefreshTime;
        private System.Windows.Forms.Label label1;
        private ValreNor.GUI.ListViewAlwaysWithSelection _ListViewParameters;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton _RadioBtnLastInterval;
        private System.Windows.Forms.RadioButton _RadioBtnCursors;
        private System.Windows.Forms.RadioButton _RadioBtnAllSignal;
        private System.Windows.Forms.ComboBox _ComboBoxLastInterval;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown _UpDownStartCursor;
        private System.Windows.Forms.NumericUpDown _UpDownStopCursor;
        private System.Windows.Forms.ComboBox _ComboBoxCursors;
    }
}
