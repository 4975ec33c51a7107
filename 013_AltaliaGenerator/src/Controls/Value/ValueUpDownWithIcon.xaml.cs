/*
 * Composite control that puts an icon, a label and an auto checkbox beside a ValueBox and forwards
 * value, limits, units and step straight to that box. Checking the auto box disables the ValueBox
 * and raises AutoChanged; unchecking re-enables it and raises it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Altalia.Generator.Controls.Value
{
    /// <summary>
    /// Логика взаимодействия для ValueUpDownWithIcon.xaml
    /// </summary>
    public partial class ValueUpDownWithIcon
    {
        public ValueUpDownWithIcon()
        {
            InitializeComponent();
            // Handlers are attached after InitializeComponent, so the enabled state is synced here
            // by hand for whatever check state the markup set.
            ValueBox.IsEnabled = !AutoValue;
            CheckAuto.Checked += CheckAuto_Checked;
            CheckAuto.Unchecked += CheckAuto_Checked;
        }

        public string Text
        {
            get => TextBlock.Text;
            set
            {
                TextBlock.Text = value;
                // The same text also becomes the ValueBox tooltip.
                ValueBox.Text = value;
            }
        }

        public bool HasPrefix
        {
            get => ValueBox.HasPrefix;
            set => ValueBox.HasPrefix = value;
        }
        public ImageSource ImageSource
        {
            get => Image.Source;
            set => Image.Source = value;
        }

        public double Value
        {
            get => ValueBox.Value;
            set => ValueBox.Value = value;
        }

        public double Minimum
        {
            get => ValueBox.Minimum;
            set => ValueBox.Minimum = value;
        }

        public double Maximum
        {
            get => ValueBox.Maximum;
            set => ValueBox.Maximum = value;
        }

        public bool CheckMinimum
        {
            get => ValueBox.CheckMinimum;
            set => ValueBox.CheckMinimum = value;
        }

        public bool CheckMaximum
        {
            get => ValueBox.CheckMaximum;
            set => ValueBox.CheckMaximum = value;
        }

        public string ValueUnits
        {
            get => ValueBox.ValueUnits;
            set => ValueBox.ValueUnits = value;
        }

        public double Increment
        {
            get => ValueBox.Increment;
            set => ValueBox.Increment = value;
        }

        /// <summary>
        /// Subscriptions go straight to the inner ValueBox, so handlers receive that box, not this
        /// control, as sender.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add => ValueBox.ValueChanged += value;
            remove => ValueBox.ValueChanged -= value;
        }

        public bool AutoValue
        {
            // An indeterminate (null) check state counts as not auto.
            get => CheckAuto.IsChecked ?? false;
            set => CheckAuto.IsChecked = value;
        }

        public bool AutoVisible
        {
            get => CheckAuto.IsVisible;
            // False collapses the checkbox so it takes no layout space; the getter reads
            // IsVisible, which also needs a visible parent, so it can read false after being set
            // true.
            set => CheckAuto.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public event EventHandler AutoChanged;

        private void CheckAuto_Checked(object sender, RoutedEventArgs e)
        {
            ValueBox.IsEnabled = !AutoValue;
            AutoChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
