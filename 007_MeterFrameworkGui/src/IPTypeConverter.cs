using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Edits an IPAddress in the property grid as its dotted text.
    /// </summary>
    public class IPTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Text that is no address throws FormatException, which the grid shows to the user.
            if (value is string)
                return IPAddress.Parse(((string)value).Trim());
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return value == null ? "" : value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
