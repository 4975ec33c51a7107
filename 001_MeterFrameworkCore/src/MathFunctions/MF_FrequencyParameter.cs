using Altalia.Signals;
using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение частоты.
    /// </summary>
    public class MF_FrequencyParameter : MF_PeriodParameter
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_FrequencyParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_FrequencyParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Вычислить отсчет выходного сигнала.
        /// </summary>
        /// <returns>Отсчет.</returns>
        protected override DataSample CalculateSample()
        {
            DataSample sample = base.CalculateSample();
            // The period is inverted; before the first period exists it is 0, so the result is
            // positive infinity.
            sample.Value = 1 / sample.Value;
            return sample;
        }
    }
}
