/*
 * Holds per-channel, per-gain offset and gain corrections in one flat array and converts them to
 * and from a versioned binary image. The constructors or ParseV1 set the counts and reset every
 * entry through Init, after which Get and Set address entries by channel and gain index.
 * SerializeV1 writes a 6-byte header of ID, version, length and CRC followed by the counts and
 * entries, and ParseV1 checks those header fields in order before loading.
 */
using System;
using System.IO;
using ValreNor;
using ValreNor.IO;

namespace MeterFramework.SellaLio
{
    public class CalibrationCollection
    {
        #region Constants, Variables, Properties

        /// <summary>
        /// Gain-major layout: the entry for (channel, gain) sits at ChannelCount * gain + channel.
        /// </summary>
        private Calibration[] _Calibrations;

        private const byte ID = 0xbe;

        /// <summary>
        /// Offset of the payload after the 6-byte header; the CRC covers bytes from here on.
        /// </summary>
        private const Int32 PARSE_V1_INDEX = 6;

        /// <summary>
        /// Result of ParseV1; values from All_0 to CRC name the check that stopped parsing, and
        /// Error means reading the payload threw.
        /// </summary>
        public enum EnumParseResult
        {
            OK = 0,
            All_0 = 1,
            All_FF = 2,
            ID = 3,
            Length = 4,
            Version = 5,
            CRC = 6,
            Error = 7
        }

        #endregion


        #region Constructors

        public CalibrationCollection()
        {
            ChannelCount = 1;
            GainCount = 1;
            Init();
        }

        public CalibrationCollection(Int32 channelCount, Int32 gainCount)
        {
            if (channelCount < 1 || channelCount > 256)
                throw new ArgumentOutOfRangeException(nameof(channelCount));

            if (gainCount < 1 || gainCount > 256)
                throw new ArgumentOutOfRangeException(nameof(gainCount));

            ChannelCount = channelCount;
            GainCount = gainCount;
            Init();
        }

        #endregion


        #region Interface

        public Int32 ChannelCount { get; private set; }

        public Int32 GainCount { get; private set; }

        /// <summary>
        /// Reallocates the array for the current counts, discarding earlier entries, and fills it
        /// with the identity correction gain 1, offset 0.
        /// </summary>
        private void Init()
        {
            _Calibrations = new Calibration[ChannelCount * GainCount];
            for (Int32 i = 0; i < _Calibrations.Length; i++)
            {
                _Calibrations[i].Gain = 1;
                _Calibrations[i].Offset = 0;
            }
        }

        public Calibration Get(Int32 channel, Int32 gain)
        {
            if (channel < 0 || channel >= ChannelCount)
                throw new ArgumentOutOfRangeException(nameof(channel));

            if (gain < 0 || gain >= GainCount)
                throw new ArgumentOutOfRangeException(nameof(gain));

            // Example: with 4 channels, channel 1 at gain index 2 maps to 4 * 2 + 1 = 9.
            return _Calibrations[ChannelCount * gain + channel];
        }

        public void Set(Int32 channel, Int32 gain, Calibration calibration)
        {
            if (channel < 0 || channel >= ChannelCount)
                throw new ArgumentOutOfRangeException(nameof(channel));

            if (gain < 0 || gain >= GainCount)
                throw new ArgumentOutOfRangeException(nameof(gain));

            _Calibrations[ChannelCount * gain + channel] = calibration;
        }

        public void Set(Int32 channel, Int32 gain, UInt16 offsetValue, Single gainValue)
        {
            if (channel < 0 || channel >= ChannelCount)
                throw new ArgumentOutOfRangeException(nameof(channel));

            if (gain < 0 || gain >= GainCount)
                throw new ArgumentOutOfRangeException(nameof(gain));

            Int32 i = ChannelCount * gain + channel;

            _Calibrations[i].Offset = offsetValue;
            _Calibrations[i].Gain = gainValue;
        }

        public EnumParseResult ParseV1(Byte[] data)
        {
            if (data.Length < 4)
                return EnumParseResult.Length;

            Byte all0 = 0x00;
            Byte allFF = 0xff;
            // The OR stays 0x00 only if every byte is 0x00; the AND stays 0xFF only if every byte
            // is 0xFF.
            for (Int32 i = 0; i < data.Length; i++)
            {
                all0 |= data[i];
                allFF &= data[i];
            }

            if (all0 == 0x00)
                return EnumParseResult.All_0;

            if (allFF == 0xff)
                return EnumParseResult.All_FF;

            if (data[0] != ID)
                return EnumParseResult.ID;

            const Byte VERSION = 1;
            if (data[1] != VERSION)
                return EnumParseResult.Version;

            // Length counts every byte after the first four, so it includes the CRC field and the
            // payload.
            UInt16 length = BitConverter.ToUInt16(data, 2);
            if (data.Length < length + 4) // data.Length - 2 - 2 < length, data.Length - 4 < length, length + 4 > data.Length
                return EnumParseResult.Length;

            // Covers length - 2 bytes from index 6, the payload after the CRC field; a 20-byte
            // image has length 16, so 14 bytes are checked.
            UInt16 crc = CRC16.Standard.Compute(data, PARSE_V1_INDEX, length - 2);
            if (BitConverter.ToUInt16(data, 4) != crc)
                return EnumParseResult.CRC;

            try
            {
                // The stream runs to the end of data rather than to length, so bytes beyond the
                // last entry are ignored.
                using (MemoryStream ms = new MemoryStream(data, PARSE_V1_INDEX, data.Length - PARSE_V1_INDEX))
                using (BinaryReader br = new BinaryReader(ms))
                {
                    ChannelCount = br.ReadByte();
                    GainCount = br.ReadByte();
                    // Counts come from the image, so Init resizes the array before entries are
                    // read as a UInt16 offset then a Single gain, 6 bytes each.
                    Init();

                    for (Int32 i = 0; i < _Calibrations.Length; i++)
                    {
                        _Calibrations[i].Offset = br.ReadUInt16();
                        _Calibrations[i].Gain = br.ReadSingle();
                    }
                }
            }
            catch (Exception e)
            {
                MessageLib.OutputException(e);
                return EnumParseResult.Error;
            }

            return EnumParseResult.OK;
        }

        /// <summary>
        /// Writes zero placeholders for length and CRC, then patches bytes 2-3 and 4-5 once the
        /// final size is known; 2 channels and 1 gain give 6 + 2 + 2 * 6 = 20 bytes, so length is
        /// 16.
        /// </summary>
        public Byte[] SerializeV1()
        {
            Byte[] data;

            const Byte VERSION = 1;
            UInt16 length = 0;
            UInt16 crc = 0;

            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(ID);
                bw.Write(VERSION);
                bw.Write(length);
                bw.Write(crc);
                bw.Write((Byte)ChannelCount);
                bw.Write((Byte)GainCount);

                for (Int32 i = 0; i < _Calibrations.Length; i++)
                {
                    bw.Write(_Calibrations[i].Offset);
                    bw.Write(_Calibrations[i].Gain);
                }

                bw.Flush();
                data = ms.ToArray();
            }

            length = (UInt16)(data.Length - 4);
            Byte[] arr = BitConverter.GetBytes(length);
            data[2] = arr[0];
            data[3] = arr[1];

            // The range starts at index 6, so the header bytes, including the CRC field itself,
            // are excluded.
            crc = CRC16.Standard.Compute(data, PARSE_V1_INDEX);
            arr = BitConverter.GetBytes(crc);
            data[4] = arr[0];
            data[5] = arr[1];

            return data;
        }

        #endregion
    }
}
