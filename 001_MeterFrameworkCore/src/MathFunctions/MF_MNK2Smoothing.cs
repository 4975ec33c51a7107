/*
 * Smooths its argument with symmetric weighted windows of 5, 7 or 9 samples, passing each weight
 * table and divisor to the base MNK2 method.
 */
using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    public class MF_MNK2Smoothing : MF_BaseMNK2Smoothing
    {
        public MF_MNK2Smoothing(ICoreMathFunction arg, EnumSize size)
            : base(arg, size)
        {
            // The order must match the base class's lookup by _Delta - 2: size 5 gives _Delta 2
            // and entry 0, and size 9 gives _Delta 4 and entry 2.
            _MNK2Funcs = new DelegateMNK2[] { MNK_5, MNK_7, MNK_9 };
        }

        public MF_MNK2Smoothing(ICoreMathFunction arg)
            : this(arg, EnumSize.S5)
        {
        }

        /// <summary>
        /// The centre weight plus twice the others equals the divisor, here 35, so a constant
        /// signal passes unchanged.
        /// </summary>
        static private int[] C_5 = new int[] { 17, 12, -3 };
        static private int[] C_7 = new int[] { 7, 6, 3, -2 };
        static private int[] C_9 = new int[] { 59, 54, 39, 14, -21 };

        private DataSample MNK_5(long i)
        {
            return MNK2(i, 2, C_5, 35);
        }

        private DataSample MNK_7(long i)
        {
            return MNK2(i, 3, C_7, 21);
        }

        private DataSample MNK_9(long i)
        {
            return MNK2(i, 4, C_9, 231);
        }
    }
}
