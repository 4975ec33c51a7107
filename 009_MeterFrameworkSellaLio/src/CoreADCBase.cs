/*
 * Runs a four-channel ADC device over a combined transport (TCP/IP or USB2) and exposes it both as
 * an oscillograph, capturing single frames, and as a continuous logger that drains a cyclic device
 * memory. DefaultInit builds the transport, settings, measurers and capturer. User-facing settings
 * write only the Public half of buffered values, and the ApplySettings methods copy them to the
 * Protected half and send them to the device. Start picks the meter measurer for Continuous mode
 * and the oscillographic one otherwise, and their OnDataReady events feed ProcessMeterData or
 * ProcessOscData, which fill the Outputs signals. The interface Init methods choose which
 * descriptor exists and reset the tick sentinel, so they must run before ApplySettings,
 * GetDataInfo and ReadData.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using ValreNor;
using static ValreNor.NetLib;
using ValreNor.Xml;
using ValreNor.Transport;
using MeterFramework.SellaLio.Helpers;
using MeterFramework.SellaLio.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;
using MeterFramework.Core.Signal;

namespace MeterFramework.SellaLio
{
	public class CoreADCBase: CoreDevice, ICapturedDevice, IOscDevice, ILogerDevice
	{
		#region FrameDataDescriptor
		
		/// <summary>
		/// Describes one captured frame: the word address where it starts in device memory, how
		/// many channels are interleaved in it, and the raw words read back.
		/// </summary>
		internal class FrameDataDescriptor: DataDescriptor
		{
			/// <summary>
			/// Rounded down in GetDataInfo to a multiple of ActiveChannelCount; ReadData splits it
			/// into a 256-word block index and an in-block offset.
			/// </summary>
			public uint Start { get; set; }
			
			public byte ActiveChannelCount { get; set; }

			public ushort[] UInt16Buffer = new ushort[0];
		}

		#endregion
		
		#region MeterDataDescriptor

		/// <summary>
		/// Tracks the logger's cyclic device memory with linear head and tail counters, counted in
		/// 16-bit words, that only grow; the cyclic properties map them onto the ring.
		/// </summary>
		internal class MeterDataDescriptor: DataDescriptor
		{
			public const int BlockSize = 256;
			public const int BlockCount = 131072;
			/// <summary>
			/// 256 × 131072 = 33,554,432 words in the ring.
			/// </summary>
			public const int MaxSize = BlockSize * BlockCount;

			public int ActiveChannelCount { get; set; }
			
			public void Init()
			{
				HeadLinear = 0;
				TailLinear = 0;
			}

			public ulong HeadLinear { get; set; }

			public ulong TailLinear { get; set; }

			/// <summary>
			/// The cast keeps only the low 32 bits before the modulo; since MaxSize is 2^25 and
			/// divides 2^32, the result still equals HeadLinear mod MaxSize, e.g. 33,554,434 gives
			/// 2.
			/// </summary>
			public uint HeadCyclic => (uint)HeadLinear % MaxSize;

			public uint TailCyclic => (uint)TailLinear % MaxSize;

			/// <summary>
			/// Whole blocks consumed so far, e.g. HeadLinear 600 gives block 2 with 88 words into
			/// it.
			/// </summary>
			public ulong HeadBlock => HeadLinear / BlockSize;

			public ulong TailBlock => TailLinear / BlockSize;

			
			/// <summary>
			/// Truncation to uint is harmless here too, because BlockCount is 2^17 and divides
			/// 2^32.
			/// </summary>
			public uint HeadBlockCyclic => (uint)HeadBlock % BlockCount;

			public uint TailBlockCyclic => (uint)TailBlock % BlockCount;

			/// <summary>
			/// Words queued but not yet read, clamped at zero.
			/// </summary>
			public int Count => Math.Max((int)(TailLinear - HeadLinear), 0);

			public ushort[] UInt16Buffer = new ushort[0];

			/// <summary>
			/// The tail advances only in whole blocks, because the device reports its write pointer
			/// as a block index; the head moves per word, so it can stop mid-block.
			/// </summary>
			public void EnqueueBlocks(uint count)
			{
				TailLinear += BlockSize * count;
			}

			public void DequeueUshorts(uint count)
			{
				HeadLinear += count;
			}
		}

		#endregion	
		
		private readonly TypeProtocol[] _protocols;

		/// <summary>
		/// Copies the protocol list so later edits to the caller's array do not reach the transport
		/// built in DefaultInit.
		/// </summary>
		protected CoreADCBase(CoreScheme scheme, params TypeProtocol[] protocols): base(scheme)
		{
			_protocols = new TypeProtocol[protocols.Length];
			protocols.CopyTo(_protocols, 0);
			
			DefaultInit();
		}

		/// <summary>
		/// Stops whichever measurer is running before finishing the capturer, so no measurement
		/// keeps using the device during base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(_MeterMeasurer != null && _MeterMeasurer.IsRun)
				_MeterMeasurer.StopMeasuring();

			if(_OscMeasurer != null && _OscMeasurer.IsRun)
				_OscMeasurer.StopMeasuring();
			
			_DeviceCapturer.Finish();
			
			base.Dispose(disposing);
		}

		protected FusedTransport _Transport;
		protected TCPIPTransport transportTcpIp;
		public FusedCoreSettings FusedSettings { get; private set; }
		protected ADCDevice _Device;
		
		protected DeviceCapturer _DeviceCapturer;
		protected MeterMeasurer _MeterMeasurer;
		protected OscillographicMeasurer _OscMeasurer;
		
		/// <summary>
		/// Fixed at four; SetChStates and the Hub source index both rely on exactly four channels.
		/// </summary>
		public const int ChannelCount = 4;

		/// <summary>
		/// Each setting has a user-facing object and a buffered copy; OnChange writes its Public
		/// half, and ApplySettings treats a true Synchronize result as a change to send to the
		/// device.
		/// </summary>
		private SettingsAsValue<double> _SamplingTimeOsc;
		private BufferedValue<double> _SamplingTimeOscBuffered;
		
		private SettingsAsValue<int> _DataSizeOsc;
		private BufferedValue<int> _DataSizeOscBuffered;
		
		private SettingsAsValue<int> _PrePostHistOsc;
		private BufferedValue<int> _PrePostHistOscBuffered;
		
		private SettingsAsValue<double> _SamplingTimeLogger;
		private BufferedValue<double> _SamplingTimeLoggerBuffered;

		private List<string> _SynchSources;
		private SettingsAsListOfCodes<string> _SynchSource;

		/// <summary>
		/// Per-channel enable flags, all true at start; a disabled channel gets a zero-length data
		/// buffer.
		/// </summary>
		private BufferedArray<bool> _EnabledChannels = new BufferedArray<bool>(ChannelCount, true);
		
		/// <summary>
		/// The level is held as a 16-bit code, 0 to 65535, and converted to volts by the OnGetValue
		/// and OnGetCode handlers.
		/// </summary>
		private SettingsAsCode<double> _SynchLevel = new SettingsAsCode<double>(0, (1 << 16) - 1);
		private BufferedValue<ushort>  _SynchLevelBuffered = new BufferedValue<ushort>();
		private BufferedValue<bool> _SynchByPositiveEdge = new BufferedValue<bool>(true);
		private BufferedValue<bool> _SynchNormalMode = new BufferedValue<bool>(false);
		private BufferedValue<byte> _SynchSourceBuffered = new BufferedValue<byte>();

		/// <summary>
		/// Lock identifier built from the local IPv4 address; _CaptureID stays zero until Capture
		/// succeeds and is zeroed again by Release.
		/// </summary>
		private uint _CaptureID_Const;
		private uint _CaptureID;
		private bool _IsReady;
		/// <summary>
		/// Flag set of capture outcomes Capture accepts; OnStart and OnStop switch it, so it is
		/// volatile.
		/// </summary>
		private volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.CaptureSame;
		
		/// <summary>
		/// ulong.MaxValue means no start tick has been seen since the last Init.
		/// </summary>
		private ulong _CurTick;
		private ulong _LastStartTick;
		
		private FrameDataDescriptor _FrameDataDesc;
		private MeterDataDescriptor _MeterDataDesc;

		/// <summary>
		/// Output arrays reused across reads, so each ReadData overwrites what the previous call
		/// returned.
		/// </summary>
		private float[][] _DataBuffer = {new float[0], new float[0], new float[0], new float[0]};

		/// <summary>
		/// Order matters: CreateSpecDevice must set _Device before InitTimeBaseSettings reads its
		/// DeviceType, and the capturer runs last, after _CaptureID_Const exists.
		/// </summary>
		protected void DefaultInit()
		{
			_Transport = new FusedTransport(_protocols);
			
			transportTcpIp = _Transport.GetProtocol<TCPIPTransport>();
			// Default endpoint and a 500 timeout; LoadFromXml can replace the address and port.
			transportTcpIp.IPAddress = DeviceAddress.Get("172.17.11.148");
			transportTcpIp.Port = 26737;
			transportTcpIp.Timeout = 500;

			FusedSettings = new FusedCoreSettings(_Transport, this);
			// One output per channel, matching ChannelCount.
			SetOutputsCount(4);
			
			CreateSpecDevice();
            _DeviceCapturer = new DeviceCapturer(this);
			_MeterMeasurer = new MeterMeasurer(this, 200);
			_OscMeasurer = new OscillographicMeasurer(this);

			// Both measurers report through the handlers below, which write into the same Outputs.
			_MeterMeasurer.OnDataReady += ProcessMeterData;
			_OscMeasurer.OnDataReady += ProcessOscData;
			
			_MeterMeasurer.OnRunningStateChanged += SetRunningState;
			_OscMeasurer.OnRunningStateChanged += SetRunningState;

			InitDescription();
			InitChannelSettings();
            InitSynchSettings();
			InitTimeBaseSettings();
			
			// BitConverter reads the four address bytes in machine byte order; Capture compares
			// the device's LockData with this value to recognise its own lock.
			byte[] ip = LocalIP4.GetAddressBytes();
			_CaptureID_Const = BitConverter.ToUInt32(ip, 0);

			_DeviceCapturer.Run();
		}

		/// <summary>
		/// The base sets no device, so a derived class has to override this, or DefaultInit fails
		/// when it reads _Device.DeviceType.
		/// </summary>
		protected virtual void CreateSpecDevice()
		{
			_Device = null;
		}

		protected virtual void InitDescription()
		{
			_Description.ChannelCount = ChannelCount;
			_Description.State = EnumSourceState.NotReady;
			_Description.HardVer = "0";
		}

		/// <summary>
		/// The interface defaults to Ethernet and switches to USB only when the active protocol is
		/// USB2.
		/// </summary>
		void UpdateInfoInDescription(R14Register r14)
		{
			_Description.Interface = EnumDeviceInterface.Ethernet_TCPIP;

			if (_Transport.CurrentTypeProtocol == TypeProtocol.USB2)
				_Description.Interface = EnumDeviceInterface.USB;

			_Description.Serial = r14.Serial.ToString();
			_Description.FirmVer = r14.FPGAVersion.ToString();
		}

        #region InitTimeBaseSettings
        
        /// <summary>
        /// Oscillograph sampling ranges from 1 µs to 1 s, narrowed to start at 4 µs except on
        /// B380_ADC and B384_ADC; defaults are 10 µs, 1001 points and no pre/post history.
        /// </summary>
        void InitTimeBaseSettings()
		{
			_SamplingTimeOsc = new SettingsAsValue<double>(1e-6, 1e0);
			
			if (_Device.DeviceType != EnumAMDeviceType.B380_ADC && _Device.DeviceType != EnumAMDeviceType.B384_ADC)
				_SamplingTimeOsc.SetLimits(4e-6, 1);
			
			_SamplingTimeOsc.Value = 10e-6;
			_SamplingTimeOscBuffered = new BufferedValue<double>(_SamplingTimeOsc.Value);

			_DataSizeOsc = new SettingsAsValue<int>(2, 1000001);
			_DataSizeOsc.Value = 1001;
			_DataSizeOscBuffered = new BufferedValue<int>(_DataSizeOsc.Value);
			
			_PrePostHistOsc = new SettingsAsValue<int>(-100000, 100000);
			_PrePostHistOsc.Value = 0;
			_PrePostHistOscBuffered = new BufferedValue<int>(_PrePostHistOsc.Value);
			
			const double freqOfMeterMeasRepeat = 100;
			_SamplingTimeLogger = new SettingsAsValue<double>(1e-5, 1);
			// Default logger period is 1/100 = 0.01 s.
			_SamplingTimeLogger.Value = 1 / freqOfMeterMeasRepeat;
			_SamplingTimeLoggerBuffered = new BufferedValue<double>(_SamplingTimeLogger.Value);
			
			var settingsOsc = GetTimeBaseSettings(EnumWorkingMode.Frame);
			settingsOsc.SamplingTime = _SamplingTimeOsc; //Периоды квантования
			settingsOsc.DataSize = _DataSizeOsc; //Размеры массивов
			settingsOsc.PrePostHist = _PrePostHistOsc; //Предыстория
			
			GetTimeBaseSettings(EnumWorkingMode.Continuous).SamplingTime = _SamplingTimeLogger; // Период измерений
			
			// Handlers only update the Public halves, so a change reaches the hardware at the next
			// ApplySettings, and CheckOscSettings reports it as pending until then.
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
		
		#region GetChannelEnable
		public bool GetChannelEnable(int ch)
		{
			return _EnabledChannels[ch].Public;
		}
        #endregion
		
		#region SetChannelEnable
		/// <summary>
		/// Skips the event when nothing changes; otherwise it raises OutputsCountChanged. The
		/// device is not touched until the next apply.
		/// </summary>
		public void SetChannelEnable(int ch, bool value)
		{
			if (_EnabledChannels[ch].Public == value)
				return;

			_EnabledChannels[ch].Public = value;
			EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.OutputsCountChanged);
		}
        #endregion
		
		#region InitChannelSettings
		protected virtual void InitChannelSettings()
		{
		}
		#endregion
		
		#region CurrentRange
		/// <summary>
		/// The base uses range 0 for every channel. This range drives the sync-level conversions,
		/// while AppliedRange chooses the calibration for sample data.
		/// </summary>
		public virtual int CurrentRange(int ch)
		{
			return 0;
		}
		#endregion
		
		protected virtual int AppliedRange(int ch)
		{
			return 0;
		}
		
		#region GetCurrentCallibrations

		/// <summary>
		/// Builds one calibration per channel, including disabled ones, so ReadData can index it by
		/// channel number.
		/// </summary>
		protected Calibration[] GetCurrentCallibrations()
		{
			Calibration[] calibrs = new Calibration[ChannelCount];

			for (int ch = 0; ch < ChannelCount; ++ch)
				calibrs[ch] = _Device.GetCalibration(ch, AppliedRange(ch));

			return calibrs;
		}
		#endregion

        #region InitSynchSettings
		        		
		/// <summary>
		/// Converts a level code to a value with the calibration of the selected sync channel; for
		/// a source index of ChannelCount or above, such as Hub, it returns 0.
		/// </summary>
		double _SynchLevel_OnGetValue(uint code)
		{
			int ch = _SynchSourceBuffered.Public;
			
			if (ch >= ChannelCount)
				return 0;
			
			return _Device.GetCalibration(ch, CurrentRange(ch)).ToValue((ushort)code);
		}

		/// <summary>
		/// Inverse conversion; for Hub it returns short.MaxValue, 32767, as the code.
		/// </summary>
		uint _SynchLevel_OnGetCode(double value)
		{
			int ch = _SynchSourceBuffered.Public;

			if (ch >= ChannelCount)
				return (uint)short.MaxValue;
			
			return _Device.GetCalibration(ch, CurrentRange(ch)).ToCode(value);
		}

		void InitSynchSettings()
		{
			// Entries 0 to 3 are the channels and Hub sits at index 4, so a list code equals a
			// channel number and Hub is the first code at or above ChannelCount.
			_SynchSources = new List<string>();

			for (int ch = 0; ch < ChannelCount; ++ch)
				_SynchSources.Add(Properties.Resources.CoreADCBase_InitSynchSettings_Ch + " "+(ch + 1));
			
			_SynchSources.Add("Hub");
			this._SynchSource = new SettingsAsListOfCodes<string>(_SynchSources);
			
			CurrentSynchSettings.Level = _SynchLevel;
			CurrentSynchSettings.Source = _SynchSource;

			// Converters are attached before the first Value assignment below.
			_SynchLevel.OnGetValue += _SynchLevel_OnGetValue;
			_SynchLevel.OnGetCode += _SynchLevel_OnGetCode;

			_SynchLevel.Value = 0;

			_SynchLevel.OnChange += delegate
			{
				_SynchLevelBuffered.Public = (ushort)_SynchLevel.Code;
				EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
			};
			
			_SynchSource.OnChange += delegate
			{
				// The list code is narrowed to a byte; with five entries it always fits.
				_SynchSourceBuffered.Public = (byte)(uint)_SynchSource.Code;
				EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
			};

			CurrentSynchSettings.OnModeAndEdgeChange += _SynchSettings_OnChange;
		}

		/// <summary>
		/// Only Edge and Mode are mirrored here; a positive edge and the Waiting mode set the two
		/// flags to true.
		/// </summary>
		private void _SynchSettings_OnChange()
		{
			_SynchByPositiveEdge.Public = CurrentSynchSettings.Edge == EnumSynchEdge.Positive;
			_SynchNormalMode.Public = CurrentSynchSettings.Mode == EnumSynchMode.Waiting;
			
			EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
		}
		#endregion
        
        #region ProcessOscData
        /// <summary>
        /// Waits in 300 ms slices under _DataLocker while _Lock is held and no stop is requested,
        /// and publishes nothing once stopping.
        /// </summary>
        private void ProcessOscData(object data, object descriptor)
        {
	        lock(_DataLocker)
	        {
		        while(_Lock > 0 && !_NeedStop)
			        Monitor.Wait(_DataLocker, 300);
		        
		        if(_NeedStop)
			        return;

		        double startTime = 0;
		        
				float[][] buffer = (float[][])data;

				if(buffer.Length != ChannelCount)
					return;

				double samplingTime = CurrentTimeBaseSettings.SamplingTime.Value;
				
				for(int ch = 0; ch < ChannelCount; ++ch)
				{
					// Empty channels are disabled; their old signal is kept and not cleared.
					if(buffer[ch].Length == 0)
						continue;
					
					// Each frame replaces the channel's signal and starts at time 0, unlike
					// ProcessMeterData, which appends.
					Outputs[ch].Signal.Clear();
					BaseSignal.AddData(Outputs[ch].Signal.Signal(), startTime, samplingTime, buffer[ch]);
				}
				
				ProcessCoreMessage(EnumCoreMessage.NewData);
			}
	        
	        // Called after the lock is released to yield to other threads.
	        Thread.Sleep(0);
        }
        #endregion
        
		/// <summary>
		/// Appends each block to the existing signals, with no frame lock, and places it in time
		/// using the descriptor.
		/// </summary>
		private void ProcessMeterData(object data, object descriptor)
		{
			IDataDescriptor dataDescriptor = (IDataDescriptor)descriptor;
			double startTime = 0;

			double samplingTime = CurrentTimeBaseSettings.SamplingTime.Value;
			
			// Descriptor time counts 1e-10 s units; GetDataInfo sets it to ticks × 100, so 5 ticks
			// give 500 units, or 5e-8 s.
			startTime = dataDescriptor.Time * 1e-10;

			float[][] buffer = (float[][])data;

			if (buffer.Length != ChannelCount)
				return;

			for (int ch = 0; ch < ChannelCount; ++ch)
			{
				if (buffer[ch].Length == 0)
					continue;

				BaseSignal.AddData(Outputs[ch].Signal.Signal(), startTime, samplingTime, buffer[ch]);
			}
            
			ProcessCoreMessage(EnumCoreMessage.AddData);
			Thread.Sleep(0);
		}
		
		public override void Start()
		{
			_Description.RunningState = EnumRunningState.WaitReady;
			
			// The Continuous mode uses the meter measurer. OneFrame and Frame modes both use the
			// oscillographic one, and OneFrame runs once while the others use -1.
			var measurer = WorkingMode == EnumWorkingMode.Continuous ? (BaseMeasurer)_MeterMeasurer : _OscMeasurer;
			
			// Converting -1 to ulong gives ulong.MaxValue as the run count.
			measurer.RunCount = (ulong)(WorkingMode == EnumWorkingMode.OneFrame ? 1 : -1);

			measurer.StartMeasuring(OnMeasAction);
		}

		public override void Stop()
		{
			if (_MeterMeasurer.IsRun) // Мы можем в принципе не знать, что конкретно запущено, но нет смысла останавливать второй раз
				_MeterMeasurer.StopMeasuring();
			
			if (_OscMeasurer.IsRun)
				_OscMeasurer.StopMeasuring();
		}

		/// <summary>
		/// While running, the accepted set omits RecaptureAfterSwitchOff, so a device found with a
		/// cleared lock during a run makes Capture throw; OnStop adds it back.
		/// </summary>
		protected override void OnStart()
		{
			_CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.CaptureSame;
			base.OnStart();
		}

		protected override void OnStop()
		{
			base.OnStop();
			_CaptureMode = EnumCaptureMode.CaptureAvailable | EnumCaptureMode.RecaptureAfterSwitchOff | EnumCaptureMode.RecaptureAfterLostConnection | EnumCaptureMode.CaptureSame;

		}

		#region ICapturedDevice

		/// <summary>
		/// Nonzero means Capture has written a lock to the device.
		/// </summary>
		public bool IsCaptured => _CaptureID != 0;

		public bool IsConnected => _Transport.CurrentTransport.Connected;

		/// <summary>
		/// Needs a successful Capture, a live connection and a held lock all at once.
		/// </summary>
		public bool IsReady => _IsReady && IsConnected && IsCaptured;

		/// <summary>
		/// Probes the device only when connected; a failed probe logs the error and drops
		/// readiness, and the state is refreshed in both cases.
		/// </summary>
		public void Refresh()
		{
			if (_Transport.CurrentTransport.Connected)
			{
				try
				{
					AMDevice.GetIDs(_Transport);
				}
				catch (Exception e)
				{
					MessageLib.OutputException(e);
					_IsReady = false;
				}
			}

			_Description.State = IsReady ? EnumSourceState.Ready : EnumSourceState.NotReady;
		}

		public EnumCaptureMode CaptureMode
		{
			get { return _CaptureMode; }

			set { _CaptureMode = value; }
		}

		public void Capture()
		{
			_IsReady = false;
			
			// On USB2, keeps a device whose serial matches the requested one; if no serial was
			// requested or none matched, it switches to the first listed device.
			if (_Transport.CurrentTransport.GetTypeProtocol() == TypeProtocol.USB2)
			{
				var funUsb2 = _Transport.GetProtocol<FtdUsb2>();
				funUsb2.DescriptionSeach = AMHelper.GetUsbDescription(_Device.DeviceType);

				var devicesInfo = funUsb2.GetListConnectedDevices();

				UsbDeviceInfo info = null;

				if (!string.IsNullOrEmpty(funUsb2.SerialNumberSearch))
				{
					foreach (var deviceInfo in devicesInfo)
					{
						if (deviceInfo.SerialNumber.Equals(funUsb2.SerialNumberSearch))
						{
							info = deviceInfo;
							break;
						}
					}
				}

				if (devicesInfo.Count > 0 && info == null)
					funUsb2.SerialNumberSearch = devicesInfo[0].SerialNumber;
			}

			_Transport.CurrentTransport.Connect();
			
			_Device.ClearProtocol();
			var ids = _Device.GetIDs();
			// Rejects any device whose type ID differs from the expected DeviceID.
			if (ids.TypeID != _Device.DeviceID)
				throw new NotSupportedException(ids.TypeID + " не подерживаются");

			var info2 = _Device.GetInfo();
			
			EnumCaptureMode incomeCapturedMode;

			// Classifies what the device's lock shows. Before capture: 0 is free, our constant is
			// CaptureSame, anything else is taken. After capture: 0 means the lock was cleared,
			// our own ID is a lost connection, anything else is taken.
			if (!IsCaptured)
			{
				if (info2.LockData == 0)
					incomeCapturedMode = EnumCaptureMode.CaptureAvailable;
				else if (info2.LockData == _CaptureID_Const)
					incomeCapturedMode = EnumCaptureMode.CaptureSame;
				else
					incomeCapturedMode = EnumCaptureMode.CaptureNotAvailable;
			}
			else
			{
				if (info2.LockData == 0)
					incomeCapturedMode = EnumCaptureMode.RecaptureAfterSwitchOff;
				else
					incomeCapturedMode = info2.LockData == _CaptureID ? EnumCaptureMode.RecaptureAfterLostConnection : EnumCaptureMode.RecaptureNotAvailable;
			}
				
				
			// The outcome must be among the allowed flags; for example, CaptureNotAvailable is
			// never in the sets used here, so a lock held by another host always throws.
			if ((_CaptureMode & incomeCapturedMode) != incomeCapturedMode)
				throw new NotSupportedException(incomeCapturedMode + " не подерживаются");

			// A recapture keeps the ID already held; a first capture uses the address-derived
			// constant.
			uint captureID = _CaptureID;

			if(!IsCaptured)
				captureID = _CaptureID_Const;

			_Device.SetLockData(captureID, false);
			info2 = _Device.GetInfo();
			_CaptureID = captureID;
			
			// Memory and calibrations are prepared only after the lock is ours, and _IsReady is
			// set last, so any failure above leaves the device not ready.
			_Device.InitDDR(true);
			_Device.ReadCalibrations();
			
			UpdateInfoInDescription(ids);

			_IsReady = true;
			
			AfterCapture();
		}

		protected virtual void AfterCapture()
		{
		}

		/// <summary>
		/// BeforeRelease gets readiness before it is cleared. The device lock is cleared only when
		/// ready, and the transport is disconnected whenever it is connected.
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
				_Transport.CurrentTransport.Disconnect();

			_CaptureID = 0;
			_Description.State = EnumSourceState.NotReady;
			EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.StateChanged);
		}

		protected virtual void BeforeRelease(bool isReady)
		{
		}
		#endregion

        #region IOscDevice
		/// <summary>
		/// Switches to frame mode: creates a frame descriptor, drops the logger one, and resets the
		/// tick sentinel so the next frame sets the time origin.
		/// </summary>
		void IOscDevice.Init()
		{
			if(!IsReady)
				throw new InvalidOperationException("Устройство не готово");
			
			_FrameDataDesc = new FrameDataDescriptor();
			_MeterDataDesc = null;

			_Device.ClearProtocol();
			_Device.Reset(false);
			_Device.SetMeasMode(false, true);

			_CurTick = ulong.MaxValue;
			_LastStartTick = ulong.MaxValue;
		}

		/// <summary>
		/// Resets the device, pushes the changed settings, then marks the descriptor time as
		/// unknown before flushing.
		/// </summary>
		void IOscDevice.ApplySettings(bool forceAll)
		{
			if(!IsReady)
				throw new InvalidOperationException("Устройство не готово");

			_Device.ClearProtocol();
            _Device.Reset(false);			
			
			ApplyOscSettings(forceAll);

			_FrameDataDesc.Time = ulong.MaxValue;

			_Device.FlushProtocol();
		}

		/// <summary>
		/// Each group is sent only when its buffered values changed or forceAll is set; the device
		/// takes exactly four enable flags.
		/// </summary>
		protected virtual void ApplyOscSettings(bool forceAll)
		{
			bool ok = _EnabledChannels.SynchronizeAll();
			
			if (ok || forceAll)
			{
				byte cc = 0;
            
				// Counts the enabled channels, e.g. channels 1 and 3 enabled give 2 words per
				// sample point.
				for (int ch = 0; ch < _EnabledChannels.Length; ++ch)
				{
					if (_EnabledChannels[ch].Protected)
						cc++;
					
					_FrameDataDesc.ActiveChannelCount = cc;
				}
                
				_Device.SetChStates(_EnabledChannels[0].Protected, _EnabledChannels[1].Protected, _EnabledChannels[2].Protected, _EnabledChannels[3].Protected, false);
			}

			// Synchronised on its own line, and PrePostHist comes first in the test below, so
			// short-circuiting skips neither call.
			bool okDataSize = _DataSizeOscBuffered.Synchronize();
            
			if (_PrePostHistOscBuffered.Synchronize() || okDataSize || forceAll)
			{
				_Device.SetSegment(_PrePostHistOscBuffered.Protected, _DataSizeOscBuffered.Protected, false);
				_FrameDataDesc.DataSize = _DataSizeOscBuffered.Protected;
			}
            
			// Buffers are resized when channels or size change; disabled channels get length 0,
			// which the readers treat as skip.
			if (ok || okDataSize || forceAll)
				for (int ch = 0; ch < ChannelCount; ++ch)
					Array.Resize(ref _DataBuffer[ch], _EnabledChannels[ch].Protected ? _DataSizeOscBuffered.Protected : 0);
            
			if (_SamplingTimeOscBuffered.Synchronize() || forceAll)
			{
				_Device.SetSamplingPeriod(_SamplingTimeOscBuffered.Protected, false);
				_FrameDataDesc.SamplingTime = _SamplingTimeOscBuffered.Protected;
			}
            
			// The non-short-circuit | makes every Synchronize run; with || a true first result
			// would leave later values pending.
			if (_SynchSourceBuffered.Synchronize() | _SynchLevelBuffered.Synchronize() | _SynchNormalMode.Synchronize() | _SynchByPositiveEdge.Synchronize() | forceAll)
			{
				uint ss = _SynchSourceBuffered.Protected;
				// A source at or above ChannelCount, such as Hub, turns on the external mode and
				// sends channel 0 as a placeholder index.
				bool measMode = ss >= ChannelCount;
				if (measMode)
					ss = 0;

				_Device.SetSynchSettings(_SynchNormalMode.Protected, _SynchByPositiveEdge.Protected, measMode, ss, 1, _SynchLevelBuffered.Protected, false);
			}
		}

		bool IOscDevice.SettingsIsChanged => CheckOscSettings();

		public Core.Devices.MeasureInFile MeasureInFile
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Reports any pending Public change; the logger sampling time is not part of this check.
		/// </summary>
		protected virtual bool CheckOscSettings()
		{
			return _SamplingTimeOscBuffered.Changed ||
			       _DataSizeOscBuffered.Changed ||
			       _PrePostHistOscBuffered.Changed ||
			       _EnabledChannels.AnyChanged ||
			       _SynchSourceBuffered.Changed ||
			       _SynchLevelBuffered.Changed ||
			       _SynchNormalMode.Changed ||
			       _SynchByPositiveEdge.Changed;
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
		}

		/// <summary>
		/// Returns the same descriptor with DataIsReady false until the device reports that frame
		/// memory is full.
		/// </summary>
		IDataDescriptor IOscDevice.GetDataInfo()
		{
			if (!IsReady)
				throw new InvalidOperationException("Устройство не готово");

			_Device.ClearProtocol();
			var r4 = _Device.GetStatus();

			_FrameDataDesc.DataIsReady = r4.MemIsEnd;

			if (!_FrameDataDesc.DataIsReady)
				return _FrameDataDesc;

			// размер буфера всегда кратен кол-ву каналов (по регламенту протокола), но все равно округляем до ближайшего кол-ва каналов
			_FrameDataDesc.Start = r4.PreReg - r4.PreReg % _FrameDataDesc.ActiveChannelCount;
            
			var r6 = _Device.GetInfo();

			// The first frame sets the origin; each later frame adds the absolute difference
			// between consecutive start ticks, e.g. from 1000 to 1500 adds 500.
			if (_CurTick == ulong.MaxValue)
			{
				_CurTick = 0;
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
		/// Reads from the start of the frame's block, because reads begin on block boundaries, then
		/// skips offset words.
		/// </summary>
		void IOscDevice.ReadData(IDataDescriptor descriptor, out object buffer)
		{
			if (!IsReady)
				throw new InvalidOperationException("Устройство не готово");

			_Device.ClearProtocol();

			FrameDataDescriptor dataDesc = (FrameDataDescriptor)descriptor;
			
			// Dividing by 256 (BlockSize) gives the block, and the low 8 bits the offset, e.g.
			// Start 1030 gives block 4, offset 6.
			uint block = dataDesc.Start >> 8;
			uint offset = dataDesc.Start & (MeterDataDescriptor.BlockSize - 1);

			_Device.PrepareForReading(block);
			int readCount = dataDesc.DataSize * dataDesc.ActiveChannelCount;
			Array.Resize(ref _FrameDataDesc.UInt16Buffer, readCount + (int)offset);
			_Device.GetData(_FrameDataDesc.UInt16Buffer);

			Calibration[] calibrs = GetCurrentCallibrations();

			int index = 0;

			// Samples are interleaved point by point across enabled channels in ascending order;
			// index advances only for enabled channels.
			for (int point = 0; point < dataDesc.DataSize; ++point)
			{
				for (int ch = 0; ch < ChannelCount; ++ch)
				{
					if (_DataBuffer[ch].Length == 0)
						continue;

					_DataBuffer[ch][point] = ParseRawData(_FrameDataDesc.UInt16Buffer[offset + index], ch, calibrs[ch]);
					index++;
				}
			}
            
			buffer = _DataBuffer;
		}

		/// <summary>
		/// Per-sample conversion hook; the base applies the channel calibration.
		/// </summary>
		protected virtual float ParseRawData(ushort value, int ch, Calibration calibr)
		{
			return calibr.ToValue(value);
		}
		#endregion
		
		#region Логгер

        #region ILogerDevice
		/// <summary>
		/// Switches to logger mode with the logger descriptor and the other measurement mode flag,
		/// and resets the tick sentinel.
		/// </summary>
		void ILogerDevice.Init()
		{
			if(!IsReady)
				throw new InvalidOperationException("Устройство не готово");

			_FrameDataDesc = null;
			_MeterDataDesc = new MeterDataDescriptor();

			_Device.ClearProtocol();
			_Device.Reset(false);
			_Device.SetMeasMode(true, true);

			_CurTick = ulong.MaxValue;
			_LastStartTick = ulong.MaxValue;
		}

		/// <summary>
		/// After the settings are pushed, the ring counters go back to zero, matching the reset
		/// device memory.
		/// </summary>
		void ILogerDevice.ApplySettings()
		{
			if(!IsReady)
				throw new InvalidOperationException("Устройство не готово");

			_Device.ClearProtocol();
			_Device.Reset(false);			

			ApplyLoggerSettings();

			_MeterDataDesc.Time = ulong.MaxValue;
			_MeterDataDesc.Init();

			_Device.FlushProtocol();
		}

		/// <summary>
		/// Unlike the oscillograph path, every setting is sent each time, whether or not it
		/// changed.
		/// </summary>
		protected virtual void ApplyLoggerSettings()
		{
			_EnabledChannels.SynchronizeAll();
			byte cc = 0;
            
			for (int ch = 0; ch < _EnabledChannels.Length; ++ch)
			{
				if (_EnabledChannels[ch].Protected)
					cc++;
					
				_MeterDataDesc.ActiveChannelCount = cc;
			}
                
			_Device.SetChStates(_EnabledChannels[0].Protected, _EnabledChannels[1].Protected, _EnabledChannels[2].Protected, _EnabledChannels[3].Protected, false);
			_SamplingTimeLoggerBuffered.Synchronize();
			_Device.SetSamplingPeriod(_SamplingTimeLoggerBuffered.Protected, false);
			_MeterDataDesc.SamplingTime = _SamplingTimeLoggerBuffered.Protected;
            
			_SynchSourceBuffered.Synchronize();
			_SynchLevelBuffered.Synchronize();
			_SynchNormalMode.Synchronize();
			_SynchByPositiveEdge.Synchronize();

			uint ss = _SynchSourceBuffered.Protected;
			bool measMode = ss >= ChannelCount;
			if (measMode)
				ss = 0;

			_Device.SetSynchSettings(_SynchNormalMode.Protected, _SynchByPositiveEdge.Protected, measMode, ss, 1, _SynchLevelBuffered.Protected, false);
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

		IDataDescriptor ILogerDevice.GetDataInfo()
		{
			if (!IsReady)
				throw new InvalidOperationException("Устройство не готово");

			_Device.ClearProtocol();
			var r4 = _Device.GetStatus();

			_MeterDataDesc.DataOverflow = r4.LoggerIsOverflow;

			// The tail block is compared with the device write pointer, which is also a block
			// index; when they differ, the blocks in between are queued.
			if (_MeterDataDesc.TailBlockCyclic != r4.WritePtr)
			{
				int dequeueSize = Math.Abs((int)(_MeterDataDesc.TailBlockCyclic - r4.WritePtr));
				// Handles wrap, e.g. tail 131070 and pointer 2 give 131068, which becomes 131072 −
				// 131068 = 4 blocks, or 1024 words.
				if (_MeterDataDesc.TailBlockCyclic > r4.WritePtr)
					dequeueSize = MeterDataDescriptor.BlockCount - dequeueSize;
				_MeterDataDesc.EnqueueBlocks((uint)dequeueSize);
			}

			_MeterDataDesc.DataIsReady = _MeterDataDesc.Count > 0;
			// Whole points per channel: 1024 words over 3 channels give 341, and the leftover word
			// stays queued for the next read.
			_MeterDataDesc.DataSize = _MeterDataDesc.Count / _MeterDataDesc.ActiveChannelCount;
			
			// The tick origin advances only for data that is ready and not overflowed.
			if (_MeterDataDesc.DataIsReady && !_MeterDataDesc.DataOverflow)
			{
				var r6 = _Device.GetInfo();

				if (_CurTick == ulong.MaxValue)
				{
					_CurTick = 0;
					_LastStartTick = r6.TickOnStart;
				}
				else
				{
					_CurTick += r6.TickOnStart > _LastStartTick ? r6.TickOnStart - _LastStartTick : _LastStartTick - r6.TickOnStart;
					_LastStartTick = r6.TickOnStart;
				}
			}
			
			// Adds the points already consumed times the period in 1e-10 s units, e.g. HeadLinear
			// 400 with 2 channels at 0.01 s gives 200 × 1e8 = 2e10, or 2 s.
			_MeterDataDesc.Time = _CurTick * 100 + _MeterDataDesc.HeadLinear / (ulong)_MeterDataDesc.ActiveChannelCount *
			                      (ulong)(1e10 * _MeterDataDesc.SamplingTime);

			return _MeterDataDesc;
		}

		/// <summary>
		/// Reads from the head block, deinterleaves into per-channel buffers sized to DataSize,
		/// then consumes exactly the words read.
		/// </summary>
		void ILogerDevice.ReadData(IDataDescriptor descriptor, out object buffer)
		{
			if (!IsReady)
				throw new InvalidOperationException("Устройство не готово");

			var desc = (MeterDataDescriptor)descriptor;
			_Device.ClearProtocol();

			uint block = desc.HeadBlockCyclic;
			uint offset = desc.HeadCyclic & (MeterDataDescriptor.BlockSize - 1);

			_Device.PrepareForReading(block);
			int readCount = desc.DataSize * desc.ActiveChannelCount;
			Array.Resize(ref _MeterDataDesc.UInt16Buffer, (int)(readCount + offset));
			_Device.GetData(_MeterDataDesc.UInt16Buffer);

			Calibration[] calibrs = GetCurrentCallibrations();

			for (int ch = 0; ch < ChannelCount; ++ch)
				Array.Resize(ref _DataBuffer[ch], _EnabledChannels[ch].Protected ? desc.DataSize : 0);

			int index = 0;

			for (int point = 0; point < desc.DataSize; ++point)
				for (int ch = 0; ch < ChannelCount; ++ch)
				{
					if (_DataBuffer[ch].Length == 0)
						continue;

					_DataBuffer[ch][point] = ParseRawData(_MeterDataDesc.UInt16Buffer[offset + index], ch, calibrs[ch]);
					index++;
				}
			
			buffer = _DataBuffer;
			_MeterDataDesc.DequeueUshorts((uint)readCount);
			// Reports the block that holds the next unread word, so a partly read block stays
			// reserved on the device.
			_Device.SetReadPtr(_MeterDataDesc.HeadBlockCyclic, true);
		}
		#endregion
		
		#endregion
		
		#region Xml

		/// <summary>
		/// The TCP endpoint is stored next to the base settings; LoadFromXml leaves the current
		/// address or port when its node is absent.
		/// </summary>
		public override void SaveToXml(XmlNode destNode)
		{
			XMLLib.AddXmlNode(destNode, "IPAddress", transportTcpIp.IPAddress);
			XMLLib.AddXmlNode(destNode, "Port", transportTcpIp.Port);
			
			base.SaveToXml(destNode);
		}

		public override void LoadFromXml(XmlNode sourceNode)
		{
			XmlNode node = XMLLib.GetXmlNode(sourceNode, "IPAddress");
			if (node != null)
				transportTcpIp.IPAddress = XMLLib.NodeToIPAddress(node);

			node = XMLLib.GetXmlNode(sourceNode, "Port");
			if (node != null)
				transportTcpIp.Port = XMLLib.NodeToUInt32(node);

			base.LoadFromXml(sourceNode);
		}
		#endregion
	}
}
