/*
 * Lets the user route a generator's clock output to one of its channels or switch it off, and set
 * the clock length where the channel supports it. The selector holds the off text first, then
 * every channel of the generator. SetControlValue copies channel state into the controls while
 * both handlers are detached, so these writes do not reach the device. User edits go through the
 * two handlers, which write to the selected channel and then ask the generator to refresh its
 * clock output control.
 */
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;


namespace Altalia.Generator.Views
{
    /// <summary>
    ///     Логика взаимодействия для ClockOutput.xaml
    /// </summary>
    public partial class ClockOutput : UserControl
    {
        private readonly Device.Generator _generator;
        private readonly string _offText = Properties.Resources.SignalFrame_off;

        public ClockOutput(Device.Generator generator)
        {
            this.InitializeComponent();
            ChannelSelector.Items.Add(_offText);
            this._generator = generator;
            if (generator != null)
            {
                foreach (Channel channel in generator.Channels)
                {
                    ChannelSelector.Items.Add(channel);
                }
            }

            LengthValue.ValueChanged += SimpleValueBox_OnValueChanged;
            ChannelSelector.SelectionChanged += Selector_OnSelectionChanged;
        }

        private void SetControlValue()
        {
            object selectedItem = null;

            // These defaults apply when no channel has clock out enabled: a range of 0 to 0, a
            // value of 0 and a disabled length box.
            double clockLength = 0;
            bool isClockLengthUsed = false;
            double clockMinLength = 0;
            double clockMaxLength = 0;
            // The off entry comes first and sets selectedItem, so it stays selected unless a later
            // channel reports clock out enabled. If several channels do, the last one wins.
            foreach (object item in ChannelSelector.Items)
            {
                if (item is Channel channel)
                {
                    if (channel.GetClockOutEnable())
                    {
                        selectedItem = item;
                        clockLength = channel.ClockLength;
                        isClockLengthUsed = channel.ChannlInfo.IsLengthClockOutSupport;
                        clockMinLength = channel.ChannlInfo.MinLengthClock;
                        clockMaxLength = channel.ChannlInfo.MaxLengthClock;
                    }
                }
                else
                {
                    selectedItem = item;
                }
            }

            LengthValue.ValueChanged -= SimpleValueBox_OnValueChanged;
            ChannelSelector.SelectionChanged -= Selector_OnSelectionChanged;
            LengthValue.Minimum = clockMinLength;
            LengthValue.Maximum = clockMaxLength;
            LengthValue.Value = clockLength;
            LengthValue.IsEnabled = isClockLengthUsed;
            ChannelSelector.SelectedItem = selectedItem;
            // ValueChanged is reattached only when the length is supported, so the box forwards
            // nothing for channels without that feature.
            if (isClockLengthUsed)
                LengthValue.ValueChanged += SimpleValueBox_OnValueChanged;

            ChannelSelector.SelectionChanged += Selector_OnSelectionChanged;
        }

        public void UpdateControl()
        {
            SetControlValue();
        }

        private void UpdateControls()
        {
            _generator?.UpdateClockOutputControl();
        }

        private void SimpleValueBox_OnValueChanged(object sender, System.EventArgs e)
        {
            if(ChannelSelector.SelectedItem is Channel selectedItem) 
                selectedItem.SetClockOutLength(LengthValue.Value);
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChannelSelector.SelectedItem is Channel selectedItem)
            {
                // The generator's clock out is disabled before the new channel is enabled, so a
                // switch starts from a cleared state. Choosing the off entry only disables.
                _generator?.DisableClockOut();
                selectedItem.SetClockOutEnable(true);
            }
            else
            {
                _generator?.DisableClockOut();
            }
            UpdateControls();
        }
    }
}
