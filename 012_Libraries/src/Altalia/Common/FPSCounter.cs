using System.Diagnostics;

namespace Altalia.Common
{
	/// <summary>
	/// Counts frames per second over the last few frames: Action() is called once per frame.
	/// </summary>
	public class FPSCounter
	{
		private readonly long[] _ticks;
		private int _count;
		private int _next;

		/// <param name="framesCnt">how many recent frames the rate is measured over</param>
		public FPSCounter(int framesCnt)
		{
			_ticks = new long[framesCnt < 2 ? 2 : framesCnt];
		}

		public void Action()
		{
			_ticks[_next] = Stopwatch.GetTimestamp();
			_next = (_next + 1) % _ticks.Length;
			if (_count < _ticks.Length)
				_count++;
		}

		/// <summary>Frames per second between the oldest and the newest remembered frame; 0 before two frames.</summary>
		public double GetLastFPS()
		{
			if (_count < 2)
				return 0;
			long newest = _ticks[(_next + _ticks.Length - 1) % _ticks.Length];
			long oldest = _ticks[(_next + _ticks.Length - _count) % _ticks.Length];
			if (newest == oldest)
				return 0;
			return (_count - 1) * (double)Stopwatch.Frequency / (newest - oldest);
		}
	}
}
