// Stand-in for the generators' COM library (GeneratorsLibrary): the enums and structs of its interop assembly that
// 013's Interop.cs does not hold, with the members 013 uses.
using System;
using System.Runtime.InteropServices;

namespace GeneratorsLibrary.Interop
{
    /// <summary>Kinds of generator the factory is asked for, one search stage each.</summary>
    public enum GeneratorType
    {
        B330Generator = 0,
        B331Generator = 1,
        B333Generator = 2,
        B450Generator = 3,
        GeneratorType_AWGDC = 4,
        VirtualGenerator = 5,
    }

    public enum ChannelStatus
    {
        StoppedStatus = 0,
        StartedStatus = 1,
        PausedStatus = 2,
        WaitStatus = 3,
        DelayedStatus = 4,
    }

    public enum ChannelMode
    {
        Generator = 0,
        Pulse = 1,
        Arbitrare = 2,
    }

    public enum ChannelDDSMode
    {
        Normal = 0,
        Sweep = 1,
        FM = 2,
        DDSAlwaysOn = 3,
    }

    public enum DacRange
    {
        Auto = 0,
        Vdac2 = 1,
        Vdac3 = 2,
        Vdac10 = 3,
    }

    public enum LowPassFilter
    {
        Disable = 0,
        Enable = 1,
    }

    public enum SweepMode
    {
        Auto = 0,
        Manual = 1,
    }

    public enum LogicLevel
    {
        LogicLevel_Cmos = 0,
        LogicLevel_Ttl = 1,
    }

    public enum DigitalFilterType
    {
        NoneSpecialFilter = 0,
        DigitalFilter_SinX_x = 1,
        LpfChebyshev = 2,
    }

    public enum InterpolateType
    {
        InterpolateType_Undefined = 0,
        InterpolateType_LeftPoint = 1,
        InterpolateType_RightPoint = 2,
        InterpolateType_Linear = 3,
        InterpolateType_Closest = 4,
        InterpolateType_Cubic = 5,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct GeneratorInfo
    {
        /// VARIANT_BOOL->short
        public short isTriggerOutSupport;

        /// VARIANT_BOOL->short
        public short isTriggerInSupport;

        public SyncInfo SyncInfo;

        public TriggerInfo TriggerInfo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ChannelInfo
    {
        public SupportingChangeTools changeTools;
        public double maxGain;
        public double minGain;
        public double minFrequency;
        public double maxFrequency;
        public double minClockOutputLength;
        public double maxClockOutputLength;
        public double maxStartDelay;
        public double maxPeriodNumber;
        public StartSource[] SupportedStartSource;
        public WaveformType[] SupportedWaveform;
        public RangeParams[] RangeConfig;
    }

    /// <summary>Output limits of the current DAC range after calibration, in volts.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CalibrationData
    {
        public double minV;
        public double maxV;
    }

    /// <summary>Opaque channel configuration block.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ChannelConfig
    {
    }

    /// <summary>Configuration of the external sync input, as the program stores and restores it whole.</summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ExtSyncConfig
    {
        public SyncMode mode;
        public double level;
    }

    /// <summary>Rise, top length and fall of a trapezium as fractions of the period.</summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct TrapezParams
    {
        public double raise;
        public double length;
        public double fall;
    }
}
