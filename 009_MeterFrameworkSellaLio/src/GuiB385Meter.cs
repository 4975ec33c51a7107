/*
 * Presents the B385 device with the B382 meter GUI, where the one-argument constructor builds a
 * CoreB382Meter that is given both the FTDI and TCP protocol types, so one core class is used for
 * this model over either link.
 */
using System;
using System.Runtime.InteropServices;
using ValreNor.Transport;

using MeterFramework.Gui;
using MeterFramework.Gui.Helpers;
using MeterFramework.Core.Helpers;

using MeterFramework.SellaLio.Properties;




namespace MeterFramework.SellaLio
{
    [Guid("27E58DFF-367E-4CC1-8B79-3FC6989579D7")]
    public class GuiB385Meter : GuiB382Meter
    {
        public GuiB385Meter(MeterFramework.Gui.GuiMeasurement measurement, CoreB382Meter meter)
            : base(measurement, meter)
        {
        }

        public GuiB385Meter(MeterFramework.Gui.GuiMeasurement measurement)
            : this(measurement, new CoreB382Meter(measurement.CoreScheme, TypeProtocol.FTDI, TypeProtocol.TCP))
        {
        }

    }
}
