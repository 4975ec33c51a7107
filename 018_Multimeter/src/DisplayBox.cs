using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Multimeter
{
    /// <summary>
    /// Display of one multimeter input: a caption strip (the grip a Floaty drags), the reading with
    /// its units, and the range labels. Clicking a range label selects that range.
    /// </summary>
    public partial class DisplayBox : UserControl
    {
        /// <summary>
        /// Arguments of <see cref="OnNeedNewRange"/>: the range index the box switched to.
        /// </summary>
        public class NeedNewRangeEventArgs : EventArgs
        {
            public NeedNewRangeEventArgs(int range)
            {
                Range = range;
            }

            public int Range { get; private set; }
        }

        #region Fields

        private const int MaxRangeCount = 2;

        private double _value = double.NaN;
        // The zero is kept per range, since the reading of each range has its own scale.
        private readonly double[] _zero = new double[MaxRangeCount];
        private int _digitCount = 5;
        private int _rangeCount = 1;
        private int _activeRange;
        private bool _active;
        private Color _borderColor = Color.Gray;

        #endregion

        public DisplayBox()
        {
            InitializeComponent();
            _labelRange0.Click += LabelRange_Click;
            _labelRange1.Click += LabelRange_Click;
            UpdateRanges();
            UpdateValue();
        }

        /// <summary>
        /// Raised when the active range changes, by a click on a range label or by setting
        /// <see cref="ActiveRange"/>.
        /// </summary>
        public event EventHandler<NeedNewRangeEventArgs> OnNeedNewRange;

        #region Properties

        /// <summary>
        /// The control a Floaty moves between the docking container and its floating window.
        /// </summary>
        [Browsable(false)]
        public Control Control => this;

        /// <summary>
        /// The caption strip: dragging it floats the box.
        /// </summary>
        [Browsable(false)]
        public Control Grip => _grip;

        public string Caption
        {
            get { return _grip.Text; }
            set { _grip.Text = value; }
        }

        public string Units
        {
            get { return _labelUnits.Text; }
            set { _labelUnits.Text = value; }
        }

        /// <summary>
        /// The reading before the zero is taken off. NaN shows as undefined, an infinity as
        /// overflow.
        /// </summary>
        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                UpdateValue();
            }
        }

        /// <summary>
        /// Number of digits shown; the decimal point moves with the magnitude of the reading.
        /// </summary>
        public int DigitCount
        {
            get { return _digitCount; }
            set
            {
                _digitCount = value;
                UpdateValue();
            }
        }

        public string Range0
        {
            get { return _labelRange0.Text; }
            set { _labelRange0.Text = value; }
        }

        public string Range1
        {
            get { return _labelRange1.Text; }
            set { _labelRange1.Text = value; }
        }

        /// <summary>
        /// Number of ranges (1 or 2); with one range the range label is not selectable.
        /// </summary>
        public int RangeCount
        {
            get { return _rangeCount; }
            set
            {
                _rangeCount = Math.Max(1, Math.Min(MaxRangeCount, value));
                UpdateRanges();
            }
        }

        /// <summary>
        /// Index of the range in use. A change raises <see cref="OnNeedNewRange"/>.
        /// </summary>
        public int ActiveRange
        {
            get { return _activeRange; }
            set
            {
                if (value < 0 || value >= MaxRangeCount || value == _activeRange)
                    return;
                _activeRange = value;
                UpdateRanges();
                UpdateValue();
                OnNeedNewRange?.Invoke(this, new NeedNewRangeEventArgs(value));
            }
        }

        /// <summary>
        /// An active box draws its border and caption in the highlight colour.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                UpdateColors();
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                UpdateColors();
            }
        }

        #endregion

        /// <summary>
        /// Takes the current reading as the zero of the active range; later readings are shown
        /// relative to it. An undefined or overflowed reading sets no zero.
        /// </summary>
        public void SetZero()
        {
            if (double.IsNaN(_value) || double.IsInfinity(_value))
                return;
            _zero[_activeRange] = _value;
            UpdateValue();
        }

        /// <summary>
        /// The text of a reading: NaN as dashes, infinities as overflow, else the number with
        /// <paramref name="digits"/> digits in all, e.g. 12.3456 with 5 digits gives "12.346".
        /// </summary>
        private static string FormatValue(double value, int digits)
        {
            if (double.IsNaN(value))
                return new string('-', Math.Max(1, digits));
            if (double.IsPositiveInfinity(value))
                return "+OVER";
            if (double.IsNegativeInfinity(value))
                return "-OVER";

            int intDigits = 1;
            double abs = Math.Abs(value);
            if (abs >= 1)
                intDigits = (int)Math.Floor(Math.Log10(abs)) + 1;
            int decimals = Math.Max(0, Math.Min(15, digits - intDigits));
            // Rounding can carry into one more integer digit (9.9996 -> 10.000): one decimal less.
            if (decimals > 0 && Math.Abs(Math.Round(value, decimals)) >= Math.Pow(10, intDigits))
                decimals--;
            return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        #region Drawing

        private void UpdateValue()
        {
            double shown = _value;
            if (!double.IsNaN(shown) && !double.IsInfinity(shown))
                shown -= _zero[_activeRange];
            _labelValue.Text = FormatValue(shown, _digitCount);
        }

        private void UpdateRanges()
        {
            _labelRange1.Visible = _rangeCount > 1;
            _labelRange0.Cursor = _rangeCount > 1 ? Cursors.Hand : Cursors.Default;
            SetRangeLook(_labelRange0, _activeRange == 0);
            SetRangeLook(_labelRange1, _activeRange == 1);
        }

        private void SetRangeLook(Label label, bool active)
        {
            label.Font = new Font(_rangePanel.Font, active ? FontStyle.Bold : FontStyle.Regular);
            label.ForeColor = active ? SystemColors.ControlText : SystemColors.GrayText;
        }

        private void UpdateColors()
        {
            _grip.BackColor = _active ? SystemColors.Highlight : _borderColor;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The border fills the padding.
            using (var pen = new Pen(_active ? SystemColors.Highlight : _borderColor))
            {
                for (int i = 0; i < Padding.Left; i++)
                    e.Graphics.DrawRectangle(pen, i, i, Width - 1 - 2 * i, Height - 1 - 2 * i);
            }
        }

        #endregion

        private void LabelRange_Click(object sender, EventArgs e)
        {
            if (_rangeCount < 2)
                return;
            ActiveRange = sender == _labelRange1 ? 1 : 0;
        }
    }
}
