/*
 * Checks the SI-prefix number formatter, the bit-field helpers, the step-counting float comparison
 * and complex arithmetic, each fact with fixed inputs and expected results.
 */
using System.Globalization;
using System.Threading;
using ValreNor;
using ValreNor.Math;
using Xunit;

namespace MeterFramework.Tests.Utilities
{
	public class MathTests
	{
		[Fact]
		public void FloatNumberFormatterWritesAndParsesSIPrefixes()
		{
			var culture = Thread.CurrentThread.CurrentCulture;
			// Invariant culture makes the formatter write a point as decimal separator; the
			// finally block puts the thread's own culture back for later tests.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				Assert.Equal("4.70 мс", FloatNumberFormatter.ToString(0.0047, "с"));
				Assert.Equal("1.50 кГц", FloatNumberFormatter.ToString(1500, "Гц"));
				// The comma in the input still parses as the decimal point under the invariant
				// culture.
				Assert.Equal(1500, FloatNumberFormatter.ToDouble("1,5 кГц", "Гц"), 9);
				Assert.Equal(2e-6, FloatNumberFormatter.ToDouble("2 мкс", "с"), 15);
				Assert.Equal(3, FloatNumberFormatter.ToDouble("3 с", "с"), 9);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void BitHelpersReadAndWriteRegisterFields()
		{
			uint register = 0xAABBCCDD;
			// Bits 8 to 23: 0xAABBCCDD shifted right by 8 is 0xAABBCC, whose low 16 bits are
			// 0xBBCC.
			Assert.Equal(0xBBCCu, MathLib.GetBits(register, 8, 16));
			MathLib.SetBits(ref register, 8, 16, (ushort)0x1234);
			Assert.Equal(0xAA1234DDu, register);
			Assert.Equal(12, MathLib.GetBits<ushort, int>(0x8C, 0, 7) & 0x0F);
			Assert.True(MathLib.CheckBit((ushort)0x80, 7));
			Assert.False(MathLib.CheckBit((ushort)0x7F, 7));
			Assert.Equal(1u, MathLib.GetBits(0x80000000u, 31, 1));
		}

		[Fact]
		public void AlmostEqualsCountsRepresentableSteps()
		{
			// This is eight representable doubles above 1.0, so a tolerance of 8 steps passes and
			// 7 fails.
			double next = System.BitConverter.Int64BitsToDouble(System.BitConverter.DoubleToInt64Bits(1.0) + 8);
			Assert.True(MathLib.AlmostEquals(1.0, next, 8));
			Assert.False(MathLib.AlmostEquals(1.0, next, 7));
			Assert.True(MathLib.AlmostEquals(-0.0, 0.0, 0));
			Assert.False(MathLib.AlmostEquals(-1.0, 1.0, 1000));
			Assert.Equal(2.5, MathLib.Interpolate(0.5, 0, 2, 1, 3));
		}

		[Fact]
		public void ComplexArithmeticGivesThePolesAndGains()
		{
			var z = new Complex(System.Math.PI / 2);
			Assert.Equal(0, z.Re, 12);
			Assert.Equal(1, z.Im, 12);
			// z is i, so (2+i)/(2-i) = (3+4i)/5.
			Complex q = ((Complex)2 + z) / ((Complex)2 - z);
			Assert.Equal(0.6, q.Re, 12);
			Assert.Equal(0.8, q.Im, 12);
			Complex s = Complex.Sqr(new Complex(1, 2)) * 0.5;
			Assert.Equal(-1.5, s.Re, 12);
			Assert.Equal(2, s.Im, 12);
			Assert.Equal(-1, (-Complex.One).Re);
		}
	}
}
