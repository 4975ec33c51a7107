/*
 * Smooths the argument with a triangular weighted average over 21 samples centred on the current
 * position, computed for every sample. The weight n − |distance| peaks at the centre, where n is
 * one more than the distance to the farther frame edge. For a full frame the weights run 1 to 11
 * and back, summing to 121.
 */
using System;

namespace MeterFramework.Core.MathFunctions
{
    public class MF_F_Smoothing : MF_FrameMath
    {
        #region Constructor
        public MF_F_Smoothing(ICoreMathFunction arg) : base(arg)
        {
            Decimation = 1;
            FrameSize = 21;
            FramePos = EnumFramePos.PastAndFuture;
        }
        #endregion

        #region Protected Methods
        protected override float CalculateOnFrame(long begpos, long endpos)
        {
            var sum = 0.0;
            var y = 0.0;

            double n = Math.Max(Math.Abs(_ArgPos - begpos) + 1, Math.Abs(_ArgPos - endpos) + 1);
            for (long idx = begpos; idx <= endpos; idx++)
            {
                var sample = _Argument.GetSample(idx);
                var p = n - Math.Abs(_ArgPos - idx);

                y += sample.Value * p;
                sum += p;
            }
            return (float)(y / sum);
        }
        #endregion
    }
}
