/*
 * Treats two doubles as equal when they match exactly or when MathLib.AlmostEquals accepts them
 * with argument 16.
 */
using System.Collections.Generic;

namespace ValreNor.Math
{
    public class DoubleApproximateComparer : IEqualityComparer<double>
    {
        private const int bit = 16;

        public bool Equals(double x, double y)
        {
            if (x == y)
            {
                return true;
            }
            return MathLib.AlmostEquals(x, y, bit);
        }

        public int GetHashCode(double obj)
        {
            // The hash is the upper 32 bits of the ToBits2Complement result.
            return (int) (MathLib.ToBits2Complement(obj) >> 32); // 32 == sizeof(int) * 8
        }
    }
}
