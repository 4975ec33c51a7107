/*
 * Appends a unit suffix to the decimal text and strips it again, along with all whitespace, before
 * parsing.
 */
using System.Linq;

namespace Altalia.Generator.Controls.Value
{
    public class ValueWithSuffixFormatProvider : DecimalValueFormatProvider
    {
        private readonly string _suffix;

        public ValueWithSuffixFormatProvider(string suffix, string format = "G5") : base(format)
        {
            // Whitespace is removed from the suffix too, so " V" and "V" match the same text; the
            // suffix must not be null.
            _suffix = RemoveWhitespace(suffix);
        }

        public string Suffix
        {
            get { return _suffix; }
        }

        public override string ValueToString(double value)
        {
            return base.ValueToString(value) + _suffix;
        }

        public override double ValueFromString(string text)
        {
            text = RemoveWhitespace(text);
            if (text.EndsWith(_suffix))
            {
                text = text.Substring(0, text.Length - _suffix.Length);
            }
            return base.ValueFromString(text);
        }

        protected static string RemoveWhitespace(string input)
        {
            // Removes every whitespace character, inner ones too, so "1 000 V" becomes "1000V".
            return new string(input.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());
        }
    }
}
