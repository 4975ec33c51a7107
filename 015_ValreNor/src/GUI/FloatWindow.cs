/*
 * Builds a small half-transparent tool window, owned by the form passed in, that hosts a control
 * outside its usual parent. StartPosition is Manual, so the caller must set Location itself.
 */
using System.Windows.Forms;

namespace ValreNor.GUI
{
    public class FloatWindow : Form
    {
        public FloatWindow(Form owner)
        {
            InitializeComponent();
            this.Owner = owner;
        }

        /// <summary>
        /// WinForms reads this when the native handle is created, so these bits are applied on top
        /// of whatever FormBorderStyle the caller picked.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams result = base.CreateParams;
                result.Style &= ~0x00400000; // Turn off WS_DLGFRAME style
                result.ExStyle |= 0x00000080;  // Turn on WS_EX_TOOLWINDOW to hide from taskbar
                return result;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FloatWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(293, 52);
            this.ControlBox = false;
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FloatWindow";
            this.Opacity = 0.5D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FloatWindow";
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
    }
}
