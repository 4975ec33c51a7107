using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение количества завершенных периодов.
    /// </summary>
    public class MF_PeriodsCountParameter : MF_TimeParameter
    {
        /// <summary>
        /// Количество фронтов.
        /// </summary>
        long _FrontCount;

        /// <summary>
        /// Количество периодов.
        /// </summary>
        double _PeriodsCount;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_PeriodsCountParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_PeriodsCountParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Количество периодов.</returns>
        protected override float ProcessFronts(Front? front)
        {
            if (front != null)
            {
                // Every front of either direction adds half a period, so a rise followed by a fall
                // counts as one period.
                _FrontCount++;
                _PeriodsCount += 0.5;
            }
            // The value can be fractional, for example 2.5 after five fronts.
            return (float)_PeriodsCount;
        }

        /// <summary>
        /// Сбросить значения определяемого параметра.
        /// </summary>
        protected override void ResetParamCalculation()
        {
            // The count restarts from zero when the range grows.
            _FrontCount = 0;
            _PeriodsCount = 0;
        }
    }
}
