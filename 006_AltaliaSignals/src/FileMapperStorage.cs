namespace Altalia.Signals
{
	/// <summary>
	/// Names shared by the file-mapped page stores of the signal layers.
	/// </summary>
	public static class FileMapperStorage
	{
		/// <summary>
		/// Raised when a layer has stored a page of samples, with the sample time that page reached.
		/// </summary>
		public delegate void delegOnPageStored(double sampleTime);
	}
}
