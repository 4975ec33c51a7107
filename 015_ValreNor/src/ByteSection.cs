/*
 * Frames a typed value as an 8-byte header, holding a UInt32 size and a UInt32 ID, followed by
 * Data. Typed constructors size the array, write the header and copy the value into Data; the
 * matching DataTo methods read Data back as that type. Constructors taking an existing buffer or
 * array only wrap it and read the header already there.
 */
using System;
using System.Linq;
using System.Text;

namespace ValreNor
    {
    public class ByteSection: ByteBuffer
        {
        public const int MaxDataLength = 2000000000;
        public const int HeaderLength  = 8;

        public ByteSection(int datalength, UInt32 id)
            : base(new byte[datalength + HeaderLength])
            {
            if (this.Length > MaxDataLength)
                throw new ArgumentOutOfRangeException("datalength");

            this.Data = new ByteBuffer(this, HeaderLength);

            // Size records the total length including the header, so a UInt32 section gets Size 12
            // and a 3-byte string gets 11.
            Size = Length;
            this.ID = id;
            }


        /// <summary>
        /// Shares the array of buf, so Size and ID come from whatever header bytes already sit at
        /// offset.
        /// </summary>
        public ByteSection(ByteBuffer buf, int offset, int totalLength)
            : base(buf, offset, totalLength)
            {
            this.Data = new ByteBuffer(this, HeaderLength);
            }



        #region ByteSection(string id, string value)
        public ByteSection(string value, UInt32 id)
            : this(Encoding.UTF8.GetByteCount(value), id)
            {
            // The UTF-8 byte count sized Data, so the encoded string fills it exactly.
            Encoding.UTF8.GetBytes(value, 0, value.Length, this.Data.Bytes, this.Data.Offset);
            }

        public ByteSection(UInt32 value, UInt32 id)
            : this(4, id)
            {
            Data.FromUInt32(0, value);
            }

        public ByteSection(byte[] bytes)
            : base(bytes)
            {
            Data = new ByteBuffer(this, HeaderLength);
            }

        public string DataToString()
            {
            return Encoding.UTF8.GetString(Data.Bytes, Data.Offset, Data.Length);
            }

        public uint DataToUint()
            {
            return Data.ToUInt32(0);
            }
        #endregion ByteSection(string id, string value)

        #region ByteSection(string id, double value)
        public ByteSection(double value, UInt32 id)
            : this(8, id)
            {
            Data.FromDouble(0, value);
            }

        public double DataToDouble()
            {
            return Data.ToDouble(0);
            }
        #endregion ByteSection(string id, double value)

        #region Public Properties

        /// <summary>
        /// Read from the header bytes, not from Length, so it can differ from Length for wrapped
        /// buffers.
        /// </summary>
        public int Size
            {
            get { return (int)this.ToUInt32(0); }
            set { this.FromUInt32(0, (uint)value); }
            }

        public UInt32 ID
            {
            get { return this.ToUInt32(4); }
            set { this.FromUInt32(4, value); }
            }

        public ByteBuffer Data 
            { get; private set; }

        #endregion Public Properties

        #region <float[]> ByteSection(string id, float[] data)
        public ByteSection(float[] data, UInt32 id)
            : this(data.Length * 4, id)
            {
            // Copies raw bytes, four per float, in machine byte order.
            Buffer.BlockCopy(data, 0, Data.Bytes, Data.Offset, Data.Length);
            }


        public float[] DataToFloatArray()
            {
            // Trailing bytes beyond a multiple of four are ignored: a 10-byte Data yields 2
            // floats.
            var n = Data.Length / 4;
            float[] data = new float[n];
            // Returns an empty array when Data is shorter than four bytes.
            if (n < 1)
                return data;

            Buffer.BlockCopy(Data.Bytes, Data.Offset, data, 0, n * 4);
            return data;
            }
        #endregion <float[]> ByteSection(string id, float[] data)

        #region <int[]> ByteSection(string id, x[] data)
        public ByteSection(int[] data, UInt32 id)
            : this(data.Length * 4, id)
            {
            Buffer.BlockCopy(data, 0, Data.Bytes, Data.Offset, Data.Length);
            }

        public int[] DataToIntArray()
            {
            int n = Data.Length / 4;
            int[] data = new int[n];
            if (n < 1)
                return data;

            Buffer.BlockCopy(Data.Bytes, Data.Offset, data, 0, n * 4);
            return data;
            }
        #endregion <int[]> ByteSection(string id, x[] data)

        #region <byte[]> ByteSection(string id, byte[] data)
        public ByteSection(byte[] data, UInt32 id)
            :this (data.Length, id)
            {
            // Copies all of data to the start of Data, which is exactly data.Length bytes long.
            this.Data.CopyFrom(data, 0, data.Length);
            }

        public byte[] DataToByteArray()
            {
            // Returns a copy, so changes to the result don't reach the section.
            byte[] data = Data.ToArray();
            return data;
            }
        #endregion <byte[]> ByteSection(string id, byte[] data)
        }
    }
