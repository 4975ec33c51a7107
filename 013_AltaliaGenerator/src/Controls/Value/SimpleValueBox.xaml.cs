/*
 * Numeric up/down field: a text box with buttons, wheel and key handling that holds one double
 * between a minimum and a maximum. Typed text is committed only when Value is read, Enter is
 * pressed or focus is lost, by parsing it through the format provider and passing it to the Value
 * setter. The setter either clamps out-of-range values or, with clamping off, keeps them and
 * paints the text red. The text is rewritten and ValueChanged raised only when the stored value
 * actually changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Altalia.Generator.Controls.Value
{
    public partial class SimpleValueBox : StackPanel
    {
        private readonly SolidColorBrush _markedBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0));

        private bool _checkMaximum;
        private bool _checkMinimum;
        private IValueFormatProvider _formatProvider = new DecimalValueFormatProvider("G5");
        private double _increment = 1;
        private double _maximum = 100;
        private double _minimum;
        private double _value;

        public SimpleValueBox()
        {
            InitializeComponent();
        }

        public IValueFormatProvider FormatProvider
        {
            get { return _formatProvider; }
            set
            {
                _formatProvider = value;
                UpdateText();
            }
        }

        public double Value
        {
            get
            {
                // Reading Value first commits any typed text, so a getter call can change the
                // value and raise ValueChanged.
                ValidateText();
                return _value;
            }
            set
            {
                var marked = false;

                // Maximum is checked before Minimum; with limits 0 to 100 and CheckMaximum on, 150
                // becomes 100, while with it off 150 is kept and marked.
                if (value > Maximum)
                {
                    if (CheckMaximum)
                    {
                        value = _maximum;
                    }
                    else
                    {
                        marked = true;
                    }
                }
                if (value < Minimum)
                {
                    if (CheckMinimum)
                    {
                        value = _minimum;
                    }
                    else
                    {
                        marked = true;
                    }
                }

                // The colour is set on every assignment, so a later in-range value clears the red
                // mark.
                TextBox.Foreground = marked ? _markedBrush : SystemColors.ControlTextBrush;

                // An equal value brings no text update and no event, which is why Enter calls
                // UpdateText separately.
                if (Math.Abs(_value - value) > double.Epsilon)
                {
                    _value = value;
                    UpdateText();
                    OnValueChanged(EventArgs.Empty);
                }
            }
        }

        public bool CheckMinimum
        {
            get => _checkMinimum;
            set
            {
                _checkMinimum = value;
                if (_checkMinimum)
                {
                    // Reassigning the current value applies the limits as soon as clamping is
                    // switched on.
                    Value = Value;
                }
            }
        }

        public bool CheckMaximum
        {
            get => _checkMaximum;
            set
            {
                _checkMaximum = value;
                if (_checkMaximum)
                {
                    Value = Value;
                }
            }
        }

        public double Minimum
        {
            get => _minimum;
            set
            {
                _minimum = value;
                // Keeps Minimum not above Maximum: setting Minimum to 150 while Maximum is 100
                // raises Maximum to 150.
                if (_maximum < _minimum)
                {
                    _maximum = _minimum;
                }
                Value = Value;
            }
        }

        public double Maximum
        {
            get => _maximum;
            set
            {
                _maximum = value;
                if (_minimum > _maximum)
                {
                    _minimum = _maximum;
                }
                Value = Value;
            }
        }

        public double Increment
        {
            get => _increment;
            set => _increment = value;
        }

        public event EventHandler ValueChanged;

        private void UpdateText()
        {
            TextBox.Text = _formatProvider.ValueToString(_value);
        }

        private void ValidateText()
        {
            try
            {
                // A FormatException keeps the previous value; on Enter the following UpdateText
                // then restores its text.
                Value = _formatProvider.ValueFromString(TextBox.Text);
            }
            catch (FormatException)
            {
            }
        }

        private void OnValueChanged(EventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }

        private void ButtonUp_OnClick(object sender, RoutedEventArgs e)
        {
            Value += Increment;
        }

        private void ButtonDown_OnClick(object sender, RoutedEventArgs e)
        {
            Value -= Increment;
        }

        private void TextBox_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled) return;
            e.Handled = true;

            // Integer division by the standard 120-unit notch: 240 gives two steps, -120 one step
            // down, and a delta under 120 in size gives none.
            var dDelta = e.Delta / 120;
            Value += Increment * dDelta;
        }

        private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled) return;

            switch (e.Key)
            {
                case Key.Enter:
                    ValidateText();
                    UpdateText();
                    break;
                case Key.Up:
                    Value += Increment;
                    break;
                case Key.Down:
                    Value -= Increment;
                    break;
                case Key.PageUp:
                    Value += Increment * 10;
                    break;
                case Key.PageDown:
                    Value -= Increment * 10;
                    break;
                // Other keys stay unhandled so ordinary typing reaches the text box.
                default:
                    return;
            }
            e.Handled = true;
        }

        private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            ValidateText();
        }
    }
}
