// Stand-in for the SellaLio B390/B391 thermometer (hardware): registers (map in 009's
// MeterFramework/SellaLioRegisters.cs), lock, and four channels measuring the test temperatures, each with a PT100
// (resistance, code in 0.01 Ohm) or a type K thermocouple on the voltage input (code signed, in 2 uV) whose cold
// junction is the channel's built-in PT100. The data block (R1) is the four reference codes, the word count and the
// samples buffered since the start; W8 drops samples from the front.

using System;
using System.Diagnostics;

namespace DeviceStandIns
{
    public class AmThermometer : IRegisterDevice
    {
        public const int ChannelCount = 4;
        public const int HeaderSize = 5;

        private readonly object _Lock = new object();
        private readonly Stopwatch _Clock = Stopwatch.StartNew();

        public AmThermometer(bool b391 = false, ushort serial = 2001)
        {
            TypeId = (ushort)(b391 ? 0x391 : 0x390);
            Serial = serial;
            Signal = new TestSignal(new[] { 20.0, 25.0, 30.0, 35.0 }, new[] { 2.0, 2.0, 2.0, 2.0 });
        }

        public ushort TypeId { get; }
        public ushort Serial { get; }

        /// <summary>
        /// Temperatures (°C) at the sensors, one point per sampling period from the start.
        /// </summary>
        public TestSignal Signal { get; }

        /// <summary>
        /// Temperature (°C) of the channel's terminal, where the built-in PT100 and the cold junction are.
        /// </summary>
        public double ReferenceTemperature(int ch) => 24 + 0.5 * ch;

        public uint LockData { get; private set; }
        public bool Running { get; private set; }

        private uint _PeriodMs = 100;
        private readonly bool[] _Pt100 = new bool[ChannelCount];
        private double _Start;
        private long _Dropped;
        private long _Stopped = -1;
        private ulong _StartTick;

        public bool IsPt100(int ch)
        {
            lock (_Lock)
                return _Pt100[ch];
        }

        public uint PeriodMs
        {
            get { lock (_Lock) return _PeriodMs; }
        }

        private double Now => _Clock.Elapsed.TotalSeconds;

        private long Points()
        {
            if (_Stopped >= 0)
                return _Stopped;
            return Running ? (long)Math.Floor((Now - _Start) * 1000 / _PeriodMs) : 0;
        }

        public int WordSize => 2;

        public void Write(int register, uint value)
        {
            lock (_Lock)
            {
                switch (register)
                {
                    case 0x00:
                        if ((value & 1) != 0)
                        {
                            Running = false;
                            _Stopped = -1;
                            _Dropped = 0;
                        }
                        if ((value & 4) != 0)
                        {
                            Running = true;
                            _Start = Now;
                            _Stopped = -1;
                            _Dropped = 0;
                            _StartTick = (ulong)(Now * 1000);
                        }
                        if ((value & 8) != 0 && Running)
                        {
                            _Stopped = Points();
                            Running = false;
                        }
                        break;
                    case 0x05: _PeriodMs = Math.Max(1, value); break;
                    case 0x08: _Dropped += value / ChannelCount; break;
                    case 0x0C: LockData = value; break;
                    case 0x0D: _Pt100[(value >> 8) & 3] = (value & 1) != 0; break;
                }
            }
        }

        public byte[] Read(int register, int count)
        {
            var words = new ushort[count];
            lock (_Lock)
            {
                switch (register)
                {
                    case 0x01:
                        ReadBlock(words);
                        break;
                    case 0x06:
                        ushort[] r6 = { (ushort)_StartTick, (ushort)(_StartTick >> 16), (ushort)(_StartTick >> 32), (ushort)LockData, (ushort)(LockData >> 16) };
                        Array.Copy(r6, words, Math.Min(5, count));
                        break;
                    case 0x0E:
                        ushort[] r14 = { 0x0103, TypeId, Serial };
                        Array.Copy(r14, words, Math.Min(3, count));
                        break;
                }
            }
            var bytes = new byte[count * 2];
            Buffer.BlockCopy(words, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        private void ReadBlock(ushort[] words)
        {
            if (words.Length < HeaderSize)
                return;
            for (int ch = 0; ch < ChannelCount; ch++)
                words[ch] = Pt100Code(ReferenceTemperature(ch));
            long available = Math.Max(0, Points() - _Dropped);
            int points = (int)Math.Min(available, (words.Length - HeaderSize) / ChannelCount);
            words[4] = (ushort)(points * ChannelCount);
            for (int p = 0; p < points; p++)
                for (int ch = 0; ch < ChannelCount; ch++)
                {
                    double t = Signal.Value(ch, _Dropped + p);
                    words[HeaderSize + p * ChannelCount + ch] = _Pt100[ch]
                        ? Pt100Code(t)
                        : unchecked((ushort)(short)Math.Round((KVoltage(t) - KVoltage(ReferenceTemperature(ch))) / 0.002));
                }
        }

        private static ushort Pt100Code(double t)
        {
            const double a = 3.9083e-3, b = -5.775e-7;
            return (ushort)Math.Round(100 * (1 + a * t + b * t * t) / 0.01);
        }

        /// <summary>
        /// Type K voltage (mV) from 0 to 1372 °C, ITS-90 reference function.
        /// </summary>
        public static double KVoltage(double t)
        {
            double[] c = { -1.7600413686e-2, 3.8921204975e-2, 1.8558770032e-5, -9.9457592874e-8, 3.1840945719e-10,
                -5.6072844889e-13, 5.6075059059e-16, -3.2020720003e-19, 9.7151147152e-23, -1.2104721275e-26 };
            double e = 0, power = 1;
            foreach (double coefficient in c)
            {
                e += coefficient * power;
                power *= t;
            }
            return e + 0.1185976 * Math.Exp(-1.183432e-4 * (t - 126.9686) * (t - 126.9686));
        }
    }
}
