/*
 * Gives the B362 device a GUI unit by reusing the B360 GUI unchanged, where the one-argument
 * constructor builds a fresh CoreB362Alm2 on the measurement's core scheme and hands it to the
 * two-argument one.
 */
using System;
using System.Runtime.InteropServices;

using MeterFramework.Gui.Helpers;
using MeterFramework.Gui;

using MeterFramework.SellaLio.Properties;
using MeterFramework.SellaLio.Helpers;


namespace MeterFramework.SellaLio
{
    [Guid("8E730F0F-9D3F-4D41-8EC0-089C6BD47147")]
    public class GuiB362Alm2 : GuiB360ADCS
    {
        public GuiB362Alm2(MeterFramework.Gui.GuiMeasurement measurement, CoreB362Alm2 adc)
            : base(measurement, adc)
        {
        }

        public GuiB362Alm2(MeterFramework.Gui.GuiMeasurement measurement)
            : this(measurement, new CoreB362Alm2(measurement.CoreScheme))
        {
        }

    }
}
