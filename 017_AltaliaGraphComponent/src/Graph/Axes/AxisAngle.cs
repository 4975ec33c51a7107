/*
 * Angle axis that snaps its grid step to degree-friendly values and can label values in radians.
 * UpdateScale runs only when the axis is marked modified: it snaps 50/Zoom through CorrectStep and
 * emits major ticks with minor ticks between them. Unit text comes from two shared localized
 * sentences, which are created once under a lock and re-applied on resource updates or when
 * ShowRadians changes.
 */
using System;
using System.Drawing;
using Altalia.Globalization;
using Altalia.Serialization;

namespace Altalia.GraphComponent.Graph.Axes
{
	public class AxisAngle : Axis
	{
		public AxisAngle(bool vertical) : base(vertical)
		{
			_InitializeLocalizations();
			Units = @"°";
		}

		public AxisAngle(AxisAngle template, bool cloneGraphs)
			: base(template, cloneGraphs)
		{
			_showRadians = template._showRadians;
		}

		public override object Clone(bool cloneGraphs)
		{
			return new AxisAngle(this, cloneGraphs);
		}

		private bool _showRadians;

		public bool ShowRadians
		{
			get { return _showRadians; }
			set
			{
				_showRadians = value;
				Units = (_showRadians ? localiz_AngleRadian : localiz_AngleDegree).GetTranslation();
			}
		}

		/// <summary>
		/// Correct conversion step
		/// </summary>
		public static double CorrectStep(double step, out int subSteps)
		{
			// Returns the snapped step with the input's sign and puts the minor division count in
			// subSteps; for example, 20 becomes 30 with 6 sub-steps of 5°, and zero becomes 90
			// with 6.
			if (step == 0)
			{
				subSteps = 6;
				return 90;
			}
			bool negative = step < 0;
			if (negative)
				step = -step;
			if (step < 10)
				step = Axis.CorrectStep(step, out subSteps);
			else if (step < 15)
			{
				subSteps = 5;
				step = 15;
			}
			else if (step < 30)
			{
				subSteps = 6;
				step = 30;
			}
			else if (step < 45)
			{
				subSteps = 9;
				step = 45;
			}
			else if (step < 90)
			{
				subSteps = 9;
				step = 90;
			}
			else if (step < 180)
			{
				subSteps = 6;
				step = 180;
			}
			else
				step = Axis.CorrectStep(step / 180, out subSteps) * 180;
			if (negative)
				step = -step;
			return step;
		}

		public override void UpdateScale()
		{
			if (!_modified)
				return;

			_modified = false;
			_scaleTicks.Clear();
			int subSteps;
			_gridStep = Math.Abs(50/Zoom);
			_gridStep = CorrectStep(_gridStep, out subSteps);

			var minLim = MinValue - ScaleOffset;
			var maxLim = MaxValue - ScaleOffset;
			// Ticks are computed relative to ScaleOffset; for example, limits 0 to 180 with step
			// 45 give start 0 and cnt 5, so the ticks are 0, 45, 90, 135 and 180.
			var start = Math.Floor(minLim / _gridStep) * _gridStep;
			var cnt = (int)(Math.Ceiling((maxLim - minLim) / _gridStep)) + 1;

			for (var index = 0; index < cnt; index++)
			{
				var tick = new ScaleTick();
				tick.Value = start;
				tick.Position = ValueToScreen(start + ScaleOffset);
				tick.Size = ScaleTickSize;
				tick.Text = FormatValue(start, null);
				tick.IsMajor = true;
				tick.IsGrid = true;
				tick.IsZero = Math.Abs(tick.Value) < _gridStep/subSteps;
				_scaleTicks.Add(tick);
				if (subSteps > 1)
				{
					var val = tick.Value;
					var step = _gridStep/subSteps;
					for (var jj = 1; jj < subSteps; jj++)
					{
						val += step;
						tick = new ScaleTick();
						tick.Value = val;
						tick.Position = ValueToScreen(val + ScaleOffset);
						tick.Size = ScaleSubTickSize;
						// When subSteps is even, the middle minor tick is drawn 2 larger, for
						// example the third of six.
						if (jj*2 == subSteps)
							tick.Size += 2;
						tick.Text = "";
						_scaleTicks.Add(tick);
					}
				}
				start += _gridStep;
			}
		}

		public override string FormatValue(double axisValue, double precision)
		{
			// In radians mode 90 is divided by 180 and shown as 0.5.
			if (_showRadians)
				axisValue /= 180;
			return base.FormatValue(axisValue, precision);
		}

		static void _InitializeLocalizations()
		{
			lock (LocalizationMan.Inst)
			{
				// Both sentences are set together, so a non-null degree sentence means
				// initialization has already run.
				if(localiz_AngleDegree!=null)
					return;

				if (localiz_AngleDegree == null)
					localiz_AngleDegree = new LocalizSentence("en", "°", "ru", "°", "de", "°");
				if (localiz_AngleRadian == null)
					localiz_AngleRadian = new LocalizSentence("en", "¶", "ru", "¶", "de", "¶");
			}
		}

		protected override void _UpdateResources()
		{
			base._UpdateResources();
			_InitializeLocalizations();
			Units =
				(_showRadians ? localiz_AngleRadian : localiz_AngleDegree).GetTranslation();
		}

		private static LocalizSentence localiz_AngleDegree;
		private static LocalizSentence localiz_AngleRadian;
		private const int Version = 1;

		protected AxisAngle() { }

		public override int GetVersion()
		{
			return Version;
		}

		private static readonly int TypeID = "GraphComponent.Graph.Axes.AxisAngle".GetHashCode();
		public override int GetTypeId()
		{
			return TypeID;
		}

		public override int GetSize()
		{
			return base.GetSize()
			       + Serializer.GetSize(Version)
			       + Serializer.GetSize(_showRadians);
		}

		public override void SerializeProperties(Serializer s)
		{
			base.SerializeProperties(s);
			s.Write(Version);
			s.Write(_showRadians);
		}

		/// <summary>
		/// The version is read after the base properties, in the same order that
		/// SerializeProperties writes them and GetSize counts them; the flag is read only for
		/// version 1 or later.
		/// </summary>
		public override void DeserializeProperties(Deserializer s)
		{
			base.DeserializeProperties(s);
			if (s.ReadInt32() >= 1)
				_showRadians = s.ReadBoolean();
		}
	}
}
