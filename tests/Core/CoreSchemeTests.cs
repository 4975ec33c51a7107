/*
 * Builds small CoreScheme graphs in a fresh temporary directory and checks what their units
 * compute. Helpers create a 3 s static sine source, link math units or parameters to its output 0,
 * and read outputs back as table rows. Settle makes a test wait for the scheme's synchronizer
 * queue, where view updates run, before values are read. The tests cover math functions and
 * parameters, saving and reloading a scheme with its signal files, appended data, a synchronizer
 * task that throws, and averaging once the scheme turns continuous.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Altalia.Signals;
using MeterFramework.Core;
using MeterFramework.Core.MathFunctions;
using Xunit;

namespace MeterFramework.Tests.Core
{
	public class CoreSchemeTests : IDisposable
	{
		/// <summary>
		/// Angular frequency of the 5 Hz test sine, so its period is 0.2 s and 3 s holds exactly 15
		/// periods.
		/// </summary>
		const double W = 2 * Math.PI * 5;
		/// <summary>
		/// A new directory per test, since xUnit makes one instance per test; Dispose removes it
		/// with all its contents.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "core_" + Guid.NewGuid().ToString("N"));

		public void Dispose() { Directory.Delete(_dir, true); }

		CoreScheme NewScheme(string store)
		{
			// The store directory has to exist before the scheme is built on it; the scheme's own
			// directory is the shared _dir.
			Directory.CreateDirectory(Path.Combine(_dir, store));
			return new CoreScheme(_dir, Path.Combine(_dir, store));
		}

		/// <summary>0.5 + 2 sin(2π·5 t) for t = 0 .. 2.999 s by 1 ms.</summary>
		static CoreStaticSignal Sine(CoreScheme scheme)
		{
			var times = Enumerable.Range(0, 3000).Select(i => i * 0.001).ToArray();
			var unit = new CoreStaticSignal(scheme);
			// Values are narrowed to float, so the abs check compares floats exactly while the
			// other checks use tolerances.
			unit.SetData(times, times.Select(t => (float)(0.5 + 2 * Math.Sin(W * t))).ToArray());
			return unit;
		}

		static CoreMathUnit MathOn(CoreUnit source, Func<ICoreMathFunction, ICoreMathFunction> function)
		{
			var unit = new CoreMathUnit(source.Scheme);
			// The link comes first because the function is built on the signal wrapper of input 0,
			// which now carries the source's output 0; UpdateData then computes the output.
			source.Scheme.CreateLink(source, 0, unit, 0);
			unit.MathFunction = function(unit.Inputs[0].SignalWrapper);
			unit.UpdateData();
			return unit;
		}

		static CoreParameter ParameterOn(CoreUnit source, EnumParameterType type)
		{
			// Type is set before linking; the parameter reads the source's output 0.
			var unit = new CoreParameter(source.Scheme) { Type = type };
			source.Scheme.CreateLink(source, 0, unit, 0);
			return unit;
		}

		/// <summary>Waits until the synchronizer has run every task queued so far (view updates).</summary>
		static void Settle(CoreScheme scheme)
		{
			var done = new ManualResetEventSlim();
			// The synchronizer runs tasks in queue order, so when this one sets the event every
			// earlier task has run; a 10 s wait that runs out fails the test.
			scheme.Synchronizer.EnqueueTask(done.Set);
			Assert.True(done.Wait(10000));
		}

		static DataSample[] Rows(CoreUnit unit)
		{
			DataSample[] rows = null;
			// 10000 rows from index 0 is more than any signal here holds, so the whole output is
			// read.
			unit.Outputs[0].Signal.GetTableData(0, 10000, ref rows);
			return rows;
		}

		[Fact]
		public void MathUnitsAndParametersComputeFromAStaticSignal()
		{
			using (var scheme = NewScheme("store"))
			{
				var sine = Sine(scheme);
				var abs = MathOn(sine, f => new MF_1ArgMath(f, Math.Abs));
				var derivative = MathOn(sine, f => new MF_Derivative(f));
				var integral = MathOn(sine, f => new MF_Integral(f));
				var lowPass = MathOn(sine, f => new MF_ButterworthFilter(f) { Fcut1 = 1, Order = 3 });
				var mean = ParameterOn(sine, EnumParameterType.Average);
				var period = ParameterOn(sine, EnumParameterType.Period);
				Settle(scheme);

				Assert.Equal(Rows(sine).Select(s => Math.Abs(s.Value)), Rows(abs).Select(s => s.Value));
				// The derivative of 0.5 + 2 sin(Wt) is 2W cos(Wt), whose amplitude 2W is about
				// 62.8, so 0.05 is a tight absolute bound.
				Assert.All(Rows(derivative), s => Assert.Equal(2 * W * Math.Cos(W * s.Time), s.Value, 0.05));
				DataSample last = Rows(integral).Last();
				Assert.Equal(2.999, last.Time, 6);
				// The exact integral from 0 is 0.5t + 2(1 − cos Wt)/W; at t = 2.999 it is checked
				// to 3 decimals.
				Assert.Equal(0.5 * 2.999 + 2 * (1 - Math.Cos(W * 2.999)) / W, last.Value, 3);
				// Once settled, 2/125 of the 5 Hz wave is left by the 3rd order 1 Hz low-pass.
				Assert.All(Rows(lowPass).Where(s => s.Time > 2.5), s => Assert.Equal(0.5, s.Value, 0.025));
				// Fifteen whole periods average the sine out to its 0.5 offset, and the period is
				// 1 / 5 Hz = 0.2 s.
				Assert.Equal(0.5, mean.Value, 3);
				Assert.Equal(0.2, period.Value, 3);
			}
		}

		static string[] UnitsOf(CoreScheme scheme)
		{
			// Type name, core ID and net ID per unit, sorted so the comparison after reloading
			// does not depend on unit order.
			return scheme.Units.Select(u => u.GetType().Name + " " + u.ID + " " + u.NetUnit.ID).OrderBy(s => s).ToArray();
		}

		static string[] LinksOf(CoreScheme scheme)
		{
			// One entry per connected input of each net unit, as "source:output > unit:input",
			// sorted the same way.
			return scheme.NetScheme.Units.SelectMany(u => Enumerable.Range(0, u.InputsCount)
				.Where(i => u.InputAt(i) != null)
				.Select(i => u.InputAt(i).Source.ID + ":" + u.InputAt(i).OutputIndex + " > " + u.ID + ":" + i))
				.OrderBy(s => s).ToArray();
		}

		[Fact]
		public void SavedSchemeLoadsWithTheSameUnitsLinksAndSignals()
		{
			string schemeFile = Path.Combine(_dir, "scheme.cfg"), coreFile = Path.Combine(_dir, "core.cfg");
			string[] units, links;
			DataSample[] samples;
			using (var scheme = NewScheme("saved"))
			{
				var sine = Sine(scheme);
				var abs = MathOn(sine, f => new MF_1ArgMath(f, Math.Abs));
				ParameterOn(abs, EnumParameterType.Period);
				Settle(scheme);
				// The net scheme and the core scheme go to separate files and are loaded back in
				// that same order below.
				scheme.NetScheme.SaveToFile(schemeFile);
				scheme.SaveToFile(coreFile);
				// The signal files are written out and then copied into the "opened" store that
				// the second scheme is created on.
				sine.Outputs.SaveAll();
				Directory.CreateDirectory(Path.Combine(_dir, "opened"));
				foreach (string file in sine.Outputs.AllUsedFiles)
					File.Copy(file, Path.Combine(_dir, "opened", Path.GetFileName(file)));
				units = UnitsOf(scheme);
				links = LinksOf(scheme);
				samples = Rows(sine);
			}

			using (var scheme = NewScheme("opened"))
			{
				scheme.NetScheme.LoadFromFile(schemeFile);
				scheme.LoadFromFile(coreFile);

				Assert.Equal(units, UnitsOf(scheme));
				// Three units (sine, abs, parameter) and two links (sine to abs, abs to
				// parameter), so the comparisons are not between empty lists.
				Assert.Equal(3, units.Length);
				Assert.Equal(links, LinksOf(scheme));
				Assert.Equal(2, links.Length);
				Assert.Equal(samples, Rows(scheme.Signals.Single()));
				Assert.Equal(EnumParameterType.Period, scheme.Units.OfType<CoreParameter>().Single().Type);
			}
		}

		[Fact]
		public void AddDataRightAfterNewDataStillRebuildsFromTheNewSamples()
		{
			using (var scheme = NewScheme("store"))
			{
				var sine = Sine(scheme);
				double[] times = Rows(sine).Select(s => s.Time).ToArray();
				sine.Outputs[0].PostProcOn = true;
				var abs = MathOn(sine, f => new MF_1ArgMath(f, Math.Abs));
				var max = ParameterOn(abs, EnumParameterType.MaxPeak);
				Settle(scheme);

				// A new run starts and its first samples are appended before anything is prepared;
				// the views are held until both messages are in.
				var gate = new ManualResetEventSlim();
				// This task blocks the synchronizer, so the view updates queued by SetData, the
				// AddData message and UpdateData all wait until gate.Set.
				scheme.Synchronizer.EnqueueTask(() => gate.Wait());
				sine.SetData(times, times.Select(t => -1.5f).ToArray());
				sine.ProcessCoreMessage(EnumCoreMessage.AddData);
				abs.UpdateData();
				gate.Set();
				Settle(scheme);

				// Every new sample is -1.5, so abs must give 1.5 throughout and the maximum peak
				// must follow the new data rather than the old sine.
				Assert.All(Rows(abs), s => Assert.Equal(1.5f, s.Value));
				Assert.Equal(1.5f, max.Value);
			}
		}

		[Fact]
		public void AThrowingTaskDoesNotStopTheSynchronizer()
		{
			using (var scheme = NewScheme("store"))
			{
				// Settle can only return if the synchronizer goes on to the next task after this
				// one throws.
				scheme.Synchronizer.EnqueueTask(() => throw new InvalidOperationException());
				Settle(scheme);
			}
		}

		[Fact]
		public void SignKeepsNaNAndNinePointSmoothingKeepsAConstant()
		{
			using (var scheme = NewScheme("store"))
			{
				var times = Enumerable.Range(0, 20).Select(i => i * 0.001).ToArray();
				var mixed = new CoreStaticSignal(scheme);
				mixed.SetData(times.Take(4).ToArray(), new[] { 3f, float.NaN, -0.5f, 0f });
				var level = new CoreStaticSignal(scheme);
				level.SetData(times, times.Select(t => 2.5f).ToArray());

				var sign = MathOn(mixed, f => new MF_Sign(f));
				var smooth = MathOn(level, f => new MF_OMNK2Smoothing(f, MF_BaseMNK2Smoothing.EnumSize.S9));

				// Sign maps 3, NaN, -0.5, 0 to 1, NaN, -1, 0; float equality treats NaN as equal
				// to NaN, so the element-wise check can pass.
				Assert.Equal(new[] { 1f, float.NaN, -1f, 0f }, Rows(sign).Select(s => s.Value));
				// The last 4 samples wait for the neighbours after them.
				Assert.Equal(Enumerable.Repeat(2.5f, 16), Rows(smooth).Select(s => s.Value));
			}
		}

		[Fact]
		public void TwoButterworthFiltersKeepTheirOwnSettingsOnAppendedData()
		{
			using (var scheme = NewScheme("store"))
			{
				// Exactly uniform spacing, so the sample interval alone never tells the filters apart.
				var samples = Enumerable.Range(0, 2048).Select(i => new DataSample(i / 1024.0, (float)Math.Sin(W * i / 1024.0))).ToList();
				var source = new CoreStaticSignal(scheme);
				// Only the first 1024 samples (1 s) go in at first; the other 1024 are appended to
				// signal 0 later.
				source.SetData(samples.Take(1024).Select(s => s.Time).ToArray(), samples.Take(1024).Select(s => s.Value).ToArray());
				Func<ICoreMathFunction, ICoreMathFunction> lowPass = f => new MF_ButterworthFilter(f) { Fcut1 = 1, Order = 3 };
				var first = MathOn(source, lowPass);
				// A second filter with other settings on the same source is never read; it is
				// there so the first filter must keep its own settings beside it.
				MathOn(source, f => new MF_ButterworthFilter(f) { Fcut1 = 20, Order = 2 });

				source.Outputs[0].Signal.Signal(0).AddSamples(samples.Skip(1024).ToList());
				source.ProcessCoreMessage(EnumCoreMessage.AddData);
				first.UpdateData();

				// A fresh filter with the first one's settings, run over all 2048 samples at once,
				// is the reference that the appended first filter must equal exactly.
				Assert.Equal(Rows(MathOn(source, lowPass)).Select(s => s.Value), Rows(first).Select(s => s.Value));
			}
		}

		[Fact]
		public void AveragingStopsWhenTheSchemeTurnsContinuous()
		{
			using (var scheme = NewScheme("store"))
			{
				var sine = Sine(scheme);
				var mean = ParameterOn(sine, EnumParameterType.Average);
				Settle(scheme);
				// Averaging over 2 runs is set before the mode turns continuous.
				mean.AveragingCountInOscMode.Value = 2;
				scheme.WorkingMode = EnumWorkingMode.Continuous;

				double[] times = Rows(sine).Select(s => s.Time).ToArray();
				// Two levels in turn, each settled; an average over 2 would give 2, so 3 shows
				// only the last run counts.
				foreach (float level in new[] { 1f, 3f })
				{
					sine.SetData(times, times.Select(t => level).ToArray());
					Settle(scheme);
				}

				Assert.Equal(3, mean.Value, 3);
			}
		}
	}
}
