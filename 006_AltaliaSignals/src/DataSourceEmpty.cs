/*
 * Stands in as a signal source with no points: graph queries succeed with empty arrays, table
 * reads fail, lookups give -1 or NaN, and both ranges come back null.
 */
namespace Altalia.Signals
{
	/// <summary>
	/// A source with no points, standing in where a plotter is given none.
	/// </summary>
	public class DataSourceEmpty : IDataSource, IDataSourceWithProb
	{
		public event SignalAbstractEventDelegate OnDataChanged;

		public void GetDataRange(out RectD dataRange, out RectD sensorRange)
		{
			dataRange = null;
			sensorRange = null;
		}

		public bool GetGraphData(IAxis xAxis, ref GraphSample[] data, AbortFlag asyncAbort)
		{
			data = new GraphSample[0];
			return true;
		}

		public bool GetGraphData(IAxis xAxis, ref GraphSampleProb[] data, AbortFlag asyncAbort)
		{
			data = new GraphSampleProb[0];
			return true;
		}

		public bool GetTableData(long index, int count, ref DataSample[] data)
		{
			// Returns false and leaves data as it was, whereas SignalFreeTime returns true with an
			// empty array.
			return false;
		}

		public long FindPointByX(double x)
		{
			return -1;
		}

		public long PointsCnt
		{
			get { return 0; }
		}

		public double GetPointTime(long nIndex, bool assumeOptimizedLockCall)
		{
			return double.NaN;
		}

		public string GetPointAdditionalInfo(long nIndex)
		{
			return string.Empty;
		}
	}
}
