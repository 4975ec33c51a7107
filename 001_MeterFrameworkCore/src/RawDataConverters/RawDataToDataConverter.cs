/*
 * Scales raw codes linearly, value = multiplier × code, and reports the units given by the caller.
 * The delegates read the field on every call, so changing Multiplier affects later conversions in
 * both directions.
 */
using System;

namespace MeterFramework.Core.RawDataConverters
{
    public class RawDataToDataConverter : RawDataConverter 
    {
        private float _multiplier = 1;
        private string _units = "";

        public RawDataToDataConverter(float multiplier, string units)
        {
            _multiplier = multiplier;
            _units = units;
            _Converter=new Converter<ushort, float>(DelegateConverter);
            _ReverseConverter=new Converter<float, ushort>(DelegateReverseConverter);
        }

        public float Multiplier
        {
            get => _multiplier;
            set => _multiplier = value;
        }
        float DelegateConverter(ushort value)
        {
            return _multiplier * value;
        }
        ushort DelegateReverseConverter(float value)
        {
            // The cast truncates toward zero, e.g. multiplier 0.5 and value 5.3 give 10.6, which
            // is stored as 10.
            return (ushort)(value / _multiplier);
        }

        public override string Units
        {
            get { return _units; }
        }
    }
}
