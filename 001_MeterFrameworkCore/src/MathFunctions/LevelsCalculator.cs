using ValreNor;
using System;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение уровней.
    /// </summary>
    public class LevelsCalculator
    {
        /// <summary>
        /// Размер гистограммы.
        /// </summary>
        private int _HistCount;

        /// <summary>
        /// Гистограмма.
        /// </summary>
        private ulong[] _Hist;

        /// <summary>
        /// Минимальное значение данных.
        /// </summary>
        private float _MinValue;

        /// <summary>
        /// Максимальное значение данных.
        /// </summary>
        private float _MaxValue;

        /// <summary>
        /// Количество анализируемых значений.
        /// </summary>
        private long _ValueCount;

        /// <summary>
        /// Минимальное значение гистограммы.
        /// </summary>
        private float _HistMinValue;

        /// <summary>
        /// Максимальное значение гистограммы.
        /// </summary>
        private float _HistMaxValue;

        /// <summary>
        /// Шаг гистограммы.
        /// </summary>
        private float _Delta;

        /// <summary>
        /// Позиция минимального значения минимального уровня гистограммы.
        /// </summary>
        private int _MinLevelHistPos;

        /// <summary>
        /// Позиция максимального значения максимального уровня гистограммы.
        /// </summary>
        private int _MaxLevelHistPos;

        /// <summary>
        /// Сумма позиций для подсчета центра тяжести минимального уровня гистограммы.
        /// </summary>
        private double _MinSum;

        /// <summary>
        /// Сумма позиций для подсчета центра тяжести максимального уровня гистограммы.
        /// </summary>
        private double _MaxSum;

        /// <summary>
        /// Количество значений гистограммы в области минимального уровня гистограммы.
        /// </summary>
        private ulong _MinCount;

        /// <summary>
        /// Количество значений гистограммы в области максимального уровня гистограммы.
        /// </summary>
        private ulong _MaxCount;

        /// <summary>
        /// Сумма данных.
        /// </summary>
        private double _ValuesSum;

        /// <summary>
        /// Позиция центра масс гистограммы.
        /// </summary>
        private int _MeanPos;

        /// <summary>
        /// Количество анализируемых значений, при котором строится гистограмма.
        /// </summary>
        private const int FirstValueCount = 7;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="histCount">Количество значений гистограммы.</param>
        public LevelsCalculator(int histCount)
        {
            // The histogram has a fixed number of bins for the whole lifetime of the object; Reset
            // clears the counts but never resizes the array.
            _HistCount = histCount;
            _Hist = new ulong[_HistCount];
            Reset();
        }

        /// <summary>
        /// Сброс состояния.
        /// </summary>
        public void Reset()
        {
            Array.Clear(_Hist, 0, _Hist.Length);
            _ValueCount = 0;
            _Delta = 0;
            // Every level position starts in the middle bin, so the first recalculation scans both
            // halves of the histogram from the same point.
            _MeanPos = _MaxLevelHistPos = _MinLevelHistPos = _HistCount/2;
            _ValuesSum = 0;
            // NaN marks that no level exists yet; the levels stay NaN until FirstValueCount
            // distinct values have built the histogram.
            MinLevel = float.NaN;
            MaxLevel = float.NaN;
        }

        /// <summary>
        /// Гистограмма.
        /// </summary>
        public ulong[] Hist { get { return _Hist; } }

        /// <summary>
        /// Размах данных.
        /// </summary>
        public float Range { get { return _MaxValue - _MinValue; } }

        /// <summary>
        /// Размах значений изменения значений.
        /// </summary>
        private float HistValuesRange { get { return _HistMaxValue - _HistMinValue; } }

        /// <summary>
        /// Уровень низкой мощности.
        /// </summary>
        public float MinLevel { get; private set; }

        /// <summary>
        /// Уровень высокой мощности.
        /// </summary>
        public float MaxLevel { get; private set; }

        /// <summary>
        /// Размах уровней.
        /// </summary>
        public float LevelRange { get { return MaxLevel - MinLevel; } }

        /// <summary>
        /// Позиция минимального уровня гистограммы.
        /// </summary>
        private int MinLevelHistPos
        {
            // The result is the smaller of the peak bin and the weighted centre of the lower half,
            // so a wide lower plateau pulls the level down and never up.
            get { return _MinCount == 0 ? _MinLevelHistPos : Math.Min(_MinLevelHistPos, (int)(_MinSum / _MinCount)); }
        }

        /// <summary>
        /// Позиция максимального уровня гистограммы.
        /// </summary>
        private int MaxLevelHistPos
        {
            // The result is the larger of the peak bin and the weighted centre of the upper half,
            // so the high level can only move outward from the peak.
            get { return _MaxCount == 0 ? _MaxLevelHistPos : Math.Max(_MaxLevelHistPos, (int)(_MaxSum / _MaxCount)); }
        }

        /// <summary>
        /// Добавить данные.
        /// </summary>
        /// <param name="value">Очередное значение данных.</param>
        public void AddValue(float value)
        {
            // NaN and infinity would corrupt the min and max values and make the bin index
            // undefined, so such values are dropped without being counted.
            if (float.IsNaN(value) || float.IsInfinity(value))
                return;

            // The first value only seeds the min and max; no histogram can exist before the data
            // has a nonzero range.
            if (_ValueCount == 0)
            {
                _MinValue = value;
                _MaxValue = value;
                _ValuesSum += value;
                _ValueCount++;
                return;
            }

            _MinValue = Math.Min(_MinValue, value);
            _MaxValue = Math.Max(_MaxValue, value);

            // While every value seen so far is equal, the range stays zero and the values are not
            // counted, so the histogram step can never be zero.
            if (Range == 0)
                return;

            _ValuesSum += value;
            _ValueCount++;

            // The histogram is built only after seven values; before that the step is still zero
            // and the bin index cannot be computed.
            if (_ValueCount < FirstValueCount || Range == 0)
                return;

            if (_ValueCount == FirstValueCount)
            {
                // The histogram bounds are taken once from the data seen so far; afterwards they
                // only grow, through the IncreaseHist methods.
                _HistMinValue = _MinValue;
                _HistMaxValue = _MaxValue;
                _Delta = HistValuesRange / _HistCount;
                _MeanPos = CalcMeanValuePos();
                RecalcMinMaxLevels();
            }
            else if (_MinValue < _HistMinValue)
            {
                // The histogram grows by whole multiples of its current width so that old bins
                // merge evenly. Example: width 10 and a new minimum 15 below the old one gives 1 +
                // 1 = 2, so the histogram grows to three times its width.
                IncreaseHistToMin(1 + (int)(Math.Abs(_MinValue - _HistMinValue) / HistValuesRange));
                _Delta = HistValuesRange / _HistCount;
                _MeanPos = CalcMeanValuePos();
                RecalcMinMaxLevels();
            }
            else if (_MaxValue > _HistMaxValue)
            {
                IncreaseHistToMax(1 + (int)(Math.Abs(_MaxValue - _HistMaxValue) / HistValuesRange));
                _Delta = HistValuesRange / _HistCount;
                _MeanPos = CalcMeanValuePos();
                RecalcMinMaxLevels();
            }

            // The bin index is clamped, so a value exactly at the upper bound, which gives index
            // _HistCount, lands in the last bin.
            var valuePos = MathLib.Bound((int)((value - _HistMinValue) / _Delta), 0, _HistCount - 1);
            _Hist[valuePos]++;

            // A shift of the mean bin changes which side each bin belongs to, so both halves are
            // rescanned; otherwise the sums are updated from the one new value only.
            var meanPos = CalcMeanValuePos();
            if (_MeanPos != meanPos)
            {
                _MeanPos = meanPos;
                RecalcMinMaxLevels();
            }
            else
            {
                // A value that falls exactly in the mean bin is counted in neither half.
                if (valuePos > _MeanPos)
                {
                    if (_Hist[valuePos] > _Hist[_MaxLevelHistPos])
                    {
                        _MaxLevelHistPos = valuePos;
                    }
                    _MaxCount++;
                    _MaxSum += valuePos;
                }

                if (valuePos < _MeanPos)
                {
                    if (_Hist[valuePos] > _Hist[_MinLevelHistPos])
                    {
                        _MinLevelHistPos = valuePos;
                    }
                    _MinCount++;
                    _MinSum += valuePos;
                }
            }

            // The 0.5 maps a bin index to the centre of that bin. Example: minimum 0, step 0.1 and
            // bin 3 give 0.35.
            MinLevel = (float)(_HistMinValue + _Delta * (0.5 + MinLevelHistPos));
            MaxLevel = (float)(_HistMinValue + _Delta * (0.5 + MaxLevelHistPos));
        }

        /// <summary>
        /// Посчитать позицию среднего значения данных.
        /// </summary>
        /// <returns>Позиция среднего значения данных.</returns>
        private int CalcMeanValuePos()
        {
            // The mean of all values seen is mapped to a bin and clamped into the histogram.
            return MathLib.Bound((int)((float)(_ValuesSum / _ValueCount - _HistMinValue) / _Delta), 0, _HistCount - 1);
        }

        /// <summary>
        /// Увеличить размер гистограммы в меньшую сторону.
        /// </summary>
        /// <param name="times">Кратность увеличения гистограммы в меньшую сторону.</param>
        private void IncreaseHistToMin(int times)
        {
            // The lower bound moves down by times widths, so the new span is times + 1 widths; the
            // increment that follows makes times that merge factor.
            _HistMinValue -= times * HistValuesRange;
            times++;

            for (int i = 0; i < _HistCount; i++)
            {
                ulong v = 0;
                for (int k = 0; k < times; k++)
                {
                    // The histogram is filled from its top end. Example: merge factor 3 means the
                    // new last bin is the sum of the old three top bins.
                    int p = _HistCount - 1 - times * i - k;
                    if (p < 0)
                        break;
                    v += _Hist[p];
                }
                // The write index is never below the lowest read index, so each old bin is read
                // before it is overwritten.
                _Hist[_HistCount - 1 - i] = v;
            }
        }

        /// <summary>
        /// Увеличить размер гистограммы в большую сторону.
        /// </summary>
        /// <param name="times">Кратность увеличения гистограммы в большую сторону.</param>
        private void IncreaseHistToMax(int times)
        {
            _HistMaxValue += times * HistValuesRange;
            times++;

            for (int i = 0; i < _HistCount; i++)
            {
                ulong v = 0;
                for (int k = 0; k < times; k++)
                {
                    // This is the mirror of IncreaseHistToMin: it fills from the bottom, and since
                    // reads are never below the write index, the merge can run in place.
                    int p = times * i + k;
                    if (p >= _HistCount)
                        break;
                    v += _Hist[p];
                }
                _Hist[i] = v;
            }
        }

        /// <summary>
        /// Выполнить перерасчет минимального и максимального уровня.
        /// </summary>
        private void RecalcMinMaxLevels()
        {
            RecalcMinLevel();
            RecalcMaxLevel();
        }

        /// <summary>
        /// Посчитать новый минимальный уровень.
        /// </summary>
        private void RecalcMinLevel()
        {
            // The scan starts at the mean bin, and with ties the lower bin wins because of <=, so
            // an empty half leaves the position at the mean.
            _MinLevelHistPos = _MeanPos;
            _MinCount = 0;
            _MinSum = 0;

            for (int i = _MeanPos - 1; i >= 0; i--)
            {
                if (_Hist[_MinLevelHistPos] <= _Hist[i])
                {
                    _MinLevelHistPos = i;
                }
                _MinCount += _Hist[i];
                // The double cast keeps large ulong counts multiplied by an index from overflowing
                // integer arithmetic.
                _MinSum += (double)_Hist[i] * i;
            }
        }

        /// <summary>
        /// Посчитать новый максимальный уровень.
        /// </summary>
        private void RecalcMaxLevel()
        {
            _MaxLevelHistPos = _MeanPos;
            _MaxCount = 0;
            _MaxSum = 0;

            // Only bins above the mean are scanned; with ties the higher bin wins.
            for (int i = _MeanPos + 1; i < _HistCount; i++)
            {
                if (_Hist[_MaxLevelHistPos] <= _Hist[i])
                {
                    _MaxLevelHistPos = i;
                }
                _MaxCount += _Hist[i];
                _MaxSum += (double)_Hist[i] * i;
            }
        }
    }
}
