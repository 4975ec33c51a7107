/*
 * Represents a window of Length bytes starting at Offset inside a byte array, with indexing,
 * copying, conversions and enumeration all relative to that offset. Nested windows add their
 * parent's Offset, so several buffers can view and write the same array; only ToArray and
 * DeepClone produce separate arrays. The numeric conversions use BitConverter, so byte order
 * follows the machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValreNor
    {
    public class ByteBuffer: IEnumerable<byte>
        {
        #region Construction
        public ByteBuffer(byte[] bytes, int offset, int length)
            {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            // Only the end of the window is checked against the array; a 10-byte array allows
            // offset 4 with length 6 but rejects length 7.
            if (offset + length > bytes.Length) // length can be bigger than needed
                throw new ArgumentException();

            this.Bytes  = bytes;
            this.Offset = offset;
            this.Length = length;
            }

        public ByteBuffer(byte[] bytes)
            : this(bytes, 0, bytes.Length)
            {
            }

        public ByteBuffer(byte[] bytes, int offset)
            : this(bytes, offset, bytes.Length - offset)
            {
            }

        /// <summary>
        /// offset is relative to buf, so for buf at Offset 10, offset 4 maps to index 14 of the
        /// same array.
        /// </summary>
        public ByteBuffer(ByteBuffer buf, int offset, int length)
            : this(buf.Bytes, buf.Offset + offset, length)
            {
            }

        public ByteBuffer(ByteBuffer buf, int offset)
            : this(buf.Bytes, buf.Offset + offset, buf.Length - offset)
            {
            }

        #endregion Construction

        #region Public Properties

        public byte[] Bytes
            { get; private set; }

        public int Offset
            { get; private set; }

        public int Length
            { get; private set; }

        /// <summary>
        /// True only when the window covers the entire underlying array, starting at index 0.
        /// </summary>
        public bool IsWhole
        {
            get { return Offset == 0  && Bytes.Length == Length; }
        }

        public byte[] ToArray()
            {
            byte[] res = new byte[Length];
            Array.Copy(Bytes, Offset, res, 0, Length);
            return res;
            }
        #endregion Public Properties

        #region Copy methods
        public void CopyFrom(byte[] src, int start, int length)
            {
            this.CopyFrom(src, start, 0, length);
            }

        public void CopyFrom(byte[] src, int startSrc, int startDest, int length)
            {
            // Only the destination range is checked here; a source range past the end of src is
            // left for Array.Copy to reject.
            if (startDest + length > this.Length)
                throw new ArgumentOutOfRangeException();
            Array.Copy(src, startSrc, this.Bytes, this.Offset + startDest, length);
            }

        /// <summary>
        /// Buffer.BlockCopy counts startSrc and length in bytes, not elements, so for an int[]
        /// source element 2 starts at byte 8.
        /// </summary>
        public void CopyFrom(Array src, int startSrc, int startDest, int length)
            {
            if (startDest + length > this.Length)
                throw new ArgumentOutOfRangeException();
            Buffer.BlockCopy(src, startSrc, this.Bytes, this.Offset + startDest, length);
            }

        public static void Copy(ByteBuffer src, ByteBuffer dest)
            {
            // Requires equal lengths, copying the whole window of src onto the whole window of
            // dest.
            if (src.Length != dest.Length)
                throw new ArgumentException();

            Array.Copy(src.Bytes, src.Offset, dest.Bytes, dest.Offset, src.Length);
            }

        public static void Copy(ByteBuffer src, int startSrc, ByteBuffer dest, int startDest)
            {
            Array.Copy(src.Bytes, src.Offset + startSrc, dest.Bytes, dest.Offset + startDest, src.Length);
            }
        #endregion Copy methods

        #region Indexer

        /// <summary>
        /// idx is relative to Offset and not checked against Length; only the array bounds are
        /// enforced.
        /// </summary>
        public byte this[int idx] { get { return Bytes[Offset + idx]; } set { Bytes[Offset + idx] = value; } }
        #endregion Indexer

        #region Clone

        // We attempt here to create a independently existing copy of a given packet
        public ByteBuffer DeepClone()
            {
            // The copy gets its own array of exactly Length bytes at Offset 0, so later writes to
            // either buffer don't affect the other.
            ByteBuffer pkt = new ByteBuffer(new byte[Length]);
            Array.Copy(this.Bytes, this.Offset, pkt.Bytes, pkt.Offset, this.Length);
            return pkt;
            }
        #endregion Clone


        #region Convert methods
        public UInt16 ToUInt16(int start)
            {
            return BitConverter.ToUInt16(Bytes, Offset + start);
            }

        /// <summary>
        /// Writes the two bytes BitConverter produces at start, relative to Offset; FromUInt32,
        /// FromSingle and FromDouble below work the same way with four, four and eight bytes.
        /// </summary>
        public void FromUInt16(int start, UInt16 value)
            {
            BitConverter.GetBytes(value).CopyTo(Bytes, Offset + start);
            }

        public UInt32 ToUInt32(int start)
            {
            return BitConverter.ToUInt32(Bytes, Offset + start);
            }

        public void FromUInt32(int start, UInt32 value)
            {
            BitConverter.GetBytes(value).CopyTo(Bytes, Offset + start);
            }

        public Single ToSingle(int start)
            {
            return BitConverter.ToSingle(Bytes, Offset + start);
            }

        public void FromSingle(int start, float value)
            {
            BitConverter.GetBytes(value).CopyTo(Bytes, Offset + start);
            }


        public Double ToDouble(int start)
            {
            return BitConverter.ToDouble(Bytes, Offset + start);
            }

        public void FromDouble(int start, double value)
            {
            BitConverter.GetBytes(value).CopyTo(Bytes, Offset + start);
            }


        #endregion Convert methods



        #region IEnumerable<byte> Members

        /// <summary>
        /// Yields bytes lazily, so a write to the array during enumeration shows up in later items.
        /// </summary>
        public IEnumerator<byte> GetEnumerator()
            {
            for (int i = 0; i < Length; i++)
                {
                yield return Bytes[Offset + i];
                }
            }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
            {
            return GetEnumerator();
            }

        #endregion
        }
    }
