using System;

namespace MeterFramework.Core.Helpers
{
    /// <summary>
    /// Read-only description of a connected device. RunningState is paired with
    /// LastUpdateRunningState, the time that state was last refreshed. ChannelCount is a signed
    /// Int32, so callers should not assume it is positive. Interface, State and SupportedModes are
    /// enum values.
    /// </summary>
    public interface ISourceDescription
    {
        /// <summary>
        /// Тип прибора
        /// </summary>
        String Type { get; }

        /// <summary>
        /// Сокращенный тип прибора
        /// </summary>
        String ShortType { get; }

        /// <summary>
        /// Серийный номер прибора
        /// </summary>
        String Serial { get; }

        /// <summary>
        /// Версия корпуса прибора
        /// </summary>
        String HardVer { get; }

        /// <summary>
        /// Версия прошивки прибора
        /// </summary>
        String FirmVer { get; }

        /// <summary>
        /// Интерфейс подключения к прибору
        /// </summary>
        EnumDeviceInterface Interface { get; }

        /// <summary>
        /// Состояние подключения к прибору
        /// </summary>
        EnumSourceState State { get; }

        /// <summary>
        /// Состояние записи
        /// </summary>
        EnumRunningState RunningState { get; }

        /// <summary>
        /// Время последнего обновления состояния записи
        /// </summary>
        DateTime LastUpdateRunningState { get; }

        /// <summary>
        /// Количество доступных каналов
        /// </summary>
        Int32 ChannelCount { get; }

        /// <summary>
        /// Поддерживаемые режимы 
        /// </summary>
        EnumSupportedModes SupportedModes { get; }
    }
}
