using System.ComponentModel;

namespace MeterFramework.Gui
{
    /// <summary>
    /// A type converter of an int whose allowed values come from the owner's "&lt;Property&gt;Values"
    /// list, like StringValuesTypeConverter for strings.
    /// </summary>
    public class Int32ValuesTypeConverter : Int32Converter
    {
        #region GetStandardValues

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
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
