/*
 * Gives the B391 thermometer the B390 GUI, where the one-argument constructor creates a
 * CoreB391Termometer and passes it on as a CoreB390Termometer.
 */
using System;
using System.Runtime.InteropServices;

using MeterFramework.Core.Helpers;


using ValreNor.Transport;


namespace MeterFramework.SellaLio
{
    [Guid("CACA9F50-F1B3-4E49-A619-634E3B0AA44D")]
    public class GuiB391Termometer : GuiB390Termometer
    {
        public GuiB391Termometer(MeterFramework.Gui.GuiMeasurement measurement)
            : this(measurement, new CoreB391Termometer(measurement.CoreScheme))
        {
            
        }

        public GuiB391Termometer(MeterFramework.Gui.GuiMeasurement measurement, CoreB390Termometer adc)
            : base(measurement, adc)
        {

        }
    }
}
