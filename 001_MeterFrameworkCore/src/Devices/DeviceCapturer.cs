/*
 * Keeps an ICapturedDevice captured from a background thread that checks it every 500 ms. On each
 * pass it calls Refresh, and when the device is not ready it calls Release and then Capture,
 * logging any exception. Run starts the thread, ending any earlier one first. Finish clears
 * _MainProcRun and pulses _Lock so the wait ends early, joins for up to 500 ms, then drops the
 * thread. After the loop ends the thread releases the device if it is still captured.
 */
using System;
using System.Threading;
using ValreNor;

namespace MeterFramework.Core.Devices
{
    public class DeviceCapturer
    {
        public DeviceCapturer(ICapturedDevice device)
        {
            if (device == null) { throw new ArgumentNullException("device"); }
            Device = device;
            DefaultInit();
        }
        private void DefaultInit()
        {
            ID = Guid.NewGuid();
        }

        public void Run()
        {
            // Finishing first means Run on a running capturer replaces its thread rather than
            // adding a second loop.
            if(_Thread != null) { Finish(); }
            _MainProcRun = true;
            _Thread = new Thread(MainProc);
            _Thread.Name = GetType().Name + " " + ID.ToString();
            _Thread.Start();
        }
        public void Finish()
        {
            if (_Thread == null) { return; }
            ExitMainProc();
            // The join is bounded, so Finish can return while the old thread is still inside a
            // device call.
            _Thread.Join(500);
            _Thread = null;
        }

        public Guid ID { get; private set; }
        public ICapturedDevice Device { get; private set; }

        private Thread _Thread;
        /// <summary>
        /// Set back to true by Run, so a thread started after Finish keeps looping until the next
        /// Finish; a thread that outlived Finish's join stops because it is no longer _Thread.
        /// </summary>
        private volatile bool _MainProcRun = true;
        private bool NeedExit { get { return (!_MainProcRun); } }
        private object _Lock = new object();

        private void ExitMainProc()
        {
            lock (_Lock)
            {
                _MainProcRun = false;
                // Wakes the 500 ms wait in MainProc so the loop checks its condition at once.
                Monitor.PulseAll(_Lock);
            }
        }

        private void MainProc()
        {
            do
            {
                Device.Refresh();
                if (!Device.IsReady)
                {
                    try
                    {
                        // Release before Capture so a half-captured device is freed before the
                        // next attempt.
                        Device.Release();
                        Device.Capture();
                    }
                    catch (Exception e)
                    {
                        MessageLib.OutputException(e);
                    }
                }
                lock (_Lock) { Monitor.Wait(_Lock, 500); }
            } while (_MainProcRun && _Thread == Thread.CurrentThread);
            if (Device.IsCaptured)
            {
                Device.Release();
            }
        }
    }
}
