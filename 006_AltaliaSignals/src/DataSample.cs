using System.Collections.Generic;
using System.Diagnostics;
using Altalia.Common;

namespace Altalia.Signals
{
	/// <summary>
	/// One value at a time. A value that Check.Valid rejects marks a gap (discontinuity).
	/// </summary>
	[DebuggerDisplay("({Time};{Value})")]
	public struct DataSample
	{
		public double Time;
		public float Value;

		public DataSample(double time, float value)
		{
			Time = time;
			Value = value;
		}

		public bool IsDiscontinuity
		{
			get { return !Check.Valid(Value); }
		}

		public static DataSample Discontinuity
		{
			get { return new DataSample(0, float.NaN); }
		}

		/// <summary>
		/// Orders samples by time only (for sorting and binary search of time-sorted lists).
		/// </summary>
		public static readonly IComparer<DataSample> TimeCompare = new TimeComparer();

		private class TimeComparer : IComparer<DataSample>
		{
			public int Compare(DataSample x, DataSample y)
			{
				return x.Time.CompareTo(y.Time);
			}
		}
	}
}
