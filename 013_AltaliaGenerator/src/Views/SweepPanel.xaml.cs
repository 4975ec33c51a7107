/*
 * Connects a channel's sweep settings to four boxes: start frequency, stop frequency, step with an
 * auto flag, and interval. Each box gets its range and its current channel value before its
 * handler is attached, so this initial setup writes nothing back. After that, every edit goes
 * straight to the matching Channel property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Views
{
    /// <summary>
    /// SweepPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SweepPanel : UserControl
    {
        string _offText = Properties.Resources.SignalFrame_off;
        private Channel _channel;
        public SweepPanel(Channel channel)
        {
            this._channel = channel;
            InitializeComponent();
            // Start and stop both accept 0.1 to 25,000,000. Nothing here requires start to be
            // below stop.
            this.ValueUpDownFrequencyStart.Minimum = 0.1;
            this.ValueUpDownFrequencyStart.Maximum = 25000000;
            this.ValueUpDownFrequencyStart.Value = this._channel.SweepFrequencyStart;
            this.ValueUpDownFrequencyStart.ValueChanged += this.ValueUpDownFrequencyStart_ValueChanged;

            this.ValueUpDownFrequencyStop.Minimum = 0.1;
            this.ValueUpDownFrequencyStop.Maximum = 25000000;
            this.ValueUpDownFrequencyStop.Value = this._channel.SweepFrequencyStop;
            this.ValueUpDownFrequencyStop.ValueChanged += this.ValueUpDownFrequencyStop_ValueChanged;

            // The step box accepts 0.1 to 1,000,000 and carries the channel's SweepAutoStep flag.
            // That flag is reported through AutoChanged, separately from the step value.
            this.ValueUpDownFrequencyStep.Minimum = 0.1;
            this.ValueUpDownFrequencyStep.Maximum = 1000000;
            this.ValueUpDownFrequencyStep.Value = this._channel.SweepFrequencyStep;
            this.ValueUpDownFrequencyStep.AutoValue = this._channel.SweepAutoStep;
            this.ValueUpDownFrequencyStep.ValueChanged += this.ValueUpDownFrequencyStep_ValueChanged;
            this.ValueUpDownFrequencyStep.AutoChanged += this.ValueUpDownFrequencyStep_AutoChanged;
            // The interval box accepts 0.00005 to 500.
            this.ValueUpDownInterval.Minimum = 0.00005;
            this.ValueUpDownInterval.Maximum = 500;
            this.ValueUpDownInterval.Value = this._channel.SweepInterval;
            this.ValueUpDownInterval.ValueChanged += this.ValueUpDownInterval_ValueChanged;
        }

        private void ValueUpDownFrequencyStart_ValueChanged(object sender, EventArgs e)
        {
            this._channel.SweepFrequencyStart = this.ValueUpDownFrequencyStart.Value;
        }

        private void ValueUpDownFrequencyStop_ValueChanged(object sender, EventArgs e)
        {
            this._channel.SweepFrequencyStop = this.ValueUpDownFrequencyStop.Value;
        }

        private void ValueUpDownInterval_ValueChanged(object sender, EventArgs e)
        {
            this._channel.SweepInterval = this.ValueUpDownInterval.Value;
        }

        private void ValueUpDownFrequencyStep_ValueChanged(object sender, EventArgs e)
        {
            this._channel.SweepFrequencyStep = this.ValueUpDownFrequencyStep.Value;

        }

        /// <summary>
        /// Only the auto flag is sent here. The step value is sent by
        /// ValueUpDownFrequencyStep_ValueChanged.
        /// </summary>
        private void ValueUpDownFrequencyStep_AutoChanged(object sender, EventArgs e)
        {
            this._channel.SweepAutoStep = this.ValueUpDownFrequencyStep.AutoValue;
        }

        private void SetControlValue()
        {
        }


        /// <summary>
        /// Callers use this to refresh the panel; it delegates to SetControlValue.
        /// </summary>
        public void UpdateControl()
        {
            this.SetControlValue();
        }
        void UpdateControls()
        {
        }

        private void SimpleValueBox_OnValueChanged(object sender, EventArgs e)
        {
        }

        private void Selector_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
    }
}
