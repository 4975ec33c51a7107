using System;
using System.Globalization;
using System.Text;

namespace Altalia.Common
{
	/// <summary>
	/// Writes a time in seconds as hours, minutes and seconds after <see cref="Format"/>, and
	/// reads such text back. Format: the fields HH, MM and SS joined by ':', then '.' and one S for
	/// each decimal of the seconds ("HH:MM:SS.SSS"). A letter count is the width a field is padded
	/// to; the first field takes the whole rest, so "MM:SS" writes 3725 s as "62:05".
	/// </summary>
	public class TimeFormater : ValueFormater
	{
		/// <summary>How the decimals of the seconds are written.</summary>
		public enum Type
		{
			/// <summary>As many decimals as the format has S after '.', rounded.</summary>
			FormatDigits,
			/// <summary>
			/// The value is rounded to milliseconds and its decimals are written only when not
			/// zero, without trailing zeros, whatever the format says ("MM:SS": 0.5 s is "00:00.5").
			/// </summary>
			MillisecondsRounded
		}

		private readonly Type _type;
		private readonly bool _fixedFields;

		/// <summary>
		/// fixedFields: true writes every field of the format, padded to its width
		/// ("00:01:05.250"); false leaves out the leading fields that are zero and does not pad
		/// the first field written ("1:05.250").
		/// </summary>
		public TimeFormater(bool fixedFields)
			: this("HH:MM:SS.SSS", Type.FormatDigits, fixedFields)
		{
		}

		public TimeFormater(string format, Type type, bool fixedFields)
		{
			Format = format;
			_type = type;
			_fixedFields = fixedFields;
		}

		public string Format { get; set; }

		public override string ValueToString(double value)
		{
			if (!Check.Valid(value))
				return value.ToString(CultureInfo.InvariantCulture);

			string[] parts = Format.Split('.');
			string[] fields = parts[0].Split(':');
			int decimals = _type == Type.MillisecondsRounded ? 3 : (parts.Length > 1 ? parts[1].Length : 0);

			long scale = 1;
			for (int i = 0; i < decimals; i++)
				scale *= 10;
			long units = (long)Math.Round(Math.Abs(value) * scale, MidpointRounding.AwayFromZero);
			long fraction = units % scale;
			long rest = units / scale;

			// Fields are filled from the right: seconds, minutes, hours; the leftmost takes the rest.
			long[] numbers = new long[fields.Length];
			for (int i = fields.Length - 1; i >= 0; i--)
			{
				if (i == 0)
					numbers[i] = rest;
				else
				{
					numbers[i] = rest % 60;
					rest /= 60;
				}
			}

			int first = 0;
			if (!_fixedFields)
				while (first < fields.Length - 1 && numbers[first] == 0)
					first++;

			StringBuilder sb = new StringBuilder();
			if (value < 0 && units != 0)
				sb.Append('-');
			for (int i = first; i < fields.Length; i++)
			{
				if (i > first)
					sb.Append(':');
				int width = (i == first && !_fixedFields) ? 1 : fields[i].Length;
				sb.Append(numbers[i].ToString(CultureInfo.InvariantCulture).PadLeft(width, '0'));
			}

			if (_type == Type.MillisecondsRounded)
			{
				if (fraction != 0)
					sb.Append('.').Append(fraction.ToString("000", CultureInfo.InvariantCulture).TrimEnd('0'));
			}
			else if (decimals > 0)
				sb.Append('.').Append(fraction.ToString(CultureInfo.InvariantCulture).PadLeft(decimals, '0'));
			return sb.ToString();
		}

		/// <summary>
		/// Reads "[-][[h:]m:]s[.fraction]" (',' is also taken as the decimal sign): the last field
		/// is seconds, the one before minutes, the one before that hours.
		/// </summary>
		public override bool StringToValue(string text, out double value)
		{
			value = double.NaN;
			if (text == null)
				return false;
			text = text.Trim();
			bool negative = text.StartsWith("-", StringComparison.Ordinal);
			if (negative)
				text = text.Substring(1);

			string[] fields = text.Split(':');
			if (fields.Length > 3)
				return false;
			double seconds;
			if (!double.TryParse(fields[fields.Length - 1].Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out seconds))
				return false;
			double result = seconds;
			double weight = 60;
			for (int i = fields.Length - 2; i >= 0; i--)
			{
				uint number;
				if (!uint.TryParse(fields[i], NumberStyles.None, CultureInfo.InvariantCulture, out number))
					return false;
				result += number * weight;
				weight *= 60;
			}
			value = negative ? -result : result;
			return true;
		}

		public override ValueFormater Clone()
		{
			return new TimeFormater(Format, _type, _fixedFields);
		}
	}
}
