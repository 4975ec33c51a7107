using System;
using System.Net;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// The devices' default addresses are fixed private ones (10.128.x, 172.17.x). The environment variable
    /// SELLALIO_DEVICE_HOST, when set, names the host every one of them stands for (127.0.0.1 for the device
    /// stand-ins); unset, the fixed addresses stay.
    /// </summary>
    public static class DeviceAddress
    {
        public const string HostVariable = "SELLALIO_DEVICE_HOST";

        public static IPAddress Get(string fixedAddress)
        {
            string host = Environment.GetEnvironmentVariable(HostVariable);
            return IPAddress.Parse(string.IsNullOrEmpty(host) ? fixedAddress : host);
        }
    }
}
