/*
 * Gives a four-channel B380 ADC its GUI form, pairing it with a CoreB380ADC and creating labelled,
 * coloured channels.
 */
using System;
using MeterFramework.Core;
using MeterFramework.Gui;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;

namespace MeterFramework.SellaLio
{
    [Guid("A587E51E-C4F5-4AF9-90E2-CE56CA07A0D1")]
    public class GuiB380ADC : GuiADCBase
    {
        public GuiB380ADC(GuiMeasurement measurement, CoreB380ADC adc)
        : base(measurement, adc)
        {
            SpecCoreDevice = adc;
        }

        /// <summary>
        /// Builds its own core device from the measurement's core scheme, so measurement must not
        /// be null.
        /// </summary>
        public GuiB380ADC(GuiMeasurement measurement) : this(measurement, new CoreB380ADC(measurement.CoreScheme))
        {
        }

        [Browsable(false)]
        public CoreB380ADC SpecCoreDevice { get; private set; }

        protected override void CreateChannels()
        {
            for (int i = 0; i < 4; i++)
            {
                // The new channel is not stored here; the colour lines below fetch channels 0 to 3
                // through ChannelAt. For i = 0 the label is Str_Channel plus " 1" and the short
                // name is "1".
                new GuiB380ADCChannel(
                    this, i,
                    Properties.Resources.Str_Channel + " " + (i + 1).ToString(),
                    (i + 1).ToString());
            }

            ((GuiOutput)ChannelAt(0)).Color = Color.Lime;
            ((GuiOutput)ChannelAt(1)).Color = Color.Blue;
            ((GuiOutput)ChannelAt(2)).Color = Color.Orange;
            ((GuiOutput)ChannelAt(3)).Color = Color.Magenta;
        }
    } // GuiB380ADC
} // namespace MeterFramework.SellaLio
