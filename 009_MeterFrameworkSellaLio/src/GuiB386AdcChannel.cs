/*
 * One channel of the B386 GUI unit. It keeps no enabled flag of its own; it reads and writes the
 * enable state on the parent's core device by its output index. It subscribes to core-unit changes
 * when created and unsubscribes on dispose.
 */
using MeterFramework.Gui;
using MeterFramework.Core;
using System.Runtime.InteropServices;

namespace MeterFramework.SellaLio
{
    [Guid("5C1AA994-C8BE-4705-A48C-97F15A7A6ECD")]
    public class GuiB386AdcChannel : GuiChannel
    {
        /// <summary>
        /// Kept with its concrete type so Enabled can reach CoreDevice without a cast.
        /// </summary>
        private GuiB386ADC _GuiDevice;

        public GuiB386AdcChannel(GuiB386ADC guiDevice, int outputIndex, string name, string id)
            : base(guiDevice, outputIndex, name, id)
        {
            _GuiDevice = guiDevice;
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

        public override bool Enabled
        {
            get
            {
                // Asks the core on every read, so a change made on the core shows up here on the
                // next read. The setter likewise passes the value straight to the core.
                return _GuiDevice.CoreDevice.GetChannelEnable(OutputIndex);
            }
            set
            {
                _GuiDevice.CoreDevice.SetChannelEnable(OutputIndex, value);
            }
        }

        protected override void AddDefaultCommands()
        {
            _Commands.Add(new SaveSignalToTxtFile(this));
            _Commands.Add(new GuiCmdShowPropertiesPanel(this));
        }
    }
}
