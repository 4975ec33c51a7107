/*
 * Represents a closed interval of doubles whose bounds stay ordered, with an unbounded range by
 * default. Constructors replace NaN bounds with the matching infinity and sort the two values. The
 * Min and Max setters push the other bound along when they would cross it. The union, inflate,
 * offset, scale and invert operations change this same object rather than returning a new one, and
 * Clone gives an independent copy.
 */
using System;
using Altalia.Common;

namespace Altalia.GraphComponent.ValueTypes
{
    public class RangeD
    {
        protected double _min;
        protected double _max;

        public RangeD()
            : this(double.NegativeInfinity, double.PositiveInfinity)
        {
        }

        public RangeD(RangeD template)
            : this(template._min, template._max)
        {
        }

        /// <summary>
        /// Example: (5, 2) is stored as [2..5], and (NaN, 3) as [-Infinity..3].
        /// </summary>
        public RangeD(double min, double max)
        {
            if (double.IsNaN(min))
            {
                min = double.NegativeInfinity;
            }

            if (double.IsNaN(max))
            {
                max = double.PositiveInfinity;
            }

            _min = Math.Min(min, max);
            _max = Math.Max(min, max);
        }

        public RangeD Clone()
        {
            return new RangeD(this);
        }

        public void CopyFrom(RangeD range)
        {
            _min = range._min;
            _max = range._max;
        }

        public double Min
        {
            get
            {
                return _min;
            }

            set
            {
                if (double.IsNaN(value))
                {
                    value = double.NegativeInfinity;
                    return;
                }

                _min = value;

                // Raising Min past Max drags Max with it: setting Min to 7 on [2..5] gives [7..7].
                if (_max < _min)
                {
                    _max = _min;
                }
            }
        }

        public double Max
        {
            get
            {
                return _max;
            }

            set
            {
                if (double.IsNaN(value))
                {
                    value = double.PositiveInfinity;
                    return;
                }

                _max = value;

                // Lowering Max below Min drags Min with it: setting Max to 1 on [2..5] gives
                // [1..1].
                if (_min > _max)
                {
                    _min = _max;
                }
            }
        }

        public double Length
        {
            get
            {
                return _max - _min;
            }
        }

        /// <summary>
        /// A range collapsed to one point counts as empty even though Contains still accepts that
        /// point.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _min == _max;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            RangeD range = obj as RangeD;
            if (range == null)
            {
                return false;
            }

            // Bounds are compared exactly, so ranges that differ only by rounding are not equal.
            return _min == range._min && _max == range._max;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("[{0}..{1}]", _min, _max);
        }

        public bool Contains(double value)
        {
            if (double.IsNaN(value))
            {
                return false;
            }

            // Both ends are inclusive, and NaN is rejected before the comparison.
            return _min <= value && value <= _max;
        }

        public bool Contains(RangeD range)
        {
            if (range == null)
            {
                return false;
            }

            // True when the argument lies entirely inside this range, ends included; a null
            // argument gives false.
            return _min <= range._min && range._max <= _max;
        }

        /// <summary>
        /// Widens this range in place to cover the argument; a null argument leaves it unchanged.
        /// </summary>
        public void Union(RangeD range)
        {
            if (range == null)
            {
                return;
            }

            if (_min > range._min)
            {
                _min = range._min;
            }

            if (_max < range._max)
            {
                _max = range._max;
            }
        }

        public void Union(double value)
        {
            // Values that Check.Valid rejects are ignored rather than stretching the range.
            if (!Check.Valid(value))
            {
                return;
            }

            if (_min > value)
            {
                _min = value;
            }

            if (_max < value)
            {
                _max = value;
            }
        }

        public void Inflate(double amount)
        {
            if (!Check.Valid(amount))
            {
                throw new ArgumentException("Specified amount is not valid.", "amount");
            }

            // A negative amount shrinks the range from both ends; if twice the amount exceeds the
            // length, the bounds would cross, so the range collapses to its midpoint instead. On
            // [0..10], -2 gives [2..8], but -6 needs 12 > 10 and gives [5..5].
            if (amount < 0 && Length < -(amount + amount))
            {
                _min = _max = (_min + _max) / 2;
            }
            else
            {
                _min -= amount;
                _max += amount;
            }
        }

        /// <summary>
        /// Shifts both bounds by the same amount, keeping the length.
        /// </summary>
        public void Offset(double value)
        {
            _min += value;
            _max += value;
        }

        public void Multiply(double value)
        {
            _min *= value;
            _max *= value;

            // A negative factor reverses the order of the bounds, so they are swapped back: [1..3]
            // times -2 gives -2 and -6, stored as [-6..-2].
            if (value < 0)
            {
                double exch = _max;
                _max = _min;
                _min = exch;
            }
        }

        /// <summary>
        /// Mirrors the range around zero while keeping the order: [1..3] becomes [-3..-1].
        /// </summary>
        public void Invert()
        {
            double exch = -_max;
            _max = -_min;
            _min = exch;
        }
    }
}
