/*
 * Reuses the B361ADCI behaviour for the B362, setting only its device type and the ID derived from
 * it.
 */
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    public class B362ICP : B361ADCI
    {
        public B362ICP(FusedTransport transport) : base(transport)
        {
            // The type is set first because the device ID is computed from it.
            DeviceType = EnumAMDeviceType.B362_ICP;
            DeviceID = AMHelper.PID(DeviceType);
        }
    }
}
