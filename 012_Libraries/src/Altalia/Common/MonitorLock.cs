using System;
using System.Threading;

namespace Altalia.Common
{
	/// <summary>
	/// Holds Monitor on an object for the scope of a using block, like the lock statement.
	/// </summary>
	public sealed class MonitorLock : IDisposable
	{
		private readonly object _lockObject;

		public MonitorLock(object lockObject)
		{
			_lockObject = lockObject;
			Monitor.Enter(_lockObject);
		}

		public void Dispose()
		{
			Monitor.Exit(_lockObject);
		}
	}
}
