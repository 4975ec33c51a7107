/*
 * Formats values with an SI prefix before the unit suffix and parses such text back. Prefix
 * symbols come from a Cyrillic or a Latin table chosen by the UI culture at construction. Both
 * tables list nine factors in ascending order from 1e-12 to 1e12, and the formatting scan relies
 * on that order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Altalia.Generator.Controls.Value
{
    public class ValueWithSiSuffixFormatProvider : ValueWithSuffixFormatProvider
    {
        private readonly KeyValuePair<string, double>[] _prefixesRU = 
        {
            new KeyValuePair<string, double>("п", 1e-12),
            new KeyValuePair<string, double>("н", 1e-9),
            new KeyValuePair<string, double>("мк", 1e-6),
            new KeyValuePair<string, double>("м", 1e-3),
            new KeyValuePair<string, double>("", 1),
            new KeyValuePair<string, double>("к", 1e3),
            new KeyValuePair<string, double>("М", 1e6),
            new KeyValuePair<string, double>("Г", 1e9),
            new KeyValuePair<string, double>("Т", 1e12),
        };

        private readonly KeyValuePair<string, double>[] _prefixesEN =  
        {
            new KeyValuePair<string, double>("p", 1e-12),
            new KeyValuePair<string, double>("n", 1e-9),
            new KeyValuePair<string, double>("μ", 1e-6),
            new KeyValuePair<string, double>("m", 1e-3),
            new KeyValuePair<string, double>("", 1),
            new KeyValuePair<string, double>("k", 1e3),
            new KeyValuePair<string, double>("M", 1e6),
            new KeyValuePair<string, double>("G", 1e9),
            new KeyValuePair<string, double>("T", 1e12),
        };

        private KeyValuePair<string, double>[] _prefixes = new KeyValuePair<string, double>[9];

        public ValueWithSiSuffixFormatProvider(string suffix, string format = "G5") : base(suffix, format)
        {
            // The culture is read once, so a later change of UI language does not affect an
            // existing provider.
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "ru")
            {
                for (var i = 0; i < _prefixesRU.Length; i++)
                {
                    _prefixes[i] = _prefixesRU[i];
                }
                return;
            }
            for (var i = 0; i < _prefixesEN.Length; i++)
            {
                _prefixes[i] = _prefixesEN[i];
            }
        }

        public override string ValueToString(double value)
        {
            // Zero skips the prefix scan and prints with no prefix.
            if (System.Math.Abs(value) < double.Epsilon) return base.ValueToString(0);
            var index = 0;
            for (var i = 0; i < _prefixes.Length; i++)
            {
                // Keeps the largest factor the value still reaches: 0.0025 reaches 1e-3 but not 1,
                // so it prints as 2.5 with the milli prefix; values under 1e-12 stay on the
                // smallest prefix and values over 1e12 on the largest.
                if (System.Math.Abs(value / _prefixes[i].Value) < 1)
                {
                    break;
                }
                index = i;
            }
            return (value / _prefixes[index].Value).ToString(Format, CultureInfo.InvariantCulture) + _prefixes[index].Key + Suffix;
        }

        public override double ValueFromString(string text)
        {
            text = RemoveWhitespace(text);
            if (text.EndsWith(Suffix))
            {
                text = text.Substring(0, text.Length - Suffix.Length);
            }
            // Picks the matching key that leaves the shortest number, so with Cyrillic symbols the
            // two-letter micro key beats the kilo key that is its last letter; the empty key never
            // passes the length test, so text without a prefix leaves prefix at -1.
            var prefix = -1;
            var prefixLength = text.Length;
            for (var i = 0; i < _prefixes.Length; i++)
            {
                var key = _prefixes[i].Key;
                if (!text.EndsWith(key)) continue;
                var length = text.Length - key.Length;
                if (length >= prefixLength) continue;
                prefix = i;
                prefixLength = length;
            }
            text = text.Substring(0, prefixLength);
            var value = base.ValueFromString(text);
            if (prefix != -1)
            {
                // For example "2.5 mV" with suffix V becomes "2.5m", then 2.5 times 1e-3 gives
                // 0.0025.
                value *= _prefixes[prefix].Value;
            }
            return value;
        }
    }
}
