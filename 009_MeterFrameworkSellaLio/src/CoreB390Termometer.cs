/*
 * Drives a four-channel B390 temperature meter over a fused TCP/USB2 transport and feeds its
 * readings into the framework's core outputs. Construction wires a DeviceCapturer and two
 * measurers, each handed this object, which implements IOscDevice and ILogerDevice. The measurers'
 * OnDataReady events land in ProcessOscData or ProcessMeterData. Start picks the oscillographic
 * measurer for framed modes and the meter measurer for Continuous. Every device-level call needs
 * IsReady, which only Capture sets, after checking the device's lock word against CaptureMode.
 * Settings are written to the Public side of buffered values and reach the device only when an
 * ApplySettings call synchronizes them; an optional HTTP server reports averaged recent
 * temperatures.
 */
using ValreNor;
using ValreNor.Network;
using ValreNor.Transport;
using ValreNor.Xml;
using Altalia.Signals;
using MeterFramework.SellaLio.Helpers;
using MeterFramework.SellaLio.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;
using MeterFramework.Core.Signal;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace MeterFramework.SellaLio
{
    [Guid("20272D0F-788D-4FD6-A1BF-B15FEF981D11")]
    public class CoreB390Termometer : CoreDevice, ICapturedDevice, IOscDevice, ILogerDevice
    {
        /// <summary>
        /// Sizes the sensor array, the data buffers and the outputs, and is the step between
        /// interleaved samples in every data packet.
        /// </summary>
        public const int ChannelCount = 4;

        #region vars

        /// <summary>
        /// This is the TCP member of _Transport, kept so the address and port can be set, saved and
        /// loaded directly.
        /// </summary>
        protected TCPIPTransport transportTcpIp;
        protected FusedTransport _Transport;
        protected B390Termometer _Device;

        /// <summary>
        /// The capturer is started at the end of DefaultInit and finished in Dispose; the two
        /// measurers drive the IOscDevice and ILogerDevice paths.
        /// </summary>
        protected DeviceCapturer _DeviceCapturer;
        protected MeterMeasurer _MeterMeasurer;
        protected OscillographicMeasurer _OscMeasurer;

        #region settings

        /// <summary>
        /// Each setting keeps two copies: callers write Public, and the ApplySettings methods call
        /// Synchronize, whose bool result serves as a changed flag, before the device paths read
        /// Protected.
        /// </summary>
        private BufferedValue<bool> _SkipConvertion = new BufferedValue<bool>(false);
        private BufferedArray<EnumB390SensorType> _SensorsType = new BufferedArray<EnumB390SensorType>(ChannelCount, EnumB390SensorType.BuildIn);

        /// <summary>
        /// The SettingsAsValue objects are the ones handed to the time-base settings; each Buffered
        /// twin is filled from them in OnChange and is what ApplySettings sends to the device.
        /// </summary>
        private SettingsAsValue<double> _SamplingTimeOsc;
        private BufferedValue<double> _SamplingTimeOscBuffered;
        private SettingsAsValue<int> _DataSizeOsc;
        private BufferedValue<int> _DataSizeOscBuffered;

        private SettingsAsValue<double> _SamplingTimeLogger;
        private BufferedValue<double> _SamplingTimeLoggerBuffered;

        #endregion

        /// <summary>
        /// _CaptureID_Const is this host's lock word, built from the local IPv4 bytes; _CaptureID
        /// is the lock word last written to the device, and zero means not captured.
        /// </summary>
        protected uint _CaptureID_Const;
        private uint _CaptureID;
        private bool _IsReady;
        /// <summary>
        /// Flag set of lock situations that Capture accepts; the initial value matches the one
        /// OnStart sets.
        /// </summary>
        private volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.CaptureSame;

        /// <summary>
        /// Tick accumulator shared by the frame and logger paths; ulong.MaxValue means no block has
        /// been timed yet, and both Init methods reset it so the first ready block gets time zero.
        /// </summary>
        private ulong _CurTick;
        private ulong _LastStartTick;

        #endregion

        #region ctor

        public CoreB390Termometer(CoreScheme scheme)
            : base(scheme)
        {
            DefaultInit();
        }

        #endregion

        /// <summary>
        /// Stops any running measurer before finishing the capturer, so no measuring loop keeps
        /// calling into the device after it is released; the server is then disposed through
        /// ServerEnabled.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_MeterMeasurer.IsRun)
                _MeterMeasurer.StopMeasuring();

            if (_OscMeasurer.IsRun)
                _OscMeasurer.StopMeasuring();

            _DeviceCapturer.Finish();

            ServerEnabled = false;

            base.Dispose(disposing);
        }

        public FusedCoreSettings FusedSettings { get; protected set; }

        /// <summary>
        /// Order matters: the transport and its TCP member must exist before the settings objects
        /// and the device, and SetOutputsCount must run before InitOutputsUnits walks Outputs.
        /// </summary>
        protected virtual void DefaultInit()
        {
            _Transport = new FusedTransport(
                TypeProtocol.TCP, TypeProtocol.USB2);
            transportTcpIp = _Transport.GetProtocol<TCPIPTransport>();

            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.159"); //установить ip адрес по умолчанию
            transportTcpIp.Port = 26737;
            transportTcpIp.Timeout = 500;

            NetworkSettings = new TCPIPCoreNetworkSettings(transportTcpIp, this);
            FusedSettings = new FusedCoreSettings(_Transport, this);

            // Creates the outputs that InitOutputsUnits and the Process methods index by channel 0
            // to 3.
            SetOutputsCount(ChannelCount);

            _Device = new B390Termometer(_Transport);
            _DeviceCapturer = new DeviceCapturer(this);
            _MeterMeasurer = new MeterMeasurer(this, 200);
            _OscMeasurer = new OscillographicMeasurer(this);
            // Both measurers report running-state changes to the same handler, so only the one
            // started by Start is expected to change it.
            _MeterMeasurer.OnDataReady += ProcessMeterData;
            _OscMeasurer.OnDataReady += ProcessOscData;
            _MeterMeasurer.OnRunningStateChanged += SetRunningState;
            _OscMeasurer.OnRunningStateChanged += SetRunningState;
            InitDescription();
            InitOutputsUnits();

            // The DataSize limit and default are read from the protocol current at this moment and
            // are not recomputed if the transport switches later.
            InitTimeBaseSettings();

            var ipv4Bytes = ValreNor.NetLib.LocalIP4.GetAddressBytes();
            // BitConverter uses the machine's byte order; on a little-endian host bytes {a,b,c,d}
            // give a + b·2^8 + c·2^16 + d·2^24.
            _CaptureID_Const = BitConverter.ToUInt32(ipv4Bytes, 0);


            // Started last, once transport, device, measurers and lock word are all in place.
            _DeviceCapturer.Run();
        }


        protected virtual void InitDescription()
        {
            _Description.SetType("Измеритель температуры B390", "B390", EnumDeviceInterface.Ethernet_TCPIP,
                EnumSupportedModes.Oscillographic | EnumSupportedModes.Meter);

            _Description.ChannelCount = ChannelCount;
            _Description.State = EnumSourceState.NotReady;
            _Description.HardVer = "0";
        }

        /// <summary>
        /// Called by Capture only after the lock word has been accepted and written.
        /// </summary>
        protected virtual void UpdateInfoInDescription(R14Register r14)
        {
            _Description.Serial = r14.Serial.ToString();
            _Description.FirmVer = r14.FPGAVersion.ToString();
        }

        protected virtual void UpdateTypeInterface()
        {
        }

        public TCPIPCoreNetworkSettings NetworkSettings { get; protected set; }

        #region B390 specific

        /// <summary>
        /// Per-channel word limit of one frame: 13 over USB2, 32 otherwise, so
        /// GetAllChannelDataSize gives 52 or 128.
        /// </summary>
        private int GetMaxChannelSize()
        {
            return _Transport.CurrentTypeProtocol== TypeProtocol.USB2 ? 13 : 32;
        }

        /// <summary>
        /// Default frame length per channel: DataCount (10) over USB2, 30 otherwise; both lie
        /// within the maximum above.
        /// </summary>
        private int GetDefaultChannelSize()
        {
            return _Transport.CurrentTypeProtocol == TypeProtocol.USB2 ? DataCount : 30;
        }

        private int GetAllChannelDataSize()
        {
            return GetMaxChannelSize() * ChannelCount;
        }

        protected void InitTimeBaseSettings()
        {
            // Frame sampling time is limited to 1e-2..1 and starts at the lower bound; the
            // logger's is limited to 1e-1..1.
            _SamplingTimeOsc = new SettingsAsValue<double>(1e-2, 1);
            _SamplingTimeOsc.Value = 1e-2;
            _SamplingTimeOscBuffered = new BufferedValue<double>(_SamplingTimeOsc.Value);

            // Frame length per channel ranges from 2 to the protocol maximum, e.g. 2..32 over TCP.
            _DataSizeOsc = new SettingsAsValue<int>(2, GetMaxChannelSize());
            _DataSizeOsc.Value = GetDefaultChannelSize();
            _DataSizeOscBuffered = new BufferedValue<int>(_DataSizeOsc.Value);

            _SamplingTimeLogger = new SettingsAsValue<double>(1e-1, 1);
            _SamplingTimeLogger.Value = 1e-1;
            _SamplingTimeLoggerBuffered = new BufferedValue<double>(_SamplingTimeLogger.Value);

            //назначаем настройки таймбаз
            var settings_Osc = GetTimeBaseSettings(EnumWorkingMode.Frame);
            settings_Osc.SamplingTime = _SamplingTimeOsc;
            settings_Osc.DataSize = _DataSizeOsc;

            // Continuous mode gets only a sampling time; the logger's block size comes from the
            // device's status word instead.
            GetTimeBaseSettings(EnumWorkingMode.Continuous).SamplingTime = _SamplingTimeLogger;

            // Сохранение настроек
            _SamplingTimeOsc.OnChange += () => 
            {
                // Each change is copied into the buffered Public value and announced, so
                // IOscDevice.SettingsIsChanged and the next ApplySettings see it.
                _SamplingTimeOscBuffered.Public = _SamplingTimeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
            _DataSizeOsc.OnChange += () =>
            {
                _DataSizeOscBuffered.Public = _DataSizeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
            _SamplingTimeLogger.OnChange += () =>
            {
                _SamplingTimeLoggerBuffered.Public = _SamplingTimeLogger.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
        }

        #region settings

        /// <summary>
        /// Only the Public value changes here; ReadData switches conversion after the next
        /// ApplySettings synchronizes it.
        /// </summary>
        public bool SkipConvertion
        {
            get
            {
                return _SkipConvertion.Public;
            }
            set
            {
                _SkipConvertion.Public = value;
            }
        }

        /// <summary>
        /// ch must be 0..3; returns the requested sensor type, which may not yet be applied to the
        /// device.
        /// </summary>
        public EnumB390SensorType GetSensor(int ch)
        {
            return _SensorsType[ch].Public;
        }

        public void SetSensor(int ch, EnumB390SensorType value)
        {
            // Setting the same type again raises no event.
            if (_SensorsType[ch].Public == value)
                return;

            _SensorsType[ch].Public = value;

            //вызываем событие
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.OutputsSettingsChanged);
        }
        #endregion

        #region outputs

        /// <summary>
        /// Every output starts in °С with a display range of -20 to 120.
        /// </summary>
        protected void InitOutputsUnits()
        {
            foreach (var output in Outputs)
            {
                output.DefUnits = "°С";
                output.SetMinMax(-20, 120);
            }
        }

        #endregion

        #region data buffers

        /// <summary>
        /// One reusable array per channel, shared by both ReadData paths, which resize and
        /// overwrite it on every call.
        /// </summary>
        private float[][] _DataBuffer = new float[ChannelCount][] { new float[0], new float[0], new float[0], new float[0] };

        #endregion

        /// <summary>
        /// Replaces each output's signal with a whole frame that starts at time 0, spaced by the
        /// current sampling time.
        /// </summary>
        protected void ProcessOscData(object data, object descriptor)
        {
            lock (_DataLocker)
            {
                // Waits in 300 ms slices while _Lock is held elsewhere, and gives up if a stop is
                // requested meanwhile.
                while (_Lock > 0 && !_NeedStop)
                    Monitor.Wait(_DataLocker, 300);

                if (_NeedStop)
                    return;

                double start = 0;

                float[][] tmp = (float[][])data;

                // A buffer without exactly four channels is dropped without a message.
                if (tmp.Length != ChannelCount)
                    return;

                double dT = CurrentTimeBaseSettings.SamplingTime.Value;

                for (int ch = 0; ch < ChannelCount; ch++)
                {
                    // An empty channel keeps its previous frame, because Clear is only reached for
                    // channels that have data.
                    if (tmp[ch].Length == 0)
                        continue;

                    Outputs[ch].Signal.Clear();
                    BaseSignal.AddData(Outputs[ch].Signal.Signal(), start, dT, tmp[ch]);
                }

                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
            Thread.Sleep(0);
        }

        #region descriptor

        /// <summary>
        /// Start is set to 0 by every GetDataInfo.
        /// </summary>
        internal class FrameDataDescriptor : DataDescriptor
        {
            public uint Start { get; set; }
        }

        #endregion

        private FrameDataDescriptor _FrameDataDesc;

        #endregion

        /// <summary>
        /// Appends each block to the existing signals instead of replacing them, starting at the
        /// block's descriptor time.
        /// </summary>
        protected void ProcessMeterData(object data, object descriptor)
        {
            var dataDescriptor = (IDataDescriptor)descriptor;

            double start = 0;
            double dT = CurrentTimeBaseSettings.SamplingTime.Value;

            // Descriptor times are in units of 1e-10, e.g. Time 2e10 gives start 2.
            start = dataDescriptor.Time * 1e-10;

            float[][] tmp = (float[][])data;

            if (tmp.Length != ChannelCount)
                return;

            for (int ch = 0; ch < ChannelCount; ch++)
            {
                if (tmp[ch].Length == 0)
                    continue;

                BaseSignal.AddData(
                    Outputs[ch].Signal.Signal(),
                    start, dT,
                    tmp[ch]);
            }

            ProcessCoreMessage(EnumCoreMessage.AddData);
            Thread.Sleep(0);
        }

        #region descriptor

        /// <summary>
        /// Samples per channel read since the device's start tick last advanced; ReadData increases
        /// it and GetDataInfo resets it on a new tick.
        /// </summary>
        internal class MeterDataDescriptor : DataDescriptor
        {
            public ulong Read { get; set; }
        }

        #endregion
        private MeterDataDescriptor _MeterDataDesc;

        #region start/stop

        public override void Start()
        {
            _Description.RunningState = EnumRunningState.WaitReady;
            // Any mode other than Continuous, OneFrame included, goes through the oscillographic
            // measurer.
            BaseMeasurer device =
                (WorkingMode != EnumWorkingMode.Continuous) ?
                    (BaseMeasurer)_OscMeasurer :
                    (BaseMeasurer)_MeterMeasurer;
            // OneFrame runs a single frame. Any other mode casts -1 to ulong, giving ulong.MaxValue.
            device.RunCount = (ulong)(WorkingMode == EnumWorkingMode.OneFrame ? 1 : -1);

            device.StartMeasuring(OnMeasAction);
        }

        /// <summary>
        /// Either measurer may be running, so both are checked.
        /// </summary>
        public override void Stop()
        {
            if (_MeterMeasurer.IsRun)
                _MeterMeasurer.StopMeasuring();

            if (_OscMeasurer.IsRun)
                _OscMeasurer.StopMeasuring();
        }

        #endregion

        protected override void OnStart()
        {
            // While measuring, a device that reports lock word zero after having been captured
            // (RecaptureAfterSwitchOff) is refused by Capture.
            _CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.CaptureSame;
            base.OnStart();
        }

        protected override void OnStop()
        {
            base.OnStop();

            // Once stopped, recapturing a device that lost its lock word is allowed again.
            _CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterSwitchOff | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.CaptureSame;
        }

        #region xml

        /// <summary>
        /// The four SensorType nodes are written in channel order; LoadFromXml relies on that
        /// order.
        /// </summary>
        public override void SaveToXml(XmlNode destNode)
        {
            XMLLib.AddXmlNode(destNode, "IPAddress", transportTcpIp.IPAddress);
            XMLLib.AddXmlNode(destNode, "Port", transportTcpIp.Port);
            
            XMLLib.AddXmlNode(destNode, "SkipConvertion", SkipConvertion);

            base.SaveToXml(destNode);

            for (int ch = 0; ch < ChannelCount; ch++)
                XMLLib.AddXmlNode(destNode, "SensorType", (Enum)_SensorsType[ch].Public);

            XMLLib.AddXmlNode(destNode, "ServerEnabled", ServerEnabled);
        }

        /// <summary>
        /// Each missing node leaves the current value as it was.
        /// </summary>
        public override void LoadFromXml(XmlNode sourceNode)
        {
            XmlNode node = XMLLib.GetXmlNode(sourceNode, "IPAddress");
            if (node != null)
                transportTcpIp.IPAddress = XMLLib.NodeToIPAddress(node);

            node = XMLLib.GetXmlNode(sourceNode, "Port");
            if (node != null)
                transportTcpIp.Port = XMLLib.NodeToUInt32(node);

            node = XMLLib.GetXmlNode(sourceNode, "SkipConvertion");
            if (node != null)
                SkipConvertion = XMLLib.NodeToBool(node);

            base.LoadFromXml(sourceNode);

            var nodes = sourceNode.SelectNodes("SensorType");

            // Sensor types are loaded only if exactly four nodes exist, and are written to Public
            // directly, so no OutputsSettingsChanged event is raised.
            if (nodes.Count == ChannelCount)
            {
                for (int ch = 0; ch < ChannelCount; ch++)
                    _SensorsType[ch].Public = (EnumB390SensorType)XMLLib.NodeToEnum(nodes[ch], EnumB390SensorType.BuildIn);
            }

            // Setting ServerEnabled here starts or stops the HTTP server immediately.
            node = XMLLib.GetXmlNode(sourceNode, "ServerEnabled");
            if (node != null)
            ServerEnabled = XMLLib.NodeToBool(node);
        }

        #endregion

        #region Device interface

        #region Properties

        /// <summary>
        /// Zero is reserved for "not captured", matching the device's free lock word.
        /// </summary>
        public bool IsCaptured
        {
            get { return _CaptureID != 0; }
        }

        public bool IsConnected
        {
            get { return _Transport.CurrentTransport.Connected; }
        }

        /// <summary>
        /// All three must hold; Capture clears _IsReady first, so a throw part way through leaves
        /// the device not ready.
        /// </summary>
        public bool IsReady
        {
            get { return _IsReady && IsConnected && IsCaptured; }
        }

        #endregion

        #region ICapturedDevice interface

        /// <summary>
        /// Only queries the device IDs when connected; errors are logged and the state is still
        /// updated from IsReady.
        /// </summary>
        public virtual void Refresh()
        {
            if (_Transport.CurrentTransport.Connected)
            {
                try
                {
                    AMDevice.GetIDs(_Transport);
                }
                catch (Exception ex)
                {
                    MessageLib.OutputException(ex);
                }
            }

            _Description.State = IsReady ? EnumSourceState.Ready : EnumSourceState.NotReady;
        }

        public EnumCaptureMode CaptureMode
        {
            get { return _CaptureMode; }
            set
            {
                _CaptureMode = value;
            }
        }

        /// <summary>
        /// Connects, checks the device type, reads the device lock word, classifies the situation,
        /// and only writes its own lock word if CaptureMode allows that situation.
        /// </summary>
        public virtual void Capture()
        {
            _IsReady = false;
            _Transport.CurrentTransport.Connect();
            _Device.ClearProtocol();

            var r14 = _Device.GetIDs();
            // Any other device type aborts the capture before its lock word is touched.
            if (r14.TypeID != _Device.DeviceID)
                throw new NotSupportedException(r14.TypeID + " не подерживаются");

            var r6 = _Device.GetInfo();
            EnumCaptureMode curLockMode;

            // Not yet captured: 0 means free, _CaptureID_Const means locked by this host before;
            // once captured, 0 means the device lost the lock and _CaptureID means the connection
            // dropped.
            if (!IsCaptured)
            {
                if (r6.LockData == 0)
                    curLockMode = EnumCaptureMode.CaptureAvailable;
                else if (r6.LockData == _CaptureID_Const)
                    curLockMode = EnumCaptureMode.CaptureSame;
                else
                    curLockMode = EnumCaptureMode.CaptureNotAvailable;
            }
            else
            {
                if (r6.LockData == 0)
                    curLockMode = EnumCaptureMode.RecaptureAfterSwitchOff;
                else if (r6.LockData == _CaptureID)
                    curLockMode = EnumCaptureMode.RecaptureAfterLostConnection;
                else
                    curLockMode = EnumCaptureMode.RecaptureNotAvailable;
            }

            // The situation must be one of the allowed flags, e.g. with OnStart's mode a
            // RecaptureAfterSwitchOff situation throws NotSupportedException.
            if ((_CaptureMode & curLockMode) != curLockMode)
                throw new NotSupportedException(curLockMode + " не подерживаются");

            // A first capture writes the host word; a recapture writes back the lock word already
            // held, which is the same value.
            uint newLockData = _CaptureID;
            if (!IsCaptured)
                newLockData = _CaptureID_Const;

            _Device.SetLockData(newLockData, false);
            r6 = _Device.GetInfo();
            _CaptureID = newLockData;

            UpdateInfoInDescription(r14);
            _IsReady = true;
        }


        /// <summary>
        /// Clears the device's lock word only when fully ready, then disconnects and zeroes
        /// _CaptureID so the next Capture is treated as a first one.
        /// </summary>
        public void Release()
        {
            if (IsReady)
            {
                _Device.ClearProtocol();
                _Device.SetLockData(0, true);
            }
            if (IsConnected)
                _Transport.CurrentTransport.Disconnect();

            _CaptureID = 0;
            _Description.State = EnumSourceState.NotReady;
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.StateChanged);
        }

        #endregion        

        #region IOscDevice interface

        /// <summary>
        /// Creates a fresh frame descriptor and resets the tick sentinel, so frame times restart at
        /// zero for each run.
        /// </summary>
        void IOscDevice.Init()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _Device.ClearProtocol();

            _FrameDataDesc = new FrameDataDescriptor();
            _Device.Reset(true);

            _CurTick = ulong.MaxValue;
            _LastStartTick = ulong.MaxValue;
        }

        /// <summary>
        /// Sensor types go to the device only when changed or when forceAll is set; the sampling
        /// period is sent on every call.
        /// </summary>
        void IOscDevice.ApplySettings(bool forceAll)
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _Device.Reset(true);
            for (int ch = 0; ch < _SensorsType.Length; ch++)
            {
                // The non-short-circuit | makes Synchronize run even when forceAll is true, so
                // Protected is always brought up to date.
                if (_SensorsType[ch].Synchronize() | forceAll)
                    _Device.SetSensorType(_SensorsType[ch].Protected == EnumB390SensorType.PT100 ? B390Termometer.EnumSensorType.PT100 : B390Termometer.EnumSensorType.BuildIn, ch);
            }

            _Device.ClearProtocol();

            forceAll = true;

            if (_SamplingTimeOscBuffered.Synchronize() | forceAll)
            {
                _Device.SetSamplingPeriod(_SamplingTimeOscBuffered.Protected, true);
                _FrameDataDesc.SamplingTime = _SamplingTimeOscBuffered.Protected;
                Thread.Sleep(150);
            }

            _SkipConvertion.Synchronize();
            _DataSizeOscBuffered.Synchronize();
            // Time stays ulong.MaxValue until GetDataInfo finds a ready frame.
            _FrameDataDesc.Time = ulong.MaxValue;
        }

        /// <summary>
        /// True while any Public value differs from what the last ApplySettings synchronized.
        /// </summary>
        bool IOscDevice.SettingsIsChanged
        {
            get
            {
                return _SamplingTimeOscBuffered.Changed ||
                _DataSizeOscBuffered.Changed ||
                _SkipConvertion.Changed || _SensorsType.AnyChanged;
            }
        }

        void IOscDevice.Start()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _Device.ClearProtocol();
            _Device.Start(true);
        }

        void IOscDevice.Finish()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");
            _Device.ClearProtocol();
            _Device.Stop(true);
        }

        /// <summary>
        /// Reads the packet, whose word 4 holds the count of buffered sample words, and marks the
        /// frame ready once each channel has the configured length.
        /// </summary>
        IDataDescriptor IOscDevice.GetDataInfo()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _Device.ClearProtocol();

            ushort[] data = new ushort[0];
            _Device.GetData(ref data);

            // Five words is the bare status header; fewer means a broken packet.
            if (data.Length < 5)
                throw new Exception("Получен пакет с ошибкой");

            // Worked example over TCP: word 4 = 130 gives overflow true and min(130,128)/4 = 32;
            // word 4 = 60 gives 15, not ready against the default 30.
            _FrameDataDesc.DataOverflow = data[4] > GetAllChannelDataSize();
            _FrameDataDesc.DataSize = data.Length==5 ? 0: Math.Min(data[4], GetAllChannelDataSize()) / ChannelCount;
            _FrameDataDesc.Start = 0;
            _FrameDataDesc.DataIsReady = _FrameDataDesc.DataSize >= _DataSizeOscBuffered.Protected;

            if (_FrameDataDesc.DataIsReady)
            {
                // A ready frame is trimmed to exactly the configured length, so ReadData converts
                // only that many samples.
                _FrameDataDesc.DataSize = _DataSizeOscBuffered.Protected;

                var r6 = _Device.GetInfo();
                // First ready frame sets time zero; later ones add the distance between start
                // ticks, taken in either direction.
                if (_CurTick == ulong.MaxValue)
                {
                    _CurTick = 0;
                    _LastStartTick = r6.TickOnStart;
                }
                else
                {
                    _CurTick += r6.TickOnStart > _LastStartTick ?
                        r6.TickOnStart - _LastStartTick :
                        _LastStartTick - r6.TickOnStart;

                    _LastStartTick = r6.TickOnStart;
                }

                // Ticks are scaled by 10^7 into descriptor time units; with ProcessMeterData's
                // 1e-10 scale one tick is 1e-3.
                _FrameDataDesc.Time = _CurTick * 10000000;
            }

            return _FrameDataDesc;
        }

        /// <summary>
        /// Converts the packet into per-channel floats: words 0..3 are per-channel reference codes,
        /// samples follow from word 5.
        /// </summary>
        void IOscDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            var dataInfo = (FrameDataDescriptor)descriptor;

            _Device.ClearProtocol();

            ushort[] data = new ushort[0];
            _Device.GetData(ref data);

            // Reference values use the PT100 resistance or temperature conversion depending on
            // SkipConvertion, and are passed to each sample's conversion.
            float[] startValues = new float[ChannelCount];
            EnumB390SensorType[] sensorsType = new EnumB390SensorType[ChannelCount];

            for (int ch = 0; ch < ChannelCount; ch++)
            {
                if (_SkipConvertion.Protected)
                    startValues[ch] = B390Termometer.CodeToPT100Resistance(data[ch]);
                else
                    startValues[ch] = B390Termometer.CodeToPT100Temperature(data[ch]);

                sensorsType[ch] = _SensorsType[ch].Protected;

                Array.Resize(ref _DataBuffer[ch], dataInfo.DataSize);
            }


            const int statusSize = 5;

            for (int p = 0; p < dataInfo.DataSize; p++)
            {
                for (int ch = 0; ch < ChannelCount; ch++)
                {
                    if (_SkipConvertion.Protected)
                        _DataBuffer[ch][p] = B390Termometer.CodeToPhisicalValue(data[statusSize + p * ChannelCount + ch], startValues[ch], sensorsType[ch]);
                    else
                        _DataBuffer[ch][p] = B390Termometer.CodeToTemperature(data[statusSize + p * ChannelCount + ch], startValues[ch], sensorsType[ch]);
                }
            }

            // Hands out the shared arrays; the next ReadData resizes and overwrites them.
            buffer = _DataBuffer;
        }

        #endregion


        #region ILogerDevice interface

        /// <summary>
        /// Same reset as the frame path, with a fresh logger descriptor whose Read starts at zero.
        /// </summary>
        void ILogerDevice.Init()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _MeterDataDesc = new MeterDataDescriptor();
            _Device.ClearProtocol();

            _Device.Reset(true);

            _CurTick = ulong.MaxValue;
            _LastStartTick = ulong.MaxValue;
        }

        /// <summary>
        /// Unlike the frame path, every sensor type and the sampling period are sent each time,
        /// changed or not.
        /// </summary>
        void ILogerDevice.ApplySettings()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            for (int ch = 0; ch < _SensorsType.Length; ch++)
            {
                _SensorsType[ch].Synchronize();
                _Device.SetSensorType(_SensorsType[ch].Protected == EnumB390SensorType.PT100 ? B390Termometer.EnumSensorType.PT100 : B390Termometer.EnumSensorType.BuildIn, ch);
            }

            _Device.ClearProtocol();

            _SkipConvertion.Synchronize();

            _SamplingTimeLoggerBuffered.Synchronize();
            _Device.SetSamplingPeriod(_SamplingTimeLoggerBuffered.Protected, true);
            _MeterDataDesc.SamplingTime = _SamplingTimeLoggerBuffered.Protected;
            Thread.Sleep(100);

            _MeterDataDesc.Time = ulong.MaxValue;
        }

        void ILogerDevice.Start()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _Device.ClearProtocol();
            _Device.Start(true);
        }

        void ILogerDevice.Finish()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _Device.ClearProtocol();
            _Device.Stop(true);
        }

        /// <summary>
        /// Word 4 carries an overflow flag in bit 7 and a sample-word count in the lower bits;
        /// fewer than two samples per channel is not yet ready.
        /// </summary>
        IDataDescriptor ILogerDevice.GetDataInfo()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _Device.ClearProtocol();

            ushort[] data = new ushort[0];
            _Device.GetData(ref data);

            if (data.Length < 5)
                throw new Exception("Получен пакет с ошибкой");

            _MeterDataDesc.DataOverflow = MathLib.CheckBit(data[4], 7);
            _MeterDataDesc.DataSize = data.Length == 5 ? 0 : MathLib.GetBits<ushort,int>(data[4], 0, 7) / ChannelCount;
            _MeterDataDesc.DataIsReady = _MeterDataDesc.DataSize > 1;

            if (_MeterDataDesc.DataIsReady)
            {
                var r6 = _Device.GetInfo();

                // A tick that has not advanced keeps _CurTick and Read, so the block is timed
                // after the samples already read.
                if (_CurTick == ulong.MaxValue)
                {
                    _CurTick = 0;
                    _LastStartTick = r6.TickOnStart;
                }
                else
                    if (r6.TickOnStart > _LastStartTick)
                {
                    _CurTick += r6.TickOnStart - _LastStartTick;
                    _LastStartTick = r6.TickOnStart;
                    _MeterDataDesc.Read = 0;
                }

                // Worked example: _CurTick 0, SamplingTime 0.1, Read 20 gives (0 + 100·20)·10^7 =
                // 2e10, which ProcessMeterData turns into start 2.
                _MeterDataDesc.Time = 10000000 * (_CurTick + 
                    (ulong)(_MeterDataDesc.SamplingTime * 1000) * _MeterDataDesc.Read);
            }

            return _MeterDataDesc;
        }

        /// <summary>
        /// Same conversion as the frame path, but it also advances the device read pointer and the
        /// Read count.
        /// </summary>
        void ILogerDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            var dataInfo = (MeterDataDescriptor)descriptor;

            _Device.ClearProtocol();

            ushort[] data = new ushort[0];
            _Device.GetData(ref data);

            float[] startValues = new float[ChannelCount];
            EnumB390SensorType[] sensorsType = new EnumB390SensorType[ChannelCount];

            for (int ch = 0; ch < ChannelCount; ch++)
            {
                if (_SkipConvertion.Protected)
                    startValues[ch] = B390Termometer.CodeToPT100Resistance(data[ch]);
                else
                    startValues[ch] = B390Termometer.CodeToPT100Temperature(data[ch]);

                sensorsType[ch] = _SensorsType[ch].Protected;

                Array.Resize(ref _DataBuffer[ch], dataInfo.DataSize);
            }

            const int statusSize = 5;

            for (int p = 0; p < dataInfo.DataSize; p++)
            {
                for (int ch = 0; ch < ChannelCount; ch++)
                {
                    if (_SkipConvertion.Protected)
                        _DataBuffer[ch][p] = B390Termometer.CodeToPhisicalValue(data[statusSize + p * ChannelCount + ch], startValues[ch], sensorsType[ch]);
                    else
                        _DataBuffer[ch][p] = B390Termometer.CodeToTemperature(data[statusSize + p * ChannelCount + ch], startValues[ch], sensorsType[ch]);
                }
            }

            buffer = _DataBuffer;

            // Moves past the words just converted, here DataSize·4 sample words.
            _Device.MoveReadPointer((byte)(dataInfo.DataSize*ChannelCount), true);

            // Counted per channel, so the next block's time in GetDataInfo advances by that many
            // sampling periods.
            _MeterDataDesc.Read += (ulong)dataInfo.DataSize;
        }

        #endregion

        #endregion

        #region server

        private SimpleHttpServer _server;

        /// <summary>
        /// The server's existence is the flag; enabling creates and starts it, disabling disposes
        /// it, and setting the current value does nothing.
        /// </summary>
        public bool ServerEnabled
        {
            get
            {
                return _server != null;
            }
            set
            {
                if(ServerEnabled== value)
                    return;

                if (value)
                {
                    _server = new SimpleHttpServer();
                    _server.Root = Properties.Resources.RootPage;
                    _server.OnTextData += Server_OnTextData;
                    
                    _server.Start();
                }
                else
                {
                    _server.Dispose();
                    _server = null;
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public MeasureInFile MeasureInFile
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Used both as the USB2 default frame length and as the number of recent points GetTValue
        /// averages.
        /// </summary>
        const int DataCount = 10;

        /// <summary>
        /// Averages the last ten points of an output, e.g. points summing to 235.0 give "23.50 °С";
        /// too few points, a failed table read or any exception give the placeholder.
        /// </summary>
        private string GetTValue(CoreOutput coreOutput)
        {
            try
            {
                var sig = coreOutput.Signal;
                long count = sig.PointsCnt;
                if (count < DataCount)
                    return "---- °С";

                if (!sig.GetTableData(count - DataCount, DataCount, ref data))
                    return "---- °С";

                double result = 0;
                foreach (var point in data)
                    result += point.Value;

                result /= data.Length;

                return result.ToString("N2") + " °С";
            }
            catch (Exception ee)
            {
                MessageLib.OutputException(ee);
            }
            return "---- °С";
        }

        /// <summary>
        /// Reused as the ref buffer for GetTableData across GetTValue calls.
        /// </summary>
        private DataSample[] data = new DataSample[0];
        
        /// <summary>
        /// Only "/data" is answered; for any other path data stays null.
        /// </summary>
        private void Server_OnTextData(string file, out string data)
        {
            data = null;
            
            if (file != "/data")
                return;
            
            // Five '#'-separated fields: a time stamp, then one value per output; with no
            // measurement running the values are placeholders.
            string[] dataStrings = new string[5];
            if (_NeedStop)
            {
                dataStrings[0] = DateTime.Now.ToLongTimeString();
                dataStrings[1] = "----";
                dataStrings[2] = "----";
                dataStrings[3] = "----";
                dataStrings[4] = "----";
            }
            else
            {
                dataStrings[0] = DateTime.Now.ToLongTimeString() + "  -  Измерение";
                for (int i = 0; i < Outputs.Count; i++)
                    dataStrings[i + 1] = GetTValue(Outputs[i]);
            }
            
            data = string.Join("#", dataStrings);
        }


        #endregion
    }
}
