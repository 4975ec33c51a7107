using Altalia.Signals;
using ValreNor;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Параметр, определяемый для временного интервала.
    /// </summary>
    public class MF_TimeParameter : MF_IntervalMath
    {
        /// <summary>
        /// Последний размах входных данных.
        /// </summary>
        float _LastRange;

        /// <summary>
        /// Калькулятор уровней.
        /// </summary>
        protected LevelsCalculatorV2 _LevelsCalc = new LevelsCalculatorV2(100);

        /// <summary>
        /// Калькулятор фронтов.
        /// </summary>
        protected FrontSeacher _FrontSeacher = new FrontSeacher();


        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_TimeParameter(ICoreMathFunction arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        public MF_TimeParameter(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg, tbeg, tend)
        {
        }

        /// <summary>
        /// Сброс состояния.
        /// </summary>
        public override void Reset()
        {
            ResetParamCalculation();
            _LevelsCalc.Reset();
            _FrontSeacher.Reset();
            // NaN makes the next sample take the new range without any comparison.
            _LastRange = float.NaN;
            base.Reset();
        }

        /// <summary>
        /// Вычислить отсчет выходного сигнала.
        /// </summary>
        /// <returns>Отсчет.</returns>
        protected override DataSample CalculateSample()
        {
            var sample = _Argument.GetSample(_ArgPos);
            // When HasData is false, the sample keeps its time but its value becomes NaN, and the
            // level and front state stay unchanged.
            if(!HasData)
            {
                sample.Value = float.NaN;
                return sample;
            }

            _LevelsCalc.AddValue(sample.Value);

            // The range is updated only when it grows by more than 1.5 times, which also resets
            // the parameter; a range that shrinks is kept as it was.
            float newRange = _LevelsCalc.LevelRange_5pct;

            if ((_LastRange == 0) || float.IsNaN(_LastRange) || OnChangeRange(_LastRange, newRange))
            {
                _LastRange = newRange;
            }

            // The 5% levels inside the full high and low levels are used as the thresholds for
            // finding fronts.
            sample.Value = ProcessFronts(_FrontSeacher.AddSample(sample, _LevelsCalc.LowLevel_5pct, _LevelsCalc.HighLevel_5pct));

            return sample;
        }

        /// <summary>
        /// Сбросить значения определяемого параметра.
        /// </summary>
        protected virtual void ResetParamCalculation()
        {
        }

        /// <summary>
        /// Размах входных данных изменился.
        /// </summary>
        /// <param name="_LastRange">Предыдущий размах.</param>
        /// <param name="newRange">Новый размах.</param>
        /// <returns>Изменился ли размах.</returns>
        protected virtual bool OnChangeRange(float _LastRange, float newRange)
        {
            // Example: a last range of 2 followed by a new range of 3.1 counts as a change, while
            // 3.0 does not.
            bool changed = 1.5 * _LastRange < newRange;
            if(changed) ResetParamCalculation();
            return changed;
        }

        /// <summary>
        /// Найден фронт.
        /// </summary>
        /// <param name="front">Фронт.</param>
        /// <returns>Параметр.</returns>
        protected virtual float ProcessFronts(Front? front)
        {
            // The base class produces no parameter, and subclasses override this method.
            return float.NaN;
        }
    }
}
