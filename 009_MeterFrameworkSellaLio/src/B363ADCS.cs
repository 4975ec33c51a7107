/*
 * Reuses the B360ADCS behaviour for the B363 strain model, setting only its device type and its
 * derived ID.
 */
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    public class B363ADCS : B360ADCS
    {
        public B363ADCS(FusedTransport transport) : base(transport)
        {
            DeviceType = EnumAMDeviceType.B363_Strain;
            DeviceID = AMHelper.PID(DeviceType);
        }
    }
}
