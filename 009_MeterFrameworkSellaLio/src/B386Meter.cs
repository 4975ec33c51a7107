/*
 * Drives a device through numbered 32-bit registers: each nested W* class packs settings into a
 * word that is written with SendAndPrepare, and each R* class is filled by SendAndRead or ReadData
 * and then decodes bits from that word. The setting methods each write one register at once. Start
 * resets and starts the device, WaitMeans polls status until the end flag is set, and GetData
 * reads samples that can span the two memories Mem12 and Mem34. The control and config register
 * objects are shared across calls, and each command write replaces the whole word. ReadCollibrate
 * loads the two-entry calibration array that GetCalibration returns.
 */
using System;
using System.Linq;
using MeterFramework.SellaLio.ControlProtocols;
using MeterFramework.SellaLio.Transport;
using MeterFramework.Core.ControlProtocols;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// All device access goes through _protocol; only the control and config register objects and
    /// the calibration array persist between calls.
    /// </summary>
    public class B386Meter
    {
        // Protocols
        private readonly RegistersProtocolW32R32Usb _protocol;

        public EnumAMDeviceType DeviceType;

        /// <summary>
        /// Register classes
        /// </summary>
        #region REGISTER CLASSES

        public class WControlRegister : Register<uint>
        {
            /// <summary>
            /// Register address 0, one word; assigning Action writes the chosen command as the
            /// entire word.
            /// </summary>
            public WControlRegister(ActionControl action) :
                base((byte)0, 1)
            {
                this.Action = action;
            }

            public WControlRegister() :
                base((byte)0, 1)
            {
            }
            public enum ActionControl
            {
                // Reset
                Reset = 0x00000001,
                // Init memory
                InitMem = 0x00000002,
                Start = 0x00000004,
                Stop = 0x00000008,
                LoadConstant = 0x00000020
            }

            private ActionControl action;

            public ActionControl Action
            {
                get { return action; }
                // Replaces the whole word instead of OR-ing into it, so each write carries exactly
                // one command; the shared control object depends on this to send Reset and then
                // Start as separate commands.
                set
                {
                    this.action = value;
                    this.Data[0] = Convert.ToUInt32(value);
                }
            }
        }

        /// <summary>
        /// Register address 1, one word. Options come as set/clear pairs of separate bits, so
        /// switching something off needs its own bit rather than a zero.
        /// </summary>
        public class WConfigRegister : Register<uint>
        {
            public WConfigRegister() :
                base((byte)1, 1)
            {
            }

            public WConfigRegister(ActionConfig action) :
                base((byte)1, 1)
            {
                this.Action = action;
            }

            public enum ActionConfig
            {
                SetMemOtd = 0x00000001,
                ClearMemOtd = 0x00000002,

                EnableCh1 = 0x00000004,
                DisableCh1 = 0x00000008,

                EnableCh2 = 0x00000010,
                DisableCh2 = 0x00000020,

                SyncNormal = 0x00000040,
                SyncAuto = 0x00000080,

                SetPhyReset = 0x00000100,
                ClrPhyReset = 0x00000200,

                EnableLogger = 0x00000100,
                DisableLogger = 0x00000200,

                DataEmulation = 0x00000400,
                DisableDataEmulation = 0x00000800
            } ;
            
            private ActionConfig action;

            public ActionConfig Action
            {
                get { return action; }

                // Overwrites the word with a single option, dropping any bits set earlier.
                set
                {

                    this.Data[0] = Convert.ToUInt32(value);
                    action = value;
                }
            }

            /// <summary>
            /// ORs all given options into a fresh word and stores it in Data without updating
            /// Action; for example EnableCh1 and DisableCh2 give 0x04 | 0x20 = 0x24. Bits from
            /// earlier writes are not kept, and an empty list would give 0.
            /// </summary>
            public void SetManyAction(params ActionConfig[] configs)
            {
                uint stateMask = 0;
                foreach (ActionConfig cnfg in configs)
                    stateMask |= Convert.ToUInt32(cnfg);
                this.Data[0] = stateMask;
            }
        }

        /// <summary>
        /// Register address 2. Bit 30 (Mem12) or bit 31 (Mem34) picks the memory, and the low 24
        /// bits hold the word address that GetData writes before reading that memory.
        /// </summary>
        public class WWritePointerRegister : Register<uint>
        {
            public static uint Mem12 = 0x40000000;
            public static uint Mem34 = 0x80000000;

            public WWritePointerRegister() :
                base((byte)2, 1)
            {
            }

            public WWritePointerRegister(uint mem, uint address) :
                base((byte)2, 1)
            {
                this.SetData(mem, address);
            }

            public void SetData(uint mem, uint address)
            {
                // Addresses beyond 24 bits are capped, not masked: 0x01000005 becomes 0x00FFFFFF
                // rather than 0x000005, so the memory select bits are never touched.
                if (address > 0x00FFFFFF)
                    address = 0x00FFFFFF;

                Data[0] = (uint)(mem | address);
            }
        }

        /// <summary>
        /// Register address 3; holds the divider computed by SetSampleRate.
        /// </summary>
        public class WRateDevider : Register<uint>
        {
            public WRateDevider(uint devider) :
                base((byte)3, 1)
            {
                this.Data[0] = (uint)devider;
            }
        }

        public class WSegmentSizeRegister : Register<uint>
        {
            public WSegmentSizeRegister(uint segmentSize) :
                base((byte)4, 1)
            {
                // The value written is 16 more than requested, so SetSegmentSize(1000) writes
                // 1016; uint arithmetic wraps for inputs above 0xFFFFFFEF.
                this.Data[0] = segmentSize + 16;
            }
        }

        /// <summary>
        /// Register address 5; the value is written unchanged.
        /// </summary>
        public class WPreHistRegister : Register<uint>
        {
            public WPreHistRegister(uint preHist) :
                base((byte)5, 1)
            {
                this.Data[0] = (uint)preHist;
            }
        }

        /// <summary>
        /// Register address 7 on the write side; each word carries an ADC register address and a
        /// value for it.
        /// </summary>
        public class WAdcControlRegister : Register<uint>
        {
            public enum AdcAddress {
                ConfigOutputAndFormat = 0x14,
                SyncTransfer = 0xFF,
            }

            public WAdcControlRegister() :
            base((byte)7, 1)
            { }

            public void SetLvdsMode()
            {
                // Puts the ADC register address in bits 8 to 20 and the value in the low byte:
                // (0x14 << 8) | 0x40 = 0x1440.
                Data[0] = (Convert.ToUInt32(AdcAddress.ConfigOutputAndFormat) & 0x1FFF) << 8 | 0x00000040;
            }

            public void SetTransfer()
            {
                // Same layout: (0xFF << 8) | 0x01 = 0xFF01; ConfigAdc sends it only after the LVDS
                // write has finished.
                Data[0] = (Convert.ToUInt32(AdcAddress.SyncTransfer) & 0x1FFF) << 8 | 0x00000001;
            }
        }

        /// <summary>
        /// Register address 8. All fields share one word: threshold in bits 0-15, source in bits
        /// 16-17, falling edge at bit 18 and filter in bits 19-23.
        /// </summary>
        public class WTriggerSettingsRegister : Register<uint>
        {
            /// <summary>
            /// Trigger sources
            /// </summary>
            public enum Source
            {
                Channel1 = 0x00000000,
                Channel2 = 0x00010000,
                External = 0x00020000
            }

            public enum Edge
            {
                Rising = 0x00000000,
                Falling = 0x00040000,
            };

            public WTriggerSettingsRegister() :
            base((byte)8, 1)
            { }

            public WTriggerSettingsRegister(Source src, Edge edg, uint threshold, uint filter) :
            base((byte)8, 1)
            {
                this.SourceTrigger = src;
                this.TriggerEdge = edg;
                this.Threshold = threshold;
                this.Filter = filter;
            }
            private Source _source;

            public Source SourceTrigger
            {
                get { return _source; }

                set
                {
                    uint noCode = Convert.ToUInt32(_source);
                    uint newCode = Convert.ToUInt32(value);

                    // Clears the bits of the previous source before OR-ing the new one, so
                    // changing the source leaves the other fields intact; with the default
                    // Channel1 (0) nothing needs clearing.
                    Data[0] = Data[0] & ~noCode | newCode;
                    _source = value;
                }
            }

            private Edge _edge;

            public Edge TriggerEdge
            {
                get { return _edge; }

                set
                {
                    uint noCode = Convert.ToUInt32(_edge);
                    uint newCode = Convert.ToUInt32(value);

                    // Same clear-then-set step for the edge bit; Rising is 0, so it only clears
                    // bit 18.
                    Data[0] = Data[0] & ~noCode | newCode;
                    _edge = value;
                }
            }

            private uint _threshold;

            public uint Threshold
            {
                get { return _threshold; }

                set
                {
                    // Capped to 16 bits so the threshold cannot spill into the source field; 70000
                    // becomes 65535.
                    if (value > 65535)
                        value = 65535;

                    // AND-ing with ~_threshold removes only the bits the previous threshold had
                    // set before the new value is OR-ed in.
                    Data[0] = Data[0] & ~_threshold | Convert.ToUInt32(value);
                    _threshold = value;
                }
            }

            private uint _filter;

            public uint Filter
            {
                get { return _filter; }

                set
                {
                    // Capped at 31, which fits the five bits starting at bit 19; a filter of 3
                    // becomes 0x180000 in the word.
                    if (value > 31)
                        value = 31;

                    Data[0] = Data[0] & ~(_filter << 19) | (Convert.ToUInt32(value) << 19);
                    _filter = value;
                }
            }
        }

        /// <summary>
        /// Register address 9 on the write side, used by ReadCollibrate to read stored data.
        /// </summary>
        public class WEpcsControl : Register<uint>
        {
            public WEpcsControl() :
                base((byte)9, 1)
            { }

            public void LaunchAddress(uint address)
            {
                // Places the address from bit 8 upward with 0x10 in the low byte; ReadCollibrate's
                // 0x7FFE0 becomes 0x7FFE010.
                Data[0] = address << 8 | 0x00000010;
            }

            public void StartRead()
            {
                // Replaces the whole word, so the launch address is not sent again with this
                // command.
                Data[0] = 0x00000001;
            }
        }

        public class RMemReadRegister : Register<uint>
        {
            public enum MemData
            {
                MemData12 = 0,
                MemData34 = 1
            }

            /// <summary>
            /// The MemData value (0 or 1) becomes the register address, and size sets how many
            /// words are read; GetData and ReadLoggerData2 size it to the words they request.
            /// </summary>
            public RMemReadRegister(MemData memData, uint size) : base(Convert.ToByte(memData), (int)size)
            {
            }
        }

        /// <summary>
        /// Register address 6, one word. The start and width passed to GetBits tile it: bits 0-4
        /// are flags, 5-12 ad9650Data, 13 Ad9650Bysy, 14-21 si5340RecvData, 22 EpcsBysy and 23
        /// PhyBysy.
        /// </summary>
        public class RStatusRegister : Register<uint>
        {
            public RStatusRegister() :
                base((byte)6, 1)
            { }

            public bool MeansStart
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 0, 1) == 1; }
            }

            /// <summary>
            /// WaitMeans polls this flag.
            /// </summary>
            public bool MeansEnd
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 1, 1) == 1; }
            }

            public bool Si5349Bysy
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 2, 1) == 1; }
            }

            public bool Si5340Succ
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 3, 1) == 1; }
            }

            public bool Si5340Failed
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 4, 1) == 1; }
            }

            /// <summary>
            /// ConfigAdc polls this flag after each ADC write.
            /// </summary>
            public bool Ad9650Bysy
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 13, 1) == 1; }
            }

            /// <summary>
            /// ReadCollibrate polls this flag with a two-second limit.
            /// </summary>
            public bool EpcsBysy
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 22, 1) == 1; }
            }

            public bool PhyBysy
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 23, 1) == 1; }
            }

            public uint ad9650Data
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 5, 8); }
            }

            public uint si5340RecvData
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 14, 8); }
            }
        }

        /// <summary>
        /// Read at address 7, the same number WAdcControlRegister writes; this class is only ever
        /// read, that one only written.
        /// </summary>
        public class RFirstSampleAddress : Register<uint>
        {
            public RFirstSampleAddress() :
                base((byte)7, 1)
            { }

            public uint FirstSample
            {
                get { return Data[0]; }
            }
        }

        /// <summary>
        /// Sixteen words at address 8; ReadCollibrate keeps only the low 16 bits of each.
        /// </summary>
        public class REpcsPhyRegister : Register<uint>
        {
            public REpcsPhyRegister() :
                base((byte)8, 16)
            { }
        }

        /// <summary>
        /// Register address 9: DataCount in bits 0-28, bit 29 unread, start and end flags in bits
        /// 30 and 31.
        /// </summary>
        public class RLoggerCntStatusRegister : Register<uint>
        {
            public RLoggerCntStatusRegister() :
                base((byte)9, 1)
            { }

            public bool MeansStart
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 30, 1) == 1; }
            }

            public bool MeansEnd
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 31, 1) == 1; }
            }

            public uint DataCount
            {
                get { return ValreNor.MathLib.GetBits(Data[0], 0, 29); }
            }
        }

        /// <summary>
        /// Register address 15, three consecutive words: FPGA version, type ID and serial number,
        /// in that order.
        /// </summary>
        public class R15Register : Register<uint>
        {
            public R15Register() :
                base((byte)15, 3)
            { }

            public uint FPGAVersion
            {
                get { return Data[0]; }
            }

            public uint TypeID
            {
                get { return Data[1]; }
            }

            public uint Serial
            {
                get { return Data[2]; }
            }
        }
        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="transport"></param>
        public B386Meter(FusedTransport transport)
        {
            // Checked here because every method uses the _protocol built from this transport.
            if (transport == null)
                throw new ArgumentNullException("transport");

            _protocol = new RegistersProtocolW32R32Usb(transport);
            // Two zeroed entries, one per channel; gains and offsets stay 0 until ReadCollibrate
            // fills them.
            _calibrate = new CalibrationFloat[2];
        }

        /// <summary>
        /// Get Device ID
        /// </summary>
        /// <returns></returns>
        public R15Register GetId()
        {
            var regR15Id = new R15Register();
          
            _protocol.SendAndRead(regR15Id);

            return regR15Id;
        }

        /// <summary>
        /// Static method Get Device ID
        /// </summary>
        /// <param name="transport"></param>
        /// <returns></returns>
        public static R15Register GetId(FusedTransport transport)
        {
            var regR15Id = new R15Register();
            // Builds a temporary protocol on the transport so the ID can be read without creating
            // a meter.
            var protocol = new RegistersProtocolW32R32Usb(transport);
            protocol.SendAndRead(regR15Id);
            return regR15Id;
        }

        /// <summary>
        /// GetStatus
        /// </summary>
        /// <returns></returns>
        public RStatusRegister GetStatus()
        {
            RStatusRegister regR6Status = new RStatusRegister();
          
            _protocol.SendAndRead(regR6Status);

            return regR6Status;
        }

        /// <summary>
        /// GetLoggerStatus
        /// </summary>
        /// <returns></returns>
        public RLoggerCntStatusRegister GetLoggerStatus()
        {
            var regR9Status = new RLoggerCntStatusRegister();

            _protocol.SendAndRead(regR9Status);

            return regR9Status;
        }

        /// <summary>
        /// InitMemory
        /// </summary>
        public void InitMemory()
        {
            // Uses its own config register rather than the shared config field. The order is:
            // clear MemOtd, send InitMem through the shared control word, then set MemOtd again,
            // with each write replacing its whole word.
            var regW1Config = new WConfigRegister();

            regW1Config.Action = WConfigRegister.ActionConfig.ClearMemOtd;
            _protocol.SendAndPrepare(regW1Config);

            control.Action = WControlRegister.ActionControl.InitMem;
            _protocol.SendAndPrepare(control);

            regW1Config.Action = WConfigRegister.ActionConfig.SetMemOtd;
            _protocol.SendAndPrepare(regW1Config);
        }

        private readonly CalibrationFloat[] _calibrate;

        /// <summary>
        /// Reused by Start, Stop, Reset and InitMemory; each Action assignment overwrites the word
        /// before it is sent.
        /// </summary>
        private WControlRegister control = new WControlRegister();

        /// <summary>
        /// Reused only by SetConfigChannel, where SetManyAction rewrites the whole word on every
        /// call.
        /// </summary>
        private WConfigRegister config = new WConfigRegister();
        
        #region Meter setting

        private void SetConfigChannel(params WConfigRegister.ActionConfig[] param)
        {
            // With no options nothing is written, so an empty call leaves the device's config
            // unchanged.
            if (param.Length == 0) return;
            config.SetManyAction(param);
            _protocol.SendAndPrepare(config);
        }

        public void SetSync(bool isNormal)
        {
            SetConfigChannel(isNormal ? WConfigRegister.ActionConfig.SyncNormal : WConfigRegister.ActionConfig.SyncAuto);
        }

        public void SetSampleRate(double time)
        {
            // time is counted in 10 ns units (10e-9 is 1e-8), with halves rounded away from zero;
            // 1e-6 gives a divider of 100. The result then passes through MathLib.Bound with
            // limits 0 and 0x0FFFFFFF.
            uint deviderBase = (uint)Math.Round(time / 10e-9, MidpointRounding.AwayFromZero);
            deviderBase = ValreNor.MathLib.Bound(deviderBase, 0u, 0x0FFFFFFFu);

            _protocol.SendAndPrepare(new WRateDevider(deviderBase));
        }

        public void SetSegmentSize(uint segmentSize)
        {
            _protocol.SendAndPrepare(new WSegmentSizeRegister(segmentSize));
        }

        public void SetPreHist(uint preHist)
        {
            _protocol.SendAndPrepare(new WPreHistRegister(preHist));
        }

        public void TriggeredSettings(uint channel, bool isPositive, uint threshold, uint filter)
        {
            WTriggerSettingsRegister.Source src;
            // Channels 0, 1 and 2 select Channel1, Channel2 and External; any other number falls
            // back to Channel1.
            switch (channel)
            {
                case 0:
                    src = WTriggerSettingsRegister.Source.Channel1;
                    break;
                case 1:
                    src = WTriggerSettingsRegister.Source.Channel2;
                    break;
                case 2:
                    src = WTriggerSettingsRegister.Source.External;
                    break;
                default:
                    src = WTriggerSettingsRegister.Source.Channel1;
                    break;
            }


            WTriggerSettingsRegister.Edge edge = isPositive ? WTriggerSettingsRegister.Edge.Rising : WTriggerSettingsRegister.Edge.Falling;

            // Example: channel 1, falling edge, threshold 1000 and filter 3 pack to 0x10000 |
            // 0x40000 | 0x3E8 | 0x180000 = 0x1D03E8.
            _protocol.SendAndPrepare(new WTriggerSettingsRegister(src, edge, threshold, filter));
        }

        public void WaitMeans()
        {
            // One status object is re-read repeatedly until a read shows MeansEnd set.
            var status = new RStatusRegister();

            bool isEnd = false;
            while (!isEnd)
            {
                _protocol.SendAndRead(status);

                isEnd = status.MeansEnd;
            }
        }

        #endregion

        #region Meter getting

        public uint GetFirstAddressMem()
        {
            var firstAddress = new RFirstSampleAddress();
            _protocol.SendAndRead(firstAddress);
            return firstAddress.FirstSample;
        }


        /// <summary>
        /// Reads countData words starting at a 25-bit address whose bit 24 picks the starting
        /// memory, and continues in the other memory from address 0 if the first one runs out. The
        /// returned array always holds exactly countData words.
        /// </summary>
        public uint[] GetData(uint countData, uint memAdresss, uint preHist, out int dataSizeSend)
        {
            preHist = 0;
            uint allAddress = memAdresss + preHist;
            // Aligns the 24-bit address down to a multiple of 8 words; 0x00FFFFF5 becomes
            // 0x00FFFFF0, and the 5 words in between are read and later dropped.
            uint firstAddress = (allAddress) & 0x00FFFFF8;

            RMemReadRegister.MemData setMem1;
            RMemReadRegister.MemData setMem2;

            var regWWPointer = new WWritePointerRegister();

            // With bit 24 set, reading starts in Mem34 and continues in Mem12 from 0; otherwise
            // Mem12 comes first and Mem34 second. Both pointers are written before any read.
            if ((allAddress & 0x01000000) > 0)
            {
                regWWPointer.SetData(WWritePointerRegister.Mem34, firstAddress);
                _protocol.SendAndPrepare(regWWPointer);

                regWWPointer.SetData(WWritePointerRegister.Mem12, 0);
                _protocol.SendAndPrepare(regWWPointer);

                setMem1 = RMemReadRegister.MemData.MemData34;
                setMem2 = RMemReadRegister.MemData.MemData12;
            }
            else
            {
                regWWPointer.SetData(WWritePointerRegister.Mem12, firstAddress);
                _protocol.SendAndPrepare(regWWPointer);

                regWWPointer.SetData(WWritePointerRegister.Mem34, 0);
                _protocol.SendAndPrepare(regWWPointer);

                setMem1 = RMemReadRegister.MemData.MemData12;
                setMem2 = RMemReadRegister.MemData.MemData34;
            }

            // curAddr is the 0 to 7 lead-in words that come before the requested start within the
            // first read.
            uint curAddr = (allAddress & 0x00FFFFFF) - firstAddress;
            uint sendsize = 0;

            uint countData1 = countData + curAddr;
            // If the first memory would be read past 0x00FFFFFF, the first read stops at its end
            // and sendsize words come from the second. Example: start 0x00FFFFF5 with countData 20
            // gives firstAddress 0xFFFFF0, curAddr 5, and countData1 25 cut to 16, so sendsize is
            // 20 - 16 + 5 = 9.
            if (countData1 + firstAddress > 0x00FFFFFF)
            {
                countData1 = 0x01000000 - firstAddress;
                sendsize = countData - countData1 + curAddr;
            }

            var rmemRegister = new RMemReadRegister(setMem1, countData1);
            int srtSendSize1 = _protocol.ReadData(rmemRegister, (int)countData1);

            RMemReadRegister rmemRegister1 = null;
            if (sendsize != 0)
            {
                rmemRegister1 = new RMemReadRegister(setMem2, sendsize);
                srtSendSize1 += _protocol.ReadData(rmemRegister1, (int)sendsize);
            }

            // dataSizeSend is the sum of the ReadData results minus curAddr*4, and never less than
            // 0.
            dataSizeSend = (int)(srtSendSize1 - (curAddr * 4));
            if (dataSizeSend < 0)
                dataSizeSend = 0;

            // The length always equals countData: 9 + 16 - 5 = 20 in the example, and countData +
            // curAddr - curAddr when there is no second read.
            var result = new uint[sendsize + countData1 - curAddr];

            // Skips the curAddr lead-in words of the first read (words 5 to 15 in the example) and
            // appends the second read right after them, at word 11.
            System.Buffer.BlockCopy(rmemRegister.Data, (int)curAddr*4, result, 0, ((int)countData1 - (int)curAddr)*4);

            if (rmemRegister1!=null)
                System.Buffer.BlockCopy(rmemRegister1.Data, 0, result, ((int) countData1 - (int) curAddr)*4, (int) sendsize*4);

            return result;
        }

        public byte[] ReadLoggerData2(uint countData, bool isFirstMemory, uint offset, out int dataSizeSend)
        {
            // The pointer write and the memory read are handed to ReadDataFromPointer together.
            var writePointer = new WWritePointerRegister(isFirstMemory ? WWritePointerRegister.Mem12 : WWritePointerRegister.Mem34, offset);
            // The offset passes through SetData, so values above 0x00FFFFFF are capped; countData
            // sizes both the register and the read request.
            var memDataRegister = new RMemReadRegister(isFirstMemory ? RMemReadRegister.MemData.MemData12 : RMemReadRegister.MemData.MemData34, countData);
            byte[] data;
            dataSizeSend = _protocol.ReadDataFromPointer(memDataRegister, (int)countData, writePointer, out data);
            return data;
        }

        #endregion

        #region Calibration

        /// <summary>
        /// Loads gain and offset for both channels from EPCS address 0x80000 - 0x20 = 0x7FFE0: it
        /// sends the address, starts the read, waits for EpcsBysy to clear, then reads the 16 words
        /// of register 8.
        /// </summary>
        public void ReadCollibrate()
        {
            uint countData = 0x20;
            const uint firstAddress = 0x80000 - 0x20;

            var regStatus = new RStatusRegister();
            var regEpcsCtrl = new WEpcsControl();
            regEpcsCtrl.LaunchAddress(firstAddress);
            _protocol.SendAndPrepare(regEpcsCtrl);

            regEpcsCtrl.StartRead();
            _protocol.SendAndPrepare(regEpcsCtrl);

            bool epcsStatus = true;
            double waitTime = Convert.ToDouble(2);
            DateTime firstTime = DateTime.Now;

            // Polls EpcsBysy for at most 2 seconds; after that it stops waiting and reads register
            // 8 whatever the status says.
            while (epcsStatus)
            {
                _protocol.SendAndRead(regStatus);

                epcsStatus = regStatus.EpcsBysy;

                if ((DateTime.Now - firstTime).TotalSeconds > waitTime)
                    break;
            }

            var regEpcsPhy = new REpcsPhyRegister();

            _protocol.SendAndRead(regEpcsPhy);

            var data = new byte[16 * 2];

            var idx = 0;
            // Keeps only the low 16 bits of each of the 16 words, least significant byte first,
            // which gives 32 bytes; only the first 16 are used.
            foreach (uint reg in regEpcsPhy.Data)
            {
                data[idx++] = (byte) reg;
                data[idx++] = (byte) (reg >> 8);
            }  

            // BitConverter uses the machine's byte order: bytes 0-3 and 4-7 become channel 0 gain
            // and offset, and bytes 8-11 and 12-15 do the same for channel 1. Because
            // CalibrationFloat is a struct, assigning through the array index changes the stored
            // element itself.
            _calibrate[0].Gain = BitConverter.ToSingle(data.Skip(0).Take(4).ToArray(), 0);
            _calibrate[0].Offset = BitConverter.ToSingle(data.Skip(4).Take(4).ToArray(), 0);

            _calibrate[1].Gain = BitConverter.ToSingle(data.Skip(8).Take(4).ToArray(), 0);
            _calibrate[1].Offset = BitConverter.ToSingle(data.Skip(12).Take(4).ToArray(), 0);
        }

        #endregion

        #region Device's control

        public void Start()
        {
            // Reset and Start go out as two separate writes through the shared control word, with
            // Reset first.
            control.Action = WControlRegister.ActionControl.Reset;
            _protocol.SendAndPrepare(control);


            control.Action = WControlRegister.ActionControl.Start;
            _protocol.SendAndPrepare(control);
        }

        public void Stop()
        {
            control.Action = WControlRegister.ActionControl.Stop;
            _protocol.SendAndPrepare(control);
        }

        public void Reset()
        {
            control.Action = WControlRegister.ActionControl.Reset;
            _protocol.SendAndPrepare(control);
        }

        public void SetChStates(bool ch1Enable, bool ch2Enable, bool flush)
        {
            // Both channel bits go out in a single config write; for example (false, true) gives
            // 0x08 | 0x10 = 0x18.
            SetConfigChannel(ch1Enable? WConfigRegister.ActionConfig.EnableCh1: WConfigRegister.ActionConfig.DisableCh1,
                ch2Enable?WConfigRegister.ActionConfig.EnableCh2: WConfigRegister.ActionConfig.DisableCh2);
        }

        public void SetLoggerEnable(bool isLoggerEnable)
        {
            SetConfigChannel(isLoggerEnable ? WConfigRegister.ActionConfig.EnableLogger : WConfigRegister.ActionConfig.DisableLogger);
        }

        public void DataEmulation(bool isEnable)
        {
            SetConfigChannel(isEnable ? WConfigRegister.ActionConfig.DataEmulation : WConfigRegister.ActionConfig.DisableDataEmulation);
        }
        #endregion

        public CalibrationFloat GetCalibration(int channel)
        {
            // Returns a copy of the struct, so changes to it do not reach the stored calibration;
            // an index outside 0..1 throws IndexOutOfRangeException.
            return _calibrate[channel];
        }

        public CalibrationFloat[] GetCalibration()
        {
            // Returns the array itself, so writes through it change the meter's calibration.
            return _calibrate;
        }

        /// <summary>
        /// Makes two ADC writes, each followed by status polling until Ad9650Bysy clears: first the
        /// output and format register set to LVDS mode, then the transfer command.
        /// </summary>
        public void ConfigAdc()
        {
            var adcControl = new WAdcControlRegister();

            adcControl.SetLvdsMode();
            _protocol.SendAndPrepare(adcControl);
            var regStatus = new RStatusRegister();

            // The first status read comes right after the write, and the loop re-reads the status
            // only while the busy bit is set.
            _protocol.SendAndRead(regStatus);

            while(regStatus.Ad9650Bysy)
                _protocol.SendAndRead(regStatus);

            adcControl.SetTransfer();
            _protocol.SendAndPrepare(adcControl);

            _protocol.SendAndRead(regStatus);

            while (regStatus.Ad9650Bysy)
                _protocol.SendAndRead(regStatus);

        }
    }
}
