using MeterFramework.Core.Helpers;
using System;
using System.Collections.Generic;

namespace MeterFramework.Core.Helpers
{
    /// <summary>
    /// Represents setting which is tunes fixed values
    /// </summary>
    /// <typeparam name="T">Type of setting</typeparam>
    public interface ISettingsAsValue<T>
    {
        /// <summary>
        /// Current value of setting
        /// </summary>
        T Value { get; set; }

        /// <summary>
        /// Minimum value of setting
        /// </summary>
        T MinValue { get; }

        /// <summary>
        /// Maximum value of setting
        /// </summary>
        T MaxValue { get; }

        /// <summary>
        /// All available values
        /// </summary>
        IEnumerable<T> Values { get; }

        /// <summary>
        /// Type of restriction of a values
        /// </summary>
        EnumSettingsRestrictionType RestrictionType { get; }
    }
}
