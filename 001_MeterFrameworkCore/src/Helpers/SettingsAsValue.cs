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
            MinValue = template.MinValue;
            MaxValue = template.MaxValue;
            // Value is set after the limits so Fix can clamp it against them.
            Value = template.Value;
        }

        public SettingsAsValue(T min, T max)
        {
            SetLimits(min, max);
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

            // Narrowing the limits moves the current value into range.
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
