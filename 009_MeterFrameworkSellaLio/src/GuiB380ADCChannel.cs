/*
 * Adds B380 per-channel settings to the ADC channel GUI. Range offers one entry from a list of
 * formatted range values. Sensor is a hidden channel mode. Both read and write the B380 core
 * device directly for this channel's OutputIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using ValreNor;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Implements a GUI object of the meter channel
    /// </summary>
    [Guid("E191B029-00DB-4487-BB6A-1E85DFEAA25A")]
    public class GuiB380ADCChannel : GuiADCBaseChannel
    {
        /// <summary>
        /// Typed device reference, needed to reach SpecCoreDevice, which the base class's
        /// GuiADCBase field can't expose.
        /// </summary>
        private GuiB380ADC _GuiDevice;

        public GuiB380ADCChannel(GuiB380ADC adc, Int32 outputIndex, string name, string id)
            : base(adc, outputIndex, name, id)
        {
            _GuiDevice = adc;
        }




        [Localizable(true), Category("Settings")]
        [TypeConverter(typeof(StringValuesTypeConverter))]
        public string Range
        {
            get
            {
                var rangeSetting = _GuiDevice.SpecCoreDevice.ChRange(OutputIndex);
                // The range code indexes the formatted list: with values 2 and 20, code 1 shows
                // the second entry.
                return RangeValues[(int)rangeSetting.Code];
            }
            set
            {
                // The chosen text's position becomes the code; text not in the list gives IndexOf
                // -1, which the uint cast turns into 0xFFFFFFFF.
                _GuiDevice.SpecCoreDevice.ChRange(OutputIndex).Code = (uint)RangeValues.IndexOf(value);
            }
        }



        [Browsable(false)]
        public List<string> RangeValues
        {
            get
            {
                var rangeSetting = _GuiDevice.SpecCoreDevice.ChRange(OutputIndex);
                if (rangeSetting.Values == null || rangeSetting.Values.Count() < 1) return null;
                // Each value is formatted with the channel's Units, so these strings are the ones
                // the setter's IndexOf looks for.
                return rangeSetting.Values.Select(value => FloatNumberFormatter.ToString(value, Units)).ToList();
            }
        }


        /// <summary>
        /// Gets/sets the mode of the channel
        /// </summary>
        [Browsable(false), Localizable(true), Category("Settings")]
        [TypeConverter(typeof(EnumTypeConverterForLocalization))]
        public EnumB380ChannelMode Sensor
        {
            // Mode is stored per channel in the core device and is never cached here.
            get => _GuiDevice.SpecCoreDevice.GetChMode(OutputIndex);
            set => _GuiDevice.SpecCoreDevice.SetChMode(OutputIndex, value);
        }

    }
}
