using System;

namespace ValreNor.Math
{
    /// <summary>
    /// Statistics calculator
    /// </summary>
    public class StatisticsCalculator
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public StatisticsCalculator()
        {
            Reset();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets minimum peak value
        /// </summary>
        public float MinPeak { get; private set; }

        /// <summary>
        /// Gets maximum peak value
        /// </summary>
        public float MaxPeak { get; private set; }

        /// <summary>
        /// Gets minimum peak position
        /// </summary>
        public double MinPeakPos { get; private set; }

        /// <summary>
        /// Gets maximum peak position
        /// </summary>
        public double MaxPeakPos { get; private set; }

        /// <summary>
        /// Gets difference between minimum and maximum peak values
        /// </summary>
        public float Range
        {
            get { return MaxPeak - MinPeak; }
        }

        /// <summary>
        /// Gets average
        /// </summary>
        public float Average { get; private set; }

        /// <summary>
        /// Gets standard deviation
        /// </summary>
        public float StdDeviation { get; private set; }

        /// <summary>
        /// Gets effective value
        /// </summary>
        public float EffectiveValue { get; private set; }

        /// <summary>
        /// Gets wave integral
        /// </summary>
        public float Integral { get; private set; }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Reset internal data
        /// </summary>
        private void Reset()
        {
            MinPeak = float.NaN;
            MaxPeak = float.NaN;
            MinPeakPos = double.NaN;
            MaxPeakPos = double.NaN;
            Average = float.NaN;
            StdDeviation = float.NaN;
            EffectiveValue = float.NaN;
            Integral = float.NaN;
        }

        #endregion

        #region Public API

        /// <summary>
        /// Do the complete calculation
        /// </summary>
        /// <param name="values">values</param>
        /// <param name="start">Start array index</param>
        /// <param name="count">Number of elements in array process</param>
        /// <param name="xStart">X range start value</param>
        /// <param name="xDelta">Single cell X range</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public void Calculate(float[] values, int start, int count, double xStart, double xDelta)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            // start must be a valid index even when count is 0.
            if (start < 0 || start >= values.Length)
            {
                throw new ArgumentOutOfRangeException("start");
            }

            if (start < 0 || start >= values.Length)
            {
                throw new ArgumentOutOfRangeException("start");
            }
            if (count < 0 || (start + count) > values.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (xDelta <= 0)
            {
                throw new ArgumentOutOfRangeException("xDelta");
            }

            // Resets to NaN first, so an empty range leaves every statistic as NaN.
            Reset();

            if (count == 0)
            {
                return;
            }

            // Process first value
            var value = values[start];
            MinPeak = value;
            MaxPeak = value;
            var minPeakIndex = start;
            var maxPeakIndex = start;
            // Sums are kept in double so that float rounding does not build up over long arrays.
            var sum = (double)value;
            double sumSqr = value*value;

            // Process remaining values
            for (var i = 1; i < count; i++)
            {
                value = values[start + i];

                if (MinPeak > value)
                {
                    MinPeak = value;
                    minPeakIndex = start + i;
                }

                if (MaxPeak < value)
                {
                    MaxPeak = value;
                    maxPeakIndex = start + i;
                }

                // update sums
                sum += value;
                sumSqr += value*value;
            }

            // calc peak positions
            MinPeakPos = xStart + minPeakIndex*xDelta;
            MaxPeakPos = xStart + maxPeakIndex*xDelta;

            // calculate statistic characteristics
            var dataSumDiv = sum/count;
            var sumSqrDiv = sumSqr/count;

            // integral
            Integral = (float) ((sum - (values[start] + values[start + count - 1])*0.5)*xDelta);
            Average = (float) dataSumDiv;
            EffectiveValue = (float) System.Math.Sqrt(sumSqrDiv);
            // Population deviation from E[x²] - E[x]². Rounding can make this slightly negative
            // for near-constant data, which yields NaN.
            StdDeviation = (float) System.Math.Sqrt(sumSqrDiv - dataSumDiv*dataSumDiv);
        }

        #endregion
    }
}
