using System;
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
    public class GuiB382ChannelU : GuiB382Channel
    {
        #region Contructors and finalizer


        public GuiB382ChannelU(GuiB382Meter meter, Int32 outputIndex, string name, string id)
            : base(meter, outputIndex, name, id)
        {
           
        }
        #endregion

        #region Overriden

        
        /// <summary>
        /// Setting the zero offset for a channel 
        /// </summary>
        public override void SetZeroInChannel()
        {
            // The zero offset is taken over every point currently in Signal. The count is cast to
            // Int32 for the overload.
            SetZeroInChannel((Int32)Signal.PointsCnt);
        }
        #endregion
    }
}
