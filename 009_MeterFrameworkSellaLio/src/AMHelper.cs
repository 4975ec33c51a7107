using System;




namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Helper class for Solrozo Meters
    /// </summary>
    public class AMHelper
    {
        /// <summary>
        /// Indexed by (byte)EnumAMDeviceType. DeviceType returns the first index whose PID matches,
        /// so a value listed more than once always maps to its lowest index.
        /// </summary>
        private static UInt16[] _PIDs = { 0x0000, 0x0320, 0x0330, 0x0340, 0x0380, 0x0360, 0x0361, 0x0390, 0x0382, 0x0362, 0x0384, 0x0362, 0x0385, 0x0386, 0x0363, 0x0391, 0x0362, 0x0363, 0x0000 };

        /// <summary>
        /// Evaluates Product ID for the device type and returns it as word 
        /// </summary>
        /// <param name="devType"> Device Type</param>
        /// <returns></returns>
        public static UInt16 PID(EnumAMDeviceType devType) => _PIDs[(byte)devType];

        /// <summary>
        /// Converts Product ID to device type
        /// </summary>
        /// <param name="pid">Product Id</param>
        /// <returns></returns>
        public static EnumAMDeviceType DeviceType(UInt16 pid)
        {
            // Only indices 1–15 are searched, so the entries at 0 and 16-18 are never returned.
            for (byte i = 1; i <= 15; i++)
            {
                if (pid == _PIDs[i])
                    return (EnumAMDeviceType)i;
            }
            // Any PID that is not found falls through to Unknown.
            return EnumAMDeviceType.Unknown;
        }

        public static string GetUsbDescription(EnumAMDeviceType type)
        {
            // Every type not listed in the switch keeps this value.
            string res = "NotSupportUsb";
            switch (type)
            {
                case EnumAMDeviceType.B384_ADC:
                    res = "B-384 ADC B";
                    break;
                case EnumAMDeviceType.B362_Alm2:
                    res = "B-362 ADC B";
                    break;
                case EnumAMDeviceType.B385_Multimeter:
                    res = "B-385 IU Meter B";
                    break;
                case EnumAMDeviceType.B363_Alm2:
                    res = "B-363 ADC B";
                    break;
            }
            return res;
        }
    }
}
