// Stand-in for the SellaLio devices and instruments (hardware): starts a device's model on its links, as the
// program does and as tests do in-process.

using System;

namespace DeviceStandIns
{
    public sealed class StandIn : IDisposable
    {
        public const string Devices = "b360s, b360i, b362, b362alm2, b362icp, b363alm2, b363adcs, b380, b384, b382, b385, "
            + "b390, b391, b386, optocon, rfgen, dme5000, e722";

        private StandIn()
        {
        }

        /// <summary>
        /// The device's model: AmBoard, AmThermometer, B386Device, OptoConDevice, RfGeneratorDevice, Dme5000Device
        /// or E722Device.
        /// </summary>
        public object Device { get; private set; }

        public TcpLink Tcp { get; private set; }
        public UdpLink Udp { get; private set; }
        public PtyLink Pty { get; private set; }

        /// <summary>
        /// The FTD2XX_DEVICES entry that makes the device the USB2 adapter with this serial, or null.
        /// </summary>
        public string UsbEntry(string serial)
        {
            string description = (Device as AmBoard)?.UsbDescription;
            if (description == null || Tcp == null)
                return null;
            return serial + "|" + description + "|127.0.0.1:" + Tcp.Port;
        }

        /// <summary>
        /// Starts the device on host:port (0: any free port; TCP, and UDP for the boards that speak it) and, with
        /// serialPort, on a pseudo-terminal whose program end is serialPort.
        /// </summary>
        public static StandIn Start(string device, string host = "127.0.0.1", int port = 0, string serialPort = null)
        {
            var standIn = new StandIn();
            IStreamProtocol stream = null;
            IDatagramProtocol datagrams = null;
            switch (device.ToLowerInvariant())
            {
                case "b360s": standIn.Board(AmKind.B360S, out stream, out datagrams); break;
                case "b360i": standIn.Board(AmKind.B361, out stream, out datagrams); break;
                case "b362": standIn.Board(AmKind.B362, out stream, out datagrams); break;
                case "b362alm2": standIn.Board(AmKind.B362Alm2, out stream, out datagrams); break;
                case "b362icp": standIn.Board(AmKind.B362ICP, out stream, out datagrams); break;
                case "b363alm2": standIn.Board(AmKind.B363Alm2, out stream, out datagrams); break;
                case "b363adcs": standIn.Board(AmKind.B363Strain, out stream, out datagrams); break;
                case "b380": standIn.Board(AmKind.B380, out stream, out datagrams); break;
                case "b384": standIn.Board(AmKind.B384, out stream, out datagrams); break;
                case "b382": standIn.Board(AmKind.B382, out stream, out datagrams); break;
                case "b385": standIn.Board(AmKind.B385, out stream, out datagrams); break;
                case "b390":
                case "b391":
                    var thermometer = new AmThermometer(device == "b391");
                    standIn.Device = thermometer;
                    stream = new RegisterStreamProtocol(thermometer);
                    break;
                case "b386":
                    var b386 = new B386Device();
                    standIn.Device = b386;
                    datagrams = new RegisterDatagramProtocol(b386);
                    stream = new RegisterStreamProtocol(b386);
                    break;
                case "optocon": stream = (IStreamProtocol)(standIn.Device = new OptoConDevice()); break;
                case "rfgen": stream = (IStreamProtocol)(standIn.Device = new RfGeneratorDevice()); break;
                case "dme5000": stream = (IStreamProtocol)(standIn.Device = new Dme5000Device()); break;
                case "e722": stream = (IStreamProtocol)(standIn.Device = new E722Device()); break;
                default:
                    throw new ArgumentException("Unknown device " + device + "; one of: " + Devices);
            }
            if (device != "b386")
                standIn.Tcp = new TcpLink(stream, host, port);
            if (datagrams != null)
                standIn.Udp = new UdpLink(datagrams, host, standIn.Tcp?.Port ?? port);
            if (serialPort != null)
                standIn.Pty = new PtyLink(stream, serialPort);
            return standIn;
        }

        private void Board(AmKind kind, out IStreamProtocol stream, out IDatagramProtocol datagrams)
        {
            var board = new AmBoard(kind);
            Device = board;
            stream = new RegisterStreamProtocol(board);
            datagrams = new RegisterDatagramProtocol(board);
        }

        public void Dispose()
        {
            Tcp?.Dispose();
            Udp?.Dispose();
            Pty?.Dispose();
        }
    }
}
