/*
 * Lets a double property be edited with the fixed suggestions 1, 10, 50 and 100, shown with a "1:"
 * prefix. ConvertTo adds the prefix and ConvertFrom strips it, so 10 appears as "1:10", and "1:50"
 * reads back as 50.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace MeterFramework.Gui
{
    public class ProbeValuesTypeConverter : DoubleConverter
    {
        private double[] _ProbeValues = new double[]{1, 10, 50, 100 };
        #region GetStandardValues

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // The list is only a suggestion, so a typed value such as 25 is still accepted.
            return false;              // set to `true` to make a combobox read-only
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context == null)
            {
                return null;
            }
            // A null context yields no list even though GetStandardValuesSupported reports true.
            return new TypeConverter.StandardValuesCollection(_ProbeValues);
        }
        #endregion
        #region CanConvertTo
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return base.CanConvertTo(context, destType);
        }
        public override object ConvertTo(ITypeDescriptorContext context,
        System.Globalization.CultureInfo culture, object value, Type destType)
        {
            // Ignores destType and culture and always returns a string, using the value's own
            // ToString.
            return "1:" + value.ToString();
        }
        #endregion
        #region CanConvertFrom
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return base.CanConvertFrom(context, srcType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The value must be a string; any other type makes this cast throw
            // InvalidCastException.
            string val = (string)value;
            if (val.StartsWith("1:"))
            {
                val = val.Remove(0, 2);
            }
            double ret=0;
            // TryParse uses the current thread culture, not the culture argument. Text that does
            // not parse, such as "1:abc", becomes 1 rather than raising an error.
            if (!Double.TryParse(val, out ret))
            {
                ret = 1;
            }
            return ret;
        }
        #endregion


    }
}
