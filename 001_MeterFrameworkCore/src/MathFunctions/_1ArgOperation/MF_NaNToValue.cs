/*
 * Replaces NaN samples of its argument with NaNValue, which is zero unless another value is given,
 * and passes all other values and times through unchanged.
 */
using Altalia.Signals;
using MeterFramework.Core.MathFunctions;

namespace MeterFramework.Core.MathFunctions._1ArgOperation
{
	public class MF_NaNToValue : MF_1ArgOperation
	{
		public MF_NaNToValue(ICoreMathFunction arg)
			: this(arg, 0)
		{
		}

		public MF_NaNToValue(ICoreMathFunction arg, float naNValue)
			: base(arg)
		{
			NaNValue = naNValue;
		}

		protected override float Calculate(DataSample value)
		{
			return (!float.IsNaN(value.Value)) ? value.Value : NaNValue;
		}

		public float NaNValue { get; set; }
	}
}
