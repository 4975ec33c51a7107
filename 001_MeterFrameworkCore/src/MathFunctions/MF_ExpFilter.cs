using Altalia.Signals;
using ValreNor;
using System;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// This is a recursive smoothing filter whose previous output is the last cached sample.
    /// </summary>
    public class MF_ExpFilter : MF_ExtendedMath
    {
        /// <summary>
        /// Режимы экспоненциального фильтра.
        /// </summary>
        public enum EnumExpFilterMode
        {
            /// <summary>
            /// Сглаживание.
            /// </summary>
            Smoothing,
            /// <summary>
            /// Фильтр.
            /// </summary>
            Filter
        };

        /// <summary>
        /// Режим экспоненциального фильтра.
        /// </summary>
        public EnumExpFilterMode Mode { get; set; }

        /// <summary>
        /// Частота среза.
        /// </summary>
        double _fcut = 50;

        /// <summary>
        /// Частота среза.
        /// </summary>
        public double Fcut
        {
            get { return _fcut; }
            set
            {
                _fcut = value;
                // A negative cutoff is clamped to 0, which gives alpha 1 in Filter mode, so the
                // output holds the previous value.
                if (_fcut < 0.0)
                    _fcut = 0.0;
            }
        }

        /// <summary>
        /// Коэффициент сглаживания.
        /// </summary>
        double _level;

        /// <summary>
        /// Коэффициент сглаживания.
        /// </summary>
        public double Level
        {
            get { return _level; }
            // Level is clamped to the range 0 to 1. A value of 1 freezes the output at the first
            // sample, and 0 passes the input through unchanged.
            set { _level = MathLib.Bound(value, 0, 1); }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_ExpFilter(ICoreMathFunction arg)
            : base(arg)
        {
            Level = 0.9;
            Mode = EnumExpFilterMode.Smoothing;
        }

        /// <summary>
        /// Вычислить отсчет выходного сигнала.
        /// </summary>
        /// <returns>Отсчет.</returns>
        protected override DataSample CalculateSample()
        {
            DataSample sample = _Argument.GetSample(_ArgPos);
            // The first sample has nothing before it and passes through unchanged.
            if (_ArgPos < 1)
                return sample;

            // The cache tail is the previous output only while Decimation is 1.
            var prev = _Cache.Tail;

            if (Mode == EnumExpFilterMode.Smoothing)
            {
                sample.Value = (float)(_level * prev.Value + (1 - _level) * sample.Value);
            }
            else
            {
                // alpha depends on the sample spacing, so irregular time stamps are handled.
                // Example: dt = 1 ms and a cutoff of 50 Hz give exp(-0.314), about 0.73.
                var alpha = Math.Exp(-Math.Abs(sample.Time - prev.Time)*2*Math.PI*_fcut);
                sample.Value = (float) (alpha*prev.Value + (1 - alpha)*sample.Value);
            }

            return sample;
        }
    }
}
