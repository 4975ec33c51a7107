using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Сглаживание по МНК первого порядка.
    /// </summary>
    public class MF_MNK1Smoothing : MF_ExtendedMath
    {
        /// <summary>
        /// Размер сглаживания.
        /// </summary>
        public enum EnumSize
        {
            /// <summary>
            /// 3.
            /// </summary>
            S3 = 3,
            /// <summary>
            /// 5.
            /// </summary>
            S5 = 5,
            /// <summary>
            /// 7.
            /// </summary>
            S7 = 7
        }

        /// <summary>
        /// Задержка фильтра.
        /// </summary>
        private int _Delta;

        /// <summary>
        /// Размер сглаживания.
        /// </summary>
        public EnumSize Size
        {
            get { return (EnumSize) (_Delta*2 + 1); }
            // Example: S5 gives a delay of 2, so two samples are read on each side.
            set { _Delta = ((int) value - 1)/2; }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="size">Размер сглаживания.</param>
        public MF_MNK1Smoothing(ICoreMathFunction arg, EnumSize size) : base(arg)
        {
            Size = size;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        public MF_MNK1Smoothing(ICoreMathFunction arg) : this(arg, EnumSize.S3)
        {
        }

        /// <summary>
        /// Отсчет, с которого начинается сглаживание.
        /// </summary>
        protected long SkipTo
        {
            // Here too SkipTo hides the base property, so the first _Delta samples are passed
            // through unchanged.
            get { return _Delta; }
        }

        /// <summary>
        /// Нужны ли еще какие-то значения.
        /// </summary>
        /// <param name="nextlast">Объем имеющихся данных.</param>
        /// <returns>Требуются ли еще какие-то значения для вычислений.</returns>
        protected override bool NeedNext(long nextlast)
        {
            // This waits until _Delta samples ahead of the current position are available.
            return _ArgPos + _Delta >= nextlast;
        }

        /// <summary>
        /// Вычислить отсчет выходного сигнала.
        /// </summary>
        /// <returns>Отсчет.</returns>
        protected override DataSample CalculateSample()
        {
            if (_ArgPos < SkipTo)
                return _Argument.GetSample(_ArgPos);

            return MNK1(_ArgPos, _Delta,2 * _Delta +1);
        }
        /// <summary>
        /// Сгладить по МНК первого порядка.
        /// </summary>
        /// <param name="i">Позиция отчета.</param>
        /// <param name="delta">Задержка фильтра.</param>
        /// <param name="devisor">Делитель.</param>
        /// <returns>Значением сглаживания.</returns>
        private DataSample MNK1(long i, int delta, int devisor)
        {
            DataSample r = _Argument.GetSample(i);
            for (int j = 1; j <= delta; j++)
            {
                // This is a plain moving average over 2*_Delta + 1 samples centred on i; the time
                // of the output sample is taken from sample i.
                r.Value += _Argument.GetSample(i - j).Value + _Argument.GetSample(i + j).Value;
            }
            r.Value /= devisor;
            return r;
        }
    }
}
