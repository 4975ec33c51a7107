using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение среднего времени неактивного состояния.
    /// </summary>
    public class MF_NegativeTimeParameter : MF_TimeParameter
    {
        /// <summary>
        /// Количество импульсов.
        /// </summary>
        long _ImpulsCount;

        /// <summary>
        /// Счетчик суммы длительностей неактивного состояния.
        /// </summary>
        double _SumTime;

        /// <summary>
        /// Вычисленная длительность неактивного состояния.
        /// </summary>
        double _NegativeTime;

        /// <summary>
        /// Последний фронт.
        /// </summary>
        Front? _LastFront;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_NegativeTimeParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_NegativeTimeParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Сбросить значения определяемого параметра.
        /// </summary>
        protected override void ResetParamCalculation()
        {
            _ImpulsCount = 0;
            _SumTime = 0;
            _NegativeTime = 0;
            _LastFront = null;
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Длительность неактивного состояния.</returns>
        protected override float ProcessFronts(Front? front)
        {
            if (front != null)
            {
                if (_LastFront != null)
                {
                    // Only an interval that starts with a falling front and ends at the next front
                    // counts, using the middle times of the two fronts.
                    if (_LastFront.Value.IsNegative)
                    {
                        _ImpulsCount++;
                        _SumTime += front.Value.MiddleTime - _LastFront.Value.MiddleTime;
                        _NegativeTime = _SumTime / _ImpulsCount;
                    }
                }
                // Every front is remembered as the start of the next interval.
                _LastFront = front;
            }
            return (float)_NegativeTime;
        }
    }
}
