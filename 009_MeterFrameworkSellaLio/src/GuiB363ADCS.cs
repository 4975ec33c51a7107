/*
 * Gives a GuiB360ADCS-based wrapper a CoreB363ADCS object; the class adds only constructors.
 */
using System.Runtime.InteropServices;
using MeterFramework.Core;
using MeterFramework.Gui;

namespace MeterFramework.SellaLio
{
	[Guid("2057A038-26B8-4BCA-837D-92EAACAB95A5")]
	public class GuiB363ADCS : GuiB360ADCS
	{
		public GuiB363ADCS(GuiMeasurement measurement, CoreB363ADCS adc)
			: base(measurement, adc)
		{
		}

        /// <summary>
        /// Creates the core object from measurement.CoreScheme first, so a null measurement throws
        /// here.
        /// </summary>
        public GuiB363ADCS(GuiMeasurement measurement)
			: this(measurement, new CoreB363ADCS(measurement.CoreScheme))
		{
		}
	}
}
