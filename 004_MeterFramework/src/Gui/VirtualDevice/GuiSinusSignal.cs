/*
 * Exposes a SinusSignal generator to the property grid. The level and amplitude become text in the
 * owning device's units, and period, frequency and phase become text in seconds, hertz and
 * radians.
 */
namespace MeterFramework.Gui.VirtualDevice
{
    using System.ComponentModel;
    using MeterFramework.Core.VirtualDevice;

    public class GuiSinusSignal : GuiVirtualSignalExtender
    {
        private SinusSignal CoreSignal;

        public GuiSinusSignal(GuiVirtualDevice gen) : base(gen)
        {
            // Created once per extender, so edits persist while another shape is selected.
            CoreSignal = new SinusSignal(1, 10);
        }

        public override IVirtualSignalExtender CoreExtender => CoreSignal;

        [Localizable(true)]
        public string ZeroLevel
        {
            get { return ValreNor.FloatNumberFormatter.ToString(CoreSignal.ZeroLevel, Device.Units); }
            // Only ZeroLevel is narrowed to float; the other values stay double.
            set { CoreSignal.ZeroLevel = (float)ValreNor.FloatNumberFormatter.ToDouble(value, Device.Units); }
        }

        [Localizable(true)]
        public string A
        {
            get { return ValreNor.FloatNumberFormatter.ToString(CoreSignal.A, Device.Units); }
            set { CoreSignal.A = ValreNor.FloatNumberFormatter.ToDouble(value, Device.Units); }
        }

        [Localizable(true)]
        public string Period
        {
            get { return ValreNor.FloatNumberFormatter.ToString(CoreSignal.Period, "с"); }
            set { CoreSignal.Period = ValreNor.FloatNumberFormatter.ToDouble(value, "с"); }
        }

        [Localizable(true)]
        public string Frequency
        {
            get { return ValreNor.FloatNumberFormatter.ToString(CoreSignal.Frequency, "Гц"); }
            set { CoreSignal.Frequency = ValreNor.FloatNumberFormatter.ToDouble(value, "Гц"); }
        }

        [Localizable(true)]
        public string Phase
        {
            get { return ValreNor.FloatNumberFormatter.ToString(CoreSignal.Phase, "Рад"); }
            // The phase text is formatted and parsed with the radian unit label.
            set { CoreSignal.Phase = ValreNor.FloatNumberFormatter.ToDouble(value, "Рад"); }
        }

        public override string ToString()
        {
            return "Синус";
        }
    }
}
