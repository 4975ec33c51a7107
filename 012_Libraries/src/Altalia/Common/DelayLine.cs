namespace Altalia.Common
{
	/// <summary>
	/// Remembers the last values added (as many as given to the constructor) for showing the last
	/// one and their average.
	/// </summary>
	public class DelayLine
	{
		private readonly double[] _values;
		private int _count;
		private int _next;

		public DelayLine(int length)
		{
			_values = new double[length < 1 ? 1 : length];
		}

		public void AddValue(double value)
		{
			lock (_values)
			{
				_values[_next] = value;
				_next = (_next + 1) % _values.Length;
				if (_count < _values.Length)
					_count++;
			}
		}

		/// <summary>The value added last; 0 before any value.</summary>
		public double GetLastVal()
		{
			lock (_values)
			{
				return _count == 0 ? 0 : _values[(_next + _values.Length - 1) % _values.Length];
			}
		}

		/// <summary>The value added last and the average of the remembered values (both 0 before any value).</summary>
		public void GetLastResult(ref double lastValue, ref double average)
		{
			lock (_values)
			{
				lastValue = GetLastVal();
				double sum = 0;
				for (int i = 0; i < _count; i++)
					sum += _values[i];
				average = _count == 0 ? 0 : sum / _count;
			}
		}
	}
}
