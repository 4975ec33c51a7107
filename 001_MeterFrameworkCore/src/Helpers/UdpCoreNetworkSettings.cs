/*
 * Exposes a UDPTransport's address and port as core network settings, writing changes straight to
 * the transport and raising SettingsChanged on the owning device. Connected is read from the
 * transport, and OnlyAddress is always false.
 */
using System;
using System.Net;
using ValreNor.Transport;

namespace MeterFramework.Core.Helpers
{
    public class UdpCoreNetworkSettings: ICoreNetworkSettings
    {
        private CoreSource _device;
        private UDPTransport _transport;

        public UdpCoreNetworkSettings(UDPTransport transport, CoreSource device)
        {
            // The device is checked first, so when both arguments are null the exception names
            // device.
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            else if (transport == null)
            {
                throw new ArgumentNullException("transport");
            }

            _transport = transport;
            _device = device;
        }

        public IPAddress IPAddress
        {
            get { return _transport.IPAddress; }
            set
            {
                // object.Equals handles null on either side and compares IPAddress values, so
                // assigning an equal address raises no event.
                if (object.Equals(IPAddress, value)) { return; }
                _transport.IPAddress = value;
                _device.EmitOnCoreUnitChangedEvent(
                    EnumCoreUnitChangeType.SettingsChanged
                );
            }
        }

        public uint Port
        {
            get { return _transport.Port; }
            set
            {
                if (Port == value) { return; }
                _transport.Port = value;
                _device.EmitOnCoreUnitChangedEvent(
                    EnumCoreUnitChangeType.SettingsChanged
                );
            }
        }

        public bool Connected
        {
            get
            {
                return _transport.Connected;
            }
        }

        public bool OnlyAddress
        {
            get { return false; }
        }
    }
}
