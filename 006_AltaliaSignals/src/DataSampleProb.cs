/*
 * A time-stamped sample that carries a minimum, average and maximum value, which round-trips
 * through a fixed 20-byte binary record. Readers pick one of the three values through a request
 * goal. A NaN-style average marks a gap in the signal, called a discontinuity. Samples compare by
 * time for ordering.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Altalia.Common;

namespace Altalia.Signals
{
    [DebuggerDisplay("({Time};{ValueAverage};({ValueMin}-{ValueMax}))")]
    public struct DataSampleProb : IDataStruct
    {
        public double Time;
        public float ValueMin;
        public float ValueAverage;
        public float ValueMax;

        /// <summary>
        /// Only Min and Max map to their own fields; every other goal, including any added later,
        /// gets the average.
        /// </summary>
        public float Value(RequestGoal type)
        {
            switch (type)
            {
                case RequestGoal.Min:
                    return ValueMin;
                case RequestGoal.Max:
                    return ValueMax;
                default:
                    return ValueAverage;
            }
        }

        public uint SizeOf()
        {
            return SizeOfStatic();
        }

        public static uint SizeOfStatic()
        {
            // A double plus three floats makes 20 bytes, the exact stride used by the byte
            // constructors, Reinit and GetAsByte.
            return 8 + 4 + 4 + 4;
        }

        /// <summary>
        /// A plain value becomes a degenerate range whose minimum, average and maximum are all
        /// equal.
        /// </summary>
        public DataSampleProb(double time, float value) : this(time, value, value, value)
        {
        }

        public DataSampleProb(double time, float valueMin, float valueAver, float valueMax)
        {
            ValueMin = valueMin;
            ValueAverage = valueAver;
            ValueMax = valueMax;
            Time = time;
        }


        public DataSampleProb(byte[] buffer) : this(buffer, 0)
        {
        }
        /// <summary>
        /// Reads fields in the order Time, min, average, max, in host byte order. For example,
        /// offset 40 reads Time from bytes 40–47 and max from bytes 56–59. The buffer must hold
        /// offset+20 bytes, or BitConverter throws.
        /// </summary>
        public DataSampleProb(byte[] buffer, int offset)
        {
            Time = BitConverter.ToDouble(buffer, offset);
            offset += 8;
            ValueMin = BitConverter.ToSingle(buffer, offset);
            offset += 4;
            ValueAverage = BitConverter.ToSingle(buffer, offset);
            offset += 4;
            ValueMax = BitConverter.ToSingle(buffer, offset);
        }

        public void Reinit(byte[] buffer)
        {
            Reinit(buffer, 0);
        }

        public void ShiftTime(double offset)
        {
            Time += offset;
        }

        /// <summary>
        /// Same decoding as the buffer constructor, but it overwrites this instance in place.
        /// </summary>
        public void Reinit(byte[] buffer, int offset)
        {
            Time = BitConverter.ToDouble(buffer, offset);
            offset += 8;
            ValueMin = BitConverter.ToSingle(buffer, offset);
            offset += 4;
            ValueAverage = BitConverter.ToSingle(buffer, offset);
            offset += 4;
            ValueMax = BitConverter.ToSingle(buffer, offset);
        }

        /// <summary>
        /// Writes the same layout the constructors read back. CopyTo throws if fewer than 20 bytes
        /// remain after offset.
        /// </summary>
        public void GetAsByte(ref byte[] buffer, int offset)
        {
            BitConverter.GetBytes(Time).CopyTo(buffer, offset);
            offset += 8;
            BitConverter.GetBytes(ValueMin).CopyTo(buffer, offset);
            offset += 4;
            BitConverter.GetBytes(ValueAverage).CopyTo(buffer, offset);
            offset += 4;
            BitConverter.GetBytes(ValueMax).CopyTo(buffer, offset);
        }

        /// <summary>
        /// Only the average decides whether the sample is a gap; the min and max are ignored.
        /// </summary>
        public bool IsDiscontinuity { get { return !Check.Valid(ValueAverage); } }

        public static DataSampleProb Discontinuity { get { return new DataSampleProb(0, Single.NaN); } }

        public static DataSampleProb CreateDiscontinuity(double time)
        {
            return new DataSampleProb(time, Single.NaN);
        }

        public void ClearToDiscontinuity()
        {
            ValueMin = ValueMax = ValueAverage = Single.NaN;
            // Time is reset to 0 as well, so the result equals the static Discontinuity value.
            Time = 0;
        }

        public static bool operator ==(DataSampleProb a, DataSampleProb b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(DataSampleProb a, DataSampleProb b)
        {
            return !(a == b);
        }

        public bool Equals(DataSampleProb other)
        {
            // Times must match exactly. Because NaN never equals NaN, the discontinuity clause
            // lets two gaps at the same time still compare equal.
            return Time == other.Time && (ValueAverage == other.ValueAverage && ValueMin == other.ValueMin && ValueMax == other.ValueMax || IsDiscontinuity && other.IsDiscontinuity);
        }

        public override bool Equals(object obj)
        {
            return obj is DataSampleProb && Equals((DataSampleProb)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static TimeComparer TimeCompare = new TimeComparer();

        public class TimeComparer : IComparer<DataSampleProb>
        {
            public TimeComparer()
            {
                if (TimeCompare != null)
                    return; //prevent unreferenced warning
            }

            /// <summary>
            /// Orders by Time only, so samples with equal times but different values compare as 0.
            /// </summary>
            public int Compare(DataSampleProb x, DataSampleProb y)
            {
                return x.Time.CompareTo(y.Time);
            }
        }
    }
}
