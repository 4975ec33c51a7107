/*
 * A setting whose code is an index into a list of allowed values, so valid codes run from 0 to one
 * less than the list count. Value maps through the list in both directions. OnChange fires when
 * Fix stores a new index or bounds a request.
 */
using System;
using System.Collections.Generic;
using ValreNor;

namespace MeterFramework.Core.Helpers
{
    public class SettingsAsListOfCodes<T> : ISettingsAsCode<T>, ISettingsAsValue<T>
    {
        uint _Code;
        List<T> _Values;

        public SettingsAsListOfCodes(SettingsAsListOfCodes<T> template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            _Code = template._Code;
            // The copy shares the template's list object, so later changes to that list are seen
            // by both. OnChange subscribers are not copied.
            _Values = template._Values;
        }

        public SettingsAsListOfCodes(List<T> values)
        {
            if (values == null)
                throw new ArgumentNullException("values");
            _Code = 0;
            _Values = values;
        }

        public delegate void DelegateOnChange();
        public event DelegateOnChange OnChange;

        void EmitOnChanged()
        {
            DelegateOnChange tmp = OnChange;
            if (tmp != null)
                tmp();
        }

        void Fix(uint newCode)
        {
            uint old = Code;
            _Code = MathLib.Bound(newCode, MinCode, MaxCode);
            if (_Code != old || _Code != newCode)
                EmitOnChanged();
        }

        public uint Code
        {
            get { return _Code; }
            set { Fix(value); }
        }

        public uint MaxCode
        {
            get { return (uint)(_Values.Count - 1); }
        }

        public uint MinCode
        {
            get { return 0; }
        }

        public T GetValue(uint code)
        {
            code = MathLib.Bound(code, MinCode, MaxCode);
            return _Values[(int)code];
        }

        public uint GetCode(T value)
        {
            int idx = _Values.IndexOf(value);
            if (idx >= 0)
                return (uint)idx;

            uint res = 0;

            try
            {
                // The nearest-value search works only when T is double. For any other type the
                // unboxing cast throws InvalidCastException, and for an empty list the index
                // throws; both are caught and give code 0. Example: with the list {1.0, 2.5, 5.0}
                // and value 3.0 the differences are 2.0, 0.5 and 2.0, so the code is 1. On a tie,
                // the strict < keeps the earlier index.
                double d_value = (double)(object)value;
                double d_min = Math.Abs((double)(object)_Values[0] - d_value);
                for (int i = 1; i < _Values.Count; i++)
                {
                    double diff = Math.Abs((double)(object)_Values[i] - d_value);
                    if (diff < d_min)
                    {
                        d_min = diff;
                        res = (uint)i;
                    }
                }
            }
            catch (Exception)
            {
                res = 0;
            }

            return res;
        }

        public T Value
        {
            get { return GetValue(Code); }
            set { Code = GetCode(value); }
        }

        public T MinValue
        {
            // A list setting keeps no numeric limits: both ends return default(T), and the allowed
            // values come from Values.
            get { return default(T); }
        }

        public T MaxValue
        {
            get { return default(T); }
        }

        public IEnumerable<T> Values
        {
            get { return _Values; }
        }

        public EnumSettingsRestrictionType RestrictionType
        {
            get { return EnumSettingsRestrictionType.ByList; }
        }
    }
}
