// Stand-ins for the instruments 009 drives besides the SellaLio boards (hardware): the OptoCon fibre thermometer,
// the RF generator, the DME5000 laser distance meter and the E7-22 RLC meter, each answering its protocol with a
// known test signal.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace DeviceStandIns
{
    /// <summary>
    /// OptoCon: "?02\r" is answered "#02 t1 t2\r\n*00\r\n", temperatures in tenths of °C; poll n gives
    /// Signal.Value(ch, n).
    /// </summary>
    public class OptoConDevice : IStreamProtocol
    {
        public TestSignal Signal { get; } = new TestSignal(new[] { 20.0, 30.0 }, new[] { 1.5, 2.5 });
        public int Polls { get; private set; }

        public void Serve(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                    continue;
                }
                if (line.ToString() == "?02")
                {
                    int n = Polls++;
                    string answer = string.Format(CultureInfo.InvariantCulture, "#02 {0} {1}\r\n*00\r\n",
                        Math.Round(Signal.Value(0, n) * 10), Math.Round(Signal.Value(1, n) * 10));
                    byte[] bytes = Encoding.ASCII.GetBytes(answer);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                line.Clear();
            }
        }
    }

    /// <summary>
    /// RF generator: frames 97 LEN AA ADDR CMD payload CRC (LEN = payload + 4, CRC-8 Dallas/Maxim of the bytes before
    /// it). State (0x18) reports remote mode, power and RF on; power measurements (0x10) give requested 100 W,
    /// forward Signal.Value(0, n) W, reflected Signal.Value(1, n) W, temperature 40 °C, load forward - reflected.
    /// </summary>
    public class RfGeneratorDevice : IStreamProtocol
    {
        public TestSignal Signal { get; } = new TestSignal(new[] { 95.0, 2.0 }, new[] { 5.0, 0.5 });
        public int Measurements { get; private set; }

        public static byte Crc8(byte[] data, int count)
        {
            byte crc = 0;
            for (int i = 0; i < count; i++)
            {
                byte b = data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    bool mix = ((crc ^ b) & 1) != 0;
                    crc >>= 1;
                    if (mix)
                        crc ^= 0x8C;
                    b >>= 1;
                }
            }
            return crc;
        }

        public void Serve(Stream stream)
        {
            while (true)
            {
                int sync = stream.ReadByte();
                if (sync < 0)
                    return;
                if (sync != 0x97)
                    continue;
                int length = stream.ReadByte();
                if (length < 4)
                    return;
                var frame = new byte[length + 2];
                frame[0] = 0x97;
                frame[1] = (byte)length;
                for (int got = 2; got < frame.Length; )
                {
                    int read = stream.Read(frame, got, frame.Length - got);
                    if (read <= 0)
                        return;
                    got += read;
                }
                if (frame[2] != 0xAA || Crc8(frame, frame.Length - 1) != frame[frame.Length - 1])
                    continue;
                byte[] payload = Answer(frame[4]);
                if (payload == null)
                    continue;
                var answer = new byte[payload.Length + 6];
                answer[0] = 0x97;
                answer[1] = (byte)(payload.Length + 4);
                answer[2] = 0xAA;
                answer[3] = frame[3];
                answer[4] = frame[4];
                payload.CopyTo(answer, 5);
                answer[answer.Length - 1] = Crc8(answer, answer.Length - 1);
                stream.Write(answer, 0, answer.Length);
                stream.Flush();
            }
        }

        private byte[] Answer(byte command)
        {
            switch (command)
            {
                case 0x01:
                    return new byte[] { 1, 2, 3, 0 };
                case 0x02:
                case 0x03:
                    var text = new byte[32];
                    Encoding.ASCII.GetBytes(command == 0x02 ? "RF001" : "RF generator").CopyTo(text, 0);
                    return text;
                case 0x13:
                    return BitConverter.GetBytes((ushort)6000);
                case 0x18:
                    return new byte[] { 0, 0x11, 0 };
                case 0x10:
                    int n = Measurements++;
                    double forward = Signal.Value(0, n), reflected = Signal.Value(1, n);
                    var data = new List<byte>();
                    foreach (double value in new[] { forward, reflected, 100.0, 40.0, forward - reflected })
                        data.AddRange(BitConverter.GetBytes((ushort)Math.Round(value * 10)));
                    data.AddRange(BitConverter.GetBytes((float)((forward + reflected) / (forward - reflected))));
                    data.Add(0);
                    return data.ToArray();
                case 0x11:
                case 0x14:
                case 0x19:
                    return new byte[0];
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// DME5000: STX-framed commands answered with 8 in place of the first 0 (request mode 052200, continuous off
    /// 052100, on 052101); while continuous output is on, a frame 02 '0321' &lt;8 hex digits&gt; 03 every 2 ms with the
    /// distance in 0.1 mm, Signal.Value(0, n) metres for frame n.
    /// </summary>
    public class Dme5000Device : IStreamProtocol
    {
        public TestSignal Signal { get; } = new TestSignal(new[] { 1.0 }, new[] { 0.2 });
        public int Frames { get; private set; }

        public void Serve(Stream stream)
        {
            var continuous = new ManualResetEvent(false);
            var write = new object();
            bool closed = false;
            var sender = new Thread(() =>
            {
                var clock = Stopwatch.StartNew();
                long sent = 0;
                while (!closed)
                {
                    continuous.WaitOne(100);
                    if (!continuous.WaitOne(0))
                    {
                        clock.Restart();
                        sent = 0;
                        continue;
                    }
                    long due = clock.ElapsedMilliseconds / 2;
                    var bytes = new List<byte>();
                    for (; sent < due; sent++)
                    {
                        uint value = (uint)Math.Round(Signal.Value(0, Frames++) * 10000);
                        bytes.Add(0x02);
                        bytes.AddRange(Encoding.ASCII.GetBytes("0321" + value.ToString("X8")));
                        bytes.Add(0x03);
                    }
                    try
                    {
                        lock (write)
                        {
                            stream.Write(bytes.ToArray(), 0, bytes.Count);
                            stream.Flush();
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Thread.Sleep(10);
                }
            }) { IsBackground = true, Name = "DME5000 stream" };
            sender.Start();
            try
            {
                var command = new List<byte>();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == 0x02)
                        command.Clear();
                    command.Add((byte)b);
                    if (b != 0x03 || command.Count != 8 || command[0] != 0x02)
                        continue;
                    string text = Encoding.ASCII.GetString(command.ToArray(), 1, 6);
                    if (text == "052101")
                        continuous.Set();
                    else if (text == "052100")
                        continuous.Reset();
                    else if (text != "052200")
                        continue;
                    byte[] answer = command.ToArray();
                    answer[1] = (byte)'8';
                    lock (write)
                    {
                        stream.Write(answer, 0, answer.Length);
                        stream.Flush();
                    }
                }
            }
            finally
            {
                closed = true;
            }
        }
    }

    /// <summary>
    /// E7-22: 'N' is answered by 37 characters and CR LF: R on the main display in ohms, 1000 + n % 100 for poll n,
    /// Q 8.12 and D 0.123, 1 kHz, serial, automatic range.
    /// </summary>
    public class E722Device : IStreamProtocol
    {
        public int Polls { get; private set; }

        public static double Resistance(int poll) => 1000 + poll % 100;

        public void Serve(Stream stream)
        {
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b != 'N')
                    continue;
                string text = "RQASA0" + ((int)Resistance(Polls++)).ToString("0000") + "3" + "01502 " + "01233" + "08122" + "__________\r\n";
                byte[] answer = Encoding.ASCII.GetBytes(text);
                stream.Write(answer, 0, answer.Length);
                stream.Flush();
            }
        }
    }
}
