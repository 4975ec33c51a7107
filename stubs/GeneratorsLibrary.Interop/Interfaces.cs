// Stand-in for the generators' COM library (GeneratorsLibrary): the interfaces of its interop assembly, with the
// members 013 calls. COM errors of the library surface as COMException; features a device lacks as
// NotSupportedException.
using System;

namespace GeneratorsLibrary.Interop
{
    public interface IGeneratorsFactory
    {
        /// <summary>Opens the next generator of the type not yet opened; COMException 0x800704E0 when none is left.</summary>
        IGenerator CreateGenerator(GeneratorType type);
    }

    public interface IGenerator
    {
        void Initialize();
        void Uninitialize();
        uint GetChannelsCount();
        IGeneratorChannel GetChannel(uint index);
        IExternalSync GetExternalSync();
        ITrigger GetTrigger();
        IFreqCounter GetFreqCounter();
        GeneratorType GetGeneratorType();
        string GetLocation();
        int GetHardID();
        GeneratorInfo GetGeneratorInfo();
        IDirectControl GetDirectControl();
        void DisableClockOutput();
        void StartAll();
        void StopAll();
    }

    public interface IGeneratorChannel
    {
        ChannelInfo GetChannelInfo();
        uint GetChannelNumber();
        void SetEnabled(bool enabled);
        ChannelStatus GetStatus();
        double GetFrequency();
        void SetFrequency(double frequency);
        /// <summary>Amplitude as a fraction (0..1) of the span of the DAC range.</summary>
        double GetGain();
        void SetGain(double gain);
        double GetOffset();
        void SetOffset(double offset);
        DacRange GetDacRange();
        void SetDacRange(DacRange range);
        double GetStartDelay();
        void SetStartDelay(double delay);
        LowPassFilter GetLowPassFilter();
        void SetLowPassFilter(LowPassFilter filter);
        void GetStartSource(ref StartSource source, ref SignalSlope slope);
        void SetStartSource(StartSource source, SignalSlope slope);
        /// <summary>0 means continuous output.</summary>
        uint GetNumberOfPeriods();
        void SetNumberOfPeriods(uint periods);
        ChannelConfig GetConfig();
        ChannelMode GetMode();
        void SetMode(ChannelMode mode);
        ChannelDDSMode GetDDSchMode();
        void SetDDSchMode(ChannelDDSMode mode);
        void SetSweepParameters(SweepMode mode, double start, double stop, double step, double interval);
        void ApplySwParam();
        void SetModulationParam(double fmDeviation);
        void SetSignal(IWaveform waveform);
        /// <summary>One period of the output in volts; clip limits it to the channel's calibrated range.</summary>
        float[] GetResultSignalF(bool clip);
        void Start();
        void Stop();
        void Pause();
        IDigitalFilter GetDigitalFilter();
        bool GetClockOutEnable();
        void SetClockOutEnable(bool enable);
        double GetClockOutLength();
        void SetClokOutLength(double length);
        CalibrationData GetCalibrationData();
        void Calibrate(double min, double max);
        void ResetCalibration();
    }

    public interface IExternalSync
    {
        double GetSyncLevel();
        void SetSyncLevel(double level);
        SyncMode GetSyncMode();
        void SetSyncMode(SyncMode mode);
        ExtSyncConfig GetConfig();
        void SetConfig(ExtSyncConfig config);
        double FindSyncLevel();
    }

    public interface ITrigger
    {
        bool GetEnabled();
        void SetEnabled(bool enabled);
        TriggerConfig GetConfig();
        void SetConfig(TriggerConfig config);
    }

    public interface IFreqCounter
    {
        bool IsRunning();
        void GetMeasuredPulsePeriod(out double period, out double error, out double rms);
        void Start();
        void Stop();
    }

    public interface IDirectControl
    {
        double GetVoltage(uint channel);
    }

    public interface IDigitalFilter
    {
        DigitalFilterType TypeFilter { get; set; }
        uint OrderFilter { get; set; }
    }

    public interface IWaveform
    {
        /// <summary>The kind of waveform (the type library's name for it hides object.GetType).</summary>
        WaveformType GetType();
        IWaveform Copy();
    }

    public interface ISinusForm : IWaveform
    {
        /// <summary>Start phase in degrees.</summary>
        double GetPhase();
        void SetPhase(double phase);
    }

    public interface IMeandrForm : IWaveform
    {
        double GetPhase();
        void SetPhase(double phase);
        /// <summary>Share of the period at the high level, 0..1.</summary>
        double GetDuty();
        void SetDuty(double duty);
    }

    public interface INoiseForm : IWaveform
    {
    }

    public interface IExponentForm : IWaveform
    {
        double GetPhase();
        void SetPhase(double phase);
        /// <summary>Time multiplier: the exponent falls as exp(-time·u) over the period u = 0..1.</summary>
        double GetTime();
        void SetTime(double time);
        bool GetInverted();
        void SetInverted(bool inverted);
    }

    public interface IFormulaForm : IWaveform
    {
        string GetFormula();
        void SetFormula(string formula);
        /// <summary>Evaluates the formula at x (0..1); error is "no errors" or a Lua error line.</summary>
        void Evalute(double x, ref string error);
    }

    public interface ITrapezForm : IWaveform
    {
        bool GetInverted();
        void SetInverted(bool inverted);
        double GetPhase();
        void SetPhase(double phase);
        TrapezParams GetTrapezParams();
        void SetTrapezParams(TrapezParams trapez);
    }

    public interface IArrayForm : IWaveform
    {
        InterpolateType GetInterpolate();
        void SetInterpolate(InterpolateType interpolate);
        /// <summary>Points of one period: x in any units (its span is the period), y in any units.</summary>
        void SetPoint(double[] x, double[] y);
    }
}
