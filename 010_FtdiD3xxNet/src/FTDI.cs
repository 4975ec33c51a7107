/*
 * Wraps the FTDI D3XX native library by loading it at run time and calling its exports through
 * typed delegates. The constructor loads the 32- or 64-bit library and stores each export address
 * in a field. Each device method checks the library handle and its main export pointer, turns that
 * pointer into a delegate and calls it. If either is missing, the method returns FT_OTHER_ERROR.
 * Devices are found with GetNumberOfDevices or GetDeviceList and opened with OpenBySerialNumber,
 * which keeps the handle in ftHandle. They are then used through Write and Read on fixed pipes and
 * released with Close.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FtdiD3xxNet
{
    public class FTDI
    {

        public enum FT_PIPE_TYPE
        {
            Control,
            Isochronous,
            Bulk,
            Interrupt,
        }


        /// <summary>
        /// The values are distinct powers of two, so they can be tested as bits of a flags word;
        /// for example 5 is Open plus Superspeed.
        /// </summary>
        public enum FT_FLAG
        {
            Open = 1,
            Hispeed = 2,
            Superspeed = 4,
        }


        /// <summary>
        /// Native calls return these codes directly as the delegate result, so each value must
        /// match the library's numeric code; FT_OK (0) is the only success value tested by this
        /// class.
        /// </summary>
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE = 1,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_IO_ERROR = 4,
            FT_INSUFFICIENT_RESOURCES = 5,
            FT_INVALID_PARAMETER = 6,
            FT_INVALID_BAUD_RATE = 7,
            FT_DEVICE_NOT_OPENED_FOR_ERASE = 8,
            FT_DEVICE_NOT_OPENED_FOR_WRITE = 9,
            FT_FAILED_TO_WRITE_DEVICE = 10,
            FT_EEPROM_READ_FAILED = 11,
            FT_EEPROM_WRITE_FAILED = 12,
            FT_EEPROM_ERASE_FAILED = 13,
            FT_EEPROM_NOT_PRESENT = 14,
            FT_EEPROM_NOT_PROGRAMMED = 15,
            FT_INVALID_ARGS = 16,
            FT_NOT_SUPPORTED = 17,
            FT_NO_MORE_ITEMS = 18,
            FT_TIMEOUT = 19,
            FT_OPERATION_ABORTED = 20,
            FT_RESERVED_PIPE = 21,
            FT_INVALID_CONTROL_REQUEST_DIRECTION = 22,
            FT_INVALID_CONTROL_REQUEST_TYPE = 23,
            FT_IO_PENDING = 24,
            FT_IO_INCOMPLETE = 25,
            FT_HANDLE_EOF = 26,
            FT_BUSY = 27,
            FT_NO_SYSTEM_RESOURCES = 28,
            FT_DEVICE_LIST_NOT_READY = 29,
            FT_DEVICE_NOT_CONNECTED = 30,
            FT_INCORRECT_DEVICE_PATH = 31,
            FT_OTHER_ERROR = 32,
        };
        /// <summary>
        /// Passed as the second argument of FT_Create to say how its string argument is matched.
        /// </summary>
        public enum FT_OPEN_BY
        {
            SERIAL_NUMBER = 1,
            DESCRIPTION = 2,
        }

        /// <summary>
        /// Device handle shared by OpenBySerialNumber, Close, Read and Write; zero means no device
        /// is open, and isOpen reports exactly that.
        /// </summary>
        private IntPtr ftHandle = IntPtr.Zero;
        /// <summary>
        /// Module handle of the loaded library; while it is zero every device method returns
        /// FT_OTHER_ERROR without calling anything.
        /// </summary>
        private IntPtr hFTD3XXDLL = IntPtr.Zero;

        /// <summary>
        /// Export addresses filled by FindFunctionPointers; one left at zero makes the method that
        /// needs it skip the call.
        /// </summary>
        private IntPtr pFT_CreateDeviceInfoList = IntPtr.Zero;
        private IntPtr pFT_GetDeviceInfoDetail = IntPtr.Zero;

        private IntPtr pFT_WritePipe = IntPtr.Zero;
        private IntPtr pFT_ReadPipe = IntPtr.Zero;
        private IntPtr pFT_Create = IntPtr.Zero;
        private IntPtr pFT_Close = IntPtr.Zero;
        private IntPtr pFT_SetPipeTimeout= IntPtr.Zero;
        private IntPtr pFT_FT_AbortPipe = IntPtr.Zero;

        /// <summary>
        /// Every delegate uses StdCall and must match its export's parameter list exactly, since
        /// GetDelegateForFunctionPointer cannot check the native signature.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_CreateDeviceInfoList(ref uint numdevs);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_Create(string pvArg, FT_OPEN_BY index, ref IntPtr ftHandle);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_Close(IntPtr ftHandle);


        /// <summary>
        /// The two byte arrays are buffers the library writes into; GetDeviceList passes 16 bytes
        /// for the serial number and 64 for the description.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_GetDeviceInfoDetail(uint index,
            ref uint flags,
            ref uint chiptype,
            ref uint id,
            ref uint locid,
            byte[] serialnumber,
            byte[] description,
            ref IntPtr ftHandle);


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_SetPipeTimeout(IntPtr ftHandle, byte ucPipeId, uint timeMs);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_ReadPipe(
            IntPtr ftHandle,
            byte pipeId,
            byte[] buffer,
            uint cnt,
            ref uint byteTransfer,
            IntPtr overlapping);


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_AbortPipe(IntPtr ftHandle, byte ucPipeId);



        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate FT_STATUS tFT_WritePipe(
            IntPtr ftHandle,
            byte pipeId,
            byte[] buffer,
            uint cnt,
            ref uint bytesTransfer,
            IntPtr overlapping);


        #region Constructors

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);


        [DllImport("kernel32.dll")]
        private static extern uint GetLastError();

        /// <summary>
        /// Constructor
        /// </summary>

        public FTDI()
        {
            try
            {
                // An 8-byte IntPtr means a 64-bit process, which can only load the 64-bit build of
                // the library; a 4-byte IntPtr loads the 32-bit one.
                hFTD3XXDLL = LoadLibrary(IntPtr.Size == 8 ? "FTD3xx64.dll" : "FTD3XX.dll");
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // No kernel32 (Mono on Linux): no D3XX library, so no devices.
                return;
            }
            // LoadLibrary reports failure by returning a null handle rather than throwing, so the
            // handle is checked here and GetLastError gives the reason.
            if (hFTD3XXDLL != IntPtr.Zero)
            {
                FindFunctionPointers();
            }
            else
            {
                Console.WriteLine(String.Format("Error load library : {0}",GetLastError()));
            }
        }
        #endregion

        /// <summary>
        /// Only the library module is released here; the device handle is released only through
        /// Close.
        /// </summary>
        ~FTDI() 
        {
            if (hFTD3XXDLL == IntPtr.Zero)
                return;
            FreeLibrary(hFTD3XXDLL);
            hFTD3XXDLL = IntPtr.Zero;
        }

        /// <summary>
        /// GetProcAddress returns a null pointer for a name it cannot find, so each field is either
        /// a usable address or zero, and callers check their own pointer before use.
        /// </summary>
        private void FindFunctionPointers()
        {
            pFT_CreateDeviceInfoList = GetProcAddress(hFTD3XXDLL, "FT_CreateDeviceInfoList");
            pFT_GetDeviceInfoDetail = GetProcAddress(hFTD3XXDLL, "FT_GetDeviceInfoDetail");

            pFT_ReadPipe = GetProcAddress(hFTD3XXDLL, "FT_ReadPipe");
            pFT_WritePipe = GetProcAddress(hFTD3XXDLL, "FT_WritePipe");

            pFT_Create = GetProcAddress(hFTD3XXDLL, "FT_Create");
            pFT_Close = GetProcAddress(hFTD3XXDLL, "FT_Close");

            pFT_SetPipeTimeout = GetProcAddress(hFTD3XXDLL, "FT_SetPipeTimeout");
            pFT_FT_AbortPipe = GetProcAddress(hFTD3XXDLL, "FT_AbortPipe");
        }


        /// <summary>
        /// The library writes the device count into count; on any early return count is left as the
        /// caller passed it.
        /// </summary>
        public FT_STATUS GetNumberOfDevices(ref uint count)
        {
            var status = FT_STATUS.FT_OTHER_ERROR;
            if (hFTD3XXDLL == IntPtr.Zero) return status;
            if (pFT_CreateDeviceInfoList != IntPtr.Zero)
            {
                var CreateDeviceInfoList = (tFT_CreateDeviceInfoList)Marshal.GetDelegateForFunctionPointer(
                    pFT_CreateDeviceInfoList, typeof(tFT_CreateDeviceInfoList));

                status = CreateDeviceInfoList(ref count);
            }
            else
            {
                Console.WriteLine("Not load CreateDeviceInfoList");
            }

            return status;
        }


        /// <summary>
        /// The caller supplies the array, which must hold at least as many entries as the library
        /// reports; otherwise the method returns the status from building the list and fills
        /// nothing. For example, two devices and a one-element array leave the array untouched.
        /// </summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] nodes)
        {
            var status = FT_STATUS.FT_OTHER_ERROR;
            var ind = 0;
            if (hFTD3XXDLL == IntPtr.Zero) return status;
            if (pFT_CreateDeviceInfoList != IntPtr.Zero && pFT_GetDeviceInfoDetail != IntPtr.Zero)
            {
                var CreateDeviceInfoList = (tFT_CreateDeviceInfoList)Marshal.GetDelegateForFunctionPointer(
                    pFT_CreateDeviceInfoList, typeof(tFT_CreateDeviceInfoList));
                var GetDeviceInfoDetail = (tFT_GetDeviceInfoDetail)Marshal.GetDelegateForFunctionPointer(
                    pFT_GetDeviceInfoDetail, typeof(tFT_GetDeviceInfoDetail));


                uint devCount = 0;
                status = CreateDeviceInfoList(ref devCount);
                if (devCount > 0)
                {
                    if (nodes.Length < devCount)
                    {
                        return status;
                    }

                    // Each entry is replaced with a new node, so entries from an earlier call are
                    // not reused; the status returned is that of the last node queried.
                    for (uint i = 0; i < devCount; i++)
                    {
                        // Fresh zeroed buffers per device keep one device's text from leaking into
                        // the next entry's string.
                        var tmpSerial = new byte[16];
                        var tmpDescription = new byte[64];
                        nodes[i] = new FT_DEVICE_INFO_NODE();

                        status = GetDeviceInfoDetail(
                            i,
                            ref nodes[i].Flags,
                            ref nodes[i].Type,
                            ref nodes[i].ID,
                            ref nodes[i].LocId,
                            tmpSerial,
                            tmpDescription,
                            ref nodes[i].ftHandle);


                        // The buffers are fixed-size and NUL-padded, so the decoded strings are
                        // cut at the first NUL; for example a serial buffer starting "ABC" then
                        // zeros becomes "ABC", while one with no NUL keeps all 16 characters.
                        nodes[i].Description = Encoding.ASCII.GetString(tmpDescription);
                        nodes[i].SerialNumber = Encoding.ASCII.GetString(tmpSerial);
                        ind = nodes[i].SerialNumber.IndexOf("\0");
                        if (ind != -1) nodes[i].SerialNumber = nodes[i].SerialNumber.Substring(0, ind);
                        ind = nodes[i].Description.IndexOf("\0");
                        if (ind != -1) nodes[i].Description = nodes[i].Description.Substring(0, ind);
                    }
                }
            }
            else
            {
                Console.WriteLine("GetDeviceList Error load");
            }

            return status;
        }

        /// <summary>
        /// Open device by serial number
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public FT_STATUS OpenBySerialNumber(string serialNumber)
        {
            var status = FT_STATUS.FT_OTHER_ERROR;
            if (hFTD3XXDLL == IntPtr.Zero) return status;
            if (pFT_Create != IntPtr.Zero)
            {
                var FT_Create = (tFT_Create)Marshal.GetDelegateForFunctionPointer(
                    pFT_Create, typeof(tFT_Create));

                // On success the library writes the new device handle straight into the ftHandle
                // field.
                status = FT_Create(serialNumber, FT_OPEN_BY.SERIAL_NUMBER, ref ftHandle);

                if (status != FT_STATUS.FT_OK) 
                    ftHandle = IntPtr.Zero;


                // Both pipes get their timeout set right after opening; each failure clears
                // ftHandle, so isOpen becomes false, and the status returned is that of the last
                // step run.
                var FT_SetPipeTimeout= (tFT_SetPipeTimeout)Marshal.GetDelegateForFunctionPointer(
                    pFT_SetPipeTimeout, typeof(tFT_SetPipeTimeout));

                // By USB endpoint numbering, 0x82 (bit 7 set) is IN endpoint 2, the pipe Read
                // uses, and 0x02 is OUT endpoint 2, the pipe Write uses; 100 is passed as the
                // timeMs argument.
                status = FT_SetPipeTimeout(ftHandle, 0x82, 100);

                if (status != FT_STATUS.FT_OK)
                    ftHandle = IntPtr.Zero;

                status=FT_SetPipeTimeout(ftHandle, 0x02, 100);
                if (status != FT_STATUS.FT_OK)
                    ftHandle = IntPtr.Zero;


            }
            else
            {
                Console.WriteLine("Not load FT_Create");
            }

            return status;
        }

        /// <summary>
        /// Close device
        /// </summary>
        /// <returns></returns>
        public FT_STATUS Close()
        {
            var status = FT_STATUS.FT_OTHER_ERROR;
            if (hFTD3XXDLL == IntPtr.Zero) return status;
            if (pFT_Close != IntPtr.Zero)
            {
                var FT_Close = (tFT_Close)Marshal.GetDelegateForFunctionPointer(
                    pFT_Close, typeof(tFT_Close));

                // The handle is cleared only when the library reports success, so after a failed
                // close isOpen still reports true and Close can be tried again.
                status = FT_Close(ftHandle);
                if (status == FT_STATUS.FT_OK) ftHandle = IntPtr.Zero;
            }
            else
            {
                Console.WriteLine("Not load FT_Close");
            }

            return status;
        }

        /// <summary>
        /// Send data to device
        /// </summary>
        /// <returns></returns>
        public FT_STATUS Write(byte[] writeBuf, uint writeByte, ref uint countByte)
        {
            var status = FT_STATUS.FT_OTHER_ERROR;
            if (hFTD3XXDLL == IntPtr.Zero) return status;
            if (pFT_WritePipe != IntPtr.Zero)
            {
                // With no open device the method returns FT_OTHER_ERROR without logging, leaving
                // countByte unchanged.
                if (ftHandle != IntPtr.Zero)
                {
                    try
                    {
                        // The delegate is rebuilt from the stored pointer on every call rather
                        // than cached in a field.
                        var FT_WritePipe = (tFT_WritePipe)Marshal.GetDelegateForFunctionPointer(
                            pFT_WritePipe, typeof(tFT_WritePipe));

                        status = FT_WritePipe(
                            ftHandle, 
                            0x02,
                            writeBuf,
                            writeByte,   
                            ref countByte, 
                            IntPtr.Zero);

                        // FT_OK and FT_IO_PENDING are returned unchanged. Any other status aborts
                        // pipe 0x02, and the write error is returned.
                        switch (status)
                        {
                            case FT_STATUS.FT_OK:
                                break;
                            case FT_STATUS.FT_IO_PENDING:
                                break;
                            default:
                            {
                                    var FT_AbortPipe = (tFT_AbortPipe)Marshal.GetDelegateForFunctionPointer(
                                        pFT_FT_AbortPipe, typeof(tFT_AbortPipe));

                                    // The abort result is discarded, so the caller always sees the
                                    // write's own status.
                                    FT_AbortPipe (ftHandle, 0x02);

                                     break;

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from marshalling or the native call are logged and then
                        // rethrown with their original stack trace.
                        Console.WriteLine(e);
                        throw;
                    }
               
                }
            }
            else
            {
                Console.WriteLine("Not Load WritePipe");
            }

            return status;
        }


        /// <summary>
        /// readBuffer must be at least readByte bytes long, since the library writes up to that
        /// many bytes into it; countByte receives the number actually read.
        /// </summary>
        public FT_STATUS Read(byte[] readBuffer, uint readByte, ref uint countByte)
        {
            var status = FT_STATUS.FT_OTHER_ERROR;
            if (hFTD3XXDLL == IntPtr.Zero) return status;
            if (pFT_ReadPipe != IntPtr.Zero)
            {
                if (ftHandle != IntPtr.Zero)
                {
                    var FT_ReadPipe = (tFT_ReadPipe)Marshal.GetDelegateForFunctionPointer(
                        pFT_ReadPipe, typeof(tFT_ReadPipe));


                    // Pipe 0x82 is the same IN endpoint whose timeout OpenBySerialNumber set.
                    status = FT_ReadPipe(
                        ftHandle,
                        0x82,
                        readBuffer,
                        readByte,
                        ref countByte,
                        IntPtr.Zero);

                    // Same handling as Write: a failed read aborts pipe 0x82 and returns the
                    // read error.
                    switch (status)
                    {
                        case FT_STATUS.FT_OK:
                            break;
                        case FT_STATUS.FT_IO_PENDING:
                            break;
                        default:
                            {
                                var FT_AbortPipe = (tFT_AbortPipe)Marshal.GetDelegateForFunctionPointer(
                                    pFT_FT_AbortPipe, typeof(tFT_AbortPipe));

                                FT_AbortPipe(ftHandle, 0x82);
                                break;
                            } 
                    }


                }
            }
            else
            {
                Console.WriteLine("Not Load WritePipe");
            }

            return status;
        }

        /// <summary>
        /// Reflects only the stored handle: it turns true after a successful open and false after a
        /// successful Close or any failure during opening.
        /// </summary>
        public bool isOpen 
        {
            get
            {
                if (ftHandle != IntPtr.Zero) return true;
                return false;
            }
        }

        /// <summary>
        /// Filled by GetDeviceList, one node per device index; its ftHandle is whatever the library
        /// reports for that entry and is separate from the class's own ftHandle.
        /// </summary>
        public class FT_DEVICE_INFO_NODE
        {
            public uint Flags;
            public uint Type;
            public uint ID;
            public uint LocId;
            public string SerialNumber;
            public string Description;
            public IntPtr ftHandle;
        }

        /// <summary>
        /// Holds one pipe's type, identifier, maximum packet size and interval.
        /// </summary>
        public class FT_PIPE_INFORMATION
        {
            public FT_PIPE_TYPE PipeType;
            public byte PipeId;
            public uint MaximumPacageSize;
            public byte Interval;
        }


        /// <summary>
        /// Field names follow the standard USB device descriptor.
        /// </summary>
        public class FT_DEVICE_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public uint bcdUSB;
            public byte bDeviceClass;
            public byte bDeviceSubClass;
            public byte bDeviceProtocol;
            public byte bMaxPacketSize0;
            public uint idVendor;
            public uint idProduct;
            public uint bcdDevice;
            public byte iManufacturer;
            public byte iProduct;
            public byte iSerialNumber;
            public byte bNumConfigurations;
        }

        /// <summary>
        /// Field names follow the standard USB configuration descriptor.
        /// </summary>
        public class FT_CONFIGURATION_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public uint wTotalLength;
            public byte bNumInterfaces;
            public byte bConfigurationValue;
            public byte iConfiguration;
            public byte bmAttributes;
            public byte MaxPower;
        }

        /// <summary>
        /// Field names follow the standard USB interface descriptor.
        /// </summary>
        public class FT_INTERFACE_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public byte bInterfaceNumber;
            public byte bAlternateSetting;
            public byte bNumEndpoints;
            public byte bInterfaceClass;
            public byte bInterfaceSubClass;
            public byte bInterfaceProtocol;
            public byte iInterface;
        }


    }
}
