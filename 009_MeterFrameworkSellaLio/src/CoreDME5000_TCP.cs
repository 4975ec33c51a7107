/*
 * Connects a TCP-linked measuring device to the meter framework as a two-output core device.
 * DME5000 reads a byte stream on a background cyclic thread, cuts it into 14-byte frames, parses
 * each valid frame into a float and queues it. It serves that queue through its oscillographic and
 * logger interfaces. CoreDME5000TCP builds the transport, the DME5000 instance, a capturer and two
 * measurers that are given the device, and Start chooses one measurer. That measurer's OnDataReady
 * events reach ProcessOscData or ProcessMeterData, which turn each float block into a position
 * signal and a rate signal. The float queue is shared between the reader thread and the data
 * readers, and code locks the queue object itself to guard it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Altalia.Signals;
using ValreNor;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;


namespace MeterFramework.SellaLio
{
    [Guid("78EBCD5C-CEDD-4462-B937-ED38AE965F5B")]
    public class CoreDME5000TCP : CoreDevice, ICapturedDevice
    {
        TCPIPTransport _Transport;
        protected DME5000 _Device;
        protected DeviceCapturer _DeviceCapturer;
        protected MeterMeasurer _MeterMeasurer;
        protected OscillographicMeasurer _OscMeasurer;

        public TCPIPCoreNetworkSettings NetworkSettings { get; private set; }

        public const int ChannelCount = 2;

        SettingsAsValue<double> _SamplingTime;
        SettingsAsValue<int> _DataSizeOsc;


        public CoreDME5000TCP(CoreScheme scheme)
            : base(scheme)
        {
            DefaultInit();
        }

        /// <summary>
        /// Stops whichever measurer is still running before finishing the capturer, so no data
        /// event arrives while the base class tears down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_MeterMeasurer.IsRun) _MeterMeasurer.StopMeasuring();
            if (_OscMeasurer.IsRun) _OscMeasurer.StopMeasuring();
            _DeviceCapturer.Finish();

            base.Dispose(disposing);
        }

        /// <summary>
        /// On Construct initialization
        /// </summary>
        private void DefaultInit()
        {
            _Transport = new TCPIPTransport();
            _Transport.IPAddress = DeviceAddress.Get("10.128.11.213");
            _Transport.Port = 25000;
            _Transport.Timeout = 500;
                // Wraps the same transport instance the device uses, so settings edited here
                // change the connection that DME5000 reads from.
                NetworkSettings = new TCPIPCoreNetworkSettings(_Transport, this);

            SetOutputsCount(ChannelCount);

            _Device = new DME5000(_Transport);

            _DeviceCapturer = new DeviceCapturer(this);
            _MeterMeasurer = new MeterMeasurer(_Device, 200);
            _OscMeasurer = new OscillographicMeasurer(_Device);

            _MeterMeasurer.OnDataReady += ProcessMeterData;
            _OscMeasurer.OnDataReady += ProcessOscData;

            // Both measurers report running-state changes through the same handler, so the core's
            // running state follows whichever one is active.
            _MeterMeasurer.OnRunningStateChanged += SetRunningState;
            _OscMeasurer.OnRunningStateChanged += SetRunningState;

            InitDescription();
            InitOutputsUnits();
            InitTimeBaseSettings();

            _DeviceCapturer.Run();
        }

        private void InitDescription()
        {
            _Description.SetType("Лазерный дальномер DME5000",
                "Дальномер DME5000",
                Core.Helpers.EnumDeviceInterface.Ethernet_TCPIP,
                EnumSupportedModes.Meter | EnumSupportedModes.Oscillographic);

            _Description.ChannelCount = 2;

            _Description.State = EnumSourceState.NotReady;
            _Description.HardVer = "0";
        }
        private void InitTimeBaseSettings()
        {
            // The sampling time is built with 0.002 for both constructor arguments and then takes
            // the device's fixed 2 ms value.
            _SamplingTime = new SettingsAsValue<double>(0.002, 0.002);
            _SamplingTime.Value = _Device.SamplingTime;

            // Frame size ranges from 2 to 2000 samples and starts at 1000, and it is pushed to the
            // device at once so the first capture uses it.
            _DataSizeOsc = new SettingsAsValue<int>(2, 2000);
            _DataSizeOsc.Value = 1000;
            _Device.DataSize = _DataSizeOsc.Value;

            var t = GetTimeBaseSettings(EnumWorkingMode.Frame);
            t.SamplingTime = _SamplingTime;
            t.DataSize = _DataSizeOsc;

            // Continuous mode shares the same sampling-time object but gets no data size, because
            // the logger path reads whatever the queue holds.
            var T = GetTimeBaseSettings(EnumWorkingMode.Continuous);
            T.SamplingTime = _SamplingTime;

            // Each change of frame size goes into the device's buffered DataSize and raises
            // SettingsChanged. The device applies the new size only on its next ApplySettings.
            _DataSizeOsc.OnChange += delegate
            {
                _Device.DataSize = _DataSizeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
        }
        private void InitOutputsUnits()
        {
            Outputs[0].DefUnits = "м";
            Outputs[0].SetMinMax(0,100);

            Outputs[1].DefUnits = "м/с";
            Outputs[1].SetMinMax(0, 50);
        }


        /// <summary>
        /// Cut-off frequency of the first-order low-pass filter applied to oscillographic frames.
        /// </summary>
        const double V_fcut = 5;
        /// <summary>
        /// Last filtered or sampled position, which both data handlers share to compute rates. It
        /// is reseeded whenever the position signal is empty.
        /// </summary>
        float _lastPos;

        #region Measuring Proc...

        /// <summary>
        /// Replaces both output signals with one whole frame. Positions are low-pass filtered and
        /// the rate is the difference between successive filtered positions divided by the sampling
        /// time.
        /// </summary>
        private void ProcessOscData(object data, object descriptor)
        {
            lock (_DataLocker)
            {
                while ((_Lock > 0) && !_NeedStop) Monitor.Wait(_DataLocker,300);
                if (_NeedStop) return;

                var SamplingTime = CurrentTimeBaseSettings.SamplingTime.Value;
                double timeOffset = 0;
                float[] floats = (float[])data;

                // Clearing both signals makes every frame start at time 0 and makes the first
                // sample reseed _lastPos. Output 1 therefore holds one point fewer than output 0.
                Outputs[0].Signal.Clear();
                Outputs[1].Signal.Clear();

                var Output0 = Outputs[0].Signal.Signal(0);
                var Output1 = Outputs[1].Signal.Signal(0);

                // Smoothing factor of the filter. With Ts = 0.002 s and 5 Hz, 2π·5·0.002 ≈ 0.0628
                // and exp(-0.0628) ≈ 0.939, so each output is about 0.939·previous + 0.061·new.
                var exp_t = Math.Exp(-SamplingTime * 2 * Math.PI * V_fcut);

                for (int i = 0; i < floats.Length; i++)
                {
                    if (Output0.PointsCnt < 1)
                    {
                        _lastPos = floats[i];
                        Output0.AddSamples(new DataSample(timeOffset + i * (SamplingTime), floats[i]));
                    }
                    else
                    {
                        // Example with the factor ≈ 0.939, previous 10.0 and raw 11.0: pos ≈
                        // 10.061, and the rate is 0.061 / 0.002 ≈ 30.5 per second.
                        float pos = (float)(exp_t * _lastPos + (1 - exp_t) * floats[i]);
                        Output0.AddSamples(new DataSample(timeOffset + i * (SamplingTime), pos));
                        Output1.AddSamples(new DataSample(timeOffset + i * (SamplingTime), (float)((pos - _lastPos) / (SamplingTime))));

                        _lastPos = pos;
                    }
                }

                ProcessCoreMessage(EnumCoreMessage.NewData);
            }

            Thread.Sleep(0);
        }

        /// <summary>
        /// Appends each logger block to the existing signals without clearing them, so the position
        /// trace grows across blocks. The rate is sampled only every tenth point.
        /// </summary>
        private void ProcessMeterData(object data, object descriptor)
        {
            var d = (IDataDescriptor)descriptor;

            double timeOffset = 0;
            var SamplingTime = CurrentTimeBaseSettings.SamplingTime.Value;
            // The descriptor time counts units of 1e-10 s, as built by ILogerDevice.GetDataInfo,
            // so this multiplication turns it into seconds for the block's first sample.
            timeOffset = d.Time * 1e-10;

            float[] floats = (float[])data;
            var Output0 = Outputs[0].Signal.Signal(0);
            var Output1 = Outputs[1].Signal.Signal(0);

            for (int i = 0; i < floats.Length; i++)
            {
                if (Output0.PointsCnt < 1)
                {
                    _lastPos = floats[i];
                    Output0.AddSamples(new DataSample(timeOffset + i * (SamplingTime), floats[i]));
                }
                else
                {
                    // PointsCnt is checked before the current point is added, so a rate point is
                    // emitted on every tenth position. It spans ten sampling intervals: a change
                    // of 0.2 over 10·0.002 s gives 10 per second.
                    if (Output0.PointsCnt % 10 == 0)
                    {
                        var pos = floats[i];
                        Output1.AddSamples(new DataSample(timeOffset + i * (SamplingTime), (float)((pos - _lastPos) / (SamplingTime * 10))));
                        _lastPos = pos;
                    }
                    Output0.AddSamples(new DataSample(timeOffset + i * (SamplingTime), floats[i]));
                }

            }

            // AddData, not NewData, signals that samples were appended rather than a frame
            // replaced.
            ProcessCoreMessage(EnumCoreMessage.AddData);

            Thread.Sleep(0);
        }
        #endregion

        public override void Start()
        {
            // The state is set to WaitReady before the measurer starts, so it shows a pending
            // start until the measurer reports its own running state.
            _Description.RunningState = EnumRunningState.WaitReady;

            BaseMeasurer t = _MeterMeasurer;
            // Every mode other than Continuous, including OneFrame, uses the oscillographic measurer.
            if (WorkingMode != EnumWorkingMode.Continuous)
            {
                t = _OscMeasurer;
            }

            if (WorkingMode == EnumWorkingMode.OneFrame)
            {
                // OneFrame captures a single frame with the oscillographic measurer.
                t.RunCount = 1;
            }
            else
            {
                // All bits set requests an effectively unlimited number of runs; only OneFrame runs
                // a single capture.
                t.RunCount = 0xffffffffffffffff;
            }

            // Only the chosen measurer is started, so just one of the two data handlers receives
            // events during a run.
            t.StartMeasuring(OnMeasAction);
        }

        public override void Stop()
        {
            // Either measurer may be running, depending on the mode Start chose, so both are
            // checked.
            if (_MeterMeasurer.IsRun) _MeterMeasurer.StopMeasuring();
            if (_OscMeasurer.IsRun) _OscMeasurer.StopMeasuring();
        }

        protected override void OnStart()
        {
            // Both start and stop reset the capture mode to CaptureOrRecaptureAll. OnStop does it
            // after the base handler runs.
            _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
            base.OnStart();
        }
        protected override void OnStop()
        {
            base.OnStop();
            _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        }

    #region Device capturing...

        /// <summary>
        /// Capture here means only an open TCP connection, so IsCaptured and IsConnected always
        /// agree.
        /// </summary>
        public bool IsCaptured { get { return IsConnected; } }
        public bool IsConnected { get { return _Transport.Connected; } }
        /// <summary>
        /// _IsReady is false from the start of Capture until Connect returns. If Connect throws, it
        /// stays false and IsReady stays false.
        /// </summary>
        public bool IsReady { get { return _IsReady && IsConnected && IsCaptured; } }
        bool _IsReady = false;

        public void Refresh()
        {
            // Publishes readiness to the description, which the framework reads as the source
            // state.
            _Description.State = (IsReady) ? EnumSourceState.Ready : EnumSourceState.NotReady;
        }

        volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        public EnumCaptureMode CaptureMode { get { return _CaptureMode; } set { _CaptureMode = value; } }

        public void Capture()
        {
            _IsReady = false;
            _Transport.Connect();
            _IsReady = true;
        }
        public void Release()
        {
            // Disconnects only an open connection, but the description is marked NotReady in
            // either case.
            if (IsConnected)
            {
                _Transport.Disconnect();
            }

            _Description.State = EnumSourceState.NotReady;
        }

        #endregion
    }

    /// <summary>
    /// Protocol driver holding the raw-byte and float queues. A CyclicThread runs Run to fill them,
    /// Start and Finish switch the device's continuous output on and off, and the IOscDevice and
    /// ILogerDevice members let measurers pull data from the float queue.
    /// </summary>
    public class DME5000 : DisposableClass, IOscDevice, ILogerDevice
    {
        public enum enmOnOff
        {
            On = 1,
            Off = 0
        }

        public enum enmExternalInternal
        {
            External = 1,
            Internal = 0
        }

        public enum enmEnabledDisabled
        {
            Enabled = 1,
            Disabled = 0
        }

        public enum enmLocalExternal
        {
            LocalController = 1,
            ExternalConnection = 0
        }

        [Flags]
        private enum enmKeys
        {
            None = 0x00,
            workMode_GUI = 0x01,
            workMode_LocalOrRemote = 0x00,
            RF_ON = 0x02,
            RF_OFF = 0x00,
            sourceSelect_External = 0x04,
            sourceSelect_Internal = 0x00,
            blankLoc_Enabled = 0x08,
            blankLoc_Disabled = 0x00,
            burstMode_Enabled = 0x10,
            burstMode_Disabled = 0x00,
            burstSelect_localController = 0x20,
            burstSelect_externalConnection = 0x00,
            powerMode_RequestedPower_Means_Load_Power = 0x40,
            powerMode_RequestedPower_Means_Forward_Power = 0x00
        }

        public enum enmWorkModeKeys
        {
            GUI = 1,
            LocalOrRemote = 0
        }

        public enum enmReqestedPowerMeans
        {
            LoadPower = 1,
            ForwardPower = 0
        }
        public class KeysState
        {
            public enmWorkModeKeys WorkMode;
            public enmOnOff RF;
            public enmExternalInternal SourceSelect;
            public enmEnabledDisabled BlankLoc;
            public enmEnabledDisabled BurstMode;
            public enmLocalExternal BurstSelect;
            public enmReqestedPowerMeans PowerMode_RequestedPowerMeans;

            /// <summary>
            /// Field-by-field copy, so the clone can be edited without changing the original.
            /// </summary>
            public KeysState Clone()
            {
                return new KeysState
                {
                    WorkMode = WorkMode,
                    RF = RF,
                    SourceSelect = SourceSelect,
                    BlankLoc = BlankLoc,
                    BurstMode = BurstMode,
                    BurstSelect = BurstSelect,
                    PowerMode_RequestedPowerMeans = PowerMode_RequestedPowerMeans
                };
            }

            /// <summary>
            /// Packs the seven options into one byte. For example, WorkMode GUI plus RF On, with
            /// everything else off, gives 0x01 | 0x02 = 0x03, and all options on give 0x7F.
            /// </summary>
            public byte ToByteCode()
            {
                enmKeys tmp = enmKeys.None;

                if (WorkMode == enmWorkModeKeys.GUI) { tmp |= enmKeys.workMode_GUI; } else { tmp |= enmKeys.None; }
                if (RF == enmOnOff.On) { tmp |= enmKeys.RF_ON; } else { tmp |= enmKeys.None; }
                if (SourceSelect == enmExternalInternal.External) { tmp |= enmKeys.sourceSelect_External; } else { tmp |= enmKeys.None; }
                if (BlankLoc == enmEnabledDisabled.Enabled) { tmp |= enmKeys.blankLoc_Enabled; } else { tmp |= enmKeys.None; }
                if (BurstMode == enmEnabledDisabled.Enabled) { tmp |= enmKeys.burstMode_Enabled; } else { tmp |= enmKeys.None; }
                if (BurstSelect == enmLocalExternal.LocalController) { tmp |= enmKeys.burstSelect_localController; } else { tmp |= enmKeys.None; }
                if (PowerMode_RequestedPowerMeans == enmReqestedPowerMeans.LoadPower) { tmp |= enmKeys.powerMode_RequestedPower_Means_Load_Power; } else { tmp |= enmKeys.None; }

                return (byte)tmp;
            }
        }

        public enum enmWorkMode
        {
            RemoteMode = 0x00,
            GUIMode = 0x01,
            LocalMode = 0x02
        }

        public enum enmTypeScaleOfPower
        {
            mW = 0x00,
            percent = 0x01,
            unknown = 0x02
        }

        public struct DeviceInfo
        {
            public byte Family;
            public byte HardwareVersion;
            public UInt16 FirmwareVersion;
            public String Serial;
            public String DeviceName;
            public double NominalPower;
        }

        public struct StateStruct
        {
            public bool PWR_ON;
            public bool OVER_HEAT;
            public bool REV_LIMIT;
            public bool FORWARD_LIMIT;
            public bool RF_ON;
            public bool BURST_ENABLE;
            public bool BURST_SELECT;
            public bool BLANK_LOC_EN;
            public bool SOURCE_SELECT;
            public bool ILOCK;
            public bool POWER_MODE;
        }

        public struct DeviceState
        {
            public enmWorkMode WorkMode;
            public StateStruct Flags;
            public float ForwardPower;
            public float ReflectedPower;
            public float RequestedPower;
            public float Temperature;
            public float LoadPower;
            public float VSWR;
            public enmTypeScaleOfPower Forward_PMODE;
            public enmTypeScaleOfPower Reflected_PMODE;
            public enmTypeScaleOfPower Requested_PMODE;
            public enmTypeScaleOfPower Load_PMODE;

            /// <summary>
            /// Power and temperature fields are NaN so a reader can tell no measurement was taken.
            /// Every other field keeps its default value.
            /// </summary>
            static readonly DeviceState _null = new DeviceState()
            {
                ForwardPower = float.NaN,
                RequestedPower = float.NaN,
                ReflectedPower = float.NaN,
                LoadPower = float.NaN,
                Temperature = float.NaN
            };

            /// <summary>
            /// DeviceState is a struct, so each read returns a copy and callers cannot change the
            /// shared template.
            /// </summary>
            public static DeviceState Null { get { return _null; } }
        }

        private enum SubCmd
        {
            GetVersion = 0x01,
            GetSerial = 0x02,
            GetDeviceName = 0x03,
            GetScales = 0x0A,
            GetPowerMeasurment = 0x10,
            SetPowerLevel = 0x11,
            GetNominalPower = 0x13,
            SetPercentagePowerLevel = 0x14,
            GetServiceSettings = 0x16,
            SetServiceSettings = 0x17,
            GetState = 0x18,
            SetKeysState = 0x19,
            GetBurstParams = 0x1A,
            SetBurstParams = 0x1B,
            GetTunerState = 0x40,
            SetTunerMode = 0x41,
            MoveTunerMotor = 0x42,
            GetTunerPresets = 0x44,
            SetTunerPreset = 0x45,
            ApplyTunerPreset = 0x46
        }
        CyclicThread _Thread;
        DataDescriptor _DataDescriptor;
        /// <summary>
        /// Parsed values waiting for the measurers. It is locked during parsing, GetDataInfo and
        /// logger dequeues.
        /// </summary>
        protected QueueCache<float> _Cache = new QueueCache<float>();
        /// <summary>
        /// Raw bytes from the transport. Only the reader thread and Start touch it.
        /// </summary>
        protected QueueCache<byte> _RawCache = new QueueCache<byte>();
        DateTime _InitTime = DateTime.Now;
        DateTime _StartTime = DateTime.Now;
        DeviceInfo _deviceInfo;
        DeviceState _deviceState;
        byte[] _ReadBuffer = new byte[70];
        ITransport _transport;
        /// <summary>
        /// Buffered so the measurer-side size (Protected) changes only when ApplySettings
        /// synchronizes it with the size set from outside (Public).
        /// </summary>
        BufferedValue<int> _DataSize = new BufferedValue<int>(1000);


        bool _IsCaptured = true;
        volatile MeterFramework.Core.Devices.EnumCaptureMode _CaptureMode = MeterFramework.Core.Devices.EnumCaptureMode.CaptureOrRecaptureAll;
        /// <summary>
        /// Throws ArgumentNullException on a null transport. The cyclic thread is created with Run
        /// as its procedure, but it does nothing until Start resumes it.
        /// </summary>
        public DME5000(ITransport transport)
        {
            if (transport == null)
                throw new ArgumentNullException("transport");

            _transport = transport;

            _Thread = new CyclicThread("OptoConTermometer");
            _Thread.CyclicProc = Run;
        }

        protected override void Dispose(bool disposing)
        {
            _Thread.Dispose();
            _Thread = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// One reader cycle. It stops when the float queue is full, tops up the raw queue from the
        /// transport, then parses every complete 14-byte frame it holds.
        /// </summary>
        private void Run()
        {
            // A full float queue suspends the thread rather than overwriting data. It stays
            // suspended until it is resumed, as Start does.
            if (_Cache.IsFull) { _Thread.Suspend(false); return; }

            var t1 = DateTime.Now;
            // Reads until the raw queue is half full or 0.1 s passes, sleeping 10 ms between
            // reads, so a quiet link does not hold the cycle long.
            while (_RawCache.Count < _RawCache.Size / 2)
            {
                int CountRead = this.Transport.Read(_ReadBuffer, 0, _ReadBuffer.Length);

                for (int i = 0; i < CountRead; i++)
                {
                    _RawCache.Enqueue(_ReadBuffer[i]);
                }
                Thread.Sleep(10);
                if ((DateTime.Now - t1).TotalSeconds > 0.1) break;
            }


            lock (_Cache)
            {
                // Drops bytes until the queue starts with the two-byte frame header, aligning
                // parsing to a frame boundary. At most one byte may remain if no header is found.
                while ((_RawCache.Count > 1) && ((_RawCache[0] != 0x02) || (_RawCache[1] != 0x30)))
                {
                    _RawCache.Dequeue(1);
                }

                byte[] tmp = new byte[14];
                // Takes 14 bytes at a time while more than 14 are queued, so a last complete frame
                // waits for the next cycle. A frame that fails the header and trailer check is
                // discarded whole.
                while (_RawCache.Count > (tmp.Length))
                {
                    for (int i = 0; i < tmp.Length; i++) { tmp[i] = _RawCache[i]; }
                    _RawCache.Dequeue(tmp.Length);

                    if ((tmp[0] == 0x02) && (tmp[1] == 0x30) && (tmp[2] == 0x33) && (tmp[3] == 0x32) && (tmp[4] == 0x31) && (tmp[13] == 0x03))
                    {
                        try
                        {
                            // Bytes 5 to 12 are read as eight ASCII hex digits and scaled by
                            // 0.0001. For example, "0001E240" is 123456, which becomes 12.3456.
                            // Bad digits are reported and the frame is skipped.
                            float f = (float)Convert.ToUInt32(Encoding.ASCII.GetString(tmp, 5, 8), 16) * 0.0001f;
                            _Cache.Enqueue(f);
                        }
                        catch (Exception ex)
                        {
                            MessageLib.OutputException(ex);
                        }
                    }
                }
            }
        }

        #region IOscDevice / ILogerDevice Members

        /// <summary>
        /// Fixed at 2 ms. The parser assumes one value per sampling interval when it builds times.
        /// </summary>
        public double SamplingTime { get { return 2E-3; } }


        public int DataSize { get { return _DataSize.Public; } set { _DataSize.Public = value; } }




        #region Device capturing...

        public bool IsCaptured { get { return _IsCaptured; } }
        public bool IsConnected { get { return Transport.Connected; } }
        public bool IsReady { get { return (IsConnected && IsCaptured); } }

        public void Refresh()
        {
        }

        /// <summary>
        /// The setter ignores the value, so the mode is always CaptureOrRecaptureAll.
        /// </summary>
        public MeterFramework.Core.Devices.EnumCaptureMode CaptureMode { get { return _CaptureMode; } set {  } }

        public void Capture()
        {
            Transport.Connect();
            _IsCaptured = true;
        }
        public void Release()
        {
            _IsCaptured = false;
            Transport.Disconnect();
        }

        /// <summary>
        /// Creates the descriptor that ApplySettings and both GetDataInfo methods use, so Init must
        /// run before them.
        /// </summary>
        public void Init()
        {
            _DataDescriptor = new DataDescriptor();
            _InitTime = DateTime.Now;
        }

        public void ApplySettings(bool forceAll)
        {
            ApplySettings();
        }

        /// <summary>
        /// Makes a pending DataSize change visible to the oscillographic readers, which use the
        /// Protected value.
        /// </summary>
        public void ApplySettings()
        {
            _DataSize.Synchronize();

            _DataDescriptor.DataSize = _DataSize.Protected;
            _DataDescriptor.SamplingTime = 0.002;
        }

        #endregion


        private enum AnswerType
        {
            Ok,
            Timeout,
            WrongCRC,
            WrongHeader,
            WrongAnswerLength
        }

        /// <summary>
        /// Sends a command and collects at least as many bytes as the expected reply. If checkans
        /// is set, the first trueans.Length bytes are compared with it.
        /// </summary>
        private void SetCmd(byte[] cmd, byte[] trueans, bool checkans)
        {
            // Discards earlier input so bytes from the continuous stream are not taken as the
            // reply.
            this.Transport.DiscardInBuffer();

            this.Transport.Send(cmd, 0, cmd.Length);

            List<byte> _RawAns = new List<byte>(trueans.Length);
            byte[] tmp = new byte[trueans.Length];
            DateTime T = DateTime.Now;
            while((_RawAns.Count < trueans.Length))
            {
                try
                {
                    int CountRead = this.Transport.Read(tmp, 0, tmp.Length);

                    for (int i = 0; i < CountRead; i++)
                    {
                        _RawAns.Add(tmp[i]);
                    }
                }
                catch(Exception ex)
                {
                    // A failed read is reported and retried, so only the 2.5 s deadline below ends
                    // the wait.
                    MessageLib.OutputException(ex);
                }

                Thread.Sleep(10);
                if ((DateTime.Now - T).TotalSeconds > 2.5) throw new TimeoutException("DME5000 не ответил за отведенное время");
            }

            if (checkans)
            {
                for (int i = 0; i < trueans.Length; i++)
                {
                    // Any byte that differs from the expected reply raises a plain Exception, and
                    // the rest of the reply is ignored.
                    if (_RawAns[i] != trueans[i]) throw new Exception("DME5000 не ответил неверно");
                }
            }
        }

        #region Device comm. proto...

        private void SetRequsetMode()
        {
            byte[] cmd = { 0x02, 0x30, 0x35, 0x32, 0x32, 0x30, 0x30, 0x03 };
            // The expected reply differs from the command only in its second byte.
            SetCmd(cmd, new byte[] { 0x02, 0x38, 0x35, 0x32, 0x32, 0x30, 0x30, 0x03 }, true);


        }
        private void SetContinueOnMode()
        {
            byte[] cmd = { 0x02, 0x30, 0x35, 0x32, 0x31, 0x30, 0x31, 0x03 };
            SetCmd(cmd, new byte[] { 0x02, 0x38, 0x35, 0x32, 0x31, 0x30, 0x31, 0x03 }, true);
        }
        private void SetContinueOffMode()
        {
            byte[] cmd = { 0x02, 0x30, 0x35, 0x32, 0x31, 0x30, 0x30, 0x03 };
            // The reply is awaited but not checked, so whatever bytes arrive are accepted. A
            // missing reply still times out.
            SetCmd(cmd, new byte[] { 0x02, 0x38, 0x35, 0x32, 0x31, 0x30, 0x30, 0x03 }, false);
        }
        #endregion


        /// <summary>
        /// Resets and resizes both queues, sends the three mode commands in order, stamps the start
        /// time, then resumes the reader. A command that times out or fails its check throws before
        /// the reader resumes.
        /// </summary>
        public void Start()
        {
            lock (_Cache)
            {
                _Cache.Clear();
                _Cache.Size = 50000;
            }
            _RawCache.Clear();
            _RawCache.Size = 750000;

            Thread.Sleep(30);

            // The continuous mode is switched off before it is switched on, so streaming starts
            // from a known state.
            SetRequsetMode();
            SetContinueOffMode();
            SetContinueOnMode();
            _StartTime = DateTime.Now;
            _Thread.Resume();
        }
        public void Finish()
        {
            // Suspends the reader before sending the stop command, because SetCmd discards and
            // reads input that the thread would otherwise compete for.
            _Thread.Suspend(true);
            SetContinueOffMode();
        }

        public bool SettingsIsChanged { get { return _DataSize.Changed; } }

        /// <summary>
        /// The frame is ready once the queue holds at least the synchronized frame size. The time
        /// is the start offset, in units of 1e-10 s: 100 ns ticks times 1000.
        /// </summary>
        IDataDescriptor IOscDevice.GetDataInfo()
        {
            lock (_Cache)
            {
                _DataDescriptor.DataIsReady = (_Cache.Count >= _DataSize.Protected);
                _DataDescriptor.Time = (ulong)(_StartTime.Ticks - _InitTime.Ticks) * 1000;
            }

            return _DataDescriptor;
        }

        float[] _DataBuffer = new float[0];
        /// <summary>
        /// Copies the first DataSize queued values without removing them. Array.Resize keeps the
        /// same array when the size is unchanged, so each call may return the same buffer.
        /// </summary>
        void IOscDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            Array.Resize(ref _DataBuffer, descriptor.DataSize);
            for (int i = 0; i < descriptor.DataSize; i++) { _DataBuffer[i] = _Cache[i]; }

            buffer = _DataBuffer;
        }

        /// <summary>
        /// The time adds HeadLinear samples times the sampling time, scaled by 1e10 into the same
        /// 1e-10 s units. DataSize is set to everything queued so the logger takes it all.
        /// </summary>
        IDataDescriptor ILogerDevice.GetDataInfo()
        {
            lock (_Cache)
            {
                _DataDescriptor.DataIsReady = (_Cache.Count > 0);
                _DataDescriptor.Time = (ulong)(_StartTime.Ticks - _InitTime.Ticks) * 1000 + (ulong)(_Cache.HeadLinear * _DataDescriptor.SamplingTime * 1E10);
                _DataDescriptor.DataSize = _Cache.Count;
            }

            return _DataDescriptor;
        }

        /// <summary>
        /// Copies the block, then dequeues the same count under the lock, so each value reaches the
        /// logger once.
        /// </summary>
        void ILogerDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            Array.Resize(ref _DataBuffer, descriptor.DataSize);
            for (int i = 0; i < descriptor.DataSize; i++) { _DataBuffer[i] = _Cache[i]; }
            lock (_Cache)
            {
                _Cache.Dequeue(descriptor.DataSize);
            }
            buffer = _DataBuffer;
        }

        #endregion

        /// <summary>
        /// Returns a copy of the stored struct, read under a lock on the instance.
        /// </summary>
        public DeviceInfo GetDeviceInfo()
        {
            lock (this)
            {
                return _deviceInfo;
            }
        }

        public DeviceState GetDeviceState()
        {
            lock (this)
            {
                return _deviceState;
            }
        }

        /// <summary>
        /// Every read, connect and command goes through this property, so assigning it redirects
        /// all later communication.
        /// </summary>
        public ITransport Transport
        {
            get { return _transport; }
            set { _transport = value; }
        }

        public MeasureInFile MeasureInFile
        {
            // Reading this property always throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }
    }
}
