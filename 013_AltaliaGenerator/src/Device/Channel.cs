/*
 * Wraps one generator channel's device interface. Frequency, amplitude, offset and clock-out
 * length are clamped to the limits in ChannlInfo before they reach the device, and SignalChanged
 * or ConfigChanged is raised after each accepted change. A DispatcherTimer, started and stopped by
 * the Enabled setter, polls device status every half second and closes the owning generator when a
 * COMException shows the connection is lost. Sweep and FM parameters are held in fields and pushed
 * to the device whenever one changes, or when DdsMode switches into that mode. ChannelCalibration
 * and ChannelConfigInfo are built in the constructor from the same device, and Dispose nulls that
 * device, which is what Disposed checks.
 */
using Altalia.Generator.Common;
using Altalia.Generator.Configuration;
using Altalia.Generator.Views;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using GeneratorsLibrary.Interop;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Device
{
    public class Channel : IConfigurable, IDisposable
    {
        /// <summary>
        /// Every property and method forwards to this. Dispose sets it to null, and Disposed is
        /// derived from that.
        /// </summary>
        private IGeneratorChannel _device;
        private ChannelCalibration _calibration;
        /// <summary>
        /// Polls device status every 0.5 s while running. Enabled reports its state, so the channel
        /// counts as enabled exactly while this timer runs.
        /// </summary>
        private DispatcherTimer _statusTimer;
        /// <summary>
        /// These five events start with an empty handler, so they can be raised without a null
        /// check. SignalChanged follows frequency, offset, amplitude and signal changes;
        /// ConfigChanged follows delay, filter, start source, slope and period changes.
        /// </summary>
        public event System.EventHandler SignalChanged = delegate { };
        public event System.EventHandler ConfigChanged = delegate { };
        public event System.EventHandler StatusChanged = delegate { };
        public event System.EventHandler ChannelMaxMin = delegate { };
        public event System.EventHandler VoltageChange = delegate { };
        /// <summary>
        /// Created lazily by GetClockOutput and stays null on channels without clock-out support.
        /// </summary>
        private ClockOutput _clockOutputControl;

        public void UpdateClockOutputControl()
        {
            // Does nothing until GetClockOutput has created the control.
            _clockOutputControl?.UpdateControl();
        }

        public ClockOutput GetClockOutput()
        {
            // Returns null when the channel reports no clock-out support; otherwise it returns the
            // same instance on every call.
            if (ChannlInfo.IsClockOutSupport && _clockOutputControl == null)
            {
                _clockOutputControl = new ClockOutput(Generator);
            }
            return _clockOutputControl;
        }

        public WaveformType[] SupportedWaveforms
        {
            get
            {
                return ChannlInfo.SupportWaveformTypes;
            }
        }

        public IDigitalFilter DigitalFilter
        {
            get;
            private set;
        }
        /// <summary>
        /// ChannlInfo must exist before the calibration is built, because the calibration reads its
        /// range list. The timer is only created here and starts when Enabled is set true. The DDS
        /// mode is written straight to the device, so no mode event fires and no sweep or FM
        /// parameters are pushed.
        /// </summary>
        public Channel(IGeneratorChannel device, Generator generator)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            if (generator == null)
                throw new ArgumentNullException("generator");

            _device = device;
            Generator = generator;
            ChannlInfo = new ChannelConfigInfo(_device);
            _calibration = new ChannelCalibration(device, ChannlInfo);

            _statusTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(0.5) };
            _statusTimer.Tick += StatusTimer_Tick;

            DigitalFilter = _device.GetDigitalFilter();

            //sweep
            _sweepFrequencyStart = 10_000;
            // Sweep defaults, with the start of 10,000 set just above: stop 50,000, step 1,000,
            // auto step, and interval 10, which SetSweepConfig sends scaled by 1,000,000.
            _sweepFrequencyStop = 50_000;
            _sweepFrequencyStep = 1_000;
            _sweepAutoStep = true;
            _sweepInterval = 10;

            //mode
            _device.SetDDSchMode(ChannelDDSMode.Normal);
        }

        /// <summary>
        /// Linear search of the device's supported list; a null list means no waveform is accepted.
        /// </summary>
        public bool IsEnableSignal(WaveformType type)
        {
            if (SupportedWaveforms == null) return false;
            foreach (var support in SupportedWaveforms)
                if (support == type) return true;
            return false;
        }

        public Generator Generator { get; private set; }

        public ChannelCalibration Calibration { get { return _calibration; } }


        public ChannelStatus Status { get; private set; }

        public string Name
        {
            get { return GetChannelName(_device.GetChannelNumber()); }
        }

        public string FullName
        {
            // Combines the channel name with the owning generator's name through the
            // Channel_FullName resource; ToString returns this.
            get { return string.Format(Resources.Channel_FullName, Name, Generator.Name); }
        }

        public bool Enabled
        {
            // The getter reports the status timer, not a value read from the device.
            get { return _statusTimer.IsEnabled; }
            set
            {
                // Once the generator is disposed, the device is not touched and only polling
                // stops; EnabledChanged still fires below.
                if (Generator.Disposed)
                {
                    _statusTimer.IsEnabled = false;
                }
                else
                {
                    try
                    {
                        _device.SetEnabled(value);
                        // Reading the status on enable sets the baseline, so the first tick raises
                        // StatusChanged only if the status has moved since then.
                        if (value) Status = _device.GetStatus();
                        _statusTimer.IsEnabled = value;
                    }
                    catch (COMException ex)
                    {
                        // A lost connection leaves the channel disabled instead of throwing to the
                        // caller.
                        ApplicationLog.Error("Connection lost (set_Enabled)", ex);
                        _statusTimer.IsEnabled = false;
                    }
                }

                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public uint Number
        {
            get { return _device.GetChannelNumber(); }
        }

        public double Frequency
        {
            get { return _device.GetFrequency(); }
            set
            {
                // On unsupported channels the value is ignored and no event is raised.
                if (ChannlInfo.IsFrequencySupport)
                {
                    var result = value;
                    // Clamped to [MinFreq, MaxFreq]; e.g. with limits 1 to 1,000,000, a request of
                    // 0.5 is sent as 1.
                    if (result < ChannlInfo.MinFreq)
                        result = ChannlInfo.MinFreq;
                    else if (result > ChannlInfo.MaxFreq)
                        result = ChannlInfo.MaxFreq;
                    _device.SetFrequency(result);
                    SignalChanged(this, EventArgs.Empty);
                }
            }
        }

        public DacRange ChannelRange
        {
            get
            {
                return _device.GetDacRange();
            }
            set
            {
                // Amplitude lives on the device as a gain relative to the range span, so it is
                // read before the switch and written back afterwards to keep the same amplitude in
                // the new range. E.g. amplitude 4 in a span of 10 is gain 0.4; in a new span of 2
                // it becomes 4 / 2 = 2, clamped to gain 1, so the amplitude ends at 2.
                var amplit = Amplitude;
                _device.SetDacRange(value);
                Amplitude = amplit;
                // ChannelMaxMin, raised through App.BackgroundInvokeWaitResult, announces that the
                // range limits have changed.
                App.BackgroundInvokeWaitResult(new Action(() => { ChannelMaxMin(this, EventArgs.Empty); }));
            }
        }

        public double Offset
        {
            get { return _device.GetOffset(); }
            set
            {
                if (ChannlInfo.IsOffsetSupport)
                {
                    // CalibrationData is fetched from the device on each access, so it is read
                    // once here.
                    var clibr = _calibration.CalibrationData;
                    var result = value;
                    // The value ends inside both the current range's amplitude bounds and the
                    // calibration's minV..maxV window. Lower bounds are applied last, so if the
                    // two windows do not overlap, the lower bound wins. E.g. with range -5..5 and
                    // calibration -4..4, 4.5 becomes 4.
                    if (result > ChannlInfo.MaxAmplitude)
                        result = ChannlInfo.MaxAmplitude;
                    if (result > clibr.maxV)
                        result = clibr.maxV;
                    if (result < ChannlInfo.MinAmplitude)
                        result = ChannlInfo.MinAmplitude;
                    if (result < clibr.minV)
                        result = clibr.minV;
                    _device.SetOffset(result);
                    SignalChanged(this, EventArgs.Empty);
                }
            }
        }

        public double Amplitude
        {
            get
            {
                // Gain is a 0..1 fraction of the current range's span, so the amplitude is gain
                // times (MaxAmplitude - MinAmplitude). Both bounds follow the DAC range selected
                // right now.
                double minMax = ChannlInfo.MaxAmplitude - ChannlInfo.MinAmplitude;

                return _device.GetGain() * minMax;
            }
            set
            {
                if (ChannlInfo.IsAmplitudeSupport)
                {
                    double minMax = ChannlInfo.MaxAmplitude - ChannlInfo.MinAmplitude;
                    // E.g. with span 10 (-5..5): 4 becomes gain 0.4, 12 is clamped to 1 and reads
                    // back as 10, and negative values become 0.
                    double result = value / minMax;
                    if (result > 1)
                        result = 1;
                    else if (result < 0)
                        result = 0;
                    _device.SetGain(result);
                    SignalChanged(this, EventArgs.Empty);
                }
            }
        }

        public double StartDelay
        {
            get
            {
                return _device.GetStartDelay();
            }
            set
            {
                _device.SetStartDelay(value);
                ConfigChanged(this, EventArgs.Empty);
            }
        }

        public LowPassFilter LowPassFilter
        {
            get
            {
                return _device.GetLowPassFilter();
            }
            set
            {
                _device.SetLowPassFilter(value);
                ConfigChanged(this, EventArgs.Empty);
            }
        }

        public StartSource StartSource
        {
            // The device stores source and slope as one pair. The setter reads the current pair
            // and writes back the new source with the old slope. The getter works without the
            // support check that the setter applies.
            get
            {
                StartSource source = default;
                SignalSlope slope = default;
                _device.GetStartSource(ref source, ref slope);
                return source;
            }
            set
            {
                StartSource source = default;
                SignalSlope slope = default;
                if (ChannlInfo.IsStartSourceSupport)
                {
                    _device.GetStartSource(ref source, ref slope);
                    _device.SetStartSource(value, slope);
                    ConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        public ChannelConfig ChannelConfig
        {
            get
            {
                return _device.GetConfig();
            }
        }

        public SignalSlope SignalSlope
        {
            // Mirror of StartSource: keeps the current source and replaces only the slope.
            get
            {
                StartSource source = default;
                SignalSlope slope = default;
                _device.GetStartSource(ref source, ref slope);
                return slope;
            }
            set
            {
                StartSource source = default;
                SignalSlope slope = default;
                if (ChannlInfo.IsStartSourceSupport)
                {
                    _device.GetStartSource(ref source, ref slope);
                    _device.SetStartSource(source, value);
                    ConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        public uint PeriodsNumber
        {
            get { return _device.GetNumberOfPeriods(); }
            set
            {
                // Accepted when the channel supports either a period count or a single period.
                if (ChannlInfo.IsNumberPeriodSupport || ChannlInfo.IsOnePeriodSupport)
                {
                    _device.SetNumberOfPeriods(value);
                    ConfigChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler EnabledChanged;

        public ChannelMode Mode
        {
            get
            {
                return _device.GetMode();
            }
            set
            {
                _device.SetMode(value);
                ModeChanged?.Invoke(this, EventArgs.Empty);

                // The mode is read back from the device. Entering Arbitrare forces DDS back to
                // Normal after ModeChanged has already fired.
                if (Mode == ChannelMode.Arbitrare)
                    DdsMode = ChannelDDSMode.Normal;
            }
        }

        public event EventHandler ModeChanged;

        /// <summary>
        /// Channel DDS mode.
        /// </summary>
        public ChannelDDSMode DdsMode
        {
            get
            {
                return _device.GetDDSchMode();
            }
            set
            {
                // Does nothing, and raises no DdsModeChanged, when the device already reports this
                // mode.
                if (DdsMode == value)
                    return;

                _device.SetDDSchMode(value);
                // Switches on the mode read back from the device. Entering Sweep first tunes
                // Frequency to the sweep start, then pushes all sweep parameters. Entering FM
                // pushes the stored deviation. Normal needs nothing extra.
                switch (DdsMode)
                {
                    case ChannelDDSMode.Sweep:
                        Frequency = _sweepFrequencyStart;
                        SetSweepConfig();
                        break;
                    case ChannelDDSMode.FM:
                        SetFmConfig();
                        break;
                }
                DdsModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler DdsModeChanged;

        /// <summary>
        /// Skipped entirely while the channel is disabled. Each key falls back to the current
        /// value, and every assignment goes through the property setters, so clamping, support
        /// checks and change events apply. Offset is set before Amplitude and Frequency, and
        /// calibration limits are loaded last from the nested Calibration bundle.
        /// </summary>
        public void LoadSettings(Bundle bundle)
        {
            if (this.Enabled)
            {
                Offset = bundle.GetValue("Offset", Offset);
                Amplitude = bundle.GetValue("Amplitude", Amplitude);
                Frequency = bundle.GetValue("Frequency", Frequency);
                StartDelay = bundle.GetValue("StartDelay", StartDelay);
                SignalSlope = bundle.GetValue("SignalSlope", SignalSlope);
                StartSource = bundle.GetValue("StartSource", StartSource);
                PeriodsNumber = bundle.GetValue("PeriodsNumber", PeriodsNumber);
                LowPassFilter = bundle.GetValue("LowPassFilter", LowPassFilter);

                Calibration.LoadSettings(bundle.GetBundle("Calibration"));
            }
        }

        /// <summary>
        /// Writes nothing while the channel is disabled; the keys match those read by LoadSettings.
        /// </summary>
        public void SaveSettings(Bundle bundle)
        {
            if (this.Enabled)
            {
                bundle.SetValue("Offset", Offset);
                bundle.SetValue("Amplitude", Amplitude);
                bundle.SetValue("Frequency", Frequency);
                bundle.SetValue("StartDelay", StartDelay);
                bundle.SetValue("SignalSlope", SignalSlope);
                bundle.SetValue("StartSource", StartSource);
                bundle.SetValue("PeriodsNumber", PeriodsNumber);
                bundle.SetValue("LowPassFilter", LowPassFilter);

                Calibration.SaveSettings(bundle.GetBundle("Calibration"));
            }
        }

        public static string GetChannelName(uint channelNumber)
        {
            // Channel 0 becomes letter A, 1 becomes B and so on, inserted into the Channel_Name
            // resource.
            return string.Format(Resources.Channel_Name, (char)('A' + channelNumber));
        }

        #region SweepFunctionGenerator
        /// <summary>
        /// Sweep state lives only in these fields; the device sees it when SetSweepConfig runs.
        /// </summary>
        private double _sweepFrequencyStart;

        public double _sweepFrequencyStop;

        public double _sweepFrequencyStep;

        public bool _sweepAutoStep;

        public double _sweepInterval;

        /// <summary>
        /// Also retunes the output Frequency to the new start, clamped by the Frequency setter,
        /// then pushes the full sweep set.
        /// </summary>
        public double  SweepFrequencyStart
        {
            get => _sweepFrequencyStart;
            set 
            { 
                _sweepFrequencyStart = value;
                Frequency = _sweepFrequencyStart;
                SetSweepConfig();
            }
        }

        /// <summary>
        /// Each sweep setter pushes the full set at once, whatever the current DDS mode is.
        /// </summary>
        public double  SweepFrequencyStop
        {
            get => _sweepFrequencyStop;
            set 
            { 
                _sweepFrequencyStop =  value;
                SetSweepConfig();
            }
        }

        public double  SweepFrequencyStep
        {
            get => _sweepFrequencyStep;
            set 
            { 
                _sweepFrequencyStep =  value;
                SetSweepConfig();
            }
        }

        public bool  SweepAutoStep
        {
            get => _sweepAutoStep;
            set 
            { 
                _sweepAutoStep =  value;
                SetSweepConfig();
            }
        }

        public double  SweepInterval
        {
            get => _sweepInterval;
            set 
            { 
                _sweepInterval =  value;
                SetSweepConfig();
            }
        }

        /// <summary>
        /// Sends all sweep values together, with the interval scaled by 1,000,000 (10 goes out as
        /// 10,000,000), and then calls ApplySwParam once the parameters are set.
        /// </summary>
        private void SetSweepConfig()
        {
            _device.SetSweepParameters(SweepAutoStep ? SweepMode.Auto : SweepMode.Manual, SweepFrequencyStart, SweepFrequencyStop, SweepFrequencyStep, SweepInterval * 1_000_000);
            _device.ApplySwParam();
        }
        #endregion

        #region FMGenerator
        public double _fmDeviation;
 
        /// <summary>
        /// Stored and sent to the device on every set, whatever the DDS mode is; entering FM sends
        /// it again.
        /// </summary>
        public double  FmDeviation
        {
            get => _fmDeviation;
            set 
            {
                _fmDeviation = value; 
                SetFmConfig();
            }
        }

        private void SetFmConfig()
        {
            _device.SetModulationParam(FmDeviation);
        }
        #endregion

        /// <summary>
        /// StatusChanged fires only when the status differs from the last one read. On a
        /// COMException the timer stops first, so no later tick reaches the lost connection. Then
        /// the generator is closed, which disposes it and this channel, and the error dialog is queued.
        /// </summary>
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            // Enabled reflects the timer, so a tick dispatched after polling stopped does nothing.
            if (Enabled)
            {
                try
                {
                    var status = _device.GetStatus();
                    if (Status != status)
                    {
                        Status = status;
                        StatusChanged(this, EventArgs.Empty);
                    }
                }
                catch (COMException ex)
                {
                    ApplicationLog.Error("Connection lost (Status tick)", ex);
                    _statusTimer.Stop();
                    App.CurrentApp.DeviceManager.CloseGenerator(Generator);
                    App.BackgroundInvoke(new Action(() => { new ErrorDialog() { Text = ex.ToString() }.ShowDialog(); }));
                }
            }
        }

        /// <summary>
        /// Raises VoltageChange; an exception from a handler is written to the console and not
        /// rethrown.
        /// </summary>
        private void AdcTimer(object sender, EventArgs e)
        {
            try
            {
                VoltageChange(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex + "");
            }
        }

        public double GetAdcVoltage()
        {
            // Read through the owning generator's direct control, using this channel's number.
            return Generator.DirectControl.GetVoltage(Number);
        }

        public void SetVoltage()
        {
            Generator.DirectControl.GetVoltage(Number);
        }

        /// <summary>
        /// Pulse-family waveforms put the channel in Pulse mode, the sine in Generator (DDS) mode,
        /// where sweep and FM apply, and all others in Arbitrare, which also resets DDS to Normal.
        /// The mode is set before the signal is loaded. Failures are logged and not rethrown.
        /// </summary>
        public void SetSignalProvider(IWaveform provider)
        {
            try
            {
                switch (provider.GetType())
                {
                    case WaveformType.Clock:
                    case WaveformType.Pulse:
                    case WaveformType.SingleInterval:
                    case WaveformType.DoublePulse:
                        Mode = ChannelMode.Pulse;
                        break;
                    case WaveformType.Sinus:
                        Mode = ChannelMode.Generator;
                        break;
                    default:
                        Mode = ChannelMode.Arbitrare;
                        break;
                }
                _device.SetSignal(provider);

                // Here SignalChanged goes through App.BackgroundInvoke instead of being raised
                // inline as in the property setters.
                App.BackgroundInvoke(new Action(() =>
                {
                    SignalChanged(this, EventArgs.Empty);
                }));
            }
            catch (Exception ex)
            {
                ApplicationLog.Error("SetSignalFromProvider failed", ex);
            }
        }

        /// <summary>
        /// Takes an untyped argument and casts it. A failed cast or a device error is written to
        /// the console and swallowed.
        /// </summary>
        private void SetSignal(object provider)
        {
            try
            {
                IWaveform prov = (IWaveform)provider;
                _device.SetSignal(prov);

                App.BackgroundInvoke(new Action(
                    () =>
                    {
                        SignalChanged(this, EventArgs.Empty);
                    }));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{ex.Message}");
            }
        }
        
        /// <summary>
        /// With calibrate set, the calibration prompt runs first, and the device starts whether the
        /// prompt is accepted, declined or fails.
        /// </summary>
        public void Start(bool calibrate)
        {
            if (calibrate)
                _calibration.AskForCalibration();

            _device.Start();
        }

        public void Stop()
        {
            _device.Stop();
        }

        public void Pause()
        {
            _device.Pause();
        }

        public float[] GetResultSignal(bool clip)
        {
            return _device.GetResultSignalF(clip);
        }

        /// <summary>
        /// Start is allowed only from Paused or Stopped.
        /// </summary>
        public bool CanStart(ChannelStatus status)
        {
            return
                status == ChannelStatus.PausedStatus ||
                status == ChannelStatus.StoppedStatus;
        }

        /// <summary>
        /// Stop is allowed from any status except Stopped.
        /// </summary>
        public bool CanStop(ChannelStatus status)
        {
            return
                status != ChannelStatus.StoppedStatus;
        }

        public bool CanPause(ChannelStatus status)
        {
            // Pause needs device support and is allowed only while Started.
            return
                ChannlInfo.IsPauseSupport &&
                status == ChannelStatus.StartedStatus;
        }

        public override string ToString()
        {
            return FullName;
        }

        /// <summary>
        /// Set once in the constructor from the device; every clamp and support check in this class
        /// reads from it.
        /// </summary>
        public ChannelConfigInfo ChannlInfo
        {
            get; 
        }

        public bool GetClockOutEnable()
        {
            return _device.GetClockOutEnable();
        }

        /// <summary>
        /// Отключает и включает ClockOut
        /// </summary>
        public void SetClockOutEnable(bool isEnable)
        {
            _device.SetClockOutEnable(isEnable);
        }

        public void SetClockOutLength(double length)
        {
            // Clamped to [MinLengthClock, MaxLengthClock] with no support check; e.g. with limits
            // 10..100, 150 becomes 100.
            length = length > ChannlInfo.MaxLengthClock ? ChannlInfo.MaxLengthClock : length;
            length = length < ChannlInfo.MinLengthClock ? ChannlInfo.MinLengthClock : length;
            _device.SetClokOutLength(length);
        }

        public double GetClockOutLength()
        {
           return _device.GetClockOutLength();
        }

        public double ClockLength
        {
            get
            {
                return _device.GetClockOutLength();
            }
            set
            {
                // Unlike SetClockOutLength, this setter checks support but does not clamp.
                if (ChannlInfo.IsLengthClockOutSupport)
                {
                    _device.SetClokOutLength(value);
                }
            }
        }

        #region IDisposable

        public bool Disposed
        {
            // True after Dispose, which nulls the device.
            get { return (_device == null); }
        }

        public void Dispose()
        {
            // A second call returns early. Afterwards, members that reach the device, generator or
            // timer throw NullReferenceException, so the channel must not be used again.
            if (Disposed)
                return;
            _statusTimer.Stop();
            _statusTimer = null;
            _device = null;
            Generator = null;
            _calibration = null;
            DigitalFilter = null;
            _clockOutputControl = null;
        }

        #endregion
    }
}
