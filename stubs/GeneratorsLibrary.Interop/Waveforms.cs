// Stand-in for the generators' COM library (GeneratorsLibrary): its waveform factory and waveforms. Each waveform
// computes one period of its shape, normalised to -1..1, which the virtual channel scales to volts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MoonSharp.Interpreter;

namespace GeneratorsLibrary.Interop
{
    /// <summary>The type library's creatable class for waveforms.</summary>
    public class WaveFormFactoryClass
    {
        public IWaveform Create(WaveformType type)
        {
            switch (type)
            {
                case WaveformType.Sinus: return new SinusForm();
                case WaveformType.Meander: return new MeandrForm();
                case WaveformType.Noise: return new NoiseForm();
                case WaveformType.Exponent: return new ExponentForm();
                case WaveformType.Formula: return new FormulaForm();
                case WaveformType.Trapezium: return new TrapezForm();
                case WaveformType.UserDefined: return new ArrayForm();
                default: throw new NotSupportedException("Waveform " + type + " is not supported");
            }
        }
    }

    /// <summary>The coclass interface name under which the type library also exposes the factory.</summary>
    public class WaveFormFactory : WaveFormFactoryClass
    {
    }

    internal abstract class Waveform : IWaveform
    {
        protected abstract WaveformType Kind { get; }

        public new WaveformType GetType() => Kind;

        public virtual IWaveform Copy() => (IWaveform)MemberwiseClone();

        /// <summary>n samples of one period, t = i/n, in -1..1.</summary>
        internal virtual double[] Period(int n)
        {
            var result = new double[n];
            for (int i = 0; i < n; i++)
                result[i] = Sample((double)i / n);
            return result;
        }

        protected abstract double Sample(double t);

        /// <summary>Position in the period after a start phase in degrees, 0..1.</summary>
        protected static double Shift(double t, double phase)
        {
            var u = t + phase / 360;
            return u - Math.Floor(u);
        }

        /// <summary>Stretches values of any scale to -1..1 (a constant gives 0).</summary>
        protected static double[] Normalise(double[] values)
        {
            double min = values.Min(), max = values.Max();
            return values.Select(v => max > min ? 2 * (v - min) / (max - min) - 1 : 0).ToArray();
        }
    }

    internal class SinusForm : Waveform, ISinusForm
    {
        private double _phase;
        protected override WaveformType Kind => WaveformType.Sinus;
        public double GetPhase() => _phase;
        public void SetPhase(double phase) => _phase = phase;
        protected override double Sample(double t) => Math.Sin(2 * Math.PI * Shift(t, _phase));
    }

    internal class MeandrForm : Waveform, IMeandrForm
    {
        private double _phase;
        private double _duty = 0.5;
        protected override WaveformType Kind => WaveformType.Meander;
        public double GetPhase() => _phase;
        public void SetPhase(double phase) => _phase = phase;
        public double GetDuty() => _duty;
        public void SetDuty(double duty) => _duty = duty;
        protected override double Sample(double t) => Shift(t, _phase) < _duty ? 1 : -1;
    }

    internal class NoiseForm : Waveform, INoiseForm
    {
        private readonly int _seed = Environment.TickCount;
        protected override WaveformType Kind => WaveformType.Noise;

        internal override double[] Period(int n)
        {
            var random = new Random(_seed);
            return Enumerable.Range(0, n).Select(i => random.NextDouble() * 2 - 1).ToArray();
        }

        protected override double Sample(double t) => throw new NotSupportedException();
    }

    internal class ExponentForm : Waveform, IExponentForm
    {
        private double _phase;
        private double _time = 5;
        private bool _inverted;
        protected override WaveformType Kind => WaveformType.Exponent;
        public double GetPhase() => _phase;
        public void SetPhase(double phase) => _phase = phase;
        public double GetTime() => _time;
        public void SetTime(double time) => _time = time;
        public bool GetInverted() => _inverted;
        public void SetInverted(bool inverted) => _inverted = inverted;

        /// <summary>exp(-time·u) from 1 at the start of the period down to -1 at its end; a time of 0 is a ramp.</summary>
        protected override double Sample(double t)
        {
            var u = Shift(t, _phase);
            var end = Math.Exp(-_time);
            var value = Math.Abs(1 - end) < 1e-12 ? 1 - 2 * u : 2 * (Math.Exp(-_time * u) - end) / (1 - end) - 1;
            return _inverted ? -value : value;
        }
    }

    internal class TrapezForm : Waveform, ITrapezForm
    {
        private double _phase;
        private bool _inverted;
        private TrapezParams _params = new TrapezParams { raise = 0.25, length = 0.25, fall = 0.25 };
        protected override WaveformType Kind => WaveformType.Trapezium;
        public bool GetInverted() => _inverted;
        public void SetInverted(bool inverted) => _inverted = inverted;
        public double GetPhase() => _phase;
        public void SetPhase(double phase) => _phase = phase;
        public TrapezParams GetTrapezParams() => _params;
        public void SetTrapezParams(TrapezParams trapez) => _params = trapez;

        /// <summary>Rise from low to high, the top, the fall, then low for the rest of the period.</summary>
        protected override double Sample(double t)
        {
            var u = Shift(t, _phase);
            double r = _params.raise, l = _params.length, f = _params.fall, value;
            if (u < r)
                value = -1 + 2 * u / r;
            else if (u < r + l)
                value = 1;
            else if (u < r + l + f)
                value = 1 - 2 * (u - r - l) / f;
            else
                value = -1;
            return _inverted ? -value : value;
        }
    }

    internal class ArrayForm : Waveform, IArrayForm
    {
        private InterpolateType _interpolate = InterpolateType.InterpolateType_Linear;
        private double[] _x = new double[0];
        private double[] _y = new double[0];
        protected override WaveformType Kind => WaveformType.UserDefined;
        public InterpolateType GetInterpolate() => _interpolate;
        public void SetInterpolate(InterpolateType interpolate) => _interpolate = interpolate;

        public void SetPoint(double[] x, double[] y)
        {
            var order = Enumerable.Range(0, Math.Min(x.Length, y.Length)).OrderBy(i => x[i]).ToArray();
            _x = order.Select(i => x[i]).ToArray();
            _y = order.Select(i => y[i]).ToArray();
        }

        internal override double[] Period(int n)
        {
            if (_y.Length == 0)
                return new double[n];
            return Normalise(base.Period(n));
        }

        /// <summary>The span of x is one period; between points the value follows the interpolation.</summary>
        protected override double Sample(double t)
        {
            int last = _x.Length - 1;
            double x = _x[0] + t * (_x[last] - _x[0]);
            int i = 0;
            while (i < last && _x[i + 1] <= x)
                i++;
            if (i == last)
                return _y[last];
            double d = _x[i + 1] - _x[i], s = d > 0 ? (x - _x[i]) / d : 0;
            switch (_interpolate)
            {
                case InterpolateType.InterpolateType_LeftPoint:
                    return _y[i];
                case InterpolateType.InterpolateType_RightPoint:
                    return s > 0 ? _y[i + 1] : _y[i];
                case InterpolateType.InterpolateType_Closest:
                    return s < 0.5 ? _y[i] : _y[i + 1];
                case InterpolateType.InterpolateType_Cubic:
                    double p0 = _y[Math.Max(i - 1, 0)], p1 = _y[i], p2 = _y[i + 1], p3 = _y[Math.Min(i + 2, last)];
                    return p1 + 0.5 * s * (p2 - p0 + s * (2 * p0 - 5 * p1 + 4 * p2 - p3 + s * (3 * (p1 - p2) + p3 - p0)));
                default:
                    return _y[i] + s * (_y[i + 1] - _y[i]);
            }
        }
    }

    /// <summary>
    /// A Lua expression of x, y, z, t (all the position in the period, 0..1), with sin, exp, abs and random(L);
    /// text holding "return" is run as a whole Lua chunk. Errors read as the Lua interpreter writes them:
    /// [string "formula"]:line: message.
    /// </summary>
    internal class FormulaForm : Waveform, IFormulaForm
    {
        private const string NoErrors = "no errors";
        private static readonly Regex Location = new Regex(@"\((\d+),\d+(?:-(?:(\d+),)?\d+)?\):\s*");

        private string _formula = "4 * x * (1 - x)";
        private readonly int _seed = Environment.TickCount;
        private Script _script;
        private DynValue _function;
        private string _compileError;
        private double _position;
        private Dictionary<int, double[]> _knots;

        protected override WaveformType Kind => WaveformType.Formula;

        public string GetFormula() => _formula;

        public void SetFormula(string formula)
        {
            _formula = formula ?? "";
            _script = null;
        }

        /// <summary>The copy compiles its own script, whose random() reads the copy's position.</summary>
        public override IWaveform Copy()
        {
            var copy = (FormulaForm)base.Copy();
            copy._script = null;
            return copy;
        }

        public void Evalute(double x, ref string error)
        {
            Evaluate(x, out error);
        }

        internal override double[] Period(int n)
        {
            var values = new double[n];
            for (int i = 0; i < n; i++)
                values[i] = Evaluate((double)i / n, out _);
            return Normalise(values);
        }

        protected override double Sample(double t) => Evaluate(t, out _);

        private double Evaluate(double x, out string error)
        {
            if (_script == null)
                Compile();
            if (_compileError != null)
            {
                error = _compileError;
                return 0;
            }
            _position = x;
            foreach (var name in new[] { "x", "y", "z", "t" })
                _script.Globals[name] = x;
            try
            {
                var result = _script.Call(_function);
                if (result.Type != DataType.Number)
                    throw new ScriptRuntimeException("the formula gives " + result.Type.ToLuaTypeString() + ", not a number");
                error = NoErrors;
                return result.Number;
            }
            catch (InterpreterException e)
            {
                error = LuaError(e);
                return 0;
            }
        }

        private void Compile()
        {
            _script = new Script(CoreModules.Preset_HardSandbox);
            _knots = new Dictionary<int, double[]>();
            _script.Globals["sin"] = (Func<double, double>)Math.Sin;
            _script.Globals["exp"] = (Func<double, double>)Math.Exp;
            _script.Globals["abs"] = (Func<double, double>)Math.Abs;
            _script.Globals["random"] = (Func<double, double>)Random;
            _compileError = null;
            try
            {
                var chunk = Regex.IsMatch(_formula, @"\breturn\b") ? _formula : "return " + _formula;
                _function = _script.LoadString(chunk, null, "formula");
            }
            catch (InterpreterException e)
            {
                _compileError = LuaError(e);
            }
        }

        /// <summary>
        /// Random values at L+1 evenly spaced knots of the period, joined by straight lines: slow changes
        /// outweigh fast ones, and the same formula gives the same sequence.
        /// </summary>
        private double Random(double l)
        {
            int count = Math.Max(1, (int)l);
            if (!_knots.TryGetValue(count, out var knots))
            {
                var random = new Random(_seed + count);
                knots = Enumerable.Range(0, count + 1).Select(k => random.NextDouble() * 2 - 1).ToArray();
                _knots[count] = knots;
            }
            double p = Math.Min(Math.Max(_position, 0), 1) * count;
            int i = Math.Min((int)p, count - 1);
            return knots[i] + (p - i) * (knots[i + 1] - knots[i]);
        }

        /// <summary>Lua's own wording of an error: the chunk, the line where it ends, the message.</summary>
        private static string LuaError(InterpreterException e)
        {
            var text = e.DecoratedMessage ?? e.Message;
            var match = Location.Match(text);
            if (!match.Success)
                return "[string \"formula\"]:1: " + e.Message;
            var line = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[1].Value;
            return "[string \"formula\"]:" + line + ": " + text.Substring(match.Index + match.Length);
        }
    }
}
