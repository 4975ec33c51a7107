/*
 * Extends the numeric field with a unit suffix, optional SI prefixes and a context menu holding a
 * second numeric field for the step size. Changes in that inner field flow back through
 * IncrementBoxOnValueChanged into Increment.
 */
using System;
using System.Windows.Controls;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Controls.Value
{
    public class ValueBox : SimpleValueBox
    {
        private bool _hasPrefix;
        private readonly SimpleValueBox _incrementBox = new SimpleValueBox();
        private string _label = string.Empty;
        private string _suffix = string.Empty;

        public ValueBox()
        {
            SetupFormatProvider();

            _incrementBox.Width = 120;
            _incrementBox.CheckMinimum = true;
            _incrementBox.CheckMaximum = true;
            // Step sizes are clamped to the range 4E-9 through 1E7.
            _incrementBox.Minimum = 4E-9;
            _incrementBox.Maximum = 1E7;

            _incrementBox.ValueChanged += IncrementBoxOnValueChanged;

            TextBox.ContextMenu = new ContextMenu();
            TextBox.ContextMenu.Items.Add(new MenuItem { Header = new TextBlock { Text = Altalia.Generator.Properties.Resources.ValueBox_Increment } });
            TextBox.ContextMenu.Items.Add(new MenuItem { Header = _incrementBox });
            TextBox.ContextMenuOpening += (sender, args) =>
                                          {
                                              // Sets the inner field's own step one decade below
                                              // the current step's magnitude: Increment 0.5 gives
                                              // 10^(-1-1) = 0.01, Increment 250 gives 10.
                                              _incrementBox.Increment = Math.Pow(10, Math.Floor(Math.Log10(Increment)) - 1);
                                              // A step outside the clamp range is clamped here,
                                              // and the resulting change event writes the clamped
                                              // value back into Increment.
                                              _incrementBox.Value = Increment;
                                          };
        }

        public bool HasPrefix
        {
            get => _hasPrefix;
            set
            {
                _hasPrefix = value;
                SetupFormatProvider();
            }
        }

        public string Text
        {
            get => _label;
            set
            {
                _label = value;
                // An empty label clears the tooltip instead of showing an empty one.
                ToolTip = string.Empty.Equals(_label) ? null : _label;
            }
        }

        public string ValueUnits
        {
            get => _suffix;
            set
            {
                _suffix = value;
                SetupFormatProvider();
            }
        }

        private void SetupFormatProvider()
        {
            FormatProvider = _hasPrefix ? new ValueWithSiSuffixFormatProvider(_suffix) : new ValueWithSuffixFormatProvider(_suffix);
            // The inner field shares this provider, so steps show in the same units and prefixes.
            _incrementBox.FormatProvider = FormatProvider;
        }

        private void IncrementBoxOnValueChanged(object sender, EventArgs eventArgs)
        {
            Increment = _incrementBox.Value;
        }
    }
}
