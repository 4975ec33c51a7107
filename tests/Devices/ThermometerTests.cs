using System.Linq;
using DeviceStandIns;
using MeterFramework.Core;
using MeterFramework.SellaLio;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	public class ThermometerTests : DeviceTestBase
	{
		static void SetSensors(CoreB390Termometer core)
		{
			core.SetSensor(0, EnumB390SensorType.PT100);
			core.SetSensor(1, EnumB390SensorType.Ktype);
			core.SetSensor(2, EnumB390SensorType.BuildIn);
			core.SetSensor(3, EnumB390SensorType.PT100);
		}

		/// <summary>
		/// PT100 and thermocouple channels give the stand-in's temperatures, the built-in sensor its terminal's.
		/// </summary>
		static void AssertTemperatures(AmThermometer device, float[][] data)
		{
			AssertSignal(device.Signal, 0, data[0], 0.05);
			AssertSignal(device.Signal, 1, data[1], 0.1);
			Assert.All(data[2], t => Assert.Equal(device.ReferenceTemperature(2), t, 1));
			AssertSignal(device.Signal, 3, data[3], 0.05);
		}

		[Fact]
		public void B390MeasuresPt100AndThermocoupleChannels()
		{
			using (var standIn = StandIn.Start("b390"))
			{
				var device = (AmThermometer)standIn.Device;
				var core = new CoreB390Termometer(Scheme);
				AssertLoopback(core.NetworkSettings.IPAddress);
				core.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				WaitFor(() => core.IsReady);

				SetSensors(core);
				var frame = core.GetTimeBaseSettings(EnumWorkingMode.Frame);
				frame.SamplingTime.Value = 0.02;
				frame.DataSize.Value = 20;
				var data = Acquire(core, EnumWorkingMode.OneFrame, 20, 0);
				// A 0.02 s sampling time reaches the device as a 20 ms period.
				Assert.Equal(20u, device.PeriodMs);
				Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(0, 4).Select(device.IsPt100));
				Assert.All(data, channel => Assert.Equal(20, channel.Length));
				AssertTemperatures(device, data);

				data = Acquire(core, EnumWorkingMode.Continuous, 6, 0, 1, 2, 3);
				Assert.Equal(100u, device.PeriodMs);
				AssertTemperatures(device, data);
			}
		}

		/// <summary>
		/// B391 over Ethernet; without conversion the values are ohms and millivolts.
		/// </summary>
		[Fact]
		public void B391ReportsRawValuesWithoutConversion()
		{
			using (var standIn = StandIn.Start("b391"))
			{
				var device = (AmThermometer)standIn.Device;
				var core = new CoreB391Termometer(Scheme);
				core.FusedSettings.TypeProtocol = ValreNor.Transport.TypeProtocol.TCP;
				core.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				WaitFor(() => core.IsReady);

				SetSensors(core);
				core.SkipConvertion = true;
				var data = Acquire(core, EnumWorkingMode.OneFrame, 10, 0);
				// Callendar–Van Dusen resistance of a PT100 with R0 = 100 Ω at the reference
				// temperature. At 25 °C it gives 100 × (1 + 0.0977 − 0.00036) ≈ 109.73 Ω.
				double r = 100 * (1 + 3.9083e-3 * device.ReferenceTemperature(2) - 5.775e-7 * device.ReferenceTemperature(2) * device.ReferenceTemperature(2));
				Assert.All(data[2], ohm => Assert.Equal(r, ohm, 1));
				Assert.All(data[1], mv => Assert.InRange(mv, -0.1, 0.5));
				// 106.9 to 109.7 Ω is a PT100 between about 17.7 and 24.9 °C.
				Assert.All(data[0], ohm => Assert.InRange(ohm, 106.9, 109.7));
			}
		}
	}
}
