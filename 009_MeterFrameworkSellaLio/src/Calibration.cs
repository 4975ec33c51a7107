/*
 * Two linear conversions between raw ushort codes and values: Calibration subtracts an integer
 * offset and then scales, while CalibrationFloat scales first and then subtracts a float offset.
 */
using System.Diagnostics;

namespace MeterFramework.SellaLio
{
    [DebuggerDisplay("(Gain={Gain}; Offset={Offset})")]
    public struct Calibration
    {
        public ushort Offset;
        public float Gain;

        public float ToValue(ushort code)
        {
            return (code - Offset) * Gain;
        }

        public ushort ToCode(double value)
        {
            return (ushort)((value / Gain) + Offset);
        }
    }

    [DebuggerDisplay("(Gain={Gain}; Offset={Offset})")]
    public struct CalibrationFloat
    {
        public float Offset;
        public float Gain;

        public float ToValue(ushort code)
        {
            // Example: code 100 with Gain 0.5 and Offset 2 gives 48, and ToCode(48) gives (48 + 2)
            // / 0.5 = 100.
            return (code* Gain) - Offset;
        }

        public ushort ToCode(double value)
        {
            return (ushort)((value + Offset) / Gain);
        }
    }
}
