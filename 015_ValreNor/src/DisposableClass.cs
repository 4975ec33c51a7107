using System;
using System.ComponentModel;

namespace ValreNor
{
    /// <summary>
    /// Класс для классов с собственными буферами памяти и подобным оборудованием.
    /// Нужно унаследоваться, переопределить protected virtual void Dispose(bool disposing)
    /// и работать с классом как надо.
    /// </summary>
    public class DisposableClass : IDisposable
    {
        /// <summary>
        /// <p>Событие возникает до вызова метода Dispose и перед освобождением ресурсов,
        /// (во время которого можно использовать не освобожденные ресурсы).</p>
        /// <p>Следует использовать для освобождения ресурсов, чтобы после Disposed уже ничего не происходило.</p>
        /// </summary>
        public event DelegateOnBeforeDispose OnBeforeDispose;
        /// <summary>
        /// Finalizer and Dispose can run on different threads. The flags are also read under
        /// _Locker.
        /// </summary>
        private volatile bool _IsDisposed = false;
        private volatile bool _IsDisposing = false;

        private readonly object _Locker = new object();

        /// <summary>
        /// The finalizer runs only if Dispose did not complete, since Dispose suppresses it. It
        /// does not raise OnBeforeDispose or Disposed.
        /// </summary>
        ~DisposableClass()
        {
            Dispose(false);
            _IsDisposed = true;
        }

        private void EmitOnBeforeDisposeEvent()
        {
            OnBeforeDispose?.Invoke(this);
        }

        private void EmitDisposedEvent()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        [Browsable(false)]
        public bool IsDisposed
        {
            get
            {
                lock (_Locker)
                    return _IsDisposed;
            }
        }

        [Browsable(false)]
        public bool IsDisposing
        {
            get
            {
                lock (_Locker)
                    return _IsDisposing;
            }
        }

        /// <summary>
        /// Выбрасывает исключение, если объект уже был уничтожен.
        /// </summary>
        /// <param name="msg">Текст исключения.</param>
        protected void ThrowExceptionIfDisposed(string msg)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name, msg);
        }

        public delegate void DelegateOnBeforeDispose(object obj);

        /// <summary>
        /// Only the first call does any work. A call made during disposal, including one from an
        /// OnBeforeDispose or Dispose override, returns at once.
        /// </summary>
        public void Dispose()
        {
            lock (_Locker)
            {
                if (_IsDisposed)
                    return;
                if (_IsDisposing)
                    return;
                // The flag is set under the lock, but the events and Dispose(true) run outside it,
                // so handlers can read IsDisposed without deadlocking.
                _IsDisposing = true;
            }
            // Raised before Dispose(true), while the resources are still usable.
            EmitOnBeforeDisposeEvent();
            Dispose(true);
            lock (_Locker)
            {
                _IsDisposed = true;
                _IsDisposing = false;
            }
            EmitDisposedEvent();
            // If an OnBeforeDispose handler or Dispose(true) throws, the object stays in the
            // disposing state and later Dispose calls do nothing.
            GC.SuppressFinalize(this);
        }

        public event EventHandler Disposed;
    }
}
