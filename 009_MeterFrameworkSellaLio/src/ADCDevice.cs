using System;

using MeterFramework.SellaLio.Transport;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Плата АЦП семейства AM: 4 channels whose points are stored interleaved over the enabled channels in a ring
    /// of BlockCount blocks of BlockSize 16-bit words. An oscilloscope frame is found through R4 (PreReg); the logger
    /// writes the ring on, R4 gives the blocks written and W8 frees what the host has read.
    /// </summary>
    public class ADCDevice : AMDevice
    {
        public const int ChannelCount = 4;
        public const int RangeCount = 2;
        public const int BlockSize = 256;
        public const int BlockCount = 131072;

        /// <summary>
        /// Tick of the sampling period, in seconds.
        /// </summary>
        public const double Tick = 10e-9;

        private CalibrationCollection _Calibrations = new CalibrationCollection(ChannelCount, RangeCount);

        protected ADCDevice(FusedTransport transport) : base(transport)
        {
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

        public void InitDDR(bool flush)
        {
            DoAction(EnumAMAction.InitDDR, flush);
        }

        public void Reset(bool flush)
        {
            DoAction(EnumAMAction.Reset, flush);
        }

        public void SetMeasMode(bool logger, bool flush)
        {
            _Protocol.Write(new W1Register(logger ? W1Register.EnumConfig.LoggerOn : W1Register.EnumConfig.LoggerOff), flush);
        }

        public void SetChStates(bool ch1, bool ch2, bool ch3, bool ch4, bool flush)
        {
            WriteValue(WValueRegister.ChStates, (ch1 ? 1u : 0) | (ch2 ? 2u : 0) | (ch3 ? 4u : 0) | (ch4 ? 8u : 0), flush);
        }

        /// <summary>
        /// prePostHist points before the trigger (negative: after it), dataSize points per channel.
        /// </summary>
        public void SetSegment(int prePostHist, int dataSize, bool flush)
        {
            WriteValue(WValueRegister.Segment, (UInt32)dataSize, false);
            WriteValue(WValueRegister.PreHistory, unchecked((UInt32)prePostHist), flush);
        }

        public void SetSamplingPeriod(double seconds, bool flush)
        {
            WriteValue(WValueRegister.SamplingPeriod, (UInt32)Math.Round(seconds / Tick, MidpointRounding.AwayFromZero), flush);
        }

        public void SetSynchSettings(bool normal, bool positiveEdge, bool hub, uint source, int filter, ushort level, bool flush)
        {
            WriteValue(WValueRegister.Synch, WValueRegister.SynchWord(normal, positiveEdge, hub, source, filter, level), flush);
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
        /// The next GetData reads from the start of the block.
        /// </summary>
        public void PrepareForReading(uint block)
        {
            WriteValue(WValueRegister.ReadPointer, (block % BlockCount) * BlockSize, false);
        }

        /// <summary>
        /// Fills the whole buffer with the words from the read pointer on.
        /// </summary>
        public void GetData(ushort[] buffer)
        {
            _Protocol.Read(new R1Register(buffer));
        }

        /// <summary>
        /// Gives the blocks before this one back to the logger.
        /// </summary>
        public void SetReadPtr(uint block, bool flush)
        {
            WriteValue(WValueRegister.ReleasePointer, (block % BlockCount) * BlockSize, flush);
        }

        #endregion
    }
}
