namespace Altalia.Signals
{
	/// <summary>
	/// Summary of the fixed-rate samples of one span: their minimum, average and maximum.
	/// </summary>
	public struct DataSampleFixProb
	{
		public float ValueMin;
		public float ValueAverage;
		public float ValueMax;
	}
}
