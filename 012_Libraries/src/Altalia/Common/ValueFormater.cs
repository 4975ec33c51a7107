namespace Altalia.Common
{
	/// <summary>
	/// Turns values into the text shown in axes, headers and table cells, and parses edited text
	/// back.
	/// </summary>
	public abstract class ValueFormater
	{
		public abstract string ValueToString(double value);

		/// <summary>Returns false (and NaN) if the text is no value of this format.</summary>
		public abstract bool StringToValue(string text, out double value);

		public abstract ValueFormater Clone();
	}
}
