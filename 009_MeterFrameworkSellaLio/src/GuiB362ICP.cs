/*
 * UI wrapper for the B362 core module. It keeps a typed reference to its CoreB362ICP and builds
 * four numbered channels with fixed plot colours. The one-argument constructor creates that core
 * module from the measurement's scheme.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using ValreNor.Transport;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui;


namespace MeterFramework.SellaLio
{
    [Guid("686E53D5-88E7-4DB2-9813-EF837DF2C219")]
    public class GuiB362ICP : GuiADCBase
    {
        public GuiB362ICP(GuiMeasurement measurement, CoreB362ICP adc)
            : base(measurement, adc)
        {
            // A typed copy of the core passed to the base, so callers reach CoreB362ICP members
            // without casting.
            this.SpecCoreDevice = adc;
        }

        /// <summary>
        /// Uses UDP and TCP, matching the protocols the strain module fixes in its own
        /// constructor.
        /// </summary>
        public GuiB362ICP(GuiMeasurement measurement)
            : this(measurement, new CoreB362ICP(measurement.CoreScheme, TypeProtocol.UDP, TypeProtocol.TCP))
        {}

        /// <summary>
        /// Hidden from property grids, so the core object is not shown as an editable property.
        /// </summary>
        [Browsable(false)]
        public CoreB362ICP SpecCoreDevice { get; private set; }

        protected override void CreateChannels()
        {
            // Indices are zero-based while names and labels count from 1; for example, i = 0 gives
            // "Канал 1" and "1".
            for (int 
                i = 0; i < 4; i++)
            {
                GuiADCBaseChannel channel = new GuiADCBaseChannel(this, i, "Канал " + (i + 1).ToString(), (i + 1).ToString());
            }

            ((GuiOutput)ChannelAt(0)).Color = Color.Lime;
            ((GuiOutput)ChannelAt(1)).Color = Color.Blue;
            ((GuiOutput)ChannelAt(2)).Color = Color.Orange;
            ((GuiOutput)ChannelAt(3)).Color = Color.Magenta;
        }
    }
}
