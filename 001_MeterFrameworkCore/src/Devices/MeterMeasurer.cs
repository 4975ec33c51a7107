/*
 * Drives an ILogerDevice as a continuous logger on BaseMeasurer's thread. It waits until the
 * device is ready and repeats Init, ApplySettings and Start until all three succeed. If the device
 * offers MeasureInFile, it starts file recording. Each cycle polls GetDataInfo every 10 ms until
 * data is ready or has overflowed, reads the block, raises OnDataReady, then pauses MeasPause ms.
 * After a stop with file recording active, it drains remaining ready blocks until AbortStopping,
 * then calls Finish.
 */
using System;
using System.Threading;
using MeterFramework.Core.Helpers;
using ValreNor;

namespace MeterFramework.Core.Devices
{
    public class MeterMeasurer: BaseMeasurer
    {
        /// <summary>
        /// MeasPause defaults to 200 ms between cycles, and WaitForReady polls at half of it.
        /// </summary>
        public MeterMeasurer(ILogerDevice device, int pause = 200)
        {
            Device = device;
            MeasPause = pause;
        }

        public int MeasPause { get; set; }

        public ILogerDevice Device { get; private set; }

        /// <summary>
        /// Returns Exit as soon as a stop is requested, otherwise Next once the device is ready,
        /// reporting WaitReady on each failed poll. With MeasPause 200 it polls every 100 ms, and a
        /// MeasPause of 0 or 1 gives a zero wait.
        /// </summary>
        private EnumMainProcAction WaitForReady()
        {
            while (true)
            {
                bool flag;
                lock (_RunLock) { flag = !_RunFlag; }
                if (flag)
                {
                    return EnumMainProcAction.Exit;
                }
                if (Device.IsReady)
                {
                    return EnumMainProcAction.Next;
                }
                lock (_RunLock) { Monitor.Wait(_RunLock, MeasPause / 2); }
                EmitOnRunningStateChanged(EnumRunningState.WaitReady);
            }
        }
        protected override void MeasProc()
        {
            EmitOnRunningStateChanged(EnumRunningState.WaitReady);
            bool flag = false;
            // Setup is retried with a fresh readiness wait after every logged failure, and a stop
            // during the wait returns without calling Finish.
            do
            {
                if (WaitForReady() == EnumMainProcAction.Exit)
                {
                    return;
                }
                try
                {
                    Device.Init();
                    Device.ApplySettings();
                    Device.Start();
                    flag = true;
                }
                catch(Exception e)
                {
                    MessageLib.OutputException(e);
                }
            } while (!flag);

            MeasureInFile fileHelper = null;

            // An exception from the MeasureInFile getter is treated as having no file recording.
            try
            {
                fileHelper = Device.MeasureInFile;
            }
            catch
            { }

            if (fileHelper != null)
            {
                fileHelper.StartMeasurement();
            }

            while (WaitForReady() == EnumMainProcAction.Next)
            {
                try
                {
                    IDataDescriptor descriptor;
                    EmitOnRunningStateChanged(EnumRunningState.WaitData);
                    descriptor = null;
                    // The condition runs only after the body, so descriptor is set before it is
                    // read, and a stop breaks out before that.
                    for (bool waitForData = true; waitForData;
                            waitForData = (!descriptor.DataIsReady && !descriptor.DataOverflow)
                        )
                    {
                        lock (_RunLock)
                        {
                            Monitor.Wait(_RunLock, 10);
                            if (!_RunFlag) { break; }
                        }
                        descriptor = Device.GetDataInfo();
                    }
                    // Leaves before using descriptor, which may still be null if the stop came on
                    // the first poll.
                    lock (_RunLock)
                    {
                        if (!_RunFlag) { break; }
                    }
                    // On overflow the device is restarted when still running, but the block
                    // described by this descriptor is read anyway.
                    if (descriptor.DataOverflow && 
                        WaitForReady() == EnumMainProcAction.Next)
                    {
                        Device.Start();
                    }
                    EmitOnRunningStateChanged(EnumRunningState.GetData);
                    Device.ReadData(descriptor, out object data);
                    EmitOnRunningStateChanged(EnumRunningState.ProcessData);
                    EmitOnDataReadyEvent(data, descriptor);
                    CurrentRun++;
                    // With RunCount set to OneRun the loop ends after the first delivered block.
                    if (CurrentRun >= RunCount) { break; }
                }
                catch(Exception e)
                {
                    // A failed cycle is only logged, and the loop goes on to the normal pause.
                    MessageLib.OutputException(e);
                }
                // The pause between cycles ends early when StopMeasuring pulses the lock.
                if (CheckForRunning(MeasPause) == EnumMainProcAction.Exit)
                {
                    break;
                }
            }
            // The drain keeps reading while the device reports ready data and stops once
            // AbortStopping clears _StoppingFlag.
            if (fileHelper != null)
            {
                EmitOnRunningStateChanged(EnumRunningState.Stopping);
                OnNeedAction?.Invoke(EnumNeedActionType.OnStopping);
                fileHelper.StopMeasurement();
                IDataDescriptor descriptor = Device.GetDataInfo();
                while (descriptor.DataIsReady)
                {
                    Device.ReadData(descriptor, out object data);
                    EmitOnDataReadyEvent(data, descriptor);
                    descriptor = Device.GetDataInfo();
                    lock(_RunLock) { if (!_StoppingFlag) { break; } }
                }
            }
            else { _StoppingFlag = false; }
            // A Finish failure is logged so MainProc still reports Stopped and clears the thread.
            try
            {
                Device.Finish();
            }
            catch(Exception e)
            {
                MessageLib.OutputException(e);
            }
        }
    }
}
