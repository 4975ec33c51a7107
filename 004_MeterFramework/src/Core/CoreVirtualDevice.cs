/*
 * Emulates a one-channel measuring device on top of VirtualDevice.VirtualDevice, which produces
 * frames for oscillographic modes and chunks for continuous logging. Start picks the
 * oscillographic or the meter measurer, and each delivers buffers through OnDataReady to
 * ProcessOscData or ProcessMeterData, which write them into the single output signal. IOscDevice
 * and ILogerDevice expose the Init, ApplySettings, Start, GetDataInfo, ReadData and Finish steps
 * for the two modes. Sampling time and data size are edited through SettingsAsValue objects and
 * staged in BufferedValue copies, and only ApplySettings pushes them to the device. Both
 * interfaces share _DataBuffer and the tick counters, and Init of one interface discards the
 * other's descriptor.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using ValreNor;
using ValreNor.Xml;
using MeterFramework.Core.Devices;
using MeterFramework.Core.Signal;
using MeterFramework.Core.VirtualDevice;

namespace MeterFramework.Core
{
    using MeterFramework.Core.Helpers;

    /// <summary>
    /// Виртуальное устройство
    ///
    /// Генератор сигнала произвольной формы с учетом вносимой погрешности
    /// </summary>
    [Guid("5CF974A2-85E9-4A07-8B18-FFAFA32BD5D0")]
    public class CoreVirtualDevice : CoreDevice, IOscDevice, ILogerDevice
    {
        /// <summary>
        /// The generator that actually produces samples; the interface methods below forward
        /// settings, start, finish and reads to it.
        /// </summary>
        private VirtualDevice.VirtualDevice _Device;

        /// <summary>
        /// Used only when WorkingMode is Continuous; its chunks arrive in ProcessMeterData.
        /// </summary>
        private MeterMeasurer _MeterMeasurer;
        /// <summary>
        /// Used for every working mode other than Continuous; its frames arrive in ProcessOscData.
        /// </summary>
        private OscillographicMeasurer _OscMeasurer;

        /// <summary>
        /// Outputs[0] and Signal(0) in the data handlers rely on there being exactly one channel.
        /// </summary>
        public const int ChannelCount = 1;

        /// <summary>
        /// User-editable sampling time; its OnChange handler copies each new value into
        /// _SamplingTimeBuffered instead of touching the device.
        /// </summary>
        private readonly SettingsAsValue<double> _SamplingTime = new SettingsAsValue<double>(1e-6, 1);
        private readonly SettingsAsValue<int> _DataSize = new SettingsAsValue<int>(1, 1000 * 1000);

        #region Буферизованные значения

        /// <summary>
        /// Staged copies: OnChange writes Public, and ApplySettings calls Synchronize and sends
        /// Protected to the device, so the device only sees an edit at the next ApplySettings.
        /// </summary>
        private BufferedValue<double> _SamplingTimeBuffered;
        private BufferedValue<int> _DataSizeBuffered;

        #endregion

        public CoreVirtualDevice(CoreScheme scheme) : base(scheme)
        {
            DefaultInit();
        }

        /// <summary>
        /// Whichever measurer is still running is stopped before the base class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_MeterMeasurer.IsRun)
                _MeterMeasurer.StopMeasuring();
            if (_OscMeasurer.IsRun)
                _OscMeasurer.StopMeasuring();

            base.Dispose(disposing);
        }

        private void DefaultInit()
        {
            // The device must exist before InitDeviceTimeBaseSettings runs, because that method
            // seeds the settings from the device's current sampling time and data size.
            _Device = new VirtualDevice.VirtualDevice();
            SetOutputsCount(ChannelCount);
            _MeterMeasurer = new MeterMeasurer(this, 200);
            _OscMeasurer = new OscillographicMeasurer(this);

            // Both handlers cast the delivered data to float[].
            _MeterMeasurer.OnDataReady += ProcessMeterData;
            _OscMeasurer.OnDataReady += ProcessOscData;

            // The running state of either measurer is reported through the same SetRunningState.
            _MeterMeasurer.OnRunningStateChanged += SetRunningState;
            _OscMeasurer.OnRunningStateChanged += SetRunningState;

            InitDeviceTimeBaseSettings();
            InitDescription();
        }

        private void InitDescription()
        {
            _Description.SetType("Виртуальное устройство", "Вирт. устр-во", EnumDeviceInterface.Emulation,
                EnumSupportedModes.Oscillographic | EnumSupportedModes.Meter);
            _Description.ChannelCount = ChannelCount;
            _Description.State = EnumSourceState.Ready;
            _Description.HardVer = "0";
            _Description.FirmVer = "1";
        }

        private void InitDeviceTimeBaseSettings()
        {
            _SamplingTime.Value = _Device.SamplingTime;
            _DataSize.Value = _Device.DataSize;

            _SamplingTimeBuffered = new BufferedValue<double>(_SamplingTime.Value);
            _DataSizeBuffered = new BufferedValue<int>(_DataSize.Value);

            // Each edit is staged in Public and announced as SettingsChanged; the device itself is
            // updated later, in ApplySettings.
            _SamplingTime.OnChange += () =>
                                      {
                                          _SamplingTimeBuffered.Public = _SamplingTime.Value;
                                          EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
                                      };
            _DataSize.OnChange += () =>
                                  {
                                      _DataSizeBuffered.Public = _DataSize.Value;
                                      EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
                                  };


            // Frame mode exposes both sampling time and data size; Continuous exposes only
            // sampling time, because ILogerDevice.ApplySettings derives the data size from it.
            var osc = GetTimeBaseSettings(EnumWorkingMode.Frame);
            osc.SamplingTime = _SamplingTime;
            osc.DataSize = _DataSize;

            var meas = GetTimeBaseSettings(EnumWorkingMode.Continuous);
            meas.SamplingTime = _SamplingTime;
        }

        #region Свойства

        public IVirtualSignalExtender GeneratedSignal
        {
            get { return _Device.GeneratedSignal; }
            set
            {
                // Null is rejected, and assigning the same instance again returns without raising
                // SettingsChanged.
                if (value == null)
                    throw new ArgumentNullException("CurrentSignalCalculator");
                if (GeneratedSignal == value)
                    return;

                _Device.GeneratedSignal = value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }

        public bool AddNoise
        {
            get { return _Device.AddNoise; }
            set
            {
                // SettingsChanged is raised only when the value actually differs.
                if (AddNoise == value)
                    return;
                _Device.AddNoise = value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }

        public double NoiseToSignal
        {
            get { return _Device.NoiseToSignal; }
            set
            {
                // Exact double comparison, so any different value raises SettingsChanged, however
                // small the difference.
                if(NoiseToSignal == value)
                    return;
                _Device.NoiseToSignal = value;
                EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }
        #endregion

        #region Операции осциллографа
        private void ProcessOscData(object data, object descriptor)
        {
            lock (_DataLocker)
            {
                // Monitor.Wait releases _DataLocker while waiting and rechecks every 300 ms, so
                // the frame waits until _Lock drops to zero or a stop is requested; after a stop
                // the frame is dropped.
                while (_Lock > 0 && !_NeedStop)
                    System.Threading.Monitor.Wait(_DataLocker, 300);

                if (_NeedStop)
                    return;

                // Every frame starts at time zero because it replaces the previous frame rather
                // than extending it.
                const double offset = 0;

                var array = (float[]) data;
                if (array.Length == 0)
                    return;

                // Clearing first leaves the output holding only the latest frame, whereas
                // ProcessMeterData appends.
                Outputs[0].Signal.Clear();
                BaseSignal.AddData(Outputs[0].Signal.Signal(0), offset, _SamplingTime.Value, array);
                ProcessCoreMessage(EnumCoreMessage.NewData);
            }
            // Sleep(0) yields the rest of the time slice once the lock has been released.
            System.Threading.Thread.Sleep(0);
        }


        /// <summary>
        /// Frame descriptor that also carries the device's DataStart position, filled in by
        /// IOscDevice.GetDataInfo.
        /// </summary>
        internal class FrameDataDescriptor : DataDescriptor
        {
            public FrameDataDescriptor() { }

            public long Start { get; set; }
        }

        /// <summary>
        /// Created by IOscDevice.Init and set to null by ILogerDevice.Init.
        /// </summary>
        private FrameDataDescriptor _FrameDataDesc;
        #endregion

        #region Операции измерителя
        private void ProcessMeterData(object data, object descriptor)
        {
            var array = (float[]) data;
            if (array.Length == 0)
                return;

            var desc = (IDataDescriptor) descriptor;
            // Time counts 1e-10 of a sampling-time unit (see ILogerDevice.GetDataInfo), so
            // multiplying gives the chunk start in SamplingTime's units; for example, Time
            // 50,000,200 gives 0.0050000200.
            var offset = desc.Time * 1E-10;

            // Appends to the existing signal without clearing, so consecutive chunks build one
            // continuous record.
            BaseSignal.AddData(Outputs[0].Signal.Signal(0), offset, desc.SamplingTime, array);
            ProcessCoreMessage(EnumCoreMessage.AddData);
            System.Threading.Thread.Sleep(0);
        }

        /// <summary>
        /// Created by ILogerDevice.Init and set to null by IOscDevice.Init.
        /// </summary>
        private DataDescriptor _MeterDataDesc;
        #endregion

        #region Основные операции

        public override void Start()
        {
            _Description.RunningState = EnumRunningState.WaitReady;
            var measurer = (BaseMeasurer) _MeterMeasurer;
            // Every mode other than Continuous, OneFrame included, goes through the oscillographic
            // measurer.
            if (WorkingMode != EnumWorkingMode.Continuous)
            {
                measurer = _OscMeasurer;
            }
            // OneFrame runs once; any other mode gets ulong.MaxValue, the unchecked cast of -1,
            // which is effectively unlimited.
            measurer.RunCount = WorkingMode == EnumWorkingMode.OneFrame ? 1 : unchecked((ulong)-1);
            measurer.StartMeasuring(OnMeasAction);
        }

        public override void Stop()
        {
            if (_MeterMeasurer.IsRun)
                _MeterMeasurer.StopMeasuring();
            if (_OscMeasurer.IsRun)
                _OscMeasurer.StopMeasuring();
        }
        #endregion

        /// <summary>
        /// Always true, so the readiness checks in the interface methods never throw here.
        /// </summary>
        public bool IsReady => true;

        void IOscDevice.Init()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            // Entering frame mode creates a fresh frame descriptor and drops the logger
            // descriptor; the MaxValue tick sentinel means no ready data has been timed yet.
            _FrameDataDesc = new FrameDataDescriptor();
            _MeterDataDesc = null;

            _CurTick = ulong.MaxValue;
            _LastStartTick = ulong.MaxValue;
        }

        void IOscDevice.ApplySettings(bool forceAll)
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            // Time stays at MaxValue until GetDataInfo computes a new value.
            _FrameDataDesc.Time = ulong.MaxValue;

            // The non-short-circuit | makes Synchronize run even when forceAll is true; the device
            // is updated when Synchronize reports a change or when forceAll asks for it.
            if (_SamplingTimeBuffered.Synchronize() | forceAll)
            {
                _Device.SamplingTime = _SamplingTimeBuffered.Protected;
                _FrameDataDesc.SamplingTime = _SamplingTimeBuffered.Protected;
            }

            if (_DataSizeBuffered.Synchronize() | forceAll)
            {
                // Only the device gets the new size; the descriptor's DataSize comes from
                // DataCount in GetDataInfo.
                _Device.DataSize = _DataSizeBuffered.Protected;
            }
        }

        bool IOscDevice.SettingsIsChanged => _SamplingTimeBuffered.Changed || _DataSizeBuffered.Changed;

        void IOscDevice.Start()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");
            _Device.Start();
        }

        void IOscDevice.Finish()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");
            _Device.Finish();
        }

        /// <summary>
        /// A running time counter and the device StartTick it was last advanced from;
        /// ulong.MaxValue in _CurTick marks that no ready data has been seen since Init.
        /// </summary>
        private ulong _CurTick;
        private ulong _LastStartTick;

        IDataDescriptor IOscDevice.GetDataInfo()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            // A frame is ready only when the device holds exactly the configured number of
            // samples; otherwise the descriptor returns with its previous Start and DataSize.
            _FrameDataDesc.DataIsReady = _Device.DataCount == _DataSizeBuffered.Protected;
            if (!_FrameDataDesc.DataIsReady)
                return _FrameDataDesc;

            _FrameDataDesc.Start = _Device.DataStart;
            _FrameDataDesc.DataSize = _Device.DataCount;

            // The first ready frame sets the time origin: _CurTick becomes 0 and the current
            // StartTick is remembered.
            if (_CurTick == ulong.MaxValue)
            {
                _CurTick = 0;
                _LastStartTick = _Device.StartTick;
            }
            else
            {
                // Later frames advance _CurTick by the StartTick difference, and an equal or
                // smaller StartTick leaves it unchanged; for example, StartTick 1000 and then 1250
                // gives _CurTick 250 and Time 25000.
                if (_Device.StartTick > _LastStartTick)
                {
                    _CurTick += _Device.StartTick - _LastStartTick;
                    _LastStartTick = _Device.StartTick;
                }
            }

            _FrameDataDesc.Time = _CurTick * 100;

            return _FrameDataDesc;
        }

        /// <summary>
        /// One buffer serves both ReadData implementations and is handed out directly; Array.Resize
        /// keeps the same array when the size is unchanged, so a caller holding it sees it
        /// overwritten by the next read.
        /// </summary>
        private float[] _DataBuffer = new float[0];
        void IOscDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");
            
            var desc = (FrameDataDescriptor)descriptor;

            Array.Resize(ref _DataBuffer, desc.DataSize);
            _Device.ReadData(_DataBuffer);

            buffer = _DataBuffer;
        }

        void ILogerDevice.Init()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            // Entering logger mode drops the frame descriptor and resets the ticks to the MaxValue
            // sentinel.
            _FrameDataDesc = null;
            _MeterDataDesc = new DataDescriptor();
            _CurTick = ulong.MaxValue;
            _LastStartTick = ulong.MaxValue;
        }

        void ILogerDevice.ApplySettings()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _MeterDataDesc.Time = ulong.MaxValue;

            // Unlike the frame path, the sampling time is pushed to the device every time, whether
            // or not Synchronize reported a change.
            _SamplingTimeBuffered.Synchronize();
            _Device.SamplingTime = _SamplingTimeBuffered.Protected;
            _MeterDataDesc.SamplingTime = _SamplingTimeBuffered.Protected;

            // Data size follows sampling time as 20 / SamplingTime, bounded between 100 and
            // 100000; for example, 1e-3 gives 20000, 1e-6 gives 20,000,000 and is cut to 100000,
            // and 1 gives 20 and is raised to 100.
            _Device.DataSize = MathLib.Bound((int)(20 / _SamplingTimeBuffered.Protected), 100,100000);
        }

        void ILogerDevice.Start()
        {
            // Unlike the other interface methods, Start and Finish here skip the IsReady check.
            _Device.Start();
        }

        void ILogerDevice.Finish()
        {
            _Device.Finish();
        }

        IDataDescriptor ILogerDevice.GetDataInfo()
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            _MeterDataDesc.DataOverflow = _Device.DataOverflow;
            // Data counts as ready once more than one sample is buffered.
            _MeterDataDesc.DataIsReady = _Device.DataCount > 1;
            _MeterDataDesc.DataSize = _Device.DataCount;
            //Данные в буфере есть, переполнения нет
            if (_MeterDataDesc.DataIsReady && !_MeterDataDesc.DataOverflow)
            {
                if (_CurTick == ulong.MaxValue)
                {
                    _CurTick = 0;
                    _LastStartTick = _Device.StartTick;
                }
                else
                {
                    if (_Device.StartTick > _LastStartTick)
                    {
                        _CurTick += _Device.StartTick - _LastStartTick;
                        _LastStartTick = _Device.StartTick;
                    }
                }
            }

            // Time is the tick count times 100 plus the first buffered sample's position,
            // DataStart * (ulong)(1e10 * SamplingTime); for example, _CurTick 2, DataStart 5 and
            // SamplingTime 1e-3 give 200 + 50,000,000 = 50,000,200.
            _MeterDataDesc.Time = _CurTick * 100 + (ulong)_Device.DataStart * (ulong)(1e10 * _MeterDataDesc.SamplingTime);

            return _MeterDataDesc;
        }

        void ILogerDevice.ReadData(IDataDescriptor descriptor, out object buffer)
        {
            if (!IsReady)
                throw new InvalidOperationException("Устройство не готово");

            var desc = (DataDescriptor)descriptor;

            // DataSize here is the DataCount that GetDataInfo recorded.
            Array.Resize(ref _DataBuffer, desc.DataSize);
            _Device.ReadData(_DataBuffer);
            buffer = _DataBuffer;
        }

        /// <summary>
        /// The generator keeps no raw data file, so the logger records nothing to disk.
        /// </summary>
        MeasureInFile ILogerDevice.MeasureInFile => null;

        #region Сохранение состояния
        public override void SaveToXml(XmlNode destNode)
        {
            base.SaveToXml(destNode);

            // Only the noise settings are stored here; GuiVirtualDevice saves the chosen signal
            // shape as a list index.
            XMLLib.AddXmlNode(destNode, "AddNoise", AddNoise);
            XMLLib.AddXmlNode(destNode, "NoiseToSignal", NoiseToSignal);
        }

        public override void LoadFromXml(XmlNode sourceNode)
        {
            base.LoadFromXml(sourceNode);
            // A missing node keeps the current value; values are set through the properties, so a
            // changed value raises SettingsChanged.
            XmlNode node = sourceNode.GetXmlNode("AddNoise");
            if (node != null)
                AddNoise = node.NodeToBool();
            node = sourceNode.GetXmlNode("NoiseToSignal");
            if (node != null)
                NoiseToSignal = node.NodeToDouble();
        }
        #endregion
    }
}
