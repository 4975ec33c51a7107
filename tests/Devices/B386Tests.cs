/*
 * Runs CoreB386ADC over UDP against a StandIn B386Device, checking the rate divider and segment it
 * sets for frames and for a logger stream, that both channels follow the device signal within
 * their gains, and that the stream reaches the raw data file.
 */
using System.IO;
using System.Linq;
using DeviceStandIns;
using MeterFramework.Core;
using MeterFramework.SellaLio;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	public class B386Tests : DeviceTestBase
	{
		/// <summary>
		/// Over UDP: identity, memory and ADC set-up and the flash calibration on capture, then a frame from each
		/// memory bank and a logger stream recorded through the raw file.
		/// </summary>
		[Fact]
		public void B386AcquiresFramesAndLogsToItsRawFile()
		{
			using (var standIn = StandIn.Start("b386"))
			{
				var device = (B386Device)standIn.Device;
				var core = new CoreB386ADC(Scheme);
				AssertLoopback(core.FusedSettings.UdpNetworkSettings.IPAddress);
				core.FusedSettings.UdpNetworkSettings.Port = (uint)standIn.Udp.Port;
				WaitFor(() => core.IsReady);

				var frame = core.GetTimeBaseSettings(EnumWorkingMode.Frame);
				frame.SamplingTime.Value = 1e-6;
				frame.DataSize.Value = 500;
				// Two runs of the same frame; each must set the same divider and segment and give
				// matching data.
				for (int run = 0; run < 2; run++)
				{
					var data = Acquire(core, EnumWorkingMode.OneFrame, 500, 0, 1);
					Assert.Equal(100u, device.RateDivider);
					Assert.Equal(500u, device.Segment);
					AssertSignal(device.Signal, 0, data[0], device.Gain[0]);
					AssertSignal(device.Signal, 1, data[1], device.Gain[1]);
				}

				core.GetTimeBaseSettings(EnumWorkingMode.Continuous).SamplingTime.Value = 1e-4;
				var stream = Acquire(core, EnumWorkingMode.Continuous, 3000, 0, 1);
				Assert.True(device.LoggerEnabled);
				// The divider grows with the sampling time: 1e-6 s gave 100, and 1e-4 s gives
				// 10000.
				Assert.Equal(10000u, device.RateDivider);
				AssertSignal(device.Signal, 0, stream[0], device.Gain[0]);
				AssertSignal(device.Signal, 1, stream[1], device.Gain[1]);
				// At least 4 bytes for each of the 3000 points read must have reached the raw
				// file.
				Assert.True(new FileInfo(core.GetRawDataFileName()).Length >= 3000 * 4);
			}
		}
	}
}
