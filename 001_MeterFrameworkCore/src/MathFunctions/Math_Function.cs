/*
 * Merges the sample streams of several argument functions into one time-ordered sequence of steps
 * and averages input values. ArgsFront keeps a read position, a current sample and a previous
 * sample for each argument. The "front" is the argument whose current sample has the earliest
 * time. Callers run Init, then NextFront repeatedly, and the first NextFront call starts the walk
 * through InitFront. After each step, GetFront returns the raw current values and
 * GetInterpolatedFront returns every input's value at the front time.
 */
using ValreNor;
using Altalia.Signals;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Вспомогательный класс для провайдера при рассчете многопараметрических функций.
    /// </summary>
    class ArgsFront
    {
        ICoreMathFunction[] _Args;
        long[] _Positions;
        DataSample[] _Samples;
        DataSample[] _PrevSamples;
        /// <summary>
        /// Index into _Args of the argument whose current sample is earliest; it is -1 after Init,
        /// before any front exists.
        /// </summary>
        int _FrontTimePos;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="args">Входные параметры.</param>
        public ArgsFront(ICoreMathFunction[] args)
        {
            _Args = args;
            _Positions = new long[_Args.Length];
            _Samples = new DataSample[_Args.Length];
            _PrevSamples = new DataSample[_Args.Length];
        }

        /// <summary>
        /// Время фронта.
        /// </summary>
        public double FrontTime => _Samples[_FrontTimePos].Time;

        /// <summary>
        /// Инициализация.
        /// </summary>
        public void Init()
        {
            // A negative position makes the next NextFront call restart from position 0 through
            // InitFront.
            _FrontTimePos = -1;
        }

        /// <summary>
        /// Фронт плоский?
        /// </summary>
        /// <returns>Результат.</returns>
        public bool FrontIsFlat()
        {
            // True when each argument's current sample lies at the front time within the tolerance
            // passed to AlmostEquals, so all inputs share one instant.
            return _Samples.All(sample => MathLib.AlmostEquals(sample.Time, FrontTime, 8));
        }

        private void UpdateFrontTime()
        {
            _FrontTimePos = 0;
            // FrontTime reads the current candidate, so each comparison is against the running
            // minimum; strict less-than keeps the lowest index on ties, e.g. times {2, 1, 1} give
            // position 1.
            for (int i = 1; i < _Args.Length; i++)
            {
                if (_Samples[i].Time < FrontTime)
                {
                    _FrontTimePos = i;
                }
            }
        }

        /// <summary>
        /// Получить первый фонт.
        /// </summary>
        /// <returns>Возможно ли получить первый фронт.</returns>
        public bool InitFront()
        {
            for (int i = 0; i < _Args.Length; i++)
                _Positions[i] = 0;

            for (int i = 0; i < _Args.Length; i++)
            {
                // An argument with nothing loaded at position 0 is asked for one sample, and the
                // whole start fails if any argument has no data.
                if ((_Positions[i] == _Args[i].NextLastIndex) && _Args[i].NextSamples(1) < 1)
                    return false;
            }

            for (int i = 0; i < _Args.Length; i++)
                _Samples[i] = _Args[i].GetSample(_Positions[i]);

            UpdateFrontTime();

            return true;
        }

        /// <summary>
        /// Получить следующий фонт.
        /// </summary>
        /// <returns>Возможно ли получить следующий фронт.</returns>
        public bool NextFront()
        {
            if (_FrontTimePos < 0)
                return InitFront();


            // The time is captured first because advancing the front argument changes FrontTime
            // during the loop.
            var time = FrontTime;
            for (int i = 0; i < _Args.Length; i++)
            {
                // Arguments sampled at the same time as the front advance together, so coincident
                // samples do not yield separate fronts.
                if (i == _FrontTimePos || MathLib.AlmostEquals(_Samples[i].Time, time, 8))
                {
                    if (!NextSample(i))
                        return false;
                }
            }

            UpdateFrontTime();

            return true;
        }

        private bool NextSample(int i)
        {
            // At the last loaded index one more sample is requested; if none arrives, the method
            // returns false and leaves position and samples untouched.
            if ((_Positions[i] == _Args[i].NextLastIndex - 1) && _Args[i].NextSamples(1) < 1)
                return false;

            _Positions[i]++;
            // The replaced sample is kept so Interpolate has a left neighbour.
            _PrevSamples[i] = _Samples[i];
            _Samples[i] = _Args[i].GetSample(_Positions[i]);
            return true;
        }

        /// <summary>
        /// Получить фонт.
        /// </summary>
        /// <returns>Фронт.</returns>
        public float[] GetFront()
        {
            return _Samples.Select(sample => sample.Value).ToArray();
        }

        /// <summary>
        /// Возможно ли провести интерполяцию.
        /// </summary>
        public bool CanInterpolate
        {
            // True only when the front argument is not the first one.
            get { return _FrontTimePos > 0; }
        }

        private float Interpolate(int i)
        {
            // Linear interpolation at FrontTime, e.g. previous (t=1, v=10), current (t=3, v=20)
            // and front time 2 give 10 + 0.5·10 = 15.
            return (float)(_PrevSamples[i].Value +
                   (FrontTime - _PrevSamples[i].Time)/
                   (_Samples[i].Time - _PrevSamples[i].Time)*(_Samples[i].Value - _PrevSamples[i].Value));
        }

        /// <summary>
        /// Получить интерполированый фронт.
        /// </summary>
        /// <returns>Интерполированый фронт.</returns>
        public float[] GetInterpolatedFront()
        {
            float[] args = new float[_Args.Length];
            for (int i = 0; i < _Args.Length; i++)
            {
                if (i == _FrontTimePos)
                {
                    args[i] = _Samples[i].Value;
                }
                else
                {
                    // At position 0 no previous sample exists, so no value can be interpolated.
                    if (_Positions[i] == 0)
                        args[i] = float.NaN;
                    else
                    {

                        args[i] = Interpolate(i);
                    }
                }
            }
            return args;
        }
    }

    /// <summary>
    /// Усреднение по входным данным.
    /// </summary>
    public class MF_AveragingByInputs : MF_NArgsOperation
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="arg1">Первый аргумент.</param>
        /// <param name="arg2">Второй аргумент.</param>
        public MF_AveragingByInputs(ICoreMathFunction arg1, ICoreMathFunction arg2) : base(arg1, arg2)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="args">Входные параметры.</param>
        public MF_AveragingByInputs(System.Collections.Generic.IEnumerable<ICoreMathFunction> args) : base(args)
        {
        }

        /// <summary>
        /// Вычислить среднее.
        /// </summary>
        /// <param name="args">Входные данные.</param>
        /// <returns>Среднее.</returns>
        protected override float Calculate(float[] args)
        {
            // An empty array gives 0/0, which is NaN, and any NaN input makes the mean NaN.
            return args.Sum()/args.Length;
        }
    }
}
