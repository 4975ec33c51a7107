/*
 * Polls the thermometer on a background CyclicThread and buffers parsed replies for two readers.
 * The frame reader (IOscDevice) copies DataSize replies without removing them, while the logger
 * reader (ILogerDevice) copies and dequeues everything queued. Init must run before ApplySettings
 * or GetDataInfo because it creates the shared descriptor. Start resets the schedule and cache and
 * resumes the thread, and Finish suspends it. Setting setters write the Public side of each
 * BufferedValue, while Run and the descriptors read the Protected side, which ApplySettings
 * refreshes through Synchronize.
 */
using ValreNor;
using ValreNor.Transport;
using MeterFramework.Core.Devices;
using System;
using System.Text;

namespace MeterFramework.SellaLio
{
    public class OptoConTermometer : DisposableClass, IOscDevice, ILogerDevice
    {
        private ITransport _Transport;
        private CyclicThread _Thread;
        private double _t;
        private double _t_real;

        byte[] _ReadCMD;

        private BufferedValue<double> _SamplingTime = new BufferedValue<double>(1);
        public double SamplingTime
        {
            get { return _SamplingTime.Public; }
            set { _SamplingTime.Public = value; }
        }

        private BufferedValue<int> _DataSize = new BufferedValue<int>(10);
        public int DataSize
        {
            get { return _DataSize.Public; }
            set { _DataSize.Public = value; }
        }

        DataDescriptor _DataDescriptor;
        protected QueueCache<OptoConReply> _Cache = new QueueCache<OptoConReply>();

        public OptoConTermometer(ITransport transport)
        {
            if (transport == null) throw new ArgumentNullException("transport");
            _Transport = transport;
            _Thread = new CyclicThread("OptoConTermometer");
            _Thread.CyclicProc = Run;

            _ReadCMD = Encoding.ASCII.GetBytes("?02\r");

        }
        protected override void Dispose(bool disposing)
        {
            _Thread.Dispose();
            _Thread = null;
            base.Dispose(disposing);
        }
        public ITransport Transport
        {
            get { return _Transport; }
            set { _Transport = value; }
        }

        DateTime _InitTime = DateTime.Now;
        DateTime _StartTime = DateTime.Now;
        byte[] _ReadBuffer = new byte[48];

        private void Run()
        {
            // A full cache suspends the thread; in this class only Start resumes it.
            if (_Cache.IsFull)
            {
                _Thread.Suspend(false);
                return;
            }
            var _CurrentTime = DateTime.Now;
            _t_real = (_CurrentTime - _StartTime).TotalSeconds;

            // _t is when the next poll is due and _t_real is the seconds since Start; until they
            // meet, the loop sleeps 10 ms. With SamplingTime 0.5, polls fall due at 0, 0.5 and 1.0
            // s, but each poll also waits 400 ms for the reply.
            if (_t > _t_real)
            {
                System.Threading.Thread.Sleep(10);
                return;
            }
            // The query is sent, the device gets 400 ms to answer, and then the reply is read into
            // the reused 48-byte buffer and parsed.
            Transport.Send(_ReadCMD, 0, _ReadCMD.Length);
            System.Threading.Thread.Sleep(400);
            Transport.Read(_ReadBuffer, 0, _ReadBuffer.Length);

            OptoConReply item = new OptoConReply();
            item.Parse(_ReadBuffer);

            lock (_Cache)
            {
                _Cache.Enqueue(item);
            }
            // The next due time advances by the interval rather than from the current time, so a
            // late poll is followed by quick catch-up polls.
            _t += _SamplingTime.Protected;
        }


        private bool _IsCaptured = true;
        public bool IsCaptured
        {
            get { return _IsCaptured; }
        }

        public bool IsConnected
        {
            get
            {
                return Transport.Connected;
            }
        }

        public bool IsReady { get { return IsConnected && IsCaptured; } }

        public void Refresh()
        {
        }

        private volatile EnumCaptureMode _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        public EnumCaptureMode CaptureMode
        {
            get { return _CaptureMode; }
            // The setter ignores the value, so CaptureMode always reports CaptureOrRecaptureAll.
            set { }
        }

        public void Capture()
        {
            Transport.Connect();
            _IsCaptured = true;
        }

        public void Release()
        {
            _IsCaptured = false;
            Transport.Disconnect(); ;
        }
        public void Init()
        {
            _DataDescriptor = new DataDescriptor();
            _InitTime = DateTime.Now;
        }
        public void ApplySettings(bool forceAll)
        {
            ApplySettings();
        }

        public void ApplySettings()
        {
            _SamplingTime.Synchronize();
            _DataSize.Synchronize();
            _DataDescriptor.SamplingTime = _SamplingTime.Protected;
            _DataDescriptor.DataSize = _DataSize.Protected;
        }

        public void Start()
        {
            _t = 0;
            _t_real = 0;
            _Cache.Clear();
            // The cache is sized for 1000 replies per run; Run stops polling once IsFull reports
            // true.
            _Cache.Size = 1000;
            _StartTime = DateTime.Now;
            _Thread.Resume();
        }

        public void Finish()
        {
            _Thread.Suspend(false);
        }

        public bool SettingsIsChanged
        {
            get { return _SamplingTime.Changed || _DataSize.Changed; }
        }

        IDataDescriptor IOscDevice.GetDataInfo()
        {
            lock (_Cache)
            {
                _DataDescriptor.DataIsReady = _Cache.Count >= _DataSize.Protected;
                // Time is in units of 1e-10 s: .NET ticks are 100 ns, so multiplying by 1000
                // converts them. A Start 2 s after Init gives 20,000,000 ticks and a Time of 2e10.
                _DataDescriptor.Time = (ulong)((_StartTime.Ticks - _InitTime.Ticks) * 1000);
            }
            return _DataDescriptor;
        }
        private OptoConReply[] _DataBuffer = new OptoConReply[0];
        void IOscDevice.ReadData(IDataDescriptor descriptor, out Object buffer)
        {
            // _DataBuffer is shared by both ReadData methods and returned itself, so each call
            // overwrites what the previous caller received.
            Array.Resize(ref _DataBuffer, descriptor.DataSize);
            for (int i = 0; i < descriptor.DataSize; i++)
            {
                _DataBuffer[i] = _Cache.GetByCyclic(i);
            }
            buffer = _DataBuffer;
        }

        IDataDescriptor ILogerDevice.GetDataInfo()
        {
            lock (_Cache)
            {
                _DataDescriptor.DataIsReady = _Cache.Count > 0;
                // Adds HeadLinear sampling intervals to the start offset, converting seconds to
                // 1e-10 s units: HeadLinear 4 at 0.5 s adds 2e10.
                _DataDescriptor.Time = (ulong)((_StartTime.Ticks - _InitTime.Ticks) * 1000) + (ulong)(_Cache.HeadLinear * _DataDescriptor.SamplingTime * 1e+10);
                _DataDescriptor.DataSize = _Cache.Count;
            }
            return _DataDescriptor;
        }

        void ILogerDevice.ReadData(IDataDescriptor descriptor, out Object buffer)
        {
            Array.Resize(ref _DataBuffer, descriptor.DataSize);
            for (int i = 0; i < descriptor.DataSize; i++)
            {
                _DataBuffer[i] = _Cache[i];
            }
            // Only the copied count is dequeued, so replies that Run queues after the copy remain
            // for the next read.
            lock (_Cache)
            {
                _Cache.Dequeue(descriptor.DataSize);
            }
            buffer = _DataBuffer;

        }
        public MeasureInFile MeasureInFile
        {
            get { throw new NotImplementedException(); }
        }
    }
}
