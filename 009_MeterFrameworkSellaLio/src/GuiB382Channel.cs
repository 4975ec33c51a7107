using System;
using System.Runtime.InteropServices;
using ValreNor;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui;
using MeterFramework.SellaLio.Properties;

namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Implements a GUI object of the meter channel
    /// </summary>
    [Guid("1FA58637-98AC-4D4D-8049-A2DFA50D2341")]
    public class GuiB382Channel : GuiChannel
    {
        // Data Members

        protected GuiB382Meter _GuiDevice;



        #region Contructors and finalizer


        public GuiB382Channel(GuiB382Meter meter, Int32 outputIndex, string name, string id)
            : base(meter, outputIndex, name, id)
        {
            // Typed reference so CoreDevice can be reached without casting the base device.
            _GuiDevice = meter;

            // Removed again in Dispose. Without that, CoreUnit's event keeps this channel
            // reachable and it goes on handling changes after disposal.
            CoreUnit.OnCoreUnitChanged += CoreUnit_OnSettingsChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CoreUnit.OnCoreUnitChanged -= CoreUnit_OnSettingsChanged;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Overriden

        /// <summary>
        /// Gets/sets enable state of the output
        /// </summary>
        public override bool Enabled
        {
            // The enable state is held by the core device, so the getter always reports the
            // device's current value.
            get => _GuiDevice.CoreDevice.GetChannelEnable(OutputIndex);

            set => _GuiDevice.CoreDevice.SetChannelEnable(OutputIndex, value);
        }

        /// <summary>
        /// Create the default channel context menu
        /// </summary>
        protected override void AddDefaultCommands()
        {
            //Add a "Save to text file" command
            _Commands.Add(new SaveSignalToTxtFile(this));

            //Properties
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));

        }
        #endregion

    }
}
