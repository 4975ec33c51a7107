namespace MeterFramework.Gui.Helpers
{
	partial class GuiLinearTransformEditorForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox _textA;
		private System.Windows.Forms.TextBox _textB;
		private System.Windows.Forms.ErrorProvider _errorProvider;
		private System.Windows.Forms.Label _labela;
		private System.Windows.Forms.Label _labelb;
		private System.Windows.Forms.LinkLabel _labelOnOff;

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
			this._textA = new System.Windows.Forms.TextBox();
			this._textB = new System.Windows.Forms.TextBox();
			this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this._labela = new System.Windows.Forms.Label();
			this._labelb = new System.Windows.Forms.Label();
			this._labelOnOff = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// _btnClose
			// 
			this._btnClose.ForeColor = System.Drawing.Color.Gainsboro;
			this._btnClose.Location = new System.Drawing.Point(148, 2);
			// 
			// _textA
			// 
			this._textA.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._textA.Location = new System.Drawing.Point(42, 30);
			this._textA.Name = "_textA";
			this._textA.Size = new System.Drawing.Size(100, 21);
			this._textA.TabIndex = 1;
			this._textA.TextChanged += new System.EventHandler(this._textA_TextChanged);
			// 
			// _textB
			// 
			this._textB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._textB.Location = new System.Drawing.Point(42, 64);
			this._textB.Name = "_textB";
			this._textB.Size = new System.Drawing.Size(100, 21);
			this._textB.TabIndex = 2;
			this._textB.TextChanged += new System.EventHandler(this._textB_TextChanged);
			// 
			// _errorProvider
			// 
			this._errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this._errorProvider.ContainerControl = this;
			// 
			// _labela
			// 
			this._labela.AutoSize = true;
			this._labela.Font = new System.Drawing.Font("Calibri", 14.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._labela.Location = new System.Drawing.Point(7, 28);
			this._labela.Name = "_labela";
			this._labela.Size = new System.Drawing.Size(33, 23);
			this._labela.TabIndex = 4;
			this._labela.Text = "a =";
			// 
			// _labelb
			// 
			this._labelb.AutoSize = true;
			this._labelb.Font = new System.Drawing.Font("Calibri", 14.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._labelb.Location = new System.Drawing.Point(7, 62);
			this._labelb.Name = "_labelb";
			this._labelb.Size = new System.Drawing.Size(33, 23);
			this._labelb.TabIndex = 4;
			this._labelb.Text = "b =";
			// 
			// _labelOnOff
			// 
			this._labelOnOff.AutoSize = true;
			this._labelOnOff.LinkColor = System.Drawing.Color.Black;
			this._labelOnOff.Location = new System.Drawing.Point(39, 5);
			this._labelOnOff.Name = "_labelOnOff";
			this._labelOnOff.Size = new System.Drawing.Size(64, 15);
			this._labelOnOff.TabIndex = 0;
			this._labelOnOff.TabStop = true;
			this._labelOnOff.Text = "Включить";
			this._labelOnOff.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._labelOnOff_LinkClicked);
			// 
			// GuiLinearTransformEditorForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(167, 101);
			this.CloseBtnVisible = true;
			this.ControlBox = false;
			this.Controls.Add(this._labelOnOff);
			this.Controls.Add(this._labelb);
			this.Controls.Add(this._labela);
			this.Controls.Add(this._textB);
			this.Controls.Add(this._textA);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GuiLinearTransformEditorForm";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Controls.SetChildIndex(this._textA, 0);
			this.Controls.SetChildIndex(this._textB, 0);
			this.Controls.SetChildIndex(this._labela, 0);
			this.Controls.SetChildIndex(this._labelb, 0);
			this.Controls.SetChildIndex(this._btnClose, 0);
			this.Controls.SetChildIndex(this._labelOnOff, 0);
			((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
