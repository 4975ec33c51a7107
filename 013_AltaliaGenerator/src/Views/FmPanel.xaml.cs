/*
 * Sets the FM frequency deviation of one channel through a spin box limited to 0.1 to 25,000,000
 * and starting at 1000. Each value change is written straight to the channel's FmDeviation.
 */
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;


namespace Altalia.Generator.Views
{
    /// <summary>
    ///     Логика взаимодействия для FmPanel.xaml
    /// </summary>
    public partial class FmPanel : UserControl
    {
        private readonly Channel _channel;
        private readonly string _offText = Properties.Resources.SignalFrame_off;

        public FmPanel(Channel channel)
        {
            _channel = channel;

            InitializeComponent();

            ValueUpDownFrequencyDeviation.Minimum = 0.1;
            ValueUpDownFrequencyDeviation.Maximum = 25000000.0;
            ValueUpDownFrequencyDeviation.Value = 1000;


            // The handler is attached after the initial value is set, so opening the panel does
            // not write 1000 to the channel. The first write happens on the first change.
            ValueUpDownFrequencyDeviation.ValueChanged += ValueUpDownFrequencyDeviation_ValueChanged;
        }

        private void ValueUpDownFrequencyDeviation_ValueChanged(object sender, System.EventArgs e)
        {
            _channel.FmDeviation = ValueUpDownFrequencyDeviation.Value;
        }

        private void ValueUpDownFrequencyStep_AutoChanged(object sender, System.EventArgs e)
        {
        }

        private void SetControlValue()
        {
        }

        public void UpdateControl()
        {
            SetControlValue();
        }

        private void UpdateControls()
        {
        }

        private void SimpleValueBox_OnValueChanged(object sender, System.EventArgs e)
        {
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
