/*
 * Reads one number from the text box. Each edit parses it into _timeShift, accepting a comma as
 * the decimal point, and turns OK on only when parsing succeeds; otherwise it sets NaN and colours
 * the box pink. OK sets DialogResult.OK and closes, and the closing handler cancels that close
 * while the value is NaN, so TimeShift is read after an OK result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Altalia.GraphComponent.Editor
{
    public partial class TimeShiftDialog : Form
    {
        /// <summary>
        /// Starts at 0 to match the box's initial "0", because that text is set before the change
        /// handler is attached.
        /// </summary>
        private double _timeShift;

        public TimeShiftDialog()
        {
            InitializeComponent();
        }

        public double TimeShift => _timeShift;

        private void OnTimeShiftTextChanged(object sender, EventArgs eventArgs)
        {
            if (double.TryParse(timeShift.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture,
                out _timeShift))
            {
                okButton.Enabled = true;
                timeShift.ResetBackColor();
            }
            else
            {
                okButton.Enabled = false;
                timeShift.BackColor = Color.LightPink;
                _timeShift = double.NaN;
            }
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            //unsuccessfull fill values
            if (double.IsNaN(_timeShift))
            {
                e.Cancel = true;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
