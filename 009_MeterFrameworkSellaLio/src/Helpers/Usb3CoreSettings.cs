/*
 * Presents the USB3 device selection of a FusedTransport as UsbSettings, backed by its FtdUsb3
 * protocol. The device list and the selection both go through that protocol's SerialNumber.
 * Changing the selection first drops the current connection, then stores the new serial, then
 * tells the CoreSource that settings changed.
 */
using System;
using System.Collections.Generic;

using ValreNor.Transport;

using MeterFramework.SellaLio.Transport;
using MeterFramework.Core;

namespace MeterFramework.SellaLio.Helpers
{
    public class Usb3CoreSettings : UsbSettings
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="transport"></param>
        public Usb3CoreSettings(FusedTransport transport, CoreSource device)
        {
            _transport = transport;
            _device = device;
            // The FtdUsb3 protocol is fetched once, and both properties work on this one instance.
            _transportUsb = transport.GetProtocol<FtdUsb3>();
        }

        #region Свойства

        /// <summary>
        /// Список доступных устройств
        /// </summary>
        public override List<UsbDeviceInfo> listDevice
        {
            get
            {
                List<UsbDeviceInfo> list = new List<UsbDeviceInfo>();
                foreach (UsbDeviceInfo dev in _transportUsb.GetDeviceList())
                {
                    // An open device is listed only when its serial matches the selected one, so
                    // other open devices are left out while every closed device is offered.
                    if (dev.isOpen)
                    {
                        if (dev.SerialNumber.Equals(_transportUsb.SerialNumber))
                            list.Add(dev);
                    }
                    else
                        list.Add(dev);
                }
                return list;
            }
        }

        private String _selectedUsb
        {
            get { return _transportUsb.SerialNumber; }
            set
            {                
                // Disconnect runs first, so the old connection is closed before the serial it
                // belonged to is replaced.
                _transportUsb.Disconnect();
                _transportUsb.SerialNumber = value;
            }
        }

        /// <summary>
        /// @see SelectedUsbDevice
        /// </summary>
        public override String SelectedUsbDevice
        {
            get
            {
                return _selectedUsb;
            }
            set
            {
                _selectedUsb = value;                
                // The event is raised after the change, so handlers see the new serial.
                _device.EmitOnCoreUnitChangedEvent(EnumCoreUnitChangeType.SettingsChanged);
            }
        }

        #endregion

        #region Поля

        private FusedTransport _transport;
        private CoreSource _device;        
        private FtdUsb3 _transportUsb;

        #endregion
    }
}
