/*
 * Splits a flat byte buffer into length-prefixed sections and joins them back. SmallByteSection
 * puts a 6-byte header in front of its payload: a UInt16 total size at offset 0 and a UInt32 ID at
 * offset 2. SmallByteSections walks a SmallBytePacket's data, reading each size field to find
 * where the next section starts. ByteSections does the same for ByteSection using a 32-bit length
 * at each section's start, and can pack its list into a new packet or section sized to the sum of
 * the member lengths. Parsing stops at the first zero or overrunning length, so any trailing bytes
 * are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreNor
{
    public class SmallByteSection : ByteBuffer
    {
        public const int HeaderLength = 6;
        /// <summary>
        /// Size stores the whole length including the header; for example, datalength 10 allocates
        /// 16 bytes and Size becomes 16. The range check runs after the base allocation and rejects
        /// totals above 65535.
        /// </summary>
        public SmallByteSection(int datalength, uint id)
            : base(new byte[datalength + HeaderLength])
        {
            if (Length > UInt16.MaxValue)
                throw new ArgumentOutOfRangeException("datalength");

            Data = new ByteBuffer(this, HeaderLength);
            Size = (UInt16)Length;
            ID = id;
        }
        public SmallByteSection(ByteBuffer buf, UInt16 offset, UInt16 totalLength)
            : base(buf, offset, totalLength)
        {
            Data = new ByteBuffer(this, HeaderLength);
        }
        public SmallByteSection(Byte[] bytes)
            : base(bytes)
        {
            Data = new ByteBuffer(this, HeaderLength);
        }

        public UInt16 Size
        {
            get { return ToUInt16(0); }
            set { FromUInt16(0, value); }
        }
        public UInt32 ID
        {
            get { return ToUInt32(2); }
            set { FromUInt32(2, value); }
        }
        /// <summary>
        /// Payload view that starts right after the 6-byte header.
        /// </summary>
        public ByteBuffer Data
        {
            get;
        }
    }
    public class ByteSections : List<ByteSection>
    {
        void From(ByteBuffer data)
        {
            Clear();
            int offset = 0;
            // At least 8 bytes must remain to start another section. The 32-bit length is cast to
            // Int32, so values above Int32.MaxValue turn negative and end the walk, as zero and
            // overrunning lengths do; stopping on zero also keeps the loop from spinning in place.
            while (offset + 8 <= data.Length)
            {
                Int32 sectionLength = (Int32)data.ToUInt32(offset);
                if (sectionLength <= 0 || offset + sectionLength > data.Length)
                    break;
                Add(new ByteSection(data, offset, sectionLength));
                offset += sectionLength;
            }
        }
        public void FromPacket(BytePacket packet)
        {
            From(packet.Data);
        }
        public void FromSection(ByteSection section)
        {
            From(section.Data);
        }

        private void To(ByteBuffer data)
        {
            int offset = 0;
            foreach (ByteSection section in this)
            {
                ByteBuffer.Copy(section, 0, data, offset);
                offset += section.Length;
            }
        }
        public BytePacket ToPacket()
        {
            // The limit is checked before allocation; the packet is sized to the exact sum of
            // section lengths and To fills it in list order.
            if (TotalLength > 2000000000)
                throw new Exception("TotalLength>BytePacket.MaxDataLength");
            BytePacket packet = new BytePacket(TotalLength);
            To(packet.Data);
            return packet;
        }
        public ByteSection ToSection(UInt32 sid)
        {
            if (TotalLength > 2000000000)
                throw new Exception("TotalLength>ByteSection.MaxDataLength");
            ByteSection s = new ByteSection((Int32)TotalLength, sid);
            To(s.Data);
            return s;
        }

        public Int32 TotalLength
        {
            get
            {
                return this.Sum(section => section.Length);
            }
        }
        /// <summary>
        /// Returns the first match in list order, or default when there is none; IndexOf below
        /// returns -1 in that case, and AllByID is evaluated lazily when enumerated.
        /// </summary>
        public ByteSection ByID(UInt32 id)
        {
            return this.FirstOrDefault(s => s.ID == id);
        }
        public IEnumerable<ByteSection> AllByID(UInt32 id)
        {
            return this.Where(s => s.ID == id);
        }
        public int IndexOf(UInt32 id)
        {
            return FindIndex(s1 => s1.ID == id);
        }
    }
    public class SmallByteSections : List<SmallByteSection>
    {
        public void From(SmallBytePacket packet)
        {
            Clear();
            UInt16 offset = 0;
            while (offset + SmallByteSection.HeaderLength <= packet.Data.Length)
            {
                var sectionLength = packet.Data.ToUInt16(offset);
                // Example: 20 bytes of data whose first size field is 16 adds one section, then
                // offset 16 leaves only 4 bytes, fewer than a header, so the loop ends.
                if (sectionLength == 0 || offset + sectionLength > packet.Data.Length)
                    break;
                Add(new SmallByteSection(packet.Data, offset, sectionLength));
                offset += sectionLength;
            }
        }
        public SmallBytePacket To()
        {
            // Sections are copied back to back in list order into a packet sized to their summed
            // lengths.
            if (TotalLength > 65529)
                throw new Exception("TotalLength>SmallBytePacket.MaxDataLength");
            SmallBytePacket packet = new SmallBytePacket((UInt16)TotalLength);
            int offset = 0;
            foreach (SmallByteSection section in this)
            {
                ByteBuffer.Copy(section, 0, packet.Data, offset);
                offset += section.Length;
            }
            return packet;
        }

        public int TotalLength
        {
            get
            {
                return this.Sum(section => section.Length);
            }
        }
        public SmallByteSection ByID(UInt32 id)
        {
            return this.FirstOrDefault(s => s.ID == id);
        }
        public int IndexOf(UInt32 id)
        {
            return FindIndex(s1 => s1.ID == id);
        }
    }
}
