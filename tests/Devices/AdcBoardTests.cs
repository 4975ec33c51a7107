/*
 * Runs each supported ADC board core against a StandIn device over TCP, UDP or USB2 and checks the
 * settings the board receives and the data it returns. Create picks the core for a device name,
 * ApplyInputs changes per-board inputs and names the analog channels, and Connect points the
 * core's transport at the StandIn's ports. Each case captures the board, reads one frame with
 * channel 3 disabled, then a continuous stream on all four outputs.
 */
using System;
using System.Linq;
using DeviceStandIns;
using FTD2XX_NET;
using MeterFramework.Core;
using MeterFramework.SellaLio;
using ValreNor.Transport;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	public class AdcBoardTests : DeviceTestBase
	{
		/// <summary>
		/// Clears the FTDI device variable that Connect sets for USB2, after the base class has
		/// disposed the scheme.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			Environment.SetEnvironmentVariable(FTDI.DevicesVariable, null);
		}

		static CoreADCBase Create(string device, CoreScheme scheme)
		{
			switch (device)
			{
				case "b360s": return new CoreB360ADCS(scheme);
				case "b360i": return new CoreB361ADCI(scheme);
				case "b362": return new CoreB362(scheme);
				case "b362icp": return new CoreB362ICP(scheme);
				case "b363adcs": return new CoreB363ADCS(scheme);
				case "b380": return new CoreB380ADC(scheme);
				case "b384": return new CoreB384ADC(scheme);
			}
			// A name not in the switch fails the test case here.
			throw new ArgumentException(device);
		}

		/// <summary>
		/// Sets one channel to its other input range (and a B380 channel to period mode); returns the analog
		/// channels.
		/// </summary>
		static int[] ApplyInputs(CoreADCBase core)
		{
			switch (core)
			{
				// On B362 only channels 0 and 1 are analog; 2 and 3 are checked as encoder and
				// digital input at the end of the test.
				case CoreB362 b362:
					b362.SetSensor(0, EnumB362SensorType.Range15mV);
					return new[] { 0, 1 };
				case CoreB360ADCS b360:
					b360.SetSensor(0, EnumB360SSensorType.Range40mV);
					// B360S falls through to all four channels as analog.
					break;
				case CoreB380ADC b380:
					b380.ChRange(0).Value = 2.0;
					b380.SetChMode(1, EnumB380ChannelMode.CalcPeriod);
					// Channel 1 is left out of the analog list because in period mode it is
					// checked on its own.
					return new[] { 0, 2, 3 };
			}
			return new[] { 0, 1, 2, 3 };
		}

		static void Connect(CoreADCBase core, StandIn standIn, TypeProtocol protocol)
		{
			// The default address must already be loopback, through the host variable the base
			// class sets.
			AssertLoopback(core.FusedSettings.NetworkSettings.IPAddress);
			if (protocol == TypeProtocol.USB2)
				Environment.SetEnvironmentVariable(FTDI.DevicesVariable, standIn.UsbEntry("S1"));
			core.FusedSettings.TypeProtocol = protocol;
			core.FusedSettings.NetworkSettings.Port = (uint)standIn.Tcp.Port;
			if (core.FusedSettings.UdpNetworkSettings != null)
			{
				// The UDP link has no default address.
				core.FusedSettings.UdpNetworkSettings.IPAddress = System.Net.IPAddress.Loopback;
				core.FusedSettings.UdpNetworkSettings.Port = (uint)standIn.Udp.Port;
			}
		}

		/// <summary>
		/// Captures the board over the link, applies channel, input and time-base settings, then reads a frame and
		/// a logger stream that follow the board's signal after calibration.
		/// </summary>
		[Theory]
		[InlineData("b360s", TypeProtocol.TCP)]
		[InlineData("b360i", TypeProtocol.TCP)]
		[InlineData("b362", TypeProtocol.TCP)]
		[InlineData("b380", TypeProtocol.TCP)]
		[InlineData("b384", TypeProtocol.USB2)]
		[InlineData("b363adcs", TypeProtocol.UDP)]
		[InlineData("b362icp", TypeProtocol.UDP)]
		public void BoardAcquiresFramesAndStreams(string device, TypeProtocol protocol)
		{
			using (var standIn = StandIn.Start(device))
			{
				var board = (AmBoard)standIn.Device;
				var core = Create(device, Scheme);
				Connect(core, standIn, protocol);
				WaitFor(() => core.IsReady);
				// A nonzero lock shows the core took the board's lock while capturing it.
				Assert.NotEqual(0u, board.LockData);

				int[] analog = ApplyInputs(core);
				var frame = core.GetTimeBaseSettings(EnumWorkingMode.Frame);
				frame.SamplingTime.Value = 2e-5;
				frame.DataSize.Value = 300;
				core.SetChannelEnable(3, false);
				var data = Acquire(core, EnumWorkingMode.OneFrame, 300, 0);
				// The frame settings are checked as the values the board saw written to registers
				// 0x05 and 0x02.
				Assert.Equal(2000u, board.Written(0x05));
				Assert.Equal(0b0111u, board.Written(0x02));
				Assert.Empty(data[3]);
				Assert.Equal(0, board.Range(0));
				// Channel 3 is disabled for the frame; each other analog channel must follow the
				// board's signal within the calibration gain of its current range.
				foreach (int ch in analog.Where(ch => ch != 3))
				{
					Assert.Equal(300, data[ch].Length);
					AssertSignal(board.Signal, ch, data[ch], board.Calibration[ch, board.Range(ch)].Gain);
				}
				if (core is CoreB380ADC)
					Assert.All(data[1], value => Assert.Equal(1000f, value));

				core.SetChannelEnable(3, true);
				core.GetTimeBaseSettings(EnumWorkingMode.Continuous).SamplingTime.Value = 1e-4;
				// Channel 3 is enabled again, so the stream is read until outputs 0 to 3 each hold
				// 2000 points.
				data = Acquire(core, EnumWorkingMode.Continuous, 2000, 0, 1, 2, 3);
				Assert.True(board.LoggerMode);
				foreach (int ch in analog)
					AssertSignal(board.Signal, ch, data[ch], board.Calibration[ch, board.Range(ch)].Gain);
				if (core is CoreB362 b362)
				{
					// Encoder counts (3 per point) as position, and the digital input in bit 15.
					Assert.All(data[2].Skip(1).Zip(data[2], (next, last) => next - last), step => Assert.Equal(3 * b362.EncoderTickFactor, step, 6));
					Assert.All(data[3], bit => Assert.True(bit == 0 || bit == 1));
					Assert.Contains(1f, data[3]);
				}
			}
		}
	}
}
