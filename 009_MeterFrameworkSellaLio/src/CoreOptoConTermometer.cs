/*
 * Drives a two-channel OptoCon temperature meter over TCP/IP and turns its replies into samples on
 * the two core outputs. The constructor builds the transport, the OptoConTermometer device, a
 * capturer and two measurers: one for frame (oscillographic) work and one for continuous metering.
 * Their data events are wired to ProcessOscData and ProcessMeterData. Start picks the measurer
 * from WorkingMode, and Stop and Dispose halt whichever is running. The sampling-time and
 * frame-size settings push their values into the device on every change, and Capture, Release and
 * Refresh keep the reported source state in step with the TCP connection.
 */
using System;
using System.Linq;
using ValreNor;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;
using System.Runtime.InteropServices;
namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Core unit for the thermometer. It owns the device object and both measurers, and it is also
    /// the capture target handed to DeviceCapturer.
    /// </summary>
    [Guid("6FED61D4-9364-4C9E-A764-709C32BA0385")]
    public class CoreOptoConTermometer : CoreDevice, ICapturedDevice
    {
        private TCPIPTransport _Transport;
        protected OptoConTermometer _Device;
        protected DeviceCapturer _DeviceCapturer;
        protected MeterMeasurer _MeterMeasurer;
        protected OscillographicMeasurer _OscMeasurer;
        public const int ChannelCount = 2;
        private SettingsAsValue<double> _SamplingTimeOsc;
        private SettingsAsValue<int> _DataSizeOsc;

        private SettingsAsValue<double> _SamplingTimeLogger;
        private bool _IsReady = false;
        /// <summary>
        /// Moving-average buffers for output 0 and output 1. ProcessMeterData feeds them only when
        /// the matching _avgSize entry is above 1, and OnStart clears and resizes them before each
        /// run.
        /// </summary>
        private QueueCache<float> _avgCache1 = new QueueCache<float>(50);
        private QueueCache<float> _avgCache2 = new QueueCache<float>(50);
        public CoreOptoConTermometer(CoreScheme scheme)
            :base(scheme)
        {
            
            DefaultInit();
        }
        protected override void Dispose(bool disposing)
        {
            // Running measurers are stopped first, then the capturer, then the base class.
            // Checking IsRun leaves an idle measurer untouched.
            if (_MeterMeasurer.IsRun) _MeterMeasurer.StopMeasuring();
            if (_OscMeasurer.IsRun) _OscMeasurer.StopMeasuring();

            _DeviceCapturer.Finish();
            base.Dispose(disposing);
        }
        private void DefaultInit()
        {

            _Transport = new TCPIPTransport();
            _Transport.IPAddress = DeviceAddress.Get("10.128.11.2");
            _Transport.Port = 5000;
            _Transport.Timeout = 600;

            NetworkSettings = new TCPIPCoreNetworkSettings(_Transport, this);

            SetOutputsCount(ChannelCount);

            // The same transport object is handed to NetworkSettings and to the device, so both
            // work on one connection.
            _Device = new OptoConTermometer(_Transport);
            _DeviceCapturer = new DeviceCapturer(this);
           

            _MeterMeasurer = new MeterMeasurer(_Device);
            _OscMeasurer = new OscillographicMeasurer(_Device);
            _MeterMeasurer.OnDataReady += ProcessMeterData;
            _OscMeasurer.OnDataReady += ProcessOscData;
            _MeterMeasurer.OnRunningStateChanged += SetRunningState;
            _OscMeasurer.OnRunningStateChanged += SetRunningState;
            InitDescription();
            
            InitOutputsUnits();
            
            InitTimeBaseSettings();
            
            _DeviceCapturer.Run();
        }

        private void InitDescription()
        {
            _Description.SetType("Измеритель температуры OptoCon", "OptoCon",
                      EnumDeviceInterface.Ethernet_TCPIP,
                      EnumSupportedModes.Oscillographic | EnumSupportedModes.Meter);
            _Description.ChannelCount = ChannelCount;
            _Description.State = EnumSourceState.NotReady;
            _Description.HardVer = "0";
        }
        public TCPIPCoreNetworkSettings NetworkSettings { get; private set; }
        private void InitTimeBaseSettings()
        {
            _SamplingTimeOsc = new SettingsAsValue<double>(0.5, 10.0);

            _SamplingTimeOsc.Value = 0.5;
            _Device.SamplingTime = _SamplingTimeOsc.Value;


            _DataSizeOsc = new SettingsAsValue<int>(2, 10);
            _DataSizeOsc.Value = 10;
            _Device.DataSize = _DataSizeOsc.Value;

            // The frame and logger sampling settings both write the device's single SamplingTime,
            // so the value set last wins. At startup both are 0.5, and each later OnChange
            // overwrites it.
            _SamplingTimeLogger = new SettingsAsValue<double>(0.5, 10.0);
            _SamplingTimeLogger.Value = 0.5;
            _Device.SamplingTime = _SamplingTimeLogger.Value;


            // Frame mode shares the _SamplingTimeOsc and _DataSizeOsc objects. Continuous mode
            // gets only a sampling time.
            CoreTimeBaseSettings tbOscmode = GetTimeBaseSettings(EnumWorkingMode.Frame);
            tbOscmode.SamplingTime = _SamplingTimeOsc;
            tbOscmode.DataSize = _DataSizeOsc;

            GetTimeBaseSettings(EnumWorkingMode.Continuous).SamplingTime = _SamplingTimeLogger;


            // Each handler copies the new value to the device and raises SettingsChanged.
            _SamplingTimeOsc.OnChange += delegate
            {
                _Device.SamplingTime = _SamplingTimeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            _DataSizeOsc.OnChange += delegate
            {
                _Device.DataSize = _DataSizeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            _SamplingTimeLogger.OnChange += delegate
            {
                _Device.SamplingTime = _SamplingTimeLogger.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

        }
        private void InitOutputsUnits()
        {
            foreach (CoreOutput output in Outputs)
            {
                output.DefUnits = "°С";
                // Each output reports degrees Celsius, with limits set to -20 and 120.
                output.SetMinMax(-20, 120);
            }
        }
        /// <summary>
        /// Averaging window per channel. AvgSize hands out this array itself, so writes through it
        /// change the window applied at the next OnStart and the branch taken in ProcessMeterData.
        /// </summary>
        private int[] _avgSize = new int[] {50, 50};
        public int[] AvgSize { get { return _avgSize; } }

        private void ProcessOscData(object data, object descriptor)
        {
            lock (_DataLocker)
            {
                // Waits in 300 ms slices while _Lock is above zero and returns at once if a stop
                // is requested. Monitor.Wait releases _DataLocker during each slice, so the holder
                // can proceed.
                while (_Lock > 0 && !_NeedStop)
                    System.Threading.Monitor.Wait(_DataLocker, 300);
                if (_NeedStop) return;

                // Frame samples start at time 0 and are spaced by the current sampling time. With
                // t = 0.5 and ten replies, the times run 0, 0.5, ..., 4.5.
                var t = CurrentTimeBaseSettings.SamplingTime.Value;
                double offset = 0;
                OptoConReply[] buffer = (OptoConReply[])data;
                for (int i = 0; i < buffer.Length; i++)
                {
                    Outputs[0].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(offset + i * t, buffer[i].T1));
                    Outputs[1].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(offset + i * t, buffer[i].T2));
                }

                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
            System.Threading.Thread.Sleep(0);
        }
        private void ProcessMeterData(object data, object descriptor)
        {
            IDataDescriptor d = (IDataDescriptor)descriptor;

            double offset = 0;

            // Descriptor time is in units of 1e-10 s, so this converts it to seconds. A value of
            // 2e10 gives an offset of 2 s, and with t = 0.5 the third reply of the batch lands at
            // 3.0 s.
            offset = d.Time * 1e-10;

            var t = CurrentTimeBaseSettings.SamplingTime.Value;
            OptoConReply[] buffer = (OptoConReply[])data;
            for (int i = 0; i < buffer.Length; i++)
            {

                // With a window above 1, the cached T1 values are averaged and the average is
                // plotted instead of the raw reading. The cache size was set from _avgSize[0] in
                // OnStart.
                if (_avgSize[0] > 1)
                {
                    _avgCache1.Enqueue(buffer[i].T1);
                    Outputs[0].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(offset + i * t, _avgCache1.Average()));
                }
                else
                {
                    Outputs[0].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(offset + i * t, buffer[i].T1));
                }

                if (_avgSize[1] > 1)
                {
                    _avgCache2.Enqueue(buffer[i].T2);
                    Outputs[1].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(offset + i * t, _avgCache2.Average()));
                }
                else
                {
                    Outputs[1].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(offset + i * t, buffer[i].T2));
                }
            }
            // Continuous data is appended with AddData, whereas frames use NewData.
            ProcessCoreMessage(EnumCoreMessage.AddData);
            System.Threading.Thread.Sleep(0);
        }
        public override void Start()
        {
            _Description.RunningState = EnumRunningState.WaitReady;

            BaseMeasurer Measurer = _MeterMeasurer;
            if (WorkingMode != EnumWorkingMode.Continuous)
                Measurer = _OscMeasurer;

            // In C#, -1 cast to ulong becomes ulong.MaxValue, so every mode except OneFrame gets
            // the largest possible run count. OneFrame runs once.
            Measurer.RunCount = (ulong)(WorkingMode == EnumWorkingMode.OneFrame ? 1 : -1);
            Measurer.StartMeasuring(OnMeasAction);
        }
        public override void Stop()
        {
            if (_MeterMeasurer.IsRun) _MeterMeasurer.StopMeasuring();
            if (_OscMeasurer.IsRun) _OscMeasurer.StopMeasuring();


        }
        protected override void OnStart()
        {
            // The caches are emptied so a new run does not average in readings from the previous
            // one. A window of 1 or less leaves the cache size unchanged, because that window
            // bypasses the cache.
            _avgCache1.Clear();
            _avgCache2.Clear();
            if (_avgSize[0] > 1)
                _avgCache1.Size = _avgSize[0];
            if (_avgSize[1] > 1)
                _avgCache2.Size = _avgSize[1];
            _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
            base.OnStart();
        }
        protected override void OnStop()
        {
            base.OnStop();
            _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        }
        /// <summary>
        /// The capture state is the TCP connection state of the transport.
        /// </summary>
        public bool IsCaptured { get { return IsConnected; } }
        public bool IsConnected
        {
            get
            {
                return _Transport.Connected;
            }
        }
        /// <summary>
        /// Ready requires a completed Capture and a live connection; IsCaptured repeats
        /// IsConnected.
        /// </summary>
        public bool IsReady { get { return _IsReady && IsConnected && IsCaptured; } }
        public void Refresh()
        {
            _Description.State = IsReady ? EnumSourceState.Ready : EnumSourceState.NotReady;
        }

        private volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        public EnumCaptureMode CaptureMode
        {
            get { return _CaptureMode; }
            set { _CaptureMode = value; }
        }

        public void Capture()
        {
            // _IsReady becomes true only after Connect returns. If Connect throws, the flag stays
            // false and the unit stays not ready.
            _IsReady = false;
            _Transport.Connect();
            _IsReady = true;
        }

        public void Release()
        {
            // Disconnects only when connected and always marks the source NotReady. _IsReady is
            // not cleared, so IsReady afterwards depends on the connection state alone.
            if (IsConnected)
                _Transport.Disconnect();
            _Description.State = EnumSourceState.NotReady;
        }
    }
}
