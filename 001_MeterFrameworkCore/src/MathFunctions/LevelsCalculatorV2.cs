using System;
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение уровней.
    /// </summary>
    public class LevelsCalculatorV2: ValreNor.Math.HistogramCalculator
    {
        /// <summary>
        /// Позиция минимального значения данных в гистограмме.
        /// </summary>
        private int _DataMinPos_1pct;

        /// <summary>
        /// Позиция максимального значения данных в гистограмме.
        /// </summary>
        private int _DataMaxPos_1pct;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="histCount">Размер гистограммы.</param>
        public LevelsCalculatorV2(int histCount): base(histCount)
        {
        }

        /// <summary>
        /// Уровень высокой мощности (1/10) данных.
        /// </summary>
        public float HighLevel_10pct => (float)(DataMax - 0.1 * DataRange);

        /// <summary>
        /// Уровень низкой мощности (1/10) данных.
        /// </summary>
        public float LowLevel_10pct => (float)(DataMin + 0.1 * DataRange);

        /// <summary>
        /// Размах уровней (1/10).
        /// </summary>
        public float LevelRange_10pct => HighLevel_10pct - LowLevel_10pct;

        /// <summary>
        /// Уровень высокой мощности (первый процент).
        /// </summary>
        public float HighLevel_1pct => (float)CalcHistValue(_DataMaxPos_1pct);

        /// <summary>
        /// Уровень низкой мощности (первый процент).
        /// </summary>
        public float LowLevel_1pct => (float)CalcHistValue(_DataMinPos_1pct);

        /// <summary>
        /// Размах уровней (первый процент).
        /// </summary>
        public float LevelRange_1pct => HighLevel_1pct - LowLevel_1pct;

        /// <summary>
        /// Уровень высокой мощности (полный).
        /// </summary>
        public float HighLevel => (float)CalcMean((_DataMaxPos_1pct + _DataMinPos_1pct) / 2, _DataMaxPos_1pct);

        /// <summary>
        /// Уровень низкой мощности (полный).
        /// </summary>
        public float LowLevel => (float)CalcMean(_DataMinPos_1pct, (_DataMaxPos_1pct + _DataMinPos_1pct) / 2);

        /// <summary>
        /// Размах уровней (полный).
        /// </summary>
        public float LevelRange => HighLevel - LowLevel;

        /// <summary>
        /// Уровень 5% высокой мощности (относительно полного).
        /// </summary>
        public float HighLevel_5pct => HighLevel - 0.05f * LevelRange;

        /// <summary>
        /// Уровень 5% низкой мощности (относительно полного).
        /// </summary>
        public float LowLevel_5pct => LowLevel + 0.05f * LevelRange;

        /// <summary>
        /// Размах уровней (относительно полного).
        /// </summary>
        public float LevelRange_5pct => HighLevel_5pct - LowLevel_5pct;

        /// <summary>
        /// Each bound is moved inward past 1% of the values, so lone outliers do not set the 1%
        /// levels.
        /// </summary>
        private void RecalcDataMinMaxPos_1pct()
        {
            _DataMinPos_1pct = CalcHistIndex(DataMin);
            _DataMaxPos_1pct = CalcHistIndex(DataMax);

            var nOnePct = DataCount/100;
            // With fewer than 200 values, one percent is below 2, and the bounds then stay at the
            // bins of the raw data minimum and maximum.
            if(nOnePct < 2) return;
            
            long n = 0;
            while(n < nOnePct)
            {
                // The post-increment leaves the index one past the bin where the 1% count was
                // reached; the step back after the loops corrects this.
                n += FullHist[_DataMinPos_1pct++];
            }
            n = 0;
            while(n < nOnePct)
            {
                // This loop mirrors the one above: the post-decrement overshoots by one bin, and
                // the increment after the loop restores it.
                n += FullHist[_DataMaxPos_1pct--];
            }

            _DataMinPos_1pct--;
            _DataMaxPos_1pct++;
        }

        public void AddValue(double value)
        {
            ProcessValue(value);

            // The positions are recalculated only once the base histogram is valid, because bin
            // indices mean nothing before that.
            if(HistIsValid)
            {
                RecalcDataMinMaxPos_1pct();
            }
        }
    }
}
