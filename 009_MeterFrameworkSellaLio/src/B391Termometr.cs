using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Back compatibility B390E termometer in usb2
    /// </summary>
    public class B391Termometr : B390Termometer
    {
        public B391Termometr(FusedTransport transport)
            : base(transport)
        {
            // Sets this variant's type and derived ID after the base constructor runs.
            DeviceType = EnumAMDeviceType.B391_Termo;
            DeviceID = AMHelper.PID(DeviceType);
        }
    }
}
