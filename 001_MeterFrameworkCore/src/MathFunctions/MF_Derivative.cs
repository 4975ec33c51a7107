/*
 * Computes the derivative of its argument by central difference: each output sample uses the
 * argument's neighbours on both sides of the current position.
 */
using Altalia.Signals;

namespace MeterFramework.Core.MathFunctions
{
    public class MF_Derivative : MF_ExtendedMath
    {
        public MF_Derivative(ICoreMathFunction arg)
            : base(arg)
        {
        }
        // Пропуск в начале - на размер аргумента минус один
        protected override long SkipTo
        {
            get { return 1; }
        }
        // Проверка необходимости вычисления очередного отсчета
        protected override bool NeedNext(long nextlast)
        {
            return (_ArgPos + 1 >= nextlast);
        }
        // Вычисление очередного отсчета
        protected override DataSample CalculateSample()
        {
            // The output time is the midpoint and the value is the slope between the neighbours.
            // For example, (0 s, 1) and (2 s, 5) give a sample at 1 s with value 2.
            DataSample prev = _Argument.GetSample(_ArgPos - 1);
            DataSample next = _Argument.GetSample(_ArgPos + 1);
            return new DataSample(
                (prev.Time + next.Time) / 2,
                (float)((next.Value - prev.Value) / (next.Time - prev.Time))
            );
        }
    }
}
