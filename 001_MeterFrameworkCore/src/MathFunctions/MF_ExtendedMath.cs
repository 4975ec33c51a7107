using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Функция, вычисляемая по одному входному параметру.
    /// </summary>
    public abstract class MF_ExtendedMath : MF_WithCache
    {
        /// <summary>
        /// Входной параметр.
        /// </summary>
        protected ICoreMathFunction _Argument;

        /// <summary>
        /// Текущая позиция во входных данных.
        /// </summary>
        protected long _ArgPos;

        /// <summary>
        /// Вычислить отсчет выходного сигнала.
        /// </summary>
        /// <returns>Отсчет.</returns>
        protected abstract DataSample CalculateSample();

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg">Входной параметр.</param>
        protected MF_ExtendedMath(ICoreMathFunction arg)
        {
            _Argument = arg;
            Decimation = 1;
            Init();
        }

        /// <summary>
        /// Инициализация.
        /// </summary>
        private void Init()
        {
            _ArgPos = 0;
        }

        /// <summary>
        /// Сброс состояния.
        /// </summary>
        public override void Reset()
        {
            _ArgPos = 0;
            base.Reset();
            _Argument.Reset();
        }

        /// <summary>
        /// Вычисление отсчетов сигнала.
        /// </summary>
        /// <param name="count">Требуемое количество вычислений.</param>
        /// <returns>Количество вычисленных отсчетов.</returns>
        protected override int InnerNextSample(int count)
        {
            int res = 0;
            // nextLast is only re-read after new data has been requested, so each pass of the loop
            // works on a fixed amount of data.
            long nextLast = _Argument.NextLastIndex;
            do {
                //Проверяем нужно ли нам еще данных
                if(NeedNext(nextLast))
                {
                    // The argument is fetched in blocks of 16; if it delivers nothing, the method
                    // returns fewer samples than asked for.
                    if(_Argument.NextSamples(16) < 1)
                        break;
                    nextLast = _Argument.NextLastIndex;
                    continue;
                }

                //пропускаем начальные отсчеты
                long theSkip = SkipTo;
                if(_ArgPos < theSkip)
                {
                    // The first SkipTo input samples produce no output.
                    _ArgPos = theSkip;
                    continue;
                }

                _Cache.Enqueue(CalculateSample());
                // Decimation must be at least 1; a value of zero would emit the same input sample
                // forever.
                _ArgPos += Decimation;
                res++;
            } while (res < count);
            return res;
        }

        /// <summary>
        /// Отсчет, с которого начинается вычисление.
        /// </summary>
        protected virtual long SkipTo
        {
            get { return 0; }
        }

        /// <summary>
        /// Нужны ли еще какие-то значения.
        /// </summary>
        /// <param name="nextlast">Объем имеющихся данных.</param>
        /// <returns>Требуются ли еще какие-то значения для вычислений.</returns>
        protected virtual bool NeedNext(long nextlast)
        {
            return _ArgPos >= nextlast;
        }

        /// <summary>
        /// Прореживание.
        /// </summary>
        public int Decimation { get; set; }
    }
}
