/*
 * Exposes a ConstLevelSignal to the property grid, with its level edited as text in the owning
 * device's units.
 */
namespace MeterFramework.Gui.VirtualDevice
{
    using System.ComponentModel;
    using MeterFramework.Core.VirtualDevice;

    public class GuiConstLevelSignal : GuiVirtualSignalExtender
    {
        [Browsable(false)]
        private ConstLevelSignal CoreSignal;

        public GuiConstLevelSignal(GuiVirtualDevice gen) : base(gen)
        {
            CoreSignal = new ConstLevelSignal();
        }

        public override IVirtualSignalExtender CoreExtender => CoreSignal;

        [Localizable(true)]
        public string ZeroLevel
        {
            get { return ValreNor.FloatNumberFormatter.ToString(CoreSignal.ZeroLevel, Device.Units); }
            // The text is parsed as a double and stored as a float, so any precision beyond float
            // is lost.
            set { CoreSignal.ZeroLevel = (float)ValreNor.FloatNumberFormatter.ToDouble(value, Device.Units); }
        }

        public override string ToString()
        {
            return "Постоянный";
        }
    }
}
