/*
 * Exposes an RF generator reached over TCP/IP as a five-output core device whose outputs carry
 * requested, forward, reflected and load power plus temperature. Construction builds the
 * transport, the device wrapper, a capturer and two measurers, routes their data and running-state
 * events back into this object, and then starts the capturer. Start uses the meter measurer in
 * Continuous mode and the oscillographic measurer in every other mode. Each measurer's data
 * callback unpacks an array of device states into samples on all five outputs. Time-base settings
 * push their changes straight to the device, while Capture, Release and Refresh drive the
 * connection and the reported ready state.
 */
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Helpers;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MeterFramework.SellaLio
{
	/// <summary>
	/// SellaLio.dll: MeterFramework.SellaLio.CoreRFGenerator
	/// </summary>
	[Guid("7A5BA92B-5796-44B7-A2A2-9E59FD7FE05E")]
	public class CoreRFGenerator : CoreDevice, ICapturedDevice
	{
		/// <summary>
		/// Shared by the network settings and the device wrapper; its Connected flag is what
		/// IsConnected, IsCaptured and IsReady all read.
		/// </summary>
		private TCPIPTransport _Transport;
		protected RFGenerator									_Device;
		protected DeviceCapturer								_DeviceCapturer;
		protected MeterMeasurer									_MeterMeasurer;
		protected OscillographicMeasurer						_OscMeasurer;
		#region public constants
		/// <summary>
		/// The output units and both data handlers index Outputs 0 through 4, so this count must
		/// stay at least 5.
		/// </summary>
		public const int ChannelCount = 5;
		#endregion
		#region private fields
		private SettingsAsValue<double>							_SamplingTimeOsc;

		private SettingsAsValue<Int32>							_DataSizeOsc;

		private SettingsAsValue<double>							_SamplingTimeLogger;

		/// <summary>
		/// Volatile, so a write from one thread is seen by reads on another; OnStart and OnStop
		/// both reset it to CaptureOrRecaptureAll.
		/// </summary>
		private volatile EnumCaptureMode						_CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
		#endregion
		//конструктор
		public CoreRFGenerator(CoreScheme scheme) : base(scheme)
		{
			this.DefaultInit();
		}

		/// <summary>
		/// Stops whichever measurers are still running and finishes the capturer before base
		/// disposal, so measuring ends before the base tears the device down.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(_MeterMeasurer.IsRun)
			{
				_MeterMeasurer.StopMeasuring();
			}

			if(_OscMeasurer.IsRun)
			{
				_OscMeasurer.StopMeasuring();
			}

			_DeviceCapturer.Finish();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Order matters here: the transport must exist before the network settings and RFGenerator
		/// that take it, and SetOutputsCount must create the outputs before InitOutputsUnits
		/// indexes them. InitTimeBaseSettings also writes to _Device, so it must run after the
		/// device is created.
		/// </summary>
		private void DefaultInit()
		{
			_Transport = new TCPIPTransport();
			_Transport.IPAddress = DeviceAddress.Get("10.128.11.3");
			_Transport.Port = 5000;
			_Transport.Timeout = 600;

			this.NetworkSettings = new TCPIPCoreNetworkSettings(_Transport, this);

			this.SetOutputsCount(ChannelCount);

			_Device = new RFGenerator(_Transport);
			
			_DeviceCapturer   = new DeviceCapturer(this);
			_MeterMeasurer    = new MeterMeasurer(_Device, 200);  // 200 - таймаут между запросом показаний
			_OscMeasurer      = new OscillographicMeasurer(_Device);
			
			// Both measurers feed the same SetRunningState, so whichever measurer Start launched
			// drives the running state.
			_MeterMeasurer.OnDataReady += this.ProcessMeterData;
			_OscMeasurer.OnDataReady   += this.ProcessOscData;
			
			_MeterMeasurer.OnRunningStateChanged += this.SetRunningState;
			_OscMeasurer.OnRunningStateChanged += this.SetRunningState;
			
			this.InitDescription();
			this.InitOutputsUnits();
			this.InitTimeBaseSettings();
			_DeviceCapturer.Run();
		}
		
		private void InitDescription()
		{
			// The supported modes and channel count are set here; the state stays NotReady until
			// Refresh sees a completed Capture.
			_Description.SetType("Генератор ВЧ", "Генератор ВЧ", EnumDeviceInterface.USB, EnumSupportedModes.All);
			_Description.ChannelCount = ChannelCount;
			_Description.State = EnumSourceState.NotReady;
			_Description.HardVer = "0";
		}

		public TCPIPCoreNetworkSettings NetworkSettings
		{
			get;
			private set;
		}

		private void InitTimeBaseSettings()
		{
			_SamplingTimeOsc = new SettingsAsValue<double>(0.5d, 10);
			_SamplingTimeOsc.Value = 0.5;

			_Device.SamplingTime = _SamplingTimeOsc.Value;

			_DataSizeOsc     = new SettingsAsValue<int>(2, 10);
			_DataSizeOsc.Value = 10;
			_Device.DataSize = _DataSizeOsc.Value;

			_SamplingTimeLogger = new SettingsAsValue<double>(0.5d, 10);
			_SamplingTimeLogger.Value = 0.5;
			// This writes the same device property as the oscilloscope setting above, so the last
			// value assigned wins; both start at 0.5, so the device gets 0.5 either way.
			_Device.SamplingTime = _SamplingTimeLogger.Value;

			// The oscilloscope settings are registered under the Frame mode entry.
			CoreTimeBaseSettings oscSet    = this.GetTimeBaseSettings(EnumWorkingMode.Frame);
			oscSet.SamplingTime            = _SamplingTimeOsc;
			oscSet.DataSize                = _DataSizeOsc;

			CoreTimeBaseSettings logSet    = this.GetTimeBaseSettings(EnumWorkingMode.Continuous);
			logSet.SamplingTime            = _SamplingTimeLogger;

			// Each handler copies the new value to the device at once and raises SettingsChanged,
			// which the GUI units subscribe to through OnCoreUnitChanged.
			_SamplingTimeOsc.OnChange += () =>
			{
				_Device.SamplingTime = _SamplingTimeOsc.Value;
				this.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
			};

			_DataSizeOsc.OnChange += () =>
			{
				_Device.DataSize = _DataSizeOsc.Value;
				this.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
			};

			_SamplingTimeLogger.OnChange += () =>
			{
				_Device.SamplingTime = _SamplingTimeLogger.Value;
				this.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
			};
		}

		/// <summary>
		/// Outputs 0 to 3 carry the four power readings in watts over 0 to 600, and output 4
		/// carries temperature in degrees over 0 to 120, in the same order in which the data
		/// handlers fill them.
		/// </summary>
		private void InitOutputsUnits()
		{
			Outputs[4].DefUnits = "°";
			Outputs[4].SetMinMax(0.0d, 120.0d);

			Outputs[0].DefUnits = "Вт";
			Outputs[0].SetMinMax(0.0d, 600.0d);

			Outputs[1].DefUnits = "Вт";
			Outputs[1].SetMinMax(0.0d, 600.0d);

			Outputs[2].DefUnits = "Вт";
			Outputs[2].SetMinMax(0.0d, 600.0d);

			Outputs[3].DefUnits = "Вт";
			Outputs[3].SetMinMax(0.0d, 600.0d);
		}

		/// <summary>
		/// Runs under _DataLocker and returns without adding data if _NeedStop is set while it
		/// waits for _Lock to drop to zero. Each state in the array becomes one sample on every
		/// output at time ch times SamplingTime: with SamplingTime 0.5 and three states, samples
		/// land at 0, 0.5 and 1.0. NewData is posted, not AddData.
		/// </summary>
		private void ProcessOscData(object data, object descriptor)
		{
			lock(_DataLocker)
			{
				while(_Lock > 0 && !_NeedStop)
				{
					// Monitor.Wait releases _DataLocker while waiting, and the 300 ms timeout
					// makes the loop re-check _NeedStop even if nothing pulses the lock.
					Monitor.Wait(_DataLocker, 300);
				}

				if(_NeedStop) return;

				double deltaTime = this.CurrentTimeBaseSettings.SamplingTime.Value;
				double time      = 0.0d;

				RFGenerator.DeviceState[] res = (RFGenerator.DeviceState[])data;

				for(int ch = 0; ch < res.Length; ch++)
				{
					this.Outputs[0].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].RequestedPower));
					this.Outputs[1].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].ForwardPower));
					this.Outputs[2].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].ReflectedPower));
					this.Outputs[3].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].LoadPower));
					this.Outputs[4].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].Temperature));
				}

				ProcessCoreMessage(EnumCoreMessage.NewData);
			}
			Thread.Sleep(0);
		}

		/// <summary>
		/// The start time is the descriptor's Time multiplied by 1e-10, and each later state adds
		/// one SamplingTime. For example, Time 20000000000 gives 2.0, and with SamplingTime 0.5 two
		/// states land at 2.0 and 2.5. This path takes no lock and posts AddData.
		/// </summary>
		private void ProcessMeterData(object data, object descriptor)
		{
			IDataDescriptor descr = (IDataDescriptor)descriptor;

			double time      = 0.0d;
			double deltaTime = this.CurrentTimeBaseSettings.SamplingTime.Value;

			time = descr.Time*1e-10;

			RFGenerator.DeviceState[] res = (RFGenerator.DeviceState[])data;

			for(int ch = 0; ch < res.Length; ch++)
			{
				this.Outputs[0].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].RequestedPower));
				this.Outputs[1].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].ForwardPower));
				this.Outputs[2].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].ReflectedPower));
				this.Outputs[3].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].LoadPower));
				this.Outputs[4].Signal.Signal(0).AddSamples(new Altalia.Signals.DataSample(time + ch * deltaTime, res[ch].Temperature));
			}

			ProcessCoreMessage(EnumCoreMessage.AddData);
			Thread.Sleep(0);
		}

		/// <summary>
		/// Sets WaitReady before launching the measurer and hands it OnMeasAction as its callback.
		/// </summary>
		public override void Start()
		{
			_Description.RunningState = Core.Helpers.EnumRunningState.WaitReady;

			BaseMeasurer deviceMeasurer = _MeterMeasurer;

			if(this.WorkingMode != EnumWorkingMode.Continuous)
			{
				deviceMeasurer = _OscMeasurer;
			}

			// Only OneFrame mode takes a single frame. Any other mode, including Frame,
			// repeats up to UInt64.MaxValue runs, which is effectively until stopped.
			deviceMeasurer.RunCount = (this.WorkingMode == EnumWorkingMode.OneFrame) ? 1UL : UInt64.MaxValue;

			deviceMeasurer.StartMeasuring(this.OnMeasAction);
		}

		/// <summary>
		/// Checks both measurers rather than the working mode, so the one that is running is
		/// stopped even if the mode changed after Start.
		/// </summary>
		public override void Stop()
		{
			if(_MeterMeasurer.IsRun)
			{
				_MeterMeasurer.StopMeasuring();
			}

			if(_OscMeasurer.IsRun)
			{
				_OscMeasurer.StopMeasuring();
			}
		}

		protected override void OnStart()
		{
			// The capture mode is reset before the base start here, and after the base stop in
			// OnStop.
			_CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
			base.OnStart();
		}

		protected override void OnStop()
		{
			base.OnStop();
			_CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
		}

		#region private fields
		private bool _IsReady;
		#endregion
		public bool IsCaptured { get { return IsConnected; } }
		public bool IsConnected { get { return _Transport.Connected; } }
		/// <summary>
		/// True only after Capture's Connect returned without throwing and the transport still
		/// reports a connection; IsCaptured is the same connection check.
		/// </summary>
		public bool IsReady { get { return _IsReady && this.IsConnected && this.IsCaptured; } }
		public void Refresh()
		{
			// Maps IsReady onto the description state that is shown for the device.
			_Description.State = IsReady ? EnumSourceState.Ready : EnumSourceState.NotReady;
		}
		public EnumCaptureMode CaptureMode
		{
			get { return _CaptureMode; }
			set { _CaptureMode = value; }
		}
		public void Capture()
		{
			// Cleared first, so if Connect throws, _IsReady stays false and IsReady reports not
			// ready.
			_IsReady = false;
			_Transport.Connect();
			_IsReady = true;
		}
		/// <summary>
		/// Disconnects only when a connection exists, but always marks the description NotReady.
		/// </summary>
		public void Release()
		{
			if(this.IsConnected)
			{
				_Transport.Disconnect();
			}

			_Description.State = EnumSourceState.NotReady;
		}
	}
}
