using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Altalia.Signals;
using DeviceStandIns;
using MeterFramework.Core;
using MeterFramework.SellaLio;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	/// <summary>
	/// The device stand-ins run in-process (stubs/Devices) on 127.0.0.1 and free ports; every device address points
	/// at 127.0.0.1 through SELLALIO_DEVICE_HOST.
	/// </summary>
	public abstract class DeviceTestBase : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "devices_" + Guid.NewGuid().ToString("N"));
		protected readonly CoreScheme Scheme;

		protected DeviceTestBase()
		{
			Environment.SetEnvironmentVariable(DeviceAddress.HostVariable, "127.0.0.1");
			Directory.CreateDirectory(Path.Combine(_dir, "store"));
			Scheme = new CoreScheme(_dir, Path.Combine(_dir, "store"));
		}

		public virtual void Dispose()
		{
			Scheme.Dispose();
			Directory.Delete(_dir, true);
		}

		protected static void WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(clock.ElapsedMilliseconds < milliseconds, "timed out");
				Thread.Sleep(20);
			}
		}

		protected static float[] Values(CoreOutput output)
		{
			DataSample[] rows = null;
			output.Signal.GetTableData(0, (int)output.Signal.PointsCnt, ref rows);
			return rows.Select(row => row.Value).ToArray();
		}

		/// <summary>
		/// Runs the source in the mode until every enabled output holds at least points values.
		/// </summary>
		protected float[][] Acquire(CoreSource source, EnumWorkingMode mode, int points, params int[] outputs)
		{
			Scheme.WorkingMode = mode;
			source.ClearData();
			source.Start();
			try
			{
				WaitFor(() => outputs.All(o => source.Outputs[o].Signal.PointsCnt >= points), 20000);
			}
			finally
			{
				source.Stop();
			}
			return source.Outputs.Select(Values).ToArray();
		}

		/// <summary>
		/// Values match the stand-in's signal of the channel at some phase, within tolerance.
		/// </summary>
		protected static void AssertSignal(TestSignal signal, int channel, float[] values, double tolerance)
		{
			Assert.True(values.Length > 0);
			Assert.True(signal.Match(channel, values, tolerance) >= 0, "channel " + channel + " does not follow the signal");
		}

		protected static void AssertLoopback(IPAddress address)
		{
			Assert.Equal(IPAddress.Loopback, address);
		}
	}
}
