/*
 * Simulates a sampling instrument: a cyclic background thread evaluates a pluggable signal at
 * fixed simulated time steps, optionally adds uniform noise, and queues each sample in a bounded
 * cache that a consumer drains with ReadData. Settings are held in BufferedValue wrappers whose
 * Public side the properties write, while the worker reads the Protected side after Synchronize.
 * Start must run first to reset time, size the cache and resume the thread. Generation stops when
 * the cache fills. The signal shapes implement IVirtualSignalExtender.
 */
using ValreNor;
using System;

namespace MeterFramework.Core.VirtualDevice
{
    public class VirtualDevice
    {
        CyclicThread _Thread;
        DateTime _StartTime;
        const double SpeedFactor = 1;

        BufferedValue<double> _SamplingTime = new BufferedValue<double>();
        BufferedValue<int> _DataSize = new BufferedValue<int>();
        BufferedValue<IVirtualSignalExtender> _GeneratedSignal = new BufferedValue<IVirtualSignalExtender>(new ConstLevelSignal());
        double _t, _t_real;
        Random _RandGen = new Random();
        public VirtualDevice()
        {
            _Thread = new CyclicThread(nameof(VirtualDevice));
            _Thread.CyclicProc = Run;
            SamplingTime = 1e-3;
            DataSize = 500;

            AddNoise = true;
            NoiseToSignal = 0.1;
        }

        public IVirtualSignalExtender GeneratedSignal
        {
            get
            {
                return _GeneratedSignal.Public;
            }
            set
            {
                _GeneratedSignal.Public = value;
            }
        }

        public double SamplingTime
        {
            get { return _SamplingTime.Public; }
            set
            { _SamplingTime.Public = value; }
        }
        public int DataSize
        {
            get
            {
                return _DataSize.Public;
            }
            set
            {
                _DataSize.Public = value;
            }
        }
        public bool AddNoise { get; set; }
        public double NoiseToSignal { get; set; }

        public Guid ID { get; protected set; }
        float AddNoiseToSignal(float signal, double noiseA)
        {
            // Adds uniform noise in the range [-noiseA/2, noiseA/2).
            return signal + (float)((_RandGen.NextDouble() - 0.5) * noiseA);
        }
        protected QueueCache<float> _Cache = new QueueCache<float>();
        DateTime _CreateTime = DateTime.Now;
        /// <summary>
        /// Paces output to wall-clock time: _t advances one sampling step per sample, and while it
        /// is ahead of elapsed real time the cycle sleeps 10 ms and returns. With a 1e-3 s step,
        /// 0.05 s after Start at most about 51 samples (t = 0 to 0.05) exist.
        /// </summary>
        void Run()
        {
            // A full cache suspends the thread instead of overwriting samples, so DataOverflow
            // stays true until ReadData frees room and Start is called again.
            if (_Cache.IsFull)
            {
                _Thread.Suspend(false);
                return;

            }
            var now = DateTime.Now;
            _t_real = (now - _StartTime).TotalSeconds;
            if (_t > _t_real)
            {
                System.Threading.Thread.Sleep(10);
                return;
            }
            // Signal changes made through GeneratedSignal are picked up here, so they take effect
            // from the next sample on.
            _GeneratedSignal.Synchronize();
            var noiseA = _GeneratedSignal.Protected.GetNoiseAmplitude(NoiseToSignal);
            var v = _GeneratedSignal.Protected.Calculate(_t);
            if (AddNoise)
                v = AddNoiseToSignal(v, noiseA);
            // Locked against the Dequeue in ReadData, which runs on the consumer's thread.
            lock (_Cache)
                _Cache.Enqueue(v);
            _t += _SamplingTime.Protected;
        }

        /// <summary>
        /// Sampling time and data size are synchronized only here, so changing them while running
        /// has no effect until the next Start. The cache is cleared and resized before Resume so
        /// the worker never fills a buffer of the old size.
        /// </summary>
        public void Start()
        {
            _SamplingTime.Synchronize();
            _DataSize.Synchronize();
            _t = 0;
            _t_real = 0;
            _Cache.Clear();
            _Cache.Size = _DataSize.Protected;
            _StartTime = DateTime.Now;
            _Thread.Resume();
        }
        public void Finish()
        {
            _Thread.Suspend(false);
        }
        public long DataStart
        {
            get
            {
                return _Cache.HeadLinear;
            }
        }
        public int DataCount
        {
            get
            {
                return _Cache.Count;
            }
        }
        public bool DataOverflow
        {
            get { return _Cache.IsFull; }
        }
        /// <summary>
        /// Copies the oldest buffer.Length samples in order, then removes them. Asking for more
        /// than DataCount throws, and an empty buffer reads nothing.
        /// </summary>
        public void ReadData(float[] buffer)
        {
            if (buffer.Length > _Cache.Count)
                throw new Exception("Cache error in VirtualDevice");
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = _Cache[i];
            }
            lock (_Cache)
                _Cache.Dequeue(buffer.Length);
        }

        public ulong StartTick
        {
            get
            {
                // DateTime ticks are 100 ns, so multiplying by 10 gives units of 10 ns: Start one
                // second after construction yields 10,000,000 × 10 = 100,000,000.
                return (ulong)((_StartTime - _CreateTime).Ticks * 10L);
            }
        }

    }

    public class ConstLevelSignal : IVirtualSignalExtender
    {
        public float ZeroLevel { get; set; }

        public float Calculate(double t)
        {
            return ZeroLevel;
        }

        /// <summary>
        /// With no amplitude to scale, the noise-to-signal ratio is used directly as the noise
        /// amplitude.
        /// </summary>
        public double GetNoiseAmplitude(double NtoS)
        {
            return NtoS;
        }

        public void CheckAndFixSettings() { }
    }

    public class SinusSignal : IVirtualSignalExtender
    {
        public SinusSignal(double a, double freq)
        {
            ZeroLevel = 0;
            A = a;
            Phase = 0;
            W = 1;
            Frequency = freq;
        }
        public float ZeroLevel { get; set; }
        public double A { get; set; }
        public double Period
        {
            get
            {
                return 1 / Frequency;
            }
            set
            {
                Frequency = 1 / value;
            }
        }

        /// <summary>
        /// Frequency is stored as angular frequency W, and Period derives from it: 50 Hz gives W ≈
        /// 314.16 and Period 0.02 s.
        /// </summary>
        public double Frequency
        {
            get
            {
                return W / 2 / Math.PI;
            }
            set
            {
                W = 2 * Math.PI * value;
            }
        }
        public double Phase { get; set; }
        public double W { get; set; }

        public float Calculate(double t)
        {
            return ZeroLevel + (float)(A * Math.Sin(W * t + Phase));
        }

        public double GetNoiseAmplitude(double NtoS)
        {
            return A * NtoS;
        }

        public void CheckAndFixSettings()
        {
            // Clamps the period to between 1 µs and 1000 s, which rewrites W through the Frequency
            // setter.
            Period = MathLib.Bound(Period, 1e-6, 1000);
        }
    }

    public class RectangularPulses : IVirtualSignalExtender
    {
        public RectangularPulses(double a, double freq)
        {
            ZeroLevel = 0;
            A = a;
            DutyCycle = 0.5;
            ShiftCycle = 0;
            Frequency = freq;
        }
        public float ZeroLevel { get; set; }
        public double A { get; set; }
        public double Period { get; set; }

        public double Frequency
        {
            get
            {
                return 1 / Period;
            }
            set
            {
                Period = 1 / value;
            }
        }
        public double DutyCycle { get; set; }
        public double ShiftCycle { get; set; }


        public float Calculate(double t)
        {
            // tmod counts elapsed periods plus the shift, and the output is high while its
            // fractional part is below DutyCycle. With Period 0.02, ShiftCycle 0 and t = 0.013,
            // tmod is 0.65, so the result is ZeroLevel.
            double tmod = t / Period + ShiftCycle;
            if ((tmod - Math.Truncate(tmod)) < DutyCycle)
                return (float)(ZeroLevel + A);
            else
                return ZeroLevel;

        }

        public double GetNoiseAmplitude(double NtoS)
        {
            return A * NtoS;
        }

        public void CheckAndFixSettings()
        {
            DutyCycle = MathLib.Bound(DutyCycle, 0, 1);
            Period = MathLib.Bound(Period, 1e-6, 1000);
        }
    }
    /// <summary>
    /// Calculate returns the sample at time t, GetNoiseAmplitude scales a noise-to-signal ratio,
    /// and CheckAndFixSettings clamps settings into range.
    /// </summary>
    public interface IVirtualSignalExtender
    {
        float Calculate(double t);
        double GetNoiseAmplitude(double NtoS);
        void CheckAndFixSettings();
    }

}
