/*
 * Edits a channel's peak-to-peak amplitude, offset, frequency or period and signal type, writing
 * each edit to the Channel and refreshing the boxes when the channel reports calibration or signal
 * changes. SettingControl runs once: it disables boxes for features the channel info does not
 * support and wires handlers for the rest. It also builds the signal-type list by reflecting over
 * the assembly of ISignalProviderControl. UpdateValues recomputes ranges from channel info and
 * calibration, detaching handlers while it writes so the refresh is not sent back to the channel.
 * Choosing a type swaps that provider's control into StackPanel and applies its provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Common;
using Altalia.Generator.Configuration;
using Altalia.Generator.Device;
using Altalia.Generator.Views.SignalProviders;
using Altalia.Signals;

namespace Altalia.Generator.Views
{
    /// <summary>
    /// Interaction logic for SignalConfigPanel.xaml
    /// </summary>
    public partial class SignalConfigPanel : UserControl, IConfigurable
    {
        private readonly Channel _channel;
        /// <summary>
        /// Signal-type panels sorted by display name, or null when the channel does not support
        /// type selection. Enumerating again sorts again but yields the same panel instances, so
        /// the reference comparison in ComboBoxSignalType_OnSelectionChanged still matches.
        /// </summary>
        private IOrderedEnumerable<KeyValuePair<string, ISignalProviderControl>> _panels;
        /// <summary>
        /// Set while one of the frequency or period handlers writes the other box, so the second
        /// handler returns at once instead of bouncing back.
        /// </summary>
        private bool _freqUpdate;

        /// <summary>
        /// The defaults of 2.0 and 1000 are assigned after UpdateValues has reattached the
        /// handlers, so for supported features they also reach the channel. For example, 1000 sets
        /// the period box to 0.001 and Frequency to 1000.
        /// </summary>
        public SignalConfigPanel(Channel channel)
        {
            _channel = channel;
            InitializeComponent();
            SettingControl();
            UpdateValues();
            ValueUpDownPeakToPeak.Value = 2.0;
            ValueUpDownFrequency.Value = 1000;
            channel.Calibration.CalibrationChanged += (sender, args) => this.UpdateValues();
            channel.SignalChanged += (sender, args) => this.UpdateValues();
            channel.DdsModeChanged += (sender, args) => this.UpdateContolEnable();
        }

        /// <summary>
        /// Frequency and period stay editable unless the channel's DDS mode is DDSAlwaysOn.
        /// </summary>
        private void UpdateContolEnable()
        {
            bool enable = _channel.DdsMode != GeneratorsLibrary.Interop.ChannelDDSMode.DDSAlwaysOn;
            this.ValueUpDownFrequency.IsEnabled = enable;
            this.ValueUpDownPeriod.IsEnabled = enable;
        }

        private void SettingControl()
        {
            // Each unsupported feature gets a disabled box and no handler, so its value is never
            // written to the channel from here.
            if (!_channel.ChannlInfo.IsAmplitudeSupport)
            {
                ValueUpDownPeakToPeak.IsEnabled = false;
            }
            else
            {
                ValueUpDownPeakToPeak.ValueChanged += ValueUpDownPeakToPeak_OnValueChanged;
            }

            if (!_channel.ChannlInfo.IsFrequencySupport) 
            {
                ValueUpDownPeriod.IsEnabled = false;
                ValueUpDownFrequency.IsEnabled = false;
            }
            else
            {
                ValueUpDownPeriod.ValueChanged += ValueUpDownPeriod_OnValueChanged;
                ValueUpDownFrequency.ValueChanged += ValueUpDownFrequency_OnValueChanged;
            }

            if (!_channel.ChannlInfo.IsOffsetSupport)
            {
                ValueUpDownOffset.IsEnabled = false;
            }
            else
            {
                ValueUpDownOffset.ValueChanged += ValueUpDownOffset_OnValueChanged;
            }

            if (!_channel.ChannlInfo.IsTypeSignalSupport) 
            {
                ComboBoxSignalType.IsEnabled = false;
            }
            else
            {
                ComboBoxSignalType.SelectionChanged += ComboBoxSignalType_OnSelectionChanged;
                var dictionary = new List<KeyValuePair<string, ISignalProviderControl>>();
                var interfaceToCheck = typeof(ISignalProviderControl);
                // Only the assembly that defines ISignalProviderControl is searched, and the
                // interface type itself is excluded.
                Assembly a = Assembly.GetAssembly(interfaceToCheck);
                foreach(var type in a.GetTypes())
                {
                    if (interfaceToCheck.IsAssignableFrom(type) && interfaceToCheck != type)
                    {
                        try
                        {
                            // On Windows with a major version below 6, NoiseProviderPanel is left
                            // out.
                            if (Environment.OSVersion.Version.Major < 6 && type.Name == "NoiseProviderPanel")
                            {
                                continue;
                            }

                            // Types without a public parameterless constructor are skipped. A
                            // panel is kept only if the channel enables its provider's type. Any
                            // exception from construction or provider lookup is logged, and that
                            // type is left out.
                            ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                            if (ci == null) continue;
                            ISignalProviderControl panel = (ISignalProviderControl)ci.Invoke(null);
                            if(!_channel.IsEnableSignal(panel.GetSignalProvider().GetType()))
                                continue;
                            // The display name comes from the resource named "SignalProviders_"
                            // plus the type name.
                            dictionary.Add(new KeyValuePair<string, ISignalProviderControl>(Properties.Resources.ResourceManager.GetString("SignalProviders_" + type.Name), panel));
                            panel.ValueChanged += SignalPanel_ValueChanged;
                        }
                        catch (Exception ex)
                        {
                            ApplicationLog.Error("Signal panel initialization failed", ex);
                        }
                    }
                }

                _panels = dictionary.OrderBy(pair => pair.Key);
                ComboBoxSignalType.DataContext = this;
                ComboBoxSignalType.ItemsSource = _panels;
                ComboBoxSignalType.SelectedValuePath = "Value";
                ComboBoxSignalType.DisplayMemberPath = "Key";
                // Selecting index 0 fires ComboBoxSignalType_OnSelectionChanged, which was
                // attached above, so the first panel's control is shown and its provider applied.
                ComboBoxSignalType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// SelectedValuePath is "Value", so this is the panel part of the selected pair rather than
        /// the pair itself.
        /// </summary>
        private ISignalProviderControl SelectedPanel => (ISignalProviderControl)ComboBoxSignalType.SelectedValue;

        #region IConfigurable Members

        /// <summary>
        /// Each panel reads a sub-bundle keyed by its full type name. The stored SignalType
        /// defaults to the current selection, so a missing key, or a type no longer in the list,
        /// leaves the selection unchanged.
        /// </summary>
        public void LoadSettings(Bundle bundle)
        {
            if (_panels == null || !_panels.Any())
                return;
            foreach (var panel in _panels)
            {
                panel.Value.LoadSettings(bundle.GetBundle(panel.Value.GetType().ToString()));
            }
            var type = bundle.GetValue("SignalType", SelectedPanel.GetType().ToString());
            foreach (var panel in _panels)
            {
                if (panel.Value.GetType().ToString() == type)
                {
                    ComboBoxSignalType.SelectedItem = panel;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors LoadSettings with the same keys. It writes nothing when there are no panels.
        /// </summary>
        public void SaveSettings(Bundle bundle)
        {
            if (_panels != null && _panels.Any())
            {
                foreach (var panel in _panels)
                {
                    panel.Value.SaveSettings(bundle.GetBundle(panel.Value.GetType().ToString()));
                }
                bundle.SetValue("SignalType", SelectedPanel.GetType().ToString());
            }
        }

        #endregion

        #region events
        void ValueUpDownPeakToPeak_OnValueChanged(object sender, EventArgs e)
        {
            this._channel.Amplitude = this.ValueUpDownPeakToPeak.Value;
        }

        void ValueUpDownOffset_OnValueChanged(object sender, EventArgs e)
        {
            this._channel.Offset = this.ValueUpDownOffset.Value;
        }

        void ValueUpDownFrequency_OnValueChanged(object sender, EventArgs e)
        {
            if (!_freqUpdate)
            {
                _freqUpdate = true;
                // Example: frequency 1000 gives period 1/1000 = 0.001. The channel then gets the
                // frequency box's value.
                this.ValueUpDownPeriod.Value = 1/this.ValueUpDownFrequency.Value;
                this._channel.Frequency = this.ValueUpDownFrequency.Value;
                _freqUpdate = false;
            }
        }

        void ValueUpDownPeriod_OnValueChanged(object sender, EventArgs e)
        {
            if (!_freqUpdate)
            {
                _freqUpdate = true;
                // Example: period 0.002 gives frequency 500, which is read back from the box and
                // sent to the channel.
                this.ValueUpDownFrequency.Value = 1/this.ValueUpDownPeriod.Value;
                this._channel.Frequency = this.ValueUpDownFrequency.Value;
                _freqUpdate = false;
            }
        }

        void SignalPanel_ValueChanged(object sender, EventArgs e)
        {
            UpdateSignal();
        }
        #endregion

        /// <summary>
        /// MinFreq is raised to at least 0.001 so the period maximum, 1/minimum, stays finite:
        /// MinFreq 0 gives a maximum period of 1000. Handlers are reattached only for supported
        /// features, matching SettingControl.
        /// </summary>
        void UpdateValues()
        {
            double minFreq = _channel.ChannlInfo.MinFreq;
            if (minFreq < 0.001)
                minFreq = 0.001;
            this.ValueUpDownFrequency.ValueChanged -= ValueUpDownFrequency_OnValueChanged;
            this.ValueUpDownPeriod.ValueChanged -= ValueUpDownPeriod_OnValueChanged;
            this.ValueUpDownFrequency.Minimum = minFreq;
            this.ValueUpDownFrequency.Maximum = _channel.ChannlInfo.MaxFreq;
            this.ValueUpDownFrequency.Value = _channel.Frequency;
            // The period range is the inverse of the frequency range: the largest frequency gives
            // the smallest period. For example, a maximum of 25,000,000 gives a minimum period of
            // 0.00000004.
            this.ValueUpDownPeriod.Minimum = 1/this.ValueUpDownFrequency.Maximum;
            this.ValueUpDownPeriod.Maximum = 1/this.ValueUpDownFrequency.Minimum;
            this.ValueUpDownPeriod.Value = 1 / this.ValueUpDownFrequency.Value;
            if (_channel.ChannlInfo.IsFrequencySupport)
            {
                this.ValueUpDownPeriod.ValueChanged += ValueUpDownPeriod_OnValueChanged;
                this.ValueUpDownFrequency.ValueChanged += ValueUpDownFrequency_OnValueChanged;
            }

            var cal = _channel.Calibration.CalibrationData;
            this.ValueUpDownOffset.ValueChanged -= ValueUpDownOffset_OnValueChanged;
            // The offset range is the overlap of the calibration voltage limits and the channel's
            // offset limits.
            this.ValueUpDownOffset.Minimum = Math.Max(cal.minV, _channel.ChannlInfo.MinOffset);
            this.ValueUpDownOffset.Maximum = Math.Min(cal.maxV, _channel.ChannlInfo.MaxOffset);
            this.ValueUpDownOffset.Value = _channel.Offset;
            if (_channel.ChannlInfo.IsOffsetSupport)
                this.ValueUpDownOffset.ValueChanged += ValueUpDownOffset_OnValueChanged;

            this.ValueUpDownPeakToPeak.ValueChanged -= ValueUpDownPeakToPeak_OnValueChanged;
            // The peak-to-peak limits are gain times the amplitude span. For example, MinAmplitude
            // -5, MaxAmplitude 5 and MaxGain 1 give a maximum of 1 × 10 = 10.
            this.ValueUpDownPeakToPeak.Maximum = _channel.ChannlInfo.MaxGain * (_channel.ChannlInfo.MaxAmplitude - _channel.ChannlInfo.MinAmplitude);
            this.ValueUpDownPeakToPeak.Minimum = _channel.ChannlInfo.MinGain * (_channel.ChannlInfo.MaxAmplitude - _channel.ChannlInfo.MinAmplitude);
            this.ValueUpDownPeakToPeak.Value = _channel.Amplitude;
            if (_channel.ChannlInfo.IsAmplitudeSupport)
                this.ValueUpDownPeakToPeak.ValueChanged += ValueUpDownPeakToPeak_OnValueChanged;
        }

        /// <summary>
        /// Recomputes the same peak-to-peak limits as UpdateValues, without detaching handlers or
        /// touching the value.
        /// </summary>
        void UpdateMaxMin()
        {
            this.ValueUpDownPeakToPeak.Maximum = _channel.ChannlInfo.MaxGain * (_channel.ChannlInfo.MaxAmplitude - _channel.ChannlInfo.MinAmplitude);
            this.ValueUpDownPeakToPeak.Minimum = _channel.ChannlInfo.MinGain * (_channel.ChannlInfo.MaxAmplitude - _channel.ChannlInfo.MinAmplitude);
        }

        void UpdateSignal()
        {
            var s = SelectedPanel.GetSignalProvider();
            _channel.SetSignalProvider(s);
        }

        /// <summary>
        /// The chosen panel's control is added to StackPanel and every other panel's control is
        /// removed, so only one provider editor is shown. Its provider is then sent to the channel.
        /// </summary>
        void ComboBoxSignalType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = (ISignalProviderControl)this.ComboBoxSignalType.SelectedValue;
            foreach (var panel in _panels)
            {
                if (panel.Value == selected)
                {
                    StackPanel.Children.Add(panel.Value.GetControl());
                }
                else
                {
                    StackPanel.Children.Remove(panel.Value.GetControl());
                }
            }
            UpdateSignal();
        }
    }
}
