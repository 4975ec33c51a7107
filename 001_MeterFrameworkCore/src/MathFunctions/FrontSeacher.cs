using System;
using ValreNor;
using ValreNor.Math;
using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Точка уровня
    /// </summary>
    public struct LevelPoint
    {
        #region Variables declaration
        public DataSample Sample;
        /// <summary>
        ///     Значение, соответствующее уровню фронта
        /// </summary>
        public float Level;
        #endregion
        #region Constructor
        /// <summary>
        /// Level is the threshold the sample has crossed: lowLevel if it is below it, otherwise
        /// highLevel. Callers pass only samples outside the band.
        /// </summary>
        public LevelPoint(DataSample sample, float lowLevel, float highLevel)
        {
            Sample = sample;
            Level = Sample.Value < lowLevel ? lowLevel : highLevel;
        }
        #endregion
        #region Public Properties
        /// <summary>
        ///     Данная точка уровня выше диапазона
        /// </summary>
        public bool IsHigh => Sample.Value > Level;

        /// <summary>
        ///     Данная точка уровня ниже диапазона
        /// </summary>
        public bool IsLow => Sample.Value < Level;
        #endregion
    }

    /// <summary>
    /// Фронт
    /// </summary>
    public struct Front
    {
        #region Variables declaration
        /// <summary>
        ///     Первая точка уровня
        /// </summary>
        public LevelPoint? LPt1;
        /// <summary>
        ///     Вторая точка уровня
        /// </summary>
        public LevelPoint? LPt2;
        #endregion
        #region Public Properties
        /// <summary>
        ///     Признак действительности фронта
        /// </summary>
        public bool IsValid => LPt1 != null && LPt2 != null;

        /// <summary>
        ///     Признак положительного фронта
        /// </summary>
        public bool IsPositive => LPt1.Value.Level < LPt2.Value.Level;

        /// <summary>
        ///     Признак отрицательного фронта
        /// </summary>
        public bool IsNegative => LPt1.Value.Level > LPt2.Value.Level;

        /// <summary>
        ///     Время входа в фронт
        /// </summary>
        public double EnterTime => MathLib.Interpolate(LPt1.Value.Level, LPt1.Value.Sample.Value, LPt1.Value.Sample.Time, LPt2.Value.Sample.Value, LPt2.Value.Sample.Time);

        /// <summary>
        ///     Время выхода из фронта
        /// </summary>
        public double ExitTime => MathLib.Interpolate(LPt2.Value.Level, LPt1.Value.Sample.Value, LPt1.Value.Sample.Time, LPt2.Value.Sample.Value, LPt2.Value.Sample.Time);

        /// <summary>
        ///     Время фронта
        /// </summary>
        public double MiddleTime => MathLib.Interpolate(MiddleLevel, LPt1.Value.Sample.Value, LPt1.Value.Sample.Time, LPt2.Value.Sample.Value, LPt2.Value.Sample.Time);

        /// <summary>
        ///     Верхний уровень амплитуды
        /// </summary>
        public float HighLevel => Math.Max(LPt1.Value.Level, LPt2.Value.Level);

        /// <summary>
        ///     Нижний уровень амплитуды
        /// </summary>
        public float LowLevel => Math.Min(LPt1.Value.Level, LPt2.Value.Level);

        /// <summary>
        ///     Средний уровень фронта амплитуды
        /// </summary>
        public float MiddleLevel => (LPt1.Value.Level + LPt2.Value.Level) / 2;
        #endregion
    }

    /// <summary>
    /// Поиск фронтов сигнала
    /// </summary>
    public class FrontSeacher
    {
        #region Variables declaration
        #region Constructor
        private Front _front;
        public FrontSeacher()
        {
            Reset();
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        ///     Метод, добавляющий отсчёт в поиск
        /// </summary>
        /// <param name="sample">Добавляемый отсчёт</param>
        /// <param name="lowLevel">Нижний уровень (при достижении сигналом этого уровня фиксируется конец или начало фронта)</param>
        /// <param name="highLevel">Верхний уровень (при достижении сигналом этого уровня фиксируется конец или начало фронта)</param>
        public Front? AddSample(DataSample sample, float lowLevel, float highLevel)
        {
            // An empty or inverted band cannot define a front.
            if (highLevel - lowLevel <= 0) return null;
            if (sample.IsDiscontinuity) return null;
            // Samples inside the band, edges included, are ignored. Only band-exiting samples
            // become level points.
            if (sample.Value >= lowLevel && sample.Value <= highLevel) return null;
            var pt = new LevelPoint(sample, lowLevel, highLevel);
            if (_front.LPt1 == null)
            {
                _front.LPt1 = pt;
                return null;
            }
            // While the signal stays on the same side, the start point moves to the latest sample,
            // so the front begins at the last point before the crossing.
            if (_front.LPt1.Value.IsHigh == pt.IsHigh)
            {
                _front.LPt1 = pt;
                return null;
            }
            _front.LPt2 = pt;
            var ret = _front;
            _front = new Front();
            _front.LPt1 = pt;
            return ret;
        }

        /// <summary>
        ///     Метод, сбрасывающий поиск фронтов
        /// </summary>
        public void Reset()
        {
            _front = new Front();
        }

        #endregion
    }
}
