/*
 * Accumulates a running trapezoid integral of the argument. The first sample of a block outputs 0,
 * and each later sample adds (v + vprev)/2 · Δt to the previous output. With previous output 5 and
 * samples (1, 2), (2, 4), the next value is 5 + 3 = 8.
 */
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления блочного интеграла
    /// </summary>
    public class MF_Integral : MF_IntervalMath
    {
        #region Constructor
        public MF_Integral(ICoreMathFunction arg) : base(arg) { }
        public MF_Integral(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (!HasData) return new Altalia.Signals.DataSample(sample.Time, 0);
            var prevsample = _Argument.GetSample(_ArgPos - 1);
            var val = _Cache.Tail.Value + (float)(0.5 * (sample.Value + prevsample.Value) * (sample.Time - prevsample.Time));

            return new Altalia.Signals.DataSample(sample.Time, val);
        }
        #endregion
    }
}
