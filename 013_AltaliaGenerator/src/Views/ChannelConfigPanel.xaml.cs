/*
 * Binds one channel's settings to the panel's controls in both directions. The constructor shows
 * or disables control groups by the channel's capability flags and attaches change handlers only
 * to the supported groups; each handler writes one control's value into the channel. UpdateValues
 * copies the channel's current values back into the controls, and the channel's ConfigChanged and
 * ChannelMaxMin events trigger those copies, so the panel follows changes made elsewhere. The
 * typed properties convert between combo items or check states and channel values.
 */
using System;
using System.Windows;
using Altalia.Generator.Configuration;
using Altalia.Generator.Controls.Value;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views
{
    /// <summary>
    /// Логика взаимодействия для ChannelConfigPanel.xaml
    /// </summary>
    public partial class ChannelConfigPanel
    {
        private readonly Channel _channel;

        public ChannelConfigPanel(Channel channel)
        {
            // Assigned before InitializeComponent, so handlers wired in markup, such as the
            // periods check box ones, find it set if they run during loading.
            _channel = channel;

            InitializeComponent();

            SettingsControl();

            // SettingsControl has already attached the handlers, so where setting a control here
            // changes its selection, the handler runs and writes the same value back to the
            // channel.
            UpdateValues();

            // Any configuration change on the channel refreshes every control, not just the one
            // that changed.
            _channel.ConfigChanged += (sender, args) =>
            {
                UpdateValues();
            };

            _channel.ChannelMaxMin += (sender, args) =>
            {
                UpdateChannelRange();
            };

            // The range combo is filled once from RangeParams; without range support the group
            // keeps the visibility its markup gives it.
            if (channel.ChannlInfo.IsDacRangeSupport)
            {
                ChannelRange.Visibility = Visibility.Visible;
                foreach (var t in channel.ChannlInfo.RangeParams)
                {
                    ChannelRangeComboBox.Items.Add(new DacRangeIteam(t.Range));
                }

                UpdateChannelRange();
                ChannelRangeComboBox.SelectionChanged += Selector_OnSelectionChanged;
            }
        }

        /// <summary>
        /// Re-selects the combo item equal to the channel's range. The handler is detached around
        /// the change so this programmatic selection does not write the range back; removing a
        /// handler that is not attached does nothing. The first equal item wins, and if none
        /// matches, the previous selection stays.
        /// </summary>
        private void UpdateChannelRange()
        {
            ChannelRangeComboBox.SelectionChanged -= Selector_OnSelectionChanged;
            foreach (var t in ChannelRangeComboBox.Items)
            {
                var dacRangeIteam = t as DacRangeIteam;
                if (dacRangeIteam != null && dacRangeIteam.Equal(_channel.ChannelRange))
                {
                    ChannelRangeComboBox.SelectedItem = dacRangeIteam;
                    break;
                }
            }            
            ChannelRangeComboBox.SelectionChanged += Selector_OnSelectionChanged;
        }

        private void SettingsControl()
        {
            // Each capability flag either hides or disables its group, or attaches that group's
            // handler, so unsupported groups never write to the channel.
            if (!_channel.ChannlInfo.IsFilterSupport)
            {
                FilterGroupBox.Visibility = Visibility.Hidden;
            }
            else
            {
                FilterComboBox.SelectionChanged += filterComboBox_SelectedIndexChanged;
            }

            if (!_channel.ChannlInfo.IsNumberPeriodSupport)
            {
                PeriodsUpDown.Visibility = _channel.ChannlInfo.IsNumberPeriodSupport ? Visibility.Visible : Visibility.Hidden;
            }
            
            if (!_channel.ChannlInfo.IsOnePeriodSupport)
            {
                CountPeriodsGroupBox.Visibility = _channel.ChannlInfo.IsOnePeriodSupport ? Visibility.Visible : Visibility.Hidden;
            }

            if (_channel.ChannlInfo.IsOnePeriodSupport || _channel.ChannlInfo.IsNumberPeriodSupport)
            {
                PeriodsUpDown.ValueChanged += periodsUpDown_ValueChanged;
            }

            if (!_channel.ChannlInfo.IsDelayChanEnable)
            {
                StartDelayBox.IsEnabled = false;
            }
            else
            {
                StartDelayBox.ValueChanged += startDelayBox_ValueChanged;
            }

            if (!_channel.ChannlInfo.IsStartSourceSupport)
            {
                StartSourseGroupBox.IsEnabled = false;
            }
            else
            {
                foreach (var supportStartSource in _channel.ChannlInfo.SupportStartSource)
                {
                    StartSourceComboBox.Items.Add(new StartSourceValue(supportStartSource));
                }

                // The internal start is preselected when it is offered. If it is not in the list,
                // nothing is selected and the StartSource getter would fail on a null cast.
                foreach (StartSourceValue startSource in StartSourceComboBox.Items)
                {
                    if (startSource.GetStartSource() == StartSource.InternalStart)
                    {
                        StartSourceComboBox.SelectedItem = startSource;
                        break;
                    }
                }                

                StartSourceComboBox.SelectionChanged += startSourceComboBox_SelectedIndexChanged;
                SlopeSelect.SelectionChanged += SlopeSelectOnSelectionChanged;
            }
        }

        /// <summary>
        /// The setter has no break, so if several items match, the last one ends up selected; with
        /// no match the selection is unchanged.
        /// </summary>
        private StartSource StartSource
        {
            get
            {
                return ((StartSourceValue) StartSourceComboBox.SelectedItem).GetStartSource();
            }
            set
            {
                foreach (StartSourceValue str in StartSourceComboBox.Items)
                {
                    if (str.GetStartSource().Equals(value))
                    {
                        StartSourceComboBox.SelectedItem = str;
                    }
                }
            }
        }

        /// <summary>
        /// Only the LpFilterOnItem instance reads as Enable; the off item, any other item or no
        /// selection all read as Disable.
        /// </summary>
        private LowPassFilter LpFilter
        {
            get
            {
                return ReferenceEquals(FilterComboBox.SelectedItem, LpFilterOnItem) ? LowPassFilter.Enable : LowPassFilter.Disable;
            }
            set
            {
                if (value == LowPassFilter.Enable)
                {
                    FilterComboBox.SelectedItem = LpFilterOnItem;
                }
                else
                {
                    FilterComboBox.SelectedItem = LpFilterOffItem;
                }
            }
        }
        
        /// <summary>
        /// A count of 0 is shown by the checked box with the up-down parked at 1; 5 gives up-down 5
        /// and an unchecked box, and reads back as 5. A checked or indeterminate box reads as 0
        /// whatever the up-down holds, since GetValueOrDefault(true) treats null as checked.
        /// </summary>
        private uint PeriodsNumber
        {
            get
            {
                return PeriodsCheckBox.IsChecked.GetValueOrDefault(true) ? 0 : (uint)PeriodsUpDown.Value;
            }
            set
            {
                if (value == 0)
                {
                    PeriodsUpDown.Value = 1;
                    PeriodsCheckBox.IsChecked = true;
                }
                else
                {
                    PeriodsUpDown.Value = value;
                    PeriodsCheckBox.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Each Maximum is assigned before its value, so a control that bounds its value does not
        /// hold the new value to the old maximum.
        /// </summary>
        private void UpdateValues()
        {
            StartSource = _channel.StartSource;
            SlopeSelect.Slope = _channel.SignalSlope;
            LpFilter = _channel.LowPassFilter;
            PeriodsUpDown.Maximum = _channel.ChannlInfo.MaxPeriods;
            PeriodsNumber = _channel.PeriodsNumber;

            StartDelayBox.Maximum = _channel.ChannlInfo.MaxStartDelay;
            StartDelayBox.Value = _channel.StartDelay;
        }

        private void SlopeSelectOnSelectionChanged(object sender, EventArgs eventArgs)
        {
            _channel.SignalSlope = SlopeSelect.Slope;
        }

        private void startDelayBox_ValueChanged(object sender, EventArgs e)
        {
            _channel.StartDelay = StartDelayBox.Value;
        }

        private void startSourceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var startSource = StartSource;
            _channel.StartSource = startSource;

            // A slope only matters for external start sources, so it is hidden for the internal
            // start.
            if (startSource == StartSource.InternalStart)
            {
                SlopeSelect.Visibility = Visibility.Hidden;
            }
            else
            {
                SlopeSelect.Visibility = Visibility.Visible;
            }
        }

        private void periodsUpDown_ValueChanged(object sender, EventArgs e)
        {
            _channel.PeriodsNumber = PeriodsNumber;
        }

        private void filterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _channel.LowPassFilter = LpFilter;
        }

        /// <summary>
        /// Checking the box makes PeriodsNumber read 0, so the channel receives 0 and the up-down
        /// is locked; unchecking unlocks it and sends the up-down's value.
        /// </summary>
        private void PeriodsCheckBox_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            PeriodsUpDown.IsEnabled = false;
            _channel.PeriodsNumber = PeriodsNumber;
        }

        private void PeriodsCheckBox_OnUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            PeriodsUpDown.IsEnabled = true;
            _channel.PeriodsNumber = PeriodsNumber;
        }

        private void Selector_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared; the channel range is then left
            // unchanged.
            var selectedItem = ChannelRangeComboBox.SelectedItem as DacRangeIteam;
            if (selectedItem != null)
            {
                _channel.ChannelRange = selectedItem.GetRange();
            }
        }
    }
}
