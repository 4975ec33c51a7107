using System;
using System.Threading;

namespace Altalia.Common
{
	/// <summary>
	/// Holds a read or write lock on a ReaderWriterLockSlim for the scope of a using block.
	/// </summary>
	public sealed class SetLockRW : IDisposable
	{
		public enum Access { Read, Write }

		private readonly ReaderWriterLockSlim _locker;
		private readonly Access _access;

		public SetLockRW(ReaderWriterLockSlim locker, Access access)
		{
			_locker = locker;
			_access = access;
			if (access == Access.Read)
				_locker.EnterReadLock();
			else
				_locker.EnterWriteLock();
		}

		public void Dispose()
		{
			if (_access == Access.Read)
				_locker.ExitReadLock();
			else
				_locker.ExitWriteLock();
		}
	}
}
