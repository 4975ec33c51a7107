using System;

using ValreNor.Transport;
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Измеритель температуры B390: 4 channels, each measuring a PT100 (resistance) or a thermocouple (voltage, the
    /// cold junction being the channel's built-in PT100). The data block (R1) holds the 4 reference codes, the word
    /// count (bits 0-6, bit 7 the buffer overflowed) and the samples interleaved over the 4 channels; the samples stay
    /// until MoveReadPointer drops them. The tick of R6 and of the sampling period is 1 ms.
    /// Codes: PT100 resistance in 0.01 Ohm; thermocouple voltage signed, in 2 uV.
    /// </summary>
    public class B390Termometer : AMDevice
    {
        public enum EnumSensorType
        {
            BuildIn = 0,
            PT100 = 1,
        }

        public const int ChannelCount = 4;
        public const int HeaderSize = 5;

        public B390Termometer(FusedTransport transport) : base(transport)
        {
            DeviceType = EnumAMDeviceType.B390_Thermo;
            DeviceID = AMHelper.PID(DeviceType);
        }

        #region Control

        public void Reset(bool flush)
        {
            DoAction(EnumAMAction.Reset, flush);
        }

        public void Start(bool flush)
        {
            DoAction(EnumAMAction.Start, flush);
        }

        public void Stop(bool flush)
        {
            DoAction(EnumAMAction.Stop, flush);
        }

        /// <summary>
        /// Sent at once.
        /// </summary>
        public void SetSensorType(EnumSensorType type, int ch)
        {
            WriteValue(WValueRegister.InputConfig, (type == EnumSensorType.PT100 ? 1u : 0u) | ((uint)ch << 8), true);
        }

        public void SetSamplingPeriod(double seconds, bool flush)
        {
            WriteValue(WValueRegister.SamplingPeriod, (UInt32)Math.Round(seconds * 1000, MidpointRounding.AwayFromZero), flush);
        }

        #endregion

        #region Data

        /// <summary>
        /// Points per channel one data block carries: fewer over USB.
        /// </summary>
        private int MaxPoints => _Transport.CurrentTypeProtocol == TypeProtocol.USB2 ? 13 : 32;

        /// <summary>
        /// The data block, cut after the samples the count announces.
        /// </summary>
        public void GetData(ref ushort[] data)
        {
            int capacity = MaxPoints * ChannelCount;
            var block = new ushort[HeaderSize + capacity];
            _Protocol.Read(new R1Register(block));
            Array.Resize(ref block, HeaderSize + Math.Min((int)block[4], capacity));
            data = block;
        }

        /// <summary>
        /// Drops the first words of the buffered samples.
        /// </summary>
        public void MoveReadPointer(byte words, bool flush)
        {
            WriteValue(WValueRegister.ReleasePointer, words, flush);
        }

        #endregion

        #region Conversions

        private const double R0 = 100;
        private const double A = 3.9083e-3;
        private const double B = -5.775e-7;
        private const double C = -4.183e-12;

        /// <summary>
        /// PT100 resistance (Ohm) at t (°C), IEC 60751.
        /// </summary>
        private static double PT100Resistance(double t)
        {
            double r = R0 * (1 + A * t + B * t * t);
            if (t < 0)
                r += R0 * C * (t - 100) * t * t * t;
            return r;
        }

        /// <summary>
        /// Type K thermocouple voltage (mV) at t (°C), ITS-90 reference function.
        /// </summary>
        private static double KVoltage(double t)
        {
            if (t < 0)
                return Polynomial(t, 0, 3.9450128025e-2, 2.3622373598e-5, -3.2858906784e-7, -4.9904828777e-9,
                    -6.7509059173e-11, -5.7410327428e-13, -3.1088872894e-15, -1.0451609365e-17, -1.9889266878e-20,
                    -1.6322697486e-23);
            return Polynomial(t, -1.7600413686e-2, 3.8921204975e-2, 1.8558770032e-5, -9.9457592874e-8,
                    3.1840945719e-10, -5.6072844889e-13, 5.6075059059e-16, -3.2020720003e-19, 9.7151147152e-23,
                    -1.2104721275e-26)
                + 0.1185976 * Math.Exp(-1.183432e-4 * (t - 126.9686) * (t - 126.9686));
        }

        /// <summary>
        /// Type J thermocouple voltage (mV) at t (°C), ITS-90 reference function for -210 to 760 °C.
        /// </summary>
        private static double JVoltage(double t)
        {
            return Polynomial(t, 0, 5.0381187815e-2, 3.0475836930e-5, -8.5681065720e-8, 1.3228195295e-10,
                -1.7052958337e-13, 2.0948090697e-16, -1.2538395336e-19, 1.5631725697e-23);
        }

        private static double Polynomial(double x, params double[] c)
        {
            double y = 0;
            for (int i = c.Length - 1; i >= 0; i--)
                y = y * x + c[i];
            return y;
        }

        /// <summary>
        /// The temperature at which a rising function takes the value y, by bisection over -270 to 1372 °C.
        /// </summary>
        private static double Temperature(Func<double, double> function, double y)
        {
            double low = -270, high = 1372;
            for (int i = 0; i < 60; i++)
            {
                double middle = (low + high) / 2;
                if (function(middle) < y)
                    low = middle;
                else
                    high = middle;
            }
            return (low + high) / 2;
        }

        private static double Voltage(ushort code)
        {
            return unchecked((short)code) * 0.002;
        }

        public static float CodeToPT100Resistance(ushort code)
        {
            return code * 0.01f;
        }

        public static float CodeToPT100Temperature(ushort code)
        {
            return (float)Temperature(PT100Resistance, code * 0.01);
        }

        /// <summary>
        /// The value as measured: Ohm for PT100, mV for a thermocouple; the built-in sensor gives its reference value.
        /// </summary>
        public static float CodeToPhisicalValue(ushort code, float reference, EnumB390SensorType type)
        {
            switch (type)
            {
                case EnumB390SensorType.PT100:
                    return CodeToPT100Resistance(code);
                case EnumB390SensorType.Ktype:
                case EnumB390SensorType.Jtype:
                    return (float)Voltage(code);
                default:
                    return reference;
            }
        }

        /// <summary>
        /// °C; reference is the temperature of the channel's cold junction, which the built-in sensor gives.
        /// </summary>
        public static float CodeToTemperature(ushort code, float reference, EnumB390SensorType type)
        {
            switch (type)
            {
                case EnumB390SensorType.PT100:
                    return CodeToPT100Temperature(code);
                case EnumB390SensorType.Ktype:
                    return (float)Temperature(KVoltage, Voltage(code) + KVoltage(reference));
                case EnumB390SensorType.Jtype:
                    return (float)Temperature(JVoltage, Voltage(code) + JVoltage(reference));
                default:
                    return reference;
            }
        }

        #endregion
    }
}
