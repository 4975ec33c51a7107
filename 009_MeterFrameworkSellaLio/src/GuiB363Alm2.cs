/*
 * GUI unit for the B363 device built on the generic ADC GUI, with four fixed channels. The core
 * device is also kept in SpecCoreDevice, so callers get it typed as CoreB363Alm2. The one-argument
 * constructor creates that core from the measurement's core scheme.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;

using MeterFramework.Gui.Helpers;
using MeterFramework.Gui;

using MeterFramework.SellaLio.Properties;
using MeterFramework.SellaLio.Helpers;


namespace MeterFramework.SellaLio
{
    [Guid("F0F568AD-53CB-4CB5-9029-3055876DA4EE")]
    public class GuiB363Alm2 : GuiADCBase
    {
        public GuiB363Alm2(MeterFramework.Gui.GuiMeasurement measurement, CoreB363Alm2 adc)
            : base(measurement, adc)
        {
            SpecCoreDevice = adc;
        }

        public GuiB363Alm2(MeterFramework.Gui.GuiMeasurement measurement)
            : this(measurement, new CoreB363Alm2(measurement.CoreScheme))
        {
        }
        [Browsable(false)]
        public CoreB363Alm2 SpecCoreDevice { get; private set; }

        protected override void CreateChannels()
        {
            // The new channels are not stored in a local; the colour lines below reach them
            // through ChannelAt by index. Index i is shown as number i + 1, so index 0 becomes
            // Str_Channel + " 1" with id "1".
            for (int i = 0; i < 4; i++)
            {
                new GuiADCBaseChannel(this, i, Resources.Str_Channel + " " + (i + 1), (i + 1).ToString());
            }
            ChannelAt(0).Color = Color.Lime;
            ChannelAt(1).Color = Color.Blue;
            ChannelAt(2).Color = Color.Orange;
            ChannelAt(3).Color = Color.Magenta;
        }
    }
}
