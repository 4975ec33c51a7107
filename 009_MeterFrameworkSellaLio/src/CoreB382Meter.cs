/*
 * Presents a four-channel meter as a framework device that can be captured, run as a one-frame or
 * repeating oscilloscope, or run as a continuous logger. Each edit to a setting object is copied
 * into the Public side of a matching Buffered field, and the Apply*Settings methods later
 * synchronize those fields and send the applied values to _Device. _Device also supplies
 * per-channel, per-range calibrations that turn raw ushort samples into floats. Capture must
 * succeed before the oscilloscope or logger entry points that check IsReady, or they throw. Start
 * picks a measurer by working mode, and the measurer callbacks write incoming float arrays into
 * the channel outputs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using ValreNor.Transport;
using ValreNor.Xml;

using MeterFramework.SellaLio.Helpers;
using MeterFramework.SellaLio.Properties;
using MeterFramework.SellaLio.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;
using MeterFramework.Core.Signal;

namespace MeterFramework.SellaLio
{
    [Guid("62F8F9B2-032C-45A7-A3E0-4FECADF5A3FD")]
    public class CoreB382Meter : CoreDevice, ICapturedDevice, IOscDevice, ILogerDevice
    {
        #region Fields

        /// <summary>
        /// Range values for the current channels: index 0 (0.002) maps to the 2 mA hardware range
        /// and index 1 (2.0) to the 2 A one; AppliedRange and SetChRange compare against index 0
        /// only.
        /// </summary>
        private static readonly List<double> _ChRangesList = new List<double>(new[] { 0.002, 2.0 });
        /// <summary>
        /// Private copy of the constructor's protocol list, so later changes to the caller's array
        /// do not reach the transport.
        /// </summary>
        private readonly TypeProtocol[] _supportProtocols;

        protected FusedTransport _Transport;
        protected B382Meter _Device;

        /// <summary>
        /// Kept separately from _Transport so that the address and port can be set at startup and
        /// saved to or loaded from XML.
        /// </summary>
        protected TCPIPTransport transportTcpIp;


        protected DeviceCapturer _DeviceCapturer;
        protected MeterMeasurer _MeterMeasurer;
        protected OscillographicMeasurer _OscMeasurer;
        #endregion
        /// <summary>
        /// Without protocols (a measurement reopened from its file) Ethernet and the USB virtual COM port are used.
        /// </summary>
        public CoreB382Meter(CoreScheme scheme, params TypeProtocol[] proto)
            : base(scheme)
        {
            // An empty params array makes the device fall back to the two default protocols named
            // here.
            if (proto.Length == 0)
                proto = new[] { TypeProtocol.TCP, TypeProtocol.FTDI };
            _supportProtocols = new TypeProtocol[proto.Length];
            proto.CopyTo(_supportProtocols, 0);
            DefaultInit();
        }

        /// <summary>
        /// Stops whichever measurer is still running and finishes the capturer before base
        /// disposal, so no callback writes to outputs that are being torn down.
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
        #region Settings

        public FusedCoreSettings FusedSettings { get; private set; }

        #endregion


        /// <summary>
        /// Builds the transport, settings objects, device wrapper and measurers in dependency
        /// order. _Device needs _Transport, and the measurer events are wired before any settings
        /// are set up. The capture ID comes from the local IPv4 address bytes, and the capturer is
        /// started last.
        /// </summary>
        private void DefaultInit()
        {

            _Transport = new FusedTransport(_supportProtocols);
            transportTcpIp = _Transport.GetProtocol<TCPIPTransport>();
            transportTcpIp.IPAddress = DeviceAddress.Get("10.128.11.141");
            transportTcpIp.Port = 26737;
            transportTcpIp.Timeout = 500;
            // The network settings wrap the same TCP transport instance that SaveToXml and
            // LoadFromXml read and write.
            NetworkSettings = new TCPIPCoreNetworkSettings(transportTcpIp, this);
            FusedSettings = new FusedCoreSettings(_Transport, this);
            SetOutputsCount(4);
            _Device = new B382Meter(_Transport);
            _DeviceCapturer = new DeviceCapturer(this);
            // The meter measurer takes an extra argument of 200, while the oscillographic measurer
            // is built with only the device.
            _MeterMeasurer = new MeterMeasurer(this, 200);
            _OscMeasurer = new OscillographicMeasurer(this);
            _MeterMeasurer.OnDataReady += ProcessMeterData;
            _OscMeasurer.OnDataReady += ProcessOscData;
            _MeterMeasurer.OnRunningStateChanged += SetRunningState;
            _OscMeasurer.OnRunningStateChanged += SetRunningState;
            InitDescription();
            InitChannelSettings();
            InitSynchSettings();
            InitTimeBaseSettings();
            // The four bytes of the local IPv4 address are read as one UInt32. That value becomes
            // the ID this host writes into the device lock in Capture and recognises there as
            // CaptureSame.
            byte[] arr = NetLib.LocalIP4.GetAddressBytes();
            _CaptureID_Const = BitConverter.ToUInt32(arr, 0);
            _DeviceCapturer.Run();
        }

        public TCPIPCoreNetworkSettings NetworkSettings { get; private set; }
        /// <summary>
        /// Placeholder description shown before the first capture; UpdateInfoInDescription replaces
        /// the type, interface and serial once the ID register has been read.
        /// </summary>
        private void InitDescription()
        {
            _Description.SetType("Мультиметр B382", "B382", EnumDeviceInterface.Ethernet_TCPIP, EnumSupportedModes.All);
            _Description.ChannelCount = 4;
            _Description.State = EnumSourceState.NotReady;
            _Description.HardVer = "0";
        }

        /// <summary>
        /// Picks the B385 name when the ID register's type matches the B385 product ID and B382
        /// otherwise. It reports USB instead of Ethernet when the active transport's protocol is
        /// USB2.
        /// </summary>
        private void UpdateInfoInDescription(R14Register r14)
        {
            string name = "B382";
            if (r14.TypeID == AMHelper.PID(EnumAMDeviceType.B385_Multimeter))
            {
                name = "B385";
            }
            EnumDeviceInterface typeConnect = EnumDeviceInterface.Ethernet_TCPIP;
            if (_Transport.CurrentTransport.GetTypeProtocol() == TypeProtocol.USB2)
            {
                typeConnect = EnumDeviceInterface.USB;
            }
            _Description.SetType("Мультиметр " + name, name, typeConnect, EnumSupportedModes.All);
            _Description.Serial = r14.Serial.ToString();
            _Description.FirmVer = r14.FPGAVersion.ToString();
        }

        #region TimeBase

        #region fields

        private SettingsAsValue<double> _SamplingTimeOsc;
        private BufferedValue<double> _SamplingTimeOscBuffered;

        private SettingsAsValue<int> _DataSizeOsc;
        private BufferedValue<int> _DataSizeOscBuffered;

        private SettingsAsValue<int> _PrePostHistOsc;
        private BufferedValue<int> _PrePostHistOscBuffered;

        private SettingsAsValue<double> _SamplingTimeLogger;
        private BufferedValue<double> _SamplingTimeLoggerBuffered;

        #endregion
        /// <summary>
        /// Each time base value has a SettingsAsValue with limits for the user side and a
        /// BufferedValue for the device side. For example, oscilloscope sampling is limited to 10
        /// µs..1 s with a default of 100 µs, and frame size to 2..1001 points with a default of
        /// 501. Each OnChange copies the new value into the buffer's Public side and raises
        /// SettingsChanged.
        /// </summary>
        private void InitTimeBaseSettings()
        {
            #region Osc

            _SamplingTimeOsc = new SettingsAsValue<double>(1E-05, 1.0) { Value = 100 * 1E-06 };
            _SamplingTimeOscBuffered = new BufferedValue<double>(_SamplingTimeOsc.Value);

            _DataSizeOsc = new SettingsAsValue<int>(2, 1001) { Value = 501 };
            _DataSizeOscBuffered = new BufferedValue<int>(_DataSizeOsc.Value);

            _PrePostHistOsc = new SettingsAsValue<int>(-1000, 1000) { Value = 0 };
            _PrePostHistOscBuffered = new BufferedValue<int>(_PrePostHistOsc.Value);
            #endregion
            #region logger

            _SamplingTimeLogger = new SettingsAsValue<double>(0.001, 1.0) { Value = 10 * 1E-03 };
            _SamplingTimeLoggerBuffered = new BufferedValue<double>(_SamplingTimeLogger.Value);
            #endregion

            // OneFrame mode gets all three oscilloscope settings, while Continuous only exposes
            // the logger's sampling time.
            CoreTimeBaseSettings s = GetTimeBaseSettings(EnumWorkingMode.OneFrame);
            s.SamplingTime = _SamplingTimeOsc;
            s.DataSize = _DataSizeOsc;
            s.PrePostHist = _PrePostHistOsc;

            GetTimeBaseSettings(EnumWorkingMode.Continuous).SamplingTime = _SamplingTimeLogger;

            _SamplingTimeOsc.OnChange += () =>
            {
                _SamplingTimeOscBuffered.Public = _SamplingTimeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            _DataSizeOsc.OnChange += () =>
            {
                _DataSizeOscBuffered.Public = _DataSizeOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            _PrePostHistOsc.OnChange += () =>
            {
                _PrePostHistOscBuffered.Public = _PrePostHistOsc.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
            _SamplingTimeLogger.OnChange += () =>
            {
                _SamplingTimeLoggerBuffered.Public = _SamplingTimeLogger.Value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };
        }

        #endregion

        #region SynchSettings

        /// <summary>
        /// The trigger level is stored as a 16-bit code (0..65535). The two handlers below convert
        /// between that code and a physical value.
        /// </summary>
        private SettingsAsCode<double> _SynchLevel = new SettingsAsCode<double>(0, 65535);
        private BufferedValue<ushort> _SynchLevelBuffered = new BufferedValue<ushort>();

        /// <summary>
        /// Converts a code to a value using the calibration of the selected source channel at that
        /// channel's current range. The hub source (index 4 or above) has no calibration and yields
        /// 0.
        /// </summary>
        private double _SynchLevel_OnGetValue(uint code)
        {
            int src = _SynchSourceBuffered.Public;
            if (src >= 4)
            {
                return 0;
            }
            return _Device.GetCalibration(src, CurrentRange(src)).ToValue((ushort)code);
        }

        /// <summary>
        /// Converts a value to a code using the calibration of the selected source channel. The hub
        /// source returns a mid-scale code of 32767.
        /// </summary>
        private uint _SynchLevel_OnGetCode(double value)
        {
            int src = _SynchSourceBuffered.Public;
            if (src >= 4)
            {
                return 32767;
            }
            return _Device.GetCalibration(src, CurrentRange(src)).ToCode(value);
        }

        private BufferedValue<bool> _SynchByPositiveEdge = new BufferedValue<bool>(true);
        private BufferedValue<bool> _SynchNormalMode = new BufferedValue<bool>(false);

        private BufferedValue<byte> _SynchSourceBuffered = new BufferedValue<byte>();
        private List<string> _SynchSources;
        private SettingsAsListOfCodes<string> _SynchSource;


        /// <summary>
        /// Registers five trigger sources whose list index is their code: 0..3 are the channels and
        /// 4 is the hub. ApplyOscSettings and ApplyLoggerSettings treat any code of ChannelCount or
        /// above as the hub.
        /// </summary>
        private void InitSynchSettings()
        {
            _SynchSources = new List<string>();
            _SynchSources.Add("Канал 1");
            _SynchSources.Add("Канал 2");
            _SynchSources.Add("Канал 3");
            _SynchSources.Add("Канал 4");
            _SynchSources.Add("Хаб");
            _SynchSource = new SettingsAsListOfCodes<string>(_SynchSources);
            CurrentSynchSettings.Level = _SynchLevel;
            CurrentSynchSettings.Source = _SynchSource;

            // The conversion handlers are attached before the first Value assignment on the next
            // line.
            _SynchLevel.OnGetValue += _SynchLevel_OnGetValue;
            _SynchLevel.OnGetCode += _SynchLevel_OnGetCode;
            _SynchLevel.Value = 32768;

            _SynchLevel.OnChange += () =>
            {
                // The buffer stores the raw code rather than the value, so the device receives
                // exactly the code the calibration produced.
                _SynchLevelBuffered.Public = (ushort)_SynchLevel.Code;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);

            };

            _SynchSource.OnChange += () =>
            {
                _SynchSourceBuffered.Public = (byte)_SynchSource.Code;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            };

            CurrentSynchSettings.OnModeAndEdgeChange += _SynchSettings_OnChange;
        }

        /// <summary>
        /// Converts the shared synch settings into two flags: a positive edge becomes true, and
        /// Waiting mode becomes normal mode.
        /// </summary>
        private void _SynchSettings_OnChange()
        {
            _SynchByPositiveEdge.Public = CurrentSynchSettings.Edge == EnumSynchEdge.Positive;
            _SynchNormalMode.Public = CurrentSynchSettings.Mode == EnumSynchMode.Waiting;
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
        }

        #endregion

        #region ChannelSettings

        /// <summary>
        /// One enable flag per channel, all enabled at start. A change raises OutputsCountChanged
        /// rather than SettingsChanged.
        /// </summary>
        private BufferedArray<bool> _EnabledChannels = new BufferedArray<bool>(ChannelCount, true);

        public bool GetChannelEnable(int ch)
        {
            return _EnabledChannels[ch].Public;
        }

        public void SetChannelEnable(int ch, bool value)
        {
            // Setting the flag to its current value returns early, so no event is raised.
            if (_EnabledChannels[ch].Public == value)
            {
                return;
            }
            _EnabledChannels[ch].Public = value;
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.OutputsCountChanged);
        }

        /// <summary>
        /// Only slots 2 and 3 are ever filled. ChRange, CurrentRange and AppliedRange guard every
        /// access with the channel index, so channels 0 and 1 never touch a null slot.
        /// </summary>
        SettingsAsListOfCodes<double>[] _ChRanges = new SettingsAsListOfCodes<double>[ChannelCount];
        BufferedArray<double> _ChRangesBuffered = new BufferedArray<double>(ChannelCount, _ChRangesList[1]);

        /// <summary>
        /// Returns the range setting for current channels 2 and 3, and null for the voltage
        /// channels 0 and 1.
        /// </summary>
        public ISettingsAsCode<double> ChRange(int ch)
        {
            if (ch == 2 || ch == 3)
            {
                return _ChRanges[ch];
            }
            return null;
        }

        /// <summary>
        /// The range code as currently selected in settings, which may not have been applied yet.
        /// The trigger level conversion uses it; channels 0 and 1 report range 0.
        /// </summary>
        public int CurrentRange(int ch)
        {
            if (ch == 2 || ch == 3)
            {
                return (int)_ChRanges[ch].Code;
            }
            return 0;
        }

        /// <summary>
        /// The range that was last synchronized to the device, as 0 for 2 mA and 1 for anything
        /// else. Data conversion uses this so samples are scaled with the range the hardware
        /// actually had, even if the setting has changed since.
        /// </summary>
        int AppliedRange(int ch)
        {
            if (ch == 2 || ch == 3)
            {
                return _ChRangesBuffered[ch].Protected == _ChRangesList[0] ? 0 : 1;
            }
            return 0;
        }

        /// <summary>
        /// Fetches one calibration per channel for its applied range, in channel order, for
        /// ReadData to index by channel.
        /// </summary>
        protected Calibration[] GetCurrentCallibrations()
        {
            Calibration[] calibrations = new Calibration[ChannelCount];
            for (int ch = 0; ch < ChannelCount; ch++)
            {
                calibrations[ch] = _Device.GetCalibration(ch, AppliedRange(ch));
            }
            return calibrations;
        }
        /// <summary>
        /// Voltage channels get ±30 V and current channels ±1 A. A range change sets the output
        /// limits to ±half the range value: 2.0 gives ±1 and 0.002 gives ±0.001.
        /// </summary>
        private void InitChannelSettings()
        {
            Outputs[0].DefUnits = Resources.Units_V;
            Outputs[0].SetMinMax(-30.0, 30.0);
            Outputs[1].DefUnits = Resources.Units_V;
            Outputs[1].SetMinMax(-30.0, 30.0);
            Outputs[2].DefUnits = "A";
            Outputs[2].SetMinMax(-1, 1);
            Outputs[3].DefUnits = "A";
            Outputs[3].SetMinMax(-1, 1);
            _ChRanges[2] = new SettingsAsListOfCodes<double>(_ChRangesList);
            _ChRanges[2].Value = 2.0;
            // Seeds the buffer with the initial range, because setting Value here may occur before
            // OnChange is attached.
            _ChRangesBuffered[2].Public = _ChRanges[2].Value;
            _ChRanges[2].OnChange += () =>
            {
                _ChRangesBuffered[2].Public = _ChRanges[2].Value;
                Outputs[2].SetMinMax(-_ChRanges[2].Value / 2.0, _ChRanges[2].Value / 2.0);
            };
            _ChRanges[3] = new SettingsAsListOfCodes<double>(_ChRangesList);
            _ChRanges[3].Value = 2.0;
            _ChRangesBuffered[3].Public = _ChRanges[3].Value;
            _ChRanges[3].OnChange += () =>
            {
                _ChRangesBuffered[3].Public = _ChRanges[3].Value;
                Outputs[3].SetMinMax(-_ChRanges[3].Value / 2.0, _ChRanges[3].Value / 2.0);
            };
        }
        #endregion

        #region ICapturedDevice

        #region properties and fields

        public bool IsCaptured => _CaptureID != 0;
        public bool IsConnected => _Transport.CurrentTransport.Connected;

        /// <summary>
        /// Ready needs all three: a completed Capture, a live connection and a non-zero capture ID.
        /// </summary>
        public bool IsReady => _IsReady && IsConnected && IsCaptured;
        #endregion

        /// <summary>
        /// When connected, reads the device IDs and only logs any exception. The description state
        /// is then recomputed from IsReady whether or not the read worked.
        /// </summary>
        public void Refresh()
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

        #region Capture
        #region field

        /// <summary>
        /// _CaptureID_Const is this host's fixed ID derived from its IP. _CaptureID is the ID
        /// currently written to the device, and 0 means not captured.
        /// </summary>
        private uint _CaptureID_Const;
        private uint _CaptureID;
        private bool _IsReady;

        /// <summary>
        /// Bit mask of the capture situations Capture will accept. The default omits
        /// RecaptureAfterSwitchOff; OnStart and OnStop add it.
        /// </summary>
        private volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.CaptureSame;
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
        #endregion

        /// <summary>
        /// Connects, checks the device type, classifies the device's lock state, and takes the lock
        /// only if that state is allowed by CaptureMode. It then loads calibrations and marks the
        /// device ready. Any failure throws with _IsReady left false.
        /// </summary>
        public void Capture()
        {
            _IsReady = false;

            // Over USB, keeps the requested serial if a connected device has it. Otherwise it
            // falls back to the first listed device. An empty list leaves the search serial
            // unchanged.
            if (_Transport.CurrentTransport.GetTypeProtocol() == TypeProtocol.USB2)
            {
                FtdUsb2 ft = _Transport.GetProtocol<FtdUsb2>();

                ft.DescriptionSeach = AMHelper.GetUsbDescription(EnumAMDeviceType.B385_Multimeter);
                List<UsbDeviceInfo> list = ft.GetListConnectedDevices();
                UsbDeviceInfo find = null;
                if (!string.IsNullOrEmpty(ft.SerialNumberSearch))
                {
                    foreach (UsbDeviceInfo di in list)
                    {
                        if (di.SerialNumber.Equals(ft.SerialNumberSearch))
                        {
                            find = di;
                            break;
                        }
                    }
                }
                if (list.Count > 0 && find == null)
                {
                    ft.SerialNumberSearch = list[0].SerialNumber;
                }
            }

            _Transport.CurrentTransport.Connect();
            _Device.ClearProtocol();

            // Only the B382 and B385 product IDs are accepted; any other type throws
            // NotSupportedException.
            R14Register r14 = _Device.GetIDs();

            if (r14.TypeID != AMHelper.PID(EnumAMDeviceType.B382_Multimeter) && r14.TypeID != AMHelper.PID(EnumAMDeviceType.B385_Multimeter))
            {
                throw new NotSupportedException(r14.TypeID + " не подерживаются");
            }
            R6Register r6 = _Device.GetInfo();
            EnumCaptureMode captureMode;
            // Lock value 0 means free. When not yet captured, a lock equal to this host's ID
            // counts as CaptureSame and any other lock as not available. When already captured, 0
            // means the device was switched off, and a lock equal to _CaptureID means the
            // connection was lost.
            if (!IsCaptured)
            {
                if (r6.LockData == 0)
                {
                    captureMode = EnumCaptureMode.CaptureAvailable;
                }
                else if (r6.LockData == _CaptureID_Const)
                { 
                    captureMode = EnumCaptureMode.CaptureSame;
                }
                else
                {
                    captureMode = EnumCaptureMode.CaptureNotAvailable;
                }
            }
            else
            {
                if (r6.LockData == 0)
                {
                    captureMode = EnumCaptureMode.RecaptureAfterSwitchOff;
                }
                else
                {
                    captureMode = r6.LockData == _CaptureID ? EnumCaptureMode.RecaptureAfterLostConnection : EnumCaptureMode.RecaptureNotAvailable;
                }
            }
            // Every bit of the detected mode must be present in the allowed mask. For example,
            // CaptureNotAvailable is not in the default mask, so a device locked by another host
            // throws here.
            if ((_CaptureMode & captureMode) != captureMode)
            {
                throw new NotSupportedException(captureMode + " не подерживаются");
            }

            // A first capture writes this host's fixed ID, while a recapture rewrites the ID
            // already held.
            uint choice = _CaptureID;
            if (!IsCaptured)
            {
                choice = _CaptureID_Const;
            }
            _Device.SetLockData(choice, false);
            r6 = _Device.GetInfo();
            _CaptureID = choice;

            // Calibrations are read only after the lock is taken and before _IsReady is set,
            // because GetCurrentCallibrations depends on them.
            _Device.ReadCalibrations();
            UpdateInfoInDescription(r14);
            _IsReady = true;
            AfterCapture();
        }

        private void AfterCapture()
        {
        }

        /// <summary>
        /// Clears the device lock only if the device was ready, then disconnects if connected. It
        /// resets _CaptureID so IsCaptured becomes false, and announces the state change.
        /// </summary>
        public void Release()
        {
            BeforeRelease(IsReady);
            if (IsReady)
            {
                _Device.ClearProtocol();
                _Device.SetLockData(0, true);
            }
            _IsReady = false;
            if (IsConnected)
            {
                _Transport.CurrentTransport.Disconnect();
            }
            _CaptureID = 0;
            _Description.State = EnumSourceState.NotReady;
            EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.StateChanged);
        }

        private void BeforeRelease(bool isReady)
        {
        }
        #endregion
        #endregion

        #region measure
        #region DataReady
        /// <summary>
        /// Waits on _DataLocker in 300 ms slices while _Lock is positive and _NeedStop is false,
        /// and gives up without writing if a stop was requested. Each frame clears a channel's
        /// signal before adding, so a new frame replaces the previous one. Channels whose array is
        /// empty keep their old signal.
        /// </summary>
        private void ProcessOscData(object data, object descriptor)
        {
            lock (_DataLocker)
            {
                while (_Lock > 0 && _NeedStop == false)
                {
                    System.Threading.Monitor.Wait(_DataLocker, 300);
                }
                if (_NeedStop)
                {
                    return;
                }
                double time = 0.0;
                float[][] chan = (float[][])data;
                // Arrays that do not have exactly one entry per channel are dropped silently.
                if (chan.Length != ChannelCount)
                {
                    return;
                }

                double deltaT = CurrentTimeBaseSettings.SamplingTime.Value;
                for (int ch = 0; ch < ChannelCount; ch++)
                {
                    if (chan[ch].Length > 0)
                    {
                        Outputs[ch].Signal.Clear();
                        BaseSignal.AddData(Outputs[ch].Signal.Signal(0), time, deltaT,  chan[ch]);
                    }
                }
                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
            System.Threading.Thread.Sleep(0);
        }

        /// <summary>
        /// Appends samples to the existing signals instead of clearing them, so logger blocks build
        /// one continuous record. The descriptor time is in units of 1e-10 s, so a Time of 4e8
        /// starts the block at 0.04 s.
        /// </summary>
        private void ProcessMeterData(object data, object descriptor)
        {
            IDataDescriptor dataDescriptor = (IDataDescriptor)descriptor;

            double time = 0;
            double deltaT = CurrentTimeBaseSettings.SamplingTime.Value;
            time = dataDescriptor.Time * 1.0E-10;

            float[][] chan = (float[][])data;
            if (chan.Length != ChannelCount)
            {
                return;
            }
            for (int ch = 0; ch < ChannelCount; ch++)
            {
                if (chan[ch].Length == 0)
                {
                    continue;
                }
                BaseSignal.AddData(Outputs[ch].Signal.Signal(0), time, deltaT, chan[ch]);
            }
            ProcessCoreMessage(EnumCoreMessage.AddData);
            System.Threading.Thread.Sleep(0);
        }
        #endregion
        #region Desctiptors
        /// <summary>
        /// Frame read state: Start is the memory position where reading begins, and the buffer
        /// holds the interleaved raw samples.
        /// </summary>
        internal class FrameDataDescriptor : DataDescriptor
        {
            public uint Start { get; set; }
            public byte ActiveChannelCount { get; set; }
            public ushort[] UInt16Buffer = new ushort[0];
        }

        /// <summary>
        /// Tracks the logger's 4096-word ring buffer with two ever-growing counters. HeadLinear
        /// counts words read and TailLinear counts words known to be written. The cyclic forms take
        /// the low 12 bits as ring positions, and Count is the number of unread words.
        /// </summary>
        internal class MeterDataDescriptor : DataDescriptor
        {
            public const int MaxSize = 0x1000;
            public int ActiveChannelCount { get; set; }
            public ushort[] UInt16Buffer = new ushort[0];
            public void Init()
            {
                HeadLinear = 0;
                TailLinear = 0;
            }
            public ulong HeadLinear { get; set; }
            public ulong TailLinear { get; set; }

            public uint HeadCyclic => (uint)HeadLinear & 0xFFF;
            public uint TailCyclic => (uint)TailLinear & 0xFFF;

            /// <summary>
            /// Block index in units of 256 words, for example HeadLinear 1000 gives block 3. The
            /// cyclic form keeps the low 17 bits.
            /// </summary>
            public ulong HeadBlock => HeadLinear >> 8;
            public ulong TailBlock => TailLinear >> 8;

            public uint HeadBlockCyclic => (uint)HeadBlock & 0x1FFFF;
            public uint TailBlockCyclic => (uint)TailBlock & 0x1FFFF;

            public int Count => Math.Max(0, (int)(TailLinear - HeadLinear));
            public void EnqueueUshorts(uint count)
            {
                TailLinear += count;
            }
            public void DequeueUshorts(uint count)
            {
                HeadLinear += count;
            }
        }
        #endregion
        #region Работа
        /// <summary>
        /// Continuous mode uses the meter measurer and the other modes use the oscillographic one.
        /// OneFrame runs once; otherwise -1 converted to ulong gives the largest run count.
        /// </summary>
        public override void Start()
        {
            _Description.RunningState = EnumRunningState.WaitReady;
            BaseMeasurer measurer = _MeterMeasurer;
            if (WorkingMode != EnumWorkingMode.Continuous)
            {
                measurer = _OscMeasurer;
            }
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

        /// <summary>
        /// During a run, recapture after the device was switched off is also allowed, so a power
        /// cycle does not break a measurement that is in progress.
        /// </summary>
        protected override void OnStart()
        {
            _CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.RecaptureAfterSwitchOff | EnumCaptureMode.CaptureSame;
            base.OnStart();
        }
        protected override void OnStop()
        {
            base.OnStop();
            _CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.RecaptureAfterSwitchOff | EnumCaptureMode.CaptureSame;
        }
        #endregion
        #endregion

        #region IOscDevices
        /// <summary>
        /// Switches to oscilloscope use by dropping the logger descriptor, resetting the device and
        /// setting its measurement mode with false as the first flag. The tick counters are reset
        /// so the next GetDataInfo starts time at zero.
        /// </summary>
        void IOscDevice.Init()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _FrameDataDesc = new FrameDataDescriptor();
            _MeterDataDesc = null;
            _Device.ClearProtocol();
            _Device.Reset();

            _Device.SetMeasMode(false, true);
            _CurTick = ulong.MaxValue;
            _LastStartTick = ulong.MaxValue;
        }
        /// <summary>
        /// Sends only the settings that changed unless forceAll is set. It resets the device's
        /// frame time to unknown, then flushes the queued protocol.
        /// </summary>
        void IOscDevice.ApplySettings(bool forceAll)
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _Device.ClearProtocol();
            _Device.Reset();
            ApplyOscSettings(forceAll);
            _FrameDataDesc.Time = ulong.MaxValue;
            _Device.FlushProtocol();
        }

        /// <summary>
        /// Each block synchronizes its buffered values and sends them only when something changed
        /// or forceAll is set. The channel and data-size results are kept because both also decide
        /// whether the output arrays must be resized.
        /// </summary>
        protected virtual void ApplyOscSettings(bool forceAll)
        {
            bool changed = _EnabledChannels.SynchronizeAll();
            if (changed || forceAll)
            {
                // Counts the enabled channels; the frame reader needs this count to split
                // interleaved memory.
                byte cnt = 0;
                for (int i = 0; i < _EnabledChannels.Length; i++)
                {
                    if (_EnabledChannels[i].Protected)
                    {
                        ++cnt;
                    }
                    _FrameDataDesc.ActiveChannelCount = cnt;
                }
                _Device.SetChStates(_EnabledChannels[0].Protected, _EnabledChannels[1].Protected, _EnabledChannels[2].Protected, _EnabledChannels[3].Protected);
            }
            // Data size is synchronized before the condition on the next line, so it is applied
            // even when the pre/post offset also changed.
            bool changedDataSize = _DataSizeOscBuffered.Synchronize();
            if (_PrePostHistOscBuffered.Synchronize() || changedDataSize || forceAll)
            {
                _Device.SetSegment(_PrePostHistOscBuffered.Protected, _DataSizeOscBuffered.Protected);
                _FrameDataDesc.DataSize = _DataSizeOscBuffered.Protected;
            }

            if (changed || changedDataSize || forceAll)
            {
                for (int i = 0; i < ChannelCount; i++)
                {
                    // Enabled channels get arrays of the frame size and disabled ones get empty
                    // arrays. ReadData relies on those lengths to tell which channels are in the
                    // raw stream.
                    Array.Resize(ref _DataBuffer[i], _EnabledChannels[i].Protected ? _DataSizeOscBuffered.Protected : 0);
                }
            }
            if (_SamplingTimeOscBuffered.Synchronize() || forceAll)
            {
                _Device.SetSamplingPeriod(_SamplingTimeOscBuffered.Protected);
                _FrameDataDesc.SamplingTime = _SamplingTimeOscBuffered.Protected;
            }

            // Uses non-short-circuit | so that all four trigger values are synchronized in one
            // pass, even when an earlier one already reported a change.
            if (_SynchSourceBuffered.Synchronize() | _SynchLevelBuffered.Synchronize() | _SynchNormalMode.Synchronize() | _SynchByPositiveEdge.Synchronize() | forceAll)
            {
                uint source = _SynchSourceBuffered.Protected;
                bool synchStarted = false;
                // The hub source is sent as channel 0 with the started flag set, instead of as a
                // channel index.
                if (source >= ChannelCount)
                {
                    source = 0;
                    synchStarted = true;
                }
                _Device.SetSynchSettings(_SynchNormalMode.Protected, _SynchByPositiveEdge.Protected, synchStarted, source, 1, _SynchLevelBuffered.Protected);
            }

            if (_ChRangesBuffered.SynchronizeAll() || forceAll)
            {
                // Range 0.002 selects I_2mA and any other value I_2A, for current channels 2
                // and 3 only.
                _Device.SetChRange(_ChRangesBuffered[2].Protected == _ChRangesList[0] ? EnumB382ChRange.I_2mA : EnumB382ChRange.I_2A, _ChRangesBuffered[3].Protected == _ChRangesList[0] ? EnumB382ChRange.I_2mA : EnumB382ChRange.I_2A);
            }
        }
        bool IOscDevice.SettingsIsChanged => CheckOscSettings();

        /// <summary>
        /// Reports whether any buffered oscilloscope, channel or trigger value differs from what
        /// was last applied. It does not synchronize anything.
        /// </summary>
        protected virtual bool CheckOscSettings()
        {
            return _SamplingTimeOscBuffered.Changed
                || _DataSizeOscBuffered.Changed
                || _PrePostHistOscBuffered.Changed
                || _EnabledChannels.AnyChanged
                || _ChRangesBuffered.AnyChanged
                || _SynchSourceBuffered.Changed || _SynchLevelBuffered.Changed || _SynchNormalMode.Changed || _SynchByPositiveEdge.Changed;
        }
        void IOscDevice.Start()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _Device.ClearProtocol();
            _Device.Start(true);
        }
        void IOscDevice.Finish()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
        }
        /// <summary>
        /// The device reports the frame as ready once its memory is full. The start position is
        /// rounded down to a multiple of the active channel count so reading begins on the first
        /// channel of a sample: PreReg 10 with 3 channels gives 9.
        /// </summary>
        IDataDescriptor IOscDevice.GetDataInfo()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _Device.ClearProtocol();
            R4RegisterBase r4 = _Device.GetStatus();
            _FrameDataDesc.DataIsReady = r4.MemIsEnd;
            if (!_FrameDataDesc.DataIsReady)
            {
                return _FrameDataDesc;
            }
            _FrameDataDesc.Start = r4.PreReg - r4.PreReg % _FrameDataDesc.ActiveChannelCount;
            R6Register r6 = _Device.GetInfo();
            // The first ready frame sets the time origin. Later frames add the absolute tick
            // difference, and each tick is 100 time units of 1e-10 s.
            if (_CurTick == ulong.MaxValue)
            {
                _CurTick = 0UL;
                _LastStartTick = r6.TickOnStart;
            }
            else
            {
                _CurTick += r6.TickOnStart > _LastStartTick ? r6.TickOnStart - _LastStartTick : _LastStartTick - r6.TickOnStart;
                _LastStartTick = r6.TickOnStart;
            }
            _FrameDataDesc.Time = _CurTick * 100;
            return _FrameDataDesc;
        }
        /// <summary>
        /// Reads DataSize × active channels raw words from Start. The words are interleaved sample
        /// by sample in channel order over enabled channels: with channels 0 and 2 enabled and
        /// DataSize 3, the order is c0s0, c2s0, c0s1, c2s1, c0s2, c2s2.
        /// </summary>
        void IOscDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _Device.ClearProtocol();
            FrameDataDescriptor dataDescriptor = (FrameDataDescriptor)descriptor;
            _Device.PrepareForReading(dataDescriptor.Start);
            int len = dataDescriptor.DataSize * dataDescriptor.ActiveChannelCount;
            Array.Resize(ref _FrameDataDesc.UInt16Buffer, len);
            _Device.GetData(_FrameDataDesc.UInt16Buffer);
            Calibration[] calibrations = GetCurrentCallibrations();
            int index = 0;
            for (int sample = 0; sample < dataDescriptor.DataSize; sample++)
            {
                for (int ch = 0; ch < ChannelCount; ch++)
                {
                    if (_DataBuffer[ch].Length != 0)
                    {
                        _DataBuffer[ch][sample] = ParseRawData(_FrameDataDesc.UInt16Buffer[index], ch, calibrations[ch]);
                        ++index;
                    }
                }
            }
            // The shared channel arrays themselves are returned, so the next read overwrites what
            // the caller received.
            buffer = _DataBuffer;
        }

        /// <summary>
        /// Converts one raw word with the channel's calibration. The channel index is passed for
        /// overriding classes.
        /// </summary>
        protected virtual float ParseRawData(ushort value, int ch, Calibration calibr)
        {
            return calibr.ToValue(value);
        }
        #endregion

        #region ILogerDevice
        public MeasureInFile MeasureInFile
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Prepares logger use by dropping the frame descriptor, resetting the device and setting
        /// its measurement mode with true as the first flag.
        /// </summary>
        void ILogerDevice.Init()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _FrameDataDesc = null;
            _MeterDataDesc = new MeterDataDescriptor();
            _Device.ClearProtocol();
            _Device.Reset();
            _Device.SetMeasMode(true, true);
            _CurTick = ulong.MaxValue;
            _LastStartTick = ulong.MaxValue;
        }
        /// <summary>
        /// Unlike the oscilloscope path, this sends every setting each time. It then resets the
        /// ring counters to zero before flushing.
        /// </summary>
        void ILogerDevice.ApplySettings()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _Device.ClearProtocol();

            _Device.Reset();
            ApplyLoggerSettings();
            _MeterDataDesc.Time = ulong.MaxValue;
            _MeterDataDesc.Init();
            _Device.FlushProtocol();
        }

        /// <summary>
        /// Synchronizes each buffered value only to copy it to the applied side. The results are
        /// ignored and every setting is sent unconditionally.
        /// </summary>
        protected virtual void ApplyLoggerSettings()
        {
            _EnabledChannels.SynchronizeAll();

            {
                byte cnt = 0;
                for (int i = 0; i < _EnabledChannels.Length; i++)
                {
                    if (_EnabledChannels[i].Protected)
                    {
                        ++cnt;
                    }
                    _MeterDataDesc.ActiveChannelCount = cnt;
                }
                _Device.SetChStates(_EnabledChannels[0].Protected, _EnabledChannels[1].Protected, _EnabledChannels[2].Protected, _EnabledChannels[3].Protected);
            }
            _SamplingTimeLoggerBuffered.Synchronize();

            {
                _Device.SetSamplingPeriod(_SamplingTimeLoggerBuffered.Protected);
                _MeterDataDesc.SamplingTime = _SamplingTimeLoggerBuffered.Protected;
            }

            _SynchSourceBuffered.Synchronize();
            _SynchLevelBuffered.Synchronize();
            _SynchNormalMode.Synchronize();
            _SynchByPositiveEdge.Synchronize();
            {
                uint source = _SynchSourceBuffered.Protected;
                bool synchStarted = false;
                if (source >= ChannelCount)
                {
                    source = 0;
                    synchStarted = true;
                }
                _Device.SetSynchSettings(_SynchNormalMode.Protected, _SynchByPositiveEdge.Protected, synchStarted, source, 1, _SynchLevelBuffered.Protected);
            }
            _ChRangesBuffered.SynchronizeAll();
            _Device.SetChRange(_ChRangesBuffered[2].Protected == _ChRangesList[0] ? EnumB382ChRange.I_2mA : EnumB382ChRange.I_2A, _ChRangesBuffered[3].Protected == _ChRangesList[0] ? EnumB382ChRange.I_2mA : EnumB382ChRange.I_2A);
        }

        void ILogerDevice.Start()
        {
            _Device.ClearProtocol();
            _Device.Start(true);
        }
        void ILogerDevice.Finish()
        {
            _Device.ClearProtocol();
            _Device.StopLogger(true);
        }
        /// <summary>
        /// Works out how many new words the device wrote since the last call by comparing the ring
        /// tail with the device write pointer. For tail 100 and pointer 4000, delta is 3900. For
        /// tail 4000 and pointer 100 the pointer has wrapped, so delta is 4096 − 3900 = 196.
        /// </summary>
        IDataDescriptor ILogerDevice.GetDataInfo()
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            _Device.ClearProtocol();
            R4RegisterBase r4 = _Device.GetStatus();
            _MeterDataDesc.DataOverflow = r4.LoggerIsOverflow;
            if (_MeterDataDesc.TailCyclic != r4.WritePtr)
            {
                int delta = Math.Abs((int)(_MeterDataDesc.TailCyclic - r4.WritePtr));
                if ((_MeterDataDesc.TailCyclic > r4.WritePtr))
                {
                    delta = MeterDataDescriptor.MaxSize - delta;
                }
                _MeterDataDesc.EnqueueUshorts((uint)delta);
            }
            _MeterDataDesc.DataIsReady = _MeterDataDesc.Count > 0;
            // Whole samples only: with 7 unread words and 2 channels, DataSize is 3 and the extra
            // word waits for the next call.
            _MeterDataDesc.DataSize = _MeterDataDesc.Count / _MeterDataDesc.ActiveChannelCount;

            // Start ticks are only advanced when there is data and no overflow.
            if (_MeterDataDesc.DataIsReady && !_MeterDataDesc.DataOverflow)
            {
                R6Register r6 = _Device.GetInfo();
                if (_CurTick == ulong.MaxValue)
                {
                    _CurTick = 0UL;
                    _LastStartTick = r6.TickOnStart;
                }
                else
                {
                    _CurTick += r6.TickOnStart > _LastStartTick ? r6.TickOnStart - _LastStartTick : _LastStartTick - r6.TickOnStart;
                    _LastStartTick = r6.TickOnStart;
                }
            }
            // Time is the accumulated ticks plus the samples already read times the sampling
            // period in 1e-10 s units. For example, HeadLinear 8 with 2 channels at 0.01 s is 4 ×
            // 1e8.
            _MeterDataDesc.Time = _CurTick * 100 + _MeterDataDesc.HeadLinear / (ulong)_MeterDataDesc.ActiveChannelCount * (ulong)(1E10 * _MeterDataDesc.SamplingTime);
            return _MeterDataDesc;
        }
        /// <summary>
        /// Reads DataSize whole samples from the ring head and resizes the channel arrays to match.
        /// It then advances the head by the words consumed and writes the new head back as the
        /// device read pointer, which releases that space.
        /// </summary>
        void ILogerDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            if (!IsReady)
            {
                throw new InvalidOperationException("Устройство не готово");
            }
            MeterDataDescriptor dataDescriptor = (MeterDataDescriptor)descriptor;
            _Device.ClearProtocol();
            _Device.PrepareForReading(dataDescriptor.HeadCyclic);
            int len = dataDescriptor.DataSize * dataDescriptor.ActiveChannelCount;
            Array.Resize(ref _MeterDataDesc.UInt16Buffer, len);
            _Device.GetData(_MeterDataDesc.UInt16Buffer);
            Calibration[] calibrations = GetCurrentCallibrations();
            for (int ch = 0; ch < ChannelCount; ch++)
            {
                Array.Resize(ref _DataBuffer[ch], _EnabledChannels[ch].Protected ? dataDescriptor.DataSize : 0);
            }

            int index = 0;
            for (int sample = 0; sample < dataDescriptor.DataSize; sample++)
            {
                for (int ch = 0; ch < ChannelCount; ch++)
                {
                    if (_DataBuffer[ch].Length != 0)
                    {
                        _DataBuffer[ch][sample] = ParseRawData(_MeterDataDesc.UInt16Buffer[index], ch, calibrations[ch]);
                        ++index;
                    }
                }
            }
            buffer = _DataBuffer;
            _MeterDataDesc.DequeueUshorts((uint)len);
            _Device.SetReadPtr(_MeterDataDesc.HeadCyclic, true);
        }

        #endregion
        #region def params
        /// <summary>
        /// Exactly one of these descriptors is live at a time, depending on which Init ran last.
        /// _CurTick holds accumulated start ticks, with ulong.MaxValue meaning no reference yet.
        /// </summary>
        private FrameDataDescriptor _FrameDataDesc;
        private MeterDataDescriptor _MeterDataDesc;
        private ulong _CurTick;
        private ulong _LastStartTick;
        #endregion

        #region Buffers
        /// <summary>
        /// One reusable array per channel. An empty array marks a disabled channel for the parsing
        /// loops.
        /// </summary>
        float[][] _DataBuffer = new float[][] { new float[0], new float[0], new float[0], new float[0] };
        #endregion


        #region File save/load
        /// <summary>
        /// Stores the TCP address and port before the base settings.
        /// </summary>
        public override void SaveToXml(XmlNode destNode)
        {
            XMLLib.AddXmlNode(destNode, "IPAddress", transportTcpIp.IPAddress);
            XMLLib.AddXmlNode(destNode, "Port", transportTcpIp.Port);
            base.SaveToXml(destNode);
        }

        /// <summary>
        /// A missing IPAddress or Port node leaves the current transport value in place.
        /// </summary>
        public override void LoadFromXml(XmlNode sourceNode)
        {
            XmlNode node = XMLLib.GetXmlNode(sourceNode, "IPAddress");
            if (node != null)
            {
                transportTcpIp.IPAddress = XMLLib.NodeToIPAddress(node);
            }

            node = XMLLib.GetXmlNode(sourceNode, "Port");
            if (node != null)
            {
                transportTcpIp.Port = XMLLib.NodeToUInt32(node);
            }
            base.LoadFromXml(sourceNode);
        }
        #endregion

        /// <summary>
        /// A constant so the field initializers above can size their per-channel arrays with it.
        /// </summary>
        public const int ChannelCount = 4;
    }
}
