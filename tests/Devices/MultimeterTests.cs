using System;
using DeviceStandIns;
using FTD2XX_NET;
using MeterFramework.Core;
using MeterFramework.SellaLio;
using ValreNor.Transport;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	public class MultimeterTests : DeviceTestBase
	{
		/// <summary>
		/// The USB device list lives in a process-wide environment variable set by the B385 test.
		/// Clearing it after each test keeps it from reaching the next one.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			Environment.SetEnvironmentVariable(FTDI.DevicesVariable, null);
		}

		/// <summary>
		/// B382 over Ethernet: current range, frame and logger stream of U1, U2, I1, I2 after calibration.
		/// </summary>
		[Fact]
		public void B382AcquiresFramesAndStreamsInItsRanges()
		{
			using (var standIn = StandIn.Start("b382"))
			{
				var board = (AmBoard)standIn.Device;
				var core = new CoreB382Meter(Scheme, TypeProtocol.TCP, TypeProtocol.FTDI);
				AssertLoopback(core.NetworkSettings.IPAddress);
				core.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				WaitFor(() => core.IsReady);

				core.ChRange(2).Value = 0.002;
				var frame = core.GetTimeBaseSettings(EnumWorkingMode.OneFrame);
				frame.SamplingTime.Value = 1e-4;
				frame.DataSize.Value = 200;
				var data = Acquire(core, EnumWorkingMode.OneFrame, 200, 0, 1, 2, 3);
				// Channel 2's 0.002 setting selects board range 0, while channel 3, left as it
				// was, stays on range 1.
				Assert.Equal(0, board.Range(2));
				Assert.Equal(1, board.Range(3));
				for (int ch = 0; ch < 4; ch++)
					AssertSignal(board.Signal, ch, data[ch], board.Calibration[ch, board.Range(ch)].Gain);

				core.GetTimeBaseSettings(EnumWorkingMode.Continuous).SamplingTime.Value = 1e-3;
				data = Acquire(core, EnumWorkingMode.Continuous, 400, 0, 1, 2, 3);
				for (int ch = 0; ch < 4; ch++)
					AssertSignal(board.Signal, ch, data[ch], board.Calibration[ch, board.Range(ch)].Gain);
			}
		}

		/// <summary>
		/// A current range changed after a frame reaches the B382 when the logger starts.
		/// </summary>
		[Fact]
		public void B382LoggerTakesTheRangeChangedAfterAFrame()
		{
			using (var standIn = StandIn.Start("b382"))
			{
				var board = (AmBoard)standIn.Device;
				var core = new CoreB382Meter(Scheme, TypeProtocol.TCP, TypeProtocol.FTDI);
				core.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				WaitFor(() => core.IsReady);

				core.ChRange(2).Value = 0.002;
				// A single sample on channel 2 is enough, since only the range the board receives
				// is checked.
				Acquire(core, EnumWorkingMode.OneFrame, 1, 2);
				Assert.Equal(0, board.Range(2));

				// Changing to 2.0 after the frame must move the board to range 1 once the
				// continuous acquisition starts.
				core.ChRange(2).Value = 2.0;
				Acquire(core, EnumWorkingMode.Continuous, 1, 2);
				Assert.Equal(1, board.Range(2));
			}
		}

		/// <summary>
		/// The same driver takes a B385 on its USB adapter.
		/// </summary>
		[Fact]
		public void B385IsCapturedOverUsb()
		{
			using (var standIn = StandIn.Start("b385"))
			{
				Environment.SetEnvironmentVariable(FTDI.DevicesVariable, standIn.UsbEntry("M7"));
				var core = new CoreB382Meter(Scheme, TypeProtocol.USB2, TypeProtocol.TCP);
				WaitFor(() => core.IsReady);
				Assert.Equal("B385", core.Description.ShortType);
				Assert.Equal("M7", core.FusedSettings.UsbSettings.SelectedUsbDevice);
				var board = (AmBoard)standIn.Device;
				var data = Acquire(core, EnumWorkingMode.OneFrame, 501, 0);
				AssertSignal(board.Signal, 0, data[0], board.Calibration[0, 0].Gain);
			}
		}
	}
}
