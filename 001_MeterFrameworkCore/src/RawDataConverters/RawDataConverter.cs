/*
 * Converts raw 16-bit codes to float values and back through two delegate fields. The base
 * delegates pass values through unchanged, with the units "коды". Derived converters swap in their
 * own delegates, so Convert, ConvertAll and ReverseConvert all follow them.
 */
using System.Linq;
using System;

namespace MeterFramework.Core.RawDataConverters
{
    /// <summary>
    /// Обратимый конвертер из сырых данных в данные
    /// </summary>
    public class RawDataConverter
    {
        /// <summary>
        /// Every conversion method calls this field. Subclass constructors reassign it after this
        /// base constructor has run.
        /// </summary>
        protected Converter<ushort, float> _Converter;
        protected Converter<float, ushort> _ReverseConverter;

        public RawDataConverter()
        {
            _Converter = new Converter<ushort, float>(DelegateConverter);
            _ReverseConverter = new Converter<float, ushort>(DelegateReverseConverter);
        }

        float DelegateConverter(ushort value)
        {
            return value;
        }
        ushort DelegateReverseConverter(float value)
        {
            return (ushort)value;
        }

       public float[] ConvertAll(ushort[] array)
       {
           if (array == null) return null;
           return Array.ConvertAll(array,_Converter);
       }
       /// <summary>
       /// Converts only the first min(count, array.Length) items, e.g. count 5 on a 3-item array
       /// gives 3 values. A null array or a count below 1 gives null.
       /// </summary>
       public float[] ConvertAll(ushort[] array,int count)
       {
           if (array == null || count <1) return null;
           count=Math.Min(array.Length,count);
           float[] res = new float[count];
           for (int i = 0; i < count; i++)
           {
               res[i] = _Converter(array[i]);
           }
           return res;
       }
       public float Convert(ushort value)
       {
           return _Converter(value);
       }
       public ushort ReverseConvert(float value)
       {
           return _ReverseConverter(value);
       }
       public virtual string Units
        {
            get { return "коды"; }
        }
    }
}
