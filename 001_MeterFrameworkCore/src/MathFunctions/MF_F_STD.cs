/*
 * Returns the time-weighted standard deviation over the frame as √(mean of squares − square of
 * mean). Both means are taken with the trapezoid rule over the frame span. Values 0 then 2, one
 * unit apart, give mean 1 and mean square 2, so √(2 − 1) = 1.
 */
using System;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления среднеквадратического отклонения на заданном окне
    /// </summary>
    public class MF_F_STD : MF_FrameMath
    {
        #region Constructor
        public MF_F_STD(ICoreMathFunction arg) : base(arg)
        {
        }
        #endregion

        #region Protected Methods
        protected override float CalculateOnFrame(long begpos, long endpos)
        {
            var sample = (Altalia.Signals.DataSample)_Argument.GetSample(begpos);
            var lastsample = (Altalia.Signals.DataSample)_Argument.GetSample(endpos);

            var dt = (lastsample.Time - sample.Time);
            if (dt <= 0) return lastsample.Value;
            //Вычисляем среднее по времени
            double sum = 0;
            double sum2 = 0;
            for (var idx = begpos + 1; idx <= endpos; idx++)
            {
                lastsample = (Altalia.Signals.DataSample)_Argument.GetSample(idx);
                // Half the gap is applied once here and serves both sums.
                var dt1 = (lastsample.Time - sample.Time) * 0.5;
                sum += (lastsample.Value + sample.Value) * dt1;
                sum2 += (lastsample.Value * lastsample.Value + sample.Value * sample.Value) * dt1;
                sample = lastsample;
            }
            sum2 /= dt;
            sum /= dt;
            // Rounding can make the difference slightly negative, so it is clamped at zero before
            // the root.
            return (float)Math.Sqrt(Math.Max(0, sum2 - sum * sum));
        }
        #endregion
    }
}
