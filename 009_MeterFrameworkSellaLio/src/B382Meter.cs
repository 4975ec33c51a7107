using System;

using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Мультиметр B382 (B385 answers with its own type ID): channels U1, U2, I1, I2, current ranges for I1 and I2.
    /// Points are stored interleaved over the enabled channels in a ring of RingSize words addressed by word;
    /// writes without a flush argument are collected until FlushProtocol or the next read.
    /// </summary>
    public class B382Meter : AMDevice
    {
        public const int ChannelCount = 4;
        public const int RangeCount = 2;
        public const int RingSize = 0x1000;

        /// <summary>
        /// Tick of the sampling period, in seconds.
        /// </summary>
        public const double Tick = 10e-9;

        private CalibrationCollection _Calibrations = new CalibrationCollection(ChannelCount, RangeCount);

        public B382Meter(FusedTransport transport) : base(transport)
        {
            DeviceType = EnumAMDeviceType.B382_Multimeter;
            DeviceID = AMHelper.PID(DeviceType);
        }

        #region Calibration

        public Calibration GetCalibration(int ch, int range)
        {
            return _Calibrations.Get(ch, range);
        }

        public void ReadCalibrations()
        {
            _Calibrations = ReadCalibrationCollection(ChannelCount, RangeCount);
        }

        #endregion

        #region Settings

        public void Reset()
        {
            DoAction(EnumAMAction.Reset, false);
        }

        public void SetMeasMode(bool logger, bool flush)
        {
            _Protocol.Write(new W1Register(logger ? W1Register.EnumConfig.LoggerOn : W1Register.EnumConfig.LoggerOff), flush);
        }

        public void SetChStates(bool u1, bool u2, bool i1, bool i2)
        {
            WriteValue(WValueRegister.ChStates, (u1 ? 1u : 0) | (u2 ? 2u : 0) | (i1 ? 4u : 0) | (i2 ? 8u : 0), false);
        }

        public void SetSegment(int prePostHist, int dataSize)
        {
            WriteValue(WValueRegister.Segment, (UInt32)dataSize, false);
            WriteValue(WValueRegister.PreHistory, unchecked((UInt32)prePostHist), false);
        }

        public void SetSamplingPeriod(double seconds)
        {
            WriteValue(WValueRegister.SamplingPeriod, (UInt32)Math.Round(seconds / Tick, MidpointRounding.AwayFromZero), false);
        }

        public void SetSynchSettings(bool normal, bool positiveEdge, bool hub, uint source, int filter, ushort level)
        {
            WriteValue(WValueRegister.Synch, WValueRegister.SynchWord(normal, positiveEdge, hub, source, filter, level), false);
        }

        /// <summary>
        /// Current ranges of I1 and I2.
        /// </summary>
        public void SetChRange(EnumB382ChRange i1, EnumB382ChRange i2)
        {
            WriteValue(WValueRegister.InputConfig, (uint)i1 | ((uint)i2 << 8), false);
        }

        #endregion

        #region Measurement

        public void Start(bool flush)
        {
            DoAction(EnumAMAction.Start, flush);
        }

        public void StopLogger(bool flush)
        {
            DoAction(EnumAMAction.Stop, flush);
        }

        public R4RegisterBase GetStatus()
        {
            var r4 = new R4RegisterBase();
            _Protocol.Read(r4);
            return r4;
        }

        /// <summary>
        /// The next GetData reads from this word address.
        /// </summary>
        public void PrepareForReading(uint wordAddress)
        {
            WriteValue(WValueRegister.ReadPointer, wordAddress % RingSize, false);
        }

        /// <summary>
        /// Fills the whole buffer with the words from the read pointer on.
        /// </summary>
        public void GetData(ushort[] buffer)
        {
            _Protocol.Read(new R1Register(buffer));
        }

        /// <summary>
        /// Gives the words before this address back to the logger.
        /// </summary>
        public void SetReadPtr(uint wordAddress, bool flush)
        {
            WriteValue(WValueRegister.ReleasePointer, wordAddress % RingSize, flush);
        }

        #endregion
    }
}
