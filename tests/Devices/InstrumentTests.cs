using System.Linq;
using System.Net;
using DeviceStandIns;
using MeterFramework.Core;
using MeterFramework.Core.Devices;
using MeterFramework.SellaLio;
using ValreNor.Transport;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	public class InstrumentTests : DeviceTestBase
	{
		[Fact]
		public void OptoConPollsBothTemperatures()
		{
			using (var standIn = StandIn.Start("optocon"))
			{
				var device = (OptoConDevice)standIn.Device;
				var core = new CoreOptoConTermometer(Scheme);
				AssertLoopback(core.NetworkSettings.IPAddress);
				core.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				core.AvgSize[0] = core.AvgSize[1] = 1;
				WaitFor(() => core.IsReady);

				// The frame size is set to the same 2 samples that Acquire is asked for below.
				core.GetTimeBaseSettings(EnumWorkingMode.Frame).DataSize.Value = 2;
				var data = Acquire(core, EnumWorkingMode.OneFrame, 2, 0, 1);
				AssertSignal(device.Signal, 0, data[0], 0.051);
				AssertSignal(device.Signal, 1, data[1], 0.051);

				data = Acquire(core, EnumWorkingMode.Continuous, 2, 0, 1);
				AssertSignal(device.Signal, 0, data[0], 0.051);
				AssertSignal(device.Signal, 1, data[1], 0.051);
			}
		}

		[Fact]
		public void RfGeneratorReportsPowersAndTemperature()
		{
			using (var standIn = StandIn.Start("rfgen"))
			{
				var device = (RfGeneratorDevice)standIn.Device;
				var core = new CoreRFGenerator(Scheme);
				AssertLoopback(core.NetworkSettings.IPAddress);
				core.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				WaitFor(() => core.IsReady);

				core.GetTimeBaseSettings(EnumWorkingMode.Frame).DataSize.Value = 2;
				var data = Acquire(core, EnumWorkingMode.OneFrame, 2, 0);
				Assert.All(data[0], requested => Assert.Equal(100f, requested));
				AssertSignal(device.Signal, 0, data[1], 0.051);
				AssertSignal(device.Signal, 1, data[2], 0.051);
				Assert.All(data[4], temperature => Assert.Equal(40f, temperature));

				data = Acquire(core, EnumWorkingMode.Continuous, 2, 0);
				AssertSignal(device.Signal, 0, data[1], 0.051);
				// Channel 3 must equal channel 1 minus channel 2, sample by sample. The 0.11
				// allowance covers two errors of up to 0.051 each (0.102).
				Assert.Equal(data[1].Zip(data[2], (f, r) => f - r), data[3], new Tolerance(0.11));
			}
		}

		/// <summary>
		/// DME5000 over TCP: mode commands, then the 500 Hz distance stream (low-pass filtered in frames).
		/// </summary>
		[Fact]
		public void Dme5000StreamsDistances()
		{
			using (var standIn = StandIn.Start("dme5000"))
			{
				var device = (Dme5000Device)standIn.Device;
				var core = new CoreDME5000TCP(Scheme);
				AssertLoopback(core.NetworkSettings.IPAddress);
				core.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				WaitFor(() => core.IsReady);

				core.GetTimeBaseSettings(EnumWorkingMode.Frame).DataSize.Value = 100;
				var data = Acquire(core, EnumWorkingMode.OneFrame, 100, 0);
				Assert.Equal(100, data[0].Length);
				Assert.All(data[0], d => Assert.InRange(d, 0.8, 1.2));

				data = Acquire(core, EnumWorkingMode.Continuous, 500, 0);
				AssertSignal(device.Signal, 0, data[0], 1e-4);
			}
		}

		/// <summary>
		/// The E7-22 RLC meter has no unit of its own: its driver reads R, Q and D in meter mode.
		/// </summary>
		[Fact]
		public void E722ReadsResistanceQualityAndLoss()
		{
			using (var standIn = StandIn.Start("e722"))
			using (var meter = new RLCMeterE722(new TCPIPTransport { IPAddress = IPAddress.Loopback, Port = (uint)standIn.Tcp.Port, Timeout = 500 }))
			{
				meter.Capture();
				Assert.True(meter.IsReady);
				meter.SamplingTime = 0.3;
				meter.Init(EnumWorkMode.Meter);
				meter.ApplySettings();
				meter.Start();
				// Waits until at least two replies are buffered, because the assertions index the
				// first two. The descriptor is fetched again after Finish so that everything
				// collected is read.
				WaitFor(() => meter.GetMeterDataInfo().DataSize >= 2);
				meter.Finish();
				var descriptor = meter.GetMeterDataInfo();
				meter.ReadMeterData(descriptor, out object buffer);
				// ReadMeterData hands back an untyped buffer, which here holds RLCMeterE722Reply
				// items.
				var replies = (RLCMeterE722Reply[])buffer;
				Assert.All(replies, reply => Assert.True(reply.IsValid));
				Assert.Equal(new[] { 1000f, 1001f }, replies.Take(2).Select(reply => reply.R));
				Assert.Equal(8.12f, replies[0].Q, 3);
				Assert.Equal(0.123f, replies[0].D, 3);
				meter.Release();
			}
		}

		/// <summary>
		/// Float comparer that treats values within the given distance as equal, so that a whole
		/// channel can be compared in one Assert.Equal.
		/// </summary>
		class Tolerance : System.Collections.Generic.IEqualityComparer<float>
		{
			readonly double _Tolerance;
			public Tolerance(double tolerance) { _Tolerance = tolerance; }
			public bool Equals(float x, float y) => System.Math.Abs(x - y) <= _Tolerance;
			/// <summary>
			/// A constant hash stays consistent with the tolerant Equals: values that count as
			/// equal, such as 1.00 and 1.05 under 0.11, must hash alike.
			/// </summary>
			public int GetHashCode(float value) => 0;
		}
	}
}
