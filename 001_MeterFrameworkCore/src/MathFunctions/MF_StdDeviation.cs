/*
 * Computes a running population standard deviation of the argument as √(sum2/N − (sum/N)²). It
 * keeps a sum, a sum of squares and a count, all cleared by Reset. Values 2 then 4 give sums 6 and
 * 20, so √(10 − 9) = 1.
 */
using System;
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления блочного среднеквадратического отклонения (Standard deviation)
    /// </summary>
    public class MF_StdDeviation : MF_IntervalMath
    {
        #region Variables declaration
        private double _Sum;
        private double _Sum2;
        private long _N;
        #endregion
        #region Constructor
        public MF_StdDeviation(ICoreMathFunction arg) : base(arg) { }
        public MF_StdDeviation(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Public Methods
        public override void Reset()
        {
            base.Reset();
            _Sum = 0;
            _Sum2 = 0;
            _N = 0;
        }

        #endregion
        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var smpl = _Argument.GetSample(_ArgPos);
            _Sum += smpl.Value;
            _Sum2 += smpl.Value * smpl.Value;
            _N++;
            // Clamping at zero absorbs rounding that can push the variance slightly below zero,
            // for example on constant input.
            smpl.Value = (float)Math.Sqrt(Math.Max(0, _Sum2 / _N - (_Sum / _N) * (_Sum / _N)));
            return smpl;
        }
        #endregion
    }
}
