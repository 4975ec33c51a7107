/*
 * Returns the smallest argument value in the inclusive frame from begpos to endpos. It starts from
 * the first sample and replaces the value only when a later one is strictly smaller.
 */
namespace MeterFramework.Core.MathFunctions
{
    public class MF_F_Min : MF_FrameMath
    {
        #region Constructor
        public MF_F_Min(ICoreMathFunction arg) : base(arg)
        {
        }
        #endregion

        #region Protected Methods
        protected override float CalculateOnFrame(long begpos, long endpos)
        {
            var sample = (Altalia.Signals.DataSample)_Argument.GetSample(begpos);
            var val = sample.Value;
            for (var idx = begpos + 1; idx <= endpos; idx++)
            {
                sample = _Argument.GetSample(idx);
                if (val > sample.Value) val = sample.Value;
            }

            return val;
        }
        #endregion
    }
}
