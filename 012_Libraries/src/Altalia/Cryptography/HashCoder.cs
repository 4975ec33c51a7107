using System.Collections.Generic;

namespace Altalia.Cryptography
{
	/// <summary>
	/// Combines the hash codes of several values into one, for GetHashCode overrides of value-like classes.
	/// </summary>
	public static class HashCoder
	{
		private const int DefaultSeed = 17;
		private const int Multiplier = 31;

		/// <summary>
		/// Hash code of a sequence: each item's hash is folded in order, so equal sequences give equal codes.
		/// </summary>
		/// <param name="items">Items to combine; null items count as 0.</param>
		/// <param name="seed">Starting value, e.g. the hash code of the preceding fields.</param>
		public static int GetHashCode<T>(IEnumerable<T> items, int seed = DefaultSeed)
		{
			int hash = seed;
			unchecked
			{
				foreach (T item in items)
					hash = hash * Multiplier + (item == null ? 0 : item.GetHashCode());
			}
			return hash;
		}

		/// <summary>
		/// Hash code of several field values, in the given order.
		/// </summary>
		public static int GetHashCode(params object[] values)
		{
			return GetHashCode<object>(values, DefaultSeed);
		}
	}
}
