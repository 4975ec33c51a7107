// Stand-in for the SellaLio B386 two-channel ADC (hardware): its 32-bit registers (R15 identity, W0 control, W1
// configuration, W2 memory pointer, W3 rate divider, W4 segment, W5 pre-history, W7 ADC, W8 trigger, W9 flash, R0/R1
// memory banks, R6 status, R7 first sample, R8 flash data, R9 logger), the calibration floats in flash, and the test
// signal as oscilloscope frames or logger batches in its two 2^24-word memory banks. Each memory word holds channel 1
// (low 16 bits) and channel 2 (high 16 bits); volts = gain * code - offset.

using System;
using System.Diagnostics;

namespace DeviceStandIns
{
    /// <summary>
    /// Simulates the board's register interface on a stopwatch clock. Write and Read each take
    /// _Lock before they touch the shared state that the private helpers then use. Memory is never
    /// stored: a bank address is turned into a sample index, and Word builds that sample from
    /// Signal through Code, which applies Offset and Gain, rounds, and clamps to 0..65535. Writing
    /// the start bit either begins a logger run or arms a frame. An armed frame opens at the
    /// crossing FindTrigger returns, minus the pre-history, spans Segment points, and counts as
    /// done once the clock passes its end. In logger mode each status read closes a batch and
    /// records its first sample for the bank whose turn it is, and bank reads follow that record.
    /// Flash reads return the calibration floats only after the address 0x7FFE0 and the load
    /// command have been written.
    /// </summary>
    public class B386Device : IRegisterDevice
    {
        public const uint TypeId = 902;
        private const long BankWords = 1 << 24;
        private const double Tick = 10e-9;

        private readonly object _Lock = new object();
        private readonly Stopwatch _Clock = Stopwatch.StartNew();

        public B386Device(uint serial = 386001)
        {
            Serial = serial;
            Signal = new TestSignal(new[] { 0.5, -1.0 }, new[] { 3.0, 2.0 });
            Gain = new[] { 20f / 65536, 20f / 65536 * 1.01f };
            Offset = new[] { 10f, 10.1f };
        }

        public uint Serial { get; }
        public TestSignal Signal { get; }
        public float[] Gain { get; }
        public float[] Offset { get; }

        public bool LoggerEnabled { get; private set; }
        public uint RateDivider { get; private set; } = 1000;
        public uint Segment { get; private set; } = 1001;
        public uint Trigger { get; private set; }

        private uint _Config;
        private bool _SyncNormal;
        private uint _PreHistory;
        private readonly uint[] _Pointer = new uint[2];
        private uint _FlashAddress;
        private bool _FlashLoaded;

        public int WordSize => 4;

        private double Now => _Clock.Elapsed.TotalSeconds;
        private double Period => Math.Max(RateDivider, 1) * Tick;

        public ushort Code(int ch, long point)
        {
            double value = Signal.Value(ch, point);
            return (ushort)Math.Max(0, Math.Min(65535, Math.Round((value + Offset[ch]) / Gain[ch])));
        }

        private uint Word(long point) => Code(0, point) | (uint)Code(1, point) << 16;

        public void Write(int register, uint value)
        {
            lock (_Lock)
            {
                switch (register)
                {
                    case 0:
                        if ((value & 1) != 0) Reset();
                        if ((value & 4) != 0) Start();
                        if ((value & 8) != 0) _LoggerRunning = false;
                        break;
                    case 1:
                        _Config = value;
                        if ((value & 0x40) != 0) _SyncNormal = true;
                        if ((value & 0x80) != 0) _SyncNormal = false;
                        if ((value & 0x100) != 0) LoggerEnabled = true;
                        if ((value & 0x200) != 0) LoggerEnabled = false;
                        break;
                    case 2:
                        _Pointer[(value & 0x80000000) != 0 ? 1 : 0] = value & 0xFFFFFF;
                        break;
                    case 3: RateDivider = value; break;
                    case 4: Segment = value > 16 ? value - 16 : 1; break;
                    case 5: _PreHistory = value; break;
                    case 8: Trigger = value; break;
                    case 9:
                        if ((value & 0x10) != 0)
                            _FlashAddress = value >> 8;
                        else if (value == 1)
                            _FlashLoaded = true;
                        break;
                }
            }
        }

        public byte[] Read(int register, int count)
        {
            var words = new uint[count];
            lock (_Lock)
            {
                switch (register)
                {
                    case 0:
                    case 1:
                        for (int i = 0; i < count; i++)
                            words[i] = Memory(register, _Pointer[register] + (uint)i);
                        _Pointer[register] = (uint)((_Pointer[register] + count) % BankWords);
                        break;
                    case 6:
                        if (count > 0)
                            words[0] = FrameDone ? 2u : 0u;
                        break;
                    case 7:
                        if (count > 0)
                            words[0] = (uint)(_FrameStart % (2 * BankWords));
                        break;
                    case 8:
                        byte[] flash = Flash();
                        for (int i = 0; i < count && 2 * i + 1 < flash.Length; i++)
                            words[i] = (uint)(flash[2 * i] | flash[2 * i + 1] << 8);
                        break;
                    case 9:
                        if (count > 0)
                            words[0] = LoggerStatus();
                        break;
                    case 15:
                        uint[] id = { 0x0201, TypeId, Serial };
                        Array.Copy(id, words, Math.Min(3, count));
                        break;
                }
            }
            var bytes = new byte[count * 4];
            Buffer.BlockCopy(words, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Flash at 0x7FFE0: gain 1, offset 1, gain 2, offset 2 as floats, then 0xFF.
        /// </summary>
        private byte[] Flash()
        {
            var flash = new byte[32];
            for (int i = 16; i < 32; i++)
                flash[i] = 0xFF;
            if (_FlashLoaded && _FlashAddress == 0x80000 - 0x20)
            {
                BitConverter.GetBytes(Gain[0]).CopyTo(flash, 0);
                BitConverter.GetBytes(Offset[0]).CopyTo(flash, 4);
                BitConverter.GetBytes(Gain[1]).CopyTo(flash, 8);
                BitConverter.GetBytes(Offset[1]).CopyTo(flash, 12);
            }
            return flash;
        }

        #region Acquisition

        private int _FrameNumber;
        private bool _FrameArmed;
        private long _FrameFirst;
        private long _FrameEnd;
        private long _FrameStart;
        private bool _LoggerRunning;
        private double _LoggerStart;
        private long _LoggerTaken;
        private int _Batch;
        private readonly long[] _BatchFirst = new long[2];
        private bool _LoggerOverflow;

        private void Reset()
        {
            _FrameArmed = false;
            _LoggerRunning = false;
        }

        private void Start()
        {
            if (LoggerEnabled)
            {
                _LoggerRunning = true;
                _LoggerStart = Now;
                _LoggerTaken = 0;
                _Batch = 0;
                _LoggerOverflow = false;
                return;
            }
            long from = (long)Math.Floor(Now / Period) + _PreHistory;
            long trigger = FindTrigger(from);
            _FrameArmed = trigger >= 0;
            _FrameFirst = trigger - _PreHistory;
            _FrameEnd = _FrameFirst + Segment;
            // Frames start 3 words past an 8-word boundary, and every other one in the second bank.
            _FrameStart = (++_FrameNumber % 2) * BankWords + _FrameNumber * 8000L % (BankWords / 2) + 3;
        }

        private long FindTrigger(long from)
        {
            uint source = Trigger >> 16 & 3;
            if (!_SyncNormal || source > 1)
                return from;
            ushort level = (ushort)Trigger;
            bool falling = (Trigger >> 18 & 1) != 0;
            for (long p = from; p < from + 10 * TestSignal.Period; p++)
            {
                ushort before = Code((int)source, p - 1), now = Code((int)source, p);
                if (falling ? before > level && now <= level : before < level && now >= level)
                    return p;
            }
            return -1;
        }

        private bool FrameDone => _FrameArmed && Math.Floor(Now / Period) >= _FrameEnd;

        /// <summary>
        /// Reading the logger status closes the batch of samples taken since the last one into the next bank,
        /// MEM12 and MEM34 by turns.
        /// </summary>
        private uint LoggerStatus()
        {
            if (!_LoggerRunning)
                return 0;
            long taken = (long)Math.Floor((Now - _LoggerStart) / Period);
            long count = taken - _LoggerTaken;
            if (count >= BankWords)
            {
                _LoggerOverflow = true;
                count = BankWords - 1;
            }
            if (count > 0)
            {
                _BatchFirst[_Batch % 2] = _LoggerTaken;
                _Batch++;
                _LoggerTaken += count;
            }
            return (uint)count | 1u << 30 | (_LoggerOverflow ? 1u << 31 : 0);
        }

        private uint Memory(int bank, uint address)
        {
            if (LoggerEnabled)
                return Word(_BatchFirst[bank] + address);
            long linear = bank * BankWords + address;
            long k = (linear - _FrameStart) % (2 * BankWords);
            if (k < 0)
                k += 2 * BankWords;
            return Word(_FrameFirst + k);
        }

        #endregion
    }
}
