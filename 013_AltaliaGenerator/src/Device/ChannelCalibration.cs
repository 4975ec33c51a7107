/*
 * Tracks calibration separately for each DAC range of one channel: calibrated and ignored flags
 * plus user min/max limits, each kept in a dictionary keyed by range. Every property looks up the
 * range the device reports at that moment, so changing the channel's range changes which entries
 * are read and written. Calibrate and ResetCalibration call the device first, then update the
 * flags and raise CalibrationChanged. AskForCalibration wraps Calibrate in a yes/no prompt. Only
 * the min/max limits go through the settings bundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Altalia.Generator.Configuration;
using GeneratorsLibrary.Interop;
using Altalia.Generator.Properties;
using System.Windows;

namespace Altalia.Generator.Device
{
    public class ChannelCalibration : IConfigurable
    {
        /// <summary>
        /// All three dictionaries hold exactly the ranges from RangeParams; if the device reports a
        /// range missing from them, the lookups below throw KeyNotFoundException.
        /// </summary>
        private Dictionary<DacRange, bool> _calibrated = new Dictionary<DacRange, bool>();
        private Dictionary<DacRange, bool> _ignored = new Dictionary<DacRange, bool>();
        private Dictionary<DacRange, MinMaxCalibrate> _minMax = new Dictionary<DacRange, MinMaxCalibrate>();

        private readonly IGeneratorChannel _device;
        private readonly ChannelConfigInfo _configInfo;

        public ChannelCalibration(IGeneratorChannel device, ChannelConfigInfo channelInfo)
        {
            _device = device;
            _configInfo = channelInfo;

            RangeParams[] configList;
            // A failure reading the range list is shown in a message box and rethrown, so
            // construction fails.
            try
            {
                configList = channelInfo.RangeParams;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Console.WriteLine(ex);
                throw;
            }
            foreach (RangeParams rangeConfig in configList)
            {
                _calibrated.Add(rangeConfig.Range, false);
                _ignored.Add(rangeConfig.Range, false);
                // Default limits are half the range's amplitude bounds, e.g. -10..10 gives -5..5.
                // A range listed twice makes Add throw.
                _minMax.Add(rangeConfig.Range, new MinMaxCalibrate(rangeConfig.MinAmplitude / 2, rangeConfig.MaxAmplitude / 2));
            }
        }

        public event EventHandler CalibrationChanged;

        public double Min
        {
            get
            {
                var dacRang = _device.GetDacRange();
                return _minMax[dacRang].Min;
            }
            set
            {
                var dacRang = _device.GetDacRange();
                // The struct is replaced whole, keeping the other bound, because a struct stored
                // in a dictionary cannot be changed in place.
                _minMax[dacRang] = new MinMaxCalibrate(value, _minMax[dacRang].Max);
            }
        }

        public double Max
        {
            get
            {
                var dacRang = _device.GetDacRange();
                return _minMax[dacRang].Max;
            }
            set
            {
                var dacRang = _device.GetDacRange();
                _minMax[dacRang] = new MinMaxCalibrate(_minMax[dacRang].Min, value);
            }
        }

        public bool Calibrated
        {
            get
            {
                var dac = _device.GetDacRange();
                return _calibrated[dac];
            }
        }

        public bool Ignored
        {
            get
            {
                var dac = _device.GetDacRange();
                return _ignored[dac];
            }
            set
            {
                var dac = _device.GetDacRange();
                _ignored[dac] = value;
                // Setting true also resets calibration on the device; setting false only clears
                // the flag.
                if (_ignored[dac])
                {
                    ResetCalibration();
                }
            }
        }

        public CalibrationData CalibrationData
        {
            get
            {
                return this._device.GetCalibrationData();
            }
        }

        public void LoadSettings(Bundle bundle)
        {
            var wasFixedMinMax = new Dictionary<DacRange, MinMaxCalibrate>();
            foreach (var pairMinMax in _minMax)
            {
                // Only ranges already known are read back, each under "MinMax" plus the range
                // name, with the current limits as fallback; extra keys in the bundle are ignored.
                wasFixedMinMax.Add(pairMinMax.Key, bundle.GetValue("MinMax" + pairMinMax.Key.ToString(), pairMinMax.Value));
            }
            _minMax = wasFixedMinMax;
        }

        public void SaveSettings(Bundle bundle)
        {
            foreach (var pairMinMax in _minMax)
            {
                bundle.SetValue("MinMax" + pairMinMax.Key.ToString(), pairMinMax.Value);
            }
        }

        public void Calibrate()
        {
            // The device call comes first, so if it throws, the flags stay unchanged.
            _device.Calibrate(Min, Max);
            _calibrated[_device.GetDacRange()] = true;
            _ignored[_device.GetDacRange()] = false;
            OnCalibrationChanged(EventArgs.Empty);
        }

        public void ResetCalibration()
        {
            _device.ResetCalibration();
            // The ignored flag is left as it is.
            _calibrated[_device.GetDacRange()] = false;
            OnCalibrationChanged(EventArgs.Empty);
        }

        protected void OnCalibrationChanged(EventArgs args)
        {
            var handler = CalibrationChanged;
            if (handler != null)
                handler(this, args);
        }

        public void AskForCalibration()
        {
            // Prompts only when the current range is neither ignored nor calibrated and the device
            // supports calibration. Declining sets Ignored, which also resets calibration, so
            // later starts in this range do not ask again.
            if (!Ignored && !Calibrated && _configInfo.IsCallibrateSupport)
            {
                if (MessageBox.Show(string.Format(Resources.Channel_CalibrationRequest, Channel.GetChannelName(_device.GetChannelNumber()))
                    , Resources.Channel_Calibration, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        Calibrate();
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        // A failed device call leaves the range uncalibrated and not ignored, so
                        // the next start asks again.
                        Common.ApplicationLog.Error("Calibration failed.", ex);
                        System.Windows.MessageBox.Show(Resources.Channel_CalibrationError);
                    }
                }
                else
                {
                    this.Ignored = true;
                }
            }
        }
        
        private struct MinMaxCalibrate
        {
            public MinMaxCalibrate(double min, double max)
                : this()
            {
                Min = min;
                Max = max;
            }
            public double Min { get; set; }
            public double Max { get; set; }
        }

    }
}
