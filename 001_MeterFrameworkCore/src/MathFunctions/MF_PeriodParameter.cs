using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение среднего периода.
    /// </summary>
    public class MF_PeriodParameter : MF_TimeParameter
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
        /// Первое время.
        /// </summary>
        double _FirstTime;

        /// <summary>
        /// Вычисленный период.
        /// </summary>
        double _Period;

        /// <summary>
        /// Последнее среднее время.
        /// </summary>
        private double lastMiddleTime;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_PeriodParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_PeriodParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Период.</returns>
        protected override float ProcessFronts(Front? front)
        {
            if (front != null)
            {
                if (front.Value.IsPositive)
                {
                    // The first rising front after a reset only sets the time origin; until a
                    // second rising front arrives the period reads 0.
                    if (double.IsNaN(_FirstTime))
                    {
                        _FirstTime = front.Value.MiddleTime;
                        _FrontCount = 0;
                        _PeriodsCount = 0;
                        _Period = 0;
                        lastMiddleTime = front.Value.MiddleTime;
                    }
                    else
                    {
                        _FrontCount++;
                        _PeriodsCount++;
                        // This averages the period over all the rising fronts. Example: a first
                        // front at 1.0 and a fourth at 4.0 give (4 - 1)/3 = 1.0.
                        _Period = (front.Value.MiddleTime - _FirstTime) / _PeriodsCount;
                        lastMiddleTime = front.Value.MiddleTime;
                    }
                }
            }
            return (float)_Period;
        }

        /// <summary>
        /// Сбросить значения определяемого параметра.
        /// </summary>
        protected override void ResetParamCalculation()
        {
            // Only the origin is cleared; the next rising front reinitialises the other fields.
            _FirstTime = double.NaN;
        }
    }
}
