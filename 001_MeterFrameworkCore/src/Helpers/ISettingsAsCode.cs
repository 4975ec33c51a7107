using System;

namespace MeterFramework.Core.Helpers
{
    /// <summary>
    /// Represents setting which is valid only for fixed values
    /// </summary>
    /// <typeparam name="T">Type of setting</typeparam>
    public interface ISettingsAsCode<T> : ISettingsAsValue<T>
    {
        /// <summary>
        /// Code of current value
        /// </summary>
        uint Code { get; set; }

        /// <summary>
        /// Code of max value
        /// </summary>
        uint MaxCode { get; }

        /// <summary>
        /// Code of min value
        /// </summary>
        uint MinCode { get; }

        /// <summary>
        /// Return value by code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        T GetValue(uint code);

        /// <summary>
        /// Return code by value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        uint GetCode(T value);
    }
}
