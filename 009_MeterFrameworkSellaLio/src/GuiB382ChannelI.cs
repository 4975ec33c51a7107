/*
 * Extends the B382 meter channel with a current range choice. Range shows the RangeValues entry at
 * the core device's range code, and writing it stores the chosen entry's index as the code.
 * RangeValues formats the device's values for this output in the channel's units. Zeroing passes
 * the signal's full point count.
 */
using System;
using System.Linq;
using System.ComponentModel;
using ValreNor;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui;
using MeterFramework.SellaLio.Properties;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Implements a GUI object of the meter channel
    /// </summary>
    public class GuiB382ChannelI : GuiB382Channel
    {
        #region Contructors and finalizer


        public GuiB382ChannelI(GuiB382Meter meter, Int32 outputIndex, string name, string id)
            : base(meter, outputIndex, name, id)
        {
            
        }

        #endregion

        #region Range


        [Localizable(true), Category("Settings")]
        [TypeConverter(typeof(StringValuesTypeConverter))]
        public string Range
        {
            get
            {
                // Goes through CoreDevice, whose type exposes ChRange, rather than a separate
                // typed core device.
                var rangeSetting = _GuiDevice.CoreDevice.ChRange(OutputIndex);
                return RangeValues[(int) rangeSetting.Code];
            }
            set
            {
                // List index and code are the same number both ways: picking the first entry
                // writes code 0.
                _GuiDevice.CoreDevice.ChRange(OutputIndex).Code = (uint)RangeValues.IndexOf(value);
            }
        }

        [Browsable(false)]
        public System.Collections.Generic.List<string> RangeValues
        {
            get
            {
                var rangeSetting = _GuiDevice.CoreDevice.ChRange(OutputIndex);
                // Both a missing setting and an empty value list give null, so callers of
                // RangeValues must handle null.
                if (rangeSetting == null) return null;
                if (rangeSetting.Values == null || rangeSetting.Values.Count() < 1) return null;
                return rangeSetting.Values.Select(value => FloatNumberFormatter.ToString(value, Units)).ToList();
            }
        }
        #endregion

        #region Overriden

        /// <summary>
        /// Setting the zero offset for a channel 
        /// </summary>
        public override void SetZeroInChannel()
        {
            // Hands the overload the signal's whole point count, cast to Int32.
            SetZeroInChannel((Int32)Signal.PointsCnt);
        }
        #endregion
    }
}
