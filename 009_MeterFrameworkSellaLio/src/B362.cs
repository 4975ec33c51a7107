/*
 * Describes the B362 ADC board on top of B360ADCS, setting its device type, the ID derived from
 * it, and its EEPROM geometry.
 */
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary> Плата АЦП. </summary>
    public class B362 : B360ADCS
    {
        /// <param name="transport"> Транспорт. </param>
        public B362(FusedTransport transport) :
            base(transport)
        {
            DeviceType = EnumAMDeviceType.B362;
            DeviceID = AMHelper.PID(DeviceType);

            // 2048 bytes in 256-byte blocks gives 8 blocks.
            _EEPROMSize = 2048;
            _EEPROMBlockSize = 256;
        }
    }
}
