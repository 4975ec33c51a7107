using System;
using System.Diagnostics;
using System.Threading;

namespace ValreNor
{
    /// <summary>
    /// Поток, который вызывает указанный метод по кругу с остановками просыпаясь по Monitor.PulseAll(this.Lock).
    /// При уничтожении потока <see cref="Dispose(Boolean)"/> завершает цикл выполнения.
    /// </summary>
    public class CyclicThread: DisposableClass
    {
        /// <summary>
        /// Создать поток с именем по умолчанию (имя класса)
        /// </summary>
        public CyclicThread()
            : this(null)
        { }
        /// <summary>
        /// Создать поток
        /// </summary>
        /// <param name="threadName">Имя потока</param>
        public CyclicThread(String threadName)
        {
            ID = Guid.NewGuid();
            //по умолчанию минимальный период (чтобы запрос на динамическое обновление обрабатывался сразу)
            WaitTimeOut = 500;
            //создание потока
            if (String.IsNullOrEmpty(threadName))
                threadName = GetType().Name;
            // The thread starts here, but _Suspended starts as true, so CyclicProc is not called
            // until Resume. The thread is a background thread, so it does not keep the process
            // alive. The ID in the name keeps thread names distinct.
            _Thread = new Thread(MainProc);
            _Thread.IsBackground = true;
            _Thread.Name = threadName + " " + ID;
            _Thread.Start();
        }
        /// <summary>
        /// При диспозе завершается цикл выполнения и вызывается _Thread.Join(), 
        /// обработчик DoDispose при этом не вызывается. Поэтому вместо обработчика с 
        /// освобождением ресурсов следует вызывать IDisposable.Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _Run is changed and pulsed under the lock, so a loop waiting in Monitor.Wait
                // wakes at once instead of after WaitTimeOut.
                lock (_Lock)
                {
                    _Run = false;
                    Monitor.PulseAll(_Lock);
                }

                // Waits at most 2*WaitTimeOut. A CyclicProc call that runs longer is not waited
                // for, and the thread is not aborted.
                _Thread.Join(2 * WaitTimeOut);
                _Thread = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Уникальный идентификатор потока
        /// </summary>
        public Guid ID { get; private set; }

        /// <summary>
        /// Метод, который будет вызываться по циклу в отдельном потоке
        /// </summary>
        public Action CyclicProc
        {
            get { return _CyclicProc; }
            // The loop reads the delegate once before each run phase, so a new value takes effect
            // only after the next Suspend/Resume.
            set
            {
                lock (_Lock)
                {
                    _CyclicProc = value;
                }
            }
        }
        /// <summary>
        /// Время ожидания в цикле, пока метод не задан или поток приостановлен. Даже если ничего не делать, 
        /// то цикл всё равно not busy loop
        /// </summary>
        public int WaitTimeOut { get; set; }

        /// <summary>
        /// Приостановить вызов метода CyclicProc
        /// </summary>
        /// <param name="wait">True если надо ждать, пока поток не остановится</param>
        public void Suspend(Boolean wait)
        {
            // The pulse wakes a waiting loop. With wait set, this polls every 20 ms until
            // IsSuspended reports true. The worker calls _Suspended.Synchronize after each pass
            // and while suspended.
            _Suspended.Public = true;
            lock (_Lock)
                Monitor.PulseAll(_Lock);
            if (wait)
                while (!IsSuspended)
                    Thread.Sleep(20);
        }
        /// <summary>
        /// Возобновить вызов CyclicProc
        /// </summary>
        public void Resume()
        {
            _Suspended.Public = false;
            lock (_Lock)
                Monitor.PulseAll(_Lock);
        }
        /// <summary>
        /// True если поток приостановлен вызовом Suspend
        /// </summary>
        public Boolean IsSuspended
        {
            get { return _Suspended.Protected; }
        }

        /// <summary>
        /// Внутренний цикл
        /// </summary>
        void MainProc()
        {
            bool run = true;
            while (run)
            {
                //приостановка, если установлен флаг приостановки
                while (run && _Suspended.Protected)
                {
                    // While suspended, the loop wakes every WaitTimeOut or on a pulse to check
                    // _Run.
                    lock (_Lock)
                    {
                        Monitor.Wait(_Lock, WaitTimeOut);
                        run = _Run;
                    }
                    _Suspended.Synchronize();
                }
                //чтение делегата вызова из ThreadSafe
                Action proc = null;
                lock (_Lock)
                {
                    proc = _CyclicProc;
                    run = _Run;
                }
                //собственно цикл
                while (run && !_Suspended.Protected)
                {
                    // A non-null proc is called back to back with no wait in between, so it must
                    // block or pace itself. Its exceptions are traced, then the loop waits WaitTimeOut
                    // and continues.
                    if (proc == null)
                        lock (_Lock)
                            Monitor.Wait(_Lock, WaitTimeOut);
                    else
                        try
                        {
                            proc();
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError(ex.ToString());
                            lock (_Lock)
                                Monitor.Wait(_Lock, WaitTimeOut);
                        }
                    lock (_Lock)
                        run = _Run;
                    _Suspended.Synchronize();
                }
            }
        }

        #region Данные
        /// <summary>
        /// Поток
        /// </summary>
        Thread _Thread;

        /// <summary>
        /// При записи false, цикл выполнения заканчивается
        /// </summary>
        volatile bool _Run = true;

        /// <summary>
        /// При записи True, цикл делает паузу, а при считывании True показывает, что поток не выполняется
        /// </summary>
        BufferedValue<bool> _Suspended = new BufferedValue<bool>(true);

        /// <summary>
        /// Метод, который будет выполняться
        /// </summary>
        Action _CyclicProc;

        /// <summary>
        /// Для безопасного чтения/записи из разных потоков
        /// </summary>
        Object _Lock = new Object();
        #endregion
    }
}
