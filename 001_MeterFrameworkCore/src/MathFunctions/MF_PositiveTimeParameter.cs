using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение среднего времени активного состояния.
    /// </summary>
    public class MF_PositiveTimeParameter : MF_TimeParameter
    {
        /// <summary>
        /// Количество импульсов.
        /// </summary>
        long _ImpulsCount;

        /// <summary>
        /// Счетчик суммы длительностей активного состояния.
        /// </summary>
        double _SumTime;

        /// <summary>
        /// Вычисленная длительность активного состояния.
        /// </summary>
        double _PositiveTime;

        /// <summary>
        /// Последний фронт.
        /// </summary>
        Front? _LastFront;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_PositiveTimeParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_PositiveTimeParameter(ICoreMathFunction arg, double tbeg, double tend)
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
            _PositiveTime = 0;
            _LastFront = null;
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Длительность активного состояния.</returns>
        protected override float ProcessFronts(Front? front)
        {
            if (front != null)
            {
                if (_LastFront != null)
                {
                    // Only an interval that starts with a rising front and ends at the next front
                    // counts, and the middle times of the two fronts are used.
                    if (_LastFront.Value.IsPositive)
                    {
                        _ImpulsCount++;
                        _SumTime += front.Value.MiddleTime - _LastFront.Value.MiddleTime;
                        _PositiveTime = _SumTime / _ImpulsCount;
                    }
                }
                // Every front is remembered, so the next interval starts from it whatever its
                // direction.
                _LastFront = front;
            }
            return (float)_PositiveTime;
        }
    }
}
