/*
 * Calibrates one channel. The dialog shows the channel name, an optional DAC range list, reference
 * minimum and maximum boxes bounded by the channel's amplitude limits, and an ignore flag.
 * Calibrate writes the reference values into the channel's ChannelCalibration and runs it at
 * background priority while the window is disabled. The CalibrationChanged event refreshes the
 * read-only range text, which shows the calibration data's minV and maxV. Picking a DAC range sets
 * the channel's ChannelRange and then reloads the limits and reference values.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Common;
using Altalia.Generator.Configuration;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Views
{
    public partial class CalibrationDialog : Window
    {
        /// <summary>
        /// Read once in the constructor and used for the dialog's whole lifetime.
        /// </summary>
        private readonly ChannelCalibration _channelCalibration;
        private readonly bool _isRangeSupport;

        private Channel _channel;

        public CalibrationDialog(Channel channel)
        {
            _channelCalibration = channel.Calibration;
            _channel = channel;
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            DeviceInfoControl.Text = channel.FullName;
            _isRangeSupport = channel.ChannlInfo.IsDacRangeSupport;
            // The range list is hidden rather than collapsed, so it keeps its layout space when
            // unsupported.
            DacRangeCoboBox.Visibility = _isRangeSupport? Visibility.Visible : Visibility.Hidden;
            if(_isRangeSupport)
            {
                foreach(var range in channel.ChannlInfo.RangeParams)
                    DacRangeCoboBox.Items.Add(new DacRangeIteam(range.Range));
            }
           
                // Runs even without range support, when the list is empty and nothing gets
                // selected. It runs before the handler is attached, so preselecting the channel's
                // current range does not write ChannelRange back.
                foreach (var range in DacRangeCoboBox.Items)
                {
                    var r = range as DacRangeIteam;
                    if(r!=null && r.Equal(channel.ChannelRange))
                    {
                        DacRangeCoboBox.SelectedItem = r;
                        break;
                    }
                }
           
                DacRangeCoboBox.SelectionChanged += DacRangeCoboBox_OnSelectionChanged;
           

            // Only the lower bound of the min box and the upper bound of the max box come from the
            // channel limits.
            RefMinBox.Minimum = channel.ChannlInfo.MinAmplitude;
            RefMaxBox.Maximum = channel.ChannlInfo.MaxAmplitude;
            RefMinBox.Value = _channelCalibration.Min;
            RefMaxBox.Value = _channelCalibration.Max;
            _channelCalibration.CalibrationChanged += ChannelCalibrationOnCalibrationChanged;
            IgnoreCheckBox.IsChecked = _channelCalibration.Ignored;
            // Fills the range text once. After this, CalibrationChanged keeps it current.
            UpdateRange();
        }

        private void UpdateRange()
        {
            var r = _channelCalibration.CalibrationData;
            // Invariant culture with three decimals, so 1.5 shows as "1.500" whatever the locale.
            RangeMinBox.Text = r.minV.ToString("F3", CultureInfo.InvariantCulture);
            RangeMaxBox.Text = r.maxV.ToString("F3", CultureInfo.InvariantCulture);
        }

        private void ChannelCalibrationOnCalibrationChanged(object sender, EventArgs eventArgs)
        {
            UpdateRange();
        }


        private void IgnoreBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _channelCalibration.Ignored = true;
        }

        private void IgnoreBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            _channelCalibration.Ignored = false;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonCalibrate_OnClick(object sender, RoutedEventArgs e)
        {
    
            // The window stays disabled until the queued work has either calibrated or logged and
            // reported a COMException.
            IsEnabled = false;
            App.BackgroundInvoke(new Action(() =>
            {
                try
                {
                    IgnoreCheckBox.IsChecked = false;
                    // The reference values are stored before Calibrate runs, so it works with what
                    // the user entered.
                    _channelCalibration.Min = RefMinBox.Value;
                    _channelCalibration.Max = RefMaxBox.Value;
                    _channelCalibration.Calibrate();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    ApplicationLog.Error("Calibration failed.", ex);
                    MessageBox.Show(Properties.Resources.Channel_CalibrationError,Title, MessageBoxButton.OK,MessageBoxImage.Warning);
                }
                IsEnabled = true;
            }));
        }

        private void DacRangeCoboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           // With no selection the cast gives null and the channel range is left unchanged, but
           // the boxes are still refreshed.
           var d = DacRangeCoboBox.SelectedItem as DacRangeIteam;

            if (d != null) _channel.ChannelRange = d.GetRange();
           
                // The limits and values are read again after the range change, so the boxes follow
                // what the channel and calibration now report.
                RefMinBox.Minimum = _channel.ChannlInfo.MinAmplitude;
                RefMaxBox.Maximum = _channel.ChannlInfo.MaxAmplitude;
                RefMinBox.Value = _channelCalibration.Min;
                RefMaxBox.Value = _channelCalibration.Max;
                UpdateRange();
        }
    }
}
