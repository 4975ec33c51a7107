/*
 * Shows a modeless progress window built in code and lets the caller's own loop keep it alive:
 * ShowDialog creates and shows the form, each Value or Message assignment updates it and pumps
 * pending window messages, and CloseDialog re-enables the owner and disposes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValreNor.Dialogs
{
    /// <summary>
    /// Окно хода длительной операции. ShowDialog returns at once: the caller works on, sets Value and
    /// Message as it goes (each change redraws the window and handles a click on Cancel, which sets
    /// IsCancelled), then calls CloseDialog. With IsModal the owner window is disabled meanwhile.
    /// </summary>
    public class ProgressDialog
    {
        private Form _form;
        private Label _labelCaption;
        private Label _labelMessage;
        private ProgressBar _progressBar;
        private Control _owner;
        private ulong _value;
        private string _message;

        public string Title { get; set; }
        public string Caption { get; set; }
        public string TimeRemaining { get; set; }
        public string CancelMessage { get; set; }
        public bool EstimatesTimeRemaining { get; set; }
        public bool HasMinimizeButton { get; set; }
        public bool IsModal { get; set; }
        public ulong TotalValue { get; set; }
        public bool IsCancelled { get; private set; }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                if (_form == null) return;
                _labelMessage.Text = value;
                // DoEvents is what repaints the label and runs a click on Cancel, since the
                // caller's busy loop otherwise keeps the message queue from being read.
                Application.DoEvents();
            }
        }

        public ulong Value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (_form == null) return;
                // The bar runs from 0 to 1000, so Value is scaled to tenths of a percent and
                // capped at TotalValue: 100 of 400 gives 250; a TotalValue of 0 shows 0.
                _progressBar.Value = TotalValue == 0 ? 0 : (int)(1000 * System.Math.Min(value, TotalValue) / TotalValue);
                Application.DoEvents();
            }
        }

        public void ShowDialog(IWin32Window owner)
        {
            // Reset on every showing, so a cancel from an earlier run does not carry over.
            IsCancelled = false;
            _form = new Form
            {
                Text = Title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = HasMinimizeButton,
                MaximizeBox = false,
                ControlBox = false,
                ShowInTaskbar = false,
                StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
                ClientSize = new Size(360, 110)
            };
            _labelCaption = new Label { Text = Caption, Bounds = new Rectangle(10, 10, 340, 18) };
            _progressBar = new ProgressBar { Maximum = 1000, Bounds = new Rectangle(10, 32, 340, 20) };
            _labelMessage = new Label { Text = _message, Bounds = new Rectangle(10, 56, 340, 18) };
            var buttonCancel = new Button { Text = CancelMessage, Bounds = new Rectangle(270, 78, 80, 25) };
            // The button has no DialogResult: a click only raises the flag, and the window stays
            // open until CloseDialog.
            buttonCancel.Click += (sender, e) => IsCancelled = true;
            _form.Controls.AddRange(new Control[] { _labelCaption, _progressBar, _labelMessage, buttonCancel });

            // Only a Control owner can be disabled; with any other IWin32Window, IsModal has no
            // effect.
            _owner = owner as Control;
            if (IsModal && _owner != null)
                _owner.Enabled = false;
            _form.Show(owner);
            Application.DoEvents();
        }

        public void CloseDialog()
        {
            // Returns at once when nothing is shown, so repeated calls do nothing; clearing _form
            // afterwards turns later Value and Message assignments into plain stores.
            if (_form == null) return;
            if (_owner != null)
                _owner.Enabled = true;
            _form.Close();
            _form.Dispose();
            _form = null;
        }
    }
}
