/*
 * Gives a string property a drop-down list taken from a sibling "Values" property. When that list
 * exists, input is limited to its entries; otherwise the property accepts free text.
 */
using System.ComponentModel;

namespace MeterFramework.Gui
{
    /// <summary>
    /// A type converter to get values as a string.
    /// </summary>
    public class StringValuesTypeConverter : StringConverter
    {
        #region GetStandardValues

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Each call repeats the reflection lookup, so the answer follows the current list.
            return (GetStandardValues(context) != null);
        }


        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return (GetStandardValues(context) != null);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return ReflectionLib.WithComboListTypeConverter_GetStandardValues(context);
        }
        #endregion
    }
}
