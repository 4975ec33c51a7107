/*
 * A setting that holds a comparable value clamped between MinValue and MaxValue. It raises
 * OnChange through Fix when the stored value changes or when a request is clamped.
 */
using System;
using System.Collections.Generic;
using ValreNor;

namespace MeterFramework.Core.Helpers
{
    public partial class SettingsAsValue<T> : ISettingsAsValue<T>
        where T : IComparable
    {
        public delegate void DelegateOnChange();

        public event DelegateOnChange OnChange;

        public SettingsAsValue(ISettingsAsValue<T> template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            // The limits are copied before the value so that the copied value is clamped against
            // them.
            MinValue = template.MinValue;
            MaxValue = template.MaxValue;
            Value = template.Value;
        }

        public SettingsAsValue(T min, T max)
        {
            SetLimits(min, max);
        }

        void Fix(T newValue)
        {
            T old = _Value;
            _Value = newValue;
            // Example with limits 0 to 10 and a value of 5. Setting 12 stores 10 and fires.
            // Setting 12 again keeps 10 but still fires, because 10 differs from the request.
            if (_Value.CompareTo(MinValue) < 0)
                _Value = MinValue;
            else if (_Value.CompareTo(MaxValue) > 0)
                _Value = MaxValue;
            // As in SettingsAsCode: raised also when the request was clamped.
            if (_Value.CompareTo(old) != 0 || _Value.CompareTo(newValue) != 0)
                EmitOnChanged();
        }

        void EmitOnChanged()
        {
            DelegateOnChange tmp = OnChange;
            if (tmp != null)
                tmp();
        }

        public void SetLimits(T min, T max)
        {
            if (min.CompareTo(max) > 0)
                throw new ArgumentException("min>max");

            MinValue = min;
            MaxValue = max;

            // Re-clamps the current value to the new limits. On the first call from the
            // constructor the value is default(T), so with limits 5 to 10 a numeric setting starts
            // at 5.
            Fix(Value);
        }

        T _Value;
        public T Value
        {
            get { return _Value; }
            set { Fix(value); }
        }

        public T MinValue { get; private set; }

        public T MaxValue { get; private set; }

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
