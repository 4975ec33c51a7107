/*
 * Widens an axis range outward to whole powers of ten, then tracks the widened range through the
 * base tracker's logic. The base class does all view updates and serialization; this subclass
 * writes no extra fields, so its stream matches the base layout plus its own type id and version.
 */
using System;
using Altalia.Common;
using Altalia.GraphComponent.ValueTypes;
using Altalia.Serialization;

namespace Altalia.GraphComponent.Graph.Axes.Trackers
{
    public class AxisLog10Tracker : AxisTracker
    {
        private static new readonly int TypeID = "GraphComponent.Axes.Trackers.AxisLog10Tracker".GetHashCode();

        private const int Version = 1;

        public AxisLog10Tracker(Axis axis)
            : base(axis)
        {
        }

        protected AxisLog10Tracker(Axis axis, AxisLog10Tracker template)
            : base(axis, template)
        {
        }

        public override AxisTracker Clone(Axis axis)
        {
            return new AxisLog10Tracker(axis, this);
        }

        /// <summary>
        /// Rounds Max up and Min down on a log10 scale, each only if Check.Valid accepts it.
        /// Example: 0.04..350 gives log10 values -1.398 and 2.544, floor -2 and ceiling 3, so
        /// 0.01..1000. A Min of 0 gives Math.Log10 of negative infinity, and Math.Pow turns that
        /// back into 0.
        /// </summary>
        public override RangeD GetTrackRange(RangeD valueRange)
        {
            if (valueRange == null) return null;

            RangeD trackRange = valueRange.Clone();
            if (Check.Valid(valueRange.Max))
                trackRange.Max = Math.Pow(10, Math.Ceiling(Math.Log10(trackRange.Max)));
            if (Check.Valid(valueRange.Min))
                trackRange.Min = Math.Pow(10, Math.Floor(Math.Log10(trackRange.Min)));
            return trackRange;
        }

        /// <summary>
        /// Widening happens before the base compares with its stored range, so the stored range
        /// holds the widened values.
        /// </summary>
        public override Result Track(RangeD newRange)
        {
            return base.Track(GetTrackRange(newRange));
        }


        #region ISerializer Members

        protected AxisLog10Tracker() { }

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
            return base.GetSize();
        }

        public override void SerializeProperties(Serializer s)
        {
            base.SerializeProperties(s);
        }

        public override void DeserializeProperties(Deserializer s)
        {
            base.DeserializeProperties(s);
        }

        #endregion
    }
}
