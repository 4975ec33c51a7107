/*
 * Double-buffered value holders: a writer sets Public freely, and Synchronize copies it into
 * Protected, a snapshot that readers see until the next Synchronize. Changed reports whether the
 * two differ. The numeric, bool and reference holders copy with Interlocked.Exchange. The class
 * and struct holders copy under a lock, and the class holder clones, so the snapshot is not shared
 * with the writer.
 */
using System.Threading;

namespace ValreNor
{
    public class BufferedDouble : IBufferedValue<double>
    {
        private double _Public;
        private double _Protected;

        public BufferedDouble(double value) { _Protected=_Public=value; }

        public double Public { get => _Public; set { _Public = value; } }
        public double Protected { get => _Protected; }

        public void Synchronize() { Interlocked.Exchange(ref _Protected, _Public); }
        /// <summary>
        /// NaN never equals itself, so a holder whose Public and Protected are both NaN still
        /// reports Changed as true, here and in BufferedFloat.
        /// </summary>
        public bool Changed { get => _Protected != _Public; }
    }

    public class BufferedFloat : IBufferedValue<float>
    {
        private float _Public;
        private float _Protected;

        public BufferedFloat(float value) { _Protected=_Public=value; }

        public float Public { get => _Public; set { _Public = value; } }
        public float Protected { get => _Protected; }

        public void Synchronize() { Interlocked.Exchange(ref _Protected, _Public); }
        public bool Changed { get => _Protected != _Public; }
    }

    public class BufferedInt32 : IBufferedValue<int>
    {
        private int _Public;
        private int _Protected;

        public BufferedInt32(int value) { _Protected = _Public = value; }

        public int Public { get => _Public; set { _Public = value; } }
        public int Protected { get => _Protected; }

        public void Synchronize() { Interlocked.Exchange(ref _Protected, _Public); }
        public bool Changed { get => _Protected != _Public; }
    }

    /// <summary>
    /// Stores the flag as 0 or 1 in ints because Interlocked.Exchange has no bool overload; Changed
    /// compares those ints directly.
    /// </summary>
    public class BufferedBool : IBufferedValue<bool>
    {
        private int _Public;
        private int _Protected;

        public BufferedBool(bool value) { Public = value; _Protected=_Public; }

        public bool Public { get => _Public != 0; set { _Public = value ? 1 : 0; } }
        public bool Protected { get => _Protected != 0; }

        public void Synchronize() { Interlocked.Exchange(ref _Protected, _Public); }
        public bool Changed { get => _Protected != _Public; }
    }

    public class BufferedRef<T> : IBufferedValue<T> where T : class
    {
        private T _Public;
        private T _Protected;

        public BufferedRef(T value) { _Protected=_Public=value; }

        public T Public { get => _Public; set { _Public = value; } }
        public T Protected { get => _Protected; }

        public void Synchronize() { Interlocked.Exchange(ref _Protected, _Public); }
        /// <summary>
        /// With only a class constraint, != compares references, so an equal but distinct object
        /// counts as changed, while a mutation inside the same object does not.
        /// </summary>
        public bool Changed { get => _Protected != _Public; }
    }

    /// <summary>
    /// Protected is a clone made at each Synchronize, so edits to the object behind Public reach
    /// readers only at the next Synchronize; Changed compares with IEquatable&lt;T&gt;.Equals.
    /// </summary>
    public class BufferedClass<T> : IBufferedValue<T> where T: System.ICloneable, System.IEquatable<T>
    {
        private T _Public;
        private T _Protected;
        private object _Lock = new object();

        public BufferedClass(T value)
        {
            _Public = value;
            _Protected = (T)value.Clone();
        }

        public T Public { get => _Public; set { _Public = value; } }
        public T Protected { get { lock (_Lock) return _Protected; } }

        public void Synchronize()
        {
            // A null Public yields a default, null snapshot instead of calling Clone on it.
            lock (_Lock)
                if (_Public == null)
                    _Protected = default(T);
                else
                    _Protected = (T)_Public.Clone();
        }
        public bool Changed
        {
            get
            {
                lock (_Lock)
                {
                    if (_Protected == null && _Public == null) return false;
                    if (_Protected == null || _Public == null) return true;
                    return !_Protected.Equals(_Public);
                }
            }
        }
    }

    public class BufferedStruct<T> : IBufferedValue where T: struct
    {
        /// <summary>
        /// Public is a field rather than a property, so callers can assign its members in place;
        /// Changed calls Equals on the whole struct.
        /// </summary>
        public T Public;
        private T _Protected;

        public BufferedStruct() : this(new T()) { }
        public BufferedStruct(T value)
        {
            Public = value;
            _Protected = Public;
        }

        private object _Lock = new object();

        /// <summary>
        /// Reads and Synchronize share the lock, so copying the whole struct out never overlaps a
        /// write to it.
        /// </summary>
        public T Protected { get { lock (_Lock) return _Protected; } }

        public void Synchronize() { lock (_Lock) _Protected = Public; }
        public bool Changed { get { lock (_Lock) return !_Protected.Equals(Public); } }
    }
}
