/*
 * Base for USB device selection; unless a subclass overrides it, listDevice is always null and
 * SelectedUsbDevice is plain storage.
 */
using System;
using System.Collections.Generic;

using ValreNor.Transport;

namespace MeterFramework.SellaLio.Helpers
{
    public class UsbSettings
    {
        public virtual List<UsbDeviceInfo> listDevice { get; }

        public virtual String SelectedUsbDevice { get; set; }               
    }
}
