namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Вычисление промежуточного значения.
    /// </summary>
    public abstract class MF_IntervalMath : MF_ExtendedMath
    {
        /// <summary>
        /// Кешированный пропуск.
        /// </summary>
        long? _skipTo = null;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        protected MF_IntervalMath(ICoreMathFunction arg)
            : this(arg, double.NegativeInfinity, double.PositiveInfinity)
        { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        /// <param name="tbeg">Начальное время.</param>
        /// <param name="tend">Конечное время.</param>
        protected MF_IntervalMath(ICoreMathFunction arg, double tbeg, double tend)
            : base(arg)
        {
            Tbeg = tbeg;
            Tend = tend;
        }

        /// <summary>
        /// Начальное время.
        /// </summary>
        public double Tbeg { get; set; }

        /// <summary>
        /// Конечное время.
        /// </summary>
        public double Tend { get; set; }

        /// <summary>
        /// Сброс состояния.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // The cached start position belongs to the old data and has to be found again.
            _skipTo = null;
        }

        /// <summary>
        /// Вычисление отсчетов сигнала.
        /// </summary>
        /// <param name="count">Требуемое количество вычислений.</param>
        /// <returns>Количество вычисленных отсчетов.</returns>
        protected override int InnerNextSample(int count)
        {
            int res = 0;
            long nextLast = _Argument.NextLastIndex;
            do {
                //Проверяем нужно ли нам еще данных
                if(NeedNext(nextLast))
                {
                    if(_Argument.NextSamples(16) < 1)
                        break;
                    nextLast = _Argument.NextLastIndex;
                    continue;
                }

                //пропускаем пока не наступит нужное время.
                long theSkip = SkipTo(nextLast);
                if(_ArgPos < theSkip)
                {	//пропуск
                    _ArgPos = theSkip;
                    continue;
                }

                //проверяем не вышли ли мы за границу
                if(_Argument.GetSample(_ArgPos).Time > Tend)	
                    break;	//закончили
                _Cache.Enqueue(CalculateSample());
                _ArgPos++;
                res++;
            } while (res < count);
            return res;
        }

        /// <summary>
        /// Нужны ли еще какие-то значения.
        /// </summary>
        /// <param name="nextlast">Объем имеющихся данных.</param>
        /// <returns>Требуются ли еще какие-то значения для вычислений.</returns>
        protected override bool NeedNext(long nextlast)
        {
            return _ArgPos >= nextlast;
        }

        /// <summary>
        /// Перемотать в нужную позицию.
        /// </summary>
        /// <param name="nextlast">Объем доступных данных.</param>
        /// <returns>Позиция семпла дл обработки.</returns>
        private long SkipTo(long nextlast)
        {
            // Once it is found, the start position is cached until Reset.
            if (_skipTo != null)
                return _skipTo.Value;

            if (double.IsNegativeInfinity(Tbeg))
            {
                _skipTo = 0;
                return _skipTo.Value;
            }

            var last = _Argument.GetSample(nextlast - 1).Time;
            // All the data seen so far lies before Tbeg, so nothing is cached and the search runs
            // again when more data arrives.
            if(last< Tbeg)
                return nextlast;

            if(last == Tbeg)
            {
                _skipTo = nextlast - 1;
                return _skipTo.Value;
            }

            if(_Argument.FastSearchByTime)
            {
                var sp = _Argument.FindSampleIndexByTime(Tbeg);
                _skipTo = sp;
                return _skipTo.Value;
            }

            // The linear search starts at _ArgPos, since earlier samples have already been passed.
            for(long k = _ArgPos;k < nextlast;k++)
            {
                if (_Argument.GetSample(k).Time >= Tbeg)
                {
                    _skipTo = k;
                    return _skipTo.Value;
                }
            }

            // Without a match the start is not cached, so the search is retried with more data.
            return nextlast;
        }
    }
}
