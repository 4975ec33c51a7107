using System;
using ValreNor;

namespace MeterFramework
{
    namespace SellaLio
    {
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
    }
}
