/*
 * Reports, at each sample, the longest time so far in the block that the argument has stayed
 * strictly outside the range −25 to 25. A run starts at its first outside sample and ends at any
 * in-range sample or discontinuity. Values 30 at t = 1, 40 at t = 2 and 10 at t = 3 give 0, 1, 1.
 */
using System;
using ValreNor;
using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления маскимальной длительности превышения порога в блоке
    /// </summary>
    public class MF_ThresholdTime : MF_IntervalMath
    {
        #region Variables declaration
        private float ThresholdMax = 25;
        private float ThresholdMin = -25;
        /// <summary>
        /// First sample of the current run, or null while the signal is in range.
        /// </summary>
        private DataSample? _begThreshold;
        private double _time;
        #endregion

        #region Constructor
        public MF_ThresholdTime(ICoreMathFunction arg) : base(arg) { }
        public MF_ThresholdTime(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Protected Methods
        public override void Reset()
        {
            base.Reset();
            _begThreshold = null;
            _time = 0;
        }
        protected override DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (!sample.IsDiscontinuity &&
                (sample.Value > ThresholdMax || sample.Value < ThresholdMin))
            {
                if (_begThreshold == null)
                {
                    _begThreshold = sample;
                }
                else
                {
                    // Jumping straight from above 25 to below −25 keeps the same run, since either
                    // side counts as outside.
                    _time = Math.Max(_time, sample.Time - _begThreshold.Value.Time);
                }
            }
            else _begThreshold = null;
            sample.Value = (float)_time;
            return sample;
        }
        #endregion
    }
}
