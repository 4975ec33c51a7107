using System;
using System.Windows.Forms;

namespace ValreNor
{
    /// <summary>
    /// Упрощения вызова Invoke/BeginInvoke
    /// </summary>
    public static class InvokeLib
    {
        /// <summary>
        /// Синхронный вызов кода в главном потоке контрола. Если вызов выполняется не в том же потоке, что и контол, 
        /// то будет вызван сделан Control.Invoke
        /// </summary>
        /// <param name="control"></param>
        /// <param name="code"></param>
        public static void SyncInvoke(this Control control, Action code)
        {
            // Blocks until code finishes on the UI thread. InvokeRequired is false before the
            // handle exists, so code then runs on the calling thread.
            if (control.InvokeRequired)
                control.Invoke(code);
            else
                code();
        }
        /// <summary>
        /// Асинхронный вызов кода в главном потоке контрола. Если вызов выполняется не в том же потоке, что и контол, 
        /// то будет вызван сделан Control.BeginInvoke
        /// </summary>
        /// <param name="control"></param>
        /// <param name="code"></param>
        public static void AsyncInvoke(this Control control, Action code)
        {
            // On the UI thread, code runs immediately and synchronously instead of being queued,
            // so it finishes before this returns.
            if (control.InvokeRequired)
                control.BeginInvoke(code);
            else
                code();
        }
    }
}
