/*
 * Smooths its argument with another set of symmetric 5, 7 or 9 sample weight tables, each applied
 * with its own divisor through the base MNK2 method.
 */
using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    public class MF_OMNK2Smoothing : MF_BaseMNK2Smoothing
    {
        public MF_OMNK2Smoothing(ICoreMathFunction arg, EnumSize size)
            : base(arg, size)
        {
            // The entry order follows the base class's lookup by _Delta - 2, so sizes 5, 7 and 9
            // pick entries 0, 1 and 2.
            _MNK2Funcs = new DelegateMNK2[] { OMNK_5, OMNK_7, OMNK_9 };
        }

        public MF_OMNK2Smoothing(ICoreMathFunction arg)
            : this(arg, EnumSize.S5)
        {
        }

        /// <summary>
        /// Weight sums match the divisors: 68+2*(48+7)=178, 14+2*(12+6+1)=52,
        /// 118+2*(108+78+28-1)=544.
        /// </summary>
        static private int[] C_5 = new int[] { 68, 48, 7 };
        static private int[] C_7 = new int[] { 14, 12, 6, 1 };
        static private int[] C_9 = new int[] { 118, 108, 78, 28, -1 };

        private DataSample OMNK_5(long i)
        {
            return MNK2(i, 2, C_5, 178);
        }

        private DataSample OMNK_7(long i)
        {
            return MNK2(i, 3, C_7, 52);
        }

        private DataSample OMNK_9(long i)
        {
            return MNK2(i, 4, C_9, 544);
        }
    }
}
