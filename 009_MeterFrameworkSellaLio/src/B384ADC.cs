/*
 * Subclass of B380ADC whose constructor replaces DeviceType with B384_ADC and derives DeviceID
 * from it through AMHelper.PID.
 */
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    public class B384ADC : B380ADC
    {
        public B384ADC(FusedTransport transport)
            : base(transport)
        {
            DeviceType = EnumAMDeviceType.B384_ADC;
            DeviceID = AMHelper.PID(DeviceType);
        }
    }
}
