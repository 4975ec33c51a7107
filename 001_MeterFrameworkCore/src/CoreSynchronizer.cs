/*
 * CoreSynchronizer runs queued actions one task at a time on a single background thread, which
 * starts when the object is built. Callers add tasks with EnqueueTask; each task holds a source
 * object, a type and a list of actions, and the caller can follow its State from Wait to Run to
 * Completed. The worker sleeps on _Locker until tasks arrive. Before each dequeue it collapses
 * duplicates: of the SingleFirst tasks with the same type and the same source object, only the
 * earliest stays, and of the SingleLast ones only the latest. Dispose clears the run flag, wakes
 * the worker, and waits a short time for it to end.
 */
namespace MeterFramework.Core
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using ValreNor;

    internal class SynchTask : ISynchTask
    {
        public EnumSynchTaskType Type { get; set; }
        public object Source { get; set; }
        public EnumSynchTaskState State { get; set; }
        public List<Action> Operations;
        protected SynchTask(object source, EnumSynchTaskType type)
        {
            Source = source;
            Type = type;
            State = EnumSynchTaskState.Wait;
        }

        /// <summary>
        /// The operations are copied into a new list, so later changes to the caller's collection
        /// do not affect the task.
        /// </summary>
        internal SynchTask(object source, EnumSynchTaskType type, IEnumerable<Action> operations) : this(source, type)
        {
            Operations = new List<Action>(operations);
        }

        internal SynchTask(object source, EnumSynchTaskType type, Action operation) : this(source, type)
        {
            Operations = new List<Action>(1){operation};
        }
    }

	public class CoreSynchronizer : DisposableClass
	{
		private Thread
				_Thread;

		private volatile bool
				_Run;

		private object 
				_Locker = new object();

	    /// <summary>
	    /// The pending queue in FIFO order; every read and write takes _Locker.
	    /// </summary>
	    private List<SynchTask>
	            _Tasks = new List<SynchTask>(16);

		public CoreSynchronizer()
		{
			Start();
		}

		protected override void Dispose(bool disposing)
		{
            Stop();
			base.Dispose(disposing);
		}

        public ISynchTask EnqueueTask(object source, EnumSynchTaskType type, IEnumerable<Action> operations)
        {
            var task = new SynchTask(source, type, operations);
            AddTask(task);
            return task;
        }

        public ISynchTask EnqueueTask(object source, EnumSynchTaskType type, Action operation)
        {
            var task = new SynchTask(source, type, operation);
            AddTask(task);
            return task;
        }

        public ISynchTask EnqueueTask(object source, Action operation)
        {
            return EnqueueTask(source, EnumSynchTaskType.General, operation);
        }

        public ISynchTask EnqueueTask(Action operation)
        {
            return EnqueueTask(null, EnumSynchTaskType.General, operation);
        }

        void AddTask(SynchTask newTask)
        {
            lock(_Locker)
            {
                _Tasks.Add(newTask);
                // Wakes the worker at once rather than waiting for its 100 ms timeout.
                Monitor.PulseAll(_Locker);
            }
        }

	    public int TasksCount
	    {
            get
            {
                lock (_Locker)
                {
                    return _Tasks.Count;
                }
            }
	    }

		private void Start()
		{
			_Thread = new Thread(Run);
			_Thread.Name = "Synchronizer " + Guid.NewGuid();
			// It is a background thread, so it does not keep the process alive if Dispose is never
			// called.
			_Thread.IsBackground = true;
			_Thread.Start();
		}

		private void Stop()
		{
		    lock (_Locker)
		    {
		        _Run = false;
                Monitor.PulseAll(_Locker);
		    }
            Thread.Sleep(0);
		    if (_Thread.IsAlive)
				_Thread.Join(300);
		}

        private void Run()
        {
            _Run = true;
            while (true)
            {
                SynchTask syncTask;
                lock (_Locker)
                {
                    while ((_Tasks.Count == 0) && _Run)
                    {
                        // The 100 ms timeout means _Run is checked again even without a pulse.
                        Monitor.Wait(_Locker, 100);
                    }
                    if (!_Run)
                        break;
                }
                lock(_Locker)
                {
                    // Duplicates are collapsed and the head is taken under one lock, so a task
                    // added in between cannot slip past the collapse.
                    ReorganizeTasks();
                    syncTask = DequeueTask();
                }
                // The task runs outside the lock, so callers can enqueue while it is running.
                RunTask(syncTask);
            }
        }

        private void RunTask(SynchTask task)
        {
            if (task == null)
                return;
            task.State = EnumSynchTaskState.Run;
            foreach(var operation in task.Operations)
            {
                // An exception from an operation is caught here so the worker thread keeps running.
                try
                {
                    operation();
                }
                catch (Exception)
                {
                }
            }
            task.State = EnumSynchTaskState.Completed;
        }

        SynchTask DequeueTask()
        {
            if (_Tasks.Count < 1)
                return null;
            var curTask = _Tasks[0];
            _Tasks.RemoveAt(0);
            return curTask;
        }

        void ReorganizeTasks()
        {
            for (int i = 0; i < _Tasks.Count-1; i++)
            {
                var curTask = _Tasks[i];
                if (curTask.Type == EnumSynchTaskType.SingleFirst)
                {
                    // Tasks are matched by type and by source reference identity; a task with a
                    // null source matches others with a null source. The earliest task is kept.
                    _Tasks.RemoveAll(task=> (!ReferenceEquals(task, curTask)) && (task.Type == curTask.Type) && ReferenceEquals(task.Source, curTask.Source));
                }
            }
            for (int i = 0; i < _Tasks.Count-1; i++)
            {
                // The scan runs from the end, so the latest SingleLast task for each source is the
                // one that stays. Example: SingleLast tasks A1, B1, A2 for sources A, B, A leave
                // B1 and A2.
                var curTask = _Tasks[_Tasks.Count - i - 1];
                if (curTask.Type == EnumSynchTaskType.SingleLast)
                {
                    _Tasks.RemoveAll(task => (!ReferenceEquals(task, curTask)) && (task.Type == curTask.Type) && ReferenceEquals(task.Source, curTask.Source));
                }
            }
        }
	}
}
