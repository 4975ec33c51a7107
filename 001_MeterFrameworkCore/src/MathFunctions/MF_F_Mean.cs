/*
 * Averages the argument over time across the frame with the trapezoid rule. Each gap adds the mean
 * of its end values times its duration, and the total is divided by the frame span. Samples (0,
 * 1), (1, 3), (3, 3) give areas 2 and 6, so 8 / 3 ≈ 2.67.
 */
namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    ///     Функция вычисления среднего на заданном окне
    /// </summary>
    public class MF_F_Mean : MF_FrameMath
    {
        #region Constructor
        public MF_F_Mean(ICoreMathFunction arg) : base(arg)
        {
        }
        #endregion

        #region Protected Methods
        protected override float CalculateOnFrame(long begpos, long endpos)
        {
            var sample = (Altalia.Signals.DataSample)_Argument.GetSample(begpos);
            var lastsample = (Altalia.Signals.DataSample)_Argument.GetSample(endpos);

            var dt = (lastsample.Time - sample.Time);
            // A zero or negative span, such as a one-sample frame, returns the last value.
            if (dt <= 0) return lastsample.Value;
            //Вычисляем среднее по времени
            double sum = 0;
            for (var idx = begpos + 1; idx <= endpos; idx++)
            {
                lastsample = (Altalia.Signals.DataSample)_Argument.GetSample(idx);
                var dt1 = (lastsample.Time - sample.Time);
                sum += (lastsample.Value + sample.Value) * dt1 * 0.5;
                sample = lastsample;
            }

            return (float)(sum / dt);
        }
        #endregion
    }
}
