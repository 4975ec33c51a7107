using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Back compatibility B360A analog card in usb2
    /// </summary>
    public class B362Alm2 : B360ADCS
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="transport"></param>
        public B362Alm2(FusedTransport transport)
            : base(transport)
        {
            // Sets this variant's type and derived device ID after the base constructor has run.
            DeviceType = EnumAMDeviceType.B362_Alm2;
            DeviceID = AMHelper.PID(DeviceType);
        }
    }
}
