using System;
using System.Net;

namespace MeterFramework.Core.Helpers
{
    /// <summary>
    /// Network link settings of a device. Connected and OnlyAddress are read-only here, so callers
    /// only set IPAddress and Port; Port is unsigned.
    /// </summary>
    public interface ICoreNetworkSettings
    {
        /// <summary>
        /// IP-адрес подключаемого прибора
        /// </summary>
        IPAddress IPAddress { get; set; }

        /// <summary>
        /// Порт подключаемого прибора
        /// </summary>
        UInt32 Port { get; set; }

        /// <summary>
        /// Подключен ли
        /// </summary>
        Boolean Connected { get; }

        /// <summary>
        /// Подключится только при совпадении адресов
        /// </summary>
        Boolean OnlyAddress { get; }
    }
}
