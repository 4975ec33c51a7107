namespace Altalia.Signals
{
	/// <summary>
	/// What adding, importing or appending samples did.
	/// </summary>
	public class AddSamplesResult
	{
		public long SamplesAdded;
	}
}
