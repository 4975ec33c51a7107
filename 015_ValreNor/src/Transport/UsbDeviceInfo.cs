/*
 * Pairs a USB device serial number with an open flag; ToString returns only the serial number, so
 * lists show it directly.
 */
namespace ValreNor.Transport
{
    public class UsbDeviceInfo
    {
        public string SerialNumber;
        public bool isOpen;
        public UsbDeviceInfo(string serialNumber, bool isOpen)
        {
            SerialNumber = serialNumber;
            this.isOpen = isOpen;
        }

        public override string ToString()
        {
            return SerialNumber;
        }
    }
}
