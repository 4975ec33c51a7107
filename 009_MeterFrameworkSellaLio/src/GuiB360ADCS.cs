/*
 * Provides the GUI object for the B360 board. It wraps a CoreB360ADCS that is either passed in or
 * created on the measurement's core scheme, and keeps it typed as SpecCoreDevice. It also builds
 * four channels named "Channel 1" to "Channel 4" with fixed colours.
 */
using MeterFramework.SellaLio.Properties;
using MeterFramework.Gui;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;

namespace MeterFramework.SellaLio
{
    [Guid("B28EBEA4-ADA1-4BDD-A676-25A74DE3AC89")]
    public class GuiB360ADCS: GuiADCBase
    {


        public GuiB360ADCS(GuiMeasurement measurement, CoreB360ADCS adc): base(measurement, adc)
        {
            // Keeps the typed core device next to the one handed to GuiADCBase.
            SpecCoreDevice = adc;
        }

        

        public GuiB360ADCS(GuiMeasurement measurement) : this(measurement, new CoreB360ADCS(measurement.CoreScheme))
        {
        }
      
        [Browsable(false)]
        public CoreB360ADCS SpecCoreDevice { get; private set; }
   

        protected override void CreateChannels()
        {
            for (int i = 0; i < 4; i++)
            {
                // The new channel isn't stored here; the colour lines below reach it through
                // ChannelAt by index.
                new GuiB360ADCSChannel(this, i,
                    Resources.Str_Channel + " " + (i + 1).ToString(),
                    (i + 1).ToString());
            }
            // The four colour lines assume exactly four channels, so change them together with the
            // loop count.
            ChannelAt(0).Color = Color.Lime;
            ChannelAt(1).Color = Color.Blue;
            ChannelAt(2).Color = Color.Orange;
            ChannelAt(3).Color = Color.Magenta;
        }


    }

}
