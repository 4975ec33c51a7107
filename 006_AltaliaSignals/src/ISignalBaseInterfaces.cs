using System;
using Altalia.Common;

namespace Altalia.Signals
{
	/// <summary>
	/// Disposed lets a holder find out whether the sender was disposed first.
	/// </summary>
	public interface IAxis : IDisposable//case: sender disposed first
	{
		bool Disposed { get; }
		double ValueToScreen(double value);
		double ValueToScreenSaturated(double value);
		double ScreenToValue(double pixel);
		double GetPixelWeight(double axisValue);
		int Length { get; }
		double MinValue { get; }
		double MaxValue { get; }
	}//interface IAxis

	//-------------- DataSource -----------------

	public interface IDataSourceSimple//in case of index/compression data damage must return valid empty sequency
	{
		void GetDataRange(out RectD dataRange, out RectD sensorRange);
		event SignalAbstractEventDelegate OnDataChanged;
	}//interface IDataSource

	public interface IDataSourceGraph : IDataSourceSimple
	{
		//must return empty data if region is fully out of signal range
		//should return only subset of data between threshold points
		//in case of GetPointsInRegion() fail returns false
		//[in] xAxis - for converting from time (double) values to screen positions in pixels (ValueToScreen()) and back (ScreenToValue())
		//[out] data - returned sample array
		//[in] asyncAbort - parameter for aborting memory read operation
		bool GetGraphData(IAxis xAxis, ref GraphSample[] data, AbortFlag asyncAbort);
	}//interface IDataSourceGraph: IDataSourceSimple

	public interface IDataSourceGraphWithProb : IDataSourceSimple
	{
		//must return empty data if region is fully out of signal range
		//should return only subset of data between threshold points
		//in case of GetPointsInRegion() fail returns false
		//[in] xAxis - for converting from time (double) values to screen positions in pixels (ValueToScreen()) and back (ScreenToValue())
		//[out] data - returned sample array
		//[in] asyncAbort - parameter for aborting memory read operation
		bool GetGraphData(IAxis xAxis, ref GraphSampleProb[] data, AbortFlag asyncAbort);
	}//interface IDataSourceGraph: IDataSourceSimple

	public interface IDataSourceTable: IDataSourceSimple
	{
		bool GetTableData(long index, int count, ref DataSample[] data);

		/// <summary>
		/// in case of index/compression data damage points count may vary, so use PointsCnt instead of Last()
		/// </summary>
		long FindPointByX(double x);	//returns negative value if there is no points

		long PointsCnt { get; }
		double GetPointTime(long nIndex, bool assumeOptimizedLockCall);

		string GetPointAdditionalInfo(long nIndex);
	}//interface IDataSourceTable

	public interface IDataSourceTableProb : IDataSourceTable, IDataSourceSimple
	{
		bool GetTableData(long index, int count, ref DataSampleProb[] data);

		//Must return values of specified type (dataType). If specified type is absent then return value of alternative type.
		bool GetTableData(long index, int count, RequestGoal dataType, ref DataSample[] data);
	}//interface IDataSourceTableProb : IDataSourceTable

	public interface IDataStruct
	{
		//Determine data structure compression type and get size of compressed point
		uint SizeOf();
		void Reinit(byte[] buffer);
		void Reinit(byte[] buffer, int offset);
		void GetAsByte(ref byte[] buffer, int offset);

		bool IsDiscontinuity { get; }
		void ClearToDiscontinuity();
	}
}
