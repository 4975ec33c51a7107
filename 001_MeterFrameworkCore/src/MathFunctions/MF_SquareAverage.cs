/*
 * Computes a running mean of squared argument values, and MF_EffectiveValue takes its square root
 * to give a running RMS. Both keep one sum and one count, which Reset clears. Values 3 then 4 give
 * 9 and 12.5, with effective values 3 and about 3.54.
 */
using System;
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления блочного квадратного среднего
    /// </summary>
    public class MF_SquareAverage : MF_IntervalMath
    {
        #region Variables declaration
        private double _Sum2;
        private long _N;
        #endregion

        #region Constructor
        public MF_SquareAverage(ICoreMathFunction arg) : base(arg) { }
        public MF_SquareAverage(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Public Methods
        public override void Reset()
        {
            base.Reset();
            _Sum2 = 0;
            _N = 0;
        }
        #endregion

        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var smpl = _Argument.GetSample(_ArgPos);
            // The square is formed in float before it is added to the double sum.
            _Sum2 += smpl.Value * smpl.Value;
            _N++;
            smpl.Value = (float)(_Sum2 / _N);
            return smpl;
        }
        #endregion
    }

    /// <summary>
    ///     Функция вычисления блочного эффективного значения
    /// </summary>
    public class MF_EffectiveValue : MF_SquareAverage
    {
        #region Constructor
        public MF_EffectiveValue(ICoreMathFunction arg) : base(arg) { }
        public MF_EffectiveValue(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var smpl = base.CalculateSample();
            // Taking the root of the base mean of squares gives the RMS; the base has already
            // updated the sums, so this override adds no state.
            smpl.Value = (float)Math.Sqrt(smpl.Value);
            return smpl;
        }
        #endregion
    }
}
