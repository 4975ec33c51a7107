/*
 * A modal dialog for picking a pen's colour, dash style and width, which shows a sample line with
 * the current choices. The style list is filled from the DashStyle enum and owner-drawn, so each
 * entry shows its own dash pattern. Clicking the colour panel opens a colour dialog beside it. A
 * change to the colour, width or style invalidates the sample box, whose Paint handler redraws the
 * line from the PenColor, PenWidth and PenStyle properties. The OK and Cancel buttons set
 * DialogResult, and callers read the three properties afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Windows.Forms;
using System.Security.Permissions;

using ValreNor;
using ValreNor.Controls;

namespace BrireDex.Theme.Controls
{
    public class PenDialog : System.Windows.Forms.Form
    {        
        /// <summary>
        /// Data source of the style combo box, so each item index here matches the combo box's item
        /// index used in DrawItem.
        /// </summary>
        private DashStyle[] _DashValues;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _BtnCancel;
        private System.Windows.Forms.Button _BtnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox _StyleComboBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown _WidthUpDown;
        private System.Windows.Forms.GroupBox _ExampleBox;
        private ColorPanel _ColorPanel;

        public PenDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Create array of DashStyle values.
            Array dashValues = Enum.GetValues(typeof(DashStyle));
            // One element shorter than the enum, so the last value GetValues returns (Custom, the
            // highest DashStyle value) is left out of the list.
            _DashValues = new DashStyle[ dashValues.Length - 1 ];

            for (int i = 0; i < _DashValues.Length; i++)
            {
                _DashValues[i] = (DashStyle)dashValues.GetValue(i);
            }

            // Стандартные линии
            _StyleComboBox.DataSource = _DashValues;
            // Set after DataSource is assigned, because SelectedItem can only match an item that
            // is already in the list.
            this.PenStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        }

        public Color PenColor
        {
            get { return _ColorPanel.Color; }
            set { _ColorPanel.Color = value; }
        }

        /// <summary>
        /// The width control's Minimum is 1 and its Maximum is 25, and NumericUpDown throws if the
        /// setter gets a value outside that range.
        /// </summary>
        public float PenWidth
        {
            get { return (float)_WidthUpDown.Value; }
            set { _WidthUpDown.Value = (decimal)value; }
        }

        public System.Drawing.Drawing2D.DashStyle PenStyle
        {
            get { return (DashStyle)_StyleComboBox.SelectedItem; }
            set { _StyleComboBox.SelectedItem = value; }
        }

        /// <summary>
        /// Draws one horizontal line across the box, 3 px in from each side and centred vertically.
        /// For example, Top 20 and Bottom 64 give y = 42.
        /// </summary>
        private void _ExampleBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            using (Pen pen = new Pen(this.PenColor, this.PenWidth))
            {
                pen.DashStyle = this.PenStyle;
                Rectangle rect = _ExampleBox.DisplayRectangle;
                rect.Inflate(-3, 0);
                float y = (rect.Top + rect.Bottom) * 0.5f;
                e.Graphics.DrawLine(pen, rect.Left, y, rect.Right, y);
            }
        }

        /// <summary>
        /// Opens the colour dialog docked to the colour panel's screen rectangle. It keeps the new
        /// colour and repaints the sample only when the user presses OK.
        /// </summary>
        private void _ColorPanel_OnColorSelected(object sender, EventArgs e)
        {
            using (SimpleColorDialog dlg = new SimpleColorDialog())
            {
                dlg.StartPosition = FormStartPosition.Manual;
                dlg.Location = WindowsLib.LocateDocking(this.RectangleToScreen(_ColorPanel.Bounds), 
                    dlg.Size, System.Windows.Forms.Orientation.Horizontal, EnumCorner.RightBottom);
                                               
                dlg.Color = this.PenColor;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.PenColor = dlg.Color;
                    _ExampleBox.Invalidate();
                }
            }
        }

        private void _WidthUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            _ExampleBox.Invalidate();
        }

        /// <summary>
        /// Each item gets a black 3 px line in its own dash style, drawn between the background and
        /// the focus rectangle so that highlighting stays visible.
        /// </summary>
        private void _StyleComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            e.DrawBackground();
            
            using (Pen pen = new Pen(Color.Black, 3))
            {
                pen.DashStyle = _DashValues[e.Index];
                Rectangle rect = e.Bounds;
                rect.Inflate(-3, 0);
                float y = (rect.Top + rect.Bottom) * 0.5f;
                e.Graphics.DrawLine(pen, rect.Left, y, rect.Right, y );
            }

            e.DrawFocusRectangle();
        }

        private void _StyleComboBox_SelectedValueChanged(object sender, System.EventArgs e)
        {
            _ExampleBox.Invalidate();
        }        

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this._BtnCancel = new System.Windows.Forms.Button();
            this._BtnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._StyleComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this._WidthUpDown = new System.Windows.Forms.NumericUpDown();
            this._ExampleBox = new System.Windows.Forms.GroupBox();
            _ColorPanel = new ValreNor.Controls.ColorPanel();
            ((System.ComponentModel.ISupportInitialize)(this._WidthUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _BtnCancel
            // 
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._BtnCancel.Location = new System.Drawing.Point(215, 93);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(71, 30);
            this._BtnCancel.TabIndex = 65;
            this._BtnCancel.Text = "Cancel";
            this._BtnCancel.UseVisualStyleBackColor = true;
            // 
            // _BtnOK
            // 
            this._BtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._BtnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._BtnOK.Location = new System.Drawing.Point(215, 57);
            this._BtnOK.Name = "_BtnOK";
            this._BtnOK.Size = new System.Drawing.Size(71, 30);
            this._BtnOK.TabIndex = 64;
            this._BtnOK.Text = "OK";
            this._BtnOK.UseVisualStyleBackColor = true;            
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 15);
            this.label1.TabIndex = 67;
            this.label1.Text = "Цвет:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(83, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 15);
            this.label2.TabIndex = 67;
            this.label2.Text = "Стиль:";
            // 
            // _StyleComboBox
            // 
            this._StyleComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this._StyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._StyleComboBox.FormattingEnabled = true;
            this._StyleComboBox.Location = new System.Drawing.Point(86, 28);
            this._StyleComboBox.Name = "_StyleComboBox";
            this._StyleComboBox.Size = new System.Drawing.Size(118, 22);
            this._StyleComboBox.TabIndex = 68;            
            this._StyleComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this._StyleComboBox_DrawItem);
            this._StyleComboBox.SelectedValueChanged += new System.EventHandler(this._StyleComboBox_SelectedValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(212, 11);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 15);
            this.label3.TabIndex = 67;
            this.label3.Text = "Толщина:";
            // 
            // _WidthUpDown
            // 
            this._WidthUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._WidthUpDown.Location = new System.Drawing.Point(215, 29);
            this._WidthUpDown.Maximum = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this._WidthUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._WidthUpDown.Name = "_WidthUpDown";
            this._WidthUpDown.Size = new System.Drawing.Size(71, 22);
            this._WidthUpDown.TabIndex = 69;
            this._WidthUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._WidthUpDown.ValueChanged += new System.EventHandler(this._WidthUpDown_ValueChanged);
            // 
            // _ExampleBox
            // 
            this._ExampleBox.Location = new System.Drawing.Point(15, 57);
            this._ExampleBox.Name = "_ExampleBox";
            this._ExampleBox.Size = new System.Drawing.Size(189, 68);
            this._ExampleBox.TabIndex = 70;
            this._ExampleBox.TabStop = false;
            this._ExampleBox.Text = "Образец";
            this._ExampleBox.Paint += new System.Windows.Forms.PaintEventHandler(this._ExampleBox_Paint);
            // 
            // _ColorPanel
            // 
            this._ColorPanel.BackColor = System.Drawing.Color.Purple;
            this._ColorPanel.Color = System.Drawing.Color.Purple;
            this._ColorPanel.DoRedrawOnColorChange = false;
            this._ColorPanel.Location = new System.Drawing.Point(15, 27);
            this._ColorPanel.Name = "_ColorPanel";
            this._ColorPanel.ProcessMouseEvents = true;
            this._ColorPanel.Size = new System.Drawing.Size(65, 24);
            this._ColorPanel.TabIndex = 71;
            this._ColorPanel.OnColorSelected += new System.EventHandler(_ColorPanel_OnColorSelected);
            // 
            // PenDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._BtnCancel;
            this.ClientSize = new System.Drawing.Size(295, 132);
            this.Controls.Add(_ColorPanel);
            this.Controls.Add(this._ExampleBox);
            this.Controls.Add(this._WidthUpDown);
            this.Controls.Add(this._StyleComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._BtnCancel);
            this.Controls.Add(this._BtnOK);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PenDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "PenDialog";
            ((System.ComponentModel.ISupportInitialize)(this._WidthUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
