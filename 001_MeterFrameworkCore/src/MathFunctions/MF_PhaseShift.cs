namespace MeterFramework.Core.MathFunctions
{
    /// <summary>
    /// Определение сдвига фаз.
    /// </summary>
    public class MF_PhaseShift : MF_NArgsOperation
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="argRaisePos1">Положение первого фронта.</param>
        /// <param name="argRaisePos2">Положение второго фронта.</param>
        /// <param name="argPeriod1">Период первого сигнала.</param>
        /// <param name="argPeriod2">Период второго сигнала.</param>
        public MF_PhaseShift(ICoreMathFunction argRaisePos1, ICoreMathFunction argRaisePos2, ICoreMathFunction argPeriod1,
            ICoreMathFunction argPeriod2) : base(new[] { argRaisePos1, argRaisePos2, argPeriod1, argPeriod2 })
        {
        }

        /// <summary>
        /// Вычислить сдвиг фаз.
        /// </summary>
        /// <param name="args">Входные параметры.</param>
        /// <returns>Сдвиг фаз.</returns>
        protected override float Calculate(float[] args)
        {
            // The phase is NaN when the two periods differ by more than 10%.
            if (args[2] < args[3])
            {
                if (1.1 * args[2] < args[3])
                    return float.NaN;
            }
            else
            {
                if (1.1 * args[3] < args[2])
                    return float.NaN;
            }

            double pos = args[1] - args[0];
            double pos1 = pos + 1;
            double pos2 = pos - 1;
            // pos + 1 and pos - 1 keep their fractional parts, which gives two candidates that
            // differ by one period, and the one nearer zero is chosen. Example: a difference of
            // 0.8 gives candidates 0.8 and -0.2, so the result is -72 degrees.
            pos1 = pos1 - System.Math.Truncate(pos1);
            pos2 = pos2 - System.Math.Truncate(pos2);
            return (float)((System.Math.Abs(pos1) <= System.Math.Abs(pos2) ? pos1 : pos2) * 360);

        }
    }
}
