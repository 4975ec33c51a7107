using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение среднего времени фронта.
    /// </summary>
    public class MF_RaiseTimeParameter : MF_TimeParameter
    {
        /// <summary>
        /// Количество фронтов.
        /// </summary>
        long _FrontCount;

        /// <summary>
        /// Счетчик суммы длительностей фронта.
        /// </summary>
        double _SumTime;

        /// <summary>
        /// Вычисленная длительность фронта.
        /// </summary>
        double _RaiseTime;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_RaiseTimeParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_RaiseTimeParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Длительность фронта.</returns>
        protected override float ProcessFronts(Front? front)
        {
            if (front != null)
            {
                if (front.Value.IsPositive)
                {//фронт

                    // This is the running mean of the time from entering to leaving on rising
                    // fronts; until the first such front it is 0.
                    _FrontCount++;
                    _SumTime += front.Value.ExitTime - front.Value.EnterTime;
                    _RaiseTime = _SumTime / _FrontCount;
                }
            }
            // The last computed value is returned on every sample, including samples that contain
            // no front.
            return (float)_RaiseTime;
        }

        /// <summary>
        /// Сбросить значения определяемого параметра.
        /// </summary>
        protected override void ResetParamCalculation()
        {
            // The counters are cleared when the range grows or on Reset, so the fronts from before
            // no longer count.
            _FrontCount = 0;
            _SumTime = 0;
            _RaiseTime = 0;
        }
    }
}
