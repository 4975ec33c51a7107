/*
 * Exposes a RectangularPulses generator to the property grid. The level and amplitude are edited
 * as text in the owning device's units, and period and frequency as text in seconds and hertz. The
 * shift and duty cycle values pass through as plain numbers.
 */
using System.ComponentModel;
using MeterFramework.Core.VirtualDevice;

namespace MeterFramework.Gui.VirtualDevice
{
    using ValreNor;

    public class GuiRectangularPulsesSignal : GuiVirtualSignalExtender
    {
        private RectangularPulses CoreSignal;

        public GuiRectangularPulsesSignal(GuiVirtualDevice gen) : base(gen)
        {
            // Created once per extender, and GuiVirtualDevice keeps the extenders in a list, so
            // these settings survive switching to another shape and back.
            CoreSignal = new RectangularPulses(1, 10);
        }

        public override IVirtualSignalExtender CoreExtender => CoreSignal;

        [Localizable(true)]
        public string ZeroLevel
        {
            get { return ValreNor.FloatNumberFormatter.ToString(CoreSignal.ZeroLevel, Device.Units); }
            // ZeroLevel is narrowed to float, while A, Period and Frequency keep double precision.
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
        public double ShiftCycle
        {
            get { return CoreSignal.ShiftCycle; }
            // ShiftCycle and DutyCycle are passed to the core object without formatting or checks
            // here.
            set { CoreSignal.ShiftCycle = value; }
        }

        [Localizable(true)]
        public double DutyCycle
        {
            get { return CoreSignal.DutyCycle; }
            set { CoreSignal.DutyCycle = value; }
        }

        public override string ToString()
        {
            return "Прямоугольные импульсы";
        }
    }
}
