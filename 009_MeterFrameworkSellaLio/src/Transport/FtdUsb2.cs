/*
 * Drives a USB 2 device through the FTDI D2XX library as an ITransport. One FTDI handle is shared
 * by all members. Connect, Disconnect, Connected, Read, Send and GetListConnectedDevices all take
 * _locker, which Locker exposes so that callers can hold the same lock around several calls.
 * Connect opens the device whose serial number equals SerialNumberSearch only when that device is
 * listed and not already open, and then sets 115200 baud. Non-OK library statuses become
 * IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValreNor.Transport;
using FTD2XX_NET;

namespace MeterFramework.SellaLio.Transport
{
    public class FtdUsb2 : ITransport
    {
        private readonly FTDI _devices;
        private readonly object _locker = new object();
        private string _serialNumberSearch;

        /// <summary>
        /// Device description that GetListConnectedDevices must match exactly; when it is null,
        /// that method returns an empty list.
        /// </summary>
        public string DescriptionSeach;

        public FtdUsb2()
        {
            _devices = new FTDI();
        }

        public string SerialNumberSearch
        {
            get { return _serialNumberSearch; }
            // Closes any open handle before changing the serial, so the next Connect opens the
            // newly chosen device.
            set
            {
                Disconnect();
                _serialNumberSearch = value;
            }
        }

        /// <summary>
        /// Called from Connect with _locker already held. It returns true only when the library
        /// lists a device with the wanted serial whose open flag is clear; a null search serial or
        /// any library error gives false.
        /// </summary>
        private bool IsOurDeviceConnect()
        {
            uint deviceCount = 0;
            if (_devices.GetNumberOfDevices(ref deviceCount) != FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            FTDI.FT_DEVICE_INFO_NODE[] deviceList = new FTDI.FT_DEVICE_INFO_NODE[deviceCount];
            if (_devices.GetDeviceList(deviceList) != FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            foreach (FTDI.FT_DEVICE_INFO_NODE t in deviceList)
            {
                if ((_serialNumberSearch != null) && (t.SerialNumber.Equals(_serialNumberSearch)) && !isDeviceOpen(t.Flags))
                {
                    return true;
                }
            }

            return false;
        }

        public List<UsbDeviceInfo> GetListConnectedDevices()
        {
            lock (_locker)
            {
                List<UsbDeviceInfo> devices = new List<UsbDeviceInfo>();

                uint deviceCount = 0;
                if (_devices.GetNumberOfDevices(ref deviceCount) != FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException("Ошибка подключения по USB");
                }

                FTDI.FT_DEVICE_INFO_NODE[] deviceList = new FTDI.FT_DEVICE_INFO_NODE[deviceCount];
                if (_devices.GetDeviceList(deviceList) != FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException("Ошибка подключения по USB");
                }

                foreach (FTDI.FT_DEVICE_INFO_NODE t in deviceList)
                {
                    // do not use D3XX device
                    if (!t.SerialNumber.Contains("A") && (DescriptionSeach != null) && (DescriptionSeach.Equals(t.Description)))
                    {
                        // An entry is kept only when DescriptionSeach is set and equals the device
                        // description; its open state comes from bit 0 of the flags.
                        devices.Add(new UsbDeviceInfo(t.SerialNumber, isDeviceOpen(t.Flags)));
                    }
                }

                return devices;
            }
        }

        /// <summary>
        /// Bit 0 of the device node flags marks a device that is already open.
        /// </summary>
        private bool isDeviceOpen(uint flag)
        {
            return (flag & 0x1) == 0x1;
        }

        public void Connect()
        {
            lock (_locker)
            {
                if (_devices.IsOpen)
                {
                    return;
                }

                // When the device is absent or already opened elsewhere, Connect returns without
                // opening anything and without an error, so Connected stays false.
                if (IsOurDeviceConnect())
                {
                    if (_devices.OpenBySerialNumber(_serialNumberSearch) != FTDI.FT_STATUS.FT_OK)
                    {
                        throw new IOException("Ошибка подключения по USB");
                    }
                    _devices.SetBaudRate(115200);
                }
            }
        }

        public bool Connected
        {
            get
            {
                lock (_locker)
                {
                    return _devices.IsOpen;
                }
            }
        }

        public void Disconnect()
        {
            lock (_locker)
            {
                // Calls Close whether or not a handle is open.
                _devices.Close();
            }
        }

        public object Locker{get { return _locker; }}

        public int Read(byte[] buffer, int offset, int size)
        {
            lock (_locker)
            {
                if (!_devices.IsOpen)
                {
                    throw new IOException("Ошибка передачи данных: соединение потеряно");
                }

                // The wait below runs inside the lock, so every other locked call on this
                // transport blocks until data arrives.
                uint BytesToRead = 0;
                uint bytesReturned = 0;

                // Busy-waits with no timeout until at least one byte is queued, then reads at most
                // size bytes. Data is written into buffer starting at offset.
                while (bytesReturned == 0)
                {
                    _devices.GetRxBytesAvailable(ref bytesReturned);
                }

                byte[] input = new byte[size];
                // Reads into a temporary array, then copies only the count the library reports
                // into buffer at offset; that count is returned and can be less than size.
                FTDI.FT_STATUS status = _devices.Read(input, (uint)size, ref BytesToRead);
                if (status != FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException(string.Format("Ошибка передачи данных: {0}", status));
                }
                Array.Copy(input, 0, buffer, offset, (int)BytesToRead);
                return (int)BytesToRead;
            }
        }

        public byte[] Read(int size)
        {
            lock (_locker)
            {
                if (!_devices.IsOpen)
                {
                    throw new IOException("Ошибка передачи данных: соединение потеряно");
                }

                byte[] input = new byte[size];

                uint bytesRead = 0;
                uint bytesReturned = 0;

                while (bytesReturned == 0)
                {
                    _devices.GetRxBytesAvailable(ref bytesReturned);
                }

                // Returns only the bytes that arrived.
                FTDI.FT_STATUS status = _devices.Read(input, (uint)size, ref bytesRead);
                if (status != FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException(string.Format("Ошибка передачи данных: {0}", status));
                }
                Array.Resize(ref input, (int)bytesRead);
                return input;
            }
        }
        public void Send(byte[] buffer, int offset, int size)
        {
            lock (_locker)
            {
                if (!_devices.IsOpen)
                {
                    throw new IOException("Ошибка передачи данных: соединение потеряно");
                }

                // Copies the requested slice into a new array so that the write starts at index 0.
                byte[] data = new byte[size];
                Array.Copy(buffer, offset, data, 0, size);

                uint bytesWritten = 0;
                FTDI.FT_STATUS status = _devices.Write(data, size, ref bytesWritten);
                if (status != FTDI.FT_STATUS.FT_OK)
                {
                    throw new IOException(string.Format("Ошибка передачи данных: {0}", status));
                }
                // A write that succeeds but transfers fewer than size bytes is also reported as an
                // IOException, giving both counts.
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
            return TypeProtocol.USB2;
        }
    }
}
