using System;
using ValreNor;

namespace MeterFramework
{
    namespace SellaLio
    {
        // Register map of the AM family (ADC boards B360/B361/B362/B363/B380/B384, multimeter B382/B385,
        // thermometer B390/B391), spoken by RegistersProtocolW32R16: writes are 32-bit words, reads 16-bit words,
        // and the write and read registers are numbered apart (W14 and R14 are different registers).
        //   W0  action: 1 reset, 2 init memory (DDR), 4 start, 8 stop
        //   W1  configuration, set/clear pairs: 1/2 logger mode on/off, 4/8 analog power on/off
        //   W2  channel states: bit n enables channel n+1
        //   W3  segment: points per channel in an oscilloscope frame
        //   W4  pre-history in points (signed: negative is a delay after the trigger)
        //   W5  sampling period: 10 ns ticks (ADC, multimeter), 1 ms ticks (thermometer)
        //   W6  synchronisation: level bits 0-15, source bits 16-17, bit 18 falling edge, filter bits 19-23,
        //       bit 24 normal (waiting) mode, bit 25 hub
        //   W7  memory read pointer: word address the next R1 read starts from
        //   W8  memory released by the host: word address read up to (ADC, multimeter); words to drop (thermometer)
        //   W9  EEPROM address: byte address of the block R9 reads
        //   W10 analog channel setting (B360, B362): gain 0 bits 0-7, gain 1 bits 8-15, offset bits 16-23,
        //       channel bits 24-25
        //   W11 frequency levels (B380): low level bits 0-15, high level bits 16-31
        //   W12 lock
        //   W13 input configuration: B380 high range (20 V) bit n for channel n+1; B382 current range codes
        //       (EnumB382ChRange) of I1 bits 0-7 and I2 bits 8-15; B390 sensor of one channel: bit 0 PT100,
        //       channel bits 8-9
        //   W14 RS-485 command
        //   W15 channel modes (B380): EnumB380ChannelMode of channel n in bits 2n..2n+1
        //   R1  memory data from the read pointer on (ADC, multimeter: a ring of words); thermometer: the data block
        //       (4 reference words, the word count, then the samples)
        //   R4  status (R4RegisterBase)
        //   R6  tick on start and lock
        //   R9  EEPROM block at the W9 address, low byte first
        //   R14 FPGA version, type ID (the PID), serial
        /// <summary>
        /// The action register controls the data streaming (it starts and stops the data streaming)
        /// and triggers the device operation modes (clears the accumulated data, calibrates the device, etc.) - W0
        /// </summary>
        public class W0Register : MeterFramework.Core.ControlProtocols.Register<UInt32>
        {
            /// <summary>
            /// Register address 0x0000, one 32-bit word. Convert.ToUInt32 throws OverflowException
            /// for a negative enum value.
            /// </summary>
            public W0Register(Enum action) : base(0x0000, 1)
            {
                Data[0] = Convert.ToUInt32(action);
            }

            public UInt32 Action
            {
                get => Data[0];
                set => Data[0] = value;
            }
        }

        /// <summary>
        /// The unlock register controls the access to the protected registers - W12
        /// </summary>
        public class W12Register : MeterFramework.Core.ControlProtocols.Register<UInt32>
        {
            public W12Register(UInt32 lockData) : base(0x000C, 1)
            {
                LockData = lockData;
            }

            /// <summary>
            /// Defaults the lock data to 0.
            /// </summary>
            public W12Register() : this(0)
            {
            }

            public UInt32 LockData
            {
                get => Data[0];
                set => Data[0] = value;
            }
        }

        /// <summary>
        /// The RS-485 command register includes the command code, the data, and the reply code - W14
        /// </summary>
        public class W14Register : MeterFramework.Core.ControlProtocols.Register<UInt32>
        {
            /// <summary>
            /// Layout of the single word: bits 0–7 hold the command code, bits 8–23 the data, and
            /// bits 24–31 the reply code. For example, code 0x12, data 0x3456 and reply 0x78 pack
            /// to 0x78345612.
            /// </summary>
            public W14Register(Byte cmdCode, UInt16 cmdData, Byte replyCode) : base(0x000E, 1)
            {
                CMDCode = cmdCode;
                CMDData = cmdData;
                ReplyCode = replyCode;
            }

            /// <summary>
            /// Clears all three fields in a single write.
            /// </summary>
            public W14Register() : base(0x000E, 1)
            {
                Data[0] = 0;
            }

            public Byte CMDCode
            {
                get => (Byte)MathLib.GetBits(Data[0], 0, 8);
                set => MathLib.SetBits(ref Data[0], 0, 8, value);
            }

            public UInt16 CMDData
            {
                get => (UInt16) MathLib.GetBits(Data[0], 8, 16);
                set => MathLib.SetBits(ref Data[0], 8, 16, value);
            }

            public Byte ReplyCode
            {
                get => (Byte)MathLib.GetBits(Data[0], 24, 8);
                set => MathLib.SetBits(ref Data[0], 24, 8, value);
            }
        }

        /// <summary>
        ///  The R6 register provides the LOCK data, and indicates the global system tick number on the device start - R6
        /// </summary>
        public class R6Register : MeterFramework.Core.ControlProtocols.Register<UInt16>
        {
            /// <summary>
            /// Five 16-bit words starting at 0x0006: words 0–2 hold the tick count and words 3–4
            /// hold the lock data.
            /// </summary>
            public R6Register() : base(0x0006, 5)
            {
            }

            /// <summary>
            /// Word 4 is the high half. Data[4]=0x1234 and Data[3]=0x5678 give 0x12345678.
            /// </summary>
            public UInt32 LockData => (UInt32) (Data[4] << 16) + Data[3];

            /// <summary>
            /// A 48-bit value with word 0 as the lowest part. Words 0x0001, 0x0000, 0x0002 give
            /// 0x0002_0000_0001.
            /// </summary>
            public UInt64 TickOnStart => ((UInt64)Data[2] << 32) + ((UInt64)Data[1] << 16) + Data[0];
        }

        /// <summary>
        /// The register contains information about the
        /// FPGA version and case type identifier.
        /// This information can be used to determine which commands and data fields are avaliable on this device - R14
        /// </summary>
        public class R14Register : MeterFramework.Core.ControlProtocols.Register<UInt16>
        {
            /// <summary>
            /// Three 16-bit words starting at 0x000E, in the order FPGA version, type ID, serial.
            /// </summary>
            public R14Register():base(0x000E, 3)
            {

            }

            public UInt16 FPGAVersion => Data[0];

            public UInt16 TypeID => Data[1];

            public UInt16 Serial => Data[2];
        }

        /// <summary>
        /// Actions of the W0 register.
        /// </summary>
        public enum EnumAMAction : uint
        {
            Reset = 0x0001,
            InitDDR = 0x0002,
            Start = 0x0004,
            Stop = 0x0008,
        }

        /// <summary>
        /// Configuration register - W1. Each setting has a set and a clear bit, so a write changes only what it names.
        /// </summary>
        public class W1Register : MeterFramework.Core.ControlProtocols.Register<UInt32>
        {
            public enum EnumConfig : uint
            {
                LoggerOn = 0x0001,
                LoggerOff = 0x0002,
                PowerOn = 0x0004,
                PowerOff = 0x0008,
            }

            public W1Register(EnumConfig config) : base(0x0001, 1)
            {
                Data[0] = (UInt32)config;
            }
        }

        /// <summary>
        /// One 32-bit word written to a register of the map above (W2-W11, W13, W15).
        /// </summary>
        public class WValueRegister : MeterFramework.Core.ControlProtocols.Register<UInt32>
        {
            public const byte ChStates = 0x02;
            public const byte Segment = 0x03;
            public const byte PreHistory = 0x04;
            public const byte SamplingPeriod = 0x05;
            public const byte Synch = 0x06;
            public const byte ReadPointer = 0x07;
            public const byte ReleasePointer = 0x08;
            public const byte EEPROMAddress = 0x09;
            public const byte ChannelSetting = 0x0A;
            public const byte FreqLevels = 0x0B;
            public const byte InputConfig = 0x0D;
            public const byte ChannelModes = 0x0F;

            public WValueRegister(byte number, UInt32 value) : base(number, 1)
            {
                Data[0] = value;
            }

            /// <summary>
            /// The W6 word. For example, level 0x8000 from channel 2 on a falling edge in normal mode gives
            /// 0x01058000.
            /// </summary>
            public static UInt32 SynchWord(bool normal, bool positiveEdge, bool hub, uint source, int filter, ushort level)
            {
                UInt32 value = level;
                MathLib.SetBits(ref value, 16, 2, source);
                MathLib.SetBits(ref value, 18, 1, positiveEdge ? 0u : 1u);
                MathLib.SetBits(ref value, 19, 5, (uint)filter);
                MathLib.SetBits(ref value, 24, 1, normal ? 1u : 0u);
                MathLib.SetBits(ref value, 25, 1, hub ? 1u : 0u);
                return value;
            }
        }

        /// <summary>
        /// Status - R4: word 0 flags (bit 0 the frame is in memory, bit 1 the logger ring overflowed), words 1-2
        /// the word address of the frame's first point, words 3-4 the logger write pointer (ADC boards: 256-word
        /// blocks written; multimeter: word address), low word first.
        /// </summary>
        public class R4RegisterBase : MeterFramework.Core.ControlProtocols.Register<UInt16>
        {
            public R4RegisterBase() : base(0x0004, 5)
            {
            }

            public bool MemIsEnd => MathLib.CheckBit(Data[0], 0);

            public bool LoggerIsOverflow => MathLib.CheckBit(Data[0], 1);

            public UInt32 PreReg => ((UInt32)Data[2] << 16) + Data[1];

            public UInt32 WritePtr => ((UInt32)Data[4] << 16) + Data[3];
        }

        /// <summary>
        /// Data - R1: words from the memory read pointer on, or the thermometer's data block.
        /// </summary>
        public class R1Register : MeterFramework.Core.ControlProtocols.Register<UInt16>
        {
            /// <summary>
            /// Reads straight into the caller's array.
            /// </summary>
            public R1Register(UInt16[] buffer) : base(0x0001, buffer)
            {
            }
        }

        /// <summary>
        /// EEPROM block - R9, two bytes a word, low byte first.
        /// </summary>
        public class R9Register : MeterFramework.Core.ControlProtocols.Register<UInt16>
        {
            public R9Register(int words) : base(0x0009, words)
            {
            }
        }
    }
}
