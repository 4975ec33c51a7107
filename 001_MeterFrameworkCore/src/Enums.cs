/*
 * Declares the core enums for measurement state, core messages, parameter kinds, post-processing,
 * synchronisation tasks, unit change kinds and working modes. It also declares the task and
 * math-function interfaces.
 */
namespace MeterFramework.Core
{
    #region Measurement
    public enum EnumMeasurementState
    {
        Ready       =   0,
        Running     =   1,
        Stopping    =   2,
        Aborted     =   3,
    }
    #endregion
    #region CoreMessages
    public enum EnumCoreMessage
    {
        NewData         =   0,
        NewPostProcData =   1,
        AddData         =   2,
        UnitsChanged    =   3,
        RangeChanged    =   4,
    }

    /// <summary>
    /// Values are grouped in ranges by kind: peaks in the 10s, statistics in the 20s, period and
    /// frequency in the 30s, timing in the 40s and 50s, integral and energy above 100, and
    /// threshold time above 200. Explicit numbers keep each member's value fixed when members are
    /// inserted or reordered.
    /// </summary>
    public enum EnumParameterType
    {
        NotDefined      =   0,

        MinPeak         =   10,
        MinPeakPos      =   11,
        MaxPeak         =   12,
        MaxPeakPos      =   13,
        Range           =   14,

        Average         =   20,
        StdDeviation    =   21,
        EffectiveValue  =   22,

        Period          =   30,
        Frequency       =   31,

        RaiseTime       =   40,
        FallTime        =   41,
        PositiveTime    =   50,
        PeriodsCount    =   51,
        PhaseShift      =   52,

        Integral        =   101,
        Energy          =   102,

        ThresholdTime   =   201,
    }

    public enum EnumPostProcType
    {
        Smoothing   =   1,
        LPFilter    =   2,
    }
    #endregion
    #region Synchronization
    public enum EnumSynchTaskType
    {
        General     =   0,
        SingleFirst =   1,
        SingleLast  =   2,
    }

    public enum EnumSynchTaskState
    {
        Wait        =   0,
        Run         =   1,
        Completed   =   2,
        Rejected    =   3,
        Canceled    =   4,
        Interrupted =   5,
    }

    /// <summary>
    /// Exposes a task's kind, its source object and its current state as read-only values.
    /// </summary>
    public interface ISynchTask
    {
        EnumSynchTaskType Type { get; }
        object Source { get; }
        EnumSynchTaskState State { get; }
    }

    /// <summary>
    /// SourceDescription and UdpCoreNetworkSettings raise SettingsChanged for every change they
    /// report.
    /// </summary>
    public enum EnumCoreUnitChangeType
    {
        SettingsChanged             = 0,
        DataChanged                 = 1,
        UnitsChanged                = 2,
        RangeChanged                = 3,
        StateChanged                = 4,
        InputsCountChanged          = 5,
        OutputsCountChanged         = 6,
        OutputsChanged              = 7,
        OutputsSettingsChanged      = 8,
        TimeScaleChanged            = 9,
    }

    public enum EnumWorkingMode
    {
        Frame           = 0,
        Continuous      = 1,
        OneFrame        = 2,
        Undefined       = 3,
    }
    #endregion
    #region Math functions
    /// <summary>
    /// Gives indexed access to samples between FirstIndex and NextLastIndex, plus lookup of a
    /// sample index by time.
    /// </summary>
    public interface ICoreMathFunction
    {
        Altalia.Signals.DataSample GetSample(long index);

        void Reset();

        bool HasData { get; }

        bool IsEmpty { get; }
        long FirstIndex { get; }
        long NextLastIndex { get; }

        int NextSamples(int count);

        bool FastSearchByTime { get; }
        long FindSampleIndexByTime(double time);
    }
    #endregion
}
