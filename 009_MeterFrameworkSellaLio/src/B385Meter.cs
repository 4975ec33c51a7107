/*
 * Subclass of B382Meter whose constructor replaces DeviceType with B385_Multimeter and derives
 * DeviceID from it through AMHelper.PID.
 */
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    public class B385Meter : B382Meter
    {
        public B385Meter(FusedTransport transport)
            : base (transport)
        {
            DeviceType = EnumAMDeviceType.B385_Multimeter;
            DeviceID = AMHelper.PID(DeviceType);
        }
    }
}
