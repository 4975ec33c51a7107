/*
 * Creates a new transport object for a protocol value; FusedTransport calls it once for each
 * registered protocol.
 */
using ValreNor.Transport;

namespace MeterFramework.SellaLio.Transport
{
    internal class FactoryTransport
    {
        public static ITransport CreateTransport(TypeProtocol type)
        {
            ITransport transport = null;
            switch (type)
            {
                case TypeProtocol.TCP:
                    transport = new TCPIPTransport();
                    break;
                case TypeProtocol.UDP:
                    transport = new UDPTransport();
                    break;
                case TypeProtocol.SerialPort:
                    transport = new SerialPortTransport();
                    break;
                case TypeProtocol.USB2:
                    transport = new FtdUsb2();
                    break;
                case TypeProtocol.USB3:
                    transport = new FtdUsb3();
                    break;
                // FTDI gets the same SerialPortTransport class as SerialPort, so the two entries
                // differ only by their dictionary key. A protocol without a case yields null.
                case TypeProtocol.FTDI:
                    transport = new SerialPortTransport();
                    break;
            }

            return transport;
        }
    }
}
