using Altalia.Common;
using Altalia.Globalization;
using Altalia.GraphComponent.Graph.Axes;
using Xunit;

namespace MeterFramework.Tests.Graph
{
	public class FormaterTests
	{
		[Fact]
		public void TimeFormaterWritesTheFieldsAskedForAndReadsTimesBack()
		{
			// A file-name fragment: every field, padded.
			Assert.Equal("00:01:05.250000", new TimeFormater(true) { Format = "HH:MM:SS.SSSSSS" }.ValueToString(65.25));
			// A table's time column: zero leading fields are left out.
			var column = new TimeFormater(false);
			Assert.Equal("1:05.250", column.ValueToString(65.25));
			Assert.Equal("-2:00:00.000", column.ValueToString(-7200));
			// An interval box: rounded to milliseconds, with a fraction only when there is one.
			var interval = new TimeFormater("MM:SS", TimeFormater.Type.MillisecondsRounded, true);
			Assert.Equal("01:00", interval.ValueToString(59.9996));
			Assert.Equal("00:00.5", interval.ValueToString(0.5));

			Assert.True(interval.StringToValue("1:02:03,5", out double value));
			Assert.Equal(3723.5, value);
			Assert.False(interval.StringToValue("1:x", out value));
			Assert.True(double.IsNaN(value));
		}

		[Fact]
		public void AxisReadsValuesWithAUnitPrefix()
		{
			LocalizationMan.Init("en");
			using (var axis = new Axis(true))
			{
				Assert.True(axis.TryParse("5m", out double value));
				Assert.Equal(0.005, value, 15);

				LocalizationMan.ChangeCurrentCulture("ru-RU");
				try
				{
					Assert.True(axis.TryParse("5мк", out value));
					Assert.Equal(5e-6, value, 15);
				}
				finally
				{
					LocalizationMan.ChangeCurrentCulture("en");
				}
			}
		}
	}
}
