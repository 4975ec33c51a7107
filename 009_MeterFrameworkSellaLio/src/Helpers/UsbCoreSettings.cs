/*
 * Presents the USB2 device selection of a FusedTransport as UsbSettings, backed by its FtdUsb2
 * protocol. The device list and the selection both use that protocol's SerialNumberSearch.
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
    /// <summary>
    /// Класс, который представляет настрройку для USB2. Порядковый номер устройства.
    /// </summary>
    public class UsbCoreSettings : UsbSettings
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="transport"></param>
        public UsbCoreSettings(FusedTransport transport, CoreSource device)
        {
            _transport = transport;
            _device = device;
            // The FtdUsb2 protocol is fetched once, and both properties work on this one instance.
            _transportUsb = transport.GetProtocol<FtdUsb2>();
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
                foreach (UsbDeviceInfo dev in _transportUsb.GetListConnectedDevices())
                {
                    // An open device is kept only when its serial equals SerialNumberSearch, so
                    // other open devices are left out while every closed device is listed.
                    if (dev.isOpen)
                    {
                        if (dev.SerialNumber.Equals(_transportUsb.SerialNumberSearch))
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
            get { return _transportUsb.SerialNumberSearch; }
            set
            {               
                // Disconnect runs first, so the old connection is closed before the serial it
                // belonged to is replaced.
                _transportUsb.Disconnect();
                _transportUsb.SerialNumberSearch = value;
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
        private FtdUsb2 _transportUsb;

        #endregion
    }
}
