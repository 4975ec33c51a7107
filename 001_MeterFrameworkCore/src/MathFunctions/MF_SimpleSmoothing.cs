using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Простое сглаживание.
    /// </summary>
    public class MF_SimpleSmoothing : MF_ExtendedMath
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_SimpleSmoothing(ICoreMathFunction arg) : base(arg)
        {
        }

        /// <summary>
        /// Отсчет, с которого начинается сглаживание.
        /// </summary>
        protected long SkipTo
        {
            // This property hides the base SkipTo instead of overriding it, so the base loop still
            // starts at 0, and the sample at 0 is passed through by the check below.
            get { return 1; }
        }

        /// <summary>
        /// Нужны ли еще какие-то значения.
        /// </summary>
        /// <param name="nextlast">Объем имеющихся данных.</param>
        /// <returns>Требуются ли еще какие-то значения для вычислений.</returns>
        protected override bool NeedNext(long nextlast)
        {
            // The next input sample has to exist as well, because the kernel reads one sample
            // ahead.
            return _ArgPos + SkipTo >= nextlast;
        }

        /// <summary>
        /// Вычислить отсчет выходного сигнала.
        /// </summary>
        /// <returns>Отсчет.</returns>
        protected override DataSample CalculateSample()
        {
            DataSample sample = _Argument.GetSample(_ArgPos);
            if (_ArgPos < SkipTo)
                return sample;

            // This is a 1-2-1 kernel divided by 4. Example: neighbours 0 and 4 around 2 give (0 +
            // 4 + 4)/4 = 2.
            sample.Value *= 2;
            sample.Value += _Argument.GetSample(_ArgPos - 1).Value + _Argument.GetSample(_ArgPos + 1).Value;
            sample.Value /= 4;
            return sample;
        }
    }
}
