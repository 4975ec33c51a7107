/*
 * Builds and checks compact packets: a 6-byte header of magic byte, version, UInt16 length and
 * UInt16 CRC16, followed by Data. Serialize always writes version 2 and returns a copy of the
 * packet; Deserialize accepts version 1 or 2, copies the accepted bytes into a new array and
 * exposes the payload after the header. CheckForEpromError separately reports whether an array is
 * all 0x00 or all 0xFF bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValreNor.IO;

namespace ValreNor
    {
    public class SmallBytePacket : ByteBuffer
        {
        /// <summary>
        /// Keeps header plus data within the UInt16 length field: 0xFFFF - 6 data bytes give a
        /// total of 0xFFFF.
        /// </summary>
        public const int MaxDataLength = 0xFFFF - 6;
        #region Consts for registered packets

        const byte MagicByte = 0xBE;
        const byte Ver1Byte  = 1;
        const byte Ver2Byte = 2;
        
        
        
        
        
        /// <summary>
        /// Both versions use the same 6-byte header, so Data starts at index 6 either way.
        /// </summary>
        const int HeaderLengthV1 = 6;
        const int HeaderLengthV2 = 6;

        #endregion Consts for next packet

        public SmallBytePacket(int datalength)
            : base(new byte[datalength + HeaderLengthV2])
            {
            if(datalength > MaxDataLength)
                throw new ArgumentOutOfRangeException("datalength");
            this.Data = new ByteBuffer(this, HeaderLengthV2);
            }

        SmallBytePacket(byte[] data, int start, int totallength)
            : base(new byte[totallength])
            {
            // Copies out of the caller's array, so the packet stays valid if that array is later
            // reused.
            this.CopyFrom(data, start, this.Length);
            this.Data = new ByteBuffer(this, HeaderLengthV2);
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
            Bytes[this.Offset + 0] = MagicByte;
            this.Bytes[this.Offset + 1] = Ver2Byte;
            // Version 2 stores the total length including the header; for 4 data bytes that is 10.
            BitConverter.GetBytes((UInt16)Length).CopyTo(this.Bytes, this.Offset + 2);
            // The CRC field is zeroed before the checksum is computed, matching what CheckPacketV2
            // does when verifying.
            BitConverter.GetBytes((UInt16)0).CopyTo(this.Bytes, this.Offset + 4);
            UInt16 crc = CRC16.Standard.Compute(this.Bytes, this.Offset);
            BitConverter.GetBytes(crc).CopyTo(this.Bytes, this.Offset + 4);
            }

        public byte[] Serialize()
            {
            InitMagicBytes();
            return this.ToArray();
            }
        #endregion Serialize methods

        #region Deserialize methods
        public static SmallBytePacket Deserialize(byte[] data, int start, out EnumParseResult result)
            {
            int length;
            result = CheckPacket(data, start, out length);
            if (result != EnumParseResult.OK)
                return null;

            return new SmallBytePacket(data, start, length);
            }

		static EnumParseResult CheckPacket (byte[] data, int start, out int length)
            {
            if (data == null)
                throw new ArgumentNullException("data");
            // start must index into data; a start in range but too near the end returns
            // ErrorLength instead.
            if (start < 0  || start >=  data.Length)
                throw new ArgumentOutOfRangeException("start");

            length = 0;
            if (data.Length < start + 2)
                return EnumParseResult.ErrorLength;
            if (data[start] != MagicByte)
                return EnumParseResult.ErrorMagicByte;
            if (data[start + 1] == Ver1Byte)
                return CheckPacketV1(data, start, out length);
            if (data[start + 1] == Ver2Byte)
                return CheckPacketV2(data, start, out length);

            return EnumParseResult.ErrorVersion;

            } // CheckPacket


		static EnumParseResult CheckPacketV1 (byte[] data, int start, out int length)
            {
            length = 0;
            if (data.Length < start + 6)
                return EnumParseResult.ErrorLength;
            if (data[start + 1] != Ver1Byte)
                return EnumParseResult.ErrorVersion;

            // Version 1 stores the payload length only, so a value of 4 means 10 bytes in all, and
            // its CRC covers just the payload after the header.
            length = 6 + BitConverter.ToUInt16(data, start + 2);
            if (data.Length < start + length)
                return EnumParseResult.ErrorLength;

            if (BitConverter.ToUInt16(data, start + 4) != CRC16.Standard.Compute(data, start + 6, length - 6))
                return EnumParseResult.ErrorCrc;

            return EnumParseResult.OK;
            }

		static EnumParseResult CheckPacketV2 (byte[] data, int start, out int length)
            {
            length = 0;
            if (data.Length < start + 6)
                return EnumParseResult.ErrorLength;
            if (data[start + 1] != Ver2Byte)
                return EnumParseResult.ErrorVersion;

            length = BitConverter.ToUInt16(data, start + 2);
            if (data.Length < start + length)
                return EnumParseResult.ErrorLength;

            UInt16 crcSsrc = BitConverter.ToUInt16(data, start + 4);
            // Zeroes the stored CRC in the caller's array while checksumming the whole packet,
            // then restores it, leaving the input unchanged.
            BitConverter.GetBytes((UInt16)0).CopyTo(data, start + 4);

            UInt16 crc = CRC16.Standard.Compute(data, start, length);
            BitConverter.GetBytes(crcSsrc).CopyTo(data, start + 4);

            if (crc != crcSsrc)
                return EnumParseResult.ErrorCrc;

            return EnumParseResult.OK;
            }
        #endregion Deserialize methods

        #region Epromm specific
        /// <summary>
        /// ORs and ANDs every byte: an OR of zero means all bytes are 0x00, an AND of 0xFF means
        /// all are 0xFF, and an empty array reports All_0.
        /// </summary>
        public static EnumParseResult CheckForEpromError(byte[] data)
            {
            byte or = 0x00;
            byte and = 0xFF;

            for (int i = 0; i < data.Length; i++)
                {
                byte x = data[i];
                or |= x;
                and &= x;
                }

            if (or == 0x00)
                return EnumParseResult.All_0;
            if (and == 0xFF)
                return EnumParseResult.All_FF;
            return EnumParseResult.OK;
            }
        #endregion Epromm specific
        }


    } // end of namespace
