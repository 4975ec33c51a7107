/*
 * Returns the root of the time-weighted mean square over the frame. Squared values are integrated
 * with the trapezoid rule and divided by the frame span. Values 3 then 4, one time unit apart,
 * give (9 + 16)/2 = 12.5, and √12.5 ≈ 3.54.
 */
using System;

namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления среднего RMS на заданном окне
    /// </summary>
    public class MF_F_RMS : MF_FrameMath
    {
        #region Constructor
        public MF_F_RMS(ICoreMathFunction arg) : base(arg)
        {
        }
        #endregion

        #region Protected Methods
        protected override float CalculateOnFrame(long begpos, long endpos)
        {
            var sample = (Altalia.Signals.DataSample)_Argument.GetSample(begpos);
            var lastsample = (Altalia.Signals.DataSample)_Argument.GetSample(endpos);

            var dt = lastsample.Time - sample.Time;
            // A frame with no positive time span returns the last raw value, not its square root.
            if (dt <= 0) return lastsample.Value;
            //Вычисляем среднее по времени
            double sum = 0;
            for (var idx = begpos + 1; idx <= endpos; idx++)
            {
                lastsample = (Altalia.Signals.DataSample)_Argument.GetSample(idx);
                var dt1 = lastsample.Time - sample.Time;
                sum += (lastsample.Value * lastsample.Value + sample.Value * sample.Value) * dt1 * 0.5;
                sample = lastsample;
            }

            return (float)Math.Sqrt(sum / dt);
        }
        #endregion
    }
}
