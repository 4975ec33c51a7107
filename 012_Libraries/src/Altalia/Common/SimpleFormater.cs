using System.Globalization;

namespace Altalia.Common
{
	/// <summary>
	/// Writes values with a .NET numeric format string (e.g. "##0.0") and the given decimal
	/// separator, and reads them back with the same separator.
	/// </summary>
	public class SimpleFormater : ValueFormater
	{
		private readonly string _format;
		private readonly NumberFormatInfo _numberFormat;

		public SimpleFormater(string format, string decimalSeparator)
		{
			_format = format;
			_numberFormat = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
			_numberFormat.NumberDecimalSeparator = decimalSeparator;
		}

		public override string ValueToString(double value)
		{
			return value.ToString(_format, _numberFormat);
		}

		public override bool StringToValue(string text, out double value)
		{
			if (double.TryParse(text, NumberStyles.Float, _numberFormat, out value))
				return true;
			value = double.NaN;
			return false;
		}

		public override ValueFormater Clone()
		{
			return new SimpleFormater(_format, _numberFormat.NumberDecimalSeparator);
		}
	}
}
