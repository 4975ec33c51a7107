/*
 * Builds and checks a framed packet: a 10-byte header of magic byte, version byte, total length
 * and CRC32, followed by Data. Serialize fills the header in place, so Data must be written first;
 * Deserialize validates a buffer and then wraps it as a packet that shares the caller's array.
 */
using System;
using ValreNor.IO;

namespace ValreNor
    {
    public class BytePacket : ByteBuffer
        {
        public const int MaxDataLength = 2000000000;
        #region Consts for registered packets

        const byte   MagicByte        = 0xBE;
        const byte   Ver1Byte         = 0x11;

        /// <summary>
        /// Header layout: byte 0 magic, byte 1 version, bytes 2-5 total length as UInt32, bytes 6-9
        /// CRC32.
        /// </summary>
        const int    HeaderLengthV1   = 10;
        #endregion Consts for next packet

        /// <summary>
        /// The array covers header plus data, so datalength 4 gives a 14-byte packet whose Data
        /// starts at index 10.
        /// </summary>
        public BytePacket(int datalength)
            : base(new byte[datalength + HeaderLengthV1])
            {
            if (datalength > MaxDataLength)
                throw new ArgumentOutOfRangeException("datalength");

            this.Data = new ByteBuffer(this, HeaderLengthV1);
            }

        BytePacket(ByteBuffer data, int totallength)
            : base(data, 0, totallength)
            {
            this.Data = new ByteBuffer(this, HeaderLengthV1);
            }

        #region Public Properties
        public ByteBuffer Data
            {
            get;
            private set;
            }
        #endregion Public Properties


        #region Serialize methods
        void InitMagicBytes()
            {
            this[0] = MagicByte;
            this[1] = Ver1Byte;
            // The length field holds the whole packet size including the header, and the CRC field
            // is zeroed before computing so the checksum never covers its own previous value.
            FromUInt32(2, (UInt32)this.Length);
            this.FromUInt32(6, 0);
            UInt32 crc = CRC32.Standard.Compute(this);
            FromUInt32(6, crc);
            }

        public BytePacket Serialize()
            {
            InitMagicBytes();
            return this;
            }
        #endregion Serialize methods

        #region Deserialize methods
        public static BytePacket Deserialize(ByteBuffer data, out EnumParseResult result)
            {
            int length;
            result = CheckPacket(data, out length);
            if (result != EnumParseResult.OK)
                return null;

            return new BytePacket(data, length);
            }

        static EnumParseResult CheckPacket(ByteBuffer data, out int length)
            {
            if (data == null)
                throw new ArgumentNullException("data");

            length = 0;
            if (data.Length < 2)
                return EnumParseResult.ErrorLength;
            if (data[0] != MagicByte)
                return EnumParseResult.ErrorMagicByte;
            if (data[1] == Ver1Byte)
                return CheckPacketV1(data, out length);

            return EnumParseResult.ErrorVersion;

            } // CheckPacket


        static EnumParseResult CheckPacketV1(ByteBuffer data, out int length)
            {
            length = 0;
            if (data.Length < HeaderLengthV1)
                return EnumParseResult.ErrorLength;
            if (data[1] != Ver1Byte)
                return EnumParseResult.ErrorVersion;

            // The recorded total length; data may be longer, and only this many bytes are
            // checksummed and wrapped.
            length = (int)data.ToUInt32(2);
            if (data.Length < length)
                return EnumParseResult.ErrorLength;

            uint crcSsrc = data.ToUInt32(6);
            // The CRC is recomputed with its field zeroed, as at serialization, then the stored
            // value is written back so the caller's bytes end unchanged.
            data.FromUInt32(6, 0);
            uint crc = CRC32.Standard.Compute(new ByteBuffer(data, 0, length));
            data.FromUInt32(6, crcSsrc);

            if (crc != crcSsrc)
                return EnumParseResult.ErrorCrc;

            return EnumParseResult.OK;
            }

        #endregion Deserialize methods
        }
    } // end of namespace
