/*
 * Drives a DME5000 laser rangefinder over a serial link and turns its readings into two outputs:
 * position on output 0 and velocity on output 1. DefaultInit builds the serial transport and the
 * device object on top of it, hangs a meter measurer and an oscillographic measurer on the device,
 * and routes their data events to ProcessMeterData and ProcessOscData. Start picks the meter
 * measurer for Continuous mode and the oscillographic one for every other mode, and Stop and
 * Dispose halt whichever is running. The device capturer goes through the ICapturedDevice members
 * to open and close the port, and readiness depends on a connected transport. Both data handlers
 * share _lastPos as the previous position sample.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;
using ValreNor.Transport;

namespace MeterFramework.SellaLio
{
    [Guid("ECDE690F-D2E5-41BD-BBB6-97776110E294")]
    public class CoreDME5000 : CoreDevice, ICapturedDevice
    {
        /// <summary>
        /// The device talks through this serial link; Port reads and writes its port name, and
        /// IsConnected reads its connection state.
        /// </summary>
        private SerialPortTransport _Transport;

        protected DME5000 _Device;

        protected DeviceCapturer _DeviceCapturer;

        protected MeterMeasurer _MeterMeasurer;
        protected OscillographicMeasurer _OscMeasurer;

        /// <summary>
        /// Fixed at two: output 0 carries position and output 1 velocity, and InitOutputsUnits and
        /// both data handlers index exactly these two.
        /// </summary>
        public const int ChannelCount = 2;

        /// <summary>
        /// volatile, so each read sees the latest write from any thread; OnStart and OnStop both
        /// reset it to CaptureOrRecaptureAll.
        /// </summary>
        private volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        /// <summary>
        /// One sampling-time object is shared by the Frame and Continuous time bases, so a change
        /// to it shows in both.
        /// </summary>
        private SettingsAsValue<double> _SamplingTime;
        private SettingsAsValue<int> _DataSizeOsc;

        public CoreDME5000(CoreScheme scheme)
            : base(scheme)
        {
            DefaultInit();
        }

        /// <summary>
        /// Stops whichever measurer is running, then finishes the capturer, and only then disposes
        /// the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_MeterMeasurer.IsRun)
            {
                _MeterMeasurer.StopMeasuring();
            }
            if (_OscMeasurer.IsRun)
            {
                _OscMeasurer.StopMeasuring();
            }

            _DeviceCapturer.Finish();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Order matters: the transport must exist before DME5000 is built on it,
        /// InitTimeBaseSettings reads _Device.SamplingTime and so must follow device creation, and
        /// the capturer is run last, after all handlers and settings are in place.
        /// </summary>
        private void DefaultInit()
        {
            _Transport = new SerialPortTransport();
            // The line is set to 115200 baud, 8 data bits, no parity and one stop bit (8N1); the
            // timeout value is handed to the transport as is.
            _Transport.Timeout = 600;
            _Transport.PortBaudRate = 115200;
            _Transport.PortDataBits = 8;
            _Transport.PortParity = Parity.None;
            _Transport.PortStopBits = StopBits.One;
            // Creates the two outputs that InitOutputsUnits and the data handlers index.
            SetOutputsCount(ChannelCount);

            _Device = new DME5000(_Transport);
            _DeviceCapturer = new DeviceCapturer(this);
            _MeterMeasurer = new MeterMeasurer(_Device, 200);
            _OscMeasurer = new OscillographicMeasurer(_Device);

            _MeterMeasurer.OnDataReady += ProcessMeterData;
            _OscMeasurer.OnDataReady += ProcessOscData;

            // Both measurers report running-state changes through the same SetRunningState.
            _MeterMeasurer.OnRunningStateChanged += SetRunningState;
            _OscMeasurer.OnRunningStateChanged += SetRunningState;

            InitDescription();
            InitOutputsUnits();
            InitTimeBaseSettings();

            _DeviceCapturer.Run();
        }

        public string Port
        {
            get
            {
                return _Transport.PortName;
            }
            set
            {
                _Transport.PortName = value;
            }
        }

        #region Init

        private void InitDescription()
        {
            _Description.SetType("Лазерный дальномер DME5000", "Дальномер DME5000", EnumDeviceInterface.RS232, EnumSupportedModes.Oscillographic | EnumSupportedModes.Meter);
            _Description.ChannelCount = ChannelCount;
            // Starts in the Error state; Refresh switches it to Ready only once Capture has
            // connected the port.
            _Description.State = EnumSourceState.Error;
            _Description.HardVer = "0";
        }

        private void InitTimeBaseSettings()
        {
            _SamplingTime = new SettingsAsValue<double>(0.002, 0.002);
            // The value is then taken from the device, so the device's own sampling time replaces
            // the one passed to the constructor.
            _SamplingTime.Value = _Device.SamplingTime;

            _DataSizeOsc = new SettingsAsValue<int>(2, 2000);
            // Defaults to 1000 points per frame and is pushed to the device at once, because the
            // change handler below is attached only afterwards.
            _DataSizeOsc.Value = 1000;
            _Device.DataSize = _DataSizeOsc.Value;

            CoreTimeBaseSettings settings = GetTimeBaseSettings(EnumWorkingMode.Frame);
            settings.SamplingTime = _SamplingTime;
            settings.DataSize = _DataSizeOsc;

            // Continuous mode gets only the sampling time; the frame size applies to Frame mode
            // alone.
            settings = GetTimeBaseSettings(EnumWorkingMode.Continuous);
            settings.SamplingTime = _SamplingTime;

            // Each later change of the frame size is forwarded to the device and announced as
            // SettingsChanged.
            _DataSizeOsc.OnChange += () =>
                {
                    _Device.DataSize = _DataSizeOsc.Value;
                    EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
                };
        }

        private void InitOutputsUnits()
        {
            // Output 0 is position in metres, output 1 velocity in metres per second.
            Outputs[0].DefUnits = "м";
            Outputs[0].SetMinMax(0,100);
            Outputs[1].DefUnits = "м/с";
            Outputs[1].SetMinMax(0, 50);
        }

        #endregion

        #region Process Data

        /// <summary>
        /// Cut-off of the low-pass filter in ProcessOscData; it is multiplied by 2π and the sample
        /// interval, so it is in hertz.
        /// </summary>
        private const double V_fcut = 5;

        /// <summary>
        /// Handles one oscillographic frame: waits until _Lock drops to zero or a stop is
        /// requested, replaces both signals with the new frame, smooths position and derives
        /// velocity from it, then posts NewData.
        /// </summary>
        void ProcessOscData(object data, object descriptor)
        {
            lock (_DataLocker)
            {
                // Пока заблокирован доступ и программа не закончилась
                while (_Lock > 0 && !_NeedStop)
                {
                    // Waits in 300 ms slices, so _NeedStop is re-checked even if no pulse arrives.
                    Monitor.Wait(_DataLocker, 300);
                }

                // Если программа закончилась, то выйти
                if (_NeedStop)
                {
                    return;
                }

                double time_between_samples = CurrentTimeBaseSettings.SamplingTime.Value;
                double time_first_sample = 0;
                float[] osc_data = (float[])data;

                // Each frame replaces the previous one, which is why timestamps restart at zero.
                Outputs[0].Signal.Clear();
                Outputs[1].Signal.Clear();

                Altalia.Signals.ISignalFreeTime S_sig = Outputs[0].Signal.Signal(0);
                Altalia.Signals.ISignalFreeTime V_sig = Outputs[1].Signal.Signal(0);

                // One-pole smoothing factor; with a 0.002 s interval, alpha = exp(-0.002·2π·5) ≈
                // 0.939, so each raw sample contributes about 6% of the filtered value.
                double alpha = Math.Exp(-time_between_samples * 2 * Math.PI * V_fcut);

                for (int i = 0; i < osc_data.Length; i++)
                {
                    // After Clear, the frame's first sample lands here: it is stored raw, seeds
                    // _lastPos and yields no velocity point, so V ends with one point fewer than
                    // S.
                    if (S_sig.PointsCnt < 1)
                    {
                        _lastPos = osc_data[i];
                        S_sig.AddSamples(new Altalia.Signals.DataSample(time_first_sample + i * time_between_samples, osc_data[i]));
                    }
                    else
                    {
                        float F_osc = (float)(alpha * _lastPos + (1 - alpha) * osc_data[i]);
                        S_sig.AddSamples(new Altalia.Signals.DataSample(time_first_sample + i * time_between_samples, F_osc));
                        // Velocity is the step between successive filtered positions over one
                        // interval; for example, 1.000 → 1.006 m at 0.002 s gives 3 m/s.
                        V_sig.AddSamples(new Altalia.Signals.DataSample(time_first_sample + i * time_between_samples, (float)((F_osc - _lastPos) / time_between_samples)));
                        _lastPos = F_osc;
                    }
                }

                ProcessCoreMessage(EnumCoreMessage.NewData);
            }

            // Gives up the rest of the time slice after the lock is released.
            Thread.Sleep(0);
        }

        /// <summary>
        /// Previous position shared by both handlers: the last filtered value in frame mode, and
        /// the raw value taken at each tenth point in meter mode.
        /// </summary>
        private float _lastPos;
        /// <summary>
        /// Appends a block of meter readings to the running signals without clearing them, places
        /// it by the descriptor's time, and posts AddData.
        /// </summary>
        void ProcessMeterData(object data, object descriptor)
        {
            IDataDescriptor desc = (IDataDescriptor)descriptor;
            double time_first_sample = 0;
            double time_between_samples = CurrentTimeBaseSettings.SamplingTime.Value;
            // The descriptor's Time is scaled by 1e-10 to give the block's start, and the samples
            // then follow at the sampling interval.
            time_first_sample = (double)desc.Time * 1e-10;
            float[] meter_data = (float[])data;

            Altalia.Signals.ISignalFreeTime S_sig = Outputs[0].Signal.Signal(0);
            Altalia.Signals.ISignalFreeTime V_sig = Outputs[1].Signal.Signal(0);

            for (int i = 0; i < meter_data.Length; i++)
            {
                if (S_sig.PointsCnt < 1)
                {
                    _lastPos = meter_data[i];
                    S_sig.AddSamples(new Altalia.Signals.DataSample(time_first_sample + i * time_between_samples, meter_data[i]));
                }
                else
                {
                    // PointsCnt is counted before the current sample is added, so velocity is
                    // taken at the 11th, 21st and later points as (x10 − x0)/(10·dt), using raw,
                    // unfiltered positions.
                    if (S_sig.PointsCnt % 10 == 0)
                    {
                        float newval = meter_data[i];
                        V_sig.AddSamples(new Altalia.Signals.DataSample(time_first_sample + i * time_between_samples, (float)((newval - _lastPos) / (time_between_samples * 10))));
                        _lastPos = newval;
                    }
                    S_sig.AddSamples(new Altalia.Signals.DataSample(time_first_sample + i * time_between_samples, meter_data[i]));
                }
                
            }
            ProcessCoreMessage(EnumCoreMessage.AddData);
            Thread.Sleep(0);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Continuous mode uses the meter measurer, and every other mode uses the oscillographic
        /// one.
        /// </summary>
        public override void Start()
        {
            _Description.RunningState = EnumRunningState.WaitReady;
            BaseMeasurer measurer = _MeterMeasurer;
            if (WorkingMode != EnumWorkingMode.Continuous)
            {
                measurer = _OscMeasurer;
            }
            // OneFrame runs once; otherwise -1 is converted in the default unchecked context and
            // wraps to ulong.MaxValue, the largest run count.
            measurer.RunCount = (ulong)(WorkingMode == EnumWorkingMode.OneFrame ? 1 : -1);
            measurer.StartMeasuring(OnMeasAction);
        }

        public override void Stop()
        {
            if (_MeterMeasurer.IsRun)
            {
                _MeterMeasurer.StopMeasuring();
            }
            if (_OscMeasurer.IsRun)
            {
                _OscMeasurer.StopMeasuring();
            }
        }

        protected override void OnStart()
        {
            // Capture mode is reset to CaptureOrRecaptureAll on both start and stop.
            _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
            base.OnStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        }

        #endregion

        #region ICapturedDevice

        private bool _IsReady = false;

        /// <summary>
        /// Being captured here just means the port is open, so IsCaptured and IsConnected always
        /// agree.
        /// </summary>
        public bool IsCaptured
        {
            get
            {
                return IsConnected;
            }
        }

        public bool IsConnected
        {
            get { return _Transport.Connected; }
        }

        public bool IsReady
        {
            get
            {
                // _IsReady is true only after Capture's Connect has returned without throwing.
                return _IsReady && IsConnected && IsCaptured;
            }
        }

        public void Refresh()
        {
            _Description.State = IsReady ? EnumSourceState.Ready : EnumSourceState.Error;
        }

        public EnumCaptureMode CaptureMode
        {
            get
            {
                return _CaptureMode;
            }
            set
            {
                _CaptureMode = value;
            }
        }

        public void Capture()
        {
            // Cleared first, so a Connect that throws leaves the device not ready.
            _IsReady = false;
            _Transport.Connect();
            _IsReady = true;
        }

        public void Release()
        {
            if (IsConnected)
            {
                _Transport.Disconnect();
            }
            // The state goes to Error even when the port was already closed.
            _Description.State = EnumSourceState.Error;
        }

        #endregion

    }
}
