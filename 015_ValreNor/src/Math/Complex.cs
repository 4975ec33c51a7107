/*
 * Complex value type with arithmetic operators, a magnitude and a unit-circle constructor; doubles
 * convert to it implicitly, so mixed expressions such as z * 2.0 or 1.0 / z compile without casts.
 */
namespace ValreNor.Math
{
    /// <summary>
    /// Комплексное число Re + i*Im.
    /// </summary>
    public struct Complex
    {
        public static readonly Complex Zero = new Complex(0.0, 0.0);
        public static readonly Complex One = new Complex(1.0, 0.0);

        public double Re { get; set; }
        public double Im { get; set; }

        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }

        /// <summary>
        /// The point of the unit circle at angle theta: e^(i*theta).
        /// </summary>
        public Complex(double theta) : this(System.Math.Cos(theta), System.Math.Sin(theta))
        {
        }

        /// <summary>
        /// |z|.
        /// </summary>
        public double Magnitude
        {
            // Example: 3 + 4i gives sqrt(9 + 16) = 5.
            get { return System.Math.Sqrt(Re * Re + Im * Im); }
        }

        public static Complex Sqr(Complex z)
        {
            return z * z;
        }

        public static implicit operator Complex(double re)
        {
            // A real number becomes re + 0i, e.g. 2.5 turns into (2.5, 0).
            return new Complex(re, 0.0);
        }

        public static Complex operator -(Complex z)
        {
            return new Complex(-z.Re, -z.Im);
        }

        public static Complex operator +(Complex a, Complex b)
        {
            return new Complex(a.Re + b.Re, a.Im + b.Im);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex(a.Re - b.Re, a.Im - b.Im);
        }

        public static Complex operator *(Complex a, Complex b)
        {
            // (a+bi)(c+di) = (ac - bd) + (ad + bc)i; e.g. (1+2i)(3+4i) = -5 + 10i.
            return new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
        }

        public static Complex operator /(Complex a, Complex b)
        {
            // The numerator is multiplied by the conjugate of b and d is |b|^2; with b = 0, d is 0
            // and the parts come out as infinities or NaN rather than an exception.
            double d = b.Re * b.Re + b.Im * b.Im;
            // Example: (-5+10i)/(3+4i) has d = 25, re = (-15+40)/25 = 1, im = (30+20)/25 = 2,
            // giving 1 + 2i.
            return new Complex((a.Re * b.Re + a.Im * b.Im) / d, (a.Im * b.Re - a.Re * b.Im) / d);
        }
    }
}
