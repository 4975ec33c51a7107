/*
 * Property-grid front end for a four-channel B362 unit: GuiB362 wraps a CoreB362 and creates two
 * analog channels, one position channel and one boolean channel. Each channel keeps a reference to
 * the owning GuiB362 and forwards its settings to SpecCoreDevice, so edits in the grid change the
 * core device directly.
 */
using System;
using MeterFramework.Gui;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MeterFramework.SellaLio
{
    [Guid("DA22BE9D-E88A-4DE3-8F22-45AAA6CAC658")]
    public class GuiB362PosChannel : GuiADCBaseChannel
    {
        private GuiB362 _GuiDevice;
        public GuiB362PosChannel(GuiB362 adc, int outputIndex, string name, string id) :
            base(adc, outputIndex, name, id)
        {
            _GuiDevice = adc;
        }

        [Localizable(true), Category("Settings")]
        public float EncoderTickFactor
        {
            // The encoder factor is a single device-wide value, not indexed by OutputIndex.
            get { return _GuiDevice.SpecCoreDevice.EncoderTickFactor; }
            set { _GuiDevice.SpecCoreDevice.EncoderTickFactor = value; }
        }
    }
    [Guid("5E6DADA5-40ED-490F-8491-8C7CF0D86C0E")]

    public class GuiB362BoolChannel : GuiADCBaseChannel
    {
        private GuiB362 _GuiDevice;
        public GuiB362BoolChannel(GuiB362 adc, int outputIndex, string name, string id) :
            base(adc, outputIndex, name, id)
        {
            _GuiDevice = adc;
        }
    }
    [Guid("2BEB0C49-B576-45BA-8273-57A1580CC14D")]

    public class GuiB362ADCChannel : GuiADCBaseChannel
    {
        private GuiB362 _GuiDevice;
        public GuiB362ADCChannel(GuiB362 adc, int outputIndex, string name, string id) :
            base(adc, outputIndex, name, id)
        {
            _GuiDevice = adc;
        }
        [Localizable(true), Category("Settings"),TypeConverter(typeof(EnumTypeConverterForLocalization))]
        public EnumB362SensorType Sensor
        {
            // Sensor type and user-sensor values are indexed by OutputIndex, which is 0 or 1 for
            // the analog channels created in CreateChannels.
            get { return _GuiDevice.SpecCoreDevice.GetSensor(OutputIndex); }
            set { _GuiDevice.SpecCoreDevice.SetSensor(OutputIndex, value); }
        }
        [Localizable(true), Category("Settings")]
        public byte UserSensorGain0
        {
            get { return _GuiDevice.SpecCoreDevice.UserSensors[OutputIndex].Gain0; }
            set { _GuiDevice.SpecCoreDevice.UserSensors[OutputIndex].Gain0 = value; }
        }
        [Localizable(true), Category("Settings")]
        public byte UserSensorGain1
        {
            get { return _GuiDevice.SpecCoreDevice.UserSensors[OutputIndex].Gain1; }
            set { _GuiDevice.SpecCoreDevice.UserSensors[OutputIndex].Gain1 = value; }
        }
        [Localizable(true), Category("Settings")]
        public byte UserSensorOffset
        {
            get { return _GuiDevice.SpecCoreDevice.UserSensors[OutputIndex].Offset; }
            set { _GuiDevice.SpecCoreDevice.UserSensors[OutputIndex].Offset = value; }
        }
    }
    [Guid("9CAF6C68-D17C-4037-BE5A-AB3EE5237882")]
    public class GuiB362 : GuiADCBase
    {
        public GuiB362(GuiMeasurement measurement, CoreB362 adc) :
            base(measurement, adc)
        {
            SpecCoreDevice = adc;
        }
        /// <summary>
        /// Builds its own CoreB362 on the measurement's scheme and hands it to the main
        /// constructor.
        /// </summary>
        public GuiB362(GuiMeasurement measurement) : this(measurement, new CoreB362(measurement.CoreScheme))
        {

        }
        [Browsable(false)]
        public CoreB362 SpecCoreDevice { get; private set; }

        protected override void CreateChannels()
        {
            // i is declared outside the loop so that its value after the loop, 2, becomes the
            // position channel's index. It is then 3 for the boolean channel, giving names and ids
            // 1 to 4.
            int i = 0;
            for (; i < 2; i++)
            {
                new GuiB362ADCChannel(this, i, Properties.Resources.Str_Channel + " " + (i + 1).ToString(), (i + 1).ToString());
            }
            new GuiB362PosChannel(this, i, Properties.Resources.Str_Channel + " " + (i + 1).ToString(), (i + 1).ToString());
            i++;
            new GuiB362BoolChannel(this, i, Properties.Resources.Str_Channel + " " + (i + 1).ToString(), (i + 1).ToString());

            // Colour indices 0 to 3 follow the output indices given to the four channels above:
            // lime and blue for the analog pair, orange for position, magenta for boolean.
            ChannelAt(0).Color = Color.Lime;
            ChannelAt(1).Color = Color.Blue;
            ChannelAt(2).Color = Color.Orange;
            ChannelAt(3).Color = Color.Magenta;
        }
    }

}
