/*
 * Runs a subclass's MeasProc on its own thread and gives it shared stop signalling through
 * _RunLock, _RunFlag and _StoppingFlag. StartMeasuring creates the thread and sets both flags.
 * StopMeasuring clears _RunFlag and pulses the lock, so waits in CheckForRunning or in subclass
 * loops wake at once. AbortStopping clears _StoppingFlag, which ends a subclass's drain phase
 * after a stop. MainProc reports WaitReady, calls OnStart, runs MeasProc, then reports Stopped,
 * calls OnStopped and clears the thread under the lock.
 */
using System;
using System.Threading;
using MeterFramework.Core.Helpers;
using ValreNor;

namespace MeterFramework.Core.Devices
{
    public abstract class BaseMeasurer
    {
        public Guid ID { get; protected set; }
        public event DelegateOnDataReady OnDataReady;

        /// <summary>
        /// Copies the delegate to a local first, so an unsubscribe on another thread between the
        /// null check and the call cannot null it. Handler exceptions are logged and swallowed so
        /// the measuring thread survives them, though a throwing handler stops later handlers in
        /// the same invocation list.
        /// </summary>
        protected void EmitOnDataReadyEvent(object data, object descriptor)
        {
            DelegateOnDataReady handlers = OnDataReady;
            if (handlers != null)
            {
                try
                {
                    handlers(data, descriptor);
                }
                catch (Exception e)
                {
                    MessageLib.OutputException(e);
                }
            }
        }
        public event DelegateOnRunningStateChanged OnRunningStateChanged;
        protected void EmitOnRunningStateChanged(EnumRunningState state)
        {
            try { OnRunningStateChanged?.Invoke(this, state); }
            catch (Exception e) { MessageLib.OutputException(e); }
        }

        /// <summary>
        /// Subclasses stop once CurrentRun reaches RunCount, so OneRun delivers one block and
        /// InfiniteRun, the default, needs ulong.MaxValue blocks.
        /// </summary>
        public const ulong OneRun = 1;
        public const ulong InfiniteRun = ulong.MaxValue;

        public ulong CurrentRun { get; protected set; }
        public ulong RunCount { get; set; }

        private Thread _thread;
        /// <summary>
        /// Stays true from StartMeasuring until MainProc's final cleanup, including the whole
        /// stopping and drain phase.
        /// </summary>
        public bool IsRun { get { lock(_RunLock) { return (_thread != null); } } }

        protected volatile bool _RunFlag;
        protected volatile bool _StoppingFlag;

        public void StartMeasuring(Action<EnumNeedActionType> onNeedAction = null)
        {
            OnNeedAction = onNeedAction;

            lock (_RunLock)
            {
                // A second start while a thread exists is ignored.
                if (_thread != null) { return; }
                _RunFlag = true;
                // Set together with _RunFlag so a later stop can still drain data until
                // AbortStopping clears it.
                _StoppingFlag = true;
                _thread = new Thread(MainProc)
                {
                    Name = GetType().Name + " " + ID.ToString(),

                };
                _thread.Start();
            }
        }
        public void StopMeasuring()
        {
            Thread thread;
            lock (_RunLock)
            {
                if (_thread == null) { return; }
                thread = _thread;
                _RunFlag = false;
                // Wakes any Monitor.Wait on _RunLock so the loop sees the cleared flag now instead
                // of after its timeout.
                Monitor.PulseAll(_RunLock);
            }
            // Called outside the lock, because the thread takes _RunLock on exit (and clears
            // _thread, so the local copy is joined). Waits at most 500 ms, so the thread may
            // still be running on return.
            thread.Join(500);
        }
        /// <summary>
        /// Only acts after StopMeasuring has cleared _RunFlag while the thread is still alive, so
        /// it cannot end a measurement that is still running.
        /// </summary>
        public void AbortStopping()
        {
            Thread thread;
            lock (_RunLock)
            {
                if (_thread == null) { return; }
                if (_RunFlag) { return; }
                thread = _thread;
                _StoppingFlag = false;
                Monitor.PulseAll(_RunLock);
            }
            thread.Join(500);
        }

        protected readonly object _RunLock = new object();

        protected BaseMeasurer()
        {
            DefaultInit();
        }
        private void DefaultInit()
        {
            ID = Guid.NewGuid();
            RunCount = BaseMeasurer.InfiniteRun;
        }

        protected enum EnumMainProcAction
        {
            Exit    =   0,
            Next    =   1,
        }
        /// <summary>
        /// Waits up to msec or until pulsed, then reports Exit if a stop was requested;
        /// CheckForRunning(200) right after StopMeasuring returns Exit without waiting 200 ms.
        /// </summary>
        protected EnumMainProcAction CheckForRunning(int msec)
        {
            lock (_RunLock)
            {
                Monitor.Wait(_RunLock, msec);
                return ((_RunFlag) ? EnumMainProcAction.Next : EnumMainProcAction.Exit);
            }
        }

        protected Action<EnumNeedActionType> OnNeedAction;

        protected abstract void MeasProc();

        private void MainProc()
        {
            CurrentRun = 0;
            EmitOnRunningStateChanged(EnumRunningState.WaitReady);
            OnNeedAction?.Invoke(EnumNeedActionType.OnStart);
            MeasProc();
            EmitOnRunningStateChanged(EnumRunningState.Stopped);
            OnNeedAction?.Invoke(EnumNeedActionType.OnStopped);
            // Clearing _thread under the lock lets IsRun turn false and allows a new
            // StartMeasuring.
            lock(_RunLock)
            {
                _RunFlag = false;
                _StoppingFlag = false;
                _thread = null;
            }
        }
    }
}
