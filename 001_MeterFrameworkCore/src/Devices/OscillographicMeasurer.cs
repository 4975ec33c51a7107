/*
 * Captures single frames from an IOscDevice on BaseMeasurer's thread. WaitForReady runs Init and
 * ApplySettings(true) once per ready period, and repeats them after the device was not ready or
 * init failed. Each frame applies changed settings, starts the device and polls GetDataInfo every
 * 25 ms. A frame ends when data is ready, or is dropped when settings changed or an overflow came
 * without data. A complete frame is read, raised through OnDataReady and followed by Finish, with
 * a 20 ms gap before the next one.
 */
using System;
using System.Threading;
using MeterFramework.Core.Helpers;
using ValreNor;

namespace MeterFramework.Core.Devices
{
    public class OscillographicMeasurer: BaseMeasurer
    {
        public OscillographicMeasurer(IOscDevice device)
        {
            Device = device;
        }

        public IOscDevice Device { get; private set; }

        /// <summary>
        /// Shared between WaitForReady and MeasProc, and cleared whenever the device is seen not
        /// ready, so a reconnected device is fully initialised again.
        /// </summary>
        private bool _init = false;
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
                    if (!_init)
                    {
                        try
                        {
                            Device.Init();
                            Device.ApplySettings(true);
                            _init = true;
                        }
                        catch (Exception e)
                        {
                            MessageLib.OutputException(e);
                        }
                    }
                    if (_init) { return EnumMainProcAction.Next; }
                }
                // Reached when the device is not ready or Init threw, so the next ready poll
                // repeats Init.
                _init = false;
                EmitOnRunningStateChanged(EnumRunningState.WaitReady);
                lock (_RunLock) { Monitor.Wait(_RunLock, 250); }
            }
        }
        protected override void MeasProc()
        {
            // Cleared so every new start initialises the device again.
            _init = false;
            EmitOnRunningStateChanged(EnumRunningState.WaitReady);
            while(WaitForReady() == EnumMainProcAction.Next)
            {
                try
                {
                    EmitOnRunningStateChanged(EnumRunningState.WaitData);
                    Device.ApplySettings(false);
                    Device.Start();
                    IDataDescriptor descriptor = null;
                    bool initFlag = true;
                    for (bool waitForData = true; waitForData; )
                    {
                        lock (_RunLock)
                        {
                            Monitor.Wait(_RunLock, 25);
                            if(!_RunFlag) { break; }
                        }
                        descriptor = Device.GetDataInfo();
                        // An overflow with DataIsReady still true does not count, so that frame is
                        // read; an overflow without ready data drops it.
                        initFlag =
                            Device.SettingsIsChanged
                            || (descriptor.DataOverflow && !descriptor.DataIsReady);
                        waitForData = !descriptor.DataIsReady && !initFlag;
                    }
                    // A stop during the poll finishes the device before leaving the loop.
                    lock (_RunLock) 
                    { 
                        if(!_RunFlag)
                        {
                            Device.Finish();
                            break;
                        }
                    }
                    // A dropped frame goes straight back to the loop condition, skipping the 20 ms
                    // gap, and restarts with ApplySettings(false) and Start.
                    if (initFlag) { continue; }
                    EmitOnRunningStateChanged(EnumRunningState.GetData);
                    Device.ReadData(descriptor, out object data);
                    EmitOnRunningStateChanged(EnumRunningState.ProcessData);
                    EmitOnDataReadyEvent(data, descriptor);
                    Device.Finish();
                    CurrentRun++;
                    if (CurrentRun >= RunCount) { break; }
                }
                catch(Exception e)
                {
                    MessageLib.OutputException(e);
                    // After a failure it waits up to 200 ms, and a stop cuts this short, before
                    // the normal 20 ms check.
                    CheckForRunning(200);
                }
                if(CheckForRunning(20) == EnumMainProcAction.Exit)
                {
                    break;
                }
            }
            // BaseMeasurer.MainProc reports Stopped again after this method returns.
            EmitOnRunningStateChanged(EnumRunningState.Stopped);
        }
    }
}
