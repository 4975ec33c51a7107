// Stand-in for FTD2XX_NET.FTDI, FTDI's managed wrapper of the D2XX USB driver (not served here). Only the members
// 009's FtdUsb2 calls. The USB devices it lists are the device stand-ins, reached over loopback TCP: the environment
// variable FTD2XX_DEVICES lists them as "serial|description|host:port" entries separated by ';', e.g.
// "B384001|B-384 ADC B|127.0.0.1:26737". Opening a device connects to its host:port; the bytes written and read are
// the device's byte stream.

using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            /// <summary>
            /// The real enum also has the members numbered 8 through 16, which this stub leaves
            /// out; FT_OTHER_ERROR keeps its real value of 17.
            /// </summary>
            FT_OTHER_ERROR = 17
        }

        /// <summary>
        /// The real node also carries Type, ID, LocId and ftHandle fields. This stub fills only
        /// Flags, SerialNumber and Description, and sets only the open bit in Flags.
        /// </summary>
        public class FT_DEVICE_INFO_NODE
        {
            /// <summary>Bit 0 set: the device is open.</summary>
            public uint Flags;
            public string SerialNumber;
            public string Description;
        }

        /// <summary>The environment variable that lists the devices.</summary>
        public const string DevicesVariable = "FTD2XX_DEVICES";

        /// <summary>How long a read waits for the bytes asked for, like a D2XX read timeout.</summary>
        private const int ReadTimeout = 5000;

        // Devices open in this process, by serial number: D2XX reports them as open to every handle.
        private static readonly HashSet<string> _OpenSerials = new HashSet<string>();

        private TcpClient _Client;
        private NetworkStream _Stream;
        private string _Serial;

        private struct Device
        {
            public string Serial;
            public string Description;
            public string Host;
            public int Port;
        }

        private static List<Device> ListDevices()
        {
            var list = new List<Device>();
            string text = Environment.GetEnvironmentVariable(DevicesVariable);
            if (string.IsNullOrEmpty(text))
                return list;
            foreach (string entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('|');
                if (parts.Length != 3)
                    continue;
                int colon = parts[2].LastIndexOf(':');
                if (colon < 0 || !int.TryParse(parts[2].Substring(colon + 1), out int port))
                    continue;
                list.Add(new Device { Serial = parts[0], Description = parts[1], Host = parts[2].Substring(0, colon), Port = port });
            }
            return list;
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)ListDevices().Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            List<Device> devices = ListDevices();
            if (devicelist.Length < devices.Count)
                return FT_STATUS.FT_INVALID_PARAMETER;
            lock (_OpenSerials)
            {
                for (int i = 0; i < devices.Count; i++)
                {
                    devicelist[i] = new FT_DEVICE_INFO_NODE
                    {
                        SerialNumber = devices[i].Serial,
                        Description = devices[i].Description,
                        Flags = _OpenSerials.Contains(devices[i].Serial) ? 1u : 0u
                    };
                }
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            if (IsOpen)
                return FT_STATUS.FT_OTHER_ERROR;
            foreach (Device device in ListDevices())
            {
                if (device.Serial != serialnumber)
                    continue;
                lock (_OpenSerials)
                {
                    if (_OpenSerials.Contains(serialnumber))
                        return FT_STATUS.FT_DEVICE_NOT_OPENED;
                    var client = new TcpClient();
                    try
                    {
                        client.Connect(device.Host, device.Port);
                    }
                    catch (SocketException)
                    {
                        client.Close();
                        return FT_STATUS.FT_DEVICE_NOT_OPENED;
                    }
                    client.NoDelay = true;
                    _Client = client;
                    _Stream = client.GetStream();
                    _Serial = serialnumber;
                    _OpenSerials.Add(serialnumber);
                    return FT_STATUS.FT_OK;
                }
            }
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        /// <summary>The byte stream of the stand-in has no baud rate; any positive rate is accepted.</summary>
        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            if (!IsOpen)
                return FT_STATUS.FT_INVALID_HANDLE;
            return BaudRate == 0 ? FT_STATUS.FT_INVALID_BAUD_RATE : FT_STATUS.FT_OK;
        }

        public bool IsOpen
        {
            get { return _Client != null; }
        }

        public FT_STATUS Close()
        {
            if (!IsOpen)
                return FT_STATUS.FT_INVALID_HANDLE;
            _Client.Close();
            _Client = null;
            _Stream = null;
            lock (_OpenSerials)
                _OpenSerials.Remove(_Serial);
            _Serial = null;
            return FT_STATUS.FT_OK;
        }

        /// <summary>The bytes waiting to be read; FT_IO_ERROR once the device has gone.</summary>
        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
        {
            RxQueue = 0;
            if (!IsOpen)
                return FT_STATUS.FT_INVALID_HANDLE;
            try
            {
                int available = _Client.Available;
                if (available == 0 && _Client.Client.Poll(0, SelectMode.SelectRead))
                    return FT_STATUS.FT_IO_ERROR;
                RxQueue = (uint)available;
                return FT_STATUS.FT_OK;
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        /// <summary>Waits until numBytesToRead bytes have arrived or the read timeout has passed.</summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (!IsOpen)
                return FT_STATUS.FT_INVALID_HANDLE;
            if (dataBuffer.Length < numBytesToRead)
                return FT_STATUS.FT_INVALID_PARAMETER;
            // The deadline is always ReadTimeout from now. The real class has a SetTimeouts method
            // for changing the read timeout; this stub does not.
            DateTime deadline = DateTime.Now.AddMilliseconds(ReadTimeout);
            try
            {
                while (numBytesRead < numBytesToRead)
                {
                    int wait = (int)(deadline - DateTime.Now).TotalMilliseconds;
                    if (wait <= 0 || !_Client.Client.Poll(wait * 1000, SelectMode.SelectRead))
                        break;
                    int read = _Stream.Read(dataBuffer, (int)numBytesRead, (int)(numBytesToRead - numBytesRead));
                    if (read == 0)
                        return FT_STATUS.FT_IO_ERROR;
                    numBytesRead += (uint)read;
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// On any success the whole count is reported as written, because the stub has no write
        /// timeout. With D2XX, a write timeout can leave fewer bytes written.
        /// </summary>
        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (!IsOpen)
                return FT_STATUS.FT_INVALID_HANDLE;
            try
            {
                _Stream.Write(dataBuffer, 0, numBytesToWrite);
            }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }
    }
}
