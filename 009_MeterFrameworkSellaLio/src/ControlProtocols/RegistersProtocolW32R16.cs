using System;
using System.Collections.Generic;
using System.IO;

using MeterFramework.Core.ControlProtocols;

using ValreNor.Transport;
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio.ControlProtocols
{
    /// <summary>
    /// Протокол работы с регистрами семейства AM: запись 32-х битных регистров, чтение 16-ти битных.
    /// Writes are collected and go out together on Flush, or ahead of the next read, so the device sees them first.
    /// Framing is that of RegistersProtocolW32R32Usb: on a byte stream (TCP, USB2, serial port) a write is
    /// C0 CC CC CC reg 00 00 00 and the words, a read C0 CC CC CC reg|80 and a 24-bit word count, answered by
    /// count 16-bit words low byte first; over UDP every request is one datagram with a packet index, byte escaped,
    /// and answered by datagrams that start C0, the index and a sequence number.
    /// </summary>
    public class RegistersProtocolW32R16
    {
        public RegistersProtocolW32R16(FusedTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Drops the writes not yet sent and whatever the link holds unread.
        /// </summary>
        public void Clear()
        {
            ITransport transport = _transport.CurrentTransport;
            lock (transport.Locker)
            {
                _Writes.Clear();
                if (transport.Connected)
                    transport.DiscardInBuffer();
            }
        }

        /// <summary>
        /// Keeps a copy of the words, so the register may be reused at once.
        /// </summary>
        public void Write(Register<UInt32> register, bool flush)
        {
            lock (_transport.CurrentTransport.Locker)
            {
                _Writes.Add(new Register<UInt32>(register.Number, (UInt32[])register.Data.Clone()));
                if (flush)
                    Flush();
            }
        }

        /// <summary>
        /// Sends the collected writes.
        /// </summary>
        public void Flush()
        {
            ITransport transport = _transport.CurrentTransport;
            lock (transport.Locker)
            {
                if (_Writes.Count == 0)
                    return;
                var writes = _Writes.ToArray();
                _Writes.Clear();
                if (IsUdp)
                {
                    foreach (var register in writes)
                    {
                        var request = new List<byte>();
                        AddHeaderUdp(request, register.Number);
                        foreach (UInt32 word in register.Data)
                            for (int b = 0; b < 32; b += 8)
                                AddEscapedUdp(request, (byte)(word >> b));
                        transport.Send(request.ToArray(), 0, request.Count);
                        byte[] answer = ReadDatagram(transport);
                        if (answer.Length < 4 || answer[0] != 0xC0 || (answer[1] | (answer[2] << 8)) != _PacketIndex)
                            throw new IOException("Ошибка записи данных");
                    }
                }
                else
                {
                    var request = new List<byte>();
                    foreach (var register in writes)
                    {
                        AddHeader(request, register.Number, 0);
                        foreach (UInt32 word in register.Data)
                        {
                            // A word equal to a header mark is sent as the escape mark and its low byte.
                            if (word == 0xCCCCCCC0 || word == 0xCCCCCCC1)
                                AddWord(request, 0xCCCCCCC1, word & 1);
                            else
                                AddWord(request, word);
                        }
                    }
                    transport.Send(request.ToArray(), 0, request.Count);
                }
            }
        }

        /// <summary>
        /// Reads register.Size words of the register; long reads go in parts of MaxReadWords.
        /// </summary>
        public void Read(Register<UInt16> register)
        {
            ITransport transport = _transport.CurrentTransport;
            lock (transport.Locker)
            {
                Flush();
                for (int done = 0; done < register.Size; done += MaxReadWords)
                {
                    int count = Math.Min(MaxReadWords, register.Size - done);
                    byte[] answer = IsUdp ? ReadPartUdp(transport, register.Number, count) : ReadPart(transport, register.Number, count);
                    Buffer.BlockCopy(answer, 0, register.Data, done * 2, count * 2);
                }
            }
        }

        #region вспомогательные методы

        private bool IsUdp => _transport.CurrentTypeProtocol == TypeProtocol.UDP;

        private byte[] ReadPart(ITransport transport, byte number, int count)
        {
            var request = new List<byte>();
            AddHeader(request, (byte)(number | 0x80), count);
            transport.Send(request.ToArray(), 0, request.Count);

            // The transports differ in how much one Read returns, so the answer is
            // gathered part by part until it is whole or a read brings nothing.
            byte[] answer = new byte[count * 2];
            int received = 0;
            while (received < answer.Length)
            {
                byte[] part = new byte[answer.Length - received];
                int read = transport.Read(part, 0, part.Length);
                if (read <= 0)
                    throw new IOException("Ошибка чтения данных: нет ответа");
                Buffer.BlockCopy(part, 0, answer, received, read);
                received += read;
            }
            return answer;
        }

        private byte[] ReadPartUdp(ITransport transport, byte number, int count)
        {
            var request = new List<byte>();
            AddHeaderUdp(request, (byte)(number | 0x80));
            AddEscapedUdp(request, (byte)count);
            AddEscapedUdp(request, (byte)(count >> 8));
            transport.Send(request.ToArray(), 0, request.Count);

            byte[] answer = new byte[count * 2];
            int received = 0;
            for (int sequence = 0; received < answer.Length; sequence++)
            {
                byte[] datagram = ReadDatagram(transport);
                if (datagram.Length < 4 || datagram[0] != 0xC0 || (datagram[1] | (datagram[2] << 8)) != _PacketIndex
                    || datagram[3] != (byte)sequence)
                    throw new IOException("Ошибка чтения данных");
                int size = Math.Min(datagram.Length - 4, answer.Length - received);
                Buffer.BlockCopy(datagram, 4, answer, received, size);
                received += size;
            }
            return answer;
        }

        private static byte[] ReadDatagram(ITransport transport)
        {
            try
            {
                return transport.Read(1472);
            }
            catch (Exception e)
            {
                throw new IOException("Ошибка чтения данных: нет ответа", e);
            }
        }

        private static void AddHeader(List<byte> request, byte number, int count)
        {
            AddWord(request, 0xCCCCCCC0);
            AddWord(request, number | ((UInt32)count << 8));
        }

        private static void AddWord(List<byte> request, params UInt32[] words)
        {
            foreach (UInt32 word in words)
                for (int b = 0; b < 32; b += 8)
                    request.Add((byte)(word >> b));
        }

        private void AddHeaderUdp(List<byte> request, byte number)
        {
            // The index runs from 1 to 65519 and wraps, as in RegistersProtocolW32R32Usb.
            _PacketIndex++;
            if (_PacketIndex >= 65520)
                _PacketIndex = 1;
            request.Add(0xC0);
            AddEscapedUdp(request, (byte)_PacketIndex);
            AddEscapedUdp(request, (byte)(_PacketIndex >> 8));
            AddEscapedUdp(request, number);
        }

        /// <summary>
        /// Only the first byte of a datagram is 0xC0: 0xC0 is sent as C1 00 and 0xC1 as C1 01.
        /// </summary>
        private static void AddEscapedUdp(List<byte> request, byte value)
        {
            if (value == 0xC0 || value == 0xC1)
            {
                request.Add(0xC1);
                request.Add((byte)(value - 0xC0));
            }
            else
                request.Add(value);
        }

        #endregion

        #region Поля

        /// <summary>
        /// Words per read request: the UDP request carries a 16-bit count.
        /// </summary>
        public const int MaxReadWords = 32768;

        private readonly FusedTransport _transport;

        private readonly List<Register<UInt32>> _Writes = new List<Register<UInt32>>();

        private UInt32 _PacketIndex = 0x0001;

        #endregion
    }
}
