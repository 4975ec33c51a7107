using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary> Плата АЦП B360-S (тензометрическая): gains and offset per channel, analog power. </summary>
    public class B360ADCS : ADCDevice
    {
        public B360ADCS(FusedTransport transport) : base(transport)
        {
            DeviceType = EnumAMDeviceType.B360_Strain;
            DeviceID = AMHelper.PID(DeviceType);
        }

        /// <summary>
        /// Amplifier of channel ch (0-3): the two gain codes and the offset code.
        /// </summary>
        public void SetChannel(byte gain0, byte gain1, byte offset, int ch)
        {
            WriteValue(WValueRegister.ChannelSetting, gain0 | ((uint)gain1 << 8) | ((uint)offset << 16) | ((uint)ch << 24), false);
        }

        public void SetPower(bool on, bool flush)
        {
            _Protocol.Write(new W1Register(on ? W1Register.EnumConfig.PowerOn : W1Register.EnumConfig.PowerOff), flush);
        }
    }
}
