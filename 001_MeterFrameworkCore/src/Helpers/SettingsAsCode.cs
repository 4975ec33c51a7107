/*
 * A setting kept as a whole-number code limited by MinCode and MaxCode, with optional delegates
 * that map codes to values of type T and back. Value reads and writes through those mappings, so
 * the code is the only stored state. OnChange fires from Fix whenever a new code is stored or a
 * request had to be bounded.
 */
using System;
using System.Collections.Generic;
using ValreNor;

namespace MeterFramework.Core.Helpers
{
    public class SettingsAsCode<T> : ISettingsAsCode<T>, ISettingsAsValue<T>
        where T : IComparable
    {
        public delegate void DelegateOnChange();
        public event DelegateOnChange OnChange;
        public delegate T DelegateOnGetValue(uint code);
        public DelegateOnGetValue OnGetValue;
        public delegate uint DelegateOnGetCode(T value);
        public DelegateOnGetCode OnGetCode;

        public SettingsAsCode(SettingsAsCode<T> template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            // Copies the code, the limits and the mapping delegates but not the OnChange
            // subscribers, so the copy starts with no listeners.
            _Code = template._Code;
            MinCode = template.MinCode;
            MaxCode = template.MaxCode;
            OnGetCode = template.OnGetCode;
            OnGetValue = template.OnGetValue;
        }

        public SettingsAsCode(uint min, uint max)
        {
            SetLimits(min, max);
        }

        public void SetLimits(uint min, uint max)
        {
            if (min > max)
                throw new ArgumentException("min>max");

            MinCode = min;
            MaxCode = max;

            // Re-applies the current code so that narrowing the limits moves it inside them,
            // raising OnChange if it had to move.
            Fix(Code);
        }

        void Fix(uint newCode)
        {
            uint old = Code;
            _Code = MathLib.Bound(newCode, MinCode, MaxCode);
            // The event fires when the stored code differs from the previous one or from the
            // requested one. Repeating an out-of-range request therefore raises it each time, even
            // though the code stays put.
            if (_Code != old || _Code != newCode)
                EmitOnChanged();
        }

        void EmitOnChanged()
        {
            DelegateOnChange tmp = OnChange;
            if (tmp != null)
                tmp();
        }

        uint _Code;
        public uint Code
        {
            get { return _Code; }
            set { Fix(value); }
        }

        public uint MaxCode { get; private set; }

        public uint MinCode { get; private set; }

        public T GetValue(uint code)
        {
            code = MathLib.Bound(code, MinCode, MaxCode);
            if (OnGetValue != null)
                return OnGetValue(code);
            else
                return (T)Convert.ChangeType(code, typeof(T));
        }

        public uint GetCode(T value)
        {
            uint code = 0;
            // Without OnGetCode, Convert.ToUInt32 rounds to the nearest whole number with ties to
            // even, so 2.5 gives 2, and it throws OverflowException for negative values.
            if (OnGetCode != null)
                code = OnGetCode(value);
            else
                code = Convert.ToUInt32(value);
            return MathLib.Bound(code, MinCode, MaxCode);
        }

        public T Value
        {
            get { return GetValue(Code); }
            set { Code = GetCode(value); }
        }

        public T MinValue
        {
            get
            {
                // Both ends are mapped and compared because the mapping may decrease. For example,
                // if code 0 maps to 10.0 and MaxCode 3 maps to 1.0, MinValue is 1.0.
                T min = GetValue(MinCode);
                T max = GetValue(MaxCode);
                return (min.CompareTo(max) < 0) ? min : max;
            }
        }

        public T MaxValue
        {
            get
            {
                T min = GetValue(MinCode);
                T max = GetValue(MaxCode);
                return (min.CompareTo(max) > 0) ? min : max;
            }
        }

        public IEnumerable<T> Values
        {
            get { return null; }
        }

        public EnumSettingsRestrictionType RestrictionType
        {
            get { return EnumSettingsRestrictionType.ByLimits; }
        }
    }
}
