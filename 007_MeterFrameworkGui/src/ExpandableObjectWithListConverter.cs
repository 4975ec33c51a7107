/*
 * Lets a property grid show an object as an expandable node that also offers a drop-down of
 * candidate values. ReflectionLib looks up the list from the context, and typed or picked text is
 * mapped back to the list item with the same ToString text. Without a list, the node behaves as a
 * plain expandable object.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MeterFramework.Gui
{
    /// <summary>
    /// Shows an object as an expandable node whose own value is picked from the owner's
    /// "&lt;Property&gt;Values" list; the list items are shown and matched by their ToString text.
    /// </summary>
    public class ExpandableObjectWithListConverter : ExpandableObjectConverter
    {
        #region GetStandardValues

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return (GetStandardValues(context) != null);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // A non-null list makes the values exclusive, so only its items are accepted.
            return (GetStandardValues(context) != null);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return ReflectionLib.WithComboListTypeConverter_GetStandardValues(context);
        }
        #endregion

        #region ConvertFrom
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            var values = GetStandardValues(context);
            if (text != null && values != null)
            {
                foreach (object item in values)
                {
                    // Null items are skipped, and if two items give the same text the first one
                    // wins.
                    if (item != null && item.ToString() == text)
                        return item;
                }
            }
            // This is reached when there is no list, the value is not a string, or no item's text
            // matches.
            return base.ConvertFrom(context, culture, value);
        }
        #endregion
    }
}
