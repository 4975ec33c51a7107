using Altalia.Common;

namespace Altalia.Signals
{
	/// <summary>
	/// The lowest and the highest sample of a run of samples; gaps are left out. A range made by
	/// CreateNaN holds no sample yet.
	/// </summary>
	public struct DataRange
	{
		public DataSample MinSample;
		public DataSample MaxSample;

		public DataRange(DataSample sample)
		{
			MinSample = sample;
			MaxSample = sample;
		}

		public static DataRange CreateNaN()
		{
			return new DataRange(DataSample.Discontinuity);
		}

		public void Union(ref DataSample sample)
		{
			if (sample.IsDiscontinuity)
				return;
			if (MinSample.IsDiscontinuity || sample.Value < MinSample.Value)
				MinSample = sample;
			if (MaxSample.IsDiscontinuity || sample.Value > MaxSample.Value)
				MaxSample = sample;
		}

		/// <summary>The range as one screen column; a range with no sample gives a gap.</summary>
		public GraphSample CreateGraphSample(int screenPosX)
		{
			return new GraphSample(screenPosX,
				new PointD(MinSample.Time, MinSample.Value),
				new PointD(MaxSample.Time, MaxSample.Value));
		}
	}
}
