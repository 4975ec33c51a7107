/*
 * Drives the TCP transport against a loopback listener: one byte out, a five-byte reply sent in
 * two pieces, then a short reply that only the timeout ends.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ValreNor.Transport;
using Xunit;

namespace MeterFramework.Tests.Utilities
{
	public class TCPIPTransportTests
	{
		[Fact]
		public void ReadGathersAReplyInPiecesAndATimeoutEndsARead()
		{
			// Port 0 lets the system pick a free port, which is read back for the transport.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var transport = new TCPIPTransport
				{
					IPAddress = IPAddress.Loopback,
					Port = (uint)((IPEndPoint)listener.LocalEndpoint).Port,
					Timeout = 500
				};
				transport.Connect();
				using (var device = listener.AcceptTcpClient())
				{
					var stream = device.GetStream();
					transport.Send(new byte[] { 7 }, 0, 1);
					Assert.Equal(7, stream.ReadByte());

					new Thread(() =>
					{
						stream.Write(new byte[] { 1, 2 }, 0, 2);
						Thread.Sleep(100);
						stream.Write(new byte[] { 3, 4, 5 }, 0, 3);
					}).Start();
					var reply = new byte[5];
					Assert.Equal(5, transport.Read(reply, 0, 5));
					Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, reply);

					stream.Write(new byte[] { 9 }, 0, 1);
					// Four bytes are asked for and one is sent, so the timeout ends the read with
					// just that byte.
					Assert.Equal(new byte[] { 9 }, transport.Read(4));
				}
				transport.Disconnect();
				Assert.False(transport.Connected);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
