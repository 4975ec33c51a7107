/*
 * Tracks a time-like axis, deciding per data update whether to refit the whole view or scroll it
 * to one end. In logger mode GetTrackRange snaps ranges outward to multiples of TrackRange;
 * otherwise it returns a copy as the base does. Track replaces the base algorithm rather than
 * extending it. It compares each new range with the one from the previous call, kept in the shared
 * _oldRange, against the axis's current full range. The two settings are copied by the cloning
 * constructor and written after the base fields when serialized.
 */
using System;
using Altalia.Common;
using Altalia.GraphComponent.ValueTypes;
using Altalia.Serialization;

namespace Altalia.GraphComponent.Graph.Axes.Trackers
{
    public class AxisTimeTracker : AxisTracker
    {
        private static new readonly int TypeID = "GraphComponent.Axes.Trackers.AxisTimeTracker".GetHashCode();

        private const int Version = 1;
        /// <summary>
        /// Snapping step in logger mode and the width limit under which Track refits both ends.
        /// Zero turns snapping off and makes that limit always pass.
        /// </summary>
        protected double _trackRange;
        private bool _loggerMode;

        public AxisTimeTracker(Axis axis)
            : base(axis)
        {
        }

        /// <summary>
        /// The base constructor copies the enabled flag and a clone of the stored range; this
        /// copies the two settings.
        /// </summary>
        protected AxisTimeTracker(Axis axis, AxisTimeTracker template)
            : base(axis, template)
        {
            _trackRange = template._trackRange;
            _loggerMode = template._loggerMode;
        }

        public override AxisTracker Clone(Axis axis)
        {
            return new AxisTimeTracker(axis, this);
        }

        public double TrackRange
        {
            get
            {
                return _trackRange;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Non-negative value expected.");
                }

                _trackRange = value;
            }
        }

        public bool LoggerMode
        {
            get
            {
                return _loggerMode;
            }
            set
            {
                _loggerMode = value;
            }
        }

        /// <summary>
        /// With step 10, 23..47 becomes floor(2.3)*10 .. ceil(4.7)*10 = 20..50. A null range, or
        /// one whose Length Check.Valid rejects, yields 0..TrackRange.
        /// </summary>
        public override RangeD GetTrackRange(RangeD valueRange)
        {
            if (!_loggerMode)
                return base.GetTrackRange(valueRange);

            if (valueRange == null || !Check.Valid(valueRange.Length))
                return new RangeD(0, _trackRange);

            if (_trackRange == 0) return valueRange.Clone();
            return new RangeD(
                Math.Floor(valueRange.Min / _trackRange) * _trackRange,
                Math.Ceiling(valueRange.Max / _trackRange) * _trackRange);
        }

        /// <summary>
        /// The stored range is replaced before any early return, so even a call while disabled or
        /// with an empty range becomes the reference for the next call.
        /// </summary>
        public override Result Track(RangeD newRange)
        {
            RangeD oldRange = _oldRange;
            _oldRange = newRange;

            if (!_enabled) return Result.NoTrack;
            if (newRange == null || newRange.IsEmpty) return Result.NoTrack;
            if (newRange.Equals(oldRange)) return Result.NoTrack;

            // Показываемый диапазон выводимых значений (в интерпретации оси).
            int minScreenBound = _axis.Bound;
            int screenLength = _axis.Length - _axis.Bound;

            // Coord'ы, в которые попадают концы нового диапазона картинки (в пикселах на оси).
            int newMinCoord = (int)Math.Round(_axis.ValueToScreenSaturated(newRange.Min));
            int newMaxCoord = (int)Math.Round(_axis.ValueToScreenSaturated(newRange.Max));

            // True when the new range covers fewer pixels than the axis offers, so the view is
            // refitted on both sides.
            bool rulingBoundWasChanged = newMaxCoord - newMinCoord < screenLength - minScreenBound;

            // Актуальный полный диапазон значений (в интерпретации оси).
            var currentRange = new RangeD(_axis.MinValue, _axis.MaxValue);

            // No usable previous range: treat as first data and refit.
            bool scrollByMax = oldRange == null || oldRange.IsEmpty;
            bool oldInCurrent = oldRange != null && currentRange.Contains(oldRange);
            // Any of these makes both scroll flags true, so the view is reset to exactly the new
            // range.
            bool looseX =
                scrollByMax ||
                rulingBoundWasChanged ||
                (
                    oldInCurrent &&
                    (
                        _trackRange == 0 ||
                        newRange.Max - newRange.Min <= _trackRange
                    )
                );

            // Определим, нужно ли скроллировать на левую границу
            bool scrollByMin = looseX || (
                oldRange != null &&
                oldRange.Min > newRange.Min &&
                oldRange.Min >= currentRange.Min);

            // Определим, нужно ли скроллировать на правую границу
            bool scrollByMax2 = looseX || (
                oldRange != null &&
                oldRange.Max < newRange.Max &&
                oldRange.Max <= currentRange.Max);
            //===========================================
            if (scrollByMin && scrollByMax2)
            {
                // Обновляем границы окна просмотра
                _axis.SetView(
                    newRange.Min, newRange.Max,
                    minScreenBound, screenLength);

                return Result.TrackBoth;
            }
            // Shifts the view by the pixel distance between the new maximum and the right edge,
            // keeping scale.
            if (scrollByMax2)
            {
                // Скроллируем до конца
                _axis.ScrollView(_axis.ValueToScreen(newRange.Max) - screenLength);

                return Result.TrackMax;
            }
            // Same shift, aligning the new minimum with the left bound.
            if (scrollByMin)
            {
                // Скроллируем до начала
                _axis.ScrollView(_axis.ValueToScreen(newRange.Min) - minScreenBound);

                return Result.TrackMin;
            }
            return Result.NoTrack;
        }


        #region ISerializer Members

        protected AxisTimeTracker() { }

        public override int GetVersion()
        {
            return Version;
        }

        public override int GetTypeId()
        {
            return TypeID;
        }

        public override int GetSize()
        {
            // Must equal the bytes SerializeProperties writes, including the version written again
            // after the base fields.
            return base.GetSize() +
                Serializer.GetSize(Version) +
                Serializer.GetSize(_trackRange) +
                Serializer.GetSize(_loggerMode);
        }

        /// <summary>
        /// Write order is base fields, version, step, mode; DeserializeProperties reads in this
        /// same order.
        /// </summary>
        public override void SerializeProperties(Serializer s)
        {
            base.SerializeProperties(s);

            s.Write(Version);
            s.Write(_trackRange);
            s.Write(_loggerMode);
        }

        public override void DeserializeProperties(Deserializer s)
        {
            base.DeserializeProperties(s);

            // A stored version below 1 leaves both settings at their defaults.
            if (s.ReadInt32() >= 1)
            {
                _trackRange = s.ReadDouble();
                _loggerMode = s.ReadBoolean();
            }
        }

        #endregion
    }
}
