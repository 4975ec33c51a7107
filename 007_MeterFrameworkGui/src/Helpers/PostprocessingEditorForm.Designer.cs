namespace MeterFramework.Gui.Helpers
{
	partial class PostprocessingEditorForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.RadioButton _radioSmooth;
		private System.Windows.Forms.RadioButton _radioFilter;
		private System.Windows.Forms.TextBox _textFcut;
		private System.Windows.Forms.Label _labelFcut;
		private System.Windows.Forms.Label _labelSmothPower;
		private System.Windows.Forms.LinkLabel _labelOnOff;
		private System.Windows.Forms.NumericUpDown _upDownSmoth;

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
			this._radioSmooth = new System.Windows.Forms.RadioButton();
			this._radioFilter = new System.Windows.Forms.RadioButton();
			this._textFcut = new System.Windows.Forms.TextBox();
			this._labelFcut = new System.Windows.Forms.Label();
			this._labelSmothPower = new System.Windows.Forms.Label();
			this._labelOnOff = new System.Windows.Forms.LinkLabel();
			this._upDownSmoth = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this._upDownSmoth)).BeginInit();
			this.SuspendLayout();
			// 
			// _btnClose
			// 
			this._btnClose.ForeColor = System.Drawing.Color.Gainsboro;
			this._btnClose.Location = new System.Drawing.Point(238, 2);
			// 
			// _radioSmooth
			// 
			this._radioSmooth.AutoSize = true;
			this._radioSmooth.Checked = true;
			this._radioSmooth.Location = new System.Drawing.Point(20, 37);
			this._radioSmooth.Name = "_radioSmooth";
			this._radioSmooth.Size = new System.Drawing.Size(103, 19);
			this._radioSmooth.TabIndex = 4;
			this._radioSmooth.TabStop = true;
			this._radioSmooth.Text = "Сглаживание";
			this._radioSmooth.UseVisualStyleBackColor = true;
			// 
			// _radioFilter
			// 
			this._radioFilter.AutoSize = true;
			this._radioFilter.Location = new System.Drawing.Point(20, 96);
			this._radioFilter.Name = "_radioFilter";
			this._radioFilter.Size = new System.Drawing.Size(53, 19);
			this._radioFilter.TabIndex = 4;
			this._radioFilter.Text = "ФНЧ";
			this._radioFilter.UseVisualStyleBackColor = true;
			this._radioFilter.CheckedChanged += new System.EventHandler(this._radioFilter_CheckedChanged);
			// 
			// _textFcut
			// 
			this._textFcut.Location = new System.Drawing.Point(145, 115);
			this._textFcut.Name = "_textFcut";
			this._textFcut.Size = new System.Drawing.Size(81, 21);
			this._textFcut.TabIndex = 2;
			this._textFcut.Text = "3.32";
			this._textFcut.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._textFcut.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._TextBoxFcut_KeyPress);
			this._textFcut.Leave += new System.EventHandler(this._TextBoxFcut_Leave);
			// 
			// _labelFcut
			// 
			this._labelFcut.AutoSize = true;
			this._labelFcut.Location = new System.Drawing.Point(44, 118);
			this._labelFcut.Name = "_labelFcut";
			this._labelFcut.Size = new System.Drawing.Size(95, 15);
			this._labelFcut.TabIndex = 5;
			this._labelFcut.Text = "Частота среза:";
			// 
			// _labelSmothPower
			// 
			this._labelSmothPower.AutoSize = true;
			this._labelSmothPower.Location = new System.Drawing.Point(71, 67);
			this._labelSmothPower.Name = "_labelSmothPower";
			this._labelSmothPower.Size = new System.Drawing.Size(68, 15);
			this._labelSmothPower.TabIndex = 5;
			this._labelSmothPower.Text = "Интервал:";
			// 
			// _labelOnOff
			// 
			this._labelOnOff.AutoSize = true;
			this._labelOnOff.LinkColor = System.Drawing.Color.Black;
			this._labelOnOff.Location = new System.Drawing.Point(97, 5);
			this._labelOnOff.Name = "_labelOnOff";
			this._labelOnOff.Size = new System.Drawing.Size(64, 15);
			this._labelOnOff.TabIndex = 6;
			this._labelOnOff.TabStop = true;
			this._labelOnOff.Text = "Включить";
			this._labelOnOff.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._labelOnOff_LinkClicked);
			// 
			// _upDownSmoth
			// 
			this._upDownSmoth.Location = new System.Drawing.Point(145, 65);
			this._upDownSmoth.Name = "_upDownSmoth";
			this._upDownSmoth.Size = new System.Drawing.Size(81, 21);
			this._upDownSmoth.TabIndex = 7;
			this._upDownSmoth.Leave += new System.EventHandler(this._TextBoxValue_Leave);
			this._upDownSmoth.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._TextBoxValue_KeyPress);
			// 
			// PostprocessingEditorForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(257, 158);
			this.CloseBtnVisible = true;
			this.ControlBox = false;
			this.Controls.Add(this._upDownSmoth);
			this.Controls.Add(this._labelOnOff);
			this.Controls.Add(this._labelSmothPower);
			this.Controls.Add(this._labelFcut);
			this.Controls.Add(this._radioFilter);
			this.Controls.Add(this._radioSmooth);
			this.Controls.Add(this._textFcut);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PostprocessingEditorForm";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Controls.SetChildIndex(this._textFcut, 0);
			this.Controls.SetChildIndex(this._radioSmooth, 0);
			this.Controls.SetChildIndex(this._radioFilter, 0);
			this.Controls.SetChildIndex(this._labelFcut, 0);
			this.Controls.SetChildIndex(this._labelSmothPower, 0);
			this.Controls.SetChildIndex(this._btnClose, 0);
			this.Controls.SetChildIndex(this._labelOnOff, 0);
			this.Controls.SetChildIndex(this._upDownSmoth, 0);
			((System.ComponentModel.ISupportInitialize)(this._upDownSmoth)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
