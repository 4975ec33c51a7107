/*
 * ITransport over TCP: the public calls that touch the connection take Locker, and since lock is
 * reentrant a caller already holding it across a Send/Read exchange can still make them. Connect
 * builds a new TcpClient only when none is connected, waiting at most Timeout for the handshake;
 * Send writes to its stream and Read gathers bytes until the count or the deadline. Changing
 * IPAddress or Port drops the link so the next Connect uses the new end point, and a connection
 * closed by the peer during a read is dropped too.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ValreNor.Transport
{
    /// <summary>
    /// TCP transport. Connect opens a TcpClient to IPAddress:Port within Timeout; a read gathers the
    /// asked count until Timeout, like the serial transport.
    /// </summary>
    public class TCPIPTransport : ITransport
    {
        private IPEndPoint _endPoint;
        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private readonly object _locker = new object();

        public TCPIPTransport()
        {
            // Starts with IPAddress.None and port 0; the end point is changed in place by the
            // IPAddress and Port setters.
            _endPoint = new IPEndPoint(IPAddress.None, 0);
            Timeout = 300;
        }

        public object Locker
        {
            get { return _locker; }
        }

        /* === network settings === */

        public IPAddress IPAddress
        {
            get { return _endPoint.Address; }
            set
            {
                // An equal address keeps the current link; a new one disconnects so the next
                // Connect goes to it.
                if (IPAddress.Equals(value)) return;
                _endPoint.Address = value;
                Disconnect();
            }
        }

        public uint Port
        {
            get { return (uint)_endPoint.Port; }
            set
            {
                if (Port == value) return;
                // IPEndPoint rejects ports above 65535 with ArgumentOutOfRangeException, before
                // Disconnect is reached.
                _endPoint.Port = (int)value;
                Disconnect();
            }
        }

        /// <summary>
        /// Time in milliseconds for connecting, one send and one read.
        /// </summary>
        public int Timeout { get; set; }

        /*  === client implementation === */

        private void ClientConnectExc()
        {
            // A live client is reused; otherwise the old one is closed first so its socket is not
            // left open.
            if (ClientConnected)
                return;
            ClientDisconnect();
            var client = new TcpClient();
            try
            {
                // Wait returns false on timeout and throws AggregateException when the connect
                // itself fails; both paths close the new client, and _tcpClient stays null from
                // ClientDisconnect.
                if (!client.ConnectAsync(_endPoint.Address, _endPoint.Port).Wait(Timeout))
                    throw new IOException("За время " + Timeout + " мс. нет соединения с " + _endPoint);
            }
            catch (Exception)
            {
                client.Close();
                throw;
            }
            // NoDelay sends short packets at once; SendTimeout bounds Write, while reads are
            // bounded by Poll in ClientReceive instead of a receive timeout.
            client.NoDelay = true;
            client.SendTimeout = Timeout;
            _tcpClient = client;
            _stream = client.GetStream();
        }

        private void ClientDisconnect()
        {
            try
            {
                if (_tcpClient != null)
                    _tcpClient.Close();
            }
            catch (Exception ex)
            {
                // Close errors are reported, not thrown, so the fields below are still cleared.
                MessageLib.OutputException(ex);
            }
            _tcpClient = null;
            _stream = null;
        }

        private bool ClientConnected
        {
            // TcpClient.Connected reflects the last socket operation, so a peer close is noticed
            // only when a read returns 0.
            get { return _tcpClient != null && _tcpClient.Connected; }
        }

        private void CheckConnected()
        {
            if (!ClientConnected)
                throw new IOException("Ошибка передачи данных: соединение потеряно");
        }

        /// <summary>
        /// Waits up to Timeout for data at each step and returns the count gathered; 0 means nothing
        /// arrived. A closed connection throws.
        /// </summary>
        private int ClientReceive(byte[] data, int offset, int size)
        {
            CheckConnected();
            int i = 0;
            // One deadline for the whole call, not per chunk: with Timeout 300, if 10 of 20 bytes
            // arrive at 100 ms and no more follow, the call returns 10 after about 300 ms.
            DateTime deadline = DateTime.Now.AddMilliseconds(Timeout);
            while (i < size)
            {
                // Remaining milliseconds; Poll takes microseconds, hence the * 1000.
                int wait = (int)(deadline - DateTime.Now).TotalMilliseconds;
                if (wait <= 0)
                    break;
                // Poll may come back early without data (an interrupted wait): it is asked again
                // until the deadline.
                if (!_tcpClient.Client.Poll(wait * 1000, SelectMode.SelectRead))
                    continue;
                int read = _stream.Read(data, offset + i, size - i);
                // A readable socket that yields 0 bytes means the peer closed the connection.
                if (read == 0)
                {
                    ClientDisconnect();
                    throw new IOException("Ошибка передачи данных: соединение закрыто");
                }
                i += read;
            }
            return i;
        }

        /* === publicAPI === */

        public bool Connected
        {
            get
            {
                lock (_locker)
                {
                    return ClientConnected;
                }
            }
        }

        public void Connect()
        {
            lock (_locker)
            {
                ClientConnectExc();
            }
        }

        public void Disconnect()
        {
            lock (_locker)
            {
                ClientDisconnect();
            }
        }

        public void Send(byte[] buffer, int offset, int size)
        {
            lock (_locker)
            {
                CheckConnected();
                _stream.Write(buffer, offset, size);
            }
        }

        public int Read(byte[] buffer, int offset, int size)
        {
            lock (_locker)
            {
                return ClientReceive(buffer, offset, size);
            }
        }

        /// <summary>
        /// The bytes that arrived within Timeout, at most size of them.
        /// </summary>
        public byte[] Read(int size)
        {
            lock (_locker)
            {
                var buf = new byte[size];
                int read = ClientReceive(buf, 0, size);
                // Fewer bytes than asked shorten the array; nothing arriving gives an empty array.
                if (read < size)
                    Array.Resize(ref buf, read);
                return buf;
            }
        }

        public void DiscardInBuffer()
        {
            lock (_locker)
            {
                CheckConnected();
                var buf = new byte[256];
                // Available is read each turn and only that much is read, so the loop never
                // blocks; bytes arriving after it ends stay unread.
                while (_tcpClient.Available > 0)
                    _stream.Read(buf, 0, System.Math.Min(buf.Length, _tcpClient.Available));
            }
        }

        public int Available
        {
            get
            {
                lock (_locker)
                {
                    CheckConnected();
                    return _tcpClient.Available;
                }
            }
        }

        public TypeProtocol GetTypeProtocol()
        {
            return TypeProtocol.TCP;
        }
    }
}
