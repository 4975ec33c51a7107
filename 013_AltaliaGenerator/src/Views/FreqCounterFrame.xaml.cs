/*
 * Shows live readings from the frequency counter of the chosen generator. The Device setter either
 * attaches the counter and starts both timers, or stops them and hides the panel. The 0.2 s status
 * timer shows whether the counter is running in the status image. The 1 s update timer reads the
 * measured pulse period, writes it as a frequency or as a period depending on the mode, and
 * restarts the counter if it has stopped. Changing the mode in the combo box stops the counter, so
 * the next update tick starts it again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Threading;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views {
    /// <summary>
    /// Логика взаимодействия для FreqCounterFrame.xaml
    /// </summary>
    public partial class FreqCounterFrame {

        private enum FreqCounterMode {
            Frequency = 0,
            Period,
            Tau
        }

        /// <summary>
        /// Null whenever no device with a counter is shown; only the Device setter assigns or
        /// clears it.
        /// </summary>
        private IFreqCounter _freqCounter;
        /// <summary>
        /// Both timers run while a device with a frequency counter is shown.
        /// </summary>
        private readonly DispatcherTimer _statusTimer = new DispatcherTimer();
        private readonly DispatcherTimer _updateTimer = new DispatcherTimer();
        private FreqCounterMode _mode;

        public FreqCounterFrame() {
            InitializeComponent();
            // Results refresh once a second, while the running indicator is polled five times as
            // often.
            _updateTimer.Interval = TimeSpan.FromSeconds(1);
            _updateTimer.Tick += UpdateTimerOnTick;
            _statusTimer.Interval = TimeSpan.FromSeconds(0.2);
            _statusTimer.Tick += StatusTimerOnTick;
        }

        /// <summary>
        /// MainWindow compares saved layout entries against this text to find this pane again.
        /// </summary>
        public string Title {
            get { return Properties.Resources.FreqCounterFrame_Title; }
        }

        public Generator.Device.Generator Device {
            set {
                // Stopping the timers here keeps their tick handlers from ever calling into a null
                // counter.
                if (value == null || value.FreqCounter == null) {
                    _statusTimer.Stop();
                    _updateTimer.Stop();
                    _freqCounter = null;
                    DeviceInfoControl.Text = null;
                    MainPanel.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }
                // The counter is assigned before UpdateMode so that a forced reselection there
                // gets past the null guard in ModeComboBox_OnSelectionChanged.
                _freqCounter = value.FreqCounter;
                DeviceInfoControl.Text = value.Name;
                MainPanel.Visibility = System.Windows.Visibility.Visible;
                UpdateMode();
                _statusTimer.Start();
                _updateTimer.Start();
            }
        }

        private void StatusTimerOnTick(object sender, EventArgs eventArgs) {
            StatusImage.IsEnabled = _freqCounter.IsRunning();
        }

        private void UpdateTimerOnTick(object sender, EventArgs eventArgs) {
            UpdateData();
        }

        private void UpdateMode() {
            // The selection is compared by reference with the three named combo box items.
            if (ModeComboBox.SelectedItem == FreqItem) {
                _mode = FreqCounterMode.Frequency;
            } else if (ModeComboBox.SelectedItem == PeriodItem) {
                _mode = FreqCounterMode.Period;
            } else if (ModeComboBox.SelectedItem == TauItem) {
                _mode = FreqCounterMode.Tau;
            } else {
                // With no recognized selection, Frequency is selected and the method returns; the
                // resulting SelectionChanged event runs UpdateMode again.
                ModeComboBox.SelectedItem = FreqItem;
                return;
            }
            // Frequency mode shows TimePanel; Period and Tau show CountPanel instead.
            if (_mode == FreqCounterMode.Frequency) {
                CountPanel.Visibility = System.Windows.Visibility.Hidden;
                TimePanel.Visibility = System.Windows.Visibility.Visible;
            } else {
                TimePanel.Visibility = System.Windows.Visibility.Hidden;
                CountPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void UpdateData() {
            // Tau mode writes no result here; the previous texts are cleared.
            if (_mode != FreqCounterMode.Tau) {
                double period, periodError, periodRms;
                // Only the period is used; its error and RMS outputs are discarded.
                _freqCounter.GetMeasuredPulsePeriod(out period, out periodError, out periodRms);
                if (_mode == FreqCounterMode.Frequency) {
                    ResultUnits.Text = Properties.Resources.Units_Hz;
                    // Frequency is the reciprocal of the period, so a period of 0.002 gives
                    // 500.000 with three decimals.
                    ResultValue.Text = (1 / period).ToString("F3");
                } else {
                    ResultUnits.Text = Properties.Resources.FreqCounterFrame_S;
                    ResultValue.Text = period.ToString("F3");
                }
            } else {
                ResultUnits.Text = null;
                ResultValue.Text = null;
            }

            // This restarts the counter after a mode change, at most about one second after the
            // stop.
            if (!_freqCounter.IsRunning()) {
                _freqCounter.Start();
            }
        }

        private void ModeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (_freqCounter == null) {
                return;
            }

            // Stopping before the mode switch keeps readings from the old mode out of the new
            // display.
            _freqCounter.Stop();
            UpdateMode();
        }
    }
}
