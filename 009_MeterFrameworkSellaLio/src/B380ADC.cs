using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary> Плата АЦП B380: two input ranges (2 V, 20 V) and a mode per channel (EnumB380ChannelMode). </summary>
    public class B380ADC : ADCDevice
    {
        public B380ADC(FusedTransport transport) : base(transport)
        {
            DeviceType = EnumAMDeviceType.B380_ADC;
            DeviceID = AMHelper.PID(DeviceType);
        }

        /// <summary>
        /// Code levels between which the period and duty cycle modes see the input low and high.
        /// </summary>
        public void SetFreqLevels(uint low, uint high, bool flush)
        {
            WriteValue(WValueRegister.FreqLevels, (low & 0xFFFF) | (high << 16), flush);
        }

        /// <summary>
        /// true selects the high range (20 V) of the channel.
        /// </summary>
        public void SetGains(bool ch1High, bool ch2High, bool ch3High, bool ch4High, bool flush)
        {
            WriteValue(WValueRegister.InputConfig, (ch1High ? 1u : 0) | (ch2High ? 2u : 0) | (ch3High ? 4u : 0) | (ch4High ? 8u : 0), flush);
        }

        public void SetChannelModes(EnumB380ChannelMode ch1, EnumB380ChannelMode ch2, EnumB380ChannelMode ch3, EnumB380ChannelMode ch4, bool flush)
        {
            WriteValue(WValueRegister.ChannelModes, (uint)ch1 | ((uint)ch2 << 2) | ((uint)ch3 << 4) | ((uint)ch4 << 6), flush);
        }
    }
}
