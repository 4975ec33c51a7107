namespace Altalia.Signals
{
	/// <summary>
	/// A source that serves both graphs (per-pixel samples) and tables (samples by index).
	/// </summary>
	public interface IDataSource : IDataSourceGraph, IDataSourceTable
	{
	}

	/// <summary>
	/// A source that serves graphs with min/average/max samples and tables.
	/// </summary>
	public interface IDataSourceWithProb : IDataSourceGraphWithProb, IDataSourceTable
	{
	}
}
