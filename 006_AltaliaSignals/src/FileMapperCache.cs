using System;
using System.Threading;
using Altalia.Globalization;

namespace Altalia.Signals
{
	/// <summary>
	/// The process-wide cache of signal data. It owns the background thread on which graphs and
	/// tables load their points (<see cref="_SeparateUpdater"/>), and the lock that keeps loaded
	/// pages in memory while a signal reads them.
	/// </summary>
	public class FileMapperCache : IDisposable
	{
		public static readonly FileMapperCache Inst = new FileMapperCache();

		public static readonly LocalizSentence localiz_Err_LoadSignalFail = new LocalizSentence(
			"en", "{0}: signal can't be loaded",
			new string[] { "ru", "{0}: не удалось загрузить сигнал",
							"de", "{0}: Signal kann nicht geladen werden" });

		public static readonly LocalizSentence localiz_DbgInfErr_LoadSignalFail = new LocalizSentence(
			"en", "Signal data could not be loaded in time",
			new string[] { "ru", "Не удалось вовремя загрузить данные сигналов",
							"de", "Signaldaten konnten nicht rechtzeitig geladen werden" });

		/// <summary>Loads of signal points, one queued load per control.</summary>
		public SeparateThreadDataUpdater _SeparateUpdater;

		private readonly ReaderWriterLockSlim _pageUnloadLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		private bool _disposed = true;

		private FileMapperCache()
		{
			Init();
		}

		/// <summary>
		/// Starts the cache (the first use does it too); after Dispose it starts a new updater.
		/// </summary>
		public void Init()
		{
			lock (this)
			{
				if (!_disposed) return;
				_SeparateUpdater = new SeparateThreadDataUpdater();
				_disposed = false;
			}
		}

		/// <summary>
		/// Marks a read of loaded pages until UnlockPageUnload (calls nest): unloading pages takes the
		/// write side of this lock, so it waits for the readers.
		/// </summary>
		public void LockPageUnload()
		{
			_pageUnloadLock.EnterReadLock();
		}

		public void UnlockPageUnload()
		{
			_pageUnloadLock.ExitReadLock();
		}

		/// <summary>Stops the updater thread; queued loads are dropped.</summary>
		public void Dispose()
		{
			lock (this)
			{
				if (_disposed) return;
				_disposed = true;
				_SeparateUpdater.Dispose();
			}
		}
	}
}
