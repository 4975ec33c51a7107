/*
 * Wraps a SerialPort behind the ITransport interface. Connect opens the port with the settings
 * held in the properties, and Disconnect closes it, as does a change of PortName. Every public
 * member takes Locker. Callers can take the same lock to group several calls, because Monitor
 * locks are reentrant.
 */
using System;
using System.IO.Ports;

namespace ValreNor.Transport
{
    public class SerialPortTransport : ITransport
    {
        private readonly object _locker = new object();
        private string _portName;
        private SerialPort _port;

        public object Locker
        {
            get { return _locker; }
        }

        public SerialPortTransport()
        {
            // Defaults: COM1 at 9600 baud, 8 data bits, no parity, one stop bit, no handshake, and
            // a 300 ms read and write timeout.
            Timeout = 300;
            _portName = "COM1";
            PortBaudRate = 9600;
            PortParity = Parity.None;
            PortDataBits = 8;
            PortStopBits = StopBits.One;
            PortHandshake = Handshake.None;
        }

        public string PortName
        {
            get { return _portName; }
            set
            {
                if (_portName == value)
                    return;
                _portName = value;
                // Closing the port makes the next Connect open the new name; the other settings
                // are applied only by ConfigurePort at open, so changing them while connected has
                // no effect until a reconnect.
                Disconnect();
            }
        }

        public int Timeout { get; set; }
        public int PortBaudRate { get; set; }
        public Parity PortParity { get; set; }
        public int PortDataBits { get; set; }
        public StopBits PortStopBits { get; set; }
        public Handshake PortHandshake { get; set; }

        /* Port */
        private void CreatePort()
        {
            // Closing first means only one SerialPort instance is held at a time.
            ClosePort();
            _port = new SerialPort(_portName);
        }

        private void ConfigurePort()
        {
            _port.ReadTimeout = Timeout;
            _port.WriteTimeout = Timeout;
            _port.BaudRate = PortBaudRate;
            _port.Parity = PortParity;
            _port.DataBits = PortDataBits;
            _port.StopBits = PortStopBits;
            _port.Handshake = PortHandshake;
        }

        private void OpenPort()
        {
            // An open port makes this return early, so repeated Connect calls keep the current
            // port and its settings.
            if (PortConnected)
                return;
            CreatePort();
            ConfigurePort();
            _port.Open();
        }

        private void ClosePort()
        {
            try
            {
                if (_port != null)
                    _port.Close();
            }
            catch (Exception)
            {
            }
            // Cleared even when Close throws, so PortConnected reads false afterwards.
            _port = null;
        }

        private bool PortConnected { get { return _port != null && _port.IsOpen; } }

        private byte[] PortRead(int size)
        {
            var buf = new byte[size];
            // SerialPort.Read returns as soon as some bytes are available, so the array is trimmed
            // to the count received, e.g. asking for 10 with 4 waiting yields a 4-byte array; a
            // timeout propagates as an exception.
            var readed = _port.Read(buf, 0, size);
            if (readed < size)
                Array.Resize(ref buf, readed);
            return buf;
        }

        /* === publicAPI === */

        public bool Connected
        {
            get
            {
                lock (Locker)
                {
                    return PortConnected;
                }
            }
        }

        public void Connect()
        {
            lock (Locker)
            {
                OpenPort();
            }
        }

        public void Disconnect()
        {
            lock (Locker)
            {
                ClosePort();
            }
        }

        public void Send(byte[] buffer, int offset, int size)
        {
            lock (Locker)
            {
                // Requires Connect to have opened the port, since _port is null before that.
                _port.Write(buffer, offset, size);
            }
        }

        public int Read(byte[] buffer, int offset, int size)
        {
            lock (Locker)
            {
                int i = 0;
                var buf = new byte[1];
                int read = 0;
                // Reads one byte at a time until size bytes arrive, a read throws (including a
                // timeout after Timeout ms) or returns 0, and reports the count stored instead of
                // throwing; e.g. size 5 with only 3 bytes sent returns 3 after one timed-out wait.
                while (i < size)
                {
                    read = 0;
                    try
                    {
                        read = _port.Read(buf, 0, 1);
                    }
                    catch (Exception)
                    {
                        break;
                    }

                    if (read == 0)
                        break;
                    buffer[offset + i] = buf[0];
                    i += read;
                }
                return i;
            }
        }

        public byte[] Read(int size)
        {
            lock (Locker)
            {
                return PortRead(size);
            }
        }

        public void DiscardInBuffer()
        {
            lock (Locker)
            {
                _port.DiscardInBuffer();
            }
        }

        public int Available
        {
            get
            {
                lock (Locker)
                {
                    // Bytes already received by the driver and not yet read.
                    return _port.BytesToRead;
                }
            }
        }

        public TypeProtocol GetTypeProtocol()
        {
            return TypeProtocol.SerialPort;
        }

    }
}
