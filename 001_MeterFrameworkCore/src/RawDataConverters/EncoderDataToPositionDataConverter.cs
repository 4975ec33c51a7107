using System;

namespace MeterFramework.Core.RawDataConverters
{
    /// <summary>
    /// Конвертер для данных кодера (позиция)
    /// </summary>
    public class EncoderDataToPositionDataConverter : RawDataConverter
    {
        private ushort _LastPos = 0;
        private int _ABSPos = 0;
        public EncoderDataToPositionDataConverter()
        {
            TickFactor = 1;// расстояние в метрах на 1 тик. по умолчанию - 1
            _Converter = new Converter<ushort, float>(DelegateConverter);
            _ReverseConverter = new Converter<float, ushort>(DelegateReverseConverter);
        }
        /// <summary>
        /// Sets the starting position so the wrap tracking carries on from a known state.
        /// </summary>
        public void Init(int absPos, ushort lastPos)
        {
            _ABSPos = absPos;
            _LastPos = lastPos;
        }
        public void Init()
        {
            Init(0, 0);
        }
        public float TickFactor
        {
            get;
            set;
        }
        private const int _MaxValue= 32768;
        /// <summary>
        /// A 15-bit counter wraps at 32768. A jump of more than half the range is taken as a wrap
        /// in the other direction.
        /// </summary>
        private const int _MaxDelta = _MaxValue/2 ;//32768/2=16384. дельта по значению до которой смотрим что это обработка значения 16383 или это спад с 32777 до 1 (которые отличаются на 16384)
        private const int _MinDelta = -_MaxDelta ;//-32768/2 =-16384. дельта по значению до которой смотрим что это обработка значения 1 или подскок от 0 до 32777 (которые отличаются на -16384)
        float DelegateConverter(ushort value)
        {
            // The top bit is dropped, so only the 15-bit position counts.
            value&=32767;// оставляем 15 бит
            int deltaValue=value-_LastPos;

            if(deltaValue > _MaxDelta)
            {
                // A large upward jump means a backward wrap. Example: last 1, new 32767 gives
                // delta 32766, and the position moves by -2.
                _ABSPos-=(_MaxValue-deltaValue);
            }
            else if ( deltaValue < _MinDelta )
            {
                // A large downward jump means a forward wrap. Example: last 32767, new 1 gives
                // delta -32766, and the position moves by +2.
                _ABSPos+=(_MaxValue+deltaValue);
            }
            else
            {
                _ABSPos+=deltaValue;
            }
            // The output depends on state; samples must be converted once each, in time order, or
            // the position drifts.
            _LastPos=value;
            return TickFactor * _ABSPos;
        }
        ushort DelegateReverseConverter(float value)
        {
            // Positions cannot be turned back into ticks, so ReverseConvert always throws for this
            // converter.
            throw new NotSupportedException("Обратная конвертация не поддерживается");
        }

        public override string Units
        {
            get { return "м"; }
        }
    }
}
