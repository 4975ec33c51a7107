using System;
using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение положения фронта в периоде.
    /// </summary>
    public class MF_RaiseFrontPosParameter : MF_TimeParameter
    {
        /// <summary>
        /// Количество периодов.
        /// </summary>
        long _PeriodsCount;

        /// <summary>
        /// Сумма времен фронтов.
        /// </summary>
        double _SumTime;

        /// <summary>
        /// Вычисленный период.
        /// </summary>
        double _Period;

        /// <summary>
        /// Вычисленное положение фронта.
        /// </summary>
        double _RiseFrontPos;

        /// <summary>
        /// Первое время.
        /// </summary>
        double _FirstTime;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_RaiseFrontPosParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_RaiseFrontPosParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Положение фронта.</returns>
        protected override float ProcessFronts(Front? front)
        {
            if (front != null)
            {
                if (front.Value.IsPositive)
                {
                    if (double.IsNaN(_FirstTime))
                    {
                        _FirstTime = front.Value.MiddleTime;
                        // The sum starts with the first front time, so the averages below cover
                        // PeriodsCount + 1 fronts.
                        _SumTime = _FirstTime;
                        _PeriodsCount = 0;
                        _Period = 0;
                        _RiseFrontPos = 0;
                    }
                    else
                    {
                        _SumTime += front.Value.MiddleTime;
                        _PeriodsCount++;
                        _Period = (front.Value.MiddleTime - _FirstTime) / _PeriodsCount;
                        // This is the mean front time in periods minus the mean front index.
                        // Example: fronts at 0.3, 1.3 and 2.3 give a period of 1, a mean of 1.3
                        // and a result of 1.3 - 1 = 0.3.
                        _RiseFrontPos = _SumTime / (_PeriodsCount + 1) / _Period - 0.5 * _PeriodsCount;
                        // Only the fractional part is kept, so the position is a fraction of a
                        // period with the sign of the value.
                        _RiseFrontPos = _RiseFrontPos - Math.Truncate(_RiseFrontPos);
                    }
                }
            }
            return (float)_RiseFrontPos;
        }

        /// <summary>
        /// Сбросить значения определяемого параметра.
        /// </summary>
        protected override void ResetParamCalculation()
        {
            // The next rising front becomes the new origin.
            _FirstTime = double.NaN;
        }
    }
}
