/*
 * Drives an RF generator through an ITransport, exchanging framed packets (sync byte, length,
 * marker byte, address, command code, payload, CRC-8), and presents its readings through the
 * oscilloscope and logger device interfaces. Run is attached to a CyclicThread that Start resumes
 * and Finish suspends; it queries state and power once per SamplingTime slot and pushes one
 * DeviceState per slot into _Cache. The two GetDataInfo/ReadData pairs read that cache, and the
 * logger pair also removes what it returns. SendKeys and SetPowerLevel only record a pending
 * command under lock(this) and signal _hasCommands; _ThreadStart sends those commands and polls
 * the device every PollDelay. Init must come before ApplySettings and either GetDataInfo, because
 * those use the descriptor Init creates.
 */
using System;
using System.Text;

using System.Threading;
using ValreNor;
using ValreNor.Transport;
using MeterFramework.Core.Devices;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Both device interfaces share one sample cache and one descriptor object. The oscilloscope
    /// side reads samples without removing them, while the logger side removes every sample it
    /// returns.
    /// </summary>
    public class RFGenerator : DisposableClass, IOscDevice, ILogerDevice
    {
        // Константа описывающая адрес устройства
        private const byte DevAddress = 1;

        /// <summary>
        /// Bounded queue of sampled states, written by Run and read by the ReadData methods. Start
        /// sets its capacity to 1000, and Run suspends sampling once the queue reports full.
        /// </summary>
        protected   QueueCache<DeviceState>     _Cache = new QueueCache<DeviceState>();

        private     CyclicThread                _Thread;
        private     DateTime                    _InitTime = DateTime.Now;
        private     DateTime                    _StartTime = DateTime.Now;
        /// <summary>
        /// Scheduled time of the next sample, in seconds since _StartTime; Run advances it by one
        /// sampling period per sample.
        /// </summary>
        private     double                      _t;
        /// <summary>
        /// Elapsed seconds since _StartTime as measured at the latest Run pass; it is compared with
        /// _t to decide whether a sample is due.
        /// </summary>
        private     double                      _t_real;
        /// <summary>
        /// Sampling period in seconds, 1 by default. Callers write the Public side, and sampling
        /// uses the Protected side.
        /// </summary>
        private     BufferedValue<double>       _SamplingTime = new BufferedValue<double>(1);
        /// <summary>
        /// Number of samples that makes one oscilloscope read, 10 by default. Callers write the
        /// Public side, and the descriptor uses the Protected side.
        /// </summary>
        private     BufferedValue<int>          _DataSize = new BufferedValue<int>(10);
        private     bool                        _IsCaptured = true;
        private     volatile EnumCaptureMode    _CaptureMode = EnumCaptureMode.CaptureOrRecaptureAll;
        private     DataDescriptor              _DataDescriptor;
        /// <summary>
        /// Output array shared by both ReadData methods and handed out as their result. A later
        /// read overwrites it when the size is unchanged.
        /// </summary>
        private     DeviceState[]               _DataBuffer = new DeviceState[0];


        #region Init and Dispose methods

            public RFGenerator(ITransport transport)
            {
                // The transport is checked before any field is assigned, so a null argument leaves
                // nothing half built.
                if (transport == null)
                    throw new ArgumentNullException("transport");

                _transport = transport;

                // Placeholders until UpdateDeviceInfo reads the real values. Because the serial is
                // not empty, the first serial read from the device is compared against this text,
                // which normally differs and triggers a full info read.
                _deviceInfo.Serial = "<not connected>";
                _deviceInfo.DeviceName = "<not connected>";

                // Starts unsignalled. _ThreadStart puts _needExit at wait index 0 and _hasCommands
                // at index 1, and it picks its branch by that index.
                _needExit = new ManualResetEvent(false);
                _hasCommands = new ManualResetEvent(false);

                _Thread = new CyclicThread("OptoConTermometer");
                // Run becomes the cyclic procedure of the thread. Start calls Resume on the thread
                // and Finish calls Suspend.
                _Thread.CyclicProc = Run;
            }

            protected override void     Dispose(bool disposing)
            {
                // The sampling thread is disposed before base cleanup, so Run can no longer be
                // scheduled once the object is torn down.
                _Thread.Dispose();
                _Thread = null;

                base.Dispose(disposing);
            }

            private void                Run()
            {
                // A full cache halts sampling: the thread suspends itself, and no state is read or
                // enqueued on this pass.
                if(_Cache.IsFull)
                {
                    _Thread.Suspend(false);
                    return;
                }

                DateTime now = DateTime.Now;
                // Measured wall-clock time since Start, used to hold the sampling schedule.
                _t_real = (now - _StartTime).TotalSeconds;

                // If the next slot has not arrived yet, the pass sleeps 10 ms and returns. For
                // example, with a 1 s period and _t = 3, passes keep returning until 3 s have
                // elapsed.
                if(_t >_t_real)
                {
                    System.Threading.Thread.Sleep(10);
                    return;
                }


                // Polls the generator synchronously. On failure UpdateDeviceState also sets
                // _connected to false.
                bool updated = UpdateDeviceState();

                lock (_Cache)
                {
                    // Exactly one entry is added per slot: the fresh state on success, otherwise
                    // DeviceState.Null with NaN readings. Item k of a run therefore always belongs
                    // to time k × SamplingTime.
                    _Cache.Enqueue(updated ? GetDeviceState() : DeviceState.Null);
                }

                // The schedule moves by the Protected period, so a new period takes effect only
                // after ApplySettings. If polling falls behind, _t stays below _t_real and the
                // next passes sample back to back until the schedule catches up.
                _t += _SamplingTime.Protected;
            }

            public      double              SamplingTime        { get { return _SamplingTime.Public; } set { _SamplingTime.Public = value; } }
            public      int                 DataSize            { get { return _DataSize.Public;     } set { _DataSize.Public     = value; } }
            public      bool                IsCaptured          { get { return _IsCaptured; } }
            /// <summary>
            /// Reports the transport's own connection flag, not _connected, which the polling loop
            /// maintains.
            /// </summary>
            public      bool                IsConnected         { get { return Transport.Connected; } }
            public      bool                IsReady             { get { return IsConnected && IsCaptured; } }
            public      void                Refresh()           { }
            /// <summary>
            /// The setter discards the assigned value, so the mode stays CaptureOrRecaptureAll.
            /// </summary>
            public      EnumCaptureMode     CaptureMode         { get { return _CaptureMode; }  set { } }
            /// <summary>
            /// Capture connects the transport before marking the device captured; Release reverses
            /// that order.
            /// </summary>
            public      void                Capture()           { Transport.Connect(); _IsCaptured = true; }
            public      void                Release()           { _IsCaptured = false; Transport.Disconnect(); }
            /// <summary>
            /// Creates the descriptor that ApplySettings and both GetDataInfo methods write into.
            /// Until Init runs, those methods would work on a null descriptor.
            /// </summary>
            public      void                Init()              { _DataDescriptor = new DataDescriptor(); _InitTime = DateTime.Now; }
            /// <summary>
            /// The forceAll flag has no effect, and both settings are synchronized every time.
            /// </summary>
            public      void                ApplySettings(bool forceAll)           { ApplySettings(); }
            public      void                ApplySettings()
            {
                // The properties write the Public side of each BufferedValue, while Run and the
                // descriptor read the Protected side. Synchronize is called on both values before
                // their Protected values are copied into the descriptor.
                _SamplingTime.Synchronize();
                _DataSize.Synchronize();

                _DataDescriptor.SamplingTime = _SamplingTime.Protected;
                _DataDescriptor.DataSize = _DataSize.Protected;
            }
            public      void                Start()
            {
                // Restarting the schedule at zero means the first sample is taken on the very
                // first Run pass after Resume.
                _t = 0;
                _t_real = 0;

                // The cache is emptied and resized before the thread resumes, so no sample from an
                // earlier run stays in the new sequence.
                _Cache.Clear();
                _Cache.Size = 1000;

                // Defines time zero for _t_real and for the Time field reported in both
                // descriptors.
                _StartTime = DateTime.Now;

                _Thread.Resume();
            }
            public      void                Finish()
            {
                // Only stops sampling; the cache keeps its samples for later reads.
                _Thread.Suspend(false);
            }

            /// <summary>
            /// True while either setting has a Public change that ApplySettings has not applied
            /// yet.
            /// </summary>
            public      bool                SettingsIsChanged   {  get { return _SamplingTime.Changed || _DataSize.Changed; } }


            IDataDescriptor IOscDevice.GetDataInfo()
            {
                // Count is read under the same lock Run uses for Enqueue, so the readiness check
                // sees a consistent count.
                lock (_Cache)
                {
                    // The oscilloscope view is ready once at least DataSize samples are queued.
                    // For example, with DataSize 10 it becomes ready on the tenth sample.
                    _DataDescriptor.DataIsReady = _Cache.Count >= _DataSize.Protected;
                    // One tick is 100 ns, so ticks × 1000 equals seconds × 1e10, the same unit as
                    // the extra term in the logger version. For example, a Start 2 s after Init
                    // gives 2e7 ticks, reported as 2e10.
                    _DataDescriptor.Time = (ulong)(((_StartTime.Ticks - _InitTime.Ticks) *1000));
                }

                return _DataDescriptor;
            }

            void                        IOscDevice.ReadData(IDataDescriptor descriptor, out object buffer)
            {
                // Array.Resize keeps the same array when the length is unchanged and otherwise
                // allocates a new one that replaces _DataBuffer.
                Array.Resize<DeviceState>(ref _DataBuffer, descriptor.DataSize);
                for (int i=0; i< descriptor.DataSize; i++)
                {
                    // Samples are read with GetByCyclic and nothing is dequeued, so repeated
                    // oscilloscope reads see the same samples until the cache changes.
                    _DataBuffer[i] = _Cache.GetByCyclic(i);
                }

                buffer = _DataBuffer;
            }



            IDataDescriptor ILogerDevice.GetDataInfo()
            {
                lock (_Cache)
                {
                    // The logger view is ready as soon as one sample is queued, and its DataSize
                    // becomes the current queue length instead of the configured one.
                    _DataDescriptor.DataIsReady = _Cache.Count > 0;
                    // Adds to the start offset _Cache.HeadLinear times the sampling period in
                    // seconds, scaled by 1e10 to match the unit of the first term.
                    _DataDescriptor.Time = (ulong)(((_StartTime.Ticks - _InitTime.Ticks) *1000)) + (ulong)(_Cache.HeadLinear * _DataDescriptor.SamplingTime *10000000000);
                    // This overwrites the DataSize that ApplySettings stored, so an oscilloscope
                    // read after a logger GetDataInfo uses the queue length until ApplySettings
                    // runs again.
                    _DataDescriptor.DataSize = _Cache.Count;
                }

                return _DataDescriptor;
            }

            void                        ILogerDevice.ReadData(IDataDescriptor descriptor, out object buffer)
            {
                Array.Resize<DeviceState>(ref _DataBuffer, descriptor.DataSize);
                for (int i=0; i< descriptor.DataSize; i++)
                {
                    // Copies the oldest DataSize entries through the indexer.
                    _DataBuffer[i] = _Cache[i];
                }

                lock(_Cache)
                {
                    // The returned samples are then removed, so each sample reaches the logger
                    // only once. The lock matches the one Run holds while enqueueing.
                    _Cache.Dequeue(descriptor.DataSize);
                }

                buffer = _DataBuffer;
            }

            public DeviceInfo           GetDeviceInfo()
            {
                // The same lock(this) guards every writer of _deviceInfo and _deviceState, and the
                // struct is returned as a copy.
                lock (this)
                {
                    return _deviceInfo;
                }
            }
            public DeviceState          GetDeviceState()
            {
                lock (this)
                {
                    return _deviceState;
                }
            }

        #endregion

        /// <summary>
        /// Filled by UpdateDeviceInfo, with placeholder name and serial set by the constructor.
        /// </summary>
        private DeviceInfo _deviceInfo;
        /// <summary>
        /// Latest state and readings, replaced as a whole by UpdateDeviceState under lock(this).
        /// </summary>
        private DeviceState _deviceState;

        #region Communication using Transport

            private     ITransport                  _transport;
            /// <summary>
            /// The polling loop's view of the link. It turns false on any failed exchange or
            /// exception and true only after a full successful poll.
            /// </summary>
            public      bool                        Connected { get { return _connected; } }
            public      ITransport                  Transport { get { return _transport; } set { _transport = value; } }


            public MeasureInFile MeasureInFile
            {
                get
                {
                    // Reading this property always throws.
                    throw new System.NotSupportedException();
                }
            }

            //============= Internal methods and data ===============//
            private readonly ManualResetEvent                       _needExit;
            /// <summary>
            /// Set by SendKeys and SetPowerLevel to wake the polling loop before PollDelay expires;
            /// the loop resets it when it wakes on it.
            /// </summary>
            private readonly ManualResetEvent                       _hasCommands;
            /// <summary>
            /// Volatile because the polling loop and Run both write it.
            /// </summary>
            private          volatile   bool                        _connected;
            /// <summary>
            /// Pending key state. Null means nothing to send, and the loop clears it only after a
            /// successful send that nothing has replaced.
            /// </summary>
            private                     KeysState                   _QueueCommand_SetState = null;
            /// <summary>
            /// Units of the pending power level. The value unknown means no power command is
            /// pending.
            /// </summary>
            private                     enmTypeScaleOfPower         _QueueCommand_ScaleOfSetPower = enmTypeScaleOfPower.unknown;
            /// <summary>
            /// Pending power level, NaN when nothing is pending. It is cleared together with the
            /// scale once it has been sent.
            /// </summary>
            private                     float                       _QueueCommand_SetPowerLevel = float.NaN;

            // Таймаут опроса датчика
            public       TimeSpan                                   PollDelay = TimeSpan.FromSeconds(0.5);

            // *** Низкоуровневые отправки пакетов и разбор ответов		***//

            private byte _CalcCRC8(byte[] data, int from, int length)
            {
                // CRC-8 computed bit by bit, least significant bit first, starting from zero, over
                // data[from] to data[from + length - 1].
                byte crc = 0x00;

                for (int i = from; i < (from + length); i++)
                {
                    byte extract = data[i];

                    for (byte tempI = 8; tempI != 0; tempI--)
                    {
                        unchecked
                        {
                            // When the lowest bit of crc XOR data is set, the step below (XOR
                            // 0x18, shift right, set bit 7) equals a right shift followed by XOR
                            // with 0x8C; otherwise it is a plain right shift.
                            if (((crc ^ extract) & 0x01) != 0)
                            {
                                crc ^= 0x18;
                                crc >>= 1;
                                crc |= 0x80;
                            }
                            else
                            {
                                crc >>= 1;
                                crc &= 0x7F;
                            }

                            // Moves the next data bit into position 0 for the following round.
                            extract >>= 1;
                        }
                    }
                }

                return crc;
            }

            /// <summary>
            /// Outcome of one request/reply exchange. Any value other than Ok makes the calling
            /// code treat the link as lost.
            /// </summary>
            enum AnswerType
            {
                Ok,
                Timeout,
                WrongCRC,
                WrongHeader,
                WrongAnswerLength
            }
            /// <summary>
            /// Command codes written into byte 4 of every request frame.
            /// </summary>
            private enum SubCmd
            {
                GetVersion                 =   0x01,
                GetSerial                  =   0x02,
                GetDeviceName              =   0x03,

                GetScales                  =   0x0a,
                GetPowerMeasurment         =   0x10,
                SetPowerLevel              =   0x11,
                GetNominalPower            =   0x13,
                SetPercentagePowerLevel    =   0x14,

                GetServiceSettings         =   0x16,
                SetServiceSettings         =   0x17,
                GetState                   =   0x18,
                SetKeysState               =   0x19,

                GetBurstParams             =   0x1A,
                SetBurstParams             =   0x1B,

                GetTunerState              =   0x40,
                SetTunerMode               =   0x41,
                MoveTunerMotor             =   0x42,
                GetTunerPresets            =   0x44,
                SetTunerPreset             =   0x45,
                ApplyTunerPreset           =   0x46,
            }

            /// <summary>
            /// Decoded from the low two bits of the first GetState reply byte, where the values 2
            /// and 3 both map to LocalMode.
            /// </summary>
            public enum enmWorkMode
            {
                RemoteMode = 0,
                GUIMode = 1,
                LocalMode = 2
            }

            /// <summary>
            /// Scale of a power value, either reported in a 2-bit field of the measurement reply or
            /// chosen by SetPowerLevel. The value unknown also means that no power command is
            /// pending.
            /// </summary>
            public enum enmTypeScaleOfPower
            {
                mW = 0,
                percent = 1,
                unknown = 2
            }

            public enum enmWorkModeKeys
            {
                GUI=1,
                LocalOrRemote=0
            }
            public enum enmOnOff
            {
                On=1,
                Off=0
            }
            public enum enmExternalInternal
            {
                External=1,
                Internal=0
            }
            public enum enmEnabledDisabled
            {
                Enabled=1,
                Disabled=0
            }
            public enum enmLocalExternal
            {
                LocalController=1,
                ExternalConnection=0
            }
            public enum enmReqestedPowerMeans
            {
                LoadPower=1,
                ForwardPower=0
            }

            /// <summary>
            /// Desired key settings that SendKeys queues and _SendCmd_SetState sends as one byte.
            /// </summary>
            public class KeysState
            {
                public enmWorkModeKeys WorkMode;
                public enmOnOff RF;
                public enmExternalInternal SourceSelect;
                public enmEnabledDisabled BlankLoc;
                public enmEnabledDisabled BurstMode;
                public enmLocalExternal BurstSelect;
                public enmReqestedPowerMeans PowerMode_RequestedPowerMeans;

                /// <summary>
                /// Field-by-field copy, so the polling loop can send a snapshot while callers queue
                /// a new state.
                /// </summary>
                public KeysState Clone()
                {
                    return new KeysState
                    {
                        WorkMode = this.WorkMode,
                        RF = this.RF,
                        SourceSelect = this.SourceSelect,
                        BlankLoc = this.BlankLoc,
                        BurstMode = this.BurstMode,
                        BurstSelect = this.BurstSelect,
                        PowerMode_RequestedPowerMeans = this.PowerMode_RequestedPowerMeans
                    };
                }
                /// <summary>
                /// Packs one bit per field: bit 0 GUI, bit 1 RF on, bit 2 external source, bit 3
                /// blank loc, bit 4 burst on, bit 5 local controller, bit 6 load power. For
                /// example, GUI with RF on and everything else off gives 0x03.
                /// </summary>
                public byte ToByteCode()
                {
                    enmKeys res = enmKeys.None;
                    if (this.WorkMode == enmWorkModeKeys.GUI)
                        res |= enmKeys.workMode_GUI;
                    else
                        res |= enmKeys.None;

                    if (this.RF == enmOnOff.On)
                        res |= enmKeys.RF_ON;
                    else
                        res |= enmKeys.None;

                    if (this.SourceSelect == enmExternalInternal.External)
                        res |= enmKeys.sourceSelect_External;
                    else
                        res |= enmKeys.None;

                    if (this.BlankLoc == enmEnabledDisabled.Enabled)
                        res |= enmKeys.blankLoc_Enabled;
                    else
                        res |= enmKeys.None;

                    if (this.BurstMode == enmEnabledDisabled.Enabled)
                        res |= enmKeys.burstMode_Enabled;
                    else
                        res |= enmKeys.None;

                    if (this.BurstSelect == enmLocalExternal.LocalController)
                        res |= enmKeys.burstSelect_localController;
                    else
                        res |= enmKeys.None;

                    if (this.PowerMode_RequestedPowerMeans == enmReqestedPowerMeans.LoadPower)
                        res |= enmKeys.powerMode_RequestedPower_Means_Load_Power;
                    else
                        res |= enmKeys.None;


                    return (byte)res;
                }


                /// <summary>
                /// The zero-valued members name the cleared state of each bit, so OR-ing them into
                /// the result changes nothing.
                /// </summary>
                [Flags]
                private enum enmKeys : int
                {
                    None = 0x00, 
                    workMode_GUI                                   = 0x01,
                    workMode_LocalOrRemote                         = 0x00,
                    RF_ON                                          = 0x02,
                    RF_OFF                                         = 0x00,
                    sourceSelect_External                          = 0x04,
                    sourceSelect_Internal                          = 0x00,
                    blankLoc_Enabled                               = 0x08,
                    blankLoc_Disabled                              = 0x00,
                    burstMode_Enabled                              = 0x10,
                    burstMode_Disabled                             = 0x00,
                    burstSelect_localController                    = 0x20,
                    burstSelect_externalConnection                 = 0x00,
                    powerMode_RequestedPower_Means_Load_Power      = 0x40,
                    powerMode_RequestedPower_Means_Forward_Power   = 0x00,
                }
            }
            /// <summary>
            /// Identity data read by UpdateDeviceInfo. NominalPower is the reply value divided by
            /// 10.
            /// </summary>
            public struct DeviceInfo
            {
                public      byte        Family;
                public      byte        HardwareVersion;
                public      ushort      FirmwareVersion;
                public      string      Serial;
                public      string      DeviceName;
                public      double      NominalPower;
            }
            /// <summary>
            /// One sample: mode and flags from GetState plus readings and their scale codes from
            /// the power measurement reply.
            /// </summary>
            public struct DeviceState
            {
                public      enmWorkMode         WorkMode;
                public      StateStruct         Flags;

                public      float               ForwardPower;
                public      float               ReflectedPower;
                public      float               RequestedPower;
                public      float               Temperature;
                public      float               LoadPower;
                public      float               VSWR;

                public      enmTypeScaleOfPower       Forward_PMODE;
                public      enmTypeScaleOfPower       Reflected_PMODE;
                public      enmTypeScaleOfPower       Requested_PMODE;
                public      enmTypeScaleOfPower       Load_PMODE;


                public static DeviceState Null { get{ return _null;} }
                /// <summary>
                /// Placeholder with NaN power and temperature readings. VSWR and the other fields
                /// keep their defaults.
                /// </summary>
                private static readonly DeviceState _null = new DeviceState { ForwardPower = float.NaN, RequestedPower = float.NaN, ReflectedPower = float.NaN, LoadPower = float.NaN, Temperature = float.NaN} ;
            }
            /// <summary>
            /// Status bits decoded from the 16-bit word of the GetState reply: bits 0 to 9 and bit
            /// 12 are used, and the rest are ignored.
            /// </summary>
            public struct StateStruct
            {
                public bool PWR_ON;
                public bool OVER_HEAT;
                public bool REV_LIMIT;
                public bool FORWARD_LIMIT;
                public bool RF_ON;
                public bool BURST_ENABLE;
                public bool BURST_SELECT;
                public bool BLANK_LOC_EN;
                public bool SOURCE_SELECT;
                public bool ILOCK;
                public bool POWER_MODE;
            }

            /// <summary>
            /// Variant for commands without payload, forwarding an empty payload.
            /// </summary>
            AnswerType _SendPacket(byte address, SubCmd subCmd, int needAnswerLength, out byte[] answer)
            {
                return _SendPacket(address, subCmd, new byte[] { }, needAnswerLength, out answer);
            }
            /// <summary>
            /// Variant for single-byte payloads, wrapping the byte in an array.
            /// </summary>
            AnswerType _SendPacket(byte address, SubCmd subCmd, byte additionalData, int needAnswerLength, out byte[] answer)
            {
                return _SendPacket(address, subCmd, new byte[] { additionalData }, needAnswerLength, out answer);
            } 
            /// <summary>
            /// Frame layout: 0x97, length, 0xAA, address, command, payload, CRC. The length byte
            /// counts the payload plus 4, so the whole frame is length + 2 bytes.
            /// </summary>
            private byte[] _BuildCommand(byte address, SubCmd subCmd, byte[] additionalData)
            {
                int additionalDataLength = (additionalData == null) ? 0 : additionalData.Length;
                // The length byte cannot exceed 255, so a payload longer than 251 bytes yields
                // null.
                if (additionalDataLength + 4 > 255)
                    return null;

                byte[] res = new byte[additionalDataLength + 6];
                res[0] = 0x97; // SYNC

                // For example, a command without payload is 6 bytes long with a length byte of 4.
                res[1] = (byte)(additionalDataLength + 4);     // Length
                res[2] = 0xAA; // MAGIC eh?
                res[3] = address; //address
                res[4] = (byte)subCmd;
                if (additionalData != null)
                {
                    if (additionalDataLength > 0)
                        Array.Copy(additionalData, 0, res, 5, additionalData.Length);
                }

                // The CRC covers every byte before it, the sync byte included.
                res[additionalDataLength + 5] = (byte)_CalcCRC8(res, 0, res.Length-1);

                return res;
            }
            AnswerType _SendPacket(byte address, SubCmd subCmd, byte[] additionalData, int needAnswerLength, out byte[] answer)
            {

                byte[] command = _BuildCommand(address, subCmd, additionalData);

                // The transport's Locker keeps a request and its reply together when Run and the
                // polling loop talk to the device at the same time.
                lock (_transport.Locker)
                {
                    // Stale input is dropped first so that a late reply to an earlier request
                    // cannot be taken for this one.
                    _transport.DiscardInBuffer();

                    _transport.Send(command, 0, command.Length);

                    // The fixed 100 ms pause gives the device time to answer before the single
                    // Read call.
                    Thread.Sleep(100);

                    return _ReceiveAnswer(subCmd, needAnswerLength, out answer);
                }
            }
            AnswerType _ReceiveAnswer(SubCmd subCmd, int needAnswerLength, out byte[] answer)
            {
                answer = null;

                // The reply has the same frame layout as a request, so needAnswerLength + 6 bytes
                // are expected. Set commands pass 0 and expect a bare 6-byte frame.
                byte[] data = new byte[needAnswerLength + 6];
                int n = _transport.Read(data, 0, data.Length);

                // Checks run in this order: short read, then length, then header, then CRC. A
                // reply under 6 bytes counts as a timeout.
                if (n < 6)
                    return AnswerType.Timeout;

                // Both the length byte and the number of bytes read must match the expected size
                // exactly.
                if (data[1] != needAnswerLength + 4 || n != needAnswerLength + 6)
                    return AnswerType.WrongAnswerLength;

                if (data[0] != 0x97 || data[2] != 0xAA)
                    return AnswerType.WrongHeader;

                // The CRC is recomputed over all bytes but the last and compared with the last
                // byte.
                if (_CalcCRC8(data, 0, data.Length - 1) != data[data.Length - 1])
                    return AnswerType.WrongCRC;

                answer = new byte[needAnswerLength];
                // The payload starts after sync, length, marker, address and command, at offset 5.
                Array.Copy(data, 5, answer, 0, needAnswerLength);

                return AnswerType.Ok;
            }

            AnswerType _SendCmd_GetSerial(byte address, out string serial)
            {
                serial = "";

                byte[] answer;
                // The address argument is not used; the request always goes to DevAddress.
                AnswerType res = _SendPacket(DevAddress, SubCmd.GetSerial, 32, out answer);

                if (res != AnswerType.Ok)
                    return res;

                // Trailing NUL and space bytes of the 32-byte field are cut off. For example,
                // "ABC" followed by 29 zero bytes gives l = 2 and the serial "ABC", while an
                // all-blank field leaves the empty string.
                int l = answer.Length - 1;
                for (; l >= 0; l--)
                {
                    if (answer[l] != 0 && answer[l] != 32)
                        break;
                }
                if (l >= 0)
                {
                    serial = Encoding.ASCII.GetString(answer, 0, l + 1);
                }

                return AnswerType.Ok;
            }
            AnswerType _SendCmd_GetVersion(byte address, out byte family, out byte hardwareVersion, out ushort firmwareVersion)
            {
                family = 0;
                hardwareVersion = 0;
                firmwareVersion = 0;

                byte[] answer;
                AnswerType res = _SendPacket(DevAddress, SubCmd.GetVersion, 4, out answer);

                if (res != AnswerType.Ok)
                    return res;

                family = answer[0];
                hardwareVersion = answer[1];
                // The firmware version is read from payload bytes 2 and 3 in the host's byte
                // order, which is little-endian on usual platforms.
                firmwareVersion = BitConverter.ToUInt16(answer, 2);
                return AnswerType.Ok;
            }
            AnswerType _SendCmd_GetDeviceName(byte address, out string deviceName)
            {
                deviceName = "";

                byte[] answer;
                AnswerType res = _SendPacket(DevAddress, SubCmd.GetDeviceName, 32, out answer);

                if (res != AnswerType.Ok)
                    return res;

                // The name is trimmed of trailing NUL and space bytes in the same way as the
                // serial.
                int l = answer.Length - 1;
                for (; l >= 0; l--)
                {
                    if (answer[l] != 0 && answer[l] != 32)
                        break;
                }
                if (l >= 0)
                {
                    deviceName = Encoding.ASCII.GetString(answer, 0, l + 1);
                }

                return AnswerType.Ok;
            }
            AnswerType _SendCmd_GetNominalPower(byte address, out float nominalPower)
            {
                nominalPower = 0;

                byte[] answer;
                AnswerType res = _SendPacket(DevAddress, SubCmd.GetNominalPower, 2, out answer);

                if (res != AnswerType.Ok)
                    return res;

                // The reply holds tenths. For example, a raw 1500 gives 150.
                nominalPower = BitConverter.ToUInt16(answer, 0)/10f;

                return AnswerType.Ok;
            }

            AnswerType _SendCmd_GetState(byte address, out enmWorkMode workMode, out StateStruct flags)
            {
                workMode = enmWorkMode.RemoteMode;
                flags = new StateStruct();
                
                byte[] answer;
                AnswerType res = _SendPacket(DevAddress, SubCmd.GetState, 3, out answer);

                if (res != AnswerType.Ok)
                    return res;

                // Only the low two bits select the mode: 0 gives RemoteMode, 1 gives GUIMode, and
                // 2 or 3 give LocalMode.
                if ((answer[0] & 0x03) == 0x00)
                    workMode = enmWorkMode.RemoteMode;
                else if ((answer[0] & 0x03) == 0x01)
                    workMode = enmWorkMode.GUIMode;
                else
                    workMode = enmWorkMode.LocalMode;
                
                // The flag word is read from payload bytes 1 and 2 in host byte order.
                UInt16 state = BitConverter.ToUInt16(answer, 1);
                flags.PWR_ON = (state & (0x01)) != 0; // (1 << 0)
                flags.OVER_HEAT = (state & (0x01<<1)) != 0; // (1<<1)
                flags.REV_LIMIT = (state & (0x01<<2)) != 0; // (1<<2)
                flags.FORWARD_LIMIT = (state & (0x01<<3)) != 0; // (1<<3)

                flags.RF_ON = (state & (0x01<<4)) != 0; // (1<<4)
                flags.BURST_ENABLE = (state & (0x01<<5)) != 0; // (1<<5)
                flags.BURST_SELECT = (state & (0x01<<6)) != 0; // (1<<6)
                flags.BLANK_LOC_EN = (state & (0x01<<7)) != 0; // (1<<7)

                flags.SOURCE_SELECT = (state & (0x01<<8)) != 0; // (1<<8)
                flags.ILOCK = (state & (0x01<<9)) != 0; // (1<<9)

                // Bits 10, 11 and 13 to 15 of the word are not decoded.
                flags.POWER_MODE = (state & (0x01<<12)) != 0; // (1<<12)

                return AnswerType.Ok;                
            }
            AnswerType _SendCmd_GetPowerMeasurements(byte address, ref DeviceState deviceState)
            {
                // The passed state is reset to Null, which also clears WorkMode and Flags;
                // UpdateDeviceState sets them again afterwards. On failure the caller is left with
                // NaN readings.
                deviceState = DeviceState.Null;

                byte[] answer;
                AnswerType res = _SendPacket(DevAddress, SubCmd.GetPowerMeasurment, 15, out answer);

                if (res != AnswerType.Ok)
                    return res;

                // The first five readings are 16-bit tenths at offsets 0, 2, 4, 6 and 8. For
                // example, a raw 253 gives 25.3.
                deviceState.ForwardPower = BitConverter.ToUInt16(answer, 0)/10f;
                deviceState.ReflectedPower = BitConverter.ToUInt16(answer, 2)/10f;
                deviceState.RequestedPower = BitConverter.ToUInt16(answer, 4)/10f;
                deviceState.Temperature = BitConverter.ToUInt16(answer, 6)/10f;
                deviceState.LoadPower = BitConverter.ToUInt16(answer, 8)/10f;
                // VSWR is a 4-byte float at offsets 10 to 13.
                deviceState.VSWR = BitConverter.ToSingle(answer, 10);

                // Byte 14 packs four 2-bit scale codes: bits 0-1 forward, 2-3 reflected, 4-5
                // requested, 6-7 load. Code 0 means mW, 1 means percent, and 2 or 3 mean unknown.
                // For example, 0x11 gives forward and requested in percent and the other two in
                // mW.
                if ((answer[14] & 0x03) == 0x00)
                    deviceState.Forward_PMODE = enmTypeScaleOfPower.mW;
                else if ((answer[14] & 0x03) == 0x01)
                    deviceState.Forward_PMODE = enmTypeScaleOfPower.percent;
                else
                    deviceState.Forward_PMODE = enmTypeScaleOfPower.unknown;

                if ((answer[14] >> 2 & 0x03) == 0x00)
                    deviceState.Reflected_PMODE = enmTypeScaleOfPower.mW;
                else if ((answer[14] >> 2 & 0x03) == 0x01)
                    deviceState.Reflected_PMODE = enmTypeScaleOfPower.percent;
                else
                    deviceState.Reflected_PMODE = enmTypeScaleOfPower.unknown;

                if ((answer[14] >> 4 & 0x03) == 0x00)
                    deviceState.Requested_PMODE = enmTypeScaleOfPower.mW;
                else if ((answer[14] >> 4 & 0x03) == 0x01)
                    deviceState.Requested_PMODE = enmTypeScaleOfPower.percent;
                else
                    deviceState.Requested_PMODE = enmTypeScaleOfPower.unknown;

                if ((answer[14] >> 6 & 0x03) == 0x00)
                    deviceState.Load_PMODE = enmTypeScaleOfPower.mW;
                else if ((answer[14] >> 6 & 0x03) == 0x01)
                    deviceState.Load_PMODE = enmTypeScaleOfPower.percent;
                else
                    deviceState.Load_PMODE = enmTypeScaleOfPower.unknown;

                return AnswerType.Ok;                
            }
            
            AnswerType _SendCmd_SetState(byte address, KeysState keys)
            {

                byte[] answer;
                // Sends the packed key byte and expects an empty reply payload.
                AnswerType res = _SendPacket(DevAddress, SubCmd.SetKeysState, keys.ToByteCode(), 0, out answer);

                return res;
            }
            AnswerType _SendCmd_SetPowerLevelPercent(byte address, float percentage)
            {
                // Rounds to the nearest whole percent, with midpoints going to even by default,
                // and clamps to 0 to 100. For example, 42.6 sends 42.6 → 43, and 50.5 sends 50.
                byte state = (byte)Math.Min(Math.Max(0, Math.Round(percentage)), 100);

                byte[] answer;
                AnswerType res = _SendPacket(DevAddress, SubCmd.SetPercentagePowerLevel, state, 0, out answer);

                return res;
            }
            AnswerType _SendCmd_SetPowerLevel(byte address, float watts)
            {
                // Converts to tenths, rounds and clamps to the 16-bit range. For example, 12.34
                // becomes 123, sent as two bytes in host order by BitConverter.GetBytes.
                UInt16 state = (UInt16)Math.Min(Math.Max(0, Math.Round(watts * 10)), UInt16.MaxValue);
                



                byte[] answer;
                AnswerType res = _SendPacket(DevAddress, SubCmd.SetPowerLevel, BitConverter.GetBytes(state), 0, out answer);

                return res;
            }
        // *** Обработка непрерывного цикла взаимодействия с устройством  *** //
            void _ThreadStart()
            {
                // MinValue makes the first wait zero, so the first poll happens at once.
                DateTime previousPollTime = DateTime.MinValue;
                // WaitAny returns the index in this array, so exit must stay at 0 and commands at
                // 1.
                WaitHandle[] waitHandles = new WaitHandle[] {_needExit, _hasCommands};

                while (true)
                {
                    {
                        // Waits only for what is left of PollDelay since the last poll. For
                        // example, with 0.5 s and 0.2 s already spent, it waits at most 0.3 s.
                        TimeSpan pollDelaySpan = PollDelay - (DateTime.Now - previousPollTime);

                        // A negative remainder, from a poll that took longer than PollDelay, would
                        // be rejected by WaitAny, so it is clamped to zero.
                        if (pollDelaySpan.TotalMilliseconds < 0) pollDelaySpan = TimeSpan.FromSeconds(0);

                        int whID = WaitHandle.WaitAny(
                            waitHandles,
                            pollDelaySpan);

                        // A timeout returns WaitTimeout, which is neither 0 nor 1, and simply
                        // leads to a normal poll.
                        if (whID == 0)  
                        {
                            // Необходимо закончить
                            break;
                        }
                        else if(whID == 1)
                        {
                            // Необходимо отработать команды
                            _hasCommands.Reset();
                        }

                        // The poll time is taken after waking, so a command wakeup also restarts
                        // the PollDelay interval.
                        previousPollTime = DateTime.Now;
                    } //ожидание следующего таймаута
                    
                    try
                    {
                        // While the link is down, identity is refreshed first. If that fails, the
                        // cycle skips the commands and readings and waits again.
                        if (_connected == false || _transport.Connected == false)
                        {
                            if (UpdateDeviceInfo() == false)
                                continue;
                        }


                        // The pending keys are cloned under the lock, so the slow send runs
                        // without holding lock(this) while callers can still queue new keys.
                        KeysState keyStateCopy = null;
                        lock (this)
                        {
                            if (_QueueCommand_SetState != null)
                                keyStateCopy = _QueueCommand_SetState.Clone();
                        }

                        if (keyStateCopy != null)
                        {
                            AnswerType res1 = _SendCmd_SetState(DevAddress, keyStateCopy);
                            if (res1 != AnswerType.Ok)
                            {
                                _connected = false;
                                continue;
                            }

                            lock (this)
                            {
                                // The pending keys are cleared only if they still encode the same
                                // byte as the keys just sent. Keys queued during the send are kept
                                // for the next cycle.
                                if(_QueueCommand_SetState!= null && _QueueCommand_SetState.ToByteCode() == keyStateCopy.ToByteCode())
                                    _QueueCommand_SetState= null;
                            }
                        }
                            
                        // Level and scale are read together under one lock so that they always
                        // belong to the same SetPowerLevel call.
                        float targetPower = float.NaN;
                            enmTypeScaleOfPower scale;
                        lock(this)
                        {
                            scale = _QueueCommand_ScaleOfSetPower;
                            targetPower = _QueueCommand_SetPowerLevel;
                        }


                        // A power command runs only when both a level and a known scale are
                        // pending.
                        if(float.IsNaN(targetPower) == false && scale != enmTypeScaleOfPower.unknown)
                        { 
                            AnswerType res1;
                            if(scale == enmTypeScaleOfPower.mW)
                            {
                                res1 = _SendCmd_SetPowerLevel(DevAddress, targetPower);
                            }
                            else if(scale == enmTypeScaleOfPower.percent)
                            {
                                res1 = _SendCmd_SetPowerLevelPercent(DevAddress, targetPower);
                            }
                            else
                            {
                                // Unreachable for the scales checked above, but it would count as
                                // a failed exchange.
                                res1 = AnswerType.Timeout;
                            }
                            
                            // After a failed send the command stays pending and is retried after
                            // the next wait.
                            if (res1 != AnswerType.Ok)
                            {
                                _connected = false;
                                continue;
                            }
                            
                            lock(this)
                            {
                                // The pending level is cleared only if no newer SetPowerLevel
                                // replaced it during the send.
                                if(targetPower == _QueueCommand_SetPowerLevel && scale == _QueueCommand_ScaleOfSetPower)
                                {
                                    _QueueCommand_ScaleOfSetPower = enmTypeScaleOfPower.unknown;
                                    _QueueCommand_SetPowerLevel = float.NaN;
                                }
                                
                            }
                            
                        }
                        

                        // Потом читаем показания...
                        if(UpdateDeviceState() == false)
                            continue;
                        

                        // The link counts as up only after commands and readings have all
                        // succeeded in this cycle.
                        _connected = true;
                     }
                     catch (Exception)
                     {
                        // Any exception drops the link and disconnects the transport, and the loop
                        // keeps running.
                        _connected = false;
                        _transport.Disconnect();
                     }
                }

            }

            /// <summary>
            /// Called by both Run and the polling loop, it takes two exchanges and returns false if
            /// either fails.
            /// </summary>
            bool UpdateDeviceState()
            {
                enmWorkMode workMode;
                StateStruct stateStruct;

                // A failed state query sets _connected to false and returns before the measurement
                // is requested.
                if (_SendCmd_GetState(DevAddress, out workMode, out stateStruct) != AnswerType.Ok)
                {
                    _connected = false;
                    return false;
                }
                // Mode and flags are published right away, so they stay current even if the
                // measurement request then fails.
                lock (this)
                {
                    _deviceState.WorkMode = workMode;
                    _deviceState.Flags = stateStruct;
                }

                DeviceState rf = new DeviceState();
                {
                    rf.WorkMode = workMode;
                    rf.Flags = stateStruct;
                }


                // The measurement call resets rf to Null before filling it, which drops the mode
                // and flags set just above.
                if (_SendCmd_GetPowerMeasurements(DevAddress, ref rf) != AnswerType.Ok)
                {
                    _connected = false;
                    return false;
                }
                // ...и заливаем в общий контекст
                lock (this)
                {
                    // Mode and flags are set again after that reset, and the finished sample
                    // replaces _deviceState as a whole.
                    rf.WorkMode = workMode;
                    rf.Flags = stateStruct;
                    _deviceState = rf;
                }
                return true;
            }
            /// <summary>
            /// Always reads the serial, and reads the rest only when the serial is new. Returns
            /// false on the first failed exchange and sets _connected to false.
            /// </summary>
            bool UpdateDeviceInfo()
            {
                string serial;
                if (_SendCmd_GetSerial(DevAddress, out serial) != AnswerType.Ok)
                {
                    _connected = false;
                    return false;
                }
                // If the serial is empty or differs from the stored one, version, name and nominal
                // power are read again.
                if (String.IsNullOrEmpty(_deviceInfo.Serial) || String.CompareOrdinal(_deviceInfo.Serial, serial) != 0)
                {

                    byte family;
                    byte hardwareVersion;
                    UInt16 firmwareVersion;
                    if (_SendCmd_GetVersion(DevAddress, out family, out hardwareVersion, out firmwareVersion) != AnswerType.Ok)
                    {
                        _connected = false;
                        return false;
                    }
                    _deviceInfo.Family = family;
                    _deviceInfo.HardwareVersion = hardwareVersion;
                    _deviceInfo.FirmwareVersion = firmwareVersion;

                    string deviceName;
                    if (_SendCmd_GetDeviceName(DevAddress, out deviceName) != AnswerType.Ok)
                    {
                        _connected = false;
                        return false;
                    }
                    _deviceInfo.DeviceName = deviceName;


                    float nominalPower;
                    if (_SendCmd_GetNominalPower(DevAddress, out nominalPower) != AnswerType.Ok)
                    {
                        _connected = false;
                        return false;
                    }
                    _deviceInfo.NominalPower = nominalPower;
                    // The serial is stored last. If any step above fails, the old serial stays and
                    // the next call repeats the full read.
                    _deviceInfo.Serial = serial;
                }

                return true;
            }

        //======== External methods=============//
            public void SendKeys(KeysState needState)
            {
                // A null argument is rejected with NullReferenceException.
                if (needState == null)
                    throw new NullReferenceException();

                lock (this)
                {
                    // The caller's object itself is stored, and a newer call replaces any keys not
                    // yet sent. The polling loop clones it before sending.
                    _QueueCommand_SetState = needState;

                    _hasCommands.Set();
                }
            }
            public void SetPowerLevel(float powerLevel, enmTypeScaleOfPower units)
            {
                // Negative and NaN levels are rejected for every scale.
                if (powerLevel < 0 || float.IsNaN(powerLevel))
                    throw new ArgumentOutOfRangeException();
                if (units == enmTypeScaleOfPower.mW) 
                {
                    // The mW limit is 6553.5, because the value is sent as 16-bit tenths with a
                    // maximum of 65535.
                    if (powerLevel > 65535 / 10f)
                        throw new ArgumentOutOfRangeException();
                }
                else if (units == enmTypeScaleOfPower.percent) 
                {
                    if (powerLevel > 100)
                        throw new ArgumentOutOfRangeException();
                }
                else
                {
                    // The scale unknown is rejected, since it marks that no power command is
                    // pending.
                    throw new ArgumentOutOfRangeException();
                }

                lock (this)
                {
                    // Scale and level are stored under one lock and replace any power command not
                    // yet sent; the event then wakes the polling loop.
                    _QueueCommand_ScaleOfSetPower = units;
                    _QueueCommand_SetPowerLevel = powerLevel;
                    _hasCommands.Set();
                }
            }
        #endregion
    }
}
