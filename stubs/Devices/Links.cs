// Stand-ins for the links of the SellaLio devices and instruments (hardware): a TCP listener, a UDP socket and a
// pseudo-terminal pair made by socat, each handing the bytes to a device's protocol.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStandIns
{
    /// <summary>
    /// A device protocol over a byte stream: serves one connection until the stream ends.
    /// </summary>
    public interface IStreamProtocol
    {
        void Serve(Stream stream);
    }

    /// <summary>
    /// A device protocol over datagrams: the answers to one datagram.
    /// </summary>
    public interface IDatagramProtocol
    {
        IEnumerable<byte[]> Answer(byte[] datagram);
    }

    public abstract class Link : IDisposable
    {
        protected volatile bool _Stopped;
        public abstract void Dispose();
    }

    /// <summary>
    /// Accepts connections on host:port; each is served on its own thread. Drop closes the open connections, as a
    /// device that loses its network would.
    /// </summary>
    public class TcpLink : Link
    {
        private readonly TcpListener _Listener;
        private readonly IStreamProtocol _Protocol;
        private readonly List<TcpClient> _Clients = new List<TcpClient>();

        public TcpLink(IStreamProtocol protocol, string host, int port)
        {
            _Protocol = protocol;
            _Listener = new TcpListener(IPAddress.Parse(host), port);
            _Listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "TcpLink " + Port }.Start();
        }

        public int Port { get; }

        /// <summary>
        /// Connections accepted so far.
        /// </summary>
        public int Accepted { get; private set; }

        private void AcceptLoop()
        {
            while (!_Stopped)
            {
                TcpClient client;
                try
                {
                    client = _Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                Accepted++;
                lock (_Clients)
                    _Clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "TcpLink client" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (var stream = client.GetStream())
                    _Protocol.Serve(stream);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
            }
            finally
            {
                client.Close();
                lock (_Clients)
                    _Clients.Remove(client);
            }
        }

        public void Drop()
        {
            lock (_Clients)
            {
                foreach (var client in _Clients)
                    client.Close();
                _Clients.Clear();
            }
        }

        public override void Dispose()
        {
            _Stopped = true;
            _Listener.Stop();
            Drop();
        }
    }

    /// <summary>
    /// Answers datagrams on host:port to their sender.
    /// </summary>
    public class UdpLink : Link
    {
        private readonly UdpClient _Client;
        private readonly IDatagramProtocol _Protocol;

        public UdpLink(IDatagramProtocol protocol, string host, int port)
        {
            _Protocol = protocol;
            _Client = new UdpClient(new IPEndPoint(IPAddress.Parse(host), port));
            Port = ((IPEndPoint)_Client.Client.LocalEndPoint).Port;
            new Thread(Loop) { IsBackground = true, Name = "UdpLink " + Port }.Start();
        }

        public int Port { get; }

        private void Loop()
        {
            while (!_Stopped)
            {
                try
                {
                    IPEndPoint sender = null;
                    byte[] datagram = _Client.Receive(ref sender);
                    foreach (byte[] answer in _Protocol.Answer(datagram))
                        _Client.Send(answer, answer.Length, sender);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    if (_Stopped)
                        return;
                }
            }
        }

        public override void Dispose()
        {
            _Stopped = true;
            _Client.Close();
        }
    }

    /// <summary>
    /// A pseudo-terminal pair made by socat: the device serves one end, the program under test opens PortName.
    /// </summary>
    public class PtyLink : Link
    {
        private readonly Process _Socat;
        private readonly FileStream _Stream;

        public PtyLink(IStreamProtocol protocol, string portName)
        {
            PortName = portName;
            _DeviceEnd = portName + ".device";
            string deviceEnd = _DeviceEnd;
            // Links left by a socat that was killed would make the new one fail.
            File.Delete(portName);
            File.Delete(deviceEnd);
            _Socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + portName + " pty,raw,echo=0,link=" + deviceEnd)
            { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(portName) && File.Exists(deviceEnd)); i++)
                Thread.Sleep(20);
            _Stream = new FileStream(deviceEnd, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            new Thread(() =>
            {
                try
                {
                    protocol.Serve(_Stream);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }) { IsBackground = true, Name = "PtyLink " + portName }.Start();
        }

        public string PortName { get; }

        private readonly string _DeviceEnd;

        public override void Dispose()
        {
            _Stopped = true;
            if (!_Socat.HasExited)
                _Socat.Kill();
            _Socat.WaitForExit(1000);
            _Stream.Dispose();
            File.Delete(PortName);
            File.Delete(_DeviceEnd);
        }
    }
}
