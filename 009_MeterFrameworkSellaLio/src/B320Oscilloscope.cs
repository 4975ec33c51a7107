/*
 * Defines the B320 oscilloscope as an AMDevice on a FusedTransport. The constructor fixes its
 * device type, takes its product ID from that type and sets its EEPROM geometry.
 */
using System.Runtime.InteropServices;
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    [Guid("4A08CE57-BBA2-4A4A-B071-524567C49DFD")]
    public class B320Oscilloscope : AMDevice
    {
        #region Constructor

        public B320Oscilloscope(FusedTransport transport) : base(transport)
        {
            DeviceType = EnumAMDeviceType.B320_Oscilloscope;
            // AMHelper.PID indexes its table with DeviceType, so the type must be set first.
            DeviceID = AMHelper.PID(DeviceType);
            // 0x800 split into 0x100 blocks gives eight blocks.
            _EEPROMSize = 0x800;
            _EEPROMBlockSize = 0x100;
        }

        #endregion
    }
}
