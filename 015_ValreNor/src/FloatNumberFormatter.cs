using System;
using System.Globalization;
using ValreNor.Properties;

namespace ValreNor
{
    public class FloatNumberFormatter
    {
        private static string[] strPrefixesComm = { Resources.NumPrefix_p, Resources.NumPrefix_n, Resources.NumPrefix_u, Resources.NumPrefix_m,
                  "", Resources.NumPrefix_k, Resources.NumPrefix_Mega, Resources.NumPrefix_G, Resources.NumPrefix_T };

        private const int MinSupportedOrder = -4;
        private const int MaxSupportedOrder = 4;
        private const int NullPrefixIndex = 4;


        /// <summary>
        /// Returns the integer power of nBase below the magnitude, e.g. 2500 in base 1000 gives
        /// floor(1.13)=1 and 0.002 gives floor(-0.9)=-1; zero and bases 0 or 1 return 0 because the
        /// logarithm is undefined there.
        /// </summary>
        private static int GetNormalizedOrder(double fValue, uint nBase)
        {
            if (fValue == 0 || nBase == 0 || nBase == 1)
            {
                return 0;
            }
            int orderValue = (int)System.Math.Floor(System.Math.Log(System.Math.Abs(fValue), nBase));
            // The result indexes strPrefixesComm after adding 4, so it must stay within -4..4.
            return MathLib.Bound(orderValue, MinSupportedOrder, MaxSupportedOrder);
        }

        private static double GetNormalizedValue(double fValue, uint nBase)
        {
            int nOrder = GetNormalizedOrder(fValue, nBase);
            // Example: 2500 in base 1000 has order 1 and becomes 2.5.
            return fValue / System.Math.Pow(nBase, nOrder);
        }

        private static string GetUnitsPrefix(double fValue, uint nBase)
        {
            int nOrder = GetNormalizedOrder(fValue, nBase);
            return strPrefixesComm[nOrder - MinSupportedOrder];
        }

        public static double ToDouble(string text, string baseUnits)
        {
            // Either ',' or '.' in the input becomes the culture's decimal separator, so "1.5" and
            // "1,5" both parse as 1.5.
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
	        {
                text = text.Replace(',', '.');
	        }
            else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                text = text.Replace('.', ',');
            }

            if (string.IsNullOrEmpty(baseUnits))
            {
                return Convert.ToDouble(text);
            }

            int iOrder = 0;
            // Prefixed units are tried first, in array order, and the first match wins; the empty
            // prefix is skipped because "" plus the unit would match every prefixed unit at index
            // 4, before indexes 5..8 are reached.
            for (int i = 0; i < strPrefixesComm.Length; i++)
            {
                if(i != NullPrefixIndex)
                {
                    string strPrefix = strPrefixesComm[i] + baseUnits;
                    if (text.EndsWith(strPrefix))
                    {
                        // Example: the number 2.5 followed by the index-5 prefix and the unit
                        // gives order (5-4)*3=3 and 2.5*10^3=2500.
                        iOrder = (i - NullPrefixIndex) * 3;
                        text = text.Remove(text.Length - strPrefix.Length).Trim();
                        return Convert.ToDouble(text) * System.Math.Pow(10, iOrder);
                    }
                }
            }

            // No prefix matched, so a bare unit is stripped if present; otherwise the whole text
            // must be a number.
            if (text.EndsWith(baseUnits))
            {
                text = text.Remove(text.Length - baseUnits.Length);
            }
            return Convert.ToDouble(text.Trim());
        }

        public static void ToString(double value, string baseUnits, string format, double minValue, out string str, out string units)
        {
            // The sign of the threshold is ignored; magnitudes below it print as zero, and zero
            // selects the empty prefix.
            minValue = System.Math.Abs(minValue);

            if (System.Math.Abs(value) < minValue)
            {
                value = 0;
            }

            if (string.IsNullOrEmpty(baseUnits))
            {
                str = value.ToString(format);
                // With no base unit, units is null, and the string overload then returns the
                // number followed by a single space.
                units = null;
            }
            else
            {
                // Both calls derive the same base-1000 order, so the scaled number and its prefix
                // match.
                double fValue = GetNormalizedValue(value, 1000);
                str = fValue.ToString(format);
                units = GetUnitsPrefix(value, 1000) + baseUnits;
            }
        }

        public static string ToString(double value, string baseUnits, string format, double minValue)
        {
            string str, units;
            ToString(value, baseUnits, format, minValue, out str, out units);
            return str + " " + units;
        }

        public static string ToString(double value, string baseUnits, string format)
        {
            return ToString(value, baseUnits, format, 0);
        }

        public static double ToDouble(string text)
        {
            return ToDouble(text, null);
        }

        /// <summary>
        /// The sign is added by hand so ToStringForPositive only deals with magnitudes; NaN and
        /// negative zero fail the &lt; 0 test and get no sign.
        /// </summary>
        public static string ToString(double value, int digits)
        {
            int mul = 1;
            if (value < 0)
            {
                mul = -1;
            }

            string str = ToStringForPositive(System.Math.Abs(value), digits);
            if (mul < 0)
            {
                str = NumberFormatInfo.CurrentInfo.NegativeSign + str;
            }
            return str;
        }

        /// <summary>
        /// Aims at exactly digits significant figures, with digits limited to 1..14. For 3 digits:
        /// 1.2345 gives F2 "1.23" and returns it; 12.345 fails the length test and falls through to
        /// G3 "12.3"; 100 gives G3 "100"; 1e20 gives "1E+20".
        /// </summary>
        private static string ToStringForPositive(double value, int digits)
        {
            digits = MathLib.Bound(digits, 1, 14);
            string fStr = value.ToString("F" + (digits - 1).ToString());
            if ((value == 0) || double.IsNaN(value) || double.IsInfinity(value))
            {
                return fStr;
            }

            // Fixed-point text is kept only when it is non-zero and exactly digits characters plus
            // one separator, which means the integer part has one digit; the parse uses the same
            // culture as the formatting.
            if ((double.Parse(fStr) != 0) && (fStr.Length == (digits + 1)))
            {
                return fStr;
            }

            string gStr = value.ToString("G" + digits.ToString());
            if (gStr.IndexOf('E') >= 0)
            {
                return gStr;
            }

            string delim = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; // culture dependent
            if (gStr.Contains(delim))
            {
                // Fractions such as 0.00123 pass through unchanged; padding only restores zeros
                // that G dropped, e.g. 12.5 with 4 digits gives G4 "12.5" and then "12.50".
                return gStr.PadRight(digits + 1, '0');
            }

            if (gStr.Length == digits)
            {
                return gStr;
            }

            // Integers shorter than digits get a separator and zeros, e.g. 10 with 3 digits
            // becomes "10.0".
            gStr = gStr + delim;
            return gStr.PadRight(digits + 1, '0');
        }

        public static string ToString(double value, string baseUnits, byte digits, double minValue)
        {
            minValue = System.Math.Abs(minValue);
            if (System.Math.Abs(value) < minValue)
            {
                value = 0;
            }

            if (string.IsNullOrEmpty(baseUnits))
            {
                return ToString(value, digits);
            }


            // Surrounding whitespace is trimmed because the separating space is added below.
            baseUnits = baseUnits.Trim();


            // Example with the default 3 digits: 12345 becomes 12.345, prints "12.3", and is
            // followed by a space, the index-5 prefix and the unit.
            return ToString(GetNormalizedValue(value, (uint)1000), digits) + " " + GetUnitsPrefix(value, (uint)1000) + baseUnits;
        }

        public static string ToString(double value, string baseUnits, double minValue)
        {
            return ToString(value, baseUnits, 3, minValue);
        }

        public static string ToString(double value, string baseUnits)
        {
            return ToString(value, baseUnits, 3, 0);
        }

        public static string ToString(double value)
        {
            return ToString(value, (string)null);
        }

        public static string ToString(double value, string baseUnits, byte digits)
        {
            return ToString(value, baseUnits, digits, 0);
        }

        /// <summary>
        /// Returns nanStr only for NaN and null otherwise, so callers can fall back with ??.
        /// </summary>
        public static string NanToString(double value, string nanStr)
        {
            if (double.IsNaN(value))
            {
                return nanStr;
            }
            return null;
        }
    }
}
