/*
 * Exposes the per-protocol settings of one CoreSource over a shared FusedTransport and switches
 * which protocol is active. The constructor builds a settings object only for each protocol the
 * transport has registered, so the getters for unregistered protocols return null. Changing
 * TypeProtocol makes FusedTransport disconnect the old transport and then raises a SettingsChanged
 * event on the device. TypeProtocolToDeviceInterface reports the active protocol as a device
 * interface kind.
 */
using System.Collections.Generic;
using MeterFramework.SellaLio.Transport;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;
using ValreNor.Transport;

namespace MeterFramework.SellaLio.Helpers
{
    public class FusedCoreSettings
    {
        /// <summary>
        /// Stays null unless FTDI or SerialPort is registered, and the SerialPort property needs it
        /// to be set.
        /// </summary>
        private SerialPortTransport SerialTransport;
        /// <summary>
        /// Holds either the USB 2 or the USB 3 settings; both kinds are stored in this one field.
        /// </summary>
        private UsbSettings _usbSettings;
        private CoreSource _device;
        private FusedTransport _transport;
        private UdpCoreNetworkSettings _updNetworkSettings;
        private TCPIPCoreNetworkSettings _tcpNetworkSettings;

        public FusedCoreSettings(FusedTransport transport,CoreSource device)
        {
            _device = device;
            _transport = transport;

            if (_transport.IsSupportType(TypeProtocol.TCP))
            {
                _tcpNetworkSettings = new TCPIPCoreNetworkSettings(_transport.GetProtocol<TCPIPTransport>(),_device);
            }

            if (_transport.IsSupportType(TypeProtocol.USB2))
            {
                _usbSettings = new UsbCoreSettings(_transport,_device);
            }

            if (_transport.IsSupportType(TypeProtocol.UDP))
            {
                _updNetworkSettings = new UdpCoreNetworkSettings(_transport.GetProtocol<UDPTransport>(),_device);
            }

            // Checked after USB2, so when both USB protocols are registered the USB 3 settings
            // replace the USB 2 ones in _usbSettings.
            if (_transport.IsSupportType(TypeProtocol.USB3))
            {
                _usbSettings = new Usb3CoreSettings(transport,_device);
            }

            if (_transport.IsSupportType(TypeProtocol.FTDI) || _transport.IsSupportType(TypeProtocol.SerialPort))
            {
                // SerialPort is backed when either FTDI or a plain SerialPort protocol is registered.
                SerialTransport = _transport.GetProtocol<SerialPortTransport>();
            }                                  
        }

        public string SerialPort
        {
            get { return SerialTransport.PortName; }
            set { SerialTransport.PortName = value; }
        }

        public UsbSettings UsbSettings
        {
            get { return _usbSettings; }
        }

        public UdpCoreNetworkSettings UdpNetworkSettings
        {
            get { return _updNetworkSettings; }
        }

        public TCPIPCoreNetworkSettings TcpNetworkSettings
        {
            get { return _tcpNetworkSettings; }
        }

        /// <summary>
        /// Prefers TCP whenever TCP is registered, even if UDP is the current protocol; otherwise
        /// returns the UDP settings, which are null when UDP is not registered either.
        /// </summary>
        public ICoreNetworkSettings NetworkSettings
        {
            get
            {
                if (_transport.IsSupportType(TypeProtocol.TCP))
                {
                    return TcpNetworkSettings;
                }
                return UdpNetworkSettings;
            }
        }

        public TypeProtocol TypeProtocol
        {
            get { return _transport.CurrentTypeProtocol; }
            set
            {
                // Compares the current protocol with value, so re-selecting the active protocol
                // neither disconnects it nor raises the event.
                if(TypeProtocol.Equals(value)) return;

                // The FusedTransport setter disconnects the previous transport before switching,
                // so the event is raised after the old link has been closed.
                _transport.CurrentTypeProtocol = value;
                _device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);

            }
        }

        public List<TypeProtocol> GetSupportedProtocols()
        {
            return _transport.GetSupportedProtocol();
        }

        public ITransport GetCurrentTransport()
        {
            return _transport.CurrentTransport;
        }

        public FusedTransport GetFusedTransport()
        {
            return _transport;
        }

        /// <summary>
        /// Maps the active protocol to an interface kind; for example, USB3 gives USB and FTDI
        /// gives RS232, and any protocol without a case returns Undefined.
        /// </summary>
        public EnumDeviceInterface TypeProtocolToDeviceInterface()
        {
            EnumDeviceInterface deviceInterface = EnumDeviceInterface.Undefined;
            switch (TypeProtocol)
            {
                case TypeProtocol.USB2:
                case TypeProtocol.USB3:
                    deviceInterface = EnumDeviceInterface.USB;
                    break;
                case TypeProtocol.TCP:
                    deviceInterface = EnumDeviceInterface.Ethernet_TCPIP;
                    break;
                case TypeProtocol.UDP:
                    deviceInterface = EnumDeviceInterface.Ethernet_UDP;
                    break;
                case TypeProtocol.SerialPort:
                case TypeProtocol.FTDI:
                    deviceInterface = EnumDeviceInterface.RS232;
                    break;
            }

            return deviceInterface;
        }
    }
}
