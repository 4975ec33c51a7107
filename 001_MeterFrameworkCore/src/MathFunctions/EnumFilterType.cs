/*
 * Names four filter response kinds: low-pass, high-pass, band-pass and band-stop.
 */
namespace MeterFramework.Core.MathFunctions
{
    public enum EnumFilterType
    {
        Lowpass,
        Highpass,
        Bandpass,
        Bandstop,
    }
}
