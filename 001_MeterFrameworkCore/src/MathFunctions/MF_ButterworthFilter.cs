/*
 * Filters the argument sample by sample with a recursive filter whose coefficients come from the
 * static ButterworthFilterCalculator. Coefficients are recomputed only when the sample spacing,
 * the settings or the instance that last filled them change. Until the argument position reaches
 * the coefficient count, samples pass through unchanged and are stored as output history.
 */
using System;
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    public class MF_ButterworthFilter : MF_ExtendedMath
    {
        #region Variables declaration
        public EnumFilterType Type { get; set; }
        private double _fcut1 = 50, _fcut2 = 100;
        private int _order = 3;
        private double _lastdt;
        private double _lastFcut1, _lastFcut2;
        private int _lastOrder;
        private EnumFilterType _lastType;
        /// <summary>
        /// The last instance to run Calculate. Because the coefficients are static, another
        /// instance's settings may be loaded even when this instance's cached values match.
        /// </summary>
        private static MF_ButterworthFilter _coeffOwner;
        /// <summary>
        /// Past filter outputs with the newest last; index Count − i is the output from i steps
        /// back.
        /// </summary>
        protected QueueCache<double> _yCache = new QueueCache<double>(25);
        #endregion

        #region Constructor
        public MF_ButterworthFilter(ICoreMathFunction arg) : base(arg)
        {
            Type = EnumFilterType.Lowpass;
        }
        #endregion

        #region Public Properties
        /// <summary>
        ///     Частота среза фильтра/первая частота
        /// </summary>
        public double Fcut1
        {
            get { return _fcut1; }
            // Clamped at zero to match the check in Calculate; cutoffs use the unit of 1/Time.
            set { _fcut1 = Math.Max(0, value); }
        }
        /// <summary>
        ///     Вторая частота среза
        /// </summary>
        public double Fcut2
        {
            get { return _fcut2; }
            set { _fcut2 = Math.Max(0, value); }
        }
        /// <summary>
        ///     Порядок фильтра
        /// </summary>
        public int Order
        {
            get { return _order; }
            // Clamping keeps the order inside the range that Calculate accepts.
            set { _order = MathLib.Bound(value, 1, ButterworthFilterCalculator.MaxOrder); }
        }
        #endregion

        #region Public Methods
        public override void Reset()
        {
            base.Reset();
            _lastdt = 0;
            _yCache.Clear();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        ///     Метод, который фильтрует текущий отсчёт
        /// </summary>
        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            if (CountInCache < 1)
            {
                // The very first sample passes through and seeds the output history.
                _yCache.Enqueue(sample.Value);
                return sample;
            }
            var lastsample = (Altalia.Signals.DataSample)LastInCache(0);

            var dt = Math.Abs(sample.Time - lastsample.Time);
            // A non-increasing or undefined spacing returns the sample unchanged, without touching
            // the output history.
            if (double.IsNaN(dt) || dt <= 0) return sample;
            // Recalculating only when dt, the settings or the filter that last filled the shared
            // coefficients change avoids redoing the pole expansion for every sample of a uniform stream.
            if (_coeffOwner != this || Type != _lastType || _order != _lastOrder || _fcut1 != _lastFcut1 || _fcut2 != _lastFcut2
                || !MathLib.AlmostEquals(dt, _lastdt, 8))
            {
                // Cutoffs become fractions of the sample rate: dt = 0.001 gives fs = 1000, so
                // Fcut1 = 50 becomes 0.05.
                var fs = 1 / dt;
                ButterworthFilterCalculator.Calculate(_order, Type, _fcut1 / fs, _fcut2 / fs);
                _lastdt = dt;
                _lastType = Type;
                _lastOrder = _order;
                _lastFcut1 = _fcut1;
                _lastFcut2 = _fcut2;
                _coeffOwner = this;
            }
            // There are not enough past inputs yet. An order-3 lowpass has four coefficients, so
            // positions 0 to 3 pass through.
            if (_ArgPos < ButterworthFilterCalculator.XCoeffs.Length)
            {
                _yCache.Enqueue(sample.Value);
                return sample;
            }
            double ret = sample.Value;
            //filter the sample
            ret *= ButterworthFilterCalculator.XCoeffs[0] / ButterworthFilterCalculator.Gain;
            // Computes y = Σ X[i]·x[n−i]/Gain + Σ Y[i]·y[n−i]. Dividing by Gain brings the
            // passband gain to one, and YCoeffs is as long as XCoeffs.
            for (var i = 1; i < ButterworthFilterCalculator.YCoeffs.Length; i++)
            {
                var inval = _Argument.GetSample(_ArgPos - i);
                var outval = _yCache[_yCache.Count - i];
                ret += (inval.Value * (ButterworthFilterCalculator.XCoeffs[i] / ButterworthFilterCalculator.Gain) + outval * ButterworthFilterCalculator.YCoeffs[i]);
            }
            _yCache.Enqueue(ret);
            sample.Value = (float)ret;
            return sample;
        }
        #endregion
    }
}
