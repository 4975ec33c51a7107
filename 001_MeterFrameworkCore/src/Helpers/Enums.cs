/*
 * Declares helper enums for device interfaces, source states, synchronisation, measurement
 * intervals, settings restrictions, supported modes and running states, plus the interval settings
 * interface.
 */
using System;

namespace MeterFramework.Core.Helpers
{
    #region SourceListDescriptor
    public enum EnumDeviceInterface
    {
        USB             =   0,
        Ethernet_TCPIP  =   1,
        Ethernet_UDP    =   2,
        RS232           =   3,
        BuiltIn         =   4,
        Emulation       =   5,
        Data            =   6,
        Undefined       =   7,
    }

    public enum EnumSourceState
    {
        Ready           =   0,
        NotReady        =   1,
        NotConnected    =   2,
        Error           =   3,
    }
    #endregion
    #region Synchronization
    public enum EnumSynchEdge
    {
        Positive        =   0,
        Negative        =   1
    }

    public enum EnumSynchMode
    {
        AutoOrSoft  =   0,
        Waiting     =   1,
    }
    #endregion
    #region TimeBase
    public enum EnumMeasInterval
    {
        WholeInterval   =   0,
        DefinedInterval =   1,
        LastInterval    =   2,
    }
    public interface ICoreIntervalSettings
    {
        ISettingsAsValue<EnumMeasInterval> MeasInterval { get; }
        ISettingsAsValue<double> LengthOfInterval { get; }
        ISettingsAsValue<double> BeginOfInterval { get; }
        ISettingsAsValue<double> EndOfInterval { get; }
    }
    #endregion
    #region Core settings
    public enum EnumSettingsRestrictionType
    {
        ByList      =   0,
        ByLimits    =   1,
    }
    #endregion
    #region Enums core interface
    /// <summary>
    /// Flags, so All is 0b01 | 0b10 = 3 and a source supporting both modes tests true for each bit.
    /// </summary>
    [Flags]
    public enum EnumSupportedModes
    {
        Oscillographic  =   0b01,
        Meter           =   0b10,
        All             =   Oscillographic | Meter,
    }

    /// <summary>
    /// Measurers report WaitReady, WaitData, GetData and ProcessData in that order for each block,
    /// Stopping while MeterMeasurer drains, and Stopped at the end.
    /// </summary>
    public enum EnumRunningState
    {
        Stopped         =   0,
        StoppedWithError=   1,
        WaitReady       =   2,
        WaitData        =   3,
        GetData         =   4,
        ProcessData     =   5,
        Stopping        =   6,
    }
    #endregion
}
