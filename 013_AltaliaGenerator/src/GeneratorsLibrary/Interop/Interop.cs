/*
 * Declares the value types that carry generator settings and capability limits across a COM
 * interop boundary. The enums are passed as their explicit integer values, and the structs are
 * laid out sequentially so that field order and packing match the native definitions. SyncInfo,
 * TriggerInfo, SupportingChangeTools and RangeParams hold min/max bounds or support flags.
 * TriggerConfig holds one trigger setting built from the enums declared here. Each type carries a
 * fixed Guid, so its COM identity stays the same across builds.
 */
using System;
using System.Runtime.InteropServices;

namespace GeneratorsLibrary.Interop
{
    /// <summary>
    /// Two doubles with Pack 8 make a 16-byte block with no padding, and the min field comes before
    /// the max field.
    /// </summary>
    [Guid("2A203D6E-13E5-4AE7-9B51-4A851234E558")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct SyncInfo
    {
        /// double
        public double minSyncLevel;

        /// double
        public double maxSyncLevel;
    }

    /// <summary>
    /// Values cross the boundary as integers, so the explicit numbers, not the member order, must
    /// match what the native side expects.
    /// </summary>
    [Guid("E652BBA7-AB27-4761-B443-C0C2606F75FC")]
    public enum StartSource
    {
        InternalStart = 0,

        ExternalStart = 1,

        SyncLine1Start = 2,

        SyncLine2Start = 3,

        AnotherChanStart = 4,

        TriggerStart = 5,
    }

    /// <summary>
    /// The values run from 0 to 11 with no gaps, and any new member needs a number the native side
    /// also uses.
    /// </summary>
    [Guid("4C4C34D8-413D-4213-AED9-03E8502D1FA8")]
    public enum WaveformType
    {
        Meander = 0,

        Sinus = 1,

        Exponent = 2,

        Trapezium = 3,

        Formula = 4,

        UserDefined = 5,

        Noise = 6,

        CountWaveform = 7,

        Clock = 8,

        Pulse = 9,

        SingleInterval = 10,

        DoublePulse = 11,
    }


    [Guid("3BF3824F-9C1E-4F07-922C-75D453E507E9")]
    public enum SignalSlope
    {
        RisingSlope = 0,

        FallingSlope = 1,
    }

    [Guid("C52A4243-E99D-406A-93C5-E0F22CEAC90F")]
    public enum TriggerSource
    {
        ExternalTriggerSource = 0,

        OscTriggerSource = 1,

        LagTriggerSource = 2,

        ChannelTriggerSource = 3,

        PulseGenTriggerSource = 4,

        InternalTriggerSource = 5,
    }

    /// <summary>
    /// Pack 8 puts each of the three doubles on an 8-byte boundary, so padding may come before
    /// delay, depending on the fields ahead of it. Reordering the fields breaks the layout.
    /// </summary>
    [Guid("2B7F0077-C238-4CA1-B695-8B9D95BBFD33")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct TriggerConfig
    {
        public LogicLevel polarity;

        public TriggerSource source;

        /// channel->unsigned int
        public uint channel;

        public SignalSlope slope;

        /// double
        public double delay;

        /// double
        public double length;

        /// double
        public double period;
    }

    /// <summary>
    /// The four modes are numbered 0 to 3, and the names of the last two pair AC or DC with LOPASS.
    /// </summary>
    [Guid("B3C00CDC-E66C-47D7-BE85-6581C352FF36")]
    public enum SyncMode
    {
        AC = 0,

        DC = 1,

        AC_LOPASS = 2,

        DC_LOPASS = 3,
    }

    /// <summary>
    /// Seven doubles make 56 bytes. Min/max pairs bound delay, pulse length and period, while
    /// minTriggerPulseDelta has no max partner.
    /// </summary>
    [Guid("430FADE7-2B42-466E-9825-8B2C906F4B58")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct TriggerInfo
    {
        /// double
        public double minTriggerDelay;

        /// double
        public double maxTriggerDelay;

        /// double
        public double minTriggerPulseLength;

        /// double
        public double maxTriggerPulseLength;

        /// double
        public double minTriggerPulsePeriod;

        /// double
        public double maxTriggerPulsePeriod;

        /// double
        public double minTriggerPulseDelta;
    }

    /// <summary>
    /// Pack 2 keeps the sixteen 2-byte flags contiguous, 32 bytes in all. Under VARIANT_BOOL, true
    /// is -1 and false is 0, so callers should test for nonzero rather than compare with 1.
    /// </summary>
    [Guid("1E571F76-2835-4D46-8615-3C3CDE343249")]
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct SupportingChangeTools
    {
        /// VARIANT_BOOL->short
        public short isAmplitudeSupport;

        /// VARIANT_BOOL->short
        public short isFrequencySupport;

        /// VARIANT_BOOL->short
        public short isFilterSupport;

        /// VARIANT_BOOL->short
        public short isOffsetSupport;

        /// VARIANT_BOOL->short
        public short isTypeSignalSypport;

        /// VARIANT_BOOL->short
        public short isPauseSupport;

        /// VARIANT_BOOL->short
        public short isStatusSupport;

        /// VARIANT_BOOL->short
        public short isColibrateSupport;

        /// VARIANT_BOOL->short
        public short isDelayChannelSupport;

        /// VARIANT_BOOL->short
        public short isNumberPeriodSupport;

        /// VARIANT_BOOL->short
        public short isOnePeriodSupport;

        /// VARIANT_BOOL->short
        public short isSourceStartSupport;

        /// VARIANT_BOOL->short
        public short isPhaseSupport;

        /// VARIANT_BOOL->short
        public short isClockOutputSupport;

        /// VARIANT_BOOL->short
        public short isClockOutputLengthSupport;

        /// VARIANT_BOOL->short
        public short isDacOutRangeSupport;
    }

    /// <summary>
    /// Range comes first, followed by the amplitude and offset bounds. These are listed max before
    /// min, the reverse of the order in SyncInfo and TriggerInfo.
    /// </summary>
    [Guid("DA35ECDE-7134-4863-B624-DB5138695460")]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct RangeParams
    {
        /// DacRange
        public DacRange Range;

        /// double
        public double MaxAmplitude;

        /// double
        public double MinAmplitude;

        /// double
        public double MaxOffset;

        /// double
        public double MinOffset;
    }
}
