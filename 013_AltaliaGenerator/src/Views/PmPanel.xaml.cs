/*
 * Builds a user control for a Channel whose phase deviation box is limited to 0 to 360 and starts
 * at 360, and exposes UpdateControl for callers that want the view refreshed from outside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Views
{
    /// <summary>
    /// PmPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PmPanel : UserControl
    {
        string _offText = Properties.Resources.SignalFrame_off;
        private Channel _channel;
        public PmPanel(Channel channel)
        {
            this._channel = channel;
            InitializeComponent();
  
            // Range and starting value are set before the ValueChanged handler is attached, so the
            // initial 360 is not reported as a user edit through
            // ValueUpDownPhaseDeviation_ValueChanged.
            this.ValueUpDownPhaseDeviation.Minimum = 0;
            this.ValueUpDownPhaseDeviation.Maximum = 360;
            this.ValueUpDownPhaseDeviation.Value = 360;
            this.ValueUpDownPhaseDeviation.ValueChanged += this.ValueUpDownPhaseDeviation_ValueChanged;
        }

        private void ValueUpDownPhaseDeviation_ValueChanged(object sender, EventArgs e)
        {
            
        }

        private void ValueUpDownFrequencyStep_AutoChanged(object sender, EventArgs e)
        {
           
        }

        private void SetControlValue()
        {
            
        }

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
