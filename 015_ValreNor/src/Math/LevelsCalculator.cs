/*
 * Derives a low and a high level from a HistogramCalculator. Update trims about 1% of the counts
 * from each end of the bins and splits the remaining span at its midpoint bin. Each level is then
 * either a weighted mean of its half or, through FindLevel, the tallest bin of a heavily filled
 * fifth of that half. The 5% and 10% properties are recomputed on each read from HighLevel and
 * LowLevel.
 */
using System;
using System.Collections.Generic;

namespace ValreNor.Math
{
    /// <summary>
    /// Class for calculation values levels
    /// </summary>
    public class LevelsCalculator
    {
        #region Private Fields

        /// <summary>
        /// Trimmed lower and upper bin indices, set by UpdateDataMinMax_1pct and read right after
        /// it in Update.
        /// </summary>
        private int _dataMinPos_1Pct;
        private int _dataMaxPos_1Pct;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hist">Histogram</param>
        /// <exception cref="ArgumentNullException"/>
        public LevelsCalculator(HistogramCalculator hist)
        {
            if (hist == null)
            {
                throw new ArgumentNullException("hist");
            }
            Histogram = hist;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets histogram
        /// </summary>
        public HistogramCalculator Histogram { get; private set; }

        /// <summary>
        /// Gets 100% level - based on 1% data range
        /// </summary>
        public double HighLevel_1pct { get; private set; }

        /// <summary>
        /// Gets 0% level - based on 1% data range
        /// </summary>
        public double LowLevel_1pct { get; private set; }

        /// <summary>
        /// Gets level range - based on 1% data range
        /// </summary>
        public double LevelRange_1pct
        {
            get { return HighLevel_1pct - LowLevel_1pct; }
        }

        /// <summary>
        /// Gets 100% level
        /// </summary>
        public double HighLevel { get; private set; }

        /// <summary>
        /// Gets 0% level
        /// </summary>
        public double LowLevel { get; private set; }

        /// <summary>
        /// Gets level range
        /// </summary>
        public double LevelRange
        {
            get { return HighLevel - LowLevel; }
        }

        /// <summary>
        /// Gets 95% level
        /// </summary>
        public double HighLevel_5pct
        {
            // 0.05f is a float constant widened to double; with LowLevel 10 and HighLevel 110 this
            // gives about 105, and LowLevel_5pct gives about 15.
            get { return HighLevel - 0.05f*LevelRange; }
        }

        /// <summary>
        /// Gets 5% level
        /// </summary>
        public double LowLevel_5pct
        {
            get { return LowLevel + 0.05f*LevelRange; }
        }

        /// <summary>
        /// Gets level range
        /// </summary>
        public double LevelRange_5pct
        {
            get { return HighLevel_5pct - LowLevel_5pct; }
        }

        /// <summary>
        /// Gets 90% level
        /// </summary>
        public double HighLevel_10pct
        {
            get { return HighLevel - 0.1f*LevelRange; }
        }

        /// <summary>
        /// Gets 10% level
        /// </summary>
        public double LowLevel_10pct
        {
            get { return LowLevel + 0.1f*LevelRange; }
        }

        /// <summary>
        /// Gets level range
        /// </summary>
        public double LevelRange_10pct
        {
            get { return HighLevel_10pct - LowLevel_10pct; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Process 1st, 99th percentile values search
        /// </summary>
        private void UpdateDataMinMax_1pct()
        {
            // The walk starts at the bins that hold the extreme values, then each end moves inward
            // until at least 1% of the values have been passed.
            _dataMinPos_1Pct = Histogram.CalcHistIndex(Histogram.DataMin);
            _dataMaxPos_1Pct = Histogram.CalcHistIndex(Histogram.DataMax);

            // This is integer division, so below 200 values the share is under 2, no trimming is
            // done, and the positions stay on the extreme bins.
            var dataCountRound = Histogram.DataCount/100;
            if (dataCountRound < 2)
            {
                return;
            }

            long d = 0;
            do
            {
                // Post-increment leaves the index one past the bin that met the threshold; for
                // example, DataCount 1000 needs 10, and counts 4, 3, 5 starting at bin b stop with
                // the index at b+3.
                d += Histogram.FullHist[_dataMinPos_1Pct++];
            } while (d < dataCountRound);

            d = 0;
            do
            {
                d += Histogram.FullHist[_dataMaxPos_1Pct--];
            } while (d < dataCountRound);

            // Step back onto the last bin summed on each side, so in that example the low position
            // ends at b+2.
            _dataMinPos_1Pct--;
            _dataMaxPos_1Pct++;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Update data
        /// </summary>
        public void Update()
        {
            // No levels are produced without a valid, non-empty, non-constant histogram; NaN here
            // also makes every derived 5% and 10% property NaN.
            if (!Histogram.HistIsValid || Histogram.IsEmpty || Histogram.IsConst)
            {
                HighLevel_1pct = Double.NaN;
                LowLevel_1pct = Double.NaN;
                HighLevel = Double.NaN;
                LowLevel = Double.NaN;
                return;
            }

            UpdateDataMinMax_1pct();
            HighLevel_1pct = Histogram.CalcHistValue(_dataMaxPos_1Pct);
            LowLevel_1pct = Histogram.CalcHistValue(_dataMinPos_1Pct);

            // Midpoint bin index, rounded down, that divides the span into a high half and a low
            // half.
            var median = (_dataMaxPos_1Pct + _dataMinPos_1Pct)/2;

            // For spans under 4 bins, each level is a count-weighted mean of bin values and both
            // halves share the median bin; for example, positions 10 and 12 give median 11, with
            // means over bins 11..12 and 10..11.
            if (System.Math.Abs(_dataMaxPos_1Pct - _dataMinPos_1Pct) < 4)
            {
                HighLevel = Histogram.CalcMean(median, _dataMaxPos_1Pct);
                LowLevel = Histogram.CalcMean(_dataMinPos_1Pct, median);
            }
            else
            {
                // Otherwise the median bin is left out, and the high level is searched in the
                // upper half with dir true while the low level is searched in the lower half with
                // dir false.
                HighLevel = FindLevel(median + 1, _dataMaxPos_1Pct, true);
                LowLevel = FindLevel(_dataMinPos_1Pct, median - 1, false);
            }
        }

        /// <summary>
        /// Find high/low level
        /// </summary>
        /// <param name="start">Interval first index</param>
        /// <param name="end">Interval last index</param>
        /// <param name="dir">Level search direction</param>
        /// <returns>Found level</returns>
        private double FindLevel(int start, int end, bool dir)
        {
            var levelIndexStart = start;
            var levelIndexEnd = end;

            // When end - start is under 5, the range is not split and FindMax searches all of it.
            var block = (end - start)/5.0; // 5 block

            if (block >= 1)
                // Splitting [start, end] level to 5 block
            {
                var blockProbabilities = new double[5];
                double sumBlockProbability = 0;

                for (var i = 0; i < 5; i++)
                {
                    // Block bounds are truncated from start + block*i, so neighbouring blocks
                    // share their boundary bin; for example, start 20 and end 30 give blocks
                    // 20-22, 22-24, 24-26, 26-28 and 28-30.
                    blockProbabilities[i] = Histogram.CalcProbability((int) (start + block*i),
                        (int) (start + block*(i + 1)));
                    sumBlockProbability += blockProbabilities[i];
                }

                var indexListOfMaxProbability = new List<int>();

                for (var i = 0; i < 5; i++)
                {
                    // Dividing by the sum makes the five shares add up to 1 (boundary bins count
                    // in two blocks), so at most two blocks can reach 0.35.
                    blockProbabilities[i] /= sumBlockProbability;

                    if (blockProbabilities[i] >= 0.35)
                    {
                        indexListOfMaxProbability.Add(i);
                    }
                }

                // find level from max block
                if (indexListOfMaxProbability.Count > 0)
                {
                    // Default to the lowest qualifying block; the high level (dir true) takes the
                    // highest one instead.
                    levelIndexStart = (int) (start + block*indexListOfMaxProbability[0]);
                    levelIndexEnd = (int) (start + block*(indexListOfMaxProbability[0] + 1));

                    if ((indexListOfMaxProbability.Count > 1) & dir)
                    {
                        levelIndexStart = (int) (start + block*indexListOfMaxProbability[indexListOfMaxProbability.Count - 1]);
                        levelIndexEnd = (int) (start + block*(indexListOfMaxProbability[indexListOfMaxProbability.Count - 1] + 1));
                    }
                }
                else
                {
                    // Fallback to blocks holding at least 5%; because the shares sum to 1, one of
                    // them holds at least 0.2 whenever the range has any counts, so the list is
                    // not empty then.
                    indexListOfMaxProbability.Clear();
                    for (var i = 0; i < 5; i++)
                    {
                        if (blockProbabilities[i] >= 0.05)
                        {
                            indexListOfMaxProbability.Add(i);
                        }
                    }
                    levelIndexStart = (int) (start + block*indexListOfMaxProbability[0]);
                    levelIndexEnd = (int) (start + block*(indexListOfMaxProbability[0] + 1));
                    if ((indexListOfMaxProbability.Count > 1) & dir)
                    {
                        levelIndexStart = (int) (start + block*indexListOfMaxProbability[indexListOfMaxProbability.Count - 1]);
                        levelIndexEnd = (int) (start + block*(indexListOfMaxProbability[indexListOfMaxProbability.Count - 1] + 1));
                    }
                }
            }

            // Returns the tallest bin in the chosen range, lowest index on ties, as its lower edge
            // FullHistMin + index*FullHistDelta.
            return Histogram.FindMax(levelIndexStart, levelIndexEnd);
        }

        #endregion
    }
}
