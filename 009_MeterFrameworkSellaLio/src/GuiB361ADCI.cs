/*
 * Provides the GUI object for the B361 board. It wraps a CoreB361ADCI, passed in or created on the
 * measurement's core scheme, keeps it as SpecCoreDevice, and builds four coloured channels.
 */
using MeterFramework.SellaLio.Properties;
using MeterFramework.Gui;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing.Design;
using MeterFramework.Core;



namespace MeterFramework.SellaLio
{
    [Guid("1BDCF873-6A30-4D1E-A9F4-52ECB103FB52")]
    public class GuiB361ADCI : GuiADCBase
    {
        public GuiB361ADCI(GuiMeasurement measurement, CoreB361ADCI adc) : base(measurement, adc)
        {
            // Keeps the typed core device next to the one handed to GuiADCBase.
            SpecCoreDevice = adc;
        }

        public GuiB361ADCI(GuiMeasurement measurement) : this(measurement, new CoreB361ADCI(measurement.CoreScheme))
        {
        }

        [Browsable(false)]
        public CoreB361ADCI SpecCoreDevice { get; private set; }


        protected override void CreateChannels()
        {
            for (int i = 0; i < 4; i++)
            {
                // Uses the generic GuiADCBaseChannel, so these channels have no board-specific
                // settings such as a range.
                new GuiADCBaseChannel(this, i,
                    Resources.Str_Channel + " " + (i + 1).ToString(),
                    (i + 1).ToString());
            }
            // Colours are set by index 0 to 3 and assume the four channels built above.
            ChannelAt(0).Color = Color.Lime;
            ChannelAt(1).Color = Color.Blue;
            ChannelAt(2).Color = Color.Orange;
            ChannelAt(3).Color = Color.Magenta;
        }
    }
}
