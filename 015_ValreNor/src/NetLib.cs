/*
 * Small IPv4 network utilities: a reachability ping, the local host's addresses, and subnet
 * arithmetic. GetLocalIp4Address combines them. It lists the non-loopback IPv4 addresses with
 * their masks and picks the one whose subnet contains a destination, so a caller can learn which
 * local address faces a given peer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace ValreNor
{
    public class NetLib
    {
        /// <summary>
        /// Sends one echo with a TTL of 32 and fragmentation disabled; any failure, including an
        /// exception from the send, yields false instead of an error.
        /// </summary>
        public static bool PingTest(IPAddress address, int timeout)
        {
            try
            {
                var ping = new Ping();
                string data = "Quick Test Connection";
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                var reply = ping.Send(address, timeout, buffer, new PingOptions(32, true));
                return (reply.Status == IPStatus.Success);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static IPAddress LocalIP4
        {
            get
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                // Looks up the DNS entry for the host name and returns the first IPv4 address in
                // list order, or IPAddress.None when there is none.
                return (host.AddressList.FirstOrDefault(ip => (ip.AddressFamily == AddressFamily.InterNetwork))) ?? IPAddress.None;
            }
        }

        public static IPAddress GetNetworkAddress(IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }
            return new IPAddress(broadcastAddress);
        }

        public static bool IsInSameSubnet(IPAddress address1, IPAddress address2, IPAddress subnetMask)
        {
            IPAddress network1 = GetNetworkAddress(address1, subnetMask);
            IPAddress network2 = GetNetworkAddress(address2, subnetMask);

            return network1.Equals(network2);
        }

        public static List<LocalIp4AddressInfo> GetLocalIp4Addresses()
        {
            var list = new List<LocalIp4AddressInfo>();
            // With no network available the list is empty, not null.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return list;
            }

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                if (adapter.Supports(NetworkInterfaceComponent.IPv4) && (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    IPInterfaceProperties properties2 = adapter.GetIPProperties();
                    foreach (UnicastIPAddressInformation info in properties2.UnicastAddresses)
                    {
                        // Only IPv4 entries with a known mask are kept, since the mask is needed
                        // for subnet matching later.
                        if ((info.Address.AddressFamily == AddressFamily.InterNetwork) && (info.IPv4Mask != null))
                        {
                            list.Add(new LocalIp4AddressInfo { Address = info.Address, Mask = info.IPv4Mask });
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        ///  IP address network link is most appropriate for specified 
        /// </summary>
        public static IPAddress GetLocalIp4Address(IPAddress dest)
        {
            List<LocalIp4AddressInfo> localAddresses = GetLocalIp4Addresses();
            if (localAddresses.Count < 1)
            {
                return null;
            }

            for (int i = 0; i < localAddresses.Count; i++)
            {
                // The destination is compared using each local address's own mask, and the first
                // match in adapter order wins.
                if (IsInSameSubnet(dest, localAddresses[i].Address, localAddresses[i].Mask))
                {
                    return localAddresses[i].Address;
                }
            }
            // With no subnet match, the first local address is returned anyway, so a non-null
            // result does not mean a direct link.
            return localAddresses[0].Address;
        }
    }
}
