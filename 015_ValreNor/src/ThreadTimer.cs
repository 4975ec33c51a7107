using System;
using System.Threading;

namespace ValreNor
{
    /// <summary>
    /// Таймер с генерацией событий в дополнительном потоке
    /// </summary>
    public class ThreadTimer
    {
        /// <summary>
        /// Минимальный интервал срабатывания
        /// </summary>
        public const int MinInterval = 500;
        /// <summary>
        /// Максимальный интервал срабатывания
        /// </summary>
        public const int MaxInterval = 30000;
        /// <summary>
        /// The worker sleeps at most this many milliseconds between checks, which limits tick
        /// latency to about 100 ms.
        /// </summary>
        private const int TimeOut = 100;
        private Thread _thread;
        private DateTime _last;
        /// <summary>
        /// Defaults to 500 ms. The Interval setter clamps values to the range 500–30000 ms.
        /// </summary>
        private int _interval = MinInterval;
        //мы должны работать в нескольких потоках, а volatile позволяет
        //обойтись без локов основной процедуре.
        private volatile bool _mainProcRun = true;
        /// <summary>
        /// The monitor on _lockRun lets Finish wake the worker from its wait at once instead of
        /// after TimeOut.
        /// </summary>
        private readonly object _lockRun = new object();
        private readonly object _lockLast = new object();

        #region consructors

        /// <summary>
        /// Создает объект-таймер.
        /// <para>Интервал срабатывания - MinInterval.</para>
        /// <para>Для запуска таймера нужно вызвать метод Run().</para>
        /// </summary>
        public ThreadTimer()
        {
            DefaultInit();
        }
        
        //init class objects with default and invariant parameters values
        private void DefaultInit()
        {
            ID = Guid.NewGuid();
        }

        #endregion

        #region properties

        /// <summary>
        /// Интервал срабатывания объекта, мс
        /// <para>Minimal interval = ThreadTimer.MinInterval, Maximal interval = ThreadTimer.MaxInterval.</para>
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set { _interval = value.Bound(MinInterval, MaxInterval); }
        }
        /// <summary>
        /// Запущен ли таймер
        /// </summary>
        public bool IsRun
        {
            // Becomes false again only after Finish, even if the thread has already ended.
            get { return _thread != null; }
        }
        /// <summary>
        /// Уникальный идентификатор объекта
        /// </summary>
        public Guid ID
        {
            get;
            private set;
        }

        #endregion

        #region public functions

        /// <summary>
        /// Запускает таймер.
        /// </summary>
        public void Run()
        {
            // Repeated calls while the timer is running do nothing.
            if (_thread != null)
                return;
            _mainProcRun = true;
            _thread = new Thread(MainProc);
            _thread.Name = GetType().Name + " " + ID.ToString();
            // A background thread does not keep the process alive at exit.
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// Останавливает таймер
        /// </summary>
        public void Finish()
        {
            if (_thread == null)
                return;
            ExitMainProc();
            // Waits up to 200 ms. A tick handler that runs longer can still be executing after
            // Finish returns.
            _thread.Join(200);
            _thread = null;
        }

        /// <summary>
        /// Сбрасывает счетчик времени.
        /// <para>Если таймер не запущен, ничего не делает.</para>
        /// </summary>
        public void Reset()
        {
            if (_thread == null)
                return;
            // _last is a DateTime, which is wider than a single atomic word, so reads and writes
            // are serialized.
            lock (_lockLast)
            {
                _last = DateTime.Now;
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Происходит, когда истекает интервал времени
        /// </summary>
        public event EventHandler OnTick;

        #endregion

        #region private and protected functions

        //send OnTick event
        private void EmitOnTick()
        {
            OnTick?.Invoke(this, EventArgs.Empty);
        }

        //programly stop main thread proc
        private void ExitMainProc()
        {
            lock (_lockRun)
            {
                _mainProcRun = false;
                Monitor.PulseAll(_lockRun);
            }
        }

        //основная процедура потока, которая вызывает события
        private void MainProc()
        {
            // The first tick comes one full interval after start.
            Reset();
            while (_mainProcRun && _thread == Thread.CurrentThread)
            {
                bool tickEvent = false;
                DateTime now=DateTime.Now;
                lock (_lockLast)
                    tickEvent = (now - _last).TotalMilliseconds >= _interval;


                // The timer is not due yet, so the worker waits for the timeout or a pulse from
                // ExitMainProc and then checks _mainProcRun again.
                if (tickEvent == false)
                {
                    lock (_lockRun)
                        Monitor.Wait(_lockRun, TimeOut);
                    continue;
                }
                // The start of the next period is set to the check time, not the end of the
                // handler, so handler time is not added to the period.
                lock (_lockLast)
                    _last = now;
                // Handler exceptions are swallowed so that one failing subscriber does not stop
                // the timer thread. Handlers run on this worker thread, not on the UI thread.
                try
                {
                    EmitOnTick();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion
    }
}
