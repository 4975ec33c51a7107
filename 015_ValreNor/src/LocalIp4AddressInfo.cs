using System.Net;

namespace ValreNor
{
    /// <summary>
    /// An IPv4 address of this computer with its subnet mask.
    /// </summary>
    public class LocalIp4AddressInfo
    {
        public IPAddress Address { get; set; }
        public IPAddress Mask { get; set; }
    }
}
