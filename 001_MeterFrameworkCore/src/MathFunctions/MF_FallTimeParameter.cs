using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение среднего времени спада.
    /// </summary>
    public class MF_FallTimeParameter : MF_TimeParameter
    {
        /// <summary>
        /// Количество спадов.
        /// </summary>
        long _FrontCount;

        /// <summary>
        /// Счетчик суммы длительностей спада.
        /// </summary>
        double _SumTime;

        /// <summary>
        /// Вычисленная длительность спада.
        /// </summary>
        double _FallTime;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_FallTimeParameter(ICoreMathFunction arg) 
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_FallTimeParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Длительность спада.</returns>
        protected override float ProcessFronts(Front? front)
        {
            if (front != null)
            {
                // This mirrors the rise time calculation but uses falling fronts; until the first
                // such front the value is 0.
                if (front.Value.IsNegative)
                {
                    _FrontCount++;
                    // The duration is ExitTime minus EnterTime of the front.
                    _SumTime += front.Value.ExitTime - front.Value.EnterTime;
                    _FallTime = _SumTime / _FrontCount;
                }
            }
            return (float)_FallTime;
        }

        /// <summary>
        /// Сбросить значения определяемого параметра.
        /// </summary>
        protected override void ResetParamCalculation()
        {
            // A larger range or a Reset drops all the falling fronts measured so far.
            _FrontCount = 0;
            _SumTime = 0;
            _FallTime = 0;
        }
    }
}
