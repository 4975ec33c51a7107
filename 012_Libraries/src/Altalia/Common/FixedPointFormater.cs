using System;
using System.Globalization;

namespace Altalia.Common
{
	/// <summary>
	/// Writes every value of a range with the same count of decimals: enough to resolve about a
	/// thousandth of the range (0..10 gives 2 decimals, 0..1000 none). Parsing accepts the value
	/// with or without the units after it.
	/// </summary>
	public class FixedPointFormater : ValueFormater
	{
		private readonly double _min;
		private readonly double _max;
		private readonly string _units;
		private readonly string _format;

		public FixedPointFormater(double min, double max, string units)
		{
			_min = min;
			_max = max;
			_units = units;

			double span = Math.Abs(max - min);
			if (span == 0)
				span = Math.Max(Math.Abs(min), Math.Abs(max));
			int decimals = span > 0 ? 3 - (int)Math.Floor(Math.Log10(span)) : 0;
			_format = "F" + Math.Max(0, Math.Min(15, decimals));
		}

		public override string ValueToString(double value)
		{
			return value.ToString(_format, CultureInfo.CurrentCulture);
		}

		public override bool StringToValue(string text, out double value)
		{
			text = text.Trim();
			if (!string.IsNullOrEmpty(_units) && text.EndsWith(_units, StringComparison.Ordinal))
				text = text.Substring(0, text.Length - _units.Length).TrimEnd();
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
				return true;
			value = double.NaN;
			return false;
		}

		public override ValueFormater Clone()
		{
			return new FixedPointFormater(_min, _max, _units);
		}
	}
}
