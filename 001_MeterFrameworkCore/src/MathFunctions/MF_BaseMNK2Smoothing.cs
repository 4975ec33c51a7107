using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Centred least-squares smoothing over a window of Size samples; subclasses fill _MNK2Funcs
    /// with one estimator per window size, ordered 5, 7, 9.
    /// </summary>
    public class MF_BaseMNK2Smoothing : MF_ExtendedMath
    {
        public MF_BaseMNK2Smoothing(ICoreMathFunction arg, EnumSize size)
            : base(arg)
        {
            Size = size;
        }

        public MF_BaseMNK2Smoothing(ICoreMathFunction arg)
            : this(arg, EnumSize.S5)
        {
        }

        public enum EnumSize { S5 = 5, S7 = 7, S9 = 9 }

        //1.
        /*!
            Размер полосы сглаживания
        */
        public EnumSize Size
        {
            // Size and _Delta are kept in step: window = 2*_Delta+1, so _Delta 2, 3, 4 gives S5,
            // S7, S9.
            get { return (EnumSize)(_Delta * 2 + 1); }
            // Integer halving of the odd window size: S7 gives (7-1)/2 = 3.
            set { _Delta = ((int)value - 1) / 2; }
        }

        //2.
        /*!
            Полоса расчета сглаживания
        */
        protected int _Delta;

        //3.
        /*!
            Позиции начала участка устойчивой работы сглаживания
        */
        protected long SkipTo
        {
            get { return _Delta; }
        }

        //4.
        /*!
            Проверка необходимости вычисления очередного отсчета
            \with:
                \val <param name="nextlast">Ожидаемое значение NextLast базового аргумента</param>
                \val <returns>True - Отсчет вычисляется, False - т.е. его вычислять не нужно</returns>
                \endwith
        */
        protected override bool NeedNext(long nextlast)
        {
            // A centred sample needs _Delta samples after it, so the argument must reach
            // _ArgPos+_Delta before this position can be computed.
            return (_ArgPos + _Delta >= nextlast);
        }

        //5.
        /*!
            Вычисление очередного отсчета
            \with:
                \val <returns>Очередной отсчет</returns>
                \endwith
        */
        protected override DataSample CalculateSample()
        {
            // The first _Delta positions lack a full left half-window and are passed through
            // unsmoothed.
            if (_ArgPos < SkipTo)
                return _Argument.GetSample(_ArgPos);
            // _Delta 2, 3, 4 maps to indexes 0, 1, 2, matching the 5, 7, 9 order of _MNK2Funcs.
            return _MNK2Funcs[_Delta - 2](_ArgPos);
        }

        //6.
        /*!
            Делегат для функции оценки МНК2 сглаживания
            \with:
                \val <param name="i">Позиция центра полосы</param>
                \val <returns>Очередной отсчет</returns>
                \endwith
        */
        protected delegate DataSample DelegateMNK2(long i);

        //7.
        /*!
            Массив делегатов для различных функций оценки МНК2 сглаживания
        */
        protected DelegateMNK2[] _MNK2Funcs;

        //8.
        /*!
            Функция оценки МНК2 сглаживания
            \with:
                \val <param name="i">Позиция центра полосы</param>
                \val <param name="delta">Длина полосы</param>
                \val <param name="C">Коэффициенты МНК2</param>
                \val <param name="devisor">Нормировочный делитель</param>
                \val <returns>Очередной отсчет</returns>
                \endwith
        */
        protected DataSample MNK2(long i, int delta, int[] C, int devisor)
        {
            // The centre sample supplies Time unchanged; only Value is replaced by the weighted
            // sum.
            DataSample value = _Argument.GetSample(i);
            value.Value *= C[0];
            for (int j = 1; j <= delta; j++)
                value.Value += C[j] * (_Argument.GetSample(i - j).Value + _Argument.GetSample(i + j).Value);
            // The divisor normalises the weights: for 5 points 17 + 2*12 + 2*(-3) = 35.
            value.Value /= devisor;
            return value;
        }
    }
}
