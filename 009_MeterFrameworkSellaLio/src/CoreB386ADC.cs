/*
 * Drives a two-channel B386 ADC over UDP or USB3 in a frame (oscilloscope) mode and a continuous
 * logger mode. Settings objects seen by the host copy each change into buffered values.
 * ApplyOscSettings later synchronizes those buffers and sends to the B386Meter register layer only
 * what changed, or everything when forced. Capture must succeed first, because the Init,
 * ApplySettings and Start methods throw while IsReady is false. Measurers hand decoded blocks to
 * ProcessOscData and ProcessMeterData through their OnDataReady events. In logger mode Measurement
 * appends raw words to a file, which logger ReadData reads back, with WrotedDataLenght and Start
 * tracking how far each side has got.
 */
using ValreNor;
using ValreNor.Transport;
using MeterFramework.SellaLio.Helpers;
using MeterFramework.SellaLio.Properties;
using MeterFramework.SellaLio.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;
using MeterFramework.Core.Signal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace MeterFramework.SellaLio
{
    [Guid("BA6E3138-FD73-43C1-AA85-0A4B293978E6")]
    public class CoreB386ADC : CoreDevice, ICapturedDevice, IOscDevice, ILogerDevice, IMeasureInFileHelper
    {
        /// <summary>
        /// In frame mode Start holds the device memory address where a captured frame begins; in
        /// the logger subclass it is the index of the next 32-bit word to read back from the raw
        /// file.
        /// </summary>
        internal class FrameDataDescriptor : DataDescriptor
        {
            public Int64 Start { get; set; }
            public Byte ActiveChannelCount { get; set; }
        }
        internal class LoggerDataDescriptor : FrameDataDescriptor
        {
            /// <summary>
            /// Number of 32-bit words appended to the raw file so far; Measurement increases it and
            /// logger GetDataInfo reads it, both under _lockVarDataLenght.
            /// </summary>
            public Int64 WrotedDataLenght;
            /// <summary>
            /// Selects which of the two device memory banks the next logger read uses; Measurement
            /// flips it after draining each batch.
            /// </summary>
            public bool isFirstMemoryBanck = true;
        }

        private TypeProtocol[] supportedProtocols = new TypeProtocol[]
        {
            TypeProtocol.UDP,
            TypeProtocol.USB3,
        };

        public FusedCoreSettings FusedSettings { get; private set; }

        public const Int32 ChannelCount = 2;

        #region Type/Id.

        private B386Meter _SpecDevice;
        /// <summary>
        /// Voltage range in volts that InitChannelSettings applies to every output.
        /// </summary>
        private double min = -10;
        private double max = 10;

        #endregion

        #region Synchro settings.

        private List<String> _SynchSources;
        private SettingsAsListOfCodes<String> _SynchSource;
        /// <summary>
        /// Trigger level held as a 16-bit device code in 0..65535; the OnGetValue and OnGetCode
        /// handlers convert between volts and code using the calibration of the selected trigger
        /// source.
        /// </summary>
        private SettingsAsCode<Double> _SynchLevel = new SettingsAsCode<Double>(0u, 65535u);
        /// <summary>
        /// Each BufferedValue has a Public side written by the settings handlers and a Protected
        /// side read by ApplyOscSettings after Synchronize, whose result is used there as the
        /// change flag.
        /// </summary>
        private BufferedValue<ushort> _SynchLevelBuffered = new BufferedValue<ushort>();

        private BufferedValue<Boolean> _SynchByPositiveEdge = new BufferedValue<bool>(true);
        private BufferedValue<Boolean> _SynchNormalMode = new BufferedValue<bool>(false);
        public BufferedValue<Boolean> _FilteredValue = new BufferedValue<bool>(false);
        private BufferedValue<Byte> _SynchSourceBuffered = new BufferedValue<byte>();

        #endregion

        #region Work protected interface.

        protected DeviceCapturer _DeviceCapturer;
        protected OscillographicMeasurer _OscMeasurer;
        protected MeterMeasurer _MeterMeasurer;

        #endregion

         private FusedTransport _transport;
        protected ValreNor.Transport.UDPTransport transportTcpIp;

        /// <summary>
        /// Static counter shared by all instances; DefaultInit uses it only to give each instance
        /// its own local UDP port.
        /// </summary>
        private static UInt32 CountDevices = 0;

        private FrameDataDescriptor _FrameDataDesc;
        private LoggerDataDescriptor _MeterDataDesc;
        /// <summary>
        /// Guards WrotedDataLenght, which Measurement increments and logger GetDataInfo reads.
        /// </summary>
        private object _lockVarDataLenght = new object();

        private void CreateSpecDevice()
        {
            _SpecDevice = new B386Meter(_transport);
        }

        public CoreB386ADC(CoreScheme scheme)
            : base(scheme)
        {
            // DefaultInit must run before CreateSpecDevice, because it creates the transport that
            // B386Meter is built on.
            DefaultInit();
            CreateSpecDevice();

            _DeviceCapturer = new DeviceCapturer(this);
            _OscMeasurer = new OscillographicMeasurer(this);
            _OscMeasurer.OnDataReady += ProcessOscData;
            _OscMeasurer.OnRunningStateChanged += SetRunningState;
            _MeterMeasurer = new MeterMeasurer(this, 25);
            _MeterMeasurer.OnDataReady += ProcessMeterData;
            _MeterMeasurer.OnRunningStateChanged += base.SetRunningState;
            InitDescription();
            InitChannelSettings();
            InitTimeBaseSettings();
            InitSynchSettings();

            // The capture ID is the local IPv4 address read as a 32-bit integer; Capture copies it
            // into _CaptureID, and any non-zero value there counts as captured.
            var localIpBytes = NetLib.LocalIP4.GetAddressBytes();
            _CaptureID_Const = BitConverter.ToUInt32(localIpBytes, 0);

            // The capturer starts only once the capture ID and all settings exist.
            _DeviceCapturer.Run();
            _measureInFile = new MeasureInFile(this);
        }

        #region Synchro initializing.

        private void InitSynchSettings()
        {
            // List order fixes the source codes: 0 and 1 are the channels and 2 is external. The
            // level handlers treat any code of 2 or more as external.
            _SynchSources = new List<String>();
            _SynchSources.Add(Resources.Str_Channel + " 1");    // 0
            _SynchSources.Add(Resources.Str_Channel + " 2");    // 1
            _SynchSources.Add(Resources.Device_SynchSource_Ext);// 2

            _SynchSource = new SettingsAsListOfCodes<string>(_SynchSources);
            CurrentSynchSettings.Level = _SynchLevel;
            CurrentSynchSettings.Source = _SynchSource;

            _SynchLevel.OnGetValue += _SynchLevel_OnGetValue;
            _SynchLevel.OnGetCode += _SynchLevel_OnGetCode;
            _SynchLevel.Value = 0;

            CurrentSynchSettings.FilterLP = LowPassFilter.Off;

            // Each change stores the new code for the next ApplyOscSettings and raises
            // SettingsChanged, so the host sees that settings are pending.
            _SynchLevel.OnChange += delegate
            {
                _SynchLevelBuffered.Public = (ushort)_SynchLevel.Code;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            _SynchSource.OnChange += delegate
            {
                _SynchSourceBuffered.Public = (Byte)_SynchSource.Code;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            CurrentSynchSettings.OnModeAndEdgeChange += _SynchSettings_OnChange;

        }

        /// <summary>
        /// Turns edge and mode into the flags the device takes: true means positive edge, and true
        /// means normal (Waiting) mode.
        /// </summary>
        private void _SynchSettings_OnChange()
        {
            _SynchByPositiveEdge.Public = CurrentSynchSettings.Edge == EnumSynchEdge.Positive;
            _SynchNormalMode.Public = CurrentSynchSettings.Mode == EnumSynchMode.Waiting;
            // The trigger filter is switched on only while the low-pass filter is on.
            // ApplyOscSettings passes it to the device as 10 or 0.
            _FilteredValue.Public =
                CurrentSynchSettings.FilterLP != LowPassFilter.Off;

            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
        }

        /// <summary>
        /// Converts a raw level code to volts with the calibration of the trigger channel. The
        /// external source has no calibration here, so its level always reads as 0.
        /// </summary>
        private double _SynchLevel_OnGetValue(uint code)
        {
            int ch = _SynchSourceBuffered.Public;

            if (ch >= 2)
                return 0;

            return _SpecDevice.GetCalibration(ch).ToValue((ushort)code);
        }

        /// <summary>
        /// Inverse of _SynchLevel_OnGetValue: with channel 1 selected (code 0), the value goes
        /// through calibration 0's ToCode. The external source pins the code to 32767, the middle
        /// of 0..65535.
        /// </summary>
        private UInt32 _SynchLevel_OnGetCode(double value)
        {
            int ch = _SynchSourceBuffered.Public;

            if (ch >= 2)
                return 32767u;

            return _SpecDevice.GetCalibration(ch).ToCode(value);
        }

        #endregion

        #region Initializing steps.
        protected void InitDescription()
        {
            // Declares two modes and a UDP default interface; the state stays NotReady until
            // Refresh finds IsReady true.
            _Description.SetType(Resources.Str_ADC + " B386", "B386", EnumDeviceInterface.Ethernet_UDP, EnumSupportedModes.Oscillographic | EnumSupportedModes.Meter);
            _Description.ChannelCount = ChannelCount;
            _Description.State = EnumSourceState.NotReady;
            _Description.HardVer = "0";
        }

        /// <summary>
        /// Takes serial and FPGA version from the identification register read in Capture, and the
        /// interface from the protocol currently selected.
        /// </summary>
        private void UpdateInfoInDescription(B386Meter.R15Register r15)
        {
            _Description.Interface = FusedSettings.TypeProtocolToDeviceInterface();
            _Description.Serial = r15.Serial.ToString();
            _Description.FirmVer = r15.FPGAVersion.ToString();
        }
        private Calibration[] GetCurrentCallibrations()
        {
            var calb = new Calibration[2];
            for (int i = 0; i < 2; i++)
            {
            }
            return calb;
        }

        private void InitChannelSettings()
        {
            // Outputs already exist because DefaultInit called SetOutputsCount(2), so this sets
            // units and the -10..10 V range on both.
            for (int i = 0; i < Outputs.Count; i++)
            {
                Outputs[i].DefUnits = Resources.Units_V;
                Outputs[i].SetMinMax(min, max);
            }
        }
        #endregion

        #region Osc temporary processing methods.

        private void ProcessOscData(Object data, Object descriptor)
        {
            // синхронизация со штатными потоками измерения паузы, получения сообщения о необходимости остановить поток и т.д.
            lock (_DataLocker)
            {
                // Waits while _Lock is held. The 300 ms timeout lets the loop recheck _NeedStop
                // even when no pulse arrives.
                while (_Lock > 0 && !_NeedStop)
                    System.Threading.Monitor.Wait(_DataLocker, 300);

                if (_NeedStop)
                    return;

                double firsttime = 0;
                float[][] arr = (float[][])data;
                // Expects exactly one array per channel; anything else drops the frame.
                if (arr.Length != 2)
                    return;
                double samplingTime = CurrentTimeBaseSettings.SamplingTime.Value;

                // A channel with an empty array keeps its previous signal. Other channels are
                // cleared and refilled from time 0 in SamplingTime steps, so each frame replaces
                // the last one.
                for (var ch = 0; ch < 2; ch++)
                {
                    if (arr[ch].Length == 0)
                        continue;
                    Outputs[ch].Signal.Clear();
                    BaseSignal.AddData(Outputs[ch].Signal.Signal(0), firsttime, samplingTime, arr[ch]);
                }
                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
            // чтобы интрефейсная часть отрисовала
            Thread.Sleep(0);
        }
        #endregion

        #region measure logger

        /// <summary>
        /// Unlike ProcessOscData, this appends to the existing signals, so successive blocks build
        /// one continuous record.
        /// </summary>
        private void ProcessMeterData(Object data, Object descriptor)
        {
            var descr = (IDataDescriptor)descriptor;
            var samplingTime = CurrentTimeBaseSettings.SamplingTime.Value;

            // Example: a descriptor Time of 1,000,000 gives a first sample at 1e-4 s.
            double firsttime = (double)descr.Time * 1e-10;  // штампы времени 1е-10 c

            float[][] arr = (float[][])data;
            if (arr.Length != 2)
                return;

            // Channels are appended in parallel, each to its own output signal.
            Parallel.For(0, ChannelCount, (i) =>
            {
                if (arr[i].Length == 0)
                    return;
                BaseSignal.AddData(Outputs[i].Signal.Signal(0), firsttime, samplingTime, arr[i]);
            });

            // Advances the descriptor past this block. For example, 1000 samples at 1e-7 s add
            // 1000 * 1e-7 / 1e-10 = 1,000,000 ticks to Time and 1000 to Start, so the next logger
            // read begins after them.
            _MeterDataDesc.Time += (UInt64)(arr[0].Length * _MeterDataDesc.SamplingTime / 1e-10);
            _MeterDataDesc.Start += arr[0].Length;
            ProcessCoreMessage(EnumCoreMessage.AddData);
            Thread.Sleep(0);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Для предотвращения попыток асинхронной работы при переключении.
            if (_OscMeasurer.IsRun)
                _OscMeasurer.StopMeasuring();

            if (_MeterMeasurer.IsRun)
                _MeterMeasurer.StopMeasuring();

            // The capturer is finished only after both measurers have stopped, and the file helper
            // is disposed last, after the base.
            _DeviceCapturer.Finish();

            base.Dispose(disposing);
            MeasureInFile.Dispose();
        }

        #region Transport settings.
        private void DefaultInit()
        {
            // The UDP transport gets a fixed remote address and port. The local port is 50000 plus
            // the instance count, so the third instance created gets 50002.
            _transport = new FusedTransport(supportedProtocols);
            transportTcpIp = _transport.GetProtocol<UDPTransport>();

            transportTcpIp.IPAddress = DeviceAddress.Get("172.17.11.169");
            transportTcpIp.Port = 26737;
            transportTcpIp.LocalPort = 50000 + CountDevices;
            CountDevices++;

            FusedSettings = new FusedCoreSettings(_transport, this);

            SetOutputsCount(ChannelCount);
        }
        #endregion

        public bool GetChannelEnable(int ch)
        {
            return _EnabledChannels[ch].Public;
        }

        #region Osc settings.

        /// <summary>
        /// Включение каналов.
        /// </summary>        
        private BufferedArray<Boolean> _EnabledChannels = new BufferedArray<Boolean>(ChannelCount, true);

        #region Time base.

        private SettingsAsValue<Double> _SamplingTimeOsc;
        private BufferedValue<Double> _SamplingTimeOscBuffered;

        private SettingsAsValue<Int32> _DataSizeOsc;
        private BufferedValue<Int32> _DataSizeOscBuffered;

        private SettingsAsValue<Int32> _PrePostHistOsc;
        private BufferedValue<Int32> _PrePostHistOscBuffered;

        private SettingsAsValue<Double> _SamplingTimeLogger;
        private BufferedValue<Double> _SamplingTimeLoggerBuffered;
        #endregion

        private void InitTimeBaseSettings()
        {
            // Frame sampling time ranges from 10 ns to 1 s and defaults to 10 µs.
            _SamplingTimeOsc = new SettingsAsValue<Double>(10E-9, 1.00);
            _SamplingTimeOsc.Value = 10E-6;
            _SamplingTimeOscBuffered = new BufferedValue<Double>(_SamplingTimeOsc.Value);

            // Frame size ranges from 2 to 10,000,000 points and defaults to 1001; pre/post history
            // ranges from 0 to 100000.
            _DataSizeOsc = new SettingsAsValue<Int32>(2, 10000000);
            _DataSizeOsc.Value = 1001;
            _DataSizeOscBuffered = new BufferedValue<Int32>(_DataSizeOsc.Value);

            _PrePostHistOsc = new SettingsAsValue<int>(0, 100000);
            _PrePostHistOsc.Value = 0;
            _PrePostHistOscBuffered = new BufferedValue<Int32>(_PrePostHistOsc.Value);

            // Logger sampling time ranges from 100 ns to 1 s and starts at its fastest value. Each
            // buffered copy starts equal to its setting's default.
            _SamplingTimeLogger = new SettingsAsValue<double>(1e-7, 1);
            _SamplingTimeLogger.Value = 1E-7;
            _SamplingTimeLoggerBuffered = new BufferedValue<double>(_SamplingTimeLogger.Value);


            var osc = GetTimeBaseSettings(EnumWorkingMode.Frame);
            osc.SamplingTime = _SamplingTimeOsc;
            osc.DataSize = _DataSizeOsc;
            osc.PrePostHist = _PrePostHistOsc;

            // The Continuous-mode time base receives only a sampling time; frame size and history
            // belong to Frame mode alone.
            var log = GetTimeBaseSettings(EnumWorkingMode.Continuous);
            log.SamplingTime = _SamplingTimeLogger;

            _SamplingTimeOsc.OnChange += delegate
            {
                _SamplingTimeOscBuffered.Public = _SamplingTimeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
            _DataSizeOsc.OnChange += delegate
            {
                _DataSizeOscBuffered.Public = _DataSizeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
            _PrePostHistOsc.OnChange += delegate
            {
                _PrePostHistOscBuffered.Public = _PrePostHistOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            _SamplingTimeLogger.OnChange += delegate
            {
                _SamplingTimeLoggerBuffered.Public = _SamplingTimeLogger.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
        }
        #endregion

        #region Capture/Release.

        private UInt32 _CaptureID_Const;
        private UInt32 _CaptureID;
        private bool _IsReady;

        /// <summary>
        /// True exactly while _CaptureID is non-zero; Capture sets it and Release clears it.
        /// </summary>
        public bool IsCaptured
        {
            get
            {
                return _CaptureID != 0; ;
            }
        }

        public bool IsConnected { get { return _transport.CurrentTransport.Connected; } }

        /// <summary>
        /// Needs a completed Capture (_IsReady), a live transport connection and a capture ID all
        /// at once.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _IsReady && IsConnected && IsCaptured;
            }
        }

        public EnumCaptureMode CaptureMode
        {
            get { return _CaptureMode; }
            set { _CaptureMode = value; }
        }
        /// <summary>
        /// OnStart resets this to RecaptureAfterLostConnection and OnStop switches it to
        /// CaptureAny.
        /// </summary>
        volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.RecaptureAfterLostConnection;

        public void Refresh()
        {
            bool connectStatus = _transport.CurrentTransport.Connected;

            // Publishes the IsReady result into the description as Ready or NotReady.
            _Description.State = IsReady
                ? EnumSourceState.Ready
                : EnumSourceState.NotReady;
        }

        public void Capture()
        {
            // Cleared first, so a failure at any later step leaves the device not ready.
            _IsReady = false;
            if (_transport.CurrentTypeProtocol.Equals(TypeProtocol.USB3))
            {
                // перед открытием устанавливаем серийный номер, только в случае когда найден девайс
                // т.е. позволяем одно открытое устройство в системе.
                var ftdUsb3 = _transport.GetProtocol<FtdUsb3>();

                // Takes the first listed USB3 device's serial, then rescans for an entry with that
                // serial, accepting it only if the serial contains "386". If nothing matches and
                // the first entry contains "386", that serial is used.
                var deviceList = ftdUsb3.GetDeviceList();
                if (deviceList.Count > 0)
                    ftdUsb3.SerialNumber = deviceList[0].SerialNumber;

                var dvList = ftdUsb3.GetDeviceList();
                UsbDeviceInfo currDvc = null;
                if (!String.IsNullOrEmpty(ftdUsb3.SerialNumber))
                    foreach (var di in dvList)
                        if (di.SerialNumber.Equals(ftdUsb3.SerialNumber) && ftdUsb3.SerialNumber.Contains("386"))
                        {
                            currDvc = di;
                            break;
                        }

                if (dvList.Count != 0 && currDvc == null)
                    if (dvList[0].SerialNumber.Contains("386"))
                        ftdUsb3.SerialNumber = dvList[0].SerialNumber;
            }

            _transport.CurrentTransport.Connect();

            var r15 = _SpecDevice.GetId();

            // Only device type 902 is accepted; any other ID aborts the capture with
            // NotSupportedException.
            if (!r15.TypeID.Equals(902u))
                throw new NotSupportedException(r15.TypeID.ToString() + " не подерживаются");

            UpdateInfoInDescription(r15);

            _CaptureID = _CaptureID_Const;

            // Memory setup, ADC configuration and calibration reading run only after the ID check
            // passes. Both level conversion and ReadData use the calibration read here.
            _SpecDevice.InitMemory();
            _SpecDevice.ConfigAdc();

            _SpecDevice.ReadCollibrate();
            _IsReady = true;

        }

        public void Release()
        {
            // Disconnects only when connected, then clears the capture ID so IsCaptured and
            // IsReady become false, and reports the state change.
            if (IsConnected)
                _transport.CurrentTransport.Disconnect();

            _CaptureID = 0;

            _Description.State = EnumSourceState.NotReady;
            base.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.StateChanged);
        }
        #endregion

        #region Работа осцилографа.

        void IOscDevice.Init()
        {
            if (!IsReady)
                throw new System.InvalidOperationException("Устройство не готово");

            // Switches to frame mode by dropping the logger descriptor and creating a fresh frame
            // descriptor. This must happen before ApplySettings, which writes into _FrameDataDesc.
            _MeterDataDesc = null;
            _FrameDataDesc = new FrameDataDescriptor();
            _SpecDevice.Reset();
        }

        void IOscDevice.ApplySettings(bool forceAll)
        {
            if (!IsReady)
                throw new System.InvalidOperationException("Устройство не готово");

            _SpecDevice.Reset();
            ApplyOscSettings(_FrameDataDesc, forceAll);

            // Time stays at UInt64.MaxValue until GetDataInfo sees a finished frame and sets it to
            // 0.
            _FrameDataDesc.Time = UInt64.MaxValue;
        }

        /// <summary>
        /// Настроить прибор в соответствии с основными настройками.
        /// </summary>
        private void ApplyOscSettings(FrameDataDescriptor descriptor, bool forceAll)
        {
            // SynchronizeAll moves every channel enable to its Protected side and reports whether
            // any of them changed.
            var isChannelModeHasChanged = _EnabledChannels.SynchronizeAll();
            var isLogerMode = WorkingMode == EnumWorkingMode.Continuous;
            if (isChannelModeHasChanged || forceAll)
            {
                Byte activeChCount = 0;
                for (int i = 0; i < _EnabledChannels.Length; i++)
                {
                    if (_EnabledChannels[i].Protected)
                        activeChCount++;
                    // Stored on every pass, so after the loop it holds the total number of enabled
                    // channels.
                    descriptor.ActiveChannelCount = activeChCount;
                }
                _SpecDevice.SetChStates(_EnabledChannels[0].Protected, _EnabledChannels[1].Protected, false);
            }

            // включить логгер
            _SpecDevice.SetLoggerEnable(WorkingMode == EnumWorkingMode.Continuous);
            _SpecDevice.DataEmulation(false);

            // Frame size is synchronized in both modes but sent to the device, and recorded in the
            // descriptor, only in frame mode.
            var chnagedDataSize = _DataSizeOscBuffered.Synchronize();
            if (chnagedDataSize || forceAll)
                if (!isLogerMode)
                {
                    _SpecDevice.SetSegmentSize((uint)_DataSizeOscBuffered.Protected);
                    descriptor.DataSize = _DataSizeOscBuffered.Protected;
                }

            var chnagedHist = _PrePostHistOscBuffered.Synchronize();
            if (chnagedHist || forceAll)
            {
                // In continuous mode the device always gets a pre-history of 0, whatever the
                // setting says.
                var hist = (uint)(WorkingMode != EnumWorkingMode.Continuous ? _PrePostHistOscBuffered.Protected : 0);
                _SpecDevice.SetPreHist(hist);
            }

            // In frame mode each channel buffer is resized to the frame size if enabled, or to 0
            // if not. For example, with channel 1 on, channel 2 off and 1001 points, the sizes
            // become 1001 and 0.
            if ((isChannelModeHasChanged || chnagedDataSize || forceAll) && !isLogerMode)
                for (int i = 0; i < ChannelCount; i++)
                    Array.Resize(ref _DataBuffer[i], _EnabledChannels[i].Protected ? _DataSizeOscBuffered.Protected : 0);

            // The logger or frame sampling time is chosen by mode. The value stored in the
            // descriptor is what ProcessMeterData uses to advance Time.
            var set = isLogerMode ? _SamplingTimeLoggerBuffered : _SamplingTimeOscBuffered;
            if (set.Synchronize() || forceAll)
            {
                _SpecDevice.SetSampleRate(set.Protected);
                descriptor.SamplingTime = set.Protected;
            }

            // The non-short-circuit | makes every buffer synchronize even after one reports a
            // change; with || the later ones would stay pending.
            var isDirtyAlgo = _SynchSourceBuffered.Synchronize() | _SynchLevelBuffered.Synchronize() | _SynchNormalMode.Synchronize() | _SynchByPositiveEdge.Synchronize() | _FilteredValue.Synchronize();
            if (isDirtyAlgo || forceAll)
            {
                // Sends source code (0..2), edge, level code and filter as one trigger
                // configuration, then the normal/auto mode flag.
                _SpecDevice.TriggeredSettings(
                    _SynchSourceBuffered.Protected,
                    _SynchByPositiveEdge.Protected,
                    _SynchLevelBuffered.Protected,
                    (uint)(_FilteredValue.Protected ? 10 : 0));

                _SpecDevice.SetSync(_SynchNormalMode.Protected);
            }
        }


        void IOscDevice.Finish()
        {
            // Performs only the readiness check.
            if (!IsReady)
                throw new System.InvalidOperationException("Устройство не готово");
        }
        void IOscDevice.Start()
        {
            if (!IsReady)
                throw new System.InvalidOperationException("Устройство не готово");

            _SpecDevice.Start();
        }

        bool IOscDevice.SettingsIsChanged
        {
            get { return CheckOscSettings(); }
        }
       public MeasureInFile MeasureInFile { get { return _measureInFile; } }
       MeasureInFile _measureInFile;

        /// <summary>
        /// Reports through SettingsIsChanged whether any frame-mode buffered setting still has an
        /// unapplied change.
        /// </summary>
        protected virtual bool CheckOscSettings()
        {
            return _SamplingTimeOscBuffered.Changed
                || _DataSizeOscBuffered.Changed
                || _PrePostHistOscBuffered.Changed
                || _EnabledChannels.AnyChanged
                || _SynchSourceBuffered.Changed
                || _SynchLevelBuffered.Changed
                || _SynchNormalMode.Changed
                || _SynchByPositiveEdge.Changed
                || _FilteredValue.Changed;
        }

        IDataDescriptor IOscDevice.GetDataInfo()
        {
            // Polls device status. Until MeansEnd is set the descriptor goes back marked not
            // ready; once set, it records the frame's first memory address and time 0.
            var sr = _SpecDevice.GetStatus();

            _FrameDataDesc.DataIsReady = sr.MeansEnd;

            if (!_FrameDataDesc.DataIsReady)
                return _FrameDataDesc;

            _FrameDataDesc.Start = _SpecDevice.GetFirstAddressMem();
            _FrameDataDesc.Time = 0;
            return _FrameDataDesc;
        }

        /// <summary>
        /// Массив данных каналов.
        /// </summary>
        private float[][] _DataBuffer = new float[][] { new float[0], new float[0] };

        /// <summary>
        /// Reads DataSize 32-bit words starting at the frame address, in as many chunks as the
        /// device returns.
        /// </summary>
        void IOscDevice.ReadData(IDataDescriptor descriptor, out Object buffer)
        {
            var dataSize = descriptor.DataSize;
            var startAdd = (uint)_FrameDataDesc.Start;
            var retValueIdx = 0;

            int[] data = new int[dataSize];
            int bytesInReceiveBuf = 0;
            while (dataSize != 0)
            {
                bytesInReceiveBuf = 0;

                var close = _SpecDevice.GetData((uint)dataSize, startAdd, (uint)_PrePostHistOsc.Value, out bytesInReceiveBuf);

                // The device reports bytes; dividing by 4 gives words. For example, 4000 bytes is
                // 1000 words, so the address advances by 1000 and the remaining count drops by
                // 1000.
                bytesInReceiveBuf /= 4;

                // A chunk of zero ends the loop, and any words not yet filled stay 0 in data.
                if (bytesInReceiveBuf == 0)
                    break;

                startAdd += (uint)bytesInReceiveBuf;
                dataSize -= bytesInReceiveBuf;

                // The destination byte offset is the word index times 4, so chunks land back to
                // back.
                Buffer.BlockCopy(close, 0, data, retValueIdx * 4, bytesInReceiveBuf * 4);
                retValueIdx += bytesInReceiveBuf;
            }

            var k = _SpecDevice.GetCalibration();

            var buf = new float[2][];
            buf[0] = new float[data.Length];
            buf[1] = new float[data.Length];
            // Each word carries both channels: the low 16 bits are channel 1 and the high 16 bits
            // channel 2, each read unsigned as Gain * code - Offset. For example, word 0x01000200
            // gives channel 1 code 512 and channel 2 code 256.
            for (int i = 0; i < data.Length; i++)
            {
                buf[0][i] = (float)k[0].Gain * (ushort)(data[i] >> 0) - (float)k[0].Offset;
                buf[1][i] = (float)k[1].Gain * (ushort)(data[i] >> 16) - (float)k[1].Offset;
            }

            buffer = buf;
        }

        #endregion

        /// <summary>
        /// Does nothing if the value is unchanged; otherwise it stores a pending enable that
        /// reaches the device at the next ApplyOscSettings.
        /// </summary>
        public void SetChannelEnable(int ch, bool value)
        {
            if (_EnabledChannels[ch].Public == value)
                return;

            _EnabledChannels[ch].Public = value;
            base.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.OutputsCountChanged);
        }

        protected override void OnStart()
        {
            _CaptureMode = EnumCaptureMode.RecaptureAfterLostConnection;
            base.OnStart();
        }
        protected override void OnStop()
        {
            base.OnStop();
            _CaptureMode = EnumCaptureMode.CaptureAny;
        }

        public override void Start()
        {
            _Description.RunningState = EnumRunningState.WaitReady;
            var measurer = _OscMeasurer as BaseMeasurer;

            // Continuous mode uses the meter measurer; every other mode uses the oscilloscope
            // measurer.
            if (WorkingMode == EnumWorkingMode.Continuous)
                measurer = _MeterMeasurer as BaseMeasurer;

            // OneFrame runs once. For other modes, -1 converted to UInt64 in the default unchecked
            // context gives UInt64.MaxValue, i.e. no practical limit.
            measurer.RunCount = (UInt64)(WorkingMode == EnumWorkingMode.OneFrame ? 1 : -1);
            measurer.StartMeasuring(OnMeasAction);
        }

        /// <summary>
        /// Stops whichever measurer is running; Abort does the same through AbortStopping.
        /// </summary>
        public override void Stop()
        {
            if (_OscMeasurer.IsRun)
                _OscMeasurer.StopMeasuring();

            if (_MeterMeasurer.IsRun)
                _MeterMeasurer.StopMeasuring();
        }

        public override void Abort()
        {
            if (_OscMeasurer.IsRun)
                _OscMeasurer.AbortStopping();

            if (_MeterMeasurer.IsRun)
                _MeterMeasurer.AbortStopping();
        }

        #region Logger mode

        void ILogerDevice.Start()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _SpecDevice.Start();
        }

        void ILogerDevice.Init()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _FrameDataDesc = null;
            // Logger counterpart of frame Init: drops the frame descriptor, resets the device and
            // zeroes the counters. The bank flag starts true through its initializer.
            _MeterDataDesc = new LoggerDataDescriptor();
            _SpecDevice.Reset();
            _MeterDataDesc.Time = 0;
            _MeterDataDesc.Start = 0;
            _MeterDataDesc.DataSize = 0;
            _MeterDataDesc.WrotedDataLenght = 0;
        }

        /// <summary>
        /// One pass of the logger pump. If the status read throws or reports no data, it sleeps 50
        /// ms and returns. MeansEnd marks the descriptor as overflowed and returns without reading.
        /// </summary>
        public void Measurement(FileWrapper fileHelper)
        {
            B386Meter.RLoggerCntStatusRegister arg;
            try
            {
                arg = _SpecDevice.GetLoggerStatus();
            }
            catch
            {
                Thread.Sleep(50);
                return;
            }
            if (arg.DataCount == 0)
            {
                Thread.Sleep(50);
                return;
            }
            if (arg.MeansEnd)
            {
                _MeterDataDesc.DataOverflow = arg.MeansEnd;
                return;
            }
            var countData = arg.DataCount;
            uint offset = 0;

            var currCountData = 0;
            var retryCount = 0;
            var maxPackegeCount = 3;
            var pCount = 0;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            while (countData != 0)
            {
                pCount++;
                var cDtCt = countData;
                int receiveBytes;
                byte[] data;

                if (pCount > 2)
                {
                    Console.WriteLine(String.Format("Times: {0}", pCount));
                }
                var readFailed = false;
                try
                {
                    // Each attempt asks for all remaining words from the current bank at the
                    // current offset; an exception or zero bytes counts as a failure.
                    data = _SpecDevice.ReadLoggerData2(cDtCt, _MeterDataDesc.isFirstMemoryBanck, offset, out receiveBytes);
                    if (receiveBytes == 0)
                        readFailed = true;
                }
                catch (Exception)
                {
                    readFailed = true;
                    receiveBytes = 0;
                    data = new byte[1];
                }
                // After three retries have also failed, the rest of the batch (countData * 4
                // bytes) is written as a zero-filled block. The file still advances by the full
                // batch and the loop ends.
                if (readFailed && retryCount == maxPackegeCount)
                {
                    receiveBytes = (int)countData * 4;
                    data = new byte[receiveBytes];
                }
                // Retries 25 ms apart without moving the offset.
                if (readFailed && retryCount != maxPackegeCount)
                {
                    retryCount++;
                    Thread.Sleep(25);
                    continue;
                }
                retryCount = 0;

                fileHelper.AppendToFile(data, receiveBytes);

                // Converts bytes to words, so offset, remaining count and WrotedDataLenght are all
                // kept in words.
                receiveBytes /= 4;
                offset += (uint)receiveBytes;
                countData -= (uint)receiveBytes;
                currCountData += receiveBytes;
                lock (_lockVarDataLenght)
                    _MeterDataDesc.WrotedDataLenght += receiveBytes;
            }
            // The next pass reads the other memory bank.
            _MeterDataDesc.isFirstMemoryBanck = !_MeterDataDesc.isFirstMemoryBanck;
            sw.Stop();
            // Batches smaller than 1024 words end with a 100 ms pause instead of the computed
            // delay.
            if (currCountData < 1024)
            {
                Thread.Sleep(100);
                return;
            }

            // Pacing. At 1e-7 s, samples = 4e7 and spd = 2^24 * 0.1 / 4e7 ≈ 0.042 s, with 0.3 s as
            // the ceiling. If the reads took 12 ms, delay = (int)(41.9 - 12) = 29 ms; otherwise
            // delay stays 1, and there is always an extra 1 ms sleep.
            var samples = 4.0f / _MeterDataDesc.SamplingTime;
            double numb = (1 << 24);
            double k = 0.1;
            double spd = numb * k / samples;
            if (spd > 0.3)
                spd = 0.3;

            var delay = 1;
            if (spd * 1000.0 > sw.ElapsedMilliseconds)
                delay = (int)Math.Abs(spd * 1000.0 - sw.ElapsedMilliseconds);

            Thread.Sleep(1);
            Thread.Sleep(delay);
        }

        void ILogerDevice.ApplySettings()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _SpecDevice.Reset();
            // Always pushes every setting, since forceAll is true.
            ApplyOscSettings(_MeterDataDesc, true);
        }

        void ILogerDevice.Finish()
        {
            // Stops the device without a readiness check.
            _SpecDevice.Stop();

        }

        IDataDescriptor ILogerDevice.GetDataInfo()
        {
            // Copied under the lock so one consistent count is compared with Start.
            Int64 p = 0;
            lock (_lockVarDataLenght)
                p = _MeterDataDesc.WrotedDataLenght;

            _MeterDataDesc.DataIsReady = (p > _MeterDataDesc.Start);
            if (!_MeterDataDesc.DataIsReady)
                return _MeterDataDesc;


            // Limits a block to 1,000,000 words. For example, 2,500,000 written with Start
            // 1,000,000 leaves 1,500,000, trimmed to 1,000,000.
            var dataCount = (p - _MeterDataDesc.Start);
            if (dataCount > 1000000)
                dataCount = 1000000;
            _MeterDataDesc.DataSize = (int)dataCount;
            return _MeterDataDesc;
        }

        void ILogerDevice.ReadData(IDataDescriptor descriptor, out Object buffer)
        {
            // Word count and word index become byte length and byte offset through << 2; for
            // example, Start 1,000,000 reads from byte 4,000,000. Decoding then matches frame
            // ReadData.
            byte[] input = this.MeasureInFile.ReadFile(_MeterDataDesc.DataSize << 2, _MeterDataDesc.Start << 2);
            int[] data = new int[input.Length >> 2];
            Buffer.BlockCopy(input, 0, data, 0, input.Length);
            var k = _SpecDevice.GetCalibration();

            var buf = new float[2][];
            buf[0] = new float[data.Length];
            buf[1] = new float[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                buf[0][i] = (float)k[0].Gain * (ushort)data[i] - (float)k[0].Offset;
                buf[1][i] = (float)k[1].Gain * (ushort)(data[i] >> 16) - (float)k[1].Offset;
            }

            buffer = buf;
        }


        #endregion

        public string GetRawDataFileName()
        {
            // Queries the ID register on each call and names the file after the serial inside the
            // scheme's workspace.
            var r15 = _SpecDevice.GetId();
            var b386File = string.Format("b386_sn{0}.rawdata", r15.Serial);
            return Path.Combine(Scheme.WorkSpace, b386File);
        }
    }
}
