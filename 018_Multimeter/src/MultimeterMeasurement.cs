using System;
using System.Windows.Forms;
using ValreNor.Transport;
using MeterFramework.Core;
using MeterFramework.Gui;
using MeterFramework.SellaLio;

namespace Multimeter
{
    /// <summary>
    /// The multimeter's measurement: one B382/B385 unit among the sources, whose four outputs (V1,
    /// V2, A1, A2) feed the four inputs of a view. Each time the view has fresh data the form is
    /// told through <see cref="OnDisplayData"/> on its own thread. The measurement hosts no dock
    /// panels: its form is the program's main form.
    /// </summary>
    public class MultimeterMeasurement : GuiMeasurement
    {
        protected MultimeterMeasurement(string workSpace)
            : base(workSpace)
        {
            // The device lists the two connections the form offers, TCP (Ethernet) first, so it
            // starts on Ethernet as the menu does; the FTDI virtual COM port is the menu's USB.
            Multimeter = new GuiB385Meter(this, new CoreB382Meter(CoreScheme, TypeProtocol.TCP, TypeProtocol.FTDI));
            Sources.AddSource(Multimeter, EnumAutoNameMode.Disable);

            // The view's input i reads the device's output i.
            CoreView = new CoreView(CoreScheme);
            CoreView.SetInputsCount(Multimeter.CoreDevice.Outputs.Count);
            for (int i = 0; i < Multimeter.CoreDevice.Outputs.Count; i++)
            {
                CoreScheme.CreateLink(Multimeter.CoreDevice, i, CoreView, i);
            }
            CoreView.OnUpdateView += CoreView_OnUpdateView;

            Multimeter.CoreDevice.OnCoreUnitChanged += CoreDevice_OnCoreUnitChanged;
        }

        public static MultimeterMeasurement New(string workSpace)
        {
            return new MultimeterMeasurement(workSpace);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribed while the device and the view still exist; the base disposes both.
            if (disposing)
            {
                Multimeter.CoreDevice.OnCoreUnitChanged -= CoreDevice_OnCoreUnitChanged;
                CoreView.OnUpdateView -= CoreView_OnUpdateView;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The multimeter unit (a B385, which also accepts a B382).
        /// </summary>
        public GuiB382Meter Multimeter { get; private set; }

        /// <summary>
        /// The view whose inputs 0–3 carry the signals of V1, V2, A1 and A2.
        /// </summary>
        public CoreView CoreView { get; private set; }

        /// <summary>
        /// Raised on the form's thread when the view has fresh data.
        /// </summary>
        public event EventHandler OnDisplayData;

        public override Form MainForm
        {
            get { return Program.MainForm; }
        }

        /// <summary>
        /// Comes on the core's synchronizer thread after the view's data is prepared.
        /// </summary>
        private void CoreView_OnUpdateView(CoreUnit sender, bool synch)
        {
            CallAsync(() => OnDisplayData?.Invoke(this, EventArgs.Empty), false);
        }

        /// <summary>
        /// The device reports a change of its description (state, type, serial) or settings from
        /// its own threads; the form hears it as the multimeter's SettingsChanged message.
        /// </summary>
        private void CoreDevice_OnCoreUnitChanged(OnCoreUnitChangedArgs args)
        {
            if (args.ChangeType != EnumCoreUnitChangeType.SettingsChanged
                && args.ChangeType != EnumCoreUnitChangeType.StateChanged)
                return;
            CallAsync(() => EmitOnGuiUnitChanged(new GuiMessage(Multimeter, EnumGuiUnitChangeType.SettingsChanged)), true);
        }
    }
}
