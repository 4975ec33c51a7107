/*
 * Gives the B384 device the B380 ADC GUI as is, where the one-argument constructor creates a
 * CoreB384ADC on the measurement's core scheme and passes it to the two-argument one.
 */
using System;
using System.Runtime.InteropServices;

using MeterFramework.Gui.Helpers;
using MeterFramework.Gui;

using MeterFramework.SellaLio.Properties;
using MeterFramework.SellaLio.Helpers;


namespace MeterFramework.SellaLio
{
    [Guid("BD49AC19-B31A-4F9B-99F3-857FF7CB4CC4")]
    public class GuiB384ADC : GuiB380ADC
    {
        public GuiB384ADC(MeterFramework.Gui.GuiMeasurement measurement, CoreB384ADC adc)
            : base(measurement, adc)
        {
        }

        public GuiB384ADC(MeterFramework.Gui.GuiMeasurement measurement)
            : this(measurement, new CoreB384ADC(measurement.CoreScheme))
        {
        }

    }
}
