using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary> Плата АЦП B360-I (ICP): analog power of the sensors. </summary>
    public class B361ADCI : ADCDevice
    {
        public B361ADCI(FusedTransport transport) : base(transport)
        {
            DeviceType = EnumAMDeviceType.B361_ICP;
            DeviceID = AMHelper.PID(DeviceType);
        }

        /// <summary>
        /// Sent at once.
        /// </summary>
        public void SetPower(bool on)
        {
            _Protocol.Write(new W1Register(on ? W1Register.EnumConfig.PowerOn : W1Register.EnumConfig.PowerOff), true);
        }
    }
}
