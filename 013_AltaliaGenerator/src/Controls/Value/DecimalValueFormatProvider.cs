/*
 * Converts between doubles and culture-independent text using a configurable .NET numeric format,
 * "G5" by default.
 */
using System;
using System.Globalization;

namespace Altalia.Generator.Controls.Value
{
    public class DecimalValueFormatProvider : IValueFormatProvider
    {
        public const string DefaultFormat = "G5";
        protected readonly string Format;

        public DecimalValueFormatProvider(string format = DefaultFormat)
        {
            Format = format;
        }

        public virtual string ValueToString(double value)
        {
            // With G5, 1234567 becomes "1.2346E+06" and 0.5 becomes "0.5". The invariant culture
            // always writes a dot as the decimal separator.
            return value.ToString(Format, CultureInfo.InvariantCulture);
        }

        public virtual double ValueFromString(string text)
        {
            // Commas become dots, so "3,14" parses as 3.14. However, "1,234.5" turns into
            // "1.234.5", and that text, like any other malformed text, throws FormatException.
            text = text.Replace(',', '.');
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
