using System;
using ValreNor;
using MeterFramework.Core;
using MeterFramework.Core.Helpers;
using MeterFramework.Gui;
using MeterFramework.Gui.Localization;
using MeterFramework.SellaLio.Properties;


namespace MeterFramework.SellaLio
{
    /// <summary>
    /// Implements a GUI object of the meter channel
    /// </summary>
    [LocalizationResource(new [] { typeof(SellaLioStrResources), typeof(StrResources) })]
    public class GuiADCBaseChannel : GuiChannel
    {
        private GuiADCBase _GuiDevice;

        public GuiADCBaseChannel(GuiADCBase adc, Int32 outputIndex, string name, string id)
            : base(adc, outputIndex, name, id)
        {
            // Typed reference so CoreDevice can be reached without casting the base device.
            _GuiDevice = adc;

            // Removed again in Dispose. Without that, CoreUnit's event keeps this channel
            // reachable after disposal.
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

        /// <summary>
        /// Gets/sets enable state of the output
        /// </summary>
        public override bool Enabled
        {
            // The enable state lives in the core device, not in this GUI object.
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

            // Opens the properties panel for this channel.
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }
    }
}
