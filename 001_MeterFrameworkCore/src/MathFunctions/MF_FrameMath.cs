/*
 * Base class for functions computed over a window of FrameSize argument samples that either ends
 * at the current position or is centred on it. CalculateSample works out the window bounds, hands
 * them to the subclass's CalculateOnFrame, and returns the current sample carrying that result.
 * SkipTo returns Decimation.
 */
using ValreNor;

namespace MeterFramework.Core.MathFunctions
{
    public abstract class MF_FrameMath : MF_ExtendedMath
    {
        #region Public types
        public enum EnumFramePos
        {
            /// <summary>
            /// Кадр в прошлом
            /// </summary>
            InThePast,
            /// <summary>
            /// Кадр в прошлом и в будущем
            /// </summary>
            PastAndFuture
        }
        #endregion
        #region Variables declaration
        protected override long SkipTo => Decimation;
        public int FrameSize { get; set; }
        public EnumFramePos FramePos { get; set; }
        #endregion
        #region Constructor
        public MF_FrameMath(ICoreMathFunction arg) : base (arg)
        {
            // The defaults are a 100-sample past frame with decimation 10; subclasses may override
            // them in their own constructors.
            Decimation = 10;
            FrameSize = 100;
            FramePos = EnumFramePos.InThePast;
        }
        #endregion

        #region Protected Methods
        protected override bool NeedNext(long nextlast)
        {
            if (FramePos == EnumFramePos.PastAndFuture)
            {
                // A centred frame reads FrameSize / 2 samples ahead, so that lookahead is added to
                // the position before it is compared with nextlast.
                return (_ArgPos + FrameSize / 2 >= nextlast);
            }
            return (_ArgPos >= nextlast);
        }
        /// <summary>
        ///     Метод, вычисляющий значение на заданном фрейме
        /// </summary>
        /// <param name="begpos">Номер начального отсчёта</param>
        /// <param name="endpos">Номер конечного отсчёта</param>
        /// <returns>Результат вычисления функции на заданном фрейме</returns>
        protected abstract float CalculateOnFrame(long begpos, long endpos);

        protected override Altalia.Signals.DataSample CalculateSample()
        {
            var endpos = _ArgPos;
            if (FramePos == EnumFramePos.PastAndFuture)
                endpos += (FrameSize / 2);
            // Frames near the start are shortened. At position 50, with FrameSize 100 and a past
            // frame, begpos would be −49 and becomes 0.
            var begpos = endpos - FrameSize + 1;
            if (begpos < 0) begpos = 0;

            var sample = _Argument.GetSample(_ArgPos);
            sample.Value = CalculateOnFrame(begpos, endpos);
            return sample;
        }
        #endregion
    }
}
