// Stand-in for the register interface of the SellaLio boards (hardware): the framing of 009's register protocols
// on the device side. Byte streams (TCP, USB2, serial) carry C0 CC CC CC reg 00 00 00 and the 32-bit words to write,
// or C0 CC CC CC reg|80 and a 24-bit word count to read (answered by the words); datagrams carry C0, the escaped
// packet index, register and words (or 16-bit count), answered by datagrams that start C0, the index and a
// sequence number. The AM family reads 16-bit words, the B386 32-bit ones.

using System;
using System.Collections.Generic;
using System.IO;

namespace DeviceStandIns
{
    /// <summary>
    /// The registers of a device: 32-bit writes, reads of WordSize-byte words.
    /// </summary>
    public interface IRegisterDevice
    {
        int WordSize { get; }
        void Write(int register, uint value);
        /// <summary>
        /// count words of the register, WordSize bytes each, low byte first.
        /// </summary>
        byte[] Read(int register, int count);
    }

    public class RegisterStreamProtocol : IStreamProtocol
    {
        private const uint Mark = 0xCCCCCCC0;
        private const uint Escape = 0xCCCCCCC1;

        private readonly IRegisterDevice _Device;

        public RegisterStreamProtocol(IRegisterDevice device)
        {
            _Device = device;
        }

        private static bool ReadWord(Stream stream, out uint word)
        {
            var bytes = new byte[4];
            int got = 0;
            while (got < 4)
            {
                int read = stream.Read(bytes, got, 4 - got);
                if (read <= 0)
                {
                    word = 0;
                    return false;
                }
                got += read;
            }
            word = BitConverter.ToUInt32(bytes, 0);
            return true;
        }

        public void Serve(Stream stream)
        {
            int register = -1;
            while (ReadWord(stream, out uint word))
            {
                if (word == Mark)
                {
                    if (!ReadWord(stream, out uint command))
                        return;
                    register = (int)(command & 0xFF);
                    if ((register & 0x80) != 0)
                    {
                        byte[] answer = _Device.Read(register & 0x7F, (int)(command >> 8));
                        stream.Write(answer, 0, answer.Length);
                        stream.Flush();
                        register = -1;
                    }
                    continue;
                }
                if (word == Escape)
                {
                    if (!ReadWord(stream, out uint low))
                        return;
                    word = Mark | (low & 1);
                }
                if (register >= 0)
                    _Device.Write(register, word);
            }
        }
    }

    public class RegisterDatagramProtocol : IDatagramProtocol
    {
        private const int MaxPayload = 1468;

        private readonly IRegisterDevice _Device;

        public RegisterDatagramProtocol(IRegisterDevice device)
        {
            _Device = device;
        }

        public IEnumerable<byte[]> Answer(byte[] datagram)
        {
            if (datagram.Length < 4 || datagram[0] != 0xC0)
                yield break;
            var bytes = new List<byte>();
            for (int i = 1; i < datagram.Length; i++)
            {
                if (datagram[i] == 0xC1 && i + 1 < datagram.Length)
                    bytes.Add((byte)(0xC0 + datagram[++i]));
                else
                    bytes.Add(datagram[i]);
            }
            if (bytes.Count < 3)
                yield break;
            byte indexLow = bytes[0], indexHigh = bytes[1];
            int register = bytes[2];
            if ((register & 0x80) == 0)
            {
                for (int i = 3; i + 3 < bytes.Count; i += 4)
                    _Device.Write(register, (uint)(bytes[i] | (bytes[i + 1] << 8) | (bytes[i + 2] << 16) | (bytes[i + 3] << 24)));
                yield return new byte[] { 0xC0, indexLow, indexHigh, 0 };
                yield break;
            }
            if (bytes.Count < 5)
                yield break;
            int count = bytes[3] | (bytes[4] << 8);
            byte[] data = _Device.Read(register & 0x7F, count);
            byte sequence = 0;
            for (int done = 0; done < data.Length || (done == 0 && data.Length == 0); sequence++)
            {
                int size = Math.Min(MaxPayload, data.Length - done);
                var answer = new byte[4 + size];
                answer[0] = 0xC0;
                answer[1] = indexLow;
                answer[2] = indexHigh;
                answer[3] = sequence;
                Buffer.BlockCopy(data, done, answer, 4, size);
                done += size;
                yield return answer;
                if (size == 0)
                    break;
            }
        }
    }
}
