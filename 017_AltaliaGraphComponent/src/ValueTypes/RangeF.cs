/*
 * Represents a closed float interval with ordered bounds, unbounded by default, with fewer
 * operations than RangeD: no length, equality, cloning or scaling. NaN bounds in the constructor
 * become the matching infinity. The Min and Max setters carry the other bound along when they
 * would cross, and Union widens the range in place.
 */
using System;

namespace Altalia.GraphComponent.ValueTypes
{
    public class RangeF
    {
        private float _min;
        private float _max;

        public RangeF()
            : this(float.NegativeInfinity, float.PositiveInfinity)
        {
        }

        /// <summary>
        /// Bounds are sorted, so (3, 1) is stored as [1..3].
        /// </summary>
        public RangeF(float min, float max)
        {
            if (float.IsNaN(min))
            {
                min = float.NegativeInfinity;
            }

            if (float.IsNaN(max))
            {
                max = float.PositiveInfinity;
            }

            _min = Math.Min(min, max);
            _max = Math.Max(min, max);
        }

        public float Min
        {
            get
            {
                return _min;
            }

            set
            {
                if (float.IsNaN(value))
                {
                    value = float.NegativeInfinity;
                    return;
                }

                _min = value;

                if (_max < _min)
                {
                    _max = _min;
                }
            }
        }

        public float Max
        {
            get
            {
                return _max;
            }

            set
            {
                if (float.IsNaN(value))
                {
                    value = float.PositiveInfinity;
                    return;
                }

                _max = value;

                if (_min > _max)
                {
                    _min = _max;
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _min == _max;
            }
        }

        public bool Contains(float value)
        {
            // The float is widened to double for the NaN check, which gives the same answer; both
            // ends of the range are inclusive.
            if (double.IsNaN(value))
            {
                return false;
            }

            return _min <= value && value <= _max;
        }

        /// <summary>
        /// Goes through the Min and Max setters; lowering Min or raising Max never crosses the
        /// other bound, so only the compared bound changes.
        /// </summary>
        public void Union(RangeF range)
        {
            if (Min > range.Min)
            {
                Min = range.Min;
            }

            if (Max < range.Max)
            {
                Max = range.Max;
            }
        }

        public void Union(float value)
        {
            // A NaN value fails both comparisons and leaves the range unchanged; a value outside
            // the range stretches the nearer bound to it, e.g. 7 on [1..3] gives [1..7].
            if (Min > value)
            {
                Min = value;
            }

            if (Max < value)
            {
                Max = value;
            }
        }
    }
}
