using System;

using ValreNor;

using MeterFramework.SellaLio.ControlProtocols;
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Base of the AM family drivers (register map in MeterFramework/SellaLioRegisters.cs): identity, lock,
    /// the collected writes of the protocol and the EEPROM.
    /// </summary>
    public class AMDevice
    {
        protected AMDevice(FusedTransport transport)
        {
            if (transport == null)
                throw new ArgumentNullException(nameof(transport));

            _Transport = transport;
            _Protocol = new RegistersProtocolW32R16(transport);
            DeviceType = EnumAMDeviceType.Unknown;
            DeviceID = AMHelper.PID(DeviceType);
        }

        /// <summary>
        /// Тип устройства; the subclass sets it with the matching DeviceID.
        /// </summary>
        public EnumAMDeviceType DeviceType { get; protected set; }

        /// <summary>
        /// The type ID R14 reports for this device.
        /// </summary>
        public UInt16 DeviceID { get; protected set; }

        protected readonly FusedTransport _Transport;
        protected readonly RegistersProtocolW32R16 _Protocol;

        /// <summary>
        /// EEPROM size and the block R9 reads at once, in bytes.
        /// </summary>
        protected int _EEPROMSize = 1024;
        protected int _EEPROMBlockSize = 128;

        /// <summary>
        /// Reads R14 over the transport's current link without a driver, e.g. to see that the device still answers.
        /// </summary>
        public static R14Register GetIDs(FusedTransport transport)
        {
            var r14 = new R14Register();
            new RegistersProtocolW32R16(transport).Read(r14);
            return r14;
        }

        public R14Register GetIDs()
        {
            var r14 = new R14Register();
            _Protocol.Read(r14);
            return r14;
        }

        public R6Register GetInfo()
        {
            var r6 = new R6Register();
            _Protocol.Read(r6);
            return r6;
        }

        public void ClearProtocol()
        {
            _Protocol.Clear();
        }

        public void FlushProtocol()
        {
            _Protocol.Flush();
        }

        public void SetLockData(UInt32 lockData, bool flush)
        {
            _Protocol.Write(new W12Register(lockData), flush);
        }

        protected void DoAction(EnumAMAction action, bool flush)
        {
            _Protocol.Write(new W0Register(action), flush);
        }

        protected void WriteValue(byte number, UInt32 value, bool flush)
        {
            _Protocol.Write(new WValueRegister(number, value), flush);
        }

        /// <summary>
        /// The calibration table kept in the EEPROM (CalibrationCollection, version 1). A blank or damaged image
        /// leaves every entry at gain 1, offset 0.
        /// </summary>
        protected CalibrationCollection ReadCalibrationCollection(int channelCount, int rangeCount)
        {
            var calibrations = new CalibrationCollection(channelCount, rangeCount);
            var result = calibrations.ParseV1(ReadEEPROM());
            if (result != CalibrationCollection.EnumParseResult.OK)
            {
                MessageLib.OutputException(new System.IO.InvalidDataException(DeviceType + ": калибровки не прочитаны (" + result + ")"));
                calibrations = new CalibrationCollection(channelCount, rangeCount);
            }
            return calibrations;
        }

        /// <summary>
        /// The whole EEPROM, read block by block.
        /// </summary>
        protected byte[] ReadEEPROM()
        {
            var image = new byte[_EEPROMSize];
            for (int address = 0; address < _EEPROMSize; address += _EEPROMBlockSize)
            {
                WriteValue(WValueRegister.EEPROMAddress, (UInt32)address, false);
                var r9 = new R9Register(_EEPROMBlockSize / 2);
                _Protocol.Read(r9);
                Buffer.BlockCopy(r9.Data, 0, image, address, Math.Min(_EEPROMBlockSize, _EEPROMSize - address));
            }
            return image;
        }
    }
}
