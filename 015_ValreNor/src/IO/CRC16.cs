using System;

namespace ValreNor.IO
{
    /// <summary>
    /// CRC-16 over bytes: reflected polynomial 0xA001 (x^16 + x^15 + x^2 + 1), initial value 0xFFFF.
    /// </summary>
    public class CRC16
    {
        public static readonly CRC16 Standard = new CRC16(0xA001, 0xFFFF);

        private readonly ushort[] _table = new ushort[256];
        private readonly ushort _init;

        public CRC16(ushort reflectedPolynomial, ushort init)
        {
            _init = init;
            for (int i = 0; i < _table.Length; i++)
            {
                ushort crc = (ushort)i;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ reflectedPolynomial) : (ushort)(crc >> 1);
                _table[i] = crc;
            }
        }

        /// <summary>
        /// CRC of the bytes from start to the end of data.
        /// </summary>
        public ushort Compute(byte[] data, int start)
        {
            return Compute(data, start, data.Length - start);
        }

        public ushort Compute(byte[] data, int start, int length)
        {
            ushort crc = _init;
            for (int i = start; i < start + length; i++)
                crc = (ushort)((crc >> 8) ^ _table[(crc ^ data[i]) & 0xFF]);
            return crc;
        }
    }
}
