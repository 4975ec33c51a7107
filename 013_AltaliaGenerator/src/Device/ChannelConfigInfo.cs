/*
 * Exposes one channel's capabilities and limits from a ChannelInfo snapshot taken once in the
 * constructor. The Is*Support flags and the frequency, gain, clock-length, delay and period limits
 * never re-query the device. The amplitude and offset limits differ: each access asks the channel
 * for its current DAC range and searches RangeParams for it, returning 0 when no entry matches.
 * Channel and ChannelCalibration use these values for clamping, support checks and per-range
 * setup.
 */
using System;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Device
{
	public class ChannelConfigInfo
    {
        /// <summary>
        /// Read once; changes on the device after construction are not seen by the properties that
        /// use this snapshot.
        /// </summary>
        private readonly ChannelInfo _channelInfo;
        private readonly IGeneratorChannel _channel;

		public ChannelConfigInfo(IGeneratorChannel channel)
		{
			_channel = channel;
            _channelInfo = _channel.GetChannelInfo();
		}
        public bool IsNumberPeriodSupport
        {
            get
            {
                // Each flag goes through Convert.ToBoolean, so for a numeric flag any non-zero
                // value counts as supported.
                return Convert.ToBoolean(_channelInfo.changeTools.isNumberPeriodSupport);
            }

        }

        public bool IsOnePeriodSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isOnePeriodSupport);
            }

        }

        public bool IsFilterSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isFilterSupport);
            }

        }

        public bool IsDelayChanEnable
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isDelayChannelSupport);
            }
        }

        public bool IsStartSourceSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isSourceStartSupport);
            }
        }

        public bool IsAmplitudeSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isAmplitudeSupport);
            }
        }

        public bool IsFrequencySupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isFrequencySupport);
            }
        }

        public bool IsOffsetSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isOffsetSupport);
            }
        }

        public bool IsTypeSignalSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isTypeSignalSypport);
            }
        }

        public bool IsPhaseSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isPhaseSupport);
            }
        }

        public bool IsCallibrateSupport
        {
            get
            {
                // Checked by ChannelCalibration.AskForCalibration before it prompts.
                return Convert.ToBoolean(_channelInfo.changeTools.isColibrateSupport);
            }
        }

        public bool IsClockOutSupport
        {
            get
            {
                // Gates lazy creation of the clock-output control in Channel.GetClockOutput.
                return Convert.ToBoolean(_channelInfo.changeTools.isClockOutputSupport);
            }
        }

        public bool IsLengthClockOutSupport
        {
            get
            {
                return Convert.ToBoolean(_channelInfo.changeTools.isClockOutputLengthSupport);
            }
        }

        public bool IsPauseSupport
        {
            get
            {
                // Checked by Channel.CanPause together with the Started status.
                return Convert.ToBoolean(_channelInfo.changeTools.isPauseSupport);
            }
        }

        public bool IsDacRangeSupport
		{
			get
			{
				return Convert.ToBoolean(_channelInfo.changeTools.isDacOutRangeSupport);
			}
		}
        
		public double MaxGain
		{
			get
			{
				return _channelInfo.maxGain;
			}
		}

		public double MinGain
		{
			get
			{
				return _channelInfo.minGain;
			}
		}

		public double MinFreq
		{
			get
			{
				// MinFreq and MaxFreq are the bounds that Channel.Frequency clamps to.
				return _channelInfo.minFrequency;
			}
		}

		public double MaxFreq
		{
			get
			{
				return _channelInfo.maxFrequency;
			}
		}

        public double MinLengthClock
        {
            get
            {
                // MinLengthClock and MaxLengthClock are the bounds that Channel.SetClockOutLength
                // clamps to.
                return _channelInfo.minClockOutputLength;
            }
        }

        public double MaxLengthClock
        {
            get
            {
                return _channelInfo.maxClockOutputLength;
            }
        }

		public double MaxStartDelay
		{
			get
			{
				return _channelInfo.maxStartDelay;
			}
		}

		public double MaxPeriods
		{
			get
			{
				return _channelInfo.maxPeriodNumber;
			}
		}

		public StartSource[] SupportStartSource
		{
			get
			{
				return _channelInfo.SupportedStartSource;
			}
		}

		public WaveformType[] SupportWaveformTypes
		{
			get
			{
				return _channelInfo.SupportedWaveform;
			}
		}

        /// <summary>
        /// Массив зарегестрированых на приборе диапазонов ЦАПа
        /// </summary>
        public RangeParams[] RangeParams
        {
            // ChannelCalibration builds its per-range dictionaries from this list, and the four
            // limit lookups below search it.
            get { return _channelInfo.RangeConfig; }
        }

        /// <summary>
        /// Получение количества диапазонов прибора
        /// </summary>
        /// <returns>int: количество</returns>
        public int GetCountDacRanges()
        {
            // Reads Length on the device's list, so a null list throws here.
            return RangeParams.Length;
        }

        /// <summary>
        /// Each of these four asks the device for the current range on every access, so the result
        /// follows range changes; with range A at -5..5 and range B at -1..1, MaxAmplitude reads 5,
        /// then 1 after switching to B.
        /// </summary>
        public double MaxOffset => GetMaxOffset(_channel.GetDacRange());

        public double MinOffset => GetMinOffset(_channel.GetDacRange());

        public double MaxAmplitude => GetMaxAmpl(_channel.GetDacRange());

        public double MinAmplitude => GetMinAmpl(_channel.GetDacRange());

        private double GetMaxAmpl(DacRange range)
        {
            // Linear search by Equals on the range; when no entry matches, the limit is 0.
            foreach (var conf in RangeParams)
            {
                if (conf.Range.Equals(range))
                    return conf.MaxAmplitude;
            }

            return 0;
        }

        private double GetMinAmpl(DacRange range)
        {
            foreach (var conf in RangeParams)
            {
                if (conf.Range.Equals(range))
                    return conf.MinAmplitude;
            }

            return 0;
        }

        private double GetMinOffset(DacRange range)
        {
            // Same lookup as the amplitude helpers, returning the offset bounds instead.
            foreach (var conf in RangeParams)
            {
                if (conf.Range.Equals(range))
                    return conf.MinOffset;
            }

            return 0;
        }
        private double GetMaxOffset(DacRange range)
        {
            foreach (var conf in RangeParams)
            {
                if (conf.Range.Equals(range))
                    return conf.MaxOffset;
            }

            return 0;
        }
	}
}
