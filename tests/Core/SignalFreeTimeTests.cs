/*
 * Exercises SignalFreeTime signals kept in temporary files named by a mask: writing, storing and
 * reopening, resuming a file cut short, leaving out samples by time, the time offset and value
 * transform seen by readers, and reading while another thread rewrites the signal. Rows reads
 * table samples and Columns reads per-pixel graph columns through a fixed axis; both fail the test
 * if the read returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Altalia.Signals;
using Xunit;

namespace MeterFramework.Tests.Core
{
	public class SignalFreeTimeTests : IDisposable
	{
		/// <summary>0..10 on 100 pixels.</summary>
		class TenPixelsPerUnit : IAxis
		{
			public bool Disposed { get { return false; } }
			public void Dispose() { }
			/// <summary>
			/// A value v lands on pixel 10v, so 0.04 and 0.06 fall in column 0 and 20 lands at 200,
			/// past the 100-pixel length.
			/// </summary>
			public double ValueToScreen(double value) { return value * 10; }
			public double ValueToScreenSaturated(double value) { return value * 10; }
			public double ScreenToValue(double pixel) { return pixel / 10; }
			public double GetPixelWeight(double axisValue) { return 0.1; }
			public int Length { get { return 100; } }
			public double MinValue { get { return 0; } }
			public double MaxValue { get { return 10; } }
		}

		readonly string _dir = Path.Combine(Path.GetTempPath(), "sft_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// {0} is filled with a file index; the first file is SIG_x__0.sig.
		/// </summary>
		string Mask { get { return Path.Combine(_dir, "SIG_x__{0}.sig"); } }

		public SignalFreeTimeTests() { Directory.CreateDirectory(_dir); }
		public void Dispose() { Directory.Delete(_dir, true); }

		static DataSample[] Rows(ISignalFreeTime s)
		{
			DataSample[] rows = null;
			Assert.True(s.GetTableData(0, 1000, ref rows));
			return rows;
		}

		static GraphSample[] Columns(ISignalFreeTime s)
		{
			GraphSample[] cols = null;
			Assert.True(s.GetGraphData(new TenPixelsPerUnit(), ref cols, new AbortFlag()));
			return cols;
		}

		[Fact]
		public void WrittenStoredAndReopenedSignalGivesBackSamplesColumnsAndRange()
		{
			var s = SignalFreeTime.CreateNewSignal("Signal", "", Mask, 3);
			s.AddSamples(new List<DataSample> { new DataSample(0.00, 3), new DataSample(0.04, -1), new DataSample(0.06, 2),
				new DataSample(0.5, float.NaN), new DataSample(1.0, 5) });
			s.AddSamples(new DataSample(20.0, 7));
			Assert.True(s.Store(false));
			DataSample[] rows = Rows(s);
			GraphSample[] cols = Columns(s);
			s.Dispose();

			bool restored;
			// Reopened with resume allowed; restored stays false because the stored file is whole.
			var r = SignalFreeTime.OpenSignal("Signal", "", Mask, true, 3, out restored);

			Assert.False(restored);
			// The NaN sample counts as a point: six samples were added.
			Assert.Equal(6, r.PointsCnt);
			Assert.Equal(rows, Rows(r));
			Assert.Equal(cols, Columns(r));
			// Column 0 joins three samples, then a gap, column 10, and the sample past the view.
			Assert.Equal(new[] { 0, 5, 10, 200 }, cols.Select(c => c.ScreenPosX));
			Assert.Equal(new[] { -1.0, 3 }, new[] { cols[0].MinPoint.Y, cols[0].MaxPoint.Y });
			Assert.True(cols[1].IsDiscontinuity);
			RectD range, sensor;
			r.GetDataRange(out range, out sensor);
			// The range spans times 0 to 20 and values -1 to 7; the NaN value does not widen it.
			Assert.Equal(new double[] { 0, 20, -1, 7 }, new[] { range.Left, range.Right, range.Bottom, range.Top });
			Assert.Equal(Path.Combine(_dir, "SIG_x__0.sig"), Assert.Single(r.UsedFiles));
		}

		[Fact]
		public void AFileCutShortReopensWithItsWholeSamplesOnlyWhenResumeIsAllowed()
		{
			var s = SignalFreeTime.CreateNewSignal("Signal", "", Mask, 100);
			s.AddSamples(new List<DataSample> { new DataSample(1, 1), new DataSample(2, 2), new DataSample(3, 3) });
			s.Store(false);
			s.Dispose();
			string file = string.Format(Mask, 0);
			using (var fs = new FileStream(file, FileMode.Open))
				fs.SetLength(fs.Length - 5);
			bool restored;

			// Without resume the partial file is rejected; with it, the signal opens on its whole
			// samples.
			Assert.Throws<FileLoadException>(() => SignalFreeTime.OpenSignal("Signal", "", Mask, false, 100, out restored));
			var r = SignalFreeTime.OpenSignal("Signal", "", Mask, true, 100, out restored);

			Assert.True(restored);
			Assert.Equal(new[] { 1.0, 2 }, Rows(r).Select(d => d.Time));
			// The file is cut back to 8 bytes plus 12 for each of the 2 whole samples kept.
			Assert.Equal(8 + 2 * 12, new FileInfo(file).Length);
		}

		[Fact]
		public void SamplesWithoutAValidTimeOrEarlierThanTheLastAreLeftOut()
		{
			var s = SignalFreeTime.CreateNewSignal("Signal", "", Mask, 100);

			// Only (1, 1) and (1, 4) are kept: the NaN value at time 0, the NaN time and time 0.5,
			// earlier than 1, are left out, while a time equal to the last is accepted.
			var added = s.AddSamples(new List<DataSample> { new DataSample(0, float.NaN), new DataSample(1, 1),
				new DataSample(double.NaN, 2), new DataSample(0.5, 3), new DataSample(1, 4) });

			Assert.Equal(2, added.SamplesAdded);
			Assert.Equal(new[] { 1f, 4 }, Rows(s).Select(d => d.Value));
		}

		[Fact]
		public void ReadersSeeTheTimeOffsetAndTheTransform()
		{
			var s = SignalFreeTime.CreateNewSignal("Signal", "", Mask, 100);
			s.AddSamples(new List<DataSample> { new DataSample(0, 1), new DataSample(1, 2) });

			s.XAxisAdditionalOffset = 10;
			s.Transform = new LinearTransform(2, 1);

			// With the offset removed, 10.5 is raw time 0.5, between the samples at 0 and 1, and
			// index 1 is expected.
			Assert.Equal(1, s.FindPointByX(10.5));
			// Times move by 10 and values go through 2v + 1: 1 becomes 3 and 2 becomes 5.
			Assert.Equal(new[] { new DataSample(10, 3), new DataSample(11, 5) }, Rows(s));
			RectD range, sensor;
			s.GetDataRange(out range, out sensor);
			Assert.Equal(new double[] { 10, 11, 3, 5 }, new[] { range.Left, range.Right, range.Bottom, range.Top });
		}

		[Fact]
		public void TheGraphReadsWholeFramesWhileAMeasurerRewritesThem()
		{
			var s = SignalFreeTime.CreateNewSignal("Signal", "", Mask, 1000);
			var writer = new Thread(() =>
			{
				// Each frame clears the signal and writes 200 samples whose values all equal the
				// frame number.
				for (int frame = 0; frame < 2000; frame++)
				{
					s.Clear(false);
					s.AddSamples(Enumerable.Range(0, 200).Select(i => new DataSample(i * 0.05, frame)).ToList());
				}
			});
			writer.Start();
			while (writer.IsAlive)
			{
				// At most one distinct value in a read means it never mixed samples of two frames.
				Assert.True(Columns(s).Select(c => c.MaxPoint.Y).Distinct().Count() <= 1);
				Assert.True(Rows(s).Select(d => d.Value).Distinct().Count() <= 1);
			}

			// After the last frame the signal holds just that frame's 200 samples.
			Assert.Equal(200, s.PointsCnt);
		}
	}
}
