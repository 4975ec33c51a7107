using DeviceStandIns;
using FtdiD3xxNet;
using MeterFramework.Core;
using MeterFramework.SellaLio;
using MeterFramework.SellaLio.Transport;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	public class ConnectionTests : DeviceTestBase
	{
		/// <summary>
		/// The board drops the connection: the capturer finds it gone, connects again, takes the lock it still
		/// holds and the next frame comes as before.
		/// </summary>
		[Fact]
		public void LostConnectionIsRecaptured()
		{
			using (var standIn = StandIn.Start("b380"))
			{
				var board = (AmBoard)standIn.Device;
				var core = new CoreB380ADC(Scheme);
				core.FusedSettings.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				WaitFor(() => core.IsReady);
				uint owner = board.LockData;
				int connections = standIn.Tcp.Accepted;

				standIn.Tcp.Drop();
				WaitFor(() => standIn.Tcp.Accepted > connections && core.IsReady);
				Assert.Equal(owner, board.LockData);
				var data = Acquire(core, EnumWorkingMode.OneFrame, 1001, 0);
				AssertSignal(board.Signal, 0, data[0], board.Calibration[0, board.Range(0)].Gain);
			}
		}

		/// <summary>
		/// Without the D3XX library (Mono on Linux) the USB3 layer lists no devices, and its finalizer does not
		/// take the process down.
		/// </summary>
		[Fact]
		public void Usb3WithoutItsLibraryListsNoDevices()
		{
			uint count = 0;
			Assert.NotEqual(FTDI.FT_STATUS.FT_OK, new FTDI().GetNumberOfDevices(ref count));
			Assert.Equal(0u, count);
			Assert.Empty(new FtdUsb3().GetDeviceList());
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}
	}
}
