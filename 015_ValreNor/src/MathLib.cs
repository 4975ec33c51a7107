using System;

namespace ValreNor
{
    /// <summary>
    /// Математические функции: ограничение, интерполяция, округление, сравнение и работа с битами.
    /// </summary>
    public static class MathLib
    {
        /// <summary>
        /// Ограничивает значение диапазоном [min, max].
        /// </summary>
        public static int Bound(this int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static uint Bound(this uint value, uint min, uint max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static double Bound(this double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T tmp = a;
            a = b;
            b = tmp;
        }

        /// <summary>
        /// Linear interpolation: the y at x on the line through (x1, y1) and (x2, y2).
        /// </summary>
        public static double Interpolate(double x, double x1, double y1, double x2, double y2)
        {
            if (x2 == x1)
                return y1;
            return y1 + (x - x1) * (y2 - y1) / (x2 - x1);
        }

        public static byte RoundToByte(double value)
        {
            return (byte)System.Math.Round(value);
        }

        public static int RoundToInt32(double value)
        {
            return (int)System.Math.Round(value);
        }

        /// <summary>
        /// The bits of a double as a signed integer that grows with the value (negative values are
        /// mirrored), so neighbouring doubles differ by 1.
        /// </summary>
        public static long ToBits2Complement(double value)
        {
            long bits = BitConverter.DoubleToInt64Bits(value);
            return bits < 0 ? long.MinValue - bits : bits;
        }

        /// <summary>
        /// True when a and b are at most maxUlps representable doubles apart.
        /// </summary>
        public static bool AlmostEquals(double a, double b, int maxUlps)
        {
            if (a == b)
                return true;
            if (double.IsNaN(a) || double.IsNaN(b))
                return false;
            long diff = ToBits2Complement(a) - ToBits2Complement(b);
            return diff <= maxUlps && diff >= -maxUlps;
        }

        /// <summary>
        /// Extracts count bits starting at bit start (0 is the lowest).
        /// </summary>
        public static uint GetBits(uint value, int start, int count)
        {
            ulong mask = (1UL << count) - 1;
            return (uint)((value >> start) & mask);
        }

        public static T2 GetBits<T1, T2>(T1 value, int start, int count)
        {
            ulong mask = (1UL << count) - 1;
            ulong bits = (Convert.ToUInt64(value) >> start) & mask;
            return (T2)Convert.ChangeType(bits, typeof(T2));
        }

        /// <summary>
        /// Writes the low count bits of bits into target, starting at bit start.
        /// </summary>
        public static void SetBits(ref uint target, int start, int count, uint bits)
        {
            uint mask = (uint)(((1UL << count) - 1) << start);
            target = (target & ~mask) | ((bits << start) & mask);
        }

        public static bool CheckBit(uint value, int bit)
        {
            return (value & (1u << bit)) != 0;
        }
    }
}
