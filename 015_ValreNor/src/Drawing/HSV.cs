using System;
using System.Drawing;
using ValreNor.Math;

namespace ValreNor.Drawing
{
    /// <summary>
    /// HSV color
    /// </summary>
    public struct HSV
    {
        /// <summary>
        /// Hue, Rectangle angle of color circle
        /// </summary>
        public byte Hue;

        /// <summary>
        /// Rectangle radius of color circle
        /// </summary>
        public byte Saturation;

        /// <summary>
        /// Brightness of pixel
        /// </summary>
        public byte Value;

        public const byte MaxValue = 255;
        /// <summary>
        /// The byte components are scaled from 0..255 to 0..1.
        /// </summary>
        private const double InvMaxValue = 1.0/MaxValue;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hue"></param>
        /// <param name="saturation"></param>
        /// <param name="value"></param>
        /// <remarks>Double parameter conversion</remarks>
        public HSV(double hue, double saturation, double value)
        {
            // A struct constructor must assign every field before the property setters can run.
            Hue = Saturation = Value = 0;
            NormHue = hue;
            NormSaturation = saturation;
            NormValue = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hue"></param>
        /// <param name="saturation"></param>
        /// <param name="value"></param>
        public HSV(byte hue, byte saturation, byte value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }

        /// <summary>
        /// Convert Color (RGB) to (HSV)
        /// </summary>
        public HSV(Color rgb)
        {
            double r = rgb.R/255.0;
            double g = rgb.G/255.0;
            double b = rgb.B/255.0;//RGB from 0 to 1
            double h;
            double s;

            double min = System.Math.Min(System.Math.Min(r, g), b);    //Min. value of RGB
            double v = System.Math.Max(System.Math.Max(r, g), b); // Brightness of Color (0..1)
            double delta = v - min;        //Delta RGB value 

            // Black or grey has no hue. Hue and saturation are set to 0.
            if (v == 0.0 || delta == 0.0)
            {
                s = 0;
                h = 0; // achromatic
            }
            else
            {
                s = delta / v;
                if (r == v)
                    h = (g - b) / delta; // between yellow & magenta
                else if (g == v)
                    h = 2 + (b - r) / delta; // between cyan & yellow
                else
                    h = 4 + (r - g) / delta; // between magenta & cyan
            }

            // Hue comes out in sextants from -1 to 5. Times 60 gives degrees, and negative values
            // wrap to 0..360.
            h *= 60.0;                // degrees
            if (h < 0)
                h += 360;


            // Maps degrees to 0..255 by truncation. For example, 180° gives 127.
            Hue = (byte)(h / 360.0 * 255.0);
            Saturation = (byte)(s * 255.0);
            Value = (byte)(v * 255.0);
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        public override string ToString()
        {
            return String.Format("HSV:({0}, {1}, {2})", Hue, Saturation, Value);
        }

        /// <summary>
        /// Gets or sets normalized Hue value 
        /// </summary>
        public double NormHue
        {
            get { return Hue*InvMaxValue; }
            // Input is clamped to 0..1 and rounded to a byte. For example, 0.5 gives 128.
            set { Hue = MathLib.RoundToByte(MathLib.Bound(value, 0.0, 1.0) * MaxValue); }
        }

        /// <summary>
        /// Gets or sets normalized Saturation value 
        /// </summary>
        public double NormSaturation
        {
            get { return Saturation*InvMaxValue; }
            set { Saturation = MathLib.RoundToByte(MathLib.Bound(value, 0.0, 1.0) * MaxValue); }
        }

        /// <summary>
        /// Gets or sets normalized Value 
        /// </summary>
        public double NormValue
        {
            get { return Value*InvMaxValue; }
            set { Value = MathLib.RoundToByte(MathLib.Bound(value, 0.0, 1.0) * MaxValue); }
        }

        /// <summary>
        /// Convert HSV to Color (RGB)
        /// </summary>
        public Color ToColor()
        {
            double hue = NormHue;
            double saturation = NormSaturation;
            double value = NormValue;

            double r=0, g=0, b=0;

            // если цвет не имеет насыщенности, то это оттенок серого, любое значение
            if (saturation == 0)
            {
                r = value;
                g = value;
                b = value;
            }
            else
            {
                // Hue × 6 picks one of six colour sectors. The fractional part interpolates within
                // it.
                var hueSixStep = hue*6;
                var hueSixStepId = (int) System.Math.Floor(hueSixStep);
                var hueSixStepFloat = hueSixStep - hueSixStepId;
                double v1 = value*(1.0 - saturation);
                double v2 = value*(1.0 - saturation*hueSixStepFloat);
                double v3 = value*(1.0 - saturation*(1.0 - hueSixStepFloat));

                switch (hueSixStepId)
                {
                    // Case 6 catches hue 1.0 (byte 255), which wraps back to red.
                    case 0:
                    case 6:
                        r = value; g = v3; b = v1;
                        break;
                    case 1:
                        r = v2; g = value; b = v1;
                        break;
                    case 2:
                        r = v1; g = value; b = v3;
                        break;
                    case 3:
                        r = v1; g = v2; b = value;
                        break;
                    case 4:
                        r = v3; g = v1; b = value;
                        break;
                    case 5:
                        r = value; g = v1; b = v2;
                        break;
                }
            }

            return Color.FromArgb(MathLib.RoundToInt32(r*255.0),
                MathLib.RoundToInt32(g*255.0),
                MathLib.RoundToInt32(b*255.0));
        }
    }
}
