using System;
using System.Windows.Forms;

namespace Altalia.Common
{
	/// <summary>
	/// Runs calls on the UI thread of a control. A call made on that thread runs at once unless it
	/// is to be postponed; any other call is queued on the control's message loop (in order). After
	/// Dispose, queued calls that have not run yet are dropped.
	/// </summary>
	public class AsyncGUIDispatcher : IDisposable
	{
		private readonly Control _control;
		private volatile bool _disposed;

		public AsyncGUIDispatcher(Control control)
		{
			_control = control;
		}

		public void CallAsync(MethodInvoker method)
		{
			CallAsync(method, false);
		}

		/// <param name="forcePostpone">true queues the call even on the UI thread, so it runs after the current event</param>
		public void CallAsync(MethodInvoker method, bool forcePostpone)
		{
			if (_disposed)
				return;
			if (!forcePostpone && !_control.InvokeRequired)
			{
				method();
				return;
			}
			_control.BeginInvoke((MethodInvoker)delegate
			{
				if (!_disposed)
					method();
			});
		}

		public void Dispose()
		{
			_disposed = true;
		}
	}
}
