/*
 * Computes a running arithmetic mean of the argument. Each output keeps its sample's time and
 * carries the mean of every value processed since the last Reset, so values 2, 4, 6 give 2, 3, 4.
 */
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления блочного среднего
    /// </summary>
    public class MF_Average : MF_IntervalMath
    {
        #region Variables declaration
        private double _Sum;
        private long _N;
        #endregion

        #region Constructor
        public MF_Average(ICoreMathFunction arg) : base(arg) { }
        public MF_Average(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clearing the sum and the count starts the next mean from zero.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _Sum = 0;
            _N = 0;
        }
        #endregion

        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var smpl = _Argument.GetSample(_ArgPos);
            _Sum += smpl.Value;
            _N++;
            smpl.Value = (float)(_Sum / _N);
            return smpl;
        }
        #endregion
    }
}
