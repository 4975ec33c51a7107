/*
 * Defines the callback actions the measurers report, the operations DeviceCapturer needs from a
 * capturable device, and a flag set of capture modes.
 */
using System;

namespace MeterFramework.Core.Devices
{
    /// <summary>
    /// BaseMeasurer passes OnStart and OnStopped to OnNeedAction, and MeterMeasurer passes
    /// OnStopping before its drain phase.
    /// </summary>
    public enum EnumNeedActionType
    {
        OnStart     =   0,
        OnStopping  =   1,
        OnStopped   =   2,
    }
    /// <summary>
    /// DeviceCapturer calls Refresh before reading IsReady, and reads IsCaptured to decide the
    /// final Release.
    /// </summary>
    public interface ICapturedDevice
    {
        bool IsCaptured { get; }
        bool IsConnected { get; }
        bool IsReady { get; }

        void Refresh();

        EnumCaptureMode CaptureMode { get; set; }

        void Capture();
        void Release();
    }
    [Flags]
    public enum EnumCaptureMode
    {
        NotAllowed                  = 0,
        CaptureAvailable            = 0b00000001,
        CaptureNotAvailable         = 0b00000010,
        CaptureSame                 = 0b00100000,
        /// <summary>
        /// Combined value is 1 | 2 | 32 = 35.
        /// </summary>
        CaptureAny                  = CaptureAvailable | CaptureNotAvailable | CaptureSame,
        RecaptureAfterSwitchOff     = 0b00000100,
        RecaptureAfterLostConnection= 0b00001000,
        RecaptureNotAvailable       = 0b00010000,
        RecaptureAfterLost          = RecaptureAfterSwitchOff | RecaptureAfterLostConnection,
        /// <summary>
        /// Combined value is 16 | 4 | 8 = 28, and RecaptureAfterLost above is 4 | 8 = 12.
        /// </summary>
        RecaptureAny                = RecaptureNotAvailable | RecaptureAfterSwitchOff | RecaptureAfterLostConnection,
        /// <summary>
        /// Covers all six single bits, 35 | 28 = 63.
        /// </summary>
        CaptureOrRecaptureAll       = CaptureAny | RecaptureAny,
    }
}
