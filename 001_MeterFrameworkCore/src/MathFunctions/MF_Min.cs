/*
 * Tracks running extremes of the argument within a block. Each class seeds its stored sample from
 * the first sample, while HasData is false, and then replaces it only on a strictly smaller or
 * larger value, so ties keep the earliest sample. Outputs keep the current sample's time and carry
 * the extreme value, the time of that extreme, or the spread between maximum and minimum.
 */
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления блочного минимума
    /// </summary>
    public class MF_Min : MF_IntervalMath
    {
        #region Variables declaration
        /// <summary>
        /// Sample with the smallest value so far; its value is copied into each output.
        /// </summary>
        private Altalia.Signals.DataSample _minSample;
        #endregion
        #region Constructor
        public MF_Min(ICoreMathFunction arg) : base(arg) { }
        public MF_Min(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (!HasData)
            {
                _minSample = sample;
                return sample;
            }
            // Values 4, 6, 3 give the outputs 4, 4, 3.
            if (sample.Value < _minSample.Value) _minSample = sample;
            sample.Value = _minSample.Value;
            return sample;
        }
        #endregion
    }
    /// <summary>
    ///     Функция вычисления момента блочного минимума
    /// </summary>
    public class MF_MinTime : MF_IntervalMath
    {
        #region Variables declaration
        /// <summary>
        /// Sample with the smallest value so far; its Time, not its value, becomes the output.
        /// </summary>
        private Altalia.Signals.DataSample _minSample;
        #endregion
        #region Constructor
        public MF_MinTime(ICoreMathFunction arg) : base(arg) { }
        public MF_MinTime(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (!HasData)
            {
                _minSample = sample;
                // Times are stored as float, which keeps about seven significant digits.
                sample.Value = (float)_minSample.Time;
                return sample;
            }
            // Values 4 at t = 1 and 3 at t = 2 give 1, then 2 from the second sample on.
            if (sample.Value < _minSample.Value) _minSample = sample;
            sample.Value = (float)_minSample.Time;
            return sample;
        }
        #endregion
    }
    /// <summary>
    ///     Функция вычисления блочного максимума
    /// </summary>
    public class MF_Max : MF_IntervalMath
    {
        #region Variables declaration
        /// <summary>
        /// Sample with the largest value so far; its value is copied into each output.
        /// </summary>
        private Altalia.Signals.DataSample _maxSample;
        #endregion
        #region Constructor
        public MF_Max(ICoreMathFunction arg) : base(arg) { }
        public MF_Max(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion

        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (!HasData)
            {
                _maxSample = sample;
                return sample;
            }
            // Values 4, 6, 3 give the outputs 4, 6, 6.
            if (sample.Value > _maxSample.Value) _maxSample = sample;
            sample.Value = _maxSample.Value;
            return sample;
        }
        #endregion
    }
    /// <summary>
    ///     Функция вычисления момента блочного максимума
    /// </summary>
    public class MF_MaxTime : MF_IntervalMath
    {
        #region Variables declaration
        /// <summary>
        /// Sample with the largest value so far; only its Time is output.
        /// </summary>
        private Altalia.Signals.DataSample _maxSample;
        #endregion
        #region Constructor
        public MF_MaxTime(ICoreMathFunction arg) : base(arg) { }
        public MF_MaxTime(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion
        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (!HasData)
            {
                _maxSample = sample;
                sample.Value = (float)_maxSample.Time;
                return sample;
            }
            // Values 4 at t = 1, 6 at t = 2 and 5 at t = 3 give 1, 2, 2.
            if (sample.Value > _maxSample.Value) _maxSample = sample;
            sample.Value = (float)_maxSample.Time;
            return sample;
        }
        #endregion
    }
    /// <summary>
    ///     Функция вычисления блочного размаха колебаний
    /// </summary>
    public class MF_Range : MF_IntervalMath
    {
        #region Variables declaration
        /// <summary>
        /// Both ends of the range are seeded together from the block's first sample.
        /// </summary>
        private Altalia.Signals.DataSample _minSample;
        private Altalia.Signals.DataSample _maxSample;
        #endregion

        #region Constructor
        public MF_Range(ICoreMathFunction arg) : base(arg) { }
        public MF_Range(ICoreMathFunction arg, double tbeg, double tend) : base(arg, tbeg, tend) { }
        #endregion
        #region Protected Methods
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (!HasData)
            {
                _minSample = _maxSample = sample;
                // A single sample has no spread, so the first output is 0.
                sample.Value = 0;
                return sample;
            }
            // The else-if is enough because the minimum never exceeds the maximum, so a value
            // above the maximum cannot also be below the minimum. Values 5, 8, 2 give 0, 3, 6.
            if (sample.Value > _maxSample.Value) _maxSample = sample;
            else if (sample.Value < _minSample.Value) _minSample = sample;
            sample.Value = _maxSample.Value - _minSample.Value;
            return sample;
        }
        #endregion
    }
}
