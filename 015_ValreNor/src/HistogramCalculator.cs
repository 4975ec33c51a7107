/*
 * Builds a running histogram of a stream of doubles, plus count, sum, minimum and maximum, in
 * FullHistSize bins spanning FullHistMin to FullHistMax. AddValue either centres the range on the
 * first value when a fixed bin width is given, or waits for a second distinct value and then spans
 * twice the data range. When a later value falls outside, the range is widened around a fixed
 * quarter point and GroupHist merges the existing counts. CalcHistIndex and CalcHistValue map
 * between values and bins, and MedianPos and CalcMean read the counts back.
 */
using System;

namespace ValreNor
{
    public class HistogramCalculator
    {
        protected long[] _FullHist;
        private const double RangeEps = 4.940656E-318;

        #region Public

        public HistogramCalculator(int histCount) : this(histCount, double.NaN) { }
        /// <summary>
        /// histCount is halved into DefHistSize, and the array holds four times that: 100 gives
        /// DefHistSize 50 and 200 bins, and an odd count loses one. A NaN histDelta means the bin
        /// width comes from the data.
        /// </summary>
        public HistogramCalculator(int histCount, double histDelta)
        {
            DefHistSize = histCount / 2;
            DefHistDelta = histDelta;

            FullHistSize = 4 * DefHistSize;
            _FullHist = new long[FullHistSize];

            HistIsValid = false;
            DataCount = 0;
            DataSum = 0;
        }

        /// <summary>
        /// Only the counts and validity are cleared; the next AddValue takes the DataCount == 1
        /// path, which sets the minimum, maximum and range anew.
        /// </summary>
        public virtual void Reset()
        {
            Array.Clear(_FullHist, 0, FullHistSize);

            HistIsValid = false;
            DataCount = 0;
            DataSum = 0;
        }

        public double DataMin { get; private set; }
        public double DataMax { get; private set; }
        public double DataRange { get => DataMax-DataMin; }
        public long DataCount { get; private set; }
        public double DataSum { get; private set; }
        public double DataMean { get => (DataCount != 0) ? DataSum / DataCount : double.NaN; }


        public double FullHistMin { get; private set; }
        public double FullHistMax { get; private set; }
        public double FullHistRange { get => FullHistMax - FullHistMin; }
        public double FullHistDelta { get; private set; }

        public int FullHistSize { get; private set; }
        public long[] FullHist { get => _FullHist; }

        public int DefHistSize { get; private set; }
        public double DefHistDelta { get; private set; }
        public bool HistIsValid { get; private set; }

        public virtual void AddValue(double value)
        {
            //Игнорируем пустые значения
            if (double.IsNaN(value) || double.IsInfinity(value)) return;

            DataSum += value;
            DataCount++;

            if (DataCount == 1)
            {
                _firstValue = value;

                DataMin = value;
                DataMax = value;
                if (!double.IsNaN(DefHistDelta))
                {
                    // With DefHistSize 50 and delta 0.1, the range is value ± 10 over 200 bins of
                    // width 0.1, and the first value lands in the middle bin, 100.
                    FullHistMin = DataMin - DefHistDelta * 2 * DefHistSize;
                    FullHistMax = DataMax + DefHistDelta * 2 * DefHistSize;
                    FullHistDelta = DefHistDelta;
                    _FullHist[DefHistSize * 2]++;
                    HistIsValid = true;
                }
                return;
            }

            DataMin = Math.Min(DataMin, value);
            DataMax = Math.Max(DataMax, value);

            int hi = 0;

            if (!HistIsValid)
            {
                //Если судя по всему в выборке одни и же числа - гистограмму не строим
                if (DataRange < RangeEps) return;

                // The data then fills the middle half of the bins: values 10 and 20 give a range
                // of 5 to 25. Earlier values all lay within RangeEps of _firstValue, so they go
                // into its bin as one block.
                FullHistMin = DataMin - 0.5 * DataRange;
                FullHistMax = DataMax + 0.5 * DataRange;
                FullHistDelta = FullHistRange / FullHistSize;

                hi = CalcHistIndex(value);
                _FullHist[hi]++;

                hi = CalcHistIndex(_firstValue);
                _FullHist[hi] += DataCount - 1;

                HistIsValid = true;
                return;
            }

            //Выход за пределы диапазона гистограммы
            if (DataMin < FullHistMin)
            {
                double dFullHistRange = 0.25 * FullHistRange;
                // q is a quarter of the range, and the range grows by 4·q·times, so it becomes
                // (times + 1) times as wide, with three quarters of the growth below. The value at
                // bin 3·DefHistSize stays on that bin's edge, so merging groups of times + 1 bins
                // outward from it keeps the old counts aligned. times is chosen so the new edge
                // passes DataMin.
                int times = 1 + (int)(Math.Abs(DataMin - FullHistMin) / (3 * dFullHistRange));

                FullHistMax += times * dFullHistRange;
                FullHistMin -= times * 3 * dFullHistRange;
                FullHistDelta = this.FullHistRange / FullHistSize;

                GroupHist(times + 1, 3*DefHistSize);
            }
            else if (DataMax > FullHistMax)
            {
                double dFullHistRange = 0.25 * FullHistRange;
                // Mirror of the case above: the anchor is bin DefHistSize, the quarter point, and
                // three quarters of the growth go above FullHistMax.
                int times = 1 + (int)(Math.Abs(DataMax - FullHistMax) / (3* dFullHistRange));

                FullHistMax += times * 3 * dFullHistRange;
                FullHistMin -= times * dFullHistRange;
                FullHistDelta = FullHistRange / FullHistSize;

                GroupHist(times + 1, DefHistSize);
            }

            hi = CalcHistIndex(value);
            _FullHist[hi]++;
        }
        #endregion  Public

        #region Protected
        /// <summary>
        /// Sums each run of times adjacent bins into one, working outward from zeroPos in both
        /// directions so bin zeroPos stays put. With times 2, bins 150 and 151 go into 150, 152 and
        /// 153 into 151, and 149 and 148 into 149. Each write lands in a slot already read, and a
        /// final partial group is kept.
        /// </summary>
        private void GroupHist(int times, int zeroPos)
        {
            if (times < 1) throw new ArgumentOutOfRangeException(nameof(times));

            long temp = 0;
            int ti = 0;

            int putPos = zeroPos;

            for (int getPos = zeroPos; getPos < FullHistSize; getPos++)
            {
                temp += _FullHist[getPos];
                _FullHist[getPos] = 0;

                ti++;
                if (ti == times)
                {
                    _FullHist[putPos] = temp;
                    putPos++;

                    temp = 0;
                    ti = 0;
                }
            }
            if (temp != 0) _FullHist[putPos] = temp;

            temp = 0;
            ti = 0;
            putPos = zeroPos - 1;

            for (int getPos = zeroPos - 1; getPos >= 0; getPos--)
            {
                temp += _FullHist[getPos];
                _FullHist[getPos] = 0;

                ti++;
                if (ti == times)
                {
                    _FullHist[putPos] = temp;
                    putPos--;

                    temp = 0;
                    ti = 0;
                }
            }
            if (temp != 0) _FullHist[putPos] = temp;
        }

        /// <summary>
        /// Used only to place, as one block, the values seen before the histogram became valid.
        /// </summary>
        private double _firstValue;
        #endregion Protected

        #region Calculation
        /// <summary>
        /// A value outside the range gives a raw index outside the array, which is passed to
        /// MathLib.Bound with 0 and FullHistSize - 1 as the limits.
        /// </summary>
        public int CalcHistIndex(double value)
        {
            return MathLib.Bound((int)((value - FullHistMin) / FullHistDelta), 0, FullHistSize - 1);
        }

        /// <summary>
        /// Returns the lower edge of the bin, not its centre.
        /// </summary>
        public double CalcHistValue(int index)
        {
            if (index < 0 || index >= FullHistSize) return double.NaN;
            return FullHistMin + index * FullHistDelta;
        }

        /// <summary>
        /// Walks in from each end until half the data count is used up, then averages the two stop
        /// points. With DataCount 1, half is 0, neither loop runs, and the result is FullHistSize /
        /// 2. Returns -1 while no histogram exists.
        /// </summary>
        public int MedianPos
        {
            get
            {
                if (DataCount == 0 || !HistIsValid) return -1;

                long dataCount = DataCount / 2;
                int index1 = 0;
                int index2 = _FullHist.Length;

                while (dataCount > 0)
                    dataCount -= _FullHist[index1++];

                dataCount = DataCount / 2;
                while (dataCount > 0)
                    dataCount -= _FullHist[--index2];

                return (index2 + index1) / 2;
            }
        }

        /// <summary>
        /// Weights each bin over start..end inclusive by its lower edge; a span with no counts
        /// gives 0/0, which is NaN.
        /// </summary>
        public double CalcMean(int start, int end)
        {
            double sum = 0;
            long count = 0;

            for (int i = start; i <= end; i++)
            {
                sum += _FullHist[i] * CalcHistValue(i);
                count += _FullHist[i];
            }
            return sum /= count;
        }
        #endregion
    }
}
