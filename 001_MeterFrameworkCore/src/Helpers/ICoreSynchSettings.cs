using System;
using MeterFramework.Core.Helpers;

namespace MeterFramework.Core.Helpers
{
    /// <summary>
    /// Interface of device's synchronization
    /// </summary>
    public interface ICoreSynchSettings
    {
        /// <summary>
        /// Determines by which edge of synchronization signal to assert started registration
        /// </summary>
        EnumSynchMode Mode { get; set; }

        /// <summary>
        /// Determines is positive or negative edge will assert synchronization event
        /// </summary>
        EnumSynchEdge Edge { get; set; }

        /// <summary>
        /// Synchronization trigger level
        /// </summary>
        ISettingsAsValue<double> Level { get; }

        /// <summary>
        /// Determines synchronization source (1,2.. or for example F1, F2)
        /// </summary>
        ISettingsAsCode<string> Source { get; }

        /// <summary>
        /// Determines the input filter by code
        /// </summary>
        ISettingsAsCode<string> Filter { get; }

        /// <summary>
        /// Определяет фильтр синхронизации П/НЧ
        /// </summary>
        LowPassFilter FilterLP { get; set; }
    }

	/// <summary>
	/// Синхронизация
	/// </summary>
	public struct SynchSourceSettings
	{
		/// <summary>
		/// Уровень положительного фронта (по напряжению)
		/// </summary>
		public Boolean PositiveEdge;
		/// <summary>
		/// Уровень отрицательного фронта (по напряжению)
		/// </summary>
		public Boolean NegativeEdge;
		/// <summary>
		/// Уровень синхронизации (по напряжению)
		/// </summary>
		public Double Level;
	}

    /// <summary>
    /// Состояние фильтра НЧ
    /// </summary>
    public enum LowPassFilter
    {
        /// <summary>
        /// Включен
        /// </summary>
        On = 1,
        /// <summary>
        /// Выключен
        /// </summary>
        Off = 2
    }
}
