/*
 * Checks how signals are reduced for drawing. Samples that share a pixel column become one min/max
 * pair, and the Array1DWrapper transform multiplier is applied once. It also covers empty signals,
 * RectD unions and binned min/max lookups. TenPixelsPerUnit gives a fixed linear axis of 10 pixels
 * per unit. Ramp gives a known array, so every expected column, range and bin can be worked out by
 * hand.
 */
using System.Collections.Generic;
using System.Linq;
using Altalia.Common;
using Altalia.GraphComponent.Signals;
using Altalia.Signals;
using Xunit;

namespace MeterFramework.Tests.Graph
{
	public class SignalTests
	{
		/// <summary>0..10 on 100 pixels.</summary>
		class TenPixelsPerUnit : IAxis
		{
			public bool Disposed { get { return false; } }
			public void Dispose() { }
			/// <summary>
			/// Mapping by ×10 puts X from 0 to 10 on pixels 0 to 100, so one pixel column spans 0.1
			/// in X, matching the pixel weight below.
			/// </summary>
			public double ValueToScreen(double value) { return value * 10; }
			public double ValueToScreenSaturated(double value) { return value * 10; }
			public double ScreenToValue(double pixel) { return pixel / 10; }
			public double GetPixelWeight(double axisValue) { return 0.1; }
			public int Length { get { return 100; } }
			public double MinValue { get { return 0; } }
			public double MaxValue { get { return 10; } }
		}

		[Fact]
		public void SamplesInOnePixelBecomeTheirMinAndMaxAndGapsAreSkipped()
		{
			var signal = new SignalSimpleSorted();
			// All four X values are under 0.1, so they share pixel column 0. The NaN at 0.02 is a
			// gap and must take part in neither the minimum nor the maximum. That leaves −1 at X
			// 0.04 as the minimum and 3 at X 0.00 as the maximum.
			signal.AddSamples(new List<DataSample> {
				new DataSample(0.00, 3), new DataSample(0.02, float.NaN), new DataSample(0.04, -1), new DataSample(0.06, 2) });
			GraphSample[] data = null;

			Assert.True(signal.GetGraphData(new TenPixelsPerUnit(), ref data, null));

			// Single also proves that the gap did not split the column into two samples.
			GraphSample column = Assert.Single(data);
			Assert.Equal(0, column.ScreenPosX);
			Assert.Equal(new[] { 0.04, -1 }, new[] { column.MinPoint.X, column.MinPoint.Y });
			Assert.Equal(new[] { 0.00, 3 }, new[] { column.MaxPoint.X, column.MaxPoint.Y });
		}

		[Fact]
		public void ArrayWrapperRangeAndGraphDataAreMultipliedOnce()
		{
			var source = new Array1DWrapper { Array = new float[] { 1, 2, 3 } };
			// With a multiplier of 2 the raw values 1..3 must become 2..6 once, not 4..12. Both
			// the range and the drawn data are checked.
			source.Transform.Multiplier = 2;

			source.GetDataRange(out RectD dataRange, out RectD sensorRange);
			Assert.Equal(new double[] { 2, 6 }, new[] { dataRange.Bottom, dataRange.Top });

			GraphSample[] data = null;
			Assert.True(source.GetGraphData(new TenPixelsPerUnit(), ref data, null));
			// Each of the three samples lands in its own column, so each MaxPoint is just the
			// transformed value.
			Assert.Equal(new double[] { 2, 4, 6 }, data.Select(sample => sample.MaxPoint.Y));
		}

		[Fact]
		public void EmptySignalAndEmptyAdditionDoNotThrow()
		{
			// With no samples, GetDataRange must still return. The sensor range passes through
			// with its bottom −1 and top 5, even though the left and right bounds are NaN.
			var signal = new SignalSimpleSorted { SensorRange = new RectD(double.NaN, double.NaN, -1, 5) };
			signal.GetDataRange(out RectD dataRange, out RectD sensorRange);
			Assert.Equal(new double[] { -1, 5 }, new[] { sensorRange.Bottom, sensorRange.Top });

			signal.AddSamples(new List<DataSample> { new DataSample(0, 1), new DataSample(1, 2) });
			// An empty list adds nothing and must not throw, so the count stays at the 2 points
			// added before.
			signal.AddSamples(new List<DataSample>());
			Assert.Equal(2, signal.PointsCnt);
		}

		[Fact]
		public void UnionGrowsARectangleOfNaNsToThePointsGiven()
		{
			// Starting from all-NaN bounds, the first Union sets every bound to (3, −1). The
			// second widens them to Left 3, Right 5, Bottom −1, Top 2.
			var rect = new RectD(double.NaN, double.NaN, double.NaN, double.NaN).Union(3, -1).Union(5, 2);
			Assert.Equal(new double[] { 3, 5, -1, 2 }, new[] { rect.Left, rect.Right, rect.Bottom, rect.Top });
		}

		/// <summary>The values 0..99, one per index.</summary>
		class Ramp : IYXdx
		{
			public float[] Yarray { get; } = Enumerable.Range(0, 100).Select(i => (float)i).ToArray();
			public float this[int idx] { get { return Yarray[idx]; } }
			public int Length { get { return Yarray.Length; } }
			public double XFactor { get; set; } = 1;
			public double XOrigin { get; set; }
			public void Clear() { }
			public double GetX(int idx) { return XOrigin + idx * XFactor; }
			/// <summary>
			/// The index is truncated toward zero, so any X inside [i, i+1) maps to index i when
			/// XFactor is 1.
			/// </summary>
			public int IndexOfX(double x) { return (int)((x - XOrigin) / XFactor); }
			public object SyncObj { get; } = new object();
		}

		[Fact]
		public void IndexedRangeSpanningSeveralBinsLeavesTheStoredBinsAsTheyWere()
		{
			// The assertions show bins of 10 values, so bin 0 holds the values 0..9.
			var indexer = new ArrayIndexerF(new Ramp(), 10);

			// The range 0..30 spans three bins. The merged result counts the 30 values 0..29, with
			// minimum 0 and maximum 29.
			var range = indexer.GetIndexerSample(0, 30);
			Assert.Equal(new[] { 30, 0, 29 }, new[] { range.Count, (int)range.MinValue, (int)range.MaxValue });
			// After the merge, bin 0 must still report 10, 0 and 9, so merging works on a separate
			// sample and does not add into the stored first bin.
			Assert.Equal(new[] { 10, 0, 9 }, new[] { indexer[0].Count, (int)indexer[0].MinValue, (int)indexer[0].MaxValue });
		}
	}
}
