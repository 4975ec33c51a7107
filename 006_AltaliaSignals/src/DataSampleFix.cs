/*
 * Wraps one float as a fixed-size record that BitConverter reads from and writes to byte buffers,
 * so storage can move samples as raw blocks of sizeof(float) bytes. Gaps are written as NaN.
 * IsDiscontinuity treats any value that Common.Check.Valid rejects as a gap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace Altalia.Signals
{
    [DebuggerDisplay("({Value})")]
    public struct DataSampleFix : IDataStruct
    {
        public float Value;

        public uint SizeOf()
        {
            return SizeOfStatic();
        }

        public static uint SizeOfStatic()
        {
            return sizeof(float);
        }

        public DataSampleFix(float value)
        {
            Value = value;
        }

        public DataSampleFix(byte[] buffer)
            : this(buffer, 0)
        {
        }

        /// <summary>
        /// Bytes are read in the machine's byte order, as BitConverter does. The buffer must hold 4
        /// bytes from offset, or the call throws.
        /// </summary>
        public DataSampleFix(byte[] buffer, int offset)
        {
            Value = BitConverter.ToSingle(buffer, offset);
        }

        public void Reinit(byte[] buffer)
        {
            Reinit(buffer, 0);
        }

        public void Reinit(byte[] buffer, int offset)
        {
            Value = BitConverter.ToSingle(buffer, offset);
        }

        /// <summary>
        /// CopyTo throws if fewer than 4 bytes remain after offset. The ref keyword doesn't replace
        /// the array here; only its contents change.
        /// </summary>
        public void GetAsByte(ref byte[] buffer, int offset)
        {
            BitConverter.GetBytes(Value).CopyTo(buffer, offset);
        }

        public bool IsDiscontinuity
        {
            get { return !Common.Check.Valid(Value); }
        }

        public static DataSampleFix Discontinuity
        {
            get { return new DataSampleFix(float.NaN); }
        }

        public void ClearToDiscontinuity()
        {
            Value = float.NaN;
        }
    }
}
