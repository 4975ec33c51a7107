/*
 * Designs a digital Butterworth-style IIR filter of order 1 to MaxOrder and publishes its
 * difference-equation coefficients and gain through static properties. Calculate stores its inputs
 * and then runs the steps in a fixed order: SetDefaults, Compute_S, Prewarp, Normalize,
 * compute_z_blt and ExpandPoly. Those steps place left-half-plane prototype poles, shift them to a
 * lowpass, highpass, bandpass or bandstop response, map them to the z-plane, and multiply them
 * out. Each step reads the static fields that the step before it wrote. Every call overwrites the
 * one result set that all callers read.
 */
using System;
using ValreNor;
using ValreNor.Math;

namespace MeterFramework.Core.MathFunctions
{
    public class ButterworthFilterCalculator
    {
        #region Variables declaration
        public static int Order { get; private set; }
        public static EnumFilterType Type { get; private set; }
        /// <summary>
        ///     Коэффициенты функции передачи фильтра, числитель
        /// </summary>
        public static double[] XCoeffs { get; private set; }
        /// <summary>
        ///     Коэффициенты функции передачи фильтра, знаменатель
        /// </summary>
        public static double[] YCoeffs { get; private set; }
        /// <summary>
        ///     Коэффициент усиления фильтра
        /// </summary>
        public static double Gain { get; private set; }
        #endregion

        #region Private Variables
        public const int MaxOrder = 10;

        /// <summary>
        /// Capacity of each root array. Compute_S offers at most 2·MaxOrder = 20 candidate poles,
        /// and the band transforms at most double that, so the largest count is 40.
        /// </summary>
        private const int MAXPZ = 512;
        /// <summary>
        /// Largest imaginary part a coefficient may keep before expand rejects the roots as not
        /// forming conjugate pairs.
        /// </summary>
        private const double EPS = 1e-10;

        public class pzrep
        {
            public Complex[] poles = new Complex[MAXPZ];
            public Complex[] zeros = new Complex[MAXPZ];
            public int numpoles;
            public int numzeros;
        };

        /// <summary>
        /// splane holds the analog roots built by Compute_S and Normalize; zplane holds their
        /// bilinear images from compute_z_blt.
        /// </summary>
        private static pzrep splane = new pzrep(),
                             zplane = new pzrep();
        /// <summary>
        /// Response at z = 1, at the centre angle, and at z = −1; Calculate picks one of them as
        /// Gain.
        /// </summary>
        private static Complex dc_gain, fc_gain, hf_gain;

        private static double raw_alpha1,
                              raw_alpha2;
        /// <summary>
        /// ChoosePole uses up one bit for each left-half-plane candidate, and a set bit keeps that
        /// pole.
        /// </summary>
        private static uint polemask;

        private static double warped_alpha1, warped_alpha2;
        #endregion

        #region Private Methods
        #region SetDefaults
        static void SetDefaults()
        {
            // With every bit set, all candidates pass: Compute_S offers at most 20, fewer than the
            // 32 bits.
            polemask = 0xFFFFFFFFu;

            // Single-cutoff types ignore the second cutoff. Band types need raw_alpha1 ≤
            // raw_alpha2 so that the bandwidth w2 − w1 in Normalize is not negative.
            if (Type == EnumFilterType.Highpass || Type == EnumFilterType.Lowpass)
            {
                raw_alpha2 = raw_alpha1;
            }
            else if (raw_alpha1 > raw_alpha2)
            {
                MathLib.Swap(ref raw_alpha1, ref raw_alpha2);
            }
        }
        #endregion
        #region Compute_S
        static void Compute_S()
        {
            splane.numpoles = 0;
            for (int i = 0; i < 2 * Order; i++)
            {
                // Candidates are spaced π/Order apart over 2·Order steps, and even orders are
                // offset by half a step. Order 3 gives 0, π/3, 2π/3, π, 4π/3, 5π/3; Order 2 gives
                // π/4, 3π/4, 5π/4, 7π/4.
                double raw_alpha = Order % 2 != 0 ? i * Math.PI / Order : ((i + 0.5) * Math.PI / Order);
                ChoosePole(new Complex(raw_alpha));
            }
        }
        #endregion
        #region ChoosePole
        static void ChoosePole(Complex z)
        {
            // Only candidates with a negative real part are kept, which are the stable
            // left-half-plane poles.
            if (z.Re < 0.0)
            {
                if (polemask % 2 != 0)
                    splane.poles[splane.numpoles++] = z;
                polemask >>= 1;
            }
        }
        #endregion
        #region Prewarp
        static void Prewarp()
        {
            // Each cutoff is mapped through tan(π·α)/π so the bilinear transform lands it on the
            // requested digital frequency; α = 0.1 gives about 0.10343.
            warped_alpha1 = Math.Tan(Math.PI * raw_alpha1) / Math.PI;
            warped_alpha2 = Math.Tan(Math.PI * raw_alpha2) / Math.PI;
        }
        #endregion
        #region Normalize
        static void Normalize()
        {
            double w1 = 2.0 * Math.PI * warped_alpha1;            /* Digital frequency prewarping */
            double w2 = 2.0 * Math.PI * warped_alpha2;

            switch (Type)
            {
                case EnumFilterType.Lowpass:
                    for (int i = 0; i < splane.numpoles; i++)
                    {
                        // Lowpass scales the poles by the cutoff angle and leaves no finite zeros;
                        // compute_z_blt later pads zeros at −1.
                        splane.poles[i] = splane.poles[i] * w1;
                    }
                    splane.numzeros = 0;
                    break;
                case EnumFilterType.Highpass:
                    for (int i = 0; i < splane.numpoles; i++)
                    {
                        // Highpass inverts each pole about the cutoff and places one zero at the
                        // origin per pole.
                        splane.poles[i] = w1 / splane.poles[i];
                    }
                    for (int i = 0; i < splane.numpoles; i++)
                    {
                        splane.zeros[i] = Complex.Zero;
                    }
                    splane.numzeros = splane.numpoles;
                    break;

                case EnumFilterType.Bandpass:
                    double w0 = Math.Sqrt(w1 * w2);
                    double bw = w2 - w1;
                    for (int i = 0; i < splane.numpoles; i++)
                    {
                        Complex bw2 = (splane.poles[i] * bw) * 0.5;
                        // Each prototype pole splits into the pair bw2·(1 ± √(1 − (w0/bw2)²)), and
                        // the second root goes into the upper half of the array.
                        Complex wtmp = CSqrt(1.0 - Complex.Sqr(w0 / bw2));
                        splane.poles[i] = bw2 * (1.0 + wtmp);
                        splane.poles[splane.numpoles + i] = bw2 * (1.0 - wtmp);
                    }
                    for (int i = 0; i < splane.numpoles; i++)
                    {
                        splane.zeros[i] = Complex.Zero;
                    }
                    // The zero count is taken before numpoles doubles, so bandpass has half as
                    // many zeros as poles until the padding.
                    splane.numzeros = splane.numpoles;
                    splane.numpoles *= 2;
                    break;

                case EnumFilterType.Bandstop:
                    double w0_ = Math.Sqrt(w1 * w2);
                    double bw_ = w2 - w1;
                    for (int i = 0; i < splane.numpoles; i++)
                    {
                        // Bandstop inverts the pole, as highpass does, before the same quadratic
                        // split.
                        Complex bw2_ = (bw_ / splane.poles[i]) * 0.5;
                        Complex wtmp = CSqrt(1.0 - Complex.Sqr(w0_ / bw2_));
                        splane.poles[i] = bw2_ * (1.0 + wtmp);
                        splane.poles[splane.numpoles + i] = bw2_ * (1.0 - wtmp);
                    }
                    for (int i = 0; i < splane.numpoles; i++)
                    {
                        splane.zeros[i] = new Complex(0.0, w0_);
                        splane.zeros[splane.numpoles + i] = new Complex(0.0, -w0_);
                    }
                    // Here the pole count doubles first, so the zero count equals the doubled pole
                    // count.
                    splane.numpoles *= 2;
                    splane.numzeros = splane.numpoles;
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Returns the root with a non-negative real part, using the half-angle formulas, and the
        /// imaginary part takes the input's sign. For −4: h = 4, real √0 = 0, imaginary √4 = 2,
        /// giving 2i.
        /// </summary>
        static Complex CSqrt(Complex val)
        {
            double h = Hypot(val);
            Complex x = new Complex(XSqrt(0.5 * (h + val.Re)), XSqrt(0.5 * (h - val.Re)));
            if (val.Im < 0.0)
                x.Im = -x.Im;
            return x;
        }

        static double Hypot(Complex val)
        {
            return Math.Sqrt(val.Re * val.Re + val.Im * val.Im);
        }

        static double XSqrt(double x)
        {
            return x < 0.0 ? 0.0 : Math.Sqrt(x);
        }
        #region compute_z_blt
        static void compute_z_blt()
        {
            zplane.numpoles = splane.numpoles;
            zplane.numzeros = splane.numzeros;
            for (int i = 0; i < zplane.numpoles; i++)
            {
                zplane.poles[i] = BlT(splane.poles[i]);
            }
            for (int i = 0; i < zplane.numzeros; i++)
            {
                zplane.zeros[i] = BlT(splane.zeros[i]);
            }
            // Padding with −1 makes the zero count equal the pole count; an order-3 lowpass ends
            // with three zeros at −1.
            while (zplane.numzeros < zplane.numpoles)
            {
                zplane.zeros[zplane.numzeros++] = (Complex)(-1);
            }
        }

        static Complex BlT(Complex pz)
        {
            // Bilinear transform z = (2 + s)/(2 − s), with the sample period taken as one because
            // the cutoffs are fractions of the sample rate.
            return ((Complex)2 + pz) / ((Complex)2 - pz);
        }
        #endregion
        #region ExpandPoly
        static void ExpandPoly()
        {
            Complex[] topcoeffs = new Complex[MAXPZ + 1];
            Complex[] botcoeffs = new Complex[MAXPZ + 1];

            expand(zplane.zeros, zplane.numzeros, topcoeffs);
            expand(zplane.poles, zplane.numpoles, botcoeffs);

            dc_gain = evaluate(topcoeffs, zplane.numzeros, botcoeffs, zplane.numpoles, Complex.One);
            double theta = Math.PI * (raw_alpha1 + raw_alpha2);        /* "jwT" for centre freq. */
            fc_gain = evaluate(topcoeffs, zplane.numzeros, botcoeffs, zplane.numpoles, new Complex(theta));
            hf_gain = evaluate(topcoeffs, zplane.numzeros, botcoeffs, zplane.numpoles, -Complex.One);

            // Both arrays get numzeros + 1 entries; after padding, numzeros equals numpoles, so
            // their lengths match.
            XCoeffs = new double[zplane.numzeros + 1];
            YCoeffs = new double[zplane.numzeros + 1];
            for (int i = 0; i <= zplane.numzeros; i++)
                XCoeffs[i] = topcoeffs[i].Re / botcoeffs[zplane.numpoles].Re;

            // The loop stops before numpoles, so YCoeffs keeps 0 in its last slot, which becomes
            // index 0, the current output, after reversal.
            for (int i = 0; i < zplane.numpoles; i++)
                YCoeffs[i] = -(botcoeffs[i].Re / botcoeffs[zplane.numpoles].Re);

            // Reversal puts the highest power of z at index 0, so index i multiplies the value
            // from i samples back.
            Array.Reverse(XCoeffs);
            Array.Reverse(YCoeffs);
        }

        /// <summary>
        /// Builds the coefficients of the product of (z − root) over all roots, with coeffs[i]
        /// holding the z^i term. It throws if any coefficient keeps an imaginary part above EPS.
        /// </summary>
        static void expand(Complex[] pz, int npz, Complex[] coeffs)
        {
            coeffs[0] = 1;
            for (int i = 0; i < npz; i++)
            {
                coeffs[i + 1] = 0;
            }
            for (int i = 0; i < npz; i++)
            {
                multin(pz[i], npz, coeffs);
            }

            string err = "";
            for (int i = 0; i < npz + 1; i++)
            {
                if (Math.Abs(coeffs[i].Im) > EPS)
                    err += $"coeff of z^{i} is not real; poles/zeros are not complex conjugates\\r\\n";
            }
            if (!string.IsNullOrEmpty(err))
                throw new Exception(err);
        }

        /// <summary>
        /// Multiplies the polynomial in place by (z − w), working from the top so coeffs[i − 1]
        /// still holds the old value. Roots 1 then 2: [1,0,0] becomes [−1,1,0], then [2,−3,1],
        /// which is z² − 3z + 2.
        /// </summary>
        static void multin(Complex w, int npz, Complex[] coeffs)
        {
            Complex nw = -w;
            for (int i = npz; i >= 1; i--)
                coeffs[i] = (nw * coeffs[i]) + (coeffs[i - 1]);
            coeffs[0] = nw * coeffs[0];
        }

        static Complex evaluate(Complex[] topco, int nz, Complex[] botco, int np, Complex z)
        {

            Complex num = eval(topco, nz, z);
            Complex denom = eval(botco, np, z);
            return (Complex)(num / denom);
        }

        static Complex eval(Complex[] coeffs, int npz, Complex z)
        {
            Complex sum = (Complex)0;
            for (int i = npz; i >= 0; i--)
                sum = (sum * z) + (coeffs[i]);
            return sum;
        }
        #endregion
        #endregion

        #region Public Methods
        public static void Calculate(int order, EnumFilterType type, double fcut1, double fcut2)
        {
            // Cutoffs are fractions of the sample rate, and only negative values are rejected
            // here.
            if (order < 1 || order > MaxOrder) throw new ArgumentOutOfRangeException(nameof(order));
            if (fcut1 < 0) throw new ArgumentOutOfRangeException(nameof(fcut1));
            if (fcut2 < 0) throw new ArgumentOutOfRangeException(nameof(fcut2));

            Order = order;
            Type = type;
            raw_alpha1 = fcut1;
            raw_alpha2 = fcut2;

            SetDefaults();
            Compute_S();
            Prewarp();
            Normalize();
            compute_z_blt();
            ExpandPoly();
            // Lowpass is normalised at DC, bandpass at the band centre, and every other type at z
            // = −1.
            switch (Type)
            {
                case EnumFilterType.Lowpass:
                    Gain = dc_gain.Magnitude;
                    break;
                case EnumFilterType.Bandpass:
                    Gain = fc_gain.Magnitude;
                    break;
                default:
                    Gain = hf_gain.Magnitude;
                    break;
            }
        }
        #endregion
    }
}
