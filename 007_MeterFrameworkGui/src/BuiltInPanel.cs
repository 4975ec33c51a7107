/*
 * A docking window whose persist string, the key the docking library writes into saved layouts,
 * can be set through DockID; with no ID set, the library's default string is used.
 */
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    public class BuiltInPanel : DockContent
    {
        private string _dockID;
        private System.ComponentModel.IContainer components;

        public BuiltInPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reading returns the effective persist string rather than the stored field, so an unset
        /// ID reads back as the base string.
        /// </summary>
        public string DockID
        {
            get
            {
                return GetPersistString();
            }
            set
            {
                _dockID = value;
            }
        }

        protected override string GetPersistString()
        {
            if (!string.IsNullOrEmpty(_dockID))
                return _dockID;
            return base.GetPersistString();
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
            // BuiltInPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(772, 571);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.HideOnClose = true;
            this.Name = "BuiltInPanel";
            this.ShowInTaskbar = false;
            this.Text = "BuiltInPanel";
            this.ResumeLayout(false);
        }
    }
}
