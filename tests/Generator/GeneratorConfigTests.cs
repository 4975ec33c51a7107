/*
 * Exercises generator settings on virtual boards from the generators factory without opening any
 * window. Settings travel through a Bundle: each object saves into a named section, and the bundle
 * is written to a temporary file and loaded back. The loaded sections are applied to a second
 * board, which is then read directly.
 */
using System;
using System.IO;
using Altalia.Generator.Configuration;
using Altalia.Generator.Device;
using GeneratorsLibrary.Interop;
using Xunit;

namespace MeterFramework.Tests.Generator
{
	/// <summary>
	/// 013's classes that need no WPF. Channel, Generator and DeviceManager hold WPF types (a ClockOutput field,
	/// MessageBox, dialogs), which Mono cannot load, so these tests touch only Configuration/*, TriggerIn,
	/// TriggerOut and ChannelConfigInfo.
	/// </summary>
	public class GeneratorConfigTests
	{
		/// <summary>
		/// Each call creates a new virtual board, so source and target below share no state.
		/// </summary>
		static IGenerator Board()
		{
			return new GeneratorsFactoryClass().CreateGenerator(GeneratorType.VirtualGenerator);
		}

		[Fact]
		public void TriggerSettingsExportedToJsonReachAnotherDevice()
		{
			var source = Board();
			var trigger = new TriggerOut(source.GetTrigger());
			var config = trigger.GetConfig();
			config.source = TriggerSource.PulseGenTriggerSource;
			config.period = 0.25;
			trigger.SetConfig(config);
			trigger.Enabled = true;
			var sync = new TriggerIn(source.GetExternalSync()) { SyncMode = SyncMode.AC_LOPASS, SyncLevel = 1.5 };
			var bundle = new Bundle();
			trigger.SaveSettings(bundle.GetBundle("TriggerOut"));
			sync.SaveSettings(bundle.GetBundle("TriggerIn"));
			var file = Path.GetTempFileName();
			bundle.Save(file);

			var loaded = Bundle.Load(file);
			var target = Board();
			new TriggerOut(target.GetTrigger()).LoadSettings(loaded.GetBundle("TriggerOut"));
			new TriggerIn(target.GetExternalSync()).LoadSettings(loaded.GetBundle("TriggerIn"));
			// The temp file is deleted once loaded; the assertions read the target board, not the
			// file.
			File.Delete(file);

			Assert.Equal(TriggerSource.PulseGenTriggerSource, target.GetTrigger().GetConfig().source);
			Assert.Equal(0.25, target.GetTrigger().GetConfig().period);
			Assert.True(target.GetTrigger().GetEnabled());
			Assert.Equal(SyncMode.AC_LOPASS, target.GetExternalSync().GetSyncMode());
			Assert.Equal(1.5, target.GetExternalSync().GetSyncLevel());
		}

		[Fact]
		public void EnumsReadBackFromJsonAndUndefinedValuesGiveTheDefault()
		{
			var bundle = new Bundle();
			bundle.SetValue("Slope", SignalSlope.FallingSlope);
			bundle.SetValue("Broken", 7);
			var file = Path.GetTempFileName();
			bundle.Save(file);
			var loaded = Bundle.Load(file);
			File.Delete(file);

			Assert.Equal(SignalSlope.FallingSlope, loaded.GetValue("Slope", SignalSlope.RisingSlope));
			// 7 is not a defined SignalSlope value, so GetValue falls back to the default passed
			// in.
			Assert.Equal(SignalSlope.RisingSlope, loaded.GetValue("Broken", SignalSlope.RisingSlope));
		}

		[Fact]
		public void AmplitudeAndOffsetLimitsFollowTheDacRange()
		{
			var channel = Board().GetChannel(0);
			var info = new ChannelConfigInfo(channel);
			Assert.Equal(10, info.MaxAmplitude);

			// The info object was built before the range change, so the limits below show that it
			// reads them from the channel when asked.
			channel.SetDacRange(DacRange.Vdac2);

			Assert.Equal(-2, info.MinAmplitude);
			Assert.Equal(2, info.MaxOffset);
		}
	}
}
