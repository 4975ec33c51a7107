// Stand-in for the inputs wired to the SellaLio devices (hardware): the known test signals the device stand-ins
// measure, and the calibration tables they keep in their EEPROM.

using System;
using System.IO;

namespace DeviceStandIns
{
    /// <summary>
    /// A sine per channel: Center + Amplitude * sin(2 pi point / Period), in the channel's physical unit.
    /// </summary>
    public class TestSignal
    {
        public const int Period = 50;

        public TestSignal(double[] center, double[] amplitude)
        {
            Center = center;
            Amplitude = amplitude;
        }

        public double[] Center { get; }
        public double[] Amplitude { get; }

        public double Value(int channel, long point)
        {
            return Center[channel] + Amplitude[channel] * Math.Sin(2 * Math.PI * (point % Period) / Period);
        }

        /// <summary>
        /// The signal's offset (0..Period-1) at which values match it within tolerance, or -1. values[i] is taken
        /// as point offset + step * i.
        /// </summary>
        public int Match(int channel, float[] values, double tolerance, int step = 1)
        {
            for (int offset = 0; offset < Period; offset++)
            {
                bool match = true;
                for (int i = 0; i < values.Length && match; i++)
                    match = Math.Abs(values[i] - Value(channel, offset + (long)step * i)) <= tolerance;
                if (match)
                    return offset;
            }
            return -1;
        }
    }

    /// <summary>
    /// One calibration entry: value = (code - Offset) * Gain.
    /// </summary>
    public struct CalibrationEntry
    {
        public ushort Offset;
        public float Gain;

        public ushort Code(double value)
        {
            return (ushort)Math.Max(0, Math.Min(65535, Math.Round(value / Gain + Offset)));
        }
    }

    /// <summary>
    /// The calibration table as the boards keep it in EEPROM (version 1): ID 0xBE, version 1, length of what follows
    /// the length field, CRC-16 (reflected 0xA001, start 0xFFFF) of the table, channel count, range count, then
    /// per range and channel the offset (UInt16) and gain (Single), little-endian.
    /// </summary>
    public static class CalibrationImage
    {
        public static byte[] Build(CalibrationEntry[,] table, int size)
        {
            int channels = table.GetLength(0), ranges = table.GetLength(1);
            var payload = new MemoryStream();
            using (var writer = new BinaryWriter(payload))
            {
                writer.Write((byte)channels);
                writer.Write((byte)ranges);
                for (int range = 0; range < ranges; range++)
                    for (int channel = 0; channel < channels; channel++)
                    {
                        writer.Write(table[channel, range].Offset);
                        writer.Write(table[channel, range].Gain);
                    }
            }
            byte[] body = payload.ToArray();
            var image = new byte[size];
            for (int i = 0; i < size; i++)
                image[i] = 0xFF;
            image[0] = 0xBE;
            image[1] = 1;
            BitConverter.GetBytes((ushort)(body.Length + 2)).CopyTo(image, 2);
            BitConverter.GetBytes(Crc16(body)).CopyTo(image, 4);
            body.CopyTo(image, 6);
            return image;
        }

        private static ushort Crc16(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
