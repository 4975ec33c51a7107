/*
 * Time axis whose values are seconds, labelled as days, h:mm:ss and decimal sub-second units.
 * UpdateScale rebuilds the tick list only when _modified is set. It snaps the step with
 * CorrectStep, then asks ValueToString for each major tick's scale label, header text and major
 * flag. ValueToString splits a value into days down to picoseconds using the parallel _unit, _mult
 * and _unitMax tables, and TryParse reads text back into seconds with the same tables.
 * _UpdateResources swaps in localized unit names and marks the scale for rebuild.
 */
using System;
using System.Globalization;
using Altalia.Globalization;
using Altalia.GraphComponent.Graph.Axes.Trackers;

namespace Altalia.GraphComponent.Graph.Axes
{
/// <summary>Ось координат времени</summary>
public class AxisTime : Axis
{
    /// <summary>
    /// Type identifier returned by GetTypeId, computed once from the hash of a fixed type-name
    /// string.
    /// </summary>
    private static readonly int TypeID = "GraphComponent.Graph.Axes.AxisTime".GetHashCode();

    /// <summary>
    /// Localized names for days, hours and minutes, shared by every instance and created once in
    /// _InitializeLocalizations.
    /// </summary>
    private static LocalizSentence localiz_Days;    //  дни
    private static LocalizSentence localiz_Hours;   //  часы
    private static LocalizSentence localiz_Minutes; //  минуты

    /// <summary>
    /// Indexes the parallel _unit, _mult and _unitMax arrays from largest to smallest unit; Count
    /// is their length and the loop bound in ValueToString.
    /// </summary>
    private enum Part
    {
        Days,
        Hours,
        Minutes,
        Seconds,
        Milli,
        Micro,
        Nano,
        Pico,
        Count
    }

    /// <summary>
    /// Unit suffixes per Part; _UpdateResources replaces them with localized text, so formatting
    /// and parsing follow the current language.
    /// </summary>
    private string[] _unit = {"d", "h", "m", "s", "ms", "us", "ns", "ps"};
    /// <summary>
    /// Seconds per unit, which makes axis values seconds; ValueToString divides by these from
    /// largest to smallest.
    /// </summary>
    private double[] _mult = {86400.0, 3600.0, 60.0, 1.0, 0.001, 0.000001, 0.000000001, 0.000000000001};
    /// <summary>
    /// How many of a unit make one of the next larger unit. It is the carry limit when rounding and
    /// the upper bound for colon fields in TryParse; days have no limit.
    /// </summary>
    private int[] _unitMax = {int.MaxValue, 24, 60, 60, 1000, 1000, 1000, 1000};

    public AxisTime() : base(false)
    {
        _InitializeLocalizations();

        Tracker = new AxisTimeTracker(this);
    }

    public AxisTime(AxisTime template, bool cloneGraphs) : base(template, cloneGraphs)
    {
    }

    public override string Units
    {
        get {return "";}
        set {}
    }

    public override object Clone(bool cloneGraphs)
    {
        return new AxisTime(this, cloneGraphs);
    }

    protected override void _ResetView()
    {
        SetView(0, 10, 0, Length);
    }

    /// <summary>
    /// Rounds a raw step in seconds up to a time-friendly value and reports how many minor
    /// intervals split it. Up to 10 s the base rule applies, and up to a day a fixed ladder is
    /// used: 200 becomes 300 with 10 intervals of 30 s. Above a day the base rule runs in days and
    /// the result is scaled back to seconds. A negative step uses its magnitude; zero gives 1 with
    /// one interval.
    /// </summary>
    protected new static double CorrectStep(double step, out int subTicks)
    {
        if (step < 0) step = -step;
        if (step == 0)
        {
            subTicks = 1;
            return 1;
        }
        if (step <= 10) return Axis.CorrectStep(step, out subTicks);
        else if (step <= 15) {subTicks = 6; return 15;}
        else if (step <= 30) {subTicks = 6; return 30;}
        else if (step <= 60) {subTicks = 6; return 60;}
        else if (step <= 120) {subTicks = 4; return 120;}
        else if (step <= 300) {subTicks = 10; return 300;}
        else if (step <= 600) {subTicks = 10; return 600;}
        else if (step <= 900) {subTicks = 5; return 900;}
        else if (step <= 1800) {subTicks = 6; return 1800;}
        else if (step <= 3600) {subTicks = 6; return 3600;}
        else if (step <= 3600 * 3) {subTicks = 6; return 3600 * 3;}
        else if (step <= 3600 * 6) {subTicks = 6; return 3600 * 6;}
        else if (step <= 3600 * 12) {subTicks = 4; return 3600 * 12;}
        else if (step <= 3600 * 24) {subTicks = 4; return 3600 * 24;}

        return Axis.CorrectStep(step / 3600 / 24, out subTicks) * 3600 * 24;
    }

    public override void UpdateScale()
    {
        if(!_modified) return;

        _modified = false;
        _scaleTicks.Clear();

        // The raw step is 50 divided by Zoom; CorrectStep snaps it and returns the number of minor
        // divisions.
        _gridStep = Math.Abs(50 / Zoom);
        _gridStep = CorrectStep(_gridStep, out var minorCount);

        // Tick values are kept without ScaleOffset, which is added back only when converting to
        // screen positions.
        double start = MinValue - ScaleOffset;
        double end = MaxValue - ScaleOffset;

        // Begin at the grid line at or below start and emit count + 1 major ticks, leaving spare
        // ticks at both ends. With start 7, end 93 and step 30, ticks begin at 0 with count 5 and
        // run 0 to 150.
        double x = Math.Floor(start / _gridStep) * _gridStep;
        int count = (int)Math.Ceiling((end - start) / _gridStep) + 2;

        // The grid step doubles as the precision for ValueToString, so labels carry no more digits
        // than the step needs.
        double gridStep = _gridStep;
        bool prevVisible = false;

        for (var i = 0; i <= count; i++, x += _gridStep)
        {
            ScaleTick tick = new ScaleTick {Value = x, Position = ValueToScreen(x + ScaleOffset), Size = ScaleTickSize};

            FormattedValue s = ValueToString(x, gridStep, _gridStep, out tick.IsMajor);

            tick.Text = s.ScaleText;
            tick.IsGrid = true;

            _scaleTicks.Add(tick);

            // Each major interval gets minorCount - 1 minor ticks; for an even minorCount the
            // middle one is drawn 2 longer, e.g. the third of five for minorCount 6.
            if (minorCount > 1)
            {
                double mx = tick.Value;
                double space = _gridStep / minorCount;
                for (int j = 1; j < minorCount; j++)
                {
                    mx += space;
                    var stick = new ScaleTick {Value = mx, Position = ValueToScreen(mx + ScaleOffset), Size = ScaleSubTickSize};
                    if (j * 2 == minorCount) stick.Size += 2;
                    stick.Text = "";
                    _scaleTicks.Add(stick);
                }
            }

            // The left header comes from the first tick, or from the second when the range starts
            // below zero.
            if(i == (start < 0 ? 1 : 0)) _headerMin = s.HeaderText;
            bool curVisible = tick.Position >= 0 && tick.Position < Length;
            // For ranges ending at or above zero, the right header is the last tick still on
            // screen. For ranges ending below zero it comes from the first tick that leaves the
            // screen after a visible one.
            if((end >= 0 && curVisible) || (end < 0 && !curVisible && prevVisible)) _headerMax = s.HeaderText;
            prevVisible = curVisible;
        }

        // Identical headers are shown once: the right one is cleared for positive starts,
        // otherwise the left one.
        if (_headerMin == _headerMax)
        {
            if (start > 0) _headerMax = "";
            else _headerMin = "";
        }
    }

    /// <summary>
    /// Three renderings of one value: FullText is the whole time, HeaderText the coarse part above
    /// the grid step, ScaleText the short tick label.
    /// </summary>
    protected class FormattedValue
    {
        public string FullText = "";
        public string HeaderText = "";
        public string ScaleText = "";
    }

    /// <summary>
    /// The value is rounded to the precision's decimals and split into whole days, hours, minutes,
    /// seconds and thousand-steps below, each unit taking what the larger ones leave. The remainder
    /// then rounds the last kept unit with carry. gridStep decides which parts go into the header
    /// and scale texts and which ticks are major. The sign is handled apart and prefixed to the
    /// texts.
    /// </summary>
    protected FormattedValue ValueToString(double axisValue, double precision, double gridStep, out bool isMajorTick)
    {
        FormattedValue result = new FormattedValue();

        string minus = axisValue < 0 ? "-" : "";
        if (axisValue < 0) axisValue = -axisValue;
        if (precision < 0) precision = -precision;

        double value = axisValue;

        int axisDecimals = 0;
        // Zero precision uses the base class limit, and 1 or more needs no decimals. For 0.05,
        // floor(log10 0.05) = -2 gives 2 decimals, and the inner Round stops an exact power such
        // as 0.001 from flooring one step too far. The result is clamped to 0..15.
        if (precision == 0)
        {
            axisDecimals = Axis.PrecisionLimitDecimals;
        }
        else if (precision < 1)
        {
            axisDecimals = (int)-Math.Floor(Math.Round(Math.Log10(precision), 5));
            axisDecimals = Math.Min(Math.Max(axisDecimals, 0), 15);
        }

        value = Math.Round(value, axisDecimals);

        precision = Math.Pow(10, -axisDecimals);
        // A value that rounds to zero is labelled plainly and always counts as major.
        if (value == 0)
        {
            isMajorTick = true;
            result.HeaderText = "";
            result.ScaleText = "0";
            result.FullText = "0";
            return result;
        }

        int[] v = new int[(int) Part.Count];
        int i;
        // Fill parts from days downward and stop after the first unit no larger than the
        // precision; 3726 s at precision 1 yields 0 d, 1 h, 2 min, 6 s and stops at seconds.
        for (i = 0; i < (int) Part.Count; i++)
        {
            v[i] = (int) Math.Floor(value / _mult[i]);
            value -= _mult[i] * v[i];
            if (_mult[i] <= precision) break;
        }

        // A leftover above half the last unit rounds it up with carry: a unit reaching its
        // _unitMax resets to 0 and the next larger one is incremented, so 59 s becomes 0 s plus a
        // minute. If the loop never broke, i equals Count and nothing is rounded.
        if (i < (int) Part.Count && value > _mult[i] / 2)
        {
            for (; i >= 0; i--)
            {
                v[i]++;
                if (v[i] < _unitMax[i]) break;
                v[i] = 0;
            }
        }

        int days = v[(int) Part.Days];
        int hours = v[(int) Part.Hours];
        int min = v[(int) Part.Minutes];
        int sec = v[(int) Part.Seconds];
        int milli = v[(int) Part.Milli];
        int micro = v[(int) Part.Micro];
        int nano = v[(int) Part.Nano];
        int pico = v[(int) Part.Pico];

        // A tick is major when it falls on a whole value of the unit above the grid step's unit.
        // With a 900 s step only ticks whose minutes are 0, i.e. whole hours, qualify; with a step
        // of a day or more every tick is major.
        isMajorTick =
            gridStep >= _mult[(int) Part.Days]
           || (gridStep >= _mult[(int) Part.Hours] ? hours == 0 :
              (gridStep >= _mult[(int) Part.Minutes] ? min == 0 :
              (gridStep >= _mult[(int) Part.Seconds] ? sec == 0 :
              (gridStep >= _mult[(int) Part.Milli] ? milli == 0 :
              (gridStep >= _mult[(int) Part.Micro] ? micro == 0 :
              (gridStep >= _mult[(int) Part.Nano] ? nano == 0 :
              (gridStep >= _mult[(int) Part.Pico] ? pico == 0 :
              (false))))))));

        string daysText = days == 0 ? "" : days.ToString(CultureInfo.InvariantCulture) + _unit[(int)Part.Days] + " ";
        string lastUnit = "";

        // FullText starts at the largest nonzero part and lists all smaller parts down to
        // nanoseconds, except that whole days stand alone. Only seconds and smaller get a unit
        // suffix.
        if (days > 0)
        {
            result.FullText = minus + daysText;
            if (hours + min + sec + milli + micro + nano > 0)
                result.FullText += string.Format("{0}:{1:00}:{2:00}.{3:000}{4:000}{5:000}", hours, min, sec, milli, micro, nano);
        }
        else if (hours > 0)
            result.FullText = minus + string.Format("{0}:{1:00}:{2:00}.{3:000}{4:000}{5:000}", hours, min, sec, milli, micro, nano);
        else if (min > 0)
            result.FullText = minus + string.Format("{0}:{1:00}.{2:000}{3:000}{4:000}", min, sec, milli, micro, nano);
        else if (sec > 0)
        {
            result.FullText = minus + string.Format("{0}.{1:000}{2:000}{3:000}", sec, milli, micro, nano);
            lastUnit = _unit[(int) Part.Seconds];
        }
        else if (milli > 0)
        {
            result.FullText = minus + string.Format("{0}.{1:000}{2:000}", milli, micro, nano);
            lastUnit = _unit[(int) Part.Milli];
        }
        else if (micro > 0)
        {
            result.FullText = minus + string.Format("{0}.{1:000}", micro, nano);
            lastUnit = _unit[(int) Part.Micro];
        }
        else if (nano > 0)
        {
            result.FullText = minus + string.Format("{0}", nano);
            lastUnit = _unit[(int) Part.Nano];
        }
        else result.FullText = "0";

        // Zero fractional digits and then a bare point are trimmed, so 1:02:05.000000000 becomes
        // 1:02:05; texts without a point keep their zeros.
        if (result.FullText.IndexOf('.') >= 0)
        {
            result.FullText = result.FullText.TrimEnd('0');
            result.FullText = result.FullText.TrimEnd('.');
        }

        result.FullText = result.FullText.Trim();
        result.FullText += lastUnit;

        if (!ScaleHeaderEnabled)
        {
            result.HeaderText = "";
            result.ScaleText = result.FullText;
            return result;
        }

        lastUnit = "";
        result.HeaderText = "";

        // The header holds the parts coarser than the grid step, so tick labels need only the
        // finer part; at a step of a day or more it stays empty. With step 900 and value 91800 s
        // (1 d 1:30), the header is 1d 1:00 under the default units.
        if (gridStep >= _mult[(int) Part.Days]);
        else if (gridStep >= _mult[(int) Part.Hours])
        {
            if (days > 0) result.HeaderText = daysText;
        }
        else if (gridStep >= _mult[(int) Part.Minutes])
        {
            if (days > 0)
                result.HeaderText = daysText + string.Format("{0}:00", hours);
            else if (hours > 0)
                result.HeaderText = string.Format("{0}:00", hours);
        }
        else if (gridStep >= _mult[(int) Part.Seconds])
        {
            if (days > 0)
                result.HeaderText = daysText + string.Format("{0}:{1:00}", hours, min);
            else if (hours + min > 0)
                result.HeaderText = string.Format("{0}:{1:00}", hours, min);
        }
        else if (gridStep >= _mult[(int) Part.Milli])
        {
            if (days > 0)
                result.HeaderText = daysText + string.Format("{0}:{1:00}:{2:00}", hours, min, sec);
            else if (hours + min > 0)
                result.HeaderText = string.Format("{0}:{1:00}:{2:00}", hours, min, sec);
            else if (sec > 0)
            {
                result.HeaderText = string.Format("{0}", sec);
                lastUnit = _unit[(int) Part.Seconds];
            }
        }
        else if (gridStep >= _mult[(int) Part.Micro])
        {
            if (days > 0) result.HeaderText = daysText + string.Format("{0}:{1:00}:{2:00}.{3:000}", hours, min, sec, milli);
            else if (hours > 0) result.HeaderText = string.Format("{0}:{1:00}:{2:00}.{3:000}", hours, min, sec, milli);
            else if (min > 0) result.HeaderText = string.Format("{0}:{1:00}.{2:000}", min, sec, milli);
            else if (sec > 0)
            {
                result.HeaderText = string.Format("{0}.{1:000}", sec, milli);
                lastUnit = _unit[(int) Part.Seconds];
            }
            else if (milli > 0)
            {
                result.HeaderText = string.Format("{0}", milli);
                lastUnit = _unit[(int) Part.Milli];
            }
        }
        else
        {
            if (days > 0) result.HeaderText = daysText + string.Format("{0}:{1:00}:{2:00}.{3:000}{4:000}", hours, min, sec, milli, micro);
            else if (hours > 0) result.HeaderText = string.Format("{0}:{1:00}:{2:00}.{3:000}{4:000}", hours, min, sec, milli, micro);
            else if (min > 0) result.HeaderText = string.Format("{0}:{1:00}.{2:000}{3:000}", min, sec, milli, micro);
            else if (sec > 0)
            {
                result.HeaderText = string.Format("{0}.{1:000}{2:000}", sec, milli, micro);
                lastUnit = _unit[(int) Part.Seconds];
            }
            else if (milli > 0)
            {
                result.HeaderText = string.Format("{0}.{1:000}", milli, micro);
                lastUnit = _unit[(int) Part.Milli];
            }
            else if (micro > 0)
            {
                result.HeaderText = string.Format("{0}", micro);
                lastUnit = _unit[(int) Part.Micro];
            }
        }

        if (result.HeaderText.Length > 0) result.HeaderText = minus + result.HeaderText;
        if (result.HeaderText.IndexOf('.') >= 0)
        {
            result.HeaderText = result.HeaderText.TrimEnd('0');
            result.HeaderText = result.HeaderText.TrimEnd('.');
        }

        result.HeaderText = result.HeaderText.Trim();
        result.HeaderText += lastUnit;

        // The scale label shows the finest nonzero level at or above the grid step's unit, falling
        // back to coarser parts and finally 0; with the 900 s step, 91800 s shows 1:30.
        if (gridStep >= _mult[(int) Part.Days]) result.ScaleText = daysText;
        else if (gridStep >= _mult[(int) Part.Hours])
        {
            if (hours > 0) result.ScaleText = string.Format("{0}:00", hours);
            else if (days > 0) result.ScaleText = daysText;
            else result.ScaleText = "0";
        }
        else if (gridStep >= _mult[(int) Part.Minutes])
        {
            if (hours + min > 0) result.ScaleText = string.Format("{0}:{1:00}", hours, min);
            else if (days > 0) result.ScaleText = daysText;
            else result.ScaleText = "0";
        }
        else if (gridStep >= _mult[(int) Part.Seconds])
        {
            if (sec > 0) result.ScaleText = sec + _unit[(int) Part.Seconds];
            else if (hours + min > 0) result.ScaleText = string.Format("{0}:{1:00}", hours, min);
            else if (days > 0) result.ScaleText = daysText;
            else result.ScaleText = "0";
        }
        else if (gridStep >= _mult[(int) Part.Milli])
        {
            if (milli > 0) result.ScaleText = milli + _unit[(int) Part.Milli];
            else if (sec > 0) result.ScaleText = sec + _unit[(int) Part.Seconds];
            else if (hours + min > 0) result.ScaleText = string.Format("{0}:{1:00}", hours, min);
            else if (days > 0) result.ScaleText = daysText;
            else result.ScaleText = "0";
        }
        else if (gridStep >= _mult[(int) Part.Micro])
        {
            if (micro > 0) result.ScaleText = micro + _unit[(int) Part.Micro];
            else if (milli > 0) result.ScaleText = milli + _unit[(int) Part.Milli];
            else if (sec > 0) result.ScaleText = sec + _unit[(int) Part.Seconds];
            else if (hours + min > 0) result.ScaleText = string.Format("{0}:{1:00}", hours, min);
            else if (days > 0) result.ScaleText = daysText;
            else result.ScaleText = "0";
        }
        else if (nano > 0) result.ScaleText = nano + _unit[(int) Part.Nano];
        else if (micro > 0) result.ScaleText = micro + _unit[(int) Part.Micro];
        else if (milli > 0) result.ScaleText = milli + _unit[(int) Part.Milli];
        else if (sec > 0) result.ScaleText = sec + _unit[(int) Part.Seconds];
        else if (hours + min > 0) result.ScaleText = string.Format("{0}:{1:00}", hours, min);
        else if (days > 0) result.ScaleText = daysText;
        else result.ScaleText = "0";

        if (result.ScaleText != "0") result.ScaleText = minus + result.ScaleText;

        return result;
    }

    /// <summary>
    /// Only FullText is returned, and it depends on the value and precision alone; the grid step
    /// passed here, capped at one second, affects only the discarded texts.
    /// </summary>
    public override string FormatValue(double axisValue, double precision)
    {
        bool dummy;
        return ValueToString(axisValue, precision, Math.Min(1, _gridStep), out dummy).FullText;
    }

    /// <summary>
    /// Parses [-][N d] [[h:]m:]s[unit] into seconds and returns false on any malformed part. For
    /// -1d 2:30, the day adds 86400, then 2 minutes and 30 seconds, giving -86550.
    /// </summary>
    public override bool TryParse(string text, out double value)
    {
        value = double.NaN;
        text = text.Trim(" \t".ToCharArray());

        double sumSecs = 0;
        bool minus = false;
        if (text.StartsWith("-", StringComparison.Ordinal))
        {
            minus = true;
            text = text.Remove(0, 1);
        }

        // The days unit is found anywhere in the text, case-insensitively, and everything before
        // it must be a whole number.
        int idxDays = text.IndexOf(_unit[(int) Part.Days], StringComparison.OrdinalIgnoreCase);
        if (idxDays >= 0)
        {
            string cnt = text.Substring(0, idxDays).Trim(" \t".ToCharArray());
            text = text.Substring(idxDays + _unit[(int) Part.Days].Length).Trim(" \t".ToCharArray());
            int dcount;
            if (!int.TryParse(cnt, out dcount)) return false;
            sumSecs = dcount * _mult[(int) Part.Days];
        }

        string[] sep = text.Trim(" \t".ToCharArray()).Split(':');
        if (sep.Length == 0)
        {
            value = minus ? -sumSecs : sumSecs;
            return true;
        }

        // Colon fields are right-aligned to seconds: three fields are hours, minutes and seconds,
        // while a fourth would land on days and is rejected. Each must be a whole number below its
        // _unitMax.
        for (int j = 0; j < sep.Length - 1; j++)
        {
            int index = (int) Part.Seconds - (sep.Length - 1) + j;
            if (index <= (int) Part.Days) return false;
            int icnt;
            if (!int.TryParse(sep[j], out icnt)) return false;
            if (icnt < 0 || icnt >= _unitMax[index]) return false;
            sumSecs += icnt * _mult[index];
        }

        string[] last = {sep[sep.Length - 1]};

        int lastUnitIndex = (int) Part.Seconds;
        // Sub-second units end with the seconds unit, so suffixes are tried from picoseconds
        // upward to match ms before s; without a suffix the last field is seconds.
        for (int j = (int) Part.Count - 1; j >= (int) Part.Seconds; j--)
        {
            if (_unit[j].Length == 0) continue;
            if (last[last.Length - 1].EndsWith(_unit[j], StringComparison.OrdinalIgnoreCase))
            {
                lastUnitIndex = j;
                last[last.Length - 1] = last[last.Length - 1].Substring(0, last[last.Length - 1].Length - _unit[j].Length).Trim(" \t".ToCharArray());
                break;
            }
        }

        last[last.Length - 1] = last[last.Length - 1].Replace(',', '.');

        double timePart;
        if (!double.TryParse(last[last.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out timePart))
            return false;
        // The last field is bounded by its _unitMax only when colons precede it, so a bare 90
        // parses as 90 s while 1:90 fails.
        if (timePart < 0 || (sep.Length > 1 && timePart >= _unitMax[lastUnitIndex])) return false;
        timePart *= _mult[lastUnitIndex];

        sumSecs += timePart;
        value = minus ? -sumSecs : sumSecs;
        return true;
    }

    /// <summary>
    /// GraphControlLocalization is initialized first; the lock and the null check make the first
    /// caller create the shared names and later callers return early.
    /// </summary>
    private static void _InitializeLocalizations()
    {
        GraphControlLocalization.InitializeLocalizations();
        lock (LocalizationMan.Inst)
        {
            if(localiz_Days != null) return;

            if (localiz_Days == null) localiz_Days = new LocalizSentence("en", "d", "ru","д", "de","d");
            if (localiz_Hours == null) localiz_Hours = new LocalizSentence("en", "h", "ru","ч", "de","h");
            if (localiz_Minutes == null) localiz_Minutes = new LocalizSentence("en", "min", "ru","мин", "de","min");
        }
    }

    /// <summary>
    /// Sub-second units are the base class prefixes at indexes 5 to 8 joined to the translated
    /// seconds unit. Setting _modified makes the next UpdateScale regenerate every label.
    /// </summary>
    protected override void _UpdateResources()
    {
        _InitializeLocalizations();
        base._UpdateResources();

        _unit[(int) Part.Days] = localiz_Days.GetTranslation();
        _unit[(int) Part.Hours] = localiz_Hours.GetTranslation();
        _unit[(int) Part.Minutes] = localiz_Minutes.GetTranslation();
        _unit[(int) Part.Seconds] = GraphControlLocalization.localiz_TimeAxisUnits_Seconds.GetTranslation();
        _unit[(int) Part.Milli] = _prefix[5] + _unit[(int) Part.Seconds];
        _unit[(int) Part.Micro] = _prefix[6] + _unit[(int) Part.Seconds];
        _unit[(int) Part.Nano] = _prefix[7] + _unit[(int) Part.Seconds];
        _unit[(int) Part.Pico] = _prefix[8] + _unit[(int) Part.Seconds];

        _modified = true;
    }

    public override int GetTypeId()
    {
        return TypeID;
    }
}
}
