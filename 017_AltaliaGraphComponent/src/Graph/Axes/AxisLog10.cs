/*
 * Logarithmic axis that delegates layout to an inner linear Axis working on log10 of the values.
 * Value-to-pixel conversions and view changes go through Math.Log10 and Math.Pow(10, …), and
 * values that are non-positive or too small are raised to a tenth of the precision. Each view
 * change on the inner axis is followed by _UpdateAxisViewRange. UpdateScale puts a tick at each
 * power of ten and, when a decade is wide enough, calls _CreateSubTicks recursively to add
 * multiples and finer subdivisions.
 */
using System;
using System.Collections.Generic;
using Altalia.GraphComponent.Graph.Axes.Trackers;
using Altalia.Serialization;

namespace Altalia.GraphComponent.Graph.Axes
{
	public class AxisLog10 : Axis
	{
		private Axis _axis;

		public AxisLog10(bool vertical) : base(vertical)
		{
			Tracker = new AxisLog10Tracker(this);
			_axis = new Axis(vertical);
			_axis.MinZoom = 0.5;
			_ResetView();
		}

		public override bool HasZero
		{
			get { return false; }
		}

		public override bool AllowDeltaMeasurement
		{
			get { return false; }
		}

		/// <summary>
		/// Positive values only
		/// </summary>
		public override double Precision
		{
			set
			{
				// Values outside 0 to 1 are ignored. The inner precision is the log10 distance for
				// the matching relative change: for example, 0.01 sets it to -log10(0.99), about
				// 0.0044, and 1 or more sets a whole decade.
				if (value < 0 || value > 1)
					return;
				_precision = Math.Max(value, PrecisionLimit);
				_precision = Math.Round(_precision, PrecisionLimitDecimals);
				if (_precision >= 1)
					_axis.Precision = 1;
				else if (_precision >= 1e-1)
					_axis.Precision = -Math.Log10(.9);
				else if (_precision >= 1e-2)
					_axis.Precision = -Math.Log10(.99);
				else if (_precision >= 1e-3)
					_axis.Precision = -Math.Log10(.999);
				else if (_precision >= 1e-4)
					_axis.Precision = -Math.Log10(.9999);
				else if (_precision >= 1e-5)
					_axis.Precision = -Math.Log10(.99999);
				else
					_axis.Precision = -Math.Log10(.999999);
			}
		}

		public AxisLog10(AxisLog10 template,
		                 bool cloneGraphs)
			: base(template, cloneGraphs)
		{
			_axis = (Axis)template._axis.Clone(false);
		}

		public override object Clone(bool cloneGraphs)
		{
			return new AxisLog10(this, cloneGraphs);
		}

		public override void Dispose()
		{
			if (_axis != null)
				_axis.Dispose();
			base.Dispose();
		}

		public override string FormatValueDelta(double valueMax, double valueMin, double precision)
		{
			// Deltas are shown as a ratio; for example, 200 over 50 gives "x" followed by 4
			// formatted.
			return "x" + FormatValue(valueMax / valueMin, precision);
		}

		public override bool Resize(int length, int bound)
		{
			var res = _axis.Resize(length, bound);
			// Length and Bound are copied back from the inner axis, and the scale is marked for
			// rebuilding.
			Length = _axis.Length;
			Bound = _axis.Bound;
			_modified = true;
			return res;
		}

		public override double ValueToScreen(double value)
		{
			if (value < _precision / 10)
				value = _precision / 10;
			var v = Math.Log10(value);
			return _axis.ValueToScreen(v);
		}

		public override double ScreenToValue(double pixel)
		{
			var v = _axis.ScreenToValue(pixel);
			return Math.Pow(10, v);
		}

		public override double GetPixelWeight(double axisValue)
		{
			// Returns the value span of one pixel at this position; values at or below the floor
			// return the floor itself.
			if (axisValue <= _precision / 10)
				return _precision / 10;
			var pixel = ValueToScreen(axisValue);
			return Math.Abs(ScreenToValue(pixel) - ScreenToValue(pixel + 1));
		}

		public override void SetView(double value1, double value2, int pixel1, int pixel2)
		{
			// Returns while the inner axis is not yet assigned.
			if (_axis == null)
				return;
			if (value1 <= 0)
				value1 = _precision / 10;
			if (value2 <= 0)
				value2 = _precision / 10;
			var v1 = Math.Log10(value1);
			var v2 = Math.Log10(value2);
			_axis.SetView(v1, v2, pixel1, pixel2);
			_UpdateAxisViewRange();
		}

		public override void ScrollView(double pixels)
		{
			_axis.ScrollView(pixels);
			_UpdateAxisViewRange();
		}

		public override void ZoomView(double mult, double center)
		{
			_axis.ZoomView(mult, center);
			_UpdateAxisViewRange();
		}

		protected override void _ResetView()
		{
			if (_axis == null)
				return;
			// The default view spans two decades around the precision; for example, 0.01 gives
			// 0.001 to 0.1.
			SetView(_precision / 10, _precision * 10, 0, Length);
		}

		static double _GetOctaveBase(double value)
		{
			// Returns the largest power of ten not above the value: 5 gives 1, 0.03 gives 0.01 and
			// 250 gives 100.
			return Math.Pow(10, Math.Floor(Math.Log10(value)));
		}

		List<ScaleTick> _CreateSubTicks(double minLim, double maxLim, double start,
		                                        double step, int stepsCnt, int cellSize, int depthLevel)
		{
			var list = new List<ScaleTick>(128);
			double zero = ValueToScreenSaturated(start);
			double totalLen = Math.Abs(ValueToScreenSaturated(start+step*(stepsCnt+1)) - zero);
			// This counts how many cells of cellSize fit into the whole span, which decides which
			// steps get a label. At depth 0 (start p, step p), index i is the value (i+1)p, so
			// marking 1 and 4 labels 2p and 5p.
			int pixelsPerStep = (int)Math.Floor(totalLen / cellSize);
			bool nextLevelNeed = totalLen/(stepsCnt+1) > cellSize;
			bool[] marked = new bool[stepsCnt + 1];
			if (depthLevel == 0)
			{
				// image like "0.1, 0.2, 0.5, 1, 2, 5"
				if (pixelsPerStep >= 2)
					if (pixelsPerStep < 3)
						marked[2] = true;
					else if (pixelsPerStep < 6)
						marked[1] = marked[4] = true;
					else if (pixelsPerStep < 20)
						marked[1] = marked[2] = marked[4] = marked[6] = true;
					else
						for (int i = 1; i < marked.Length; i++)
							marked[i] = true;
			}
			else
			{
				if (pixelsPerStep >= 2)
					if (pixelsPerStep < 5)
						marked[5] = true;
					else if (pixelsPerStep < 10)
						marked[2] = marked[4] = marked[6] = marked[8] = true;
					else
						for (int i = 1; i < marked.Length; i++)
							marked[i] = true;
			}

			for (int i = 0; i <= stepsCnt; i++)
			{
				double pos = start + step*i;
				if (pos > maxLim)
					break;
				// Index 0 coincides with the parent tick and is skipped, but recursion still runs
				// from it and from positions below minLim.
				if(i>0  &&  pos>=minLim)
				{
					var tick = new ScaleTick();
					tick.Value = pos;
					tick.Position = ValueToScreenSaturated(start + step*i);
					tick.Size = ScaleTickSize;
					if (marked[i])
					{
						tick.Text = FormatValueByView(pos);
						tick.IsMajor = false;
					}
					else
						tick.Size -= 2;
					tick.IsGrid = true;
					list.Add(tick);
				}
				// Recursion to next depth level if needed
				if (nextLevelNeed)
					list.AddRange(_CreateSubTicks(minLim, maxLim, pos, step/10, 9, cellSize, depthLevel + 1));
			}
			return list;
		}

		public override void UpdateScale()
		{
			if (!_modified)
				return;

			_modified = false;
			_scaleTicks.Clear();
			var limMin = _precision/10;
			var base1 = _GetOctaveBase(limMin);
			var minLim = Math.Max(_minValue, base1);			// cannot show negative numbers or zeros
			var maxLim = _maxValue;	// view max limit
			var startBase = _GetOctaveBase(minLim);	// base for first octave (example: for 5 => (1)10)

			_gridStep = Math.Abs(ValueToScreenSaturated(10*startBase) - ValueToScreen(startBase));	// pixels to 1-10
			// subStepDecimation becomes the smallest power of two that is at least 50/_gridStep.
			// For example, a 20-pixel decade gives subSteps 3 and decimation 4, so only decades
			// whose power divides by 4 are labeled.
			int subSteps = (int)Math.Ceiling(50/(double)_gridStep);													// pixels between ticks
			int subStepDecimation = 1;																// 1, 2, 4
			for (; subStepDecimation < subSteps; subStepDecimation *= 2) { }

			int power = (int)Math.Round(Math.Log10(startBase));
			for(var p = startBase;  p<maxLim;  p *= 10)
			{
				if (p >= minLim)
				{
					var tick = new ScaleTick();
					// The floor decade base1 gets the value 0, and the tick at minLim gets the
					// label "0".
					tick.Value = p == base1 ? 0 : p; // Replace base1 by zero
					tick.Position = ValueToScreenSaturated(p);
					tick.Size = ScaleTickSize;
					if (subStepDecimation == 1  ||  power % subStepDecimation == 0)
					{
						tick.Text = p == minLim ? "0" : FormatValueByView(p); // replace minLim by zero
						tick.IsMajor = true;
					}
					// Every decade tick is 2 larger than ScaleTickSize, whether or not it is
					// labeled.
					tick.Size += 2;
					tick.IsGrid = true;
					_scaleTicks.Add(tick);
				}
				// Sub-ticks are added only when a decade is wider than 50 pixels.
				if (_gridStep > 50)
					_scaleTicks.AddRange(_CreateSubTicks(minLim, maxLim, p, p, 8, 50, 0));
				power++;
			}
		}

		private const int Version = 1;

		protected AxisLog10() { }

		public override int GetVersion()
		{
			return Version;
		}

		private static readonly int TypeId = "GraphComponent.Graph.Axes.AxisLog10".GetHashCode();
		public override int GetTypeId()
		{
			return TypeId;
		}

		public override int GetSize()
		{
			return base.GetSize()
			       + Serializer.GetSize(Version)
			       + Serializer.GetSize(_axis);
		}

		public override void SerializeProperties(Serializer s)
		{
			base.SerializeProperties(s);
			s.Write(Version);
			s.Write(_axis);
		}

		public override void DeserializeProperties(Deserializer s)
		{
			base.DeserializeProperties(s);
			// The inner axis is read back after the version, in the same order it was written.
			if(s.ReadInt32() >= 1)
				_axis = s.Read<Axis>();
		}
	}
}
