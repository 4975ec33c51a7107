/*
 * Implements ITransport over a UdpClient that is bound to LocalPort, sends datagrams to EndPoint
 * and receives from any sender. Connect checks reachability with a ping test before binding. After
 * that, "connected" only means that a client object exists, because UDP keeps no session. Changing
 * the address, port or local port closes the client, so the next Connect uses the new values.
 * Every public member takes the lock, and reads work in whole datagrams.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ValreNor.Transport
{
    public class UDPTransport : ITransport
    {
        private IPEndPoint _endPoint;
        private UdpClient _udpClient;
        private readonly object _locker = new object();
        private uint _localPort = 50000;

        public UDPTransport()
        {
            // Starts with IPAddress.None and port 0; an address must be assigned before Connect,
            // because the ping test and every send use it.
            _endPoint = new IPEndPoint(IPAddress.None, 0);
        }

        public object Locker
        {
            get { return _locker; }
        }


        /* === network settings === */

        public IPEndPoint EndPoint
        {
            get { return _endPoint; }
            set
            {
                if (_endPoint.Equals(value)) return;
                _endPoint = value;
                Disconnect();
            }
        }

        public IPAddress IPAddress
        {
            get { return EndPoint.Address; }
            set
            {
                if (IPAddress.Equals(value)) return;
                // Changes the address inside the existing endpoint object, which ClientSend passes
                // directly.
                EndPoint.Address = value;
                Disconnect();
            }
        }

        public uint Port
        {
            get { return (uint)EndPoint.Port; }
            set
            {
                if (Port == value) return;
                // IPEndPoint rejects values above 65535 with an ArgumentOutOfRangeException.
                EndPoint.Port = (int)value;
                Disconnect();
            }
        }

        public uint LocalPort
        {
            get { return _localPort; }
            set
            {
                if (LocalPort == value) return;
                _localPort = value;
                Disconnect();
            }
        }

        /*  === client implementation === */

        /* sub-functions */

        private void UdpClientCreate()
        {
            ClientDisconnect();
            // Binding fails with a SocketException if another socket already holds the local port.
            _udpClient = new UdpClient((int)_localPort);
            _udpClient.Client.ReceiveBufferSize = int.MaxValue;
            // Receive throws a SocketException when no datagram arrives within 200 ms.
            _udpClient.Client.ReceiveTimeout = 200;
            _udpClient.Client.SendBufferSize = int.MaxValue;
            _udpClient.Client.SendTimeout = 200;
        }

        private void UdpClientConfigure()
        {
            // Allows datagrams larger than the path MTU to be fragmented.
            _udpClient.DontFragment = false;
        }

        private void ClientConnectExc()
        {
            if (ClientConnected)
                return;
            // Runs before the client is created, so a failed ping leaves the transport
            // disconnected.
            PingServer();
            UdpClientCreate();
            UdpClientConfigure();
        }

        private void PingServer()
        {
            const int pingTimeout = 250;
            if (!NetLib.PingTest(IPAddress, pingTimeout))
                throw new Exception("За время " + pingTimeout + " мс. PingTest не выполнен");
        }

        private void ClientDisconnect()
        {
            try
            {
                if (_udpClient != null)
                    _udpClient.Close();
            }
            catch (Exception ex)
            {
                // Close errors are passed to MessageLib and not rethrown, so the reference is
                // cleared in every case.
                MessageLib.OutputException(ex);
            }
            _udpClient = null;
        }

        private bool ClientConnected
        {
            get
            {
                if (_udpClient == null) { return false; }
                return true;

            }
        }

        private void ClientSend(byte[] data, int offset, int size)
        {
            if (!ClientConnected)
                throw new IOException("Ошибка передачи данных: соединение потеряно");
            var sendBuff = data;
            // A nonzero offset copies the slice, e.g. offset 4 and size 6 send data[4..9] as a new
            // 6-byte array; with offset 0 the first size bytes of data are sent directly.
            if (offset != 0)
            {
                sendBuff = new byte[size];
                Array.Copy(data, offset, sendBuff, 0, size);
            }
            // The destination is given on every send because the UdpClient is never connected to a
            // remote host.
            var sent = _udpClient.Send(sendBuff, size, _endPoint);
            if (sent != size)
                throw new IOException(string.Format("Ошибка передачи данных: Передано только {0} из {1}", sent, size));
        }

        private int ClientReceive(byte[] data, int offset, int count)
        {
            if (!ClientConnected)
                throw new IOException("Ошибка передачи данных: соединение потеряно");
            IPEndPoint endPoint = null;
            var readed = _udpClient.Receive(ref endPoint);
            // Each call consumes one whole datagram; if it is longer than count the rest is lost,
            // e.g. a 100-byte datagram with count 64 copies and returns 64.
            var size = System.Math.Min(readed.Length, count);
            Array.Copy(readed, 0, data, offset, size);
            return size;
        }

        private byte[] ClientReceive()
        {
            if (!ClientConnected)
                throw new IOException("Ошибка передачи данных: соединение потеряно");
            IPEndPoint endPoint = null;
            var receive = _udpClient.Receive(ref endPoint);
            return receive;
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
                ClientSend(buffer, offset, size);
            }
        }

        public byte[] Read(int size)
        {
            lock (_locker)
            {
                // size is not used; the whole next datagram is returned, whatever its length.
                return ClientReceive();
            }
        }

        public int Read(byte[] buffer, int offset, int size)
        {
            lock (_locker)
            {
                return ClientReceive(buffer, offset, size);
            }
        }

        public void DiscardInBuffer()
        {
            lock (_locker)
            {
                if (!ClientConnected)
                    throw new IOException("Ошибка очистки буфера: соединение потеряно");
                byte[] buf = null;
                // Receives and drops datagrams until none are pending; each receive consumes a
                // full datagram even when only part of it fits the 256-byte scratch buffer.
                while (_udpClient.Available > 0)
                {
                    Array.Resize(ref buf, 256);
                    ClientReceive(buf, 0, System.Math.Min(buf.Length, _udpClient.Available));
                }
            }
        }

        public int Available
        {
            get
            {
                lock (_locker)
                {
                    // Throws rather than returning 0 when no client exists.
                    if (!ClientConnected)
                        throw new IOException("Сокет закрыт: соединение потеряно");
                    return _udpClient.Available;
                }
            }
        }

        public TypeProtocol GetTypeProtocol()
        {
            return TypeProtocol.UDP;
        }

    }
}
