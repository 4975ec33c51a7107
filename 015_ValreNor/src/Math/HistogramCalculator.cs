using System;

namespace ValreNor.Math
{
    /// <summary>
    /// Histogram calculation and analysis class
    /// </summary>
    public class HistogramCalculator
    {
        #region Internal constants

        // Minimal real difference
        private const double RangeEps = 4.940656e-318;

        #endregion

        #region Private Fields

        /// <summary>
        /// Kept so that, when no cell size is given, the samples seen before the range was known
        /// can be placed once it is.
        /// </summary>
        private double _firstValue; // The value of the first processing element

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="histCount">Number of histogram cells</param>
        public HistogramCalculator(int histCount) : this(histCount, double.NaN)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="histCount">Number of histogram cells</param>
        /// <param name="histDelta">The initial value of a single cell</param>
        public HistogramCalculator(int histCount, double histDelta)
        {
            // The full histogram is 4 × DefHistSize cells. For example, histCount 100 gives
            // DefHistSize 50 and 200 cells.
            DefHistSize = histCount/2;
            DefHistDelta = histDelta;
            FullHistSize = 4*DefHistSize;
            FullHist = new long[FullHistSize];
            HistIsValid = false;
            DataCount = 0;
            DataSum = 0;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reset calculation data
        /// </summary>
        public void Reset()
        {
            Array.Clear(FullHist, 0, FullHistSize);
            HistIsValid = false;
            DataCount = 0;
            DataSum = 0;
            DataMin = double.NaN;
            DataMax = double.NaN;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the histogram is valid
        /// </summary>
        public bool HistIsValid { get; private set; }

        /// <summary>
        /// Gets number of processed cells
        /// </summary>
        public long DataCount { get; private set; }

        /// <summary>
        /// Gets minimum of provided values
        /// </summary>
        public double DataMin { get; private set; }

        /// <summary>
        /// Gets maximum of provided values
        /// </summary>
        public double DataMax { get; private set; }

        /// <summary>
        /// Gets summary of provided values
        /// </summary>
        public double DataSum { get; private set; }

        /// <summary>
        /// Gets difference between minimum and maximum value
        /// </summary>
        public double DataRange
        {
            get
            {
                return DataMax - DataMin;
            }
        }

        /// <summary>
        /// Gets mean of provided values
        /// </summary>
        public double DataMean
        {
            get
            {
                return IsEmpty ? Double.NaN : DataSum/DataCount;
            }
        }

        /// <summary>
        /// Gets a value indicating whether no values were processed
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return DataCount < 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether data are constant
        /// </summary>
        public bool IsConst
        {
            get
            {
                return DataRange < RangeEps;
            }
        }

        /// <summary>
        /// Gets minimum of the histogram
        /// </summary>
        public double FullHistMin { get; private set; }

        /// <summary>
        /// Gets maximum of the histogram.
        /// </summary>
        public double FullHistMax { get; private set; }

        /// <summary>
        /// Gets difference between minimum and maximum value
        /// </summary>
        public double FullHistRange
        {
            get
            {
                return FullHistMax - FullHistMin;
            }
        }

        /// <summary>
        /// Gets a single cell in the histogram
        /// </summary>
        public double FullHistDelta { get; private set; }

        #endregion

        #region Public Histogram Fields

        /// <summary>
        /// Gets current size of the histogram
        /// </summary>
        public int FullHistSize { get; private set; }

        /// <summary>
        /// Gets array of values of the full histogram
        /// </summary>
        public long[] FullHist { get; private set; }

        /// <summary>
        /// Gets  default size of the histogram
        /// </summary>
        public int DefHistSize { get; private set; }

        /// <summary>
        /// Gets initial size of cell histogram
        /// </summary>
        public double DefHistDelta { get; private set; }

        #endregion

        #region Data

        /// <summary>
        /// Process next value
        /// </summary>
        /// <param name="value">Value for processing</param>
        /// <remarks>
        /// When an initial cell size is given, the histogram starts
        /// at the first value minus DefHistSize * 2 * DefHistDelta
        /// and the first value is placed in cell DefHistSize * 2,
        /// leaving space on both sides for processing the extended range
        /// </remarks>
        public void ProcessValue(double value)
        {
            // Invalid (NaN)
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return;
            }

            // Process statistics
            DataSum += value;
            DataCount++;

            // Initialize histogram
            if (DataCount == 1)
            {
                DataMin = value;
                DataMax = value;
                ProcessFirstValue(value);
                return;
            }

            // Update min max
            DataMin = System.Math.Min(DataMin, value);
            DataMax = System.Math.Max(DataMax, value);

            // Process histogram
            ProcessNextValue(value);
        }


        private void ProcessFirstValue(double value)
        {
            _firstValue = value;

            // Without an initial cell size the range stays unknown until two distinct values
            // arrive, and HistIsValid stays false.
            if (double.IsNaN(DefHistDelta))
            {
                return;
            }

            // Centres the first value in cell 2 × DefHistSize, with 2 × DefHistSize cells of room
            // on each side.
            FullHistMin = DataMin - DefHistDelta*2*DefHistSize;
            FullHistMax = DataMax + DefHistDelta*2*DefHistSize;
            FullHistDelta = DefHistDelta;
            FullHist[DefHistSize*2]++;
            HistIsValid = true;
        }

        private void ProcessNextValue(double value)
        {
            if (!HistIsValid)
            {
                // All values are still equal, so no range can be derived yet. They are counted in
                // DataCount and binned later.
                if (IsConst)
                {
                    return;
                }
                // Pads the data range by half its width on each side, so the data fill the middle
                // half of the cells.
                FullHistMin = DataMin - 0.5*DataRange;
                FullHistMax = DataMax + 0.5*DataRange;
                FullHistDelta = FullHistRange/FullHistSize;
                var bin = CalcHistIndex(value);
                FullHist[bin]++;
                bin = CalcHistIndex(_firstValue);
                // Every earlier value equalled the first value, so all but the current one go into
                // that value's cell in one step.
                FullHist[bin] += DataCount - 1;
                HistIsValid = true;
                return;
            }

            // Grouping
            if (DataMin < FullHistMin)
            {
                // The range grows by mult × 4 quarters in total, three quarters toward the
                // overflowing side. The new width is (mult + 1) times the old one, which is why
                // cells are merged mult + 1 at a time.
                var expand = 0.25*FullHistRange;
                var mult = 1 + (int) (System.Math.Abs(DataMin - FullHistMin)/(3*expand));
                FullHistMax += mult*expand;
                FullHistMin -= mult*3*expand;
                FullHistDelta = FullHistRange/FullHistSize;
                // Grouping is anchored at 3 × DefHistSize, the old minimum's new position. For
                // example, with mult 1 the old range fills cells 3/4 to the end, halved.
                GroupHist(mult + 1, 3*DefHistSize);
            }
            else if (DataMax > FullHistMax)
            {
                var expand = 0.25*FullHistRange;
                var mult = 1 + (int) (System.Math.Abs(DataMax - FullHistMax)/(3*expand));
                FullHistMax += mult*3*expand;
                FullHistMin -= mult*expand;
                FullHistDelta = FullHistRange/FullHistSize;
                // For upward growth the old minimum lands at DefHistSize, one quarter in.
                GroupHist(mult + 1, DefHistSize);
            }

            // Bound clamps the index, so a value still outside the range lands in an edge cell.
            var k = CalcHistIndex(value);
            FullHist[k]++;
        }

        /// <summary>
        /// Merges each run of `times` cells into one, moving outward from zeroPos so that the cell
        /// boundary at zeroPos keeps its value. Writes never pass reads, so the work is done in
        /// place.
        /// </summary>
        private void GroupHist(int times, int zeroPos)
        {
            if (times < 1)
            {
                throw new ArgumentOutOfRangeException("times");
            }

            long sum = 0;
            var binsToSum = 0;

            // Merge from center to right
            var writeBin = zeroPos;
            for (var readBin = zeroPos; readBin < FullHistSize; readBin++)
            {
                sum += FullHist[readBin];
                FullHist[readBin] = 0;
                binsToSum++;
                if (binsToSum == times)
                {
                    FullHist[writeBin] = sum;
                    writeBin++;
                    sum = 0;
                    binsToSum = 0;
                }
            }

            if (sum != 0) // Last merged bin
            {
                FullHist[writeBin] = sum;
            }

            // Merge from center to left
            sum = 0;
            binsToSum = 0;
            writeBin = zeroPos - 1;
            // Cells left of zeroPos are merged toward index 0 in the same way.
            for (var readBin = zeroPos - 1; readBin >= 0; readBin--)
            {
                sum += FullHist[readBin];
                FullHist[readBin] = 0;
                binsToSum++;
                if (binsToSum == times)
                {
                    FullHist[writeBin] = sum;
                    writeBin--;
                    sum = 0;
                    binsToSum = 0;
                }
            }

            if (sum != 0) // Last merged bin
            {
                FullHist[writeBin] = sum;
            }
        }

        #endregion

        #region Analysis

        /// <summary>
        /// Return histogram index from value
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>Histogram index</returns>
        public int CalcHistIndex(double value)
        {
            // Out-of-range values are clamped to the first or last cell rather than rejected.
            return MathLib.Bound((int) ((value - FullHistMin)/FullHistDelta), 0, FullHistSize - 1);
        }

        /// <summary>
        /// Return value from its histogram index
        /// </summary>
        /// <param name="index">Histogram index</param>
        /// <returns>Value</returns>
        public double CalcHistValue(int index)
        {
            // Returns the lower edge of the cell, not its centre.
            return index < 0 || index >= FullHistSize
                ? Double.NaN
                : FullHistMin + index*FullHistDelta;
        }

        /// <summary>
        /// Gets index of histogram median
        /// </summary>
        public int MedianPos
        {
            get
            {
                if (DataCount == 0 || !HistIsValid)
                {
                    return -1;
                }

                // Walks in from both ends until half the samples are passed on each side. The
                // median index is the midpoint of the two stops.
                var half = DataCount/2;

                // Find left position  
                var left = 0;
                var right = FullHist.Length;
                while (half > 0)
                {
                    half -= FullHist[left++];
                }

                // Find right position  
                half = DataCount/2;
                while (half > 0)
                {
                    half -= FullHist[--right];
                }

                // Find middle
                return (right + left)/2;
            }
        }

        /// <summary>
        /// Calc mean value in the interval
        /// </summary>
        /// <param name="start">interval first index</param>
        /// <param name="end">interval last index</param>
        public double CalcMean(int start, int end)
        {
            double sum = 0;
            long dataCount = 0;

            for (var i = start; i <= end; i++)
            {
                sum += FullHist[i]*CalcHistValue(i);
                dataCount += FullHist[i];
            }
            // An interval with no samples gives 0/0, which is NaN.
            return sum/dataCount;
        }

        /// <summary>
        /// Find the value of the histogram cell with the greatest count within a given range.
        /// </summary>
        /// <param name="start">interval first index</param>
        /// <param name="end">interval last index</param>
        /// <remarks>If multiple matches, the lowest index will be used</remarks>
        public double FindMax(int start, int end)
        {
            var index = start;

            // The strict < keeps the earliest index on ties.
            for (var i = start; i <= end; i++)
            {
                if (FullHist[index] < FullHist[i])
                {
                    index = i;
                }
            }

            return CalcHistValue(index);
        }

        /// <summary>
        /// Calculate probability with the range
        /// </summary>
        /// <param name="start">interval first index</param>
        /// <param name="end">interval last index</param>
        public double CalcProbability(int start, int end)
        {
            // Both ends are included, and the result is a fraction of all samples ever processed.
            double probability = 0;

            for (var i = start; i <= end; i++)
            {
                probability += FullHist[i];
            }

            return probability/DataCount;
        }

        #endregion
    }
}
