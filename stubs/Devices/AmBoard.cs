// Stand-in for the SellaLio AM-family ADC boards (B360-S, B360-I, B362, B363, B380, B384) and the B382/B385
// multimeter (hardware): their registers (map in 009's MeterFramework/SellaLioRegisters.cs), the lock, the EEPROM
// with the calibration table, and acquisition of the test signal into the memory ring, as oscilloscope frames or as
// a logger stream. Samples are made from the clock when they are read, so the ring needs no storage.

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DeviceStandIns
{
    public enum AmKind
    {
        B360S,
        B361,
        B362,
        B362Alm2,
        B362ICP,
        B363Alm2,
        B363Strain,
        B380,
        B384,
        B382,
        B385,
    }

    public class AmBoard : IRegisterDevice
    {
        public const int ChannelCount = 4;
        public const double Tick = 10e-9;

        private readonly object _Lock = new object();
        private readonly Stopwatch _Clock = Stopwatch.StartNew();
        private readonly byte[] _Eeprom;
        private readonly Dictionary<int, uint> _Written = new Dictionary<int, uint>();

        public AmBoard(AmKind kind, ushort serial = 1001)
        {
            Kind = kind;
            Serial = serial;
            Multimeter = kind == AmKind.B382 || kind == AmKind.B385;
            RingWords = Multimeter ? 0x1000 : 131072 * 256;
            TypeId = TypeIds[(int)kind];
            Calibration = new CalibrationEntry[ChannelCount, 2];
            double[] center = new double[ChannelCount], amplitude = new double[ChannelCount];
            for (int ch = 0; ch < ChannelCount; ch++)
            {
                for (int range = 0; range < 2; range++)
                    Calibration[ch, range] = MakeCalibration(ch, range);
                MakeSignal(ch, out center[ch], out amplitude[ch]);
            }
            Signal = new TestSignal(center, amplitude);
            _Eeprom = CalibrationImage.Build(Calibration, 2048);
        }

        private static readonly ushort[] TypeIds =
            { 0x360, 0x361, 0x362, 0x362, 0x362, 0x363, 0x363, 0x380, 0x384, 0x382, 0x385 };

        public AmKind Kind { get; }
        public ushort TypeId { get; }
        public ushort Serial { get; }
        public bool Multimeter { get; }
        public int RingWords { get; }
        public TestSignal Signal { get; }
        public CalibrationEntry[,] Calibration { get; }

        /// <summary>
        /// The description the board's USB adapter reports (for FTD2XX_DEVICES), or null without one.
        /// </summary>
        public string UsbDescription
        {
            get
            {
                switch (Kind)
                {
                    case AmKind.B362Alm2: return "B-362 ADC B";
                    case AmKind.B363Alm2: return "B-363 ADC B";
                    case AmKind.B384: return "B-384 ADC B";
                    case AmKind.B385: return "B-385 IU Meter B";
                    default: return null;
                }
            }
        }

        private bool B360Like => Kind == AmKind.B360S || Kind == AmKind.B362Alm2 || Kind == AmKind.B363Strain;
        private bool B380Like => Kind == AmKind.B380 || Kind == AmKind.B384;

        private CalibrationEntry MakeCalibration(int ch, int range)
        {
            double span;
            ushort offset;
            if (B360Like)
            {
                span = range == 0 ? 0.04 : 0.01;
                offset = (ushort)(100 + 10 * ch);
            }
            else if (Kind == AmKind.B362)
            {
                span = ch >= 2 ? 65536 : range == 0 ? 0.015 : 0.01;
                offset = (ushort)(ch >= 2 ? 0 : 200 + 10 * ch);
            }
            else if (B380Like)
            {
                span = range == 0 ? 2 : 20;
                offset = (ushort)(32768 + 16 * ch);
            }
            else if (Multimeter)
            {
                span = ch < 2 ? 60 : range == 0 ? 0.002 : 2;
                offset = 32768;
            }
            else
            {
                span = 6;
                offset = (ushort)(32768 - 20 * ch);
            }
            return new CalibrationEntry { Offset = offset, Gain = (float)(span / 65536 * (1 + 0.01 * ch)) };
        }

        private void MakeSignal(int ch, out double center, out double amplitude)
        {
            if (B360Like)
            {
                center = 0.005 + 0.0005 * ch;
                amplitude = 0.002;
            }
            else if (Kind == AmKind.B362)
            {
                center = ch < 2 ? 0.004 + 0.001 * ch : 0;
                amplitude = ch < 2 ? 0.003 : 0;
            }
            else if (B380Like)
            {
                center = 0.05 * ch;
                amplitude = 0.5 + 0.1 * ch;
            }
            else if (Multimeter)
            {
                center = ch < 2 ? 1 + ch : 0.0001;
                amplitude = ch < 2 ? 5 : 0.0005;
            }
            else
            {
                center = 0.1 * ch;
                amplitude = 1;
            }
        }

        #region Registers

        private uint _ChMask = 0xF;
        private uint _Segment = 1001;
        private int _PreHistory;
        private uint _PeriodTicks = 1000;
        private uint _Synch;
        private uint _ReadPointer;
        private readonly uint[] _ChannelSetting = new uint[ChannelCount];
        private uint _InputConfig;
        private uint _ChannelModes;
        private uint _EepromAddress;

        public uint LockData { get; private set; }
        public bool LoggerMode { get; private set; }
        public bool PowerOn { get; private set; }
        public int Starts { get; private set; }

        /// <summary>
        /// The last word written to each write register.
        /// </summary>
        public uint Written(int register)
        {
            lock (_Lock)
                return _Written.TryGetValue(register, out uint value) ? value : 0;
        }

        /// <summary>
        /// The calibration range the board's settings select for the channel.
        /// </summary>
        public int Range(int ch)
        {
            lock (_Lock)
            {
                if (B360Like)
                    return (_ChannelSetting[ch] >> 8 & 0xFF) == 0 ? 0 : 1;
                if (Kind == AmKind.B362)
                    return ch >= 2 || (_ChannelSetting[ch] >> 8 & 0xFF) != 3 ? 1 : 0;
                if (B380Like)
                    return (int)(_InputConfig >> ch & 1);
                if (Multimeter)
                    return ch < 2 ? 0 : (_InputConfig >> (8 * (ch - 2)) & 0xFF) == 1 ? 0 : 1;
                return 0;
            }
        }

        public int WordSize => 2;

        public void Write(int register, uint value)
        {
            lock (_Lock)
            {
                _Written[register] = value;
                switch (register)
                {
                    case 0x00:
                        if ((value & 1) != 0) Reset();
                        if ((value & 4) != 0) Start();
                        if ((value & 8) != 0) Stop();
                        break;
                    case 0x01:
                        if ((value & 1) != 0) LoggerMode = true;
                        if ((value & 2) != 0) LoggerMode = false;
                        if ((value & 4) != 0) PowerOn = true;
                        if ((value & 8) != 0) PowerOn = false;
                        break;
                    case 0x02: _ChMask = value & 0xF; break;
                    case 0x03: _Segment = Math.Max(1, value); break;
                    case 0x04: _PreHistory = unchecked((int)value); break;
                    case 0x05: _PeriodTicks = Math.Max(1, value); break;
                    case 0x06: _Synch = value; break;
                    case 0x07: _ReadPointer = value % (uint)RingWords; break;
                    case 0x08: Release(value); break;
                    case 0x09: _EepromAddress = value; break;
                    case 0x0A: _ChannelSetting[(value >> 24) & 3] = value; break;
                    case 0x0C: LockData = value; break;
                    case 0x0D: _InputConfig = value; break;
                    case 0x0F: _ChannelModes = value; break;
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
                        for (int i = 0; i < count; i++)
                            words[i] = Memory((_ReadPointer + (uint)i) % (uint)RingWords);
                        _ReadPointer = (uint)((_ReadPointer + (uint)count) % (uint)RingWords);
                        break;
                    case 0x04:
                        Fill(words, Status());
                        break;
                    case 0x06:
                        Fill(words, (ushort)_StartTick, (ushort)(_StartTick >> 16), (ushort)(_StartTick >> 32),
                            (ushort)LockData, (ushort)(LockData >> 16));
                        break;
                    case 0x09:
                        for (int i = 0; i < count; i++)
                        {
                            long address = _EepromAddress + 2L * i;
                            words[i] = (ushort)(EepromByte(address) | EepromByte(address + 1) << 8);
                        }
                        break;
                    case 0x0E:
                        Fill(words, 0x0102, TypeId, Serial);
                        break;
                }
            }
            var bytes = new byte[count * 2];
            Buffer.BlockCopy(words, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        private static void Fill(ushort[] words, params ushort[] values)
        {
            Array.Copy(values, words, Math.Min(values.Length, words.Length));
        }

        private byte EepromByte(long address)
        {
            return address < _Eeprom.Length ? _Eeprom[address] : (byte)0xFF;
        }

        #endregion

        #region Acquisition

        private double Now => _Clock.Elapsed.TotalSeconds;
        private double PeriodSeconds => _PeriodTicks * Tick;
        private ulong _StartTick;
        private int[] _Active = { 0, 1, 2, 3 };
        private int _FrameNumber;
        private bool _FrameArmed;
        private long _FrameFirst;
        private long _FrameEnd;
        private uint _FrameBase;
        private bool _LoggerRunning;
        private double _LoggerStart;
        private long _Frozen = -1;
        private long _Released;
        private bool _Overflow;

        private void Reset()
        {
            _FrameArmed = false;
            _LoggerRunning = false;
            _Frozen = -1;
            _Released = 0;
            _Overflow = false;
        }

        private void Start()
        {
            Starts++;
            var active = new List<int>();
            for (int ch = 0; ch < ChannelCount; ch++)
                if ((_ChMask >> ch & 1) != 0)
                    active.Add(ch);
            _Active = active.ToArray();
            _StartTick = (ulong)(Now / Tick);
            if (LoggerMode)
            {
                _LoggerRunning = true;
                _LoggerStart = Now;
                _Frozen = -1;
                _Released = 0;
                _Overflow = false;
                return;
            }
            long first = (long)Math.Floor(Now / PeriodSeconds) + Math.Max(_PreHistory, 0);
            long trigger = Trigger(first);
            _FrameArmed = trigger >= 0;
            _FrameFirst = trigger - _PreHistory;
            _FrameEnd = _FrameFirst + _Segment;
            int n = Math.Max(_Active.Length, 1);
            _FrameBase = (uint)((++_FrameNumber * 1000L * n + 7 * n) % RingWords);
        }

        private void Stop()
        {
            if (_LoggerRunning)
            {
                _Frozen = LoggerWritten();
                _LoggerRunning = false;
            }
        }

        /// <summary>
        /// The point where the frame is triggered: at once in automatic mode or from the hub, else where the
        /// source channel's code crosses the level on the chosen edge (none within ten periods: -1).
        /// </summary>
        private long Trigger(long from)
        {
            bool normal = (_Synch >> 24 & 1) != 0, hub = (_Synch >> 25 & 1) != 0;
            if (!normal || hub)
                return from;
            int source = (int)(_Synch >> 16 & 3);
            ushort level = (ushort)_Synch;
            bool falling = (_Synch >> 18 & 1) != 0;
            for (long p = from; p < from + 10 * TestSignal.Period; p++)
            {
                ushort before = Code(source, p - 1), now = Code(source, p);
                if (falling ? before > level && now <= level : before < level && now >= level)
                    return p;
            }
            return -1;
        }

        private bool FrameDone => _FrameArmed && Math.Floor(Now / PeriodSeconds) >= _FrameEnd;

        private long LoggerWritten()
        {
            if (_Frozen >= 0)
                return _Frozen;
            if (!_LoggerRunning)
                return 0;
            long written = (long)Math.Floor((Now - _LoggerStart) / PeriodSeconds) * _Active.Length;
            if (written - _Released > RingWords)
            {
                _Overflow = true;
                _Frozen = _Released + RingWords;
                return _Frozen;
            }
            return written;
        }

        private void Release(uint address)
        {
            long written = LoggerWritten();
            _Released = written - Mod(written - address, RingWords);
        }

        private static long Mod(long value, long modulus)
        {
            long m = value % modulus;
            return m < 0 ? m + modulus : m;
        }

        private ushort[] Status()
        {
            long written = LoggerWritten();
            uint pointer = Multimeter ? (uint)(written % RingWords) : (uint)(written / 256 % 131072);
            ushort flags = (ushort)((!LoggerMode && FrameDone ? 1 : 0) | (_Overflow ? 2 : 0));
            return new[] { flags, (ushort)_FrameBase, (ushort)(_FrameBase >> 16), (ushort)pointer, (ushort)(pointer >> 16) };
        }

        private ushort Memory(uint address)
        {
            int n = _Active.Length;
            if (n == 0)
                return 0;
            if (LoggerMode)
            {
                long written = LoggerWritten();
                long word = written - 1 - Mod(written - 1 - address, RingWords);
                if (word < 0)
                    return 0;
                return Code(_Active[word % n], word / n);
            }
            long k = Mod((long)address - _FrameBase, RingWords);
            return Code(_Active[k % n], _FrameFirst + k / n);
        }

        /// <summary>
        /// The code of the channel at the point, as the board's settings make it.
        /// </summary>
        public ushort Code(int ch, long point)
        {
            if (Kind == AmKind.B362 && ch == 2)
                return (ushort)(point * 3);
            if (Kind == AmKind.B362 && ch == 3)
                return (ushort)(point / 25 % 2 == 1 ? 0x8000 : 0);
            if (B380Like)
            {
                switch (_ChannelModes >> (2 * ch) & 3)
                {
                    case 1: return 100;              // period: 100000 / 100 = 1 kHz
                    case 2: return 25 | 75 << 8;     // duty cycle 25 %
                    case 3: return (ushort)Math.Min(65535, Math.Round(Math.Abs(Signal.Value(ch, point)) / Calibration[ch, Range(ch)].Gain));
                }
            }
            return Calibration[ch, Range(ch)].Code(Signal.Value(ch, point));
        }

        #endregion
    }
}
