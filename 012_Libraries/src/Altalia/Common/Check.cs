namespace Altalia.Common
{
	/// <summary>
	/// Number checks; Valid can also be called as an extension (x.Valid()).
	/// </summary>
	public static class Check
	{
		/// <summary>True if the value is neither NaN nor infinite.</summary>
		public static bool Valid(this double value)
		{
			return !double.IsNaN(value) && !double.IsInfinity(value);
		}

		/// <summary>True if the value is neither NaN nor infinite.</summary>
		public static bool Valid(this float value)
		{
			return !float.IsNaN(value) && !float.IsInfinity(value);
		}

		/// <summary>
		/// The smaller of the two values; a NaN on either side yields the other value, so a NaN
		/// bound is replaced by the first real one.
		/// </summary>
		public static double GetMin(this double value, double other)
		{
			if (double.IsNaN(value)) return other;
			if (double.IsNaN(other)) return value;
			return value < other ? value : other;
		}

		/// <summary>
		/// The larger of the two values; a NaN on either side yields the other value.
		/// </summary>
		public static double GetMax(this double value, double other)
		{
			if (double.IsNaN(value)) return other;
			if (double.IsNaN(other)) return value;
			return value > other ? value : other;
		}
	}
}
