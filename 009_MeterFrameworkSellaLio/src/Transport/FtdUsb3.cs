/*
 * Drives a USB 3 device through the FTDI D3XX library behind the same ITransport contract as the
 * USB 2 class. SerialNumber picks the device, and Connect opens it when it is listed and not
 * already open. Read and Send move bytes under _locker and turn any non-OK status or short write
 * into IOException. GetDeviceList lists candidate devices that a caller can choose from before
 * setting SerialNumber.
 */
using System;
using ValreNor.Transport;
using System.Collections.Generic;
using System.IO;

namespace MeterFramework.SellaLio.Transport
{
    public class FtdUsb3 : ITransport
    {
        private FtdiD3xxNet.FTDI _devices;
        /// <summary>
        /// Substring filter for GetDeviceList; when it is null, every device is listed.
        /// </summary>
        public string SearchTypeDevice;
        private string _serialNumber;
        private readonly object _locker = new object();

        public FtdUsb3()
        {
            _devices = new FtdiD3xxNet.FTDI();
        }

        /// <summary>
        /// Not locked, unlike the transfer methods, and a failed device count gives an empty list.
        /// Here a device counts as open when Flags is exactly 1. For example, SearchTypeDevice "XY"
        /// keeps the serial "00XY12" and drops "00AB12".
        /// </summary>
        public List<UsbDeviceInfo> GetDeviceList()
        {
            List<UsbDeviceInfo> usbList = new List<UsbDeviceInfo>();

            uint deviceCount = 0;
            if (_devices.GetNumberOfDevices(ref deviceCount) != FtdiD3xxNet.FTDI.FT_STATUS.FT_OK)
            {
                return usbList;
            }

            FtdiD3xxNet.FTDI.FT_DEVICE_INFO_NODE[] deviceList = new FtdiD3xxNet.FTDI.FT_DEVICE_INFO_NODE[deviceCount];
            _devices.GetDeviceList(deviceList);

            foreach (var t in deviceList)
            {
                if ((SearchTypeDevice != null) && (t.SerialNumber.Contains(SearchTypeDevice)))
                {
                    usbList.Add(new UsbDeviceInfo(t.SerialNumber, t.Flags == 1));
                }
                else if( SearchTypeDevice== null)
                {
                    usbList.Add(new UsbDeviceInfo(t.SerialNumber, t.Flags == 1));
                }
            }

            return usbList;
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            // Closes the current handle before storing the new serial, so the next Connect opens
            // the chosen device.
            set
            {
                Disconnect();
                _serialNumber = value;
            }
        }

        /// <summary>
        /// Called from Connect under _locker. It returns true only when a listed device has exactly
        /// this serial and its flags are not 1; library errors give false.
        /// </summary>
        private bool IsOurDeviceConnect()
        {

            uint deviceCount = 0;

            if (_devices.GetNumberOfDevices(ref deviceCount) != FtdiD3xxNet.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            FtdiD3xxNet.FTDI.FT_DEVICE_INFO_NODE[] deviceList = new FtdiD3xxNet.FTDI.FT_DEVICE_INFO_NODE[deviceCount];
            if (_devices.GetDeviceList(deviceList) != FtdiD3xxNet.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            foreach (FtdiD3xxNet.FTDI.FT_DEVICE_INFO_NODE t in deviceList)
            {
                if ((t.SerialNumber.Equals(_serialNumber)) && (t.Flags != 1))
                {
                    return true;
                }
            }

            return false;
        }

        public void Connect()
        {
            lock (_locker)
            {
                if (_devices.isOpen)
                {
                    return;
                }
                // An absent or busy device leaves the handle closed without an error, and no baud
                // rate is set on this path, unlike the USB 2 class.
                if (IsOurDeviceConnect())
                {
                    if (_devices.OpenBySerialNumber(_serialNumber) != FtdiD3xxNet.FTDI.FT_STATUS.FT_OK)
                    {
                        throw new IOException("Ошибка подключения по USB");
                    }
                }
            }
        }

        public bool Connected {
            get
            {
                lock (_locker)
                {
                    return _devices.isOpen;
                }
            }
        }

        public void Disconnect()
        {
            lock (_locker)
            {
                _devices.Close();
            }
        }

        public object Locker { get {return _locker;} }

        public int Read(byte[] buffer, int offset, int size)
        {
            lock (_locker)
            {
                if (!_devices.isOpen)
                {
                    throw new IOException("Ошибка передачи данных: соединение потеряно");
                }

                UInt32 n = 0;
                 // Unlike the USB 2 transport this read does not wait for queued data first; the
                 // data is placed at offset.
                 byte[] data = new byte[size];
                 FtdiD3xxNet.FTDI.FT_STATUS status = _devices.Read(data, (UInt32) size, ref n);
                if (status != FtdiD3xxNet.FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException(string.Format("Ошибка передачи данных: {0}", status));
                }
                // Copies only the n bytes that were read into buffer at offset and returns n,
                // which can be less than size.
                Array.Copy(data, 0, buffer, offset, (int)n);
                return (int)n;
            }
        }
        public byte[] Read(int size)
        {
            lock (_locker)
            {
                if (!_devices.isOpen)
                {
                    throw new IOException("Ошибка передачи данных: соединение потеряно");
                }

                byte[] inputOutputBuffer = new byte[size];
                UInt32 n = 0;
                FtdiD3xxNet.FTDI.FT_STATUS status = _devices.Read(inputOutputBuffer, (UInt32) size, ref n);
                if (status != FtdiD3xxNet.FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException(string.Format("Ошибка передачи данных: {0}", status));
                }
                // Returns only the bytes n reports were read.
                Array.Resize(ref inputOutputBuffer, (int)n);
                return inputOutputBuffer;
            }
        }
        public void Send(byte[] buffer, int offset, int size)
        {
            lock (_locker)
            {
                if (!_devices.isOpen)
                {
                    throw new IOException("Ошибка передачи данных: соединение потеряно");
                }

                // Copies the requested slice into a new array so that the write starts at index 0.
                byte[] data = new byte[size];
                Array.Copy(buffer, offset, data, 0, size);

                UInt32 bytesWritten = 0;
                FtdiD3xxNet.FTDI.FT_STATUS status = _devices.Write(data, (UInt32)size, ref bytesWritten);
                if (status != FtdiD3xxNet.FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException(string.Format("Ошибка передачи данных: {0}", status));
                }
                // A short write is reported as an IOException that gives both counts.
                if (bytesWritten != size)
                {
                    throw new IOException(
                        string.Format("Ошибка передачи данных: Передано только {0} из {1}", bytesWritten, size));
                }
            }
        }

        public void DiscardInBuffer()
        {
        }
        public int Available {
            get;
        }
        public TypeProtocol GetTypeProtocol()
        {
            return TypeProtocol.USB3;
        }
    }
}
