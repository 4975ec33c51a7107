// Stand-in for the generators' COM library (GeneratorsLibrary): its factory, with a virtual generator in place of
// the boards. No board is attached here, so a search finds only the library's virtual generators: two boards, the
// first with two channels and every feature, the second with one channel and without trigger input, frequency
// counter, DAC ranges, pause and clock output. Channels keep their settings, run through their statuses in real
// time and compute their output from the waveform set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace GeneratorsLibrary.Interop
{
    public class GeneratorsFactoryClass : IGeneratorsFactory
    {
        /// <summary>HRESULT_FROM_WIN32(ERROR_NO_MORE_DEVICES): no unopened generator of the type is left.</summary>
        private const int ErrorNoMoreDevices = unchecked((int)0x800704E0);

        private static readonly Dictionary<GeneratorType, int> Boards = new Dictionary<GeneratorType, int>
        {
            { GeneratorType.VirtualGenerator, 2 },
        };

        private readonly HashSet<VirtualGenerator> _opened = new HashSet<VirtualGenerator>();

        public GeneratorsFactoryClass()
        {
        }

        /// <summary>Gives the first board of the type that is not open; a board is free again once uninitialized.</summary>
        public IGenerator CreateGenerator(GeneratorType type)
        {
            Boards.TryGetValue(type, out var count);
            for (int serial = 1; serial <= count; serial++)
            {
                if (_opened.Any(g => g.Type == type && g.Serial == serial))
                    continue;
                var generator = new VirtualGenerator(type, serial, serial == 1, g => _opened.Remove(g));
                _opened.Add(generator);
                return generator;
            }
            throw new COMException("There are no more generators of type " + type, ErrorNoMoreDevices);
        }
    }

    internal class VirtualGenerator : IGenerator
    {
        private readonly bool _full;
        private readonly Action<VirtualGenerator> _released;
        private readonly VirtualChannel[] _channels;
        private readonly VirtualSync _sync;
        private readonly VirtualTrigger _trigger = new VirtualTrigger();
        private readonly VirtualFreqCounter _counter;
        private bool _initialized;

        public VirtualGenerator(GeneratorType type, int serial, bool full, Action<VirtualGenerator> released)
        {
            Type = type;
            Serial = serial;
            _full = full;
            _released = released;
            _channels = Enumerable.Range(0, full ? 2 : 1).Select(i => new VirtualChannel(this, (uint)i, full)).ToArray();
            _sync = new VirtualSync(_channels[0]);
            _counter = new VirtualFreqCounter(_channels[0]);
        }

        public GeneratorType Type { get; }

        public int Serial { get; }

        internal IEnumerable<VirtualChannel> Channels => _channels;

        public void Initialize()
        {
            _initialized = true;
        }

        public void Uninitialize()
        {
            if (!_initialized)
                return;
            StopAll();
            _initialized = false;
            _released(this);
        }

        public uint GetChannelsCount() => (uint)_channels.Length;

        public IGeneratorChannel GetChannel(uint index) => index < _channels.Length ? _channels[index] : null;

        public IExternalSync GetExternalSync() => _full ? _sync : throw new NotSupportedException("The generator has no trigger input");

        public ITrigger GetTrigger() => _trigger;

        public IFreqCounter GetFreqCounter() => _full ? _counter : throw new NotSupportedException("The generator has no frequency counter");

        public GeneratorType GetGeneratorType() => Type;

        public string GetLocation() => "virtual board " + Serial;

        public int GetHardID() => Serial;

        public GeneratorInfo GetGeneratorInfo() => new GeneratorInfo
        {
            isTriggerOutSupport = -1,
            isTriggerInSupport = (short)(_full ? -1 : 0),
            SyncInfo = new SyncInfo { minSyncLevel = -5, maxSyncLevel = 5 },
            TriggerInfo = new TriggerInfo
            {
                minTriggerDelay = 0, maxTriggerDelay = 1,
                minTriggerPulseLength = 1e-7, maxTriggerPulseLength = 1e-3,
                minTriggerPulsePeriod = 1e-6, maxTriggerPulsePeriod = 10,
                minTriggerPulseDelta = 1e-8,
            },
        };

        public IDirectControl GetDirectControl() => new VirtualDirectControl(this);

        public void DisableClockOutput()
        {
            foreach (var channel in _channels)
                channel.SetClockOutEnable(false);
        }

        public void StartAll()
        {
            foreach (var channel in _channels.Where(c => c.Enabled))
                channel.Start();
        }

        public void StopAll()
        {
            foreach (var channel in _channels)
                channel.Stop();
        }
    }

    internal class VirtualChannel : IGeneratorChannel
    {
        /// <summary>Samples in the one period GetResultSignalF gives.</summary>
        private const int PeriodSamples = 1000;

        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        private readonly VirtualGenerator _generator;
        private readonly uint _number;
        private readonly ChannelInfo _info;
        private readonly Dictionary<DacRange, CalibrationData> _calibration = new Dictionary<DacRange, CalibrationData>();
        private readonly VirtualDigitalFilter _filter = new VirtualDigitalFilter();
        private ChannelStatus _status = ChannelStatus.StoppedStatus;
        private double _frequency = 1000, _gain = 0.1, _offset, _startDelay, _clockOutLength = 1e-6;
        private DacRange _range;
        private LowPassFilter _lowPassFilter = LowPassFilter.Disable;
        private StartSource _startSource = StartSource.InternalStart;
        private SignalSlope _slope = SignalSlope.RisingSlope;
        private uint _periods;
        private ChannelMode _mode = ChannelMode.Generator;
        private ChannelDDSMode _ddsMode = ChannelDDSMode.Normal;
        private IWaveform _waveform = new SinusForm();
        private bool _clockOutEnabled;
        /// <summary>Clock time at which a delayed start begins, and seconds run before the current run began.</summary>
        private double _delayEnd, _runStart, _runBefore;
        /// <summary>Set while GetStatus asks the other channels.</summary>
        private bool _asking;

        public VirtualChannel(VirtualGenerator generator, uint number, bool full)
        {
            const short yes = -1;
            _generator = generator;
            _number = number;
            var ranges = (full ? new[] { DacRange.Vdac2, DacRange.Vdac3, DacRange.Vdac10 } : new[] { DacRange.Vdac10 })
                .Select(r => { var v = r == DacRange.Vdac2 ? 2 : r == DacRange.Vdac3 ? 3 : 10; return new RangeParams { Range = r, MaxAmplitude = v, MinAmplitude = -v, MaxOffset = v, MinOffset = -v }; })
                .ToArray();
            _range = ranges.Last().Range;
            foreach (var range in ranges)
                _calibration[range.Range] = new CalibrationData { minV = range.MinAmplitude, maxV = range.MaxAmplitude };
            short fullOnly = full ? yes : (short)0;
            _info = new ChannelInfo
            {
                changeTools = new SupportingChangeTools
                {
                    isAmplitudeSupport = yes, isFrequencySupport = yes, isFilterSupport = yes, isOffsetSupport = yes,
                    isTypeSignalSypport = yes, isPauseSupport = fullOnly, isStatusSupport = yes, isColibrateSupport = yes,
                    isDelayChannelSupport = yes, isNumberPeriodSupport = yes, isOnePeriodSupport = yes,
                    isSourceStartSupport = yes, isPhaseSupport = yes, isClockOutputSupport = fullOnly,
                    isClockOutputLengthSupport = fullOnly, isDacOutRangeSupport = fullOnly,
                },
                maxGain = 1, minGain = 0,
                minFrequency = 0.001, maxFrequency = 25e6,
                minClockOutputLength = 1e-8, maxClockOutputLength = 1e-3,
                maxStartDelay = 10, maxPeriodNumber = 65535,
                SupportedStartSource = new[] { StartSource.InternalStart, StartSource.ExternalStart, StartSource.AnotherChanStart, StartSource.TriggerStart },
                SupportedWaveform = new[] { WaveformType.Sinus, WaveformType.Meander, WaveformType.Trapezium, WaveformType.Noise, WaveformType.Exponent, WaveformType.Formula, WaveformType.UserDefined },
                RangeConfig = ranges,
            };
        }

        internal bool Enabled { get; private set; }

        private static double Now => Clock.Elapsed.TotalSeconds;

        public ChannelInfo GetChannelInfo() => _info;
        public uint GetChannelNumber() => _number;

        public void SetEnabled(bool enabled)
        {
            if (!enabled)
                Stop();
            Enabled = enabled;
        }

        /// <summary>
        /// A delayed start begins when its delay is over, a waiting one when another channel of the board starts
        /// (start from another channel; the other sources come from outside and never come here), and a run of
        /// N periods stops after N/f seconds. Two channels that start from each other ask each other: the channel
        /// already asking answers with its stored status, so both keep waiting.
        /// </summary>
        public ChannelStatus GetStatus()
        {
            if (_asking)
                return _status;
            _asking = true;
            try
            {
                if (_status == ChannelStatus.WaitStatus && _startSource == StartSource.AnotherChanStart &&
                    _generator.Channels.Any(c => c != this && c.GetStatus() == ChannelStatus.StartedStatus))
                    Begin();
            }
            finally
            {
                _asking = false;
            }
            if (_status == ChannelStatus.DelayedStatus && Now >= _delayEnd)
            {
                _status = ChannelStatus.StartedStatus;
                _runStart = _delayEnd;
            }
            if (_status == ChannelStatus.StartedStatus && _periods > 0 && RunSeconds >= _periods / _frequency)
                _status = ChannelStatus.StoppedStatus;
            return _status;
        }

        private double RunSeconds => _runBefore + (_status == ChannelStatus.StartedStatus ? Now - _runStart : 0);

        public double GetFrequency() => _frequency;
        public void SetFrequency(double frequency) => _frequency = frequency;
        public double GetGain() => _gain;
        public void SetGain(double gain) => _gain = gain;
        public double GetOffset() => _offset;
        public void SetOffset(double offset) => _offset = offset;
        public DacRange GetDacRange() => _range;

        public void SetDacRange(DacRange range)
        {
            if (!_calibration.ContainsKey(range))
                throw new COMException("The channel has no DAC range " + range, unchecked((int)0x80070057));
            _range = range;
        }

        public double GetStartDelay() => _startDelay;
        public void SetStartDelay(double delay) => _startDelay = delay;
        public LowPassFilter GetLowPassFilter() => _lowPassFilter;
        public void SetLowPassFilter(LowPassFilter filter) => _lowPassFilter = filter;

        public void GetStartSource(ref StartSource source, ref SignalSlope slope)
        {
            source = _startSource;
            slope = _slope;
        }

        public void SetStartSource(StartSource source, SignalSlope slope)
        {
            _startSource = source;
            _slope = slope;
        }

        public uint GetNumberOfPeriods() => _periods;
        public void SetNumberOfPeriods(uint periods) => _periods = periods;
        public ChannelConfig GetConfig() => new ChannelConfig();
        public ChannelMode GetMode() => _mode;
        public void SetMode(ChannelMode mode) => _mode = mode;
        public ChannelDDSMode GetDDSchMode() => _ddsMode;
        public void SetDDSchMode(ChannelDDSMode mode) => _ddsMode = mode;

        /// <summary>Sweep and FM act on the DDS output of the board; the virtual channel takes them as given.</summary>
        public void SetSweepParameters(SweepMode mode, double start, double stop, double step, double interval)
        {
        }

        public void ApplySwParam()
        {
        }

        public void SetModulationParam(double fmDeviation)
        {
        }

        public void SetSignal(IWaveform waveform) => _waveform = waveform.Copy();

        /// <summary>The waveform scaled to the amplitude (peak to peak, gain times the range span) around the offset.</summary>
        public float[] GetResultSignalF(bool clip)
        {
            var range = _info.RangeConfig.First(r => r.Range == _range);
            var calibration = _calibration[_range];
            var half = _gain * (range.MaxAmplitude - range.MinAmplitude) / 2;
            return ((Waveform)_waveform).Period(PeriodSamples).Select(s =>
            {
                var v = _offset + half * s;
                if (clip)
                    v = Math.Min(Math.Max(v, calibration.minV), calibration.maxV);
                return (float)v;
            }).ToArray();
        }

        /// <summary>Resumes a paused run; otherwise starts now, after the delay, or waits for its start source.</summary>
        public void Start()
        {
            if (GetStatus() == ChannelStatus.PausedStatus)
            {
                _status = ChannelStatus.StartedStatus;
                _runStart = Now;
                return;
            }
            _runBefore = 0;
            if (_startSource == StartSource.InternalStart)
                Begin();
            else
                _status = ChannelStatus.WaitStatus;
        }

        private void Begin()
        {
            _runBefore = 0;
            if (_startDelay > 0)
            {
                _status = ChannelStatus.DelayedStatus;
                _delayEnd = Now + _startDelay;
            }
            else
            {
                _status = ChannelStatus.StartedStatus;
                _runStart = Now;
            }
        }

        public void Stop()
        {
            _status = ChannelStatus.StoppedStatus;
            _runBefore = 0;
        }

        public void Pause()
        {
            if (!Convert.ToBoolean(_info.changeTools.isPauseSupport))
                throw new NotSupportedException("The channel cannot pause");
            if (GetStatus() != ChannelStatus.StartedStatus)
                return;
            _runBefore = RunSeconds;
            _status = ChannelStatus.PausedStatus;
        }

        public IDigitalFilter GetDigitalFilter() => _filter;
        public bool GetClockOutEnable() => _clockOutEnabled;
        public void SetClockOutEnable(bool enable) => _clockOutEnabled = enable;
        public double GetClockOutLength() => _clockOutLength;
        public void SetClokOutLength(double length) => _clockOutLength = length;
        public CalibrationData GetCalibrationData() => _calibration[_range];

        /// <summary>The reference levels measured at the output become the limits of the current range.</summary>
        public void Calibrate(double min, double max)
        {
            _calibration[_range] = new CalibrationData { minV = min, maxV = max };
        }

        public void ResetCalibration()
        {
            var range = _info.RangeConfig.First(r => r.Range == _range);
            _calibration[_range] = new CalibrationData { minV = range.MinAmplitude, maxV = range.MaxAmplitude };
        }

        /// <summary>The output now: the offset while not running, else the result signal at the phase reached.</summary>
        internal double Voltage()
        {
            if (GetStatus() != ChannelStatus.StartedStatus)
                return _offset;
            var signal = GetResultSignalF(true);
            var phase = RunSeconds * _frequency;
            return signal[(int)((phase - Math.Floor(phase)) * signal.Length) % signal.Length];
        }
    }

    /// <summary>The board's trigger input, looped back to its first channel's output.</summary>
    internal class VirtualSync : IExternalSync
    {
        private readonly VirtualChannel _input;
        private ExtSyncConfig _config = new ExtSyncConfig { mode = SyncMode.DC, level = 0 };

        public VirtualSync(VirtualChannel input)
        {
            _input = input;
        }

        public double GetSyncLevel() => _config.level;
        public void SetSyncLevel(double level) => _config.level = level;
        public SyncMode GetSyncMode() => _config.mode;
        public void SetSyncMode(SyncMode mode) => _config.mode = mode;
        public ExtSyncConfig GetConfig() => _config;
        public void SetConfig(ExtSyncConfig config) => _config = config;

        /// <summary>The middle of the input signal (in AC modes the input has no DC part, so 0).</summary>
        public double FindSyncLevel()
        {
            if (_config.mode == SyncMode.AC || _config.mode == SyncMode.AC_LOPASS)
                return 0;
            var signal = _input.GetResultSignalF(true);
            return (signal.Max() + signal.Min()) / 2;
        }
    }

    internal class VirtualTrigger : ITrigger
    {
        private bool _enabled;
        private TriggerConfig _config = new TriggerConfig
        {
            polarity = LogicLevel.LogicLevel_Cmos, source = TriggerSource.InternalTriggerSource, channel = 0,
            slope = SignalSlope.RisingSlope, delay = 0, length = 1e-6, period = 1e-3,
        };

        public bool GetEnabled() => _enabled;
        public void SetEnabled(bool enabled) => _enabled = enabled;
        public TriggerConfig GetConfig() => _config;
        public void SetConfig(TriggerConfig config) => _config = config;
    }

    /// <summary>The board's counter input, looped back to its first channel's output.</summary>
    internal class VirtualFreqCounter : IFreqCounter
    {
        private readonly VirtualChannel _input;
        private bool _running;

        public VirtualFreqCounter(VirtualChannel input)
        {
            _input = input;
        }

        public bool IsRunning() => _running;

        /// <summary>The period of the input while it runs, else 0 (no pulses counted).</summary>
        public void GetMeasuredPulsePeriod(out double period, out double error, out double rms)
        {
            period = _running && _input.GetStatus() == ChannelStatus.StartedStatus ? 1 / _input.GetFrequency() : 0;
            error = period * 1e-6;
            rms = error;
        }

        public void Start() => _running = true;
        public void Stop() => _running = false;
    }

    internal class VirtualDirectControl : IDirectControl
    {
        private readonly VirtualGenerator _generator;

        public VirtualDirectControl(VirtualGenerator generator)
        {
            _generator = generator;
        }

        public double GetVoltage(uint channel) => ((VirtualChannel)_generator.GetChannel(channel)).Voltage();
    }

    internal class VirtualDigitalFilter : IDigitalFilter
    {
        public DigitalFilterType TypeFilter { get; set; } = DigitalFilterType.NoneSpecialFilter;
        public uint OrderFilter { get; set; } = 5;
    }
}
