/*
 * Table-driven CRC-32: the constructor precomputes the remainder of each byte value under the
 * reflected polynomial, and Compute folds a ByteBuffer through that table one byte at a time.
 */
using System;

namespace ValreNor.IO
{
    /// <summary>
    /// CRC-32 over bytes: reflected polynomial 0xEDB88320, initial value and final xor 0xFFFFFFFF.
    /// </summary>
    public class CRC32
    {
        public static readonly CRC32 Standard = new CRC32(0xEDB88320);

        private readonly uint[] _table = new uint[256];

        public CRC32(uint reflectedPolynomial)
        {
            for (uint i = 0; i < _table.Length; i++)
            {
                uint crc = i;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ reflectedPolynomial : crc >> 1;
                _table[i] = crc;
            }
        }

        public uint Compute(ByteBuffer data)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < data.Length; i++)
                crc = (crc >> 8) ^ _table[(crc ^ data[i]) & 0xFF];
            return crc ^ 0xFFFFFFFF;
        }
    }
}
