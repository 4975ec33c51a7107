/*
 * Subclass of B361ADCI whose constructor runs the base setup, then replaces DeviceType with
 * B363_Alm2 and derives DeviceID from it through AMHelper.PID.
 */
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Deside for gen2 in usb2
    /// </summary>
    public class B363Alm2 : B361ADCI
    {
        public B363Alm2(FusedTransport transport)
            : base(transport)
        {
            DeviceType = EnumAMDeviceType.B363_Alm2;
            DeviceID = AMHelper.PID(DeviceType);
        }
    }
}
