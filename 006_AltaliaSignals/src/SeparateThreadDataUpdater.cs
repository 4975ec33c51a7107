using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Altalia.Signals
{
	/// <summary>
	/// Shared between the caller and a running operation. The operation polls Aborted to stop
	/// early, and volatile makes a write from another thread visible to it.
	/// </summary>
	public class AbortFlag
	{
		public volatile bool Aborted;
	}//class AbortFlag

	/// <summary>
	/// Runs queued display updates one at a time on a single background thread. For any one
	/// control, at most one operation is queued.
	/// </summary>
	public class SeparateThreadDataUpdater : IDisposable
	{
		/// <summary>
		/// Returns true if the operation finished within execTimeout, and also returns true after
		/// Dispose without running anything.
		/// </summary>
		public bool AddOperation(Control control, CancelableOperation operation, TimeSpan execTimeout, MethodInvoker timeoutAction)
		{
			OperationElem opElem = null;

			lock (this)
			{
				if (_disposed) return true;

				opElem = new OperationElem(control, operation, timeoutAction);
				if (control == null)
					_Queue.AddLast(opElem);
				else
				{
					//looking for element for the same control and reject previous operation if found
					LinkedListNode<OperationElem> oldSame = _Queue.Find(opElem);
					// A newer request for the same control replaces the queued one. The replaced
					// element loses the queue's reference and its waiter is released.
					if (oldSame != null)
					{
						oldSame.Value.ReleaseWaitHandleRef();
						oldSame.Value = opElem;

						//correcting parameters - to prevent deadlock
						execTimeout = TimeSpan.FromMilliseconds(0);
					}
					else
						_Queue.AddLast(opElem);

					//start processing
					_ThreadCmdReadyEvent.Set();

					//aborting if operation started but not finished for specified control
					if (_CurOperation != null && _CurOperation.Ctrl == control && _CurOperation.IsActive())
					{
						// The running operation for this control is only flagged as aborted. It
						// stops when it next checks the flag, so this call never waits for it.
						_CurOperation.AbortAsync();

						//postponing waiting time for current element is to finish execution
						//correcting parameters - to prevent deadlock
						execTimeout = TimeSpan.FromMilliseconds(0);
					}
				}
			}//lock

			// Waiting happens outside the lock so that the worker thread can take the lock to
			// dequeue and finish the operation.
			return opElem.WaitEnd(execTimeout);
		}

		public void AbortOperationsFor(Control control)
		{
			lock (this)
			{
				if (_disposed) return;

				//searching in queue
				OperationElem fictiveOperElem = new OperationElem(control);
				LinkedListNode<OperationElem> sameOperElem = _Queue.Find(fictiveOperElem);
				if (sameOperElem != null)
				{
					sameOperElem.Value.ReleaseWaitHandleRef();
					_Queue.Remove(sameOperElem);
				}

				//aborting current operaton if needs
				if (_CurOperation != null && _CurOperation.Ctrl == control && _CurOperation.IsActive())
					_CurOperation.AbortAsync();
			}
		}

		//--------- Implementation -----------------------

		private readonly LinkedList<OperationElem> _Queue = new LinkedList<OperationElem>();
		private readonly AutoResetEvent _ThreadCmdReadyEvent = new AutoResetEvent(false);
		private OperationElem _CurOperation;
		private readonly Thread _UpdateThread;
		private volatile bool _disposed = false;

		public SeparateThreadDataUpdater()
		{
			// One worker thread per instance; Dispose stops it.
			_UpdateThread = new Thread(_UpdateThreadRoutine);
			_UpdateThread.Name = "GraphControl.PointsRasterizerThread";
			_UpdateThread.IsBackground = true;	//never keeps the program running after its windows closed
			_UpdateThread.Start();
		}

		public delegate void CancelableOperation(AbortFlag flag);

		private void _UpdateThreadRoutine()
		{
			while (!_disposed)
			{
				_ThreadCmdReadyEvent.WaitOne();

				//Escaping waiting, executing queue and stepping back in to waiting only when _Queue gets empty
				while (true)
				{
					OperationElem curOperation = null;
					lock (this)
					{
						// Cleared before the next element is dequeued, so abort requests never
						// target an operation that has already finished.
						_CurOperation = null;
						if (_disposed) break;
						if (_Queue.Count == 0) break;	//All operations are done, return to WaitOne();

						curOperation = _Queue.First.Value;
						_Queue.RemoveFirst();
						_CurOperation = curOperation;
					}//lock

					//executing
					curOperation.ExecuteOperation();
					// Drops the queue's reference after the run; the wait handle closes once every
					// waiter has also released.
					curOperation.ReleaseWaitHandleRef();
				}//while(execution queue)
			}//while (!_disposed)
		}//_UpdateThreadRoutine()

		//---------- IDisposable Members ------------------

		public void Dispose()
		{
			lock (this)
			{
				if (_disposed) return;
				_disposed = true;
			}
			// Wakes the worker so it can see the disposed flag and leave its loop.
			_ThreadCmdReadyEvent.Set();
			if (!_UpdateThread.Join(5000))	//wait for end
				_UpdateThread.Abort();
			_ThreadCmdReadyEvent.Close();
		}//Dispose()

		//order of fields defines initialization order!
		private class OperationElem : IEquatable<OperationElem>
		{
			public readonly Control Ctrl;
			private readonly CancelableOperation Operation;
			private readonly MethodInvoker TimeoutAction;
			private readonly ManualResetEvent _WaitHandle;
			private readonly AbortFlag _AbortFlag = new AbortFlag();
			/// <summary>
			/// The queue holds one reference and each WaitEnd caller adds one while waiting. The
			/// event closes when the count reaches zero.
			/// </summary>
			private volatile int _waitHandleRefCnt;

			public void AddWaitHandleRef()
			{
				lock (this)
				{
					++_waitHandleRefCnt;
				}
			}

			public void ReleaseWaitHandleRef()
			{
				lock (this)
				{
					--_waitHandleRefCnt;
					if (_waitHandleRefCnt <= 0)
						_Dispose();
				}
			}

			private enum GUIWaitResult
			{
				Processing,
				GUIThrDetached,
				SeparThreadReady
			}
			private volatile GUIWaitResult OperationState;
			private volatile bool _disposed;

			public OperationElem(Control control, CancelableOperation operation, MethodInvoker timeoutAction)
			{
				Ctrl = control;
				Operation = operation;
				TimeoutAction = timeoutAction;
				OperationState = GUIWaitResult.Processing;
				_WaitHandle = new ManualResetEvent(false);
				_waitHandleRefCnt = 1;
			}

			public OperationElem(Control control)
			{
				Ctrl = control;
				Operation = null;
				TimeoutAction = null;
				_disposed = true;
				OperationState = GUIWaitResult.SeparThreadReady;
				_WaitHandle = null;
				_waitHandleRefCnt = 0;
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Elements are equal when both have controls with the same window handle. A null
			/// control never matches, so operations without a control are never replaced.
			/// </summary>
			public bool Equals(OperationElem other)
			{
				if (other.Ctrl == null || Ctrl == null) return false;
				return other.Ctrl.Handle == Ctrl.Handle;
			}

			private void _Dispose()
			{
				_disposed = true;
				_WaitHandle.Close();
				GC.SuppressFinalize(this);
			}

			~OperationElem()
			{
				//IRefCnt garant: we don't need synchronization here at all
				//!!NEVER TRY TO CALL HERE WaitHandle TYPE'S METHODS or FINALIZERS - we should keep deadlock possibility minimal
			}

			public bool WaitEnd(TimeSpan timeout)
			{
				lock (this)
				{
					if (OperationState == GUIWaitResult.SeparThreadReady) return true;
					_waitHandleRefCnt++;
				}//lock

				_WaitHandle.WaitOne(timeout);
				lock (this)
				{
					// Marks that the caller stopped waiting before the work finished, so
					// ExecuteOperation will run the timeout action afterwards.
					if (OperationState == GUIWaitResult.Processing) OperationState = GUIWaitResult.GUIThrDetached;
					ReleaseWaitHandleRef();
					return OperationState == GUIWaitResult.SeparThreadReady;
				}//lock
			}

			public bool IsActive()
			{
				return OperationState != GUIWaitResult.SeparThreadReady;
			}

			public void AbortAsync()
			{
				_AbortFlag.Aborted = true;
			}

			public void ExecuteOperation()
			{
				try
				{
					Operation(_AbortFlag);
				}
				catch { }

				// The timeout action runs only if the waiter gave up and the operation was not
				// aborted. This lets the caller catch up on work it stopped waiting for.
				bool DelayOperation = false;
				lock (this)
				{
					_WaitHandle.Set();
					if (OperationState != GUIWaitResult.Processing) DelayOperation = true;
					OperationState = GUIWaitResult.SeparThreadReady;
				}//lock

				if (!_AbortFlag.Aborted && DelayOperation)
				{
					try
					{
						TimeoutAction();
					}
					catch { }
				}
			}//ExecuteOperation()
		}//class OperationElem
	}//SeparateThreadDataUpdater
}
