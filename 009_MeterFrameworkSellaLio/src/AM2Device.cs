/*
 * Drives an acquisition device through numbered 32-bit registers over a USB register protocol.
 * Each setting is a small register object whose Data words are filled and then written with
 * SendAndPrepare, while status, identity, calibration words and sample memory are fetched with
 * SendAndRead or ReadData. Acquisition is configured by the setter methods, launched with Start,
 * awaited with WaitMeans, and read back through GetFirstAddressMem and GetData. GetData can split
 * one request across the end of a 24-bit memory bank and the start of the other. The config and
 * control register objects are fields rewritten in place, so each write carries only the bits set
 * for that call.
 */
using System;
using System.Linq;
using ValreNor;
using MeterFramework.Core;
using MeterFramework.Core.ControlProtocols;
using MeterFramework.SellaLio.ControlProtocols;
using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    public class AM2Device
    {
        #region Поля/ Fields

        /// <summary>
        /// Single protocol instance bound to the transport given to the constructor; every instance
        /// method sends through it.
        /// </summary>
        private RegistersProtocolW32R32Usb _protocol;
        /// <summary>
        /// Reused for every config write; SetManyAction overwrites its whole Data word, so a write
        /// never keeps bits from an earlier call.
        /// </summary>
        private WConfigRegister config = new WConfigRegister();
        private WControlRegister control = new WControlRegister();
        public EnumAMDeviceType DeviceType;
        /// <summary>
        /// One entry per channel (index 0 and 1), filled only by ReadCollibrate.
        /// </summary>
        private readonly CalibrationFloat[] _calibrate;

        #endregion
        
        public AM2Device(FusedTransport transport)
        {
            if (transport == null)
            {
                throw new ArgumentNullException("transport");
            }
            _protocol = new RegistersProtocolW32R32Usb(transport);
            _calibrate = new CalibrationFloat[2];
        }

        public R15Register GetId()
        {
            var dev_id = new R15Register();
            _protocol.SendAndRead(dev_id);
            return dev_id;
        }

        /// <summary>
        /// Lets a caller read the identity registers without an AM2Device, by building a throwaway
        /// protocol over the given transport.
        /// </summary>
        public static R15Register GetId(FusedTransport transport)
        {
            var dev_id = new R15Register();
            var protocol = new RegistersProtocolW32R32Usb(transport);
            protocol.SendAndRead(dev_id);
            return dev_id;
        }

        public RStatusRegister GetStatus()
        {
            var status = new RStatusRegister();
            _protocol.SendAndRead(status);
            return status;
        }

        /// <summary>
        /// Order matters: memory is detached with ClearMemOtd, cleared with the InitMem control
        /// action, then reattached with SetMemOtd, each as a separate register write.
        /// </summary>
        public void InitMemory()
        {
            config.Action = WConfigRegister.ActionConfig.ClearMemOtd;
            _protocol.SendAndPrepare(config);
            control.Action = WControlRegister.ActionControl.InitMem;
            _protocol.SendAndPrepare(control);
            config.Action = WConfigRegister.ActionConfig.SetMemOtd;
            _protocol.SendAndPrepare(config);
        }

        /// <summary>
        /// Ors all given actions into one config word and sends it once; with no arguments nothing
        /// is sent.
        /// </summary>
        private void SetConfigChannel(params WConfigRegister.ActionConfig[] param)
        {
            if (param.Length > 0)
            {
                config.SetManyAction(param);
                _protocol.SendAndPrepare(config);
            }
        }

        public void SetSync(bool isNormal)
        {
            SetConfigChannel(isNormal ? WConfigRegister.ActionConfig.SyncNormal : WConfigRegister.ActionConfig.SyncAuto);
        }


        /// <summary>
        /// Converts a period in seconds to a count of 10 ns steps (10E-9 is 1e-8), e.g. 1e-6 s
        /// gives 100, then caps it at 268435455, which is 2^28 - 1.
        /// </summary>
        public void SetSampleRate(double time)
        {
            uint rate = (uint)Math.Round(time / 10E-9, MidpointRounding.AwayFromZero);
            rate = MathLib.Bound(rate, 0u, 268435455u);
            _protocol.SendAndPrepare(new WRateDevider(rate));

        }

        /// <summary>
        /// WSegmentSizeRegister adds 16 to the value before it is sent.
        /// </summary>
        public void SetSegmentSize(uint segmentSize)
        {
            _protocol.SendAndPrepare(new WSegmentSizeRegister(segmentSize));

        }

        public void SetPreHist(uint preHist)
        {
            _protocol.SendAndPrepare(new WPreHistRegister(preHist));

        }
        /// <summary>
        /// Channel 0 maps to Channel1, 1 to Channel2 and 2 to External; any other number falls back
        /// to Channel1.
        /// </summary>
        public void TriggeredSettings(uint channel, bool isPositive, uint threshold, uint filter)
        {
            WTriggerSettingsRegister.Source t;
            switch (channel)
            {
                case 0:
                    t = WTriggerSettingsRegister.Source.Channel1;
                    break;
                case 1:
                    t = WTriggerSettingsRegister.Source.Channel2;
                    break;
                case 2:
                    t = WTriggerSettingsRegister.Source.External;
                    break;
                default:
                    t = WTriggerSettingsRegister.Source.Channel1;
                    break;
            }
            // Threshold is capped at 65535 and filter at 31 by the register setters, so
            // out-of-range values are clipped rather than rejected.
            _protocol.SendAndPrepare(new WTriggerSettingsRegister(t, isPositive ? WTriggerSettingsRegister.Edge.Rising : WTriggerSettingsRegister.Edge.Falling,
                                                                   threshold, filter));
        }

        /// <summary>
        /// Returns only after a status read shows MeansEnd; the inner loop polls back to back with
        /// no delay, and the outer loop runs once because flag is set true before the break.
        /// </summary>
        public void WaitMeans()
        {
            var status = new RStatusRegister();
            bool flag = false;
            while (!flag)
                while (true)
                {
                    flag = true;
                    _protocol.SendAndRead(status);
                    if (status.MeansEnd)
                    {
                        break;
                    }
                }
        }

        public uint GetFirstAddressMem()
        {
            var firstSampleRegister = new RFirstSampleAddress();
            _protocol.SendAndRead(firstSampleRegister);
            return firstSampleRegister.FirstSample;
        }

        /// <summary>
        /// Reads countData 32-bit samples starting at a 25-bit address whose bit 24 picks the bank
        /// (MEM34 when set, MEM12 when clear), and returns exactly that many words.
        /// </summary>
        public uint[] GetData(uint countData, uint memAdresss, uint preHist, out int dataSizeSend)
        {
            preHist = 0;
            // preHist has just been zeroed, so sampleAddress equals memAdresss.
            uint sampleAddress = memAdresss + preHist;
            // Rounds the low 24 bits down to a multiple of 8 and drops bit 24, giving the aligned
            // start the write pointer needs.
            uint baseAddress = sampleAddress & 0xFFFFF8;
            var writePointerRegister = new WWritePointerRegister();
            ushort mem1;
            ushort mem2;
            // The selected bank's pointer gets the aligned address and the other bank's pointer is
            // set to 0, so a read that runs off the end continues at the start of the other bank.
            if ((sampleAddress & 0x1000000) != 0) //MEM34  //ADDR[24] 1:MEM34 0:MEM12
            {
                writePointerRegister.SetData(writePointerRegister.Mem34, baseAddress);
                _protocol.SendAndPrepare(writePointerRegister);
                writePointerRegister.SetData(writePointerRegister.Mem12, 0);
                _protocol.SendAndPrepare(writePointerRegister);
                mem1 = (ushort)RMemReadRegister.MemData.MemData34;
                mem2 = (ushort)RMemReadRegister.MemData.MemData12;
            }
            else //MEM12  //ADDR[24] 1:MEM34 0:MEM12
            {
                writePointerRegister.SetData(writePointerRegister.Mem12, baseAddress);
                _protocol.SendAndPrepare(writePointerRegister);
                writePointerRegister.SetData(writePointerRegister.Mem34, 0);
                _protocol.SendAndPrepare(writePointerRegister);
                mem1 = (ushort)RMemReadRegister.MemData.MemData12;
                mem2 = (ushort)RMemReadRegister.MemData.MemData34;
            }

            // Number of words (0 to 7) between the aligned start and the requested sample; these
            // are read but later skipped.
            uint startBias = (sampleAddress & 0x0FFFFFF) - baseAddress;

            uint size2 = 0;
            uint size = countData + startBias;
            // If the span would pass 0xFFFFFF, the first read stops at the bank end and the rest
            // comes from the other bank. Example: address 0x00FFFFF3, countData 20 gives base
            // 0xFFFFF0, startBias 3, size 16 and size2 7.
            if (size + baseAddress > 0x0FFFFFF)
            {
                size = 0x1000000 - baseAddress;
                size2 = countData - size + startBias;
            }
            // The register number passed here is the MemData value (0 or 1), and its length is the
            // word count to read.
            var readForwardMemoryRegister = new RMemReadRegister(mem1, size); 
            int dataSizeSend1 = _protocol.ReadData(readForwardMemoryRegister, (int) size);

            RMemReadRegister readReverseMemoryRegister = null;
            if (size2 != 0)
            {
                readReverseMemoryRegister = new RMemReadRegister(mem2, size2);
                dataSizeSend1 += _protocol.ReadData(readReverseMemoryRegister, (int)size2);
            }

            // Reported size is the total from ReadData minus four per skipped leading word,
            // floored at zero.
            dataSizeSend = (int)(dataSizeSend1 - startBias*4);
            if (dataSizeSend < 0)
                dataSizeSend = 0;

            // Length is always countData: in the example, 7 + 16 - 3 = 20 words.
            var result = new uint[size2 + size - startBias];

            // Offsets are in bytes, hence the factor of four per uint; the skipped startBias words
            // are left out of the copy.
            Buffer.BlockCopy(readForwardMemoryRegister.Data, (int) startBias*4, result, 0,
                (int) (size - startBias)*4);

            if (readReverseMemoryRegister != null)

                Buffer.BlockCopy(readReverseMemoryRegister.Data, 0, result, (int) (size - startBias)*4,
                                 (int) size2*4);
            return result;
        }

        /// <summary>
        /// Reads 32 bytes ending at address 0x80000 into the two channel calibration entries.
        /// </summary>
        public void ReadCollibrate()
        {
            const uint sizeCollibrate = 32;
            uint address = 0x80000-sizeCollibrate;
            var status = new RStatusRegister();
            var launchRegister = new WEpcsControl();
            // LaunchAddress sends address shifted left 8 with flag 0x10, here 0x7FFE010; StartRead
            // then sends 0x1 as a second write.
            launchRegister.LaunchAddress(address);
            _protocol.SendAndPrepare(launchRegister);
            launchRegister.StartRead();
            _protocol.SendAndPrepare(launchRegister);
            bool flag = true;
            const double timeMax = 2;
            // Polls EpcsBysy for at most about 2 seconds of wall-clock time; on timeout the loop
            // just exits and the read below still happens.
            DateTime timeStart = DateTime.Now;
            while (flag)
            {
                _protocol.SendAndRead(status);
                flag = status.EpcsBysy;
                if ((DateTime.Now - timeStart).TotalSeconds > timeMax) break;
            }
            var collirbateReg = new REpcsPhyRegister();
            _protocol.SendAndRead(collirbateReg);
            // Each of the 16 words contributes its low two bytes, low byte first, filling all 32
            // bytes.
            byte[] mass = new byte[32]; int i = 0;
            foreach (var item in collirbateReg.Data)
            {
                mass[i++] = (byte)(item);
                mass[i++] = (byte)(item >> 8);
            }
            // Bytes 0–3 and 4–7 become channel 0 gain and offset, 8–11 and 12–15 channel 1 gain
            // and offset; bytes 16–31 are not used. BitConverter reads in the machine's byte
            // order.
            this._calibrate[0].Gain = BitConverter.ToSingle((mass.Skip(0).Take(4)).ToArray(), 0);
            this._calibrate[0].Offset = BitConverter.ToSingle((mass.Skip(4).Take(4)).ToArray(), 0);
            this._calibrate[1].Gain = BitConverter.ToSingle((mass.Skip(8).Take(4)).ToArray(), 0);
            this._calibrate[1].Offset = BitConverter.ToSingle((mass.Skip(12).Take(4)).ToArray(), 0);
        }

        /// <summary>
        /// Sends Reset and then Start as two separate control writes.
        /// </summary>
        public void Start()
        {
            control.Action = WControlRegister.ActionControl.Reset;
            _protocol.SendAndPrepare(control);
            control.Action = WControlRegister.ActionControl.Start;
            _protocol.SendAndPrepare(control);
        }
        public void Reset()
        {
            control.Action = WControlRegister.ActionControl.Reset;
            _protocol.SendAndPrepare(control);
        }

        /// <summary>
        /// Both channel states go out in one config write, e.g. ch1 on and ch2 off sends 0x04 |
        /// 0x20 = 0x24.
        /// </summary>
        public void SetChStates(bool ch1Enable, bool ch2Enable, bool flush)
        {
            SetConfigChannel(ch1Enable
                                 ? WConfigRegister.ActionConfig.EnableCh1
                                 : WConfigRegister.ActionConfig.DisableCh1,
                             ch2Enable
                                 ? WConfigRegister.ActionConfig.EnableCh2
                                 : WConfigRegister.ActionConfig.DisableCh2);
        }
         /// <summary>
         /// Valid channels are 0 and 1; other values throw IndexOutOfRangeException.
         /// </summary>
         public CalibrationFloat GetCalibration(int channel)
         {
             return _calibrate[channel];
         }

        /// <summary>
        /// Returns the internal array itself, so changes made by the caller affect this device's
        /// calibration.
        /// </summary>
        public CalibrationFloat[] GetCalibration()
        {
            return _calibrate;
        } 

         /// <summary>
         /// Two ADC writes in order, output format then transfer, each followed by polling
         /// Ad9650Bysy until it clears; the polling has no time limit.
         /// </summary>
         public void ConfigAdc()
         {
             var adcConfig = new WAdcControlRegister();
             adcConfig.SetLvdsMode();
             _protocol.SendAndPrepare(adcConfig);
             var stat = new RStatusRegister();
             _protocol.SendAndRead(stat);
             while (stat.Ad9650Bysy) _protocol.SendAndRead(stat);
             adcConfig.SetTransfer();
             _protocol.SendAndPrepare(adcConfig);
             _protocol.SendAndRead(stat);
             while (stat.Ad9650Bysy) _protocol.SendAndRead(stat);
         }
        /// <summary>
        /// Control register at address 0x00; each write carries a single action value.
        /// </summary>
        public class WControlRegister:Register<uint>
        {
            public enum ActionControl
            {
                Reset           = 0x0001, /// Сброс, что бы буфер не переполнился данными /// Reset, so that the buffer does not overflow with data
                InitMem         = 0x0002, /// Сброс данных в памяти /// Reset data in memory
                Start           = 0x0004, /// Старт со сбросом /// Reset start
                Stop            = 0x0008, /// Перевод в обычный режим /// Transfer to normal mode
                LoadConstant    = 0x0020, /// Загрузка констант из Epcs /// Load constants from Epcs
            }

            private ActionControl _action;
            public WControlRegister(ActionControl action) : base(0x00, 1)
            {
                Action = action;
            }

            public WControlRegister() : base(0x0, 1)
            {
                
            }
            /// <summary>
            /// Setting Action also writes the enum value into Data[0], which is what SendAndPrepare
            /// transmits.
            /// </summary>
            public ActionControl Action
            {
                get { return _action; }
                set
                {
                    _action = value;
                    Data[0] = Convert.ToUInt32(value);
                }
            }

        }

        /// <summary>
        /// Config register at address 0x01, written either with one Action or with an or-ed mask of
        /// several.
        /// </summary>
        public class WConfigRegister : Register<uint>
        {
            public enum ActionConfig
            {
                SetMemOtd   = 0x0001, /// Подрузки памяти /// Memory Subloading
                ClearMemOtd = 0x0002, /// Отрузка памяти /// Memory unloading
                EnableCh1   = 0x0004, /// Включить канал 1 /// Include channel 1
                DisableCh1  = 0x0008, /// Выключить канал 1 /// Turn off channel 1
                EnableCh2   = 0x0010, /// Включить канал 2 /// Enable channel 2
                DisableCh2  = 0x0020, /// Выключить канал 2 /// Turn off channel 2
                SyncNormal  = 0x0040, /// Передача потока данных разрешена только при синхронизации /// Data streaming is allowed only with synchronization
                SyncAuto    = 0x0080, /// Передача потока данных независима от режима синхронизации /// Streaming data independent of synchronization mode
            }

            private ActionConfig _action;
            public WConfigRegister() : base(0x01, 1)
            {
            }

            public WConfigRegister(ActionConfig action): base(0x01, 1)
            {
                 Action = action;
            }
             public ActionConfig Action
            {
                get { return _action; }
                set
                {
                    Data[0] = Convert.ToUInt32(value);
                    _action = value;
                }
            }


            /// <summary>
            /// Writes only Data[0]; the Action property keeps whatever value it last held.
            /// </summary>
            public void SetManyAction(params ActionConfig[] configs)
            {
                uint mask=0;
                foreach (var item in configs)
                {
                    mask |= Convert.ToUInt32(item);
                }
                Data[0] = mask;
            }


        }
        /// <summary>
        /// Pointer word holds a 24-bit address plus a bank flag, bit 30 for MEM12 and bit 31 for
        /// MEM34.
        /// </summary>
        public class WWritePointerRegister : Register<uint>
        {
            public uint Mem12 = 0x40000000;//30 bit            
            public uint Mem34 = 0x80000000;   //31 bit         

            public WWritePointerRegister():base(0x2, 1)
            {
            }
            public void SetData(uint mem, uint address)
            {
                // Addresses above 24 bits are clamped to 0xFFFFFF rather than masked.
                if (address > 0xFFFFFF) address = 0xFFFFFF;
                Data[0] = mem | address;
            }
        }

        public class WRateDevider : Register<uint>
        {

            public WRateDevider(uint devider) : base(0x3, 1)
            {
                Data[0] = devider;
            }
        }

        /// <summary>
        /// Writes segmentSize + 16, e.g. 1000 is sent as 1016.
        /// </summary>
        public class WSegmentSizeRegister: Register<uint>
        {
            public WSegmentSizeRegister(uint segmentSize) : base(0x4, 1)
            {
                Data[0] = segmentSize + 16;
            }
        }

        public class WPreHistRegister: Register<uint>
        {
            public WPreHistRegister(uint preHist) : base(0x5, 1)
            {
                Data[0] = preHist;
            }
        }

        /// <summary>
        /// Write register 0x7; a separate read class, RFirstSampleAddress, also uses number 0x7 but
        /// is only read with SendAndRead.
        /// </summary>
        public class WAdcControlRegister: Register<uint>
        {
            public enum AdcAddress
            {
                ConfigOutputAndFormat   = 0x14,
                SyncTransfer            = 0xFF
            }
            public WAdcControlRegister() : base(0x7, 1)
            {

            }

            public void SetLvdsMode()
            {
                // Word is the ADC address shifted left 8 with a data byte below it: 0x14 with 0x40
                // gives 0x1440.
                Data[0] = ((Convert.ToUInt32(AdcAddress.ConfigOutputAndFormat) & 0x1FFF) << 8) | 0x0040;
            }

            public void SetTransfer()
            {
                // Same layout: address 0xFF with data 0x01 gives 0xFF01.
                Data[0] = ((Convert.ToUInt32(AdcAddress.SyncTransfer) & 0x1FFF) << 8) | 0x0001;
            }
        }

        /// <summary>
        /// Packs one word: threshold in bits 0–15, source in bits 16–17, edge in bit 18 and filter
        /// in bits 19–23.
        /// </summary>
        public class WTriggerSettingsRegister: Register<uint>
        {
            public enum Source
            {
                Channel1        = 0x00000,
                Channel2        = 0x10000,
                External        = 0x20000,
            }

            public enum Edge
            {
                Rising          = 0x00000,
                Falling         = 0x40000,
            }

            private Source _source;
            private Edge _edge;
            private uint _threshold;
            private uint _filter;
            public WTriggerSettingsRegister():base(0x8, 1)
            {

            }

            public WTriggerSettingsRegister(Source src, Edge edg, uint threshold, uint filter) : base(0x8, 1)
            {
                SourceTrigger = src;
                TriggerEdge = edg;
                Threshold = threshold;
                Filter = filter;
            }

            public Source SourceTrigger
            {
                get { return _source; }
                set
                {
                    // Clears the previous source bits before oring in the new ones, so assigning
                    // twice does not leave stale bits.
                    Data[0] = ((Data[0] & ~(Convert.ToUInt32(_source))) |
                               Convert.ToUInt32(value));
                    _source = value;
                }
            }

            public Edge TriggerEdge
            {
                get { return _edge; }
                set
                {
                    Data[0] = ((Data[0] & ~(Convert.ToUInt32(_edge))) |
                               Convert.ToUInt32(value));
                    _edge = value;
                }
            }

            public uint Threshold
            {
                get { return _threshold; }
                set
                {
                    if (value > 65535) value = 65535;
                    // Clearing with ~_threshold removes only the old threshold bits, which stay
                    // inside bits 0–15 because of the cap.
                    Data[0] = ((Data[0] & ~(_threshold)) |
                               Convert.ToUInt32(value));
                    _threshold = value;
                }
            }

            public uint Filter
            {
                get { return _filter; }
                set
                {
                    if (value > 31) value = 31;
                    // Example: Channel2, Falling, threshold 1000 and filter 5 give 0x10000 |
                    // 0x40000 | 0x3E8 | 0x280000 = 0x2D03E8.
                    Data[0] = ((Data[0] & ~(_filter << 19)) |
                               Convert.ToUInt32(value) << 19);
                    _filter = value;
                }
            }
        }

        /// <summary>
        /// EPCS control at address 0x9; LaunchAddress and StartRead each replace the whole word, so
        /// they must be sent as separate writes.
        /// </summary>
        public class WEpcsControl : Register<uint>
        {
            public WEpcsControl() : base(0x9, 1)
            {
            }

            public void LaunchAddress(uint address)
            {
                Data[0] = (address << 8) | 0x0010;
            }

            public void StartRead()
            {
                Data[0] = 0x0001;
            }
        }

        public class RMemReadRegister: Register<uint>
        {
            /// <summary>
            /// Enum values are the read register numbers: 0 for MEM12 data and 1 for MEM34 data.
            /// </summary>
            public enum MemData
            {
                MemData12 = 0x0,
                MemData34,
                
            }

            public RMemReadRegister(uint memData, uint size):base(Convert.ToByte(memData), (int)size)
            {
            }
        }

        /// <summary>
        /// Status word at address 0x06; the bit offsets and widths below are those passed to
        /// GetBits.
        /// </summary>
        public class RStatusRegister: Register<uint>
        {
            public RStatusRegister():base(0x06, 1)
            {
            }

            public Boolean MeansStart { get { return Data[0].GetBits(0, 1) == 1; } }
            public Boolean MeansEnd { get { return Data[0].GetBits(1, 1) == 1; } }
            public Boolean Si5349Bysy { get { return Data[0].GetBits(2, 1) == 1; } }
            public Boolean Si5340Succ { get { return Data[0].GetBits(3, 1) == 1; } }
            public Boolean Si5340Failed { get { return Data[0].GetBits(4, 1) == 1; } }
            public Boolean Ad9650Bysy { get { return Data[0].GetBits(13, 1) == 1; } }
            public Boolean EpcsBysy { get { return Data[0].GetBits(22, 1) == 1; } }
            public Boolean PhyBysy { get { return Data[0].GetBits(23, 1) == 1; } }
            /// <summary>
            /// Eight bits from bit 5 up; si5340RecvData likewise takes eight bits from bit 14.
            /// </summary>
            public uint ad9650Data { get { return Data[0].GetBits(5, 8); } }
            public uint si5340RecvData { get { return Data[0].GetBits(14, 8); } }
        }

        public class RFirstSampleAddress: Register<uint>
        {
            public RFirstSampleAddress():base(0x7, 1)
            {
            }

            public uint FirstSample { get { return Data[0]; } }
        }
        /// <summary>
        /// Read register 0x8 of 16 words; ReadCollibrate relies on exactly 16 words to fill its
        /// 32-byte buffer.
        /// </summary>
        public class REpcsPhyRegister : Register<uint>
        {
            public REpcsPhyRegister()
                : base(0x8, 16)
            {
            }
        }
        /// <summary>
        /// Identity block at address 0x0F: three words read together, holding FPGA version, type id
        /// and serial in that order.
        /// </summary>
        public class R15Register: Register<uint>
        {
            
            public R15Register():base(0x0F, 3)
            {
            }

            public uint FPGAVersion
            {
                get
                {
                    return Data[0];
                }
            }

            public uint TypeID
            {
                get
                {
                    return Data[1];
                }
            }
            public uint Serial
            {
                get
                {
                    return Data[2];
                }
            }
        }
    }
}
