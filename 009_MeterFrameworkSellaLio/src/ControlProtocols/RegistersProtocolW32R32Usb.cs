/*
 * Frames register read and write requests for a meter device and sends them over whichever link
 * FusedTransport currently has selected. Every request is built byte by byte into the shared
 * _WriteBuffer by a header method, plus an optional payload, and is then sent by SendRequest,
 * which rewinds _WritePos, so building and sending must happen under one lock. The indexed,
 * byte-stuffed framing (the methods ending in 2) is used for UDP writes and reads and for every
 * chunked read on a link other than USB3. Every other request uses the plain framing, with fixed
 * 0xCC identifier bytes and raw words. Replies to indexed requests start with 0xC0 and lose a
 * 4-byte header before their data is copied, and large reads are split into chunks of at most
 * 54000 words.
 */
using System;

using MeterFramework.Core.ControlProtocols;

using ValreNor.Transport;
using System.IO;
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio.ControlProtocols
{
    /// <summary>
    /// Протокол работы с регистрами: запись/чтение 32-х битных регистров данных.
    /// </summary>
    public class RegistersProtocolW32R32Usb
    {
        /// <summary>
        /// The link type is read from the transport on every call, so switching protocol on the
        /// transport changes the framing used by the next request.
        /// </summary>
        public RegistersProtocolW32R32Usb(FusedTransport transport)
        {
            _transport = transport;
        }

        #region Методы чтения и записи данных в регистры

        /// <summary>
        /// Отправка данных и установка указателя, если это необходимо
        /// Отправка необходима, если мы хотим установить указатель.
        /// </summary>
        /// <returns></returns>
        public void SendAndPrepare(Register<UInt32> register)
        {
            // On UDP the header is indexed, every payload byte is stuffed separately, and one
            // acknowledgement datagram is awaited. Other links send raw little-endian words and
            // wait for nothing.
            if (_transport.CurrentTypeProtocol.Equals(TypeProtocol.UDP))
            {
                // установка адреса первого регистра чтения/записи
                lock (_transport.CurrentTransport.Locker)
                {
                    AddHeaderWrite2(register.Number);
                    foreach (UInt32 num in register.Data)
                    {
                        // Each word goes out low byte first and takes 4 to 8 bytes after stuffing;
                        // for example 0x0000C000 becomes 00 C1 00 00 00.
                        PrepareRequest2((byte)num);
                        PrepareRequest2((byte)(num >> 8));
                        PrepareRequest2((byte)(num >> 16));
                        PrepareRequest2((byte)(num >> 24));
                    }

                    SendRequest();

                    // Only one datagram of up to 1472 bytes is read as the acknowledgement.
                    byte[] answer = _transport.CurrentTransport.Read(1472);
                    // The reply must be at least 4 bytes long, start with 0xC0 and carry this
                    // request's PacketIndex, low byte first, in bytes 1 and 2. Anything else,
                    // including a reply to an earlier packet, raises IOException.
                    if (answer.Length < 4 || answer[0] != 192 || (answer[1] | (answer[2] << 8)) != PacketIndex)
                    {
                        throw new IOException("Ошибка записи/чтения данных");
                    }
                }
            }
            else
            {
                // установка адреса первого регистра чтения/записи
                lock (_transport.CurrentTransport)
                {
                    // The non-UDP write is an 8-byte header, then each word as 4 raw bytes or as
                    // its 8-byte escape from PrepareRequest.
                    AddHeaderWrite(register.Number);
                    foreach (UInt32 num in register.Data)
                    {
                        PrepareRequest(num);
                    }
                    SendRequest();
                }
            }
        }

        /// <summary>
        /// Чтение данных
        /// </summary>
        /// <param name="register"></param>
        /// <returns></returns>
        public void SendAndRead(Register<UInt32> register)
        {
            if (_transport.CurrentTypeProtocol.Equals(TypeProtocol.UDP))
            {

                lock (_transport.CurrentTransport.Locker)
                {
                    AddHeaderRead2(register.Number, register.Size);
                    SendRequest();

                    // Size counts words, so the expected byte total is Size * 4. For example, Size
                    // 500 means 2000 bytes, and since each datagram carries at most 1468 data
                    // bytes (1472 minus the 4-byte reply header), at least two datagrams are
                    // needed.
                    long recived = register.Size * 4;

                    int pos = 0;
                    while (recived != 0)
                    {
                        byte[] answer = new byte[1472];
                        int count = 0;
                        try
                        {
                            // Any exception from Read becomes IOException, with no retry.
                            count = _transport.CurrentTransport.Read(answer, 0, 1472);
                        }
                        catch (Exception)
                        {
                            throw new IOException("Ошибка записи/чтения данных");
                        }

                        // Only byte 0 is checked here; the packet index in bytes 1 and 2 is not
                        // compared.
                        if (count < 4 || answer[0] != 192)
                            throw new IOException("Ошибка записи/чтения данных");

                        count -= 4;
                        // Offsets are byte offsets, because Buffer.BlockCopy treats register.Data
                        // as raw bytes.
                        System.Buffer.BlockCopy(answer, 4, register.Data, pos, count);
                        pos += count;
                        recived -= count;
                        // Ends the loop if more bytes arrived than were asked for.
                        if (recived < 0)
                            break;
                    }
                }
            }
            else
            {
                lock (_transport.CurrentTransport)
                {
                    // On other links one Read is issued for all Size * 4 bytes, and that whole
                    // temporary buffer is then copied into register.Data.
                    AddHeaderRead(register.Number, register.Size);
                    SendRequest();
                    byte[] answer = new byte[register.Size * 4];
                    _transport.CurrentTransport.Read(answer, 0, register.Size * 4);
                    Buffer.BlockCopy(answer, 0, register.Data, 0, register.Size * 4);
                }
            }
        }

        /// <summary>
        /// Чтение данных, начиная с заданного адреса в заданном количестве. 
        /// Количество возвращается скорректированным в соответствии с накладными расходами протокола
        /// </summary>
        /// <param name="register"></param>
        /// <param name="countToRead"></param>
        /// <returns></returns>
        public int ReadData(Register<UInt32> register, int countToRead)
        {
            // Every link except USB3 goes through the chunked, indexed path and returns the bytes
            // actually received. USB3 reads register.Size words in one request, so countToRead
            // only matters on the chunked path.
            if (_transport.CurrentTypeProtocol != TypeProtocol.USB3)
            {
                return ReciveData(register, countToRead);
            }
            else
            {
                lock (_transport.CurrentTransport)
                {
                    AddHeaderRead(register.Number, register.Size);
                    SendRequest();
                    byte[] answer = new byte[register.Size * 4];
                    int read = _transport.CurrentTransport.Read(answer, 0, register.Size * 4);
                    Buffer.BlockCopy(answer, 0, register.Data, 0, register.Size * 4);
                    // Both branches return a byte count, not a word count.
                    return read;
                }
            }
        }
        #endregion
        /// <summary>
        /// Same as ReadData, but the data goes into a new countToRead*4 byte buffer. Returns the
        /// number of bytes actually filled.
        /// </summary>
        public int ReadDataToBuffer(Register<UInt32> register, int countToRead, out byte[] buffer)
        {
            buffer = new byte[countToRead * 4];
            if (_transport.CurrentTypeProtocol != TypeProtocol.USB3)
            {
                int pos = 0;


                // One lock covers all chunks, so no other request can advance PacketIndex or reuse
                // _WriteBuffer between them.
                lock (_transport.CurrentTransport.Locker)
                {

                    int now = 0;
                    while (now != countToRead)
                    {
                        // A chunk is capped at 54000 words, which fits the two length bytes that
                        // AddHeaderRead2 sends. For example, 120000 words go out as 54000, 54000
                        // and 12000.
                        int curentSize = countToRead - now;
                        if (countToRead - now > 54000)
                            curentSize = 54000;

                        byte[] tmp;
                        int tmpRead = recivedSome(register.Number, curentSize, out tmp);
                        Buffer.BlockCopy(tmp, 0, buffer, pos, tmpRead);

                        // now advances by the requested size, even when fewer bytes came back. The
                        // loop therefore makes exactly ceil(countToRead/54000) requests, and any
                        // shortfall shows only in the returned byte count.
                        now += curentSize;

                        pos += tmpRead;

                        if (now >= countToRead)
                            break;
                    }

                }
                // pos is the byte total actually copied, and it falls below countToRead * 4 when
                // any chunk came back short.
                return pos;
            }
            else
            {
                lock (_transport.CurrentTransport)
                {
                    // On USB3 the read length comes from register.Size rather than countToRead.
                    AddHeaderRead(register.Number, register.Size);
                    SendRequest();
                    int read = _transport.CurrentTransport.Read(buffer, 0, register.Size * 4);

                    return read;
                }
            }
        }

        /// <summary>
        /// Runs the same chunk loop as ReadDataToBuffer but copies into register.Data. ReadData
        /// calls it without a lock, so it takes Locker itself, and with countToRead 0 the loop
        /// never runs and 0 is returned.
        /// </summary>
        private int ReciveData(Register<UInt32> register, int countToRead)
        {
            int pos = 0;


            lock (_transport.CurrentTransport.Locker)
            {

                int now = 0;
                while (now != countToRead)
                {
                    int curentSize = countToRead - now;
                    if (countToRead - now > 54000)
                        curentSize = 54000;

                    byte[] tmp;
                    int tmpRead = recivedSome(register.Number, curentSize, out tmp);
                    Buffer.BlockCopy(tmp, 0, register.Data, pos, tmpRead);

                    // As in ReadDataToBuffer, now advances by the requested size even on a short
                    // chunk, while pos advances by the bytes received, so later chunks land
                    // directly after the data actually stored.
                    now += curentSize;

                    pos += tmpRead;

                    if (now >= countToRead)
                        break;
                }

            }
            return pos;
        }

        static object loc = new Object();

        /// <summary>
        /// Sends one indexed read request for countToRead words and gathers the reply datagrams
        /// into a fresh buffer of countToRead * 4 bytes. A Read exception counts as a failure and
        /// reading goes on, and four failures end the loop. A datagram shorter than 4 bytes or not
        /// starting with 0xC0 ends it at once, and the bytes gathered so far are returned.
        /// </summary>
        private int recivedSome(byte regNumber, int countToRead, out byte[] answer)
        {
            AddHeaderRead2(regNumber, countToRead);
            // countToRead * 4 is computed as an int before widening to long; with chunks of at
            // most 54000 words it is at most 216000.
            long recived = countToRead * 4;
            int pos = 0;
            answer = new byte[recived];
            SendRequest();

            int all = 0;
            while (recived != 0 && all < 4)
            {
                byte[] _answer = new byte[1472];
                int count = 0;
                try
                {
                    count = _transport.CurrentTransport.Read(_answer, 0, 1472);
                }
                catch (Exception)
                {
                    all++;
                    continue;
                }

                // Only byte 0 must be 0xC0; the other three header bytes are stripped unchecked.
                if (count < 4 || _answer[0] != 192)
                    return pos;
                count -= 4;
                System.Buffer.BlockCopy(_answer, 4, answer, pos, count);
                pos += count;
                recived -= count;
                if (recived < 0)
                    break;
            }


            return pos;
        }
        /// <summary>
        /// Writes the pointer register first, then reads in chunks. Unlike ReadDataToBuffer, it stops
        /// early as soon as a chunk comes back short.
        /// </summary>
        public int ReadDataFromPointer(Register<UInt32> register, int countToRead, Register<UInt32> pointer, out byte[] buffer)
        {
            buffer = new byte[countToRead * 4];
            if (_transport.CurrentTypeProtocol != TypeProtocol.USB3)
            {
                int pos = 0;

                lock (_transport.CurrentTransport.Locker)
                {
                    // SendAndPrepare takes either this same Locker, which Monitor lets the owning
                    // thread enter again, or the transport object, so nesting it here does not
                    // block.
                    SendAndPrepare(pointer);

                    int now = 0;
                    while (now != countToRead)
                    {
                        int curentSize = countToRead - now;
                        if (curentSize > 54000)
                            curentSize = 54000;
                        // Unlike ReadDataToBuffer, the header is built and sent here, and
                        // recivedSome2 only receives.
                        AddHeaderRead2(register.Number, curentSize);
                        SendRequest();
                        byte[] tmp;

                        int tmpRead = recivedSome2(curentSize, out tmp);
                        System.Buffer.BlockCopy(tmp, 0, buffer, pos, tmpRead);
                        pos += tmpRead;
                        // now advances by whole words actually received. For example, 200000 bytes
                        // count as 50000 words, and since that differs from a curentSize of 54000,
                        // the loop ends and the shorter total is returned.
                        now += tmpRead >> 2;
                        if (curentSize != tmpRead >> 2)
                            break;

                        if (now >= countToRead)
                            break;
                    }

                }
                return (pos);
            }
            else
            {
                lock (_transport.CurrentTransport)
                {
                    // On USB3 the read length comes from register.Size rather than countToRead.
                    SendAndPrepare(pointer);
                    AddHeaderRead(register.Number, register.Size);
                    SendRequest();
                    int read = _transport.CurrentTransport.Read(buffer, 0, register.Size * 4);

                    return read;
                }
            }
        }
        /// <summary>
        /// Collects the reply datagrams for a request the caller has just sent. It uses only
        /// datagrams of at least 8 bytes that start with 0xC0 and carry the current PacketIndex,
        /// low byte first, in bytes 1 and 2, and skips the rest. Byte 3 is compared with a counter
        /// that starts at 0, and from the first mismatch on, payloads are no longer copied but
        /// still count toward the expected total. The first Read exception ends it, and the bytes
        /// copied are returned.
        /// </summary>
        private int recivedSome2(int countToRead, out byte[] answer)
        {
            long recived = countToRead * 4;
            int pos = 0;
            answer = new byte[recived];
            int counter = 0;
            bool few = false;

            while (recived != 0)
            {
                byte[] _answer = new byte[1472];
                int tmp;

                try
                {
                    tmp = _transport.CurrentTransport.Read(_answer, 0, 1472);
                }
                catch
                {
                    return pos;
                }
                // Skipped datagrams do not reduce recived, so this loop ends only when recived
                // reaches zero or goes below it, or when Read throws.
                if (tmp >= 8 && _answer[0] == 192 && _answer[1] == (byte)PacketIndex && _answer[2] == (byte)(PacketIndex >> 8))
                {
                    // Byte 3 holds one byte, so counter can match it only up to 255; a 54000-word
                    // chunk sent in full 1468-byte payloads takes 148 datagrams.
                    if (counter != _answer[3])
                        few = true;
                    counter++;
                    tmp -= 4;
                    if (!few)
                    {
                        System.Buffer.BlockCopy(_answer, 4, answer, pos, tmp);
                        pos += tmp;
                    }
                    recived -= tmp;
                    if (recived < 0)
                        break;
                }
            }

            return pos;
        }

        #region вспомогательные методы
        /// <summary>
        /// Отправка подготовленного запроса
        /// </summary>
        /// <returns></returns>
        private void SendRequest()
        {
            try
            {
                // Send errors are passed on to the caller. The finally block still resets _WritePos, so the
                // next request starts at the beginning of the buffer.
                _transport.CurrentTransport.Send(_WriteBuffer, 0, _WritePos);
            }
            catch
            {
                throw;
            }
            finally
            {
                _WritePos = 0;
            }
        }
        /// <summary>
        /// Заголовок для пакета записи
        /// </summary>
        /// <param name="reqNumber"></param>
        private void AddHeaderWrite(byte reqNumber)
        {
            // The plain write header is 8 bytes: 0xC0, three fixed 0xCC bytes where the indexed
            // form has the packet index, the register number, then three zero bytes. Payload words
            // follow it directly.
            _WriteBuffer[_WritePos++] = 0xc0;
            _WriteBuffer[_WritePos++] = 0xCC;
            _WriteBuffer[_WritePos++] = 0xCC;
            _WriteBuffer[_WritePos++] = 0xCC;
            _WriteBuffer[_WritePos++] = reqNumber;
            _WriteBuffer[_WritePos++] = 0x00;
            _WriteBuffer[_WritePos++] = 0x00;
            _WriteBuffer[_WritePos++] = 0x00;

        }
        /// <summary>
        /// Заголовок запроса на чтение 
        /// </summary>
        /// <param name="reqNumber"></param>
        /// <param name="wordLength"></param>
        private void AddHeaderRead(byte reqNumber, int wordLength)
        {
            _WriteBuffer[_WritePos++] = 0xc0; //запись 0xC0 -запрос, 0xC1 - приём
            _WriteBuffer[_WritePos++] = 0xCC; //Идентификатор пакета младший
            _WriteBuffer[_WritePos++] = 0xCC; //Идентификатор пакета старший
            _WriteBuffer[_WritePos++] = 0xCC; //холостой байт
            _WriteBuffer[_WritePos++] = (byte)(reqNumber | 0x80); //номер запроса с взводом старшего бита - чтение
            // The word count here takes three bytes, so up to 0xFFFFFF words fit, and the casts
            // drop any higher bits.
            _WriteBuffer[_WritePos++] = (byte)wordLength; //кол-во 32х-битных слов младший байт
            _WriteBuffer[_WritePos++] = (byte)(wordLength >> 8); //кол-во 32х-битных слов старший байт

            _WriteBuffer[_WritePos++] = (byte)(wordLength >> 16); //кол-во 32х-битных слов на запись
        }
        private void PrepareRequest(UInt32 value)
        {
            // 0xCCCCCCC0 sent low byte first is C0 CC CC CC, the same four bytes a header starts
            // with. So this value and 0xCCCCCCC1 are sent as an 8-byte escape, C1 CC CC CC, then
            // 00 or 01, then three zero bytes.
            if (value == 0xCCCCCCC0)
            {
                _WriteBuffer[_WritePos++] = 0xc1;
                _WriteBuffer[_WritePos++] = 0xCC;
                _WriteBuffer[_WritePos++] = 0xCC;
                _WriteBuffer[_WritePos++] = 0xCC;
                _WriteBuffer[_WritePos++] = 0x00; //замещенное слово 0
                _WriteBuffer[_WritePos++] = 0x00; //холостой байт
                _WriteBuffer[_WritePos++] = 0x00; //холостой байт
                _WriteBuffer[_WritePos++] = 0x00; //холостой байт
            }
            else if (value == 0xCCCCCCC1)
            {
                _WriteBuffer[_WritePos++] = 0xc1;
                _WriteBuffer[_WritePos++] = 0xCC;
                _WriteBuffer[_WritePos++] = 0xCC;
                _WriteBuffer[_WritePos++] = 0xCC;
                _WriteBuffer[_WritePos++] = 0x01; //замещенное слово 1
                _WriteBuffer[_WritePos++] = 0x00; //холостой байт
                _WriteBuffer[_WritePos++] = 0x00; //холостой байт
                _WriteBuffer[_WritePos++] = 0x00; //холостой байт
            }
            else
            {
                _WriteBuffer[_WritePos++] = (byte)value;
                _WriteBuffer[_WritePos++] = (byte)(value >> 8);
                _WriteBuffer[_WritePos++] = (byte)(value >> 16);
                _WriteBuffer[_WritePos++] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Keeps PacketIndex within 1 to 65519 so it fits the two index bytes; for example, 65519
        /// steps to 65520 and is reset to 1. It runs before each indexed header is written, so the
        /// first request carries index 2.
        /// </summary>
        private void IncrementPackage()
        {
            PacketIndex++;
            if (PacketIndex >= 65520) //не более 16 бит в заголовке под индекс
                PacketIndex = 1;
        }
        /// <summary>
        /// Заголовок для пакета записи с индексом пакета
        /// </summary>
        /// <param name="reqNumber"></param>
        private void AddHeaderWrite2(byte reqNumber)
        {
            // The leading 0xC0 is written raw and everything after it goes through
            // PrepareRequest2, so 0xC0 appears in the stream only at a packet start. For example,
            // PacketIndex 0x00C1 is sent as C1 01 00.
            IncrementPackage();


            _WriteBuffer[_WritePos++] = 0xc0; //запись 0xC0 -запрос, 0xC1 - приём
            PrepareRequest2((byte)PacketIndex);//Идентификатор пакета младший
            PrepareRequest2((byte)(PacketIndex >> 8));//Идентификатор пакета старший
            PrepareRequest2(reqNumber);//номер запроса
        }

        /// <summary>
        /// Заголовок запроса на чтение с индексом пакета
        /// </summary>
        /// <param name="reqNumber"></param>
        /// <param name="wordLength"></param>
        private void AddHeaderRead2(byte reqNumber, int wordLength)
        {
            // Only two count bytes are sent, so the upper bits of a wordLength above 65535 are
            // lost; the chunked callers keep it at 54000 or below.
            IncrementPackage();

            _WriteBuffer[_WritePos++] = 0xc0; //запись 0xC0 -запрос, 0xC1 - приём
            PrepareRequest2((byte)PacketIndex);//Идентификатор пакета младший
            PrepareRequest2((byte)(PacketIndex >> 8));//Идентификатор пакета старший
            PrepareRequest2((byte)(0x80 | reqNumber));//номер запроса с взводом старшего бита - чтение
            PrepareRequest2((byte)wordLength);//кол-во 32х-битных слов младший байт
            PrepareRequest2((byte)(wordLength >> 8));//кол-во 32х-битных слов старший байт
        }

        /// <summary>
        /// Byte stuffing for the indexed framing turns 0xC0 into C1 00 and 0xC1 into C1 01, so each
        /// input byte takes one or two buffer bytes.
        /// </summary>
        private void PrepareRequest2(byte value)
        {
            switch (value)
            {
                case 0xC0:
                    {
                        _WriteBuffer[_WritePos++] = 0xC1;
                        _WriteBuffer[_WritePos++] = 0x00;
                        break;
                    }
                case 0xC1:
                    {
                        _WriteBuffer[_WritePos++] = 0xC1;
                        _WriteBuffer[_WritePos++] = 0x01;
                        break;
                    }
                default:
                    _WriteBuffer[_WritePos++] = value;
                    break;
            }
        }
        #endregion

        #region Поля

        FusedTransport _transport;

        /// <summary>
        /// The buffer holds one request at a time. A plain write needs 8 + 4 × N bytes, so 1093
        /// unescaped words fill it exactly, and fewer fit once words are escaped or bytes are
        /// stuffed.
        /// </summary>
        const Int32 WriteBufferSize = 4380;
        byte[] _WriteBuffer = new byte[WriteBufferSize];
        /// <summary>
        /// This is the next free byte in _WriteBuffer; the header and payload methods advance it,
        /// and SendRequest rewinds it to 0.
        /// </summary>
        Int32 _WritePos;

        /// <summary>
        /// Index of the last indexed packet built. Replies are matched against it, so it must not
        /// change between sending a request and reading its reply.
        /// </summary>
        UInt32 PacketIndex = 0x0001;

        #endregion
    }
}
